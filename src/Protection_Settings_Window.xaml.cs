/*
 * Edits a motor controller's protection limits over a serial link: supply voltage bounds,
 * over-current value, three shutdown temperatures and a CAN watchdog period. Every outgoing
 * request is a fixed 13-byte frame that carries the three CAN ID bytes worked out in the
 * constructor, and every reply is parsed against those same bytes. "Read all" uses a timer to ask
 * for each register in turn; each feedback frame fills its text box on the UI thread and unlocks
 * its write button. Edited boxes turn red until a read refreshes them. Writes are range-checked
 * here before a frame is sent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.Ports;//Reference:System.IO.Ports

namespace IxmeVex
{
    public partial class Protection_Settings_Window : System.Windows.Window
    {
        #region 定义序列
        /// <summary>
        /// Worked out once in the constructor from the starting CAN ID and then reused in every
        /// frame sent and every reply checked, so they must match what the device answers with.
        /// </summary>
        byte Sequence_Of_CAN_ID1;
        byte Sequence_Of_CAN_ID2;
        byte Sequence_Of_CAN_ID3;
        /// <summary>
        /// First byte of every frame in both directions; a reply that does not start with it makes
        /// the parser discard the whole receive buffer.
        /// </summary>
        byte Sequence_Of_Header = 0x88;
        /// <summary>
        /// Mode byte for the reset frame, whose seven parameter bytes are all 0x55 filler.
        /// </summary>
        byte Sequence_Of_Reset = 0x00;
        /// <summary>
        /// Mode byte for register reads and writes; only replies with this mode byte are accepted.
        /// </summary>
        byte Sequence_Of_EEPROM = 0x0E;

        /// <summary>
        /// Command byte at offset 5: write and read go out, and feedback is the only command
        /// accepted back.
        /// </summary>
        byte Sequence_Of_CMD_Write = 0x57;
        byte Sequence_Of_CMD_Read = 0x52;
        byte Sequence_Of_CMD_Feedback = 0x46;

        /// <summary>
        /// Register addresses run from 0x32 to 0x38 with no gaps. The read-all walk steps through
        /// them by incrementing, so a new register must keep the range contiguous and update
        /// Sequence_Start and Sequence_End.
        /// </summary>
        byte Sequence_Of_Power_Supply_Minimum_Voltage = 0x32;
        byte Sequence_Of_Power_Supply_Maximum_Voltage = 0x33;
        byte Sequence_Of_Over_Current_Protection_Value = 0x34;
        byte Sequence_Of_Mosfet_Shutdown_Temperature = 0x35;
        byte Sequence_Of_Motor_Shutdown_Temperature = 0x36;
        byte Sequence_Of_MCU_Shutdown_Temperature = 0x37;
        byte Sequence_Of_CAN_Watch_Dog_Period = 0x38;
        byte Sequence_Start = 0x32;
        byte Sequence_End = 0x38;
        #endregion
        /// <summary>
        /// Kept so it can be handed on unchanged to the mode selection window when this one is
        /// left.
        /// </summary>
        int CAN_ID_Start;
        SerialPort com1;
        /// <summary>
        /// Next register address the read-all timer will request. It only holds values from
        /// Sequence_Start up to one past Sequence_End while a walk runs.
        /// </summary>
        byte enter_reader_cnt = 0;
        /// <summary>
        /// Splits the ID into three frame bytes, and the low byte is never sent. For example,
        /// 0x01020304 gives 0x01, 0x02 and 0x03. The 0x1F mask keeps only bits 24–28, so a higher
        /// bit set in can_id_start is dropped.
        /// </summary>
        public Protection_Settings_Window(SerialPort comx, int can_id_start)
        {
            CAN_ID_Start = can_id_start;
            Sequence_Of_CAN_ID1 = (byte)((CAN_ID_Start & 0x1F000000) >> 24);
            Sequence_Of_CAN_ID2 = (byte)((CAN_ID_Start & 0x00FF0000) >> 16);
            Sequence_Of_CAN_ID3 = (byte)((CAN_ID_Start & 0x0000FF00) >> 08);

            InitializeComponent();
            com1 = comx;
            // The port is shared with other windows, so this handler must be detached before
            // control passes on. Both navigation buttons do that.
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
        }
        /// <summary>
        /// Sends the reset frame before the process ends. Environment.Exit stops the whole
        /// application, not just this window.
        /// </summary>
        private void Protection_Settings_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();
            System.Environment.Exit(System.Environment.ExitCode);
        }
        #region 发送串口数据
        /// <summary>
        /// Unused parameter slots are filled with 0x55, as in the other frame builders. The frame
        /// is exactly 13 bytes, which is the length the receive parser expects.
        /// </summary>
        void Serial_Port_Send_Reset_Command()
        {
            byte[] SerialBuf = new byte[13]
            {
                /* _header  */ Sequence_Of_Header,
                /* _canid1  */ Sequence_Of_CAN_ID1,
                /* _canid2  */ Sequence_Of_CAN_ID2,
                /* _canid3  */ Sequence_Of_CAN_ID3,
                /* _focmode */ Sequence_Of_Reset,
                /* _cmd     */ 0x55,
                /* _par1    */ 0x55,
                /* _par2    */ 0x55,
                /* _par3    */ 0x55,
                /* _par4    */ 0x55,
                /* _par5    */ 0x55,
                /* _par6    */ 0x55,
                /* _par7    */ 0x55
            };
            com1.Write(SerialBuf, 0, 13);
        }
        /// <summary>
        /// Asks for one register. The answer arrives later through comm_DataReceived, so this
        /// method returns nothing and gives no sign of failure if the device does not reply.
        /// </summary>
        void Serial_Port_Read_Register_Value(byte Addr)
        {
            byte[] SerialBuf = new byte[13]
            {
                /* _header  */ Sequence_Of_Header,
                /* _canid1  */ Sequence_Of_CAN_ID1,
                /* _canid2  */ Sequence_Of_CAN_ID2,
                /* _canid3  */ Sequence_Of_CAN_ID3,
                /* _focmode */ Sequence_Of_EEPROM,
                /* _cmd     */ Sequence_Of_CMD_Read,
                /* _par1    */ Addr,
                /* _par2    */ 0x55,
                /* _par3    */ 0x55,
                /* _par4    */ 0x55,
                /* _par5    */ 0x55,
                /* _par6    */ 0x55,
                /* _par7    */ 0x55
            };
            com1.Write(SerialBuf, 0, 13);
        }
        void Serial_Port_Write_Register_Value(byte Addr, int Value)
        {
            // Value goes out big-endian in par2 to par5. For example, 48 becomes 00 00 00 30. The
            // int & uint mask widens to long, so every shifted result fits a byte, even for
            // negative values.
            byte[] SerialBuf = new byte[13]
            {
                /* _header  */ Sequence_Of_Header,
                /* _canid1  */ Sequence_Of_CAN_ID1,
                /* _canid2  */ Sequence_Of_CAN_ID2,
                /* _canid3  */ Sequence_Of_CAN_ID3,
                /* _focmode */ Sequence_Of_EEPROM,
                /* _cmd     */ Sequence_Of_CMD_Write,
                /* _par1    */ Addr,
                /* _par2    */ Convert.ToByte((Value & 0xFF000000) >> 24),
                /* _par3    */ Convert.ToByte((Value & 0x00FF0000) >> 16),
                /* _par4    */ Convert.ToByte((Value & 0x0000FF00) >> 8),
                /* _par5    */ Convert.ToByte((Value & 0x000000FF) >> 0),
                /* _par6    */ 0x55,
                /* _par7    */ 0x55
            };
            com1.Write(SerialBuf, 0, 13);
        }
        #endregion

        #region 串口中断接收函数
        /// <summary>
        /// Fires once per burst of received bytes, not once per frame. Each pass parses one frame
        /// and queues another pass while a whole frame is still waiting.
        /// </summary>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)//串口接收事件
        {                                                                            //In this event, we'are not in UI thread,we can't access UI elements.
            // SerialPort raises DataReceived on a worker thread, so the parsing is queued to the
            // dispatcher instead of being done here.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new delegate1(this.Process_COM_Receive)); //Using Dispacher to delegate UI job to UI thread
        }
        /// <summary>
        /// The delegate has no parameters to match Process_COM_Receive, so it can be queued
        /// directly.
        /// </summary>
        public delegate void delegate1();//This delegate is just a parameter variable of Dispatcher.BeginInvoke.//此代理只是 Dispatcher.BeginInvoke 的参数变量。
        /// <summary>
        /// Handles at most one frame per call. If fewer than 13 bytes are waiting, it does nothing
        /// and waits for the next DataReceived event to try again.
        /// </summary>
        public void Process_COM_Receive()                                            //Executed in UI thread,where we can access UI elements.//在用户界面线程中执行，在此可访问用户界面元素。
        {
            byte[] Sbuf = new byte[13];
            int byteRead;
            // BytesToRead may include several frames or part of one. Only whole 13-byte blocks are
            // taken, so a single lost byte shifts every later frame out of line until the header
            // check below clears the buffer.
            byteRead = com1.BytesToRead;
            if (byteRead >= 13)//判断数据量是否达到一帧，是则进入
            {
                com1.Read(Sbuf, 0, 13);
                // One event can bring several frames; while another whole frame waits, a further
                // pass is queued for it.
                if (com1.BytesToRead >= 13) this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new delegate1(this.Process_COM_Receive));

                // A bad header means the stream is out of line with frame boundaries. Clearing
                // everything pending lets alignment start fresh, and any pass already queued then
                // finds fewer than 13 bytes and returns.
                if (Sbuf[0] != Sequence_Of_Header)
                {
                    com1.ReadExisting();//清空串口
                    return;
                }
                // Replies for another CAN ID are dropped silently, and nothing is flushed, because
                // framing is still intact.
                if (Sbuf[1] != Sequence_Of_CAN_ID1)
                {
                    return;
                }
                if (Sbuf[2] != Sequence_Of_CAN_ID2)
                {
                    return;
                }
                if (Sbuf[3] != Sequence_Of_CAN_ID3)
                {
                    return;
                }
                // Echoes of read or write requests, or other commands, are ignored here. Only
                // feedback frames from the EEPROM mode update the form.
                if (Sbuf[5] != Sequence_Of_CMD_Feedback)
                {
                    return;
                }
                if (Sbuf[4] != Sequence_Of_EEPROM)
                {
                    return;
                }
                // Rebuilds the big-endian value from bytes 7 to 10, the reverse of the write
                // builder. A set top bit in byte 7 gives a negative number. Byte 6 says which
                // register the value belongs to, and an address outside 0x32–0x38 is ignored.
                int value = (Sbuf[7] << 24) | (Sbuf[8] << 16) | (Sbuf[9] << 8) | Sbuf[10];
                if (Sbuf[6] == Sequence_Of_Power_Supply_Minimum_Voltage)
                {
                    // Setting Text raises TextChanged, which turns the box red. Setting the colour
                    // to black afterwards marks the value as matching the device, so these two
                    // lines must stay in this order.
                    TextBox_Power_Supply_Minimum_Voltage.Text = value.ToString();
                    TextBox_Power_Supply_Minimum_Voltage.Foreground = Brushes.Black;
                    // Write buttons start out unusable until their register has been read at least
                    // once.
                    Button_Write_Power_Supply_Minimum_Voltage.IsEnabled = true;
                }
                else if (Sbuf[6] == Sequence_Of_Power_Supply_Maximum_Voltage)
                {
                    TextBox_Power_Supply_Maximum_Voltage.Text = value.ToString();
                    TextBox_Power_Supply_Maximum_Voltage.Foreground = Brushes.Black;
                    Button_Write_Power_Supply_Maximum_Voltage.IsEnabled = true;
                }
                else if (Sbuf[6] == Sequence_Of_Over_Current_Protection_Value)
                {
                    TextBox_Over_Current_Protection_Value.Text = value.ToString();
                    TextBox_Over_Current_Protection_Value.Foreground = Brushes.Black;
                    Button_Write_Over_Current_Protection_Value.IsEnabled = true;
                }
                else if (Sbuf[6] == Sequence_Of_Mosfet_Shutdown_Temperature)
                {
                    TextBox_Mosfet_Shutdown_Temperature.Text = value.ToString();
                    TextBox_Mosfet_Shutdown_Temperature.Foreground = Brushes.Black;
                    Button_Write_Mosfet_Shutdown_Temperature.IsEnabled = true;
                }
                else if (Sbuf[6] == Sequence_Of_Motor_Shutdown_Temperature)
                {
                    TextBox_Motor_Shutdown_Temperature.Text = value.ToString();
                    TextBox_Motor_Shutdown_Temperature.Foreground = Brushes.Black;
                    Button_Write_Motor_Shutdown_Temperature.IsEnabled = true;
                }
                else if (Sbuf[6] == Sequence_Of_MCU_Shutdown_Temperature)
                {
                    TextBox_MCU_Shutdown_Temperature.Text = value.ToString();
                    TextBox_MCU_Shutdown_Temperature.Foreground = Brushes.Black;
                    Button_Write_MCU_Shutdown_Temperature.IsEnabled = true;
                }
                else if (Sbuf[6] == Sequence_Of_CAN_Watch_Dog_Period)
                {
                    TextBox_CAN_Watch_Dog_Period.Text = value.ToString();
                    TextBox_CAN_Watch_Dog_Period.Foreground = Brushes.Black;
                    Button_Write_CAN_Watch_Dog_Period.IsEnabled = true;
                }
            }
        }
        #endregion
        #region 按钮事件处理函数
        /// <summary>
        /// Static, so all instances of this window share one timer and its handler list.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer Timer_Read_All_Parameters = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Leaves for mode selection without sending a reset frame, unlike Return. Detaching first
        /// stops this window's parser from taking bytes meant for the next window.
        /// </summary>
        private void Button_Reset_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            Mode_Select_Window mode_select_window = new Mode_Select_Window(com1, CAN_ID_Start);
            this.Hide();
            mode_select_window.Show();
        }
        /// <summary>
        /// Sends the reset frame before handing over the port. Otherwise it matches Reset.
        /// </summary>
        private void Button_Return_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();

            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            Mode_Select_Window mode_select_window = new Mode_Select_Window(com1, CAN_ID_Start);
            this.Hide();
            mode_select_window.Show();
        }
        private void Button_Read_All_Parameters_Click(object sender, RoutedEventArgs e)
        {
            // Removed first, so a click during a walk still leaves a single handler.
            Timer_Read_All_Parameters.Tick -= new EventHandler(Timer_IRQHandler_Read_All_Parameters);
            Timer_Read_All_Parameters.Tick += new EventHandler(Timer_IRQHandler_Read_All_Parameters);
            // Seven registers at 70 ms each means the walk sends seven requests and then stops on
            // the eighth tick, about 560 ms after the click.
            Timer_Read_All_Parameters.Interval = new TimeSpan(0, 0, 0, 0, 70);//读取周期为70ms
            Timer_Read_All_Parameters.Start();
            // Setting this after Start is enough, because ticks run on the same UI thread and
            // cannot arrive before this handler returns. A second click during a walk starts the
            // walk again from the first register.
            enter_reader_cnt = Sequence_Start;
        }
        /// <summary>
        /// Each tick sends one read request and moves on one address, from 0x32 through 0x38. Once
        /// past 0x38, the next tick detaches itself and stops the timer, so the timer can be
        /// started again cleanly.
        /// </summary>
        private void Timer_IRQHandler_Read_All_Parameters(object sender, EventArgs e)//依次读取所有参数，读完后停止定时器
        {
            if (enter_reader_cnt <= Sequence_End)
            {
                Serial_Port_Read_Register_Value(enter_reader_cnt);
                enter_reader_cnt++;
            }
            else if (enter_reader_cnt > Sequence_End)
            {
                Timer_Read_All_Parameters.Tick -= new EventHandler(Timer_IRQHandler_Read_All_Parameters);
                Timer_Read_All_Parameters.Stop();
            }
        }

        /// <summary>
        /// Red marks text that differs from the last value read. Each of these handlers also fires
        /// when a reply fills its box, and the reply code then resets the colour.
        /// </summary>
        private void TextBox_Power_Supply_Minimum_Voltage_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Power_Supply_Minimum_Voltage.Foreground = Brushes.Red;
        }

        private void TextBox_Power_Supply_Maximum_Voltage_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Power_Supply_Maximum_Voltage.Foreground = Brushes.Red;
        }

        private void TextBox_Over_Current_Protection_Value_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Over_Current_Protection_Value.Foreground = Brushes.Red;
        }

        private void TextBox_Mosfet_Shutdown_Temperature_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Mosfet_Shutdown_Temperature.Foreground = Brushes.Red;
        }

        private void TextBox_Motor_Shutdown_Temperature_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Motor_Shutdown_Temperature.Foreground = Brushes.Red;
        }

        private void TextBox_MCU_Shutdown_Temperature_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_MCU_Shutdown_Temperature.Foreground = Brushes.Red;
        }

        private void TextBox_CAN_Watch_Dog_Period_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_CAN_Watch_Dog_Period.Foreground = Brushes.Red;
        }

        /// <summary>
        /// int.Parse rejects empty, non-numeric or out-of-int text with an exception, which the
        /// catch shows as a message box. Accepted range is 10 to 60, and anything outside warns and
        /// returns without sending.
        /// </summary>
        private void Button_Write_Power_Supply_Minimum_Voltage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int val = int.Parse(TextBox_Power_Supply_Minimum_Voltage.Text);
                if (val > 60)
                {
                    System.Windows.MessageBox.Show("输入的电压值过高", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (val < 10)
                {
                    System.Windows.MessageBox.Show("输入的电压值过低", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    Serial_Port_Write_Register_Value(Sequence_Of_Power_Supply_Minimum_Voltage, val);
                }
            }
            catch (Exception except)
            {
                MessageBox.Show(except.Message);
            }
        }

        /// <summary>
        /// Same flow as the minimum voltage button, but the upper limit is 80. Nothing here checks
        /// the value against the minimum voltage.
        /// </summary>
        private void Button_Write_Power_Supply_Maximum_Voltage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int val = int.Parse(TextBox_Power_Supply_Maximum_Voltage.Text);
                if (val > 80)
                {
                    System.Windows.MessageBox.Show("输入的电压值过高", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (val < 10)
                {
                    System.Windows.MessageBox.Show("输入的电压值过低", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    Serial_Port_Write_Register_Value(Sequence_Of_Power_Supply_Maximum_Voltage, val);
                }
            }
            catch (Exception except)
            {
                MessageBox.Show(except.Message);
            }
        }

        /// <summary>
        /// No range check: any int that parses is sent, including negative values, which travel as
        /// their two's-complement bytes.
        /// </summary>
        private void Button_Write_Over_Current_Protection_Value_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int val = int.Parse(TextBox_Over_Current_Protection_Value.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Over_Current_Protection_Value, val);
            }
            catch (Exception except)
            {
                MessageBox.Show(except.Message);
            }
        }

        /// <summary>
        /// Accepted range is 30 to 180. The Motor and MCU temperature buttons below use the same
        /// limits.
        /// </summary>
        private void Button_Write_Mosfet_Shutdown_Temperature_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int val = int.Parse(TextBox_Mosfet_Shutdown_Temperature.Text);
                if (val > 180)
                {
                    System.Windows.MessageBox.Show("输入的温度值过高", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (val < 30)
                {
                    System.Windows.MessageBox.Show("输入的温度值过低", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    Serial_Port_Write_Register_Value(Sequence_Of_Mosfet_Shutdown_Temperature, val);
                }
            }
            catch (Exception except)
            {
                MessageBox.Show(except.Message);
            }
        }

        private void Button_Write_Motor_Shutdown_Temperature_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int val = int.Parse(TextBox_Motor_Shutdown_Temperature.Text);
                if (val > 180)
                {
                    System.Windows.MessageBox.Show("输入的温度值过高", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (val < 30)
                {
                    System.Windows.MessageBox.Show("输入的温度值过低", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    Serial_Port_Write_Register_Value(Sequence_Of_Motor_Shutdown_Temperature, val);
                }
            }
            catch (Exception except)
            {
                MessageBox.Show(except.Message);
            }
        }

        private void Button_Write_MCU_Shutdown_Temperature_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int val = int.Parse(TextBox_MCU_Shutdown_Temperature.Text);
                if (val > 180)
                {
                    System.Windows.MessageBox.Show("输入的温度值过高", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (val < 30)
                {
                    System.Windows.MessageBox.Show("输入的温度值过低", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    Serial_Port_Write_Register_Value(Sequence_Of_MCU_Shutdown_Temperature, val);
                }
            }
            catch (Exception except)
            {
                MessageBox.Show(except.Message);
            }
        }

        /// <summary>
        /// No range check, as with over-current: any parsed int, zero or negative included, is
        /// written to the watchdog register.
        /// </summary>
        private void Button_Write_CAN_Watch_Dog_Period_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int val = int.Parse(TextBox_CAN_Watch_Dog_Period.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_CAN_Watch_Dog_Period, val);
            }
            catch (Exception except)
            {
                MessageBox.Show(except.Message);
            }
        }
        #endregion
    }
}
