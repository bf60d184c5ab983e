/*
 * Reads and writes eight floating-point tuning parameters held in a motor controller, over a
 * serial port, using fixed 13-byte frames. The constructor derives three address bytes from the
 * CAN ID and hooks the port's DataReceived event. Each event is posted to the UI thread, where
 * Process_COM_Receive parses feedback frames and fills the matching text box. Reading is paced by
 * a static DispatcherTimer that requests addresses 0 to 7 one per tick. Writing uses a second
 * timer that sends one pair of parameters, with write_pid_sequence tracking which one is next.
 * Text boxes are checked as they change, and Return sends a reset frame and detaches the receive
 * handler before showing the mode selection window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO.Ports;

namespace IxmeVex
{
    /// <summary>
    /// PID_Settings_Window.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class PID_Settings_Window : Window
    {
        /// <summary>
        /// Kept whole so Button_Return_Click can pass it on, but only bits 8 to 28 reach the
        /// frames, through the three ID bytes below.
        /// </summary>
        int CAN_ID_Start;
        byte Sequence_Of_CAN_ID1;       //命令帧的电机ID1
        byte Sequence_Of_CAN_ID2;       //命令帧的电机ID2
        byte Sequence_Of_CAN_ID3;       //命令帧的电机ID3
        /// <summary>
        /// The port comes from the caller and is handed back to the mode selection window on
        /// return; this window only attaches and detaches its own handler.
        /// </summary>
        private SerialPort com1;
        //命令帧的顺序号
        byte Sequence_Of_Header = Convert.ToByte("88", 16);
        /// <summary>
        /// Byte 4 of a frame holds either this reset value or the EEPROM value used by read, write
        /// and feedback frames; byte 5 then holds the read, write or feedback command.
        /// </summary>
        byte Sequence_Of_Reset = Convert.ToByte("00", 16);
        byte Sequence_Of_EEPROM = Convert.ToByte("0E", 16);         //eeprom 以16进制传送过去就是0E
        byte Sequence_Of_CMD_Write = Convert.ToByte("57", 16);
        byte Sequence_Of_CMD_Read = Convert.ToByte("52", 16);
        byte Sequence_Of_CMD_Feedback = Convert.ToByte("46", 16);
        /// <summary>
        /// These two bounds drive the read sweep; they match the lowest and highest register
        /// addresses below, so one sweep covers addresses 0 through 7 inclusive.
        /// </summary>
        byte Sequence_Start = Convert.ToByte("0", 10);
        byte Sequence_End = Convert.ToByte("7", 10);
        /// <summary>
        /// Register addresses come in adjacent pairs, such as Current_P 0 and Current_I 1, because
        /// each write handler moves from the first to the second by incrementing.
        /// </summary>
        byte Sequence_Of_Current_P = Convert.ToByte("0", 10);
        byte Sequence_Of_Current_I = Convert.ToByte("1", 10);
        byte Sequence_Of_Velocity_P = Convert.ToByte("2", 10);
        byte Sequence_Of_Velocity_I = Convert.ToByte("3", 10);
        byte Sequence_Of_Position_P = Convert.ToByte("4", 10);
        byte Sequence_Of_Position_D = Convert.ToByte("5", 10);
        byte Sequence_Of_MIT_P = Convert.ToByte("6", 10);
        byte Sequence_Of_MIT_D = Convert.ToByte("7", 10);
        public PID_Settings_Window(SerialPort comx, int can_id_start)
        {
            this.CAN_ID_Start = can_id_start;
            // Worked example: CAN_ID_Start 0x12345678 gives ID1 0x12, ID2 0x34 and ID3 0x56; the
            // low byte 0x78 is dropped, and the 0x1f mask clears the top three bits.
            Sequence_Of_CAN_ID1 = (byte)((this.CAN_ID_Start & 0x1f000000) >> 24);
            Sequence_Of_CAN_ID2 = (byte)((this.CAN_ID_Start & 0xff0000) >> 16);
            Sequence_Of_CAN_ID3 = (byte)((this.CAN_ID_Start & 0xff00) >> 8);
            this.InitializeComponent();
            com1 = comx;
            try
            {
                // A failure here is only shown to the user; the constructor then carries on and
                // still sets up the port.
                com1.DiscardInBuffer();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // Drops anything already waiting, so the first frame parsed is a reply to this
            // window's own requests.
            com1.ReadExisting();
            com1.RtsEnable = true;
            com1.NewLine = "/r/n";
            // This handler must be detached before the port is handed to another window, which
            // Button_Return_Click does.
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
        }

        /// <summary>
        /// Sends a reset frame and then ends the whole process, not only this window.
        /// </summary>
        private void PID_Settings_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();
            Environment.Exit(Environment.ExitCode);
        }

        /// <summary>
        /// A reset frame is the header, the three ID bytes and the reset kind, with 0x55 filling
        /// bytes 5 to 12, giving the same 13-byte length as every other frame.
        /// </summary>
        private void Serial_Port_Send_Reset_Command()
        {
            byte[] send_temp = new byte[13];
            send_temp[0] = Sequence_Of_Header;
            send_temp[1] = Sequence_Of_CAN_ID1;
            send_temp[2] = Sequence_Of_CAN_ID2;
            send_temp[3] = Sequence_Of_CAN_ID3;
            send_temp[4] = Sequence_Of_Reset;
            send_temp[5] = Convert.ToByte("55", 16);
            send_temp[6] = Convert.ToByte("55", 16);
            send_temp[7] = Convert.ToByte("55", 16);
            send_temp[8] = Convert.ToByte("55", 16);
            send_temp[9] = Convert.ToByte("55", 16);
            send_temp[10] = Convert.ToByte("55", 16);
            send_temp[11] = Convert.ToByte("55", 16);
            send_temp[12] = Convert.ToByte("55", 16);
            com1.Write(send_temp, 0, 13);
        }

        /// <summary>
        /// Byte 6 carries the register address. The reply arrives later as a feedback frame and is
        /// handled by Process_COM_Receive, not here.
        /// </summary>
        private void Serial_Port_Read_Register_Value(byte Addr)       //此命令功能为读取相应地址的值
        {
            byte[] send_temp = new byte[13];
            send_temp[0] = Sequence_Of_Header;
            send_temp[1] = Sequence_Of_CAN_ID1;
            send_temp[2] = Sequence_Of_CAN_ID2;
            send_temp[3] = Sequence_Of_CAN_ID3;
            send_temp[4] = Sequence_Of_EEPROM;
            send_temp[5] = Sequence_Of_CMD_Read;
            send_temp[6] = Addr;
            send_temp[7] = Convert.ToByte("55", 16);
            send_temp[8] = Convert.ToByte("55", 16);
            send_temp[9] = Convert.ToByte("55", 16);
            send_temp[10] = Convert.ToByte("55", 16);
            send_temp[11] = Convert.ToByte("55", 16);
            send_temp[12] = Convert.ToByte("55", 16);
            com1.Write(send_temp, 0, 13);
        }

        /// <summary>
        /// The value goes big-endian into bytes 7 to 10, so 0x3F800000 (the bit pattern of 1.0f) is
        /// sent as 3F 80 00 00. Bytes 11 and 12 are filler.
        /// </summary>
        private void Serial_Port_Write_Register_Value(byte Addr, int Value)            //此命令功能为将相应内容写入到确定地址里
        {
            byte[] send_temp = new byte[13];
            send_temp[0] = Sequence_Of_Header;
            send_temp[1] = Sequence_Of_CAN_ID1;
            send_temp[2] = Sequence_Of_CAN_ID2;
            send_temp[3] = Sequence_Of_CAN_ID3;
            send_temp[4] = Sequence_Of_EEPROM;
            send_temp[5] = Sequence_Of_CMD_Write;
            send_temp[6] = Addr;
            send_temp[7] = Convert.ToByte((Value >> 24) & 0xff);
            send_temp[8] = Convert.ToByte((Value >> 16) & 0xff);
            send_temp[9] = Convert.ToByte((Value >> 8) & 0xff);
            send_temp[10] = Convert.ToByte(Value & 0xff);
            send_temp[11] = Convert.ToByte("55", 16);
            send_temp[12] = Convert.ToByte("55", 16);
            com1.Write(send_temp, 0, 13);
        }

        /// <summary>
        /// Sends a reset and detaches the receive handler, so this window stops taking frames from
        /// the shared port, then hides this window and shows the mode selection window on the same
        /// port.
        /// </summary>
        private void Button_Return_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            Mode_Select_Window ModeSelectWindow = new Mode_Select_Window(com1, CAN_ID_Start);
            this.Hide();
            ModeSelectWindow.Show();
        }

        /// <summary>
        /// SerialPort raises DataReceived on a worker thread, so parsing is posted to this window's
        /// Dispatcher, where the text boxes may be touched.
        /// </summary>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(Process_COM_Receive));      //delegate用于跨线程消息传递
        }

        public delegate void delegate1();

        /// <summary>
        /// Takes exactly one 13-byte frame per pass. With fewer bytes waiting it returns and leaves
        /// them for a later event.
        /// </summary>
        public void Process_COM_Receive()
        {
            byte[] rec_temp = new byte[13];
            int bytes_num;
            bytes_num = com1.BytesToRead;        //串口可用字节数
            if (bytes_num < 13) return;
            com1.Read(rec_temp, 0, 13);
            // One event can bring several frames; while another whole frame waits, a further pass
            // is queued for it.
            if (com1.BytesToRead >= 13) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(Process_COM_Receive));
            // A first byte other than the header means the stream is out of step with frame
            // boundaries; discarding everything buffered lets the next frame start clean.
            if (rec_temp[0] != Sequence_Of_Header)
                com1.ReadExisting();
            else
            {
                // Frames for another ID, or that are not EEPROM feedback frames, are dropped
                // without notice.
                if ((rec_temp[1] != Sequence_Of_CAN_ID1) || (rec_temp[2] != Sequence_Of_CAN_ID2) || (rec_temp[3] != Sequence_Of_CAN_ID3) || (rec_temp[4] != Sequence_Of_EEPROM) || (rec_temp[5] != Sequence_Of_CMD_Feedback)) return;
                // Byte 7 is the most significant, mirroring Serial_Port_Write_Register_Value:
                // bytes 3F 80 00 00 give 0x3F800000, which the next line turns into 1.0.
                int Para = rec_temp[7] << 24 | rec_temp[8] << 16 | rec_temp[9] << 8 | rec_temp[10];
                float Para_Float = BitConverter.ToSingle(BitConverter.GetBytes(Para), 0);   //先将int转化为byte[]Little_endian，再转化为float | System.BitConvert是按照Little_endian整理数字
                // Byte 6 is the register address and picks the text box. Setting Text raises
                // TextChanged, which turns the box red through TextBox_Change_Check, so Foreground
                // is set back to black afterwards to mark a value read from the device.
                if (rec_temp[6] == Sequence_Of_Current_P)
                {
                    TextBox_Current_P.Text = Para_Float.ToString();
                    TextBox_Current_P.Foreground = Brushes.Black;       //如果毫无反应，可能Brushes.后面的单词敲错了
                    return;
                }
                // Only the second value of each pair enables that group's write button, so a group
                // can be written only once its second value has been read back. Addresses outside
                // 0 to 7 match no branch and are ignored.
                if (rec_temp[6] == Sequence_Of_Current_I)
                {
                    TextBox_Current_I.Text = Para_Float.ToString();
                    TextBox_Current_I.Foreground = Brushes.Black;
                    Button_Write_Current_PID.IsEnabled = true;
                    return;
                }
                if (rec_temp[6] == Sequence_Of_Velocity_P)
                {
                    TextBox_Velocity_P.Text = Para_Float.ToString();
                    TextBox_Velocity_P.Foreground = Brushes.Black;
                    return;
                }
                if (rec_temp[6] == Sequence_Of_Velocity_I)
                {
                    TextBox_Velocity_I.Text = Para_Float.ToString();
                    TextBox_Velocity_I.Foreground = Brushes.Black;
                    Button_Write_Velocity_PID.IsEnabled = true;
                    return;
                }
                if (rec_temp[6] == Sequence_Of_Position_P)
                {
                    TextBox_Position_P.Text = Para_Float.ToString();
                    TextBox_Position_P.Foreground = Brushes.Black;
                    return;
                }
                if (rec_temp[6] == Sequence_Of_Position_D)
                {
                    TextBox_Position_D.Text = Para_Float.ToString();
                    TextBox_Position_D.Foreground = Brushes.Black;
                    Button_Write_Position_PID.IsEnabled = true;
                    return;
                }
                if (rec_temp[6] == Sequence_Of_MIT_P)
                {
                    TextBox_MIT_P.Text = Para_Float.ToString();
                    TextBox_MIT_P.Foreground = Brushes.Black;
                    return;
                }
                if (rec_temp[6] == Sequence_Of_MIT_D)
                {
                    TextBox_MIT_D.Text = Para_Float.ToString();
                    TextBox_MIT_D.Foreground = Brushes.Black;
                    Button_Write_MIT_PID.IsEnabled = true;
                    return;
                }

            }
        }

        /// <summary>
        /// Next address the read sweep will request; it runs from Sequence_Start up to one past
        /// Sequence_End.
        /// </summary>
        private byte enter_reader_cnt;

        private void Button_Read_PID_All_Click(object sender, RoutedEventArgs e)
        {
            // This sends eight read requests, one per 50 ms tick, for addresses Sequence_Start to
            // Sequence_End; each reply is handled by Process_COM_Receive.
            // Removed first, so a click during a sweep still leaves a single handler.
            Timer_Read_PID.Tick -= new EventHandler(Time_Cycle_Read_PID_All);
            Timer_Read_PID.Tick += new EventHandler(Time_Cycle_Read_PID_All);
            Timer_Read_PID.Interval = new TimeSpan(0, 0, 0, 0, 50);     //每次变化之间间隔多久
            Timer_Read_PID.Start();
            // Setting the counter after Start is still in time: DispatcherTimer ticks run on this
            // same thread, so no tick can run before this handler returns.
            enter_reader_cnt = Sequence_Start;
        }

        /// <summary>
        /// Ticks with counter 0 to 7 each send one read request; the ninth tick sees 8, detaches
        /// and stops, so a sweep takes about 450 ms at 50 ms per tick.
        /// </summary>
        private void Time_Cycle_Read_PID_All(object sender, EventArgs e)
        {
            if (enter_reader_cnt <= Sequence_End)
            {
                Serial_Port_Read_Register_Value(enter_reader_cnt);
                enter_reader_cnt++;
            }
            else if (enter_reader_cnt > Sequence_End)
            {
                Timer_Read_PID.Tick -= new EventHandler(Time_Cycle_Read_PID_All);
                Timer_Read_PID.Stop();
            }

        }

        /// <summary>
        /// Runs on every edit. It first marks the box red as edited but not read back. A negative
        /// number is replaced by 0 and the caret moved to the end; that change raises TextChanged
        /// again, and "0" parses, so it stops there.
        /// </summary>
        private void TextBox_Change_Check(TextBox this_textbox)
        {
            try
            {
                this_textbox.Foreground = Brushes.Red;
                float para = float.Parse(this_textbox.Text);
                if (para < 0)
                {
                    this_textbox.Text = 0.ToString();
                    this_textbox.Select(this_textbox.Text.Length, 0);
                }
            }
            catch
            {
                // Text that does not parse loses its last character and a warning is shown; for
                // example "1.2a" becomes "1.2". Empty text and a lone "." are left as they are so
                // typing can go on. The removal raises TextChanged, so the shortened text is
                // checked again.
                if (this_textbox.Text != "" && this_textbox.Text != ".")
                {
                    this_textbox.Text = this_textbox.Text.Remove(this_textbox.Text.Length - 1);
                    this_textbox.Select(this_textbox.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                }
            }
        }

        /// <summary>
        /// Parses the box and reinterprets the float's bits as an int, so 1.0 becomes 0x3F800000
        /// and is sent by Serial_Port_Write_Register_Value. Any exception, whether from parsing or
        /// from the port write, gives false.
        /// </summary>
        private bool Write_PID_Value(byte sequence, TextBox this_textbox)
        {
            try
            {
                float this_value = float.Parse(this_textbox.Text);
                int this_para = BitConverter.ToInt32(BitConverter.GetBytes(this_value), 0);
                Serial_Port_Write_Register_Value(sequence, this_para);
                return true;
            }
            catch
            {
                return false;  //异常,说明输入数据无效
            }
        }

        /// <summary>
        /// Next register address to write. All four write groups share it and the one write timer.
        /// </summary>
        private byte write_pid_sequence;

        private void Button_Write_Current_PID_Click(object sender, RoutedEventArgs e)
        {
            // Removed first, so a second click while writing still leaves a single handler.
            Timer_Write_PID.Tick -= new EventHandler(Timer_IRQHandler_For_Write_Current_PID);
            Timer_Write_PID.Tick += new EventHandler(Timer_IRQHandler_For_Write_Current_PID);
            Timer_Write_PID.Interval = TimeSpan.FromMilliseconds(100);
            Timer_Write_PID.Start();
            write_pid_sequence = Sequence_Of_Current_P;
        }
        private void Timer_IRQHandler_For_Write_Current_PID(object sender, EventArgs e)
        {
            bool error_flag = false;
            bool result;
            if (write_pid_sequence == Sequence_Of_Current_P)
            {
                result = Write_PID_Value(write_pid_sequence, TextBox_Current_P);
                if (result == false)
                {
                    error_flag = true;
                    MessageBox.Show("电流模式的电流P参数，数值无效", "警告");
                }
            }
            else if (write_pid_sequence == Sequence_Of_Current_I)
            {
                result = Write_PID_Value(write_pid_sequence, TextBox_Current_I);
                if (result == false)
                {
                    error_flag = true;
                    MessageBox.Show("电流模式的电流I参数，数值无效", "警告");
                }
            }
            // The non-short-circuit | works like || here, because both sides are plain bool values
            // with no side effects.
            if ((write_pid_sequence > Sequence_Of_Current_I) | error_flag)
            {
                Timer_Write_PID.Tick -= new EventHandler(Timer_IRQHandler_For_Write_Current_PID);
                Timer_Write_PID.Stop();
            }
            write_pid_sequence++;
        }

        /// <summary>
        /// Starts the velocity pair, addresses 2 and 3, on the same shared timer and counter as the
        /// other groups.
        /// </summary>
        private void Button_Write_Velocity_PID_Click(object sender, RoutedEventArgs e)
        {
            Timer_Write_PID.Tick -= new EventHandler(Timer_IRQHandler_For_Write_Velocity_PID);
            Timer_Write_PID.Tick += new EventHandler(Timer_IRQHandler_For_Write_Velocity_PID);
            Timer_Write_PID.Interval = TimeSpan.FromMilliseconds(100);
            Timer_Write_PID.Start();
            write_pid_sequence = Sequence_Of_Velocity_P;
        }
        private void Timer_IRQHandler_For_Write_Velocity_PID(object sender, EventArgs e)
        {
            bool error_flag = false;
            bool result;
            if (write_pid_sequence == Sequence_Of_Velocity_P)
            {
                result = Write_PID_Value(write_pid_sequence, TextBox_Velocity_P);
                if (result == false)
                {
                    error_flag = true;
                    MessageBox.Show("电流速度模式的速度P参数，数值无效", "警告");
                }
            }
            else if (write_pid_sequence == Sequence_Of_Velocity_I)
            {
                result = Write_PID_Value(write_pid_sequence, TextBox_Velocity_I);
                if (result == false)
                {
                    error_flag = true;
                    MessageBox.Show("电流速度模式的速度I参数，数值无效", "警告");
                }
            }
            if ((write_pid_sequence > Sequence_Of_Velocity_I) | error_flag)
            {
                Timer_Write_PID.Tick -= new EventHandler(Timer_IRQHandler_For_Write_Velocity_PID);
                Timer_Write_PID.Stop();
            }
            write_pid_sequence++;
        }

        /// <summary>
        /// Starts the position pair, addresses 4 and 5, using the same pattern as the other write
        /// buttons.
        /// </summary>
        private void Button_Write_Position_PID_Click(object sender, RoutedEventArgs e)
        {
            Timer_Write_PID.Tick -= new EventHandler(Timer_IRQHandler_For_Write_Position_PID);
            Timer_Write_PID.Tick += new EventHandler(Timer_IRQHandler_For_Write_Position_PID);
            Timer_Write_PID.Interval = TimeSpan.FromMilliseconds(100);
            Timer_Write_PID.Start();
            write_pid_sequence = Sequence_Of_Position_P;
        }
        /// <summary>
        /// Writes position P and then D, one per tick. A failure stops the timer at once, so D is
        /// not sent if P fails.
        /// </summary>
        private void Timer_IRQHandler_For_Write_Position_PID(object sender, EventArgs e)
        {
            bool error_flag = false;
            bool result;
            if (write_pid_sequence == Sequence_Of_Position_P)
            {
                result = Write_PID_Value(write_pid_sequence, TextBox_Position_P);
                if (result == false)
                {
                    error_flag = true;
                    MessageBox.Show("电流速度位置模式的位置P参数，数值无效", "警告");
                }
            }
            else if (write_pid_sequence == Sequence_Of_Position_D)
            {
                result = Write_PID_Value(write_pid_sequence, TextBox_Position_D);
                if (result == false)
                {
                    error_flag = true;
                    MessageBox.Show("电流速度位置模式的位置D参数，数值无效", "警告");
                }
            }
            if ((write_pid_sequence > Sequence_Of_Position_D) | error_flag)
            {
                Timer_Write_PID.Tick -= new EventHandler(Timer_IRQHandler_For_Write_Position_PID);
                Timer_Write_PID.Stop();
            }
            write_pid_sequence++;
        }

        /// <summary>
        /// Starts the MIT pair, addresses 6 and 7, the last two registers covered by the read
        /// sweep.
        /// </summary>
        private void Button_Write_MIT_PID_Click(object sender, RoutedEventArgs e)
        {
            Timer_Write_PID.Tick -= new EventHandler(Timer_IRQHandler_For_Write_MIT_PID);
            Timer_Write_PID.Tick += new EventHandler(Timer_IRQHandler_For_Write_MIT_PID);
            Timer_Write_PID.Interval = TimeSpan.FromMilliseconds(100);
            Timer_Write_PID.Start();
            write_pid_sequence = Sequence_Of_MIT_P;
        }
        /// <summary>
        /// Writes MIT P and then D, one per tick. Stopping on the third tick relies on D being the
        /// highest address, 7.
        /// </summary>
        private void Timer_IRQHandler_For_Write_MIT_PID(object sender, EventArgs e)
        {
            bool error_flag = false;
            bool result;
            if (write_pid_sequence == Sequence_Of_MIT_P)
            {
                result = Write_PID_Value(write_pid_sequence, TextBox_MIT_P);
                if (result == false)
                {
                    error_flag = true;
                    MessageBox.Show("电流位置模式的位置P参数，数值无效", "警告");
                }
            }
            else if (write_pid_sequence == Sequence_Of_MIT_D)
            {
                result = Write_PID_Value(write_pid_sequence, TextBox_MIT_D);
                if (result == false)
                {
                    error_flag = true;
                    MessageBox.Show("电流位置模式的位置D参数，数值无效", "警告");
                }
            }
            if ((write_pid_sequence > Sequence_Of_MIT_D) | error_flag)
            {
                Timer_Write_PID.Tick -= new EventHandler(Timer_IRQHandler_For_Write_MIT_PID);
                Timer_Write_PID.Stop();
            }
            write_pid_sequence++;
        }


        /// <summary>
        /// Each TextChanged handler passes its own box to TextBox_Change_Check. This also fires for
        /// text set by Process_COM_Receive, which is why that method resets the colour afterwards.
        /// </summary>
        private void TextBox_Current_P_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Change_Check(TextBox_Current_P);
        }

        private void TextBox_Current_I_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Change_Check(TextBox_Current_I);
        }

        private void TextBox_Velocity_P_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Change_Check(TextBox_Velocity_P);
        }

        private void TextBox_Velocity_I_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Change_Check(TextBox_Velocity_I);
        }

        private void TextBox_Position_P_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Change_Check(TextBox_Position_P);
        }

        private void TextBox_Position_D_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Change_Check(TextBox_Position_D);
        }

        private void TextBox_MIT_P_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Change_Check(TextBox_MIT_P);
        }

        private void TextBox_MIT_D_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Change_Check(TextBox_MIT_D);
        }


        /// <summary>
        /// Both timers are static, so every instance of this window shares them. Detaching with a
        /// new delegate works because delegates to the same method and target compare equal.
        /// </summary>
        private static DispatcherTimer Timer_Read_PID = new DispatcherTimer();
        private static DispatcherTimer Timer_Write_PID = new DispatcherTimer();
    }
}
