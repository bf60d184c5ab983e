/*
 * A WPF window that reads and writes five motor parameter registers on a device through a serial
 * port it is given, using fixed 13-byte frames. The constructor derives three address bytes from
 * the CAN ID it receives, subscribes to the port's receive event and fills the rotation direction
 * choices. "Read all" starts a 70 ms timer that sends one read request per register address.
 * Replies are moved to the UI thread, fill the matching field and enable its write button. Editing
 * a field turns it red until a reply sets it back to black. Leaving the window sends a reset
 * frame.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;

namespace IxmeVex
{
    /// <summary>
    /// Motor_Parameter_Preset_Window.xaml 的交互逻辑
    /// </summary>
    public partial class Motor_Parameter_Preset_Window : Window
    {
        #region 变量定义
        /// <summary>
        /// The ID handed in by the caller. Its upper three bytes address every frame, and it is
        /// passed back unchanged to Mode_Select_Window.
        /// </summary>
        private int CAN_ID_Start = 0;
        /// <summary>
        /// Frame bytes 1–3 of every outgoing frame, and the values each reply must match to be
        /// accepted.
        /// </summary>
        private byte Sequence_Of_CAN_ID1 = 0;
        private byte Sequence_Of_CAN_ID2 = 0;
        private byte Sequence_Of_CAN_ID3 = 0;
        /// <summary>
        /// Codes placed at frame byte 0 (header), byte 4 (reset or EEPROM) and byte 5 (write, read
        /// or feedback).
        /// </summary>
        private byte Sequence_Of_Header = 0x88;
        private byte Sequence_Of_Reset = 0x00;
        private byte Sequence_Of_EEPROM = 0x0E;
        private byte Sequence_Of_CMD_Write = 0x57;
        private byte Sequence_Of_CMD_Read = 0x52;
        private byte Sequence_Of_CMD_Feedback = 0x46;
        /// <summary>
        /// Inclusive bounds of the read sweep. 0x0F through 0x13 covers exactly the five register
        /// addresses declared below.
        /// </summary>
        private byte Sequence_Start = 0x0F;
        private byte Sequence_End = 0x13;

        /// <summary>
        /// Register addresses carried in frame byte 6 of reads, writes and replies.
        /// </summary>
        private byte Sequence_Of_CAN_ID_Start = 0x0F;
        private byte Sequence_Of_Motor_Rotation_Direction = 0x10;
        private byte Sequence_Of_Brake_Auto_Action_Voltage = 0x11;
        private byte Sequence_Of_Motor_NTC_R_Value = 0x12;
        private byte Sequence_Of_Motor_NTC_B_Value = 0x13;

        /// <summary>
        /// Supplied by the caller and passed on again by Button_Return_Click, so one port serves
        /// both windows.
        /// </summary>
        private SerialPort com1 = null;

        private List<string> ItemSource_Motor_Rotation_Direction = new List<string>();

        /// <summary>
        /// Next register address for the timer to request. It is set to Sequence_Start on each
        /// "read all" click.
        /// </summary>
        private byte enter_reader_cnt = 0x00;

        /// <summary>
        /// Static, so every instance of this window shares the same timer.
        /// </summary>
        private static DispatcherTimer Timer_Read_All_Parameters = new DispatcherTimer();
        #endregion 变量定义

        #region 自定义脚本程序
        /// <summary>
        /// Reset frame: header, address bytes, reset code at byte 4, and 0x55 filling bytes 5–12.
        /// </summary>
        private void Serial_Port_Send_Reset_Command()
        {
            byte[] buff = new byte[13];
            buff[0] = Sequence_Of_Header;
            buff[1] = Sequence_Of_CAN_ID1;
            buff[2] = Sequence_Of_CAN_ID2;
            buff[3] = Sequence_Of_CAN_ID3;
            buff[4] = Sequence_Of_Reset;
            buff[5] = 0x55;
            buff[6] = 0x55;
            buff[7] = 0x55;
            buff[8] = 0x55;
            buff[9] = 0x55;
            buff[10] = 0x55;
            buff[11] = 0x55;
            buff[12] = 0x55;
            com1.Write(buff, 0, 13);
        }
        /// <summary>
        /// Read request: EEPROM code, read command and the register address in byte 6, padded with
        /// 0x55 to 13 bytes.
        /// </summary>
        private void Serial_Port_Read_Register_Value(byte Addr)
        {
            byte[] buff = new byte[13];
            buff[0] = Sequence_Of_Header;
            buff[1] = Sequence_Of_CAN_ID1;
            buff[2] = Sequence_Of_CAN_ID2;
            buff[3] = Sequence_Of_CAN_ID3;
            buff[4] = Sequence_Of_EEPROM;
            buff[5] = Sequence_Of_CMD_Read;
            buff[6] = Addr;
            buff[7] = 0x55;
            buff[8] = 0x55;
            buff[9] = 0x55;
            buff[10] = 0x55;
            buff[11] = 0x55;
            buff[12] = 0x55;
            com1.Write(buff, 0, 13);
        }
        /// <summary>
        /// Write frame: Value is sent big-endian in bytes 7–10. For example, 1200 = 0x000004B0 goes
        /// as 00 00 04 B0, and -1 goes as FF FF FF FF because each byte is masked after the shift.
        /// </summary>
        private void Serial_Port_Write_Register_Value(byte Addr, int Value)
        {
            byte[] buff = new byte[13];
            buff[0] = Sequence_Of_Header;
            buff[1] = Sequence_Of_CAN_ID1;
            buff[2] = Sequence_Of_CAN_ID2;
            buff[3] = Sequence_Of_CAN_ID3;
            buff[4] = Sequence_Of_EEPROM;
            buff[5] = Sequence_Of_CMD_Write;
            buff[6] = Addr;
            buff[7] = Convert.ToByte((Value >> 24) & 0xFF);
            buff[8] = Convert.ToByte((Value >> 16) & 0xFF);
            buff[9] = Convert.ToByte((Value >> 8) & 0xFF);
            buff[10] = Convert.ToByte((Value) & 0xFF);
            buff[11] = 0x55;
            buff[12] = 0x55;
            com1.Write(buff, 0, 13);
        }
        #endregion 自定义脚本程序

        #region 构造函数
        /// <summary>
        /// The masks take bits 24–28, 16–23 and 8–15 of the ID. For example, 0x12345678 gives 0x12,
        /// 0x34, 0x56, and the low byte is never sent. InitializeComponent must run before the
        /// combo box is used.
        /// </summary>
        public Motor_Parameter_Preset_Window(SerialPort comx, int can_id_start)
        {
            CAN_ID_Start = can_id_start;

            Sequence_Of_CAN_ID1 = Convert.ToByte((CAN_ID_Start & 0x1F000000) >> 24);
            Sequence_Of_CAN_ID2 = Convert.ToByte((CAN_ID_Start & 0xFF0000) >> 16);
            Sequence_Of_CAN_ID3 = Convert.ToByte((CAN_ID_Start & 0xFF00) >> 8);
            InitializeComponent();
            com1 = comx;
            // Removed again in Button_Return_Click, so a hidden instance stops reading from the
            // shared port.
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);

            ItemSource_Motor_Rotation_Direction.Add("+1");
            ItemSource_Motor_Rotation_Direction.Add("-1");
            ComboBox_Motor_Rotation_Direction.ItemsSource = ItemSource_Motor_Rotation_Direction;
        }
        #endregion 构造函数

        #region 关闭窗口
        /// <summary>
        /// Sends the reset frame and then ends the whole process, not just this window.
        /// </summary>
        private void Motor_Parameter_Preset_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();
            System.Environment.Exit(System.Environment.ExitCode);
        }
        #endregion 关闭窗口

        #region 接收数据处理函数
        public delegate void delegate1();
        /// <summary>
        /// SerialPort raises DataReceived on a worker thread, and processing touches controls, so
        /// it is queued to the dispatcher.
        /// </summary>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(Process_COM_Receive));
        }
        /// <summary>
        /// Consumes a single 13-byte frame per call. With fewer bytes waiting it returns without
        /// reading, and a later event retries.
        /// </summary>
        public void Process_COM_Receive()
        {
            byte[] buff = new byte[13];
            int len = com1.BytesToRead;
            if (len < 13)
                return;
            com1.Read(buff, 0, 13);
            // One event can bring several frames; while another whole frame waits, a further pass
            // is queued for it.
            if (com1.BytesToRead >= 13) Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(Process_COM_Receive));
            // A bad header means the stream is out of step. All buffered bytes are discarded so
            // the next frame starts clean.
            if (buff[0] != Sequence_Of_Header)
            {
                com1.ReadExisting();
                return;
            }
            // Frames for another address or type, and non-feedback replies, are dropped silently
            // after being consumed.
            if (buff[1] != Sequence_Of_CAN_ID1 || buff[2] != Sequence_Of_CAN_ID2 || buff[3] != Sequence_Of_CAN_ID3 || buff[4] != Sequence_Of_EEPROM)
                return;
            if (buff[5] != Sequence_Of_CMD_Feedback)
                return;
            // Rebuilds the big-endian value. 00 00 04 B0 gives 1200, and FF FF FF FF gives -1.
            int value = (buff[7] << 24) | (buff[8] << 16) | (buff[9] << 8) | (buff[10]);
            if (buff[6] == Sequence_Of_CAN_ID_Start)
            {
                // Setting Text fires TextChanged, which turns the box red, so black has to be set
                // after it.
                TextBox_CAN_ID_Start.Text = "0x" + value.ToString("X8");
                TextBox_CAN_ID_Start.Foreground = Brushes.Black;
                Button_Write_CAN_ID_Start.IsEnabled = true;
            }
            else if (buff[6] == Sequence_Of_Motor_Rotation_Direction)
            {
                // Only 1 and -1 are shown. Any other value leaves the combo box and its button
                // unchanged.
                if (value == 1)
                {
                    ComboBox_Motor_Rotation_Direction.SelectedIndex = ItemSource_Motor_Rotation_Direction.IndexOf("+1");
                    ComboBox_Motor_Rotation_Direction.Foreground = Brushes.Black;
                    Button_Write_Motor_Rotation_Direction.IsEnabled = true;
                }
                else if (value == -1)
                {
                    ComboBox_Motor_Rotation_Direction.SelectedIndex = ItemSource_Motor_Rotation_Direction.IndexOf("-1");
                    ComboBox_Motor_Rotation_Direction.Foreground = Brushes.Black;
                    Button_Write_Motor_Rotation_Direction.IsEnabled = true;
                }
            }
            else if (buff[6] == Sequence_Of_Brake_Auto_Action_Voltage)
            {
                TextBox_Brake_Auto_Action_Voltage.Text = value.ToString();
                TextBox_Brake_Auto_Action_Voltage.Foreground = Brushes.Black;
                Button_Write_Brake_Auto_Action_Voltage.IsEnabled = true;
            }
            else if (buff[6] == Sequence_Of_Motor_NTC_R_Value)
            {
                TextBox_Motor_NTC_R_Value.Text = value.ToString();
                TextBox_Motor_NTC_R_Value.Foreground = Brushes.Black;
                Button_Write_Motor_NTC_R_Value.IsEnabled = true;
            }
            else if (buff[6] == Sequence_Of_Motor_NTC_B_Value)
            {
                TextBox_Motor_NTC_B_Value.Text = value.ToString();
                TextBox_Motor_NTC_B_Value.Foreground = Brushes.Black;
                Button_Write_Motor_NTC_B_Value.IsEnabled = true;
            }
        }
        #endregion 接收数据处理函数

        #region 事件处理函数
        /// <summary>
        /// Resets the device, detaches this window's receive handler, then hides this window and
        /// shows the mode window on the same port and ID.
        /// </summary>
        private void Button_Return_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            Mode_Select_Window ms = new Mode_Select_Window(com1, CAN_ID_Start);
            Hide();
            ms.Show();
        }

        /// <summary>
        /// Without a click, the timer never runs and no register is read.
        /// </summary>
        private void Button_Read_All_Parameters_Click(object sender, RoutedEventArgs e)
        {
            // The timer is static and the handler removes itself only when the sweep finishes, so
            // it is removed first and a click during a sweep still leaves a single handler.
            Timer_Read_All_Parameters.Tick -= Timer_IRQHandler_Read_All_Parameters;
            Timer_Read_All_Parameters.Tick += Timer_IRQHandler_Read_All_Parameters;
            // One request every 70 ms, so the five reads go out over about 350 ms. One more tick
            // then stops the timer.
            Timer_Read_All_Parameters.Interval = new TimeSpan(0, 0, 0, 0, 70);
            Timer_Read_All_Parameters.Start();
            // Setting the counter after Start is harmless: ticks run on this same UI thread, so
            // none can fire before this line completes.
            enter_reader_cnt = Sequence_Start;
        }
        private void Timer_IRQHandler_Read_All_Parameters(object sender, EventArgs e)
        {
            // Trace: ticks with 0x0F through 0x13 each send a read and increment. The tick that
            // sees 0x14 unhooks and stops the timer.
            if (enter_reader_cnt <= Sequence_End)
            {
                Serial_Port_Read_Register_Value(enter_reader_cnt);
                enter_reader_cnt++;
            }
            else if (enter_reader_cnt > Sequence_End)
            {
                Timer_Read_All_Parameters.Tick -= Timer_IRQHandler_Read_All_Parameters;
                Timer_Read_All_Parameters.Stop();
            }
        }
        private void Button_Write_CAN_ID_Start_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Base-16 parse, which accepts the "0x" prefix used when a reply is shown.
                // Unparsable text shows the exception message and sends nothing.
                int value = Convert.ToInt32(TextBox_CAN_ID_Start.Text, 16);
                Serial_Port_Write_Register_Value(Sequence_Of_CAN_ID_Start, value);
            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message);
            }
        }
        private void Button_Write_Motor_Rotation_Direction_Click(object sender, RoutedEventArgs e)
        {
            // The warning appears on every click, before the value is parsed or sent.
            MessageBox.Show("修改电机旋转正方向后，\r需要重新进行一次参数自动识别才可以正常使用\r\rWhen you modify the rotation direction of the motor\rYou need click 'Start Parameter Calibration' int next page \rto make the system work properly.", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            try
            {
                // The list items are "+1" and "-1", and int.Parse accepts the leading sign.
                int value = int.Parse(ComboBox_Motor_Rotation_Direction.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Motor_Rotation_Direction, value);
            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message);
            }
        }
        private void Button_Write_Brake_Auto_Action_Voltage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int value = int.Parse(TextBox_Brake_Auto_Action_Voltage.Text);
                // Only 500 to 3000 inclusive is sent. Values outside that range get a warning and
                // no frame is written.
                if (value > 3000)
                {
                    MessageBox.Show("输入的抱闸开启电压的值过高", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (value < 500)
                {
                    MessageBox.Show("输入的抱闸开启电压的值过低", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_Brake_Auto_Action_Voltage, value);
            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message);
            }
        }
        private void TextBox_CAN_ID_Start_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Red marks a value edited since the last reply. Text set by a reply also passes
            // through here before being set back to black.
            TextBox_CAN_ID_Start.Foreground = Brushes.Red;
        }
        private void ComboBox_Motor_Rotation_Direction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made by a reply also pass through here and are then set back to black in
            // Process_COM_Receive.
            ComboBox_Motor_Rotation_Direction.Foreground = Brushes.Red;
        }
        private void TextBox_Brake_Auto_Action_Voltage_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Brake_Auto_Action_Voltage.Foreground = Brushes.Red;
        }
        private void TextBox_Motor_NTC_R_Value_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Motor_NTC_R_Value.Foreground = Brushes.Red;
        }

        private void TextBox_Motor_NTC_B_Value_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Motor_NTC_B_Value.Foreground = Brushes.Red;
        }

        private void Button_Write_Motor_NTC_R_Value_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sent with no range check. Text that does not parse lands in the catch and only
                // shows a message.
                int value = int.Parse(TextBox_Motor_NTC_R_Value.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Motor_NTC_R_Value, value);
            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message);
            }
        }

        private void Button_Write_Motor_NTC_B_Value_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // As with the R value, any integer is written, and a parse failure sends nothing.
                int value = int.Parse(TextBox_Motor_NTC_B_Value.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Motor_NTC_B_Value, value);
            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message);
            }
        }
        #endregion 事件处理函数
    }
}
