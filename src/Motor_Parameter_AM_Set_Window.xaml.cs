/*
 * Edits a motor controller's stored parameters over a serial port shared with other windows, using
 * fixed 13-byte frames addressed to one CAN ID. Outgoing frames come from the reset, read, write
 * and auto-set routines. Replies arrive through the port's DataReceived event and are marshalled
 * onto the UI thread. Process_COM_Receive decodes them, fills the matching control, paints it
 * black and enables its write button. A static 50 ms timer reads every address from 0x14 to 0x2F,
 * one per tick, and the reply to the last one enables auto-set. Editing a field paints it red
 * until a device reply overwrites it, and an auto-set run keeps Read and Return disabled until the
 * device sends its completion frame.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using System.IO.Ports;
using System.Runtime;
using System.Net.Sockets;

namespace IxmeVex
{
    /// <summary>
    /// Motor_Parameter_AM_Set_Window.xaml 的交互逻辑
    /// </summary>

    public partial class Motor_Parameter_AM_Set_Window : Window
    {
        /// <summary>
        /// Full start ID as passed in, kept so Return can hand the same value to the mode-selection
        /// window.
        /// </summary>
        int CAN_ID_Start;
        /// <summary>
        /// Bytes 1 to 3 of every sent frame, and the values every received frame must match. They
        /// are computed once in the constructor from CAN_ID_Start and never change afterwards.
        /// </summary>
        byte Sequence_Of_CAN_ID1;
        byte Sequence_Of_CAN_ID2;
        byte Sequence_Of_CAN_ID3;


        /// <summary>
        /// The port belongs to the caller and is passed on to the next window on Return. This
        /// window only attaches and detaches its receive handler and writes frames to it.
        /// </summary>
        SerialPort com1 = null;

        /// <summary>
        /// Static, so all instances of this window share one timer. The read sweep adds its Tick
        /// handler when a sweep starts and removes it when the sweep ends.
        /// </summary>
        static DispatcherTimer Timer_Read_All_Parameters = new DispatcherTimer();


        /// <summary>
        /// Next register address the sweep will request. It is reset to Sequence_Start on each
        /// click and advanced by one per tick.
        /// </summary>
        byte enter_reader_cnt = 0;

        /// <summary>
        /// Byte 0 of every sent frame; a received frame whose byte 0 differs causes the whole
        /// receive buffer to be discarded.
        /// </summary>
        byte Sequence_Of_Header = 0x88;
        /// <summary>
        /// Byte 4 values: 0x00 appears only in the reset frame, 0x0E in every other sent frame, and
        /// only 0x0E is accepted on receive.
        /// </summary>
        byte Sequence_Of_Reset = 0x00;
        byte Sequence_Of_EEPROM = 0x0E;
        /// <summary>
        /// Byte 5 command codes. Write, read and auto-set are sent, and only the feedback code is
        /// accepted in a reply.
        /// </summary>
        byte Sequence_Of_CMD_Write = 0x57;
        byte Sequence_Of_CMD_Read = 0x52;
        byte Sequence_Of_CMD_Feedback = 0x46;   // 70
        byte Sequence_Of_CMD_Auto_Set = 0x41;   // 65

        /// <summary>
        /// Inclusive address range of the read sweep: 0x14 to 0x2F is 28 requests, one per 50 ms
        /// tick, about 1.4 s in all. Addresses in the range with no field below, such as 0x1C, 0x1D
        /// and 0x23 to 0x27, are still requested, and their replies match no branch.
        /// </summary>
        byte Sequence_Start = 0x14;    // 20
        byte Sequence_End = 0x2F;      // 47

        /// <summary>
        /// Byte 6 register addresses. Each one is requested by the sweep, written by its own button
        /// and decoded by one branch of Process_COM_Receive.
        /// </summary>
        byte Sequence_Of_ADC_Current_Center_Value_A = 0x14;   // 20
        byte Sequence_Of_ADC_Current_Center_Value_B = 0x15;   // 21
        byte Sequence_Of_ADC_Current_Center_Value_C = 0x16;   // 22
        byte Sequence_Of_Brake_Locker_Direction = 0x17;       // 23
        byte Sequence_Of_Motor_Encoder_Direction = 0x18;      // 24
        byte Sequence_Of_Motor_Encoder_Zero_Point = 0x19;     // 25
        byte Sequence_Of_Motor_Pole_Pair_Number = 0x1A;       // 26
        byte Sequence_Of_Reducer_Encoder_Direction = 0x1B;    // 27

        byte Sequence_Of_Position_Mode_Selected_Encoder = 0x1E;   // 30
        byte Sequence_Of_Reduction_Ratio_Numerator = 0x1F;        // 31
        byte Sequence_Of_Reduction_Ratio_Denominator = 0x20;      // 32
        byte Sequence_Of_Reducer_Encoder_Zero_Bias = 0x21;        // 33
        byte Sequence_Of_Auto_Return_Zero_Point = 0x22;           // 34

        byte Sequence_Of_Openloop_Acceleration = 0x28;    // 40
        byte Sequence_Of_Openloop_Deceleration = 0x29;    // 41
        byte Sequence_Of_Velocity_Acceleration = 0x2A;    // 42
        byte Sequence_Of_Velocity_Deceleration = 0x2B;    // 43
        byte Sequence_Of_Max_Current_Limit = 0x2C;        // 44
        byte Sequence_Of_Max_Velocity_Limit = 0x2D;       // 45
        byte Sequence_Of_Negative_Position_Limit = 0x2E;  // 46
        byte Sequence_Of_Positive_Position_Limit = 0x2F;  // 47

        /// <summary>
        /// Address 0x3F lies outside the sweep. A feedback frame at this address carrying exactly
        /// Const_Complete_Flag ends an auto-set run, and any other value there is ignored.
        /// </summary>
        byte Sequence_Of_Const_Complete_Flag = 0x3F;      // 63
        int Const_Complete_Flag = 0x12ED_572E;

        /// <summary>
        /// The receive path finds these strings with IndexOf, and the write buttons parse or
        /// compare the combo text. Renaming an entry therefore breaks both reading and writing that
        /// field.
        /// </summary>
        List<string> ItemSource_Brake_Locker_Direction = new List<string>();

        List<string> ItemSource_Motor_Encoder_Direction = new List<string>();

        List<string> ItemSource_Reducer_Encoder_Direction = new List<string>();

        List<string> ItemSource_Auto_Return_Zero_Point = new List<string>();

        List<string> ItemSource_Position_Mode_Selected_Encoder = new List<string>();


        public Motor_Parameter_AM_Set_Window(SerialPort comx, int can_id_start)
        {
            // Worked example: 0x0312_3400 gives ID1 0x03, ID2 0x12 and ID3 0x34. Only the low five
            // bits of the top byte are kept and the lowest byte is dropped, so start IDs that
            // differ only in those bits produce identical frames.
            CAN_ID_Start = can_id_start;
            Sequence_Of_CAN_ID1 = (byte) ((CAN_ID_Start & 0x1F00_0000) >> 24);
            Sequence_Of_CAN_ID2 = (byte) ((CAN_ID_Start & 0x00FF_0000) >> 16);
            Sequence_Of_CAN_ID3 = (byte) ((CAN_ID_Start & 0x0000_FF00) >> 8);


            // InitializeComponent must run before any control is touched; the combo boxes filled
            // below are created by it.
            InitializeComponent();

            com1 = comx;
            // From here on, this window reads every byte arriving on the shared port until Return
            // detaches the handler.
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);



            // Each combo gets exactly two entries. While nothing is selected its Text is empty,
            // and the write buttons reject that.
            ItemSource_Brake_Locker_Direction.Add("+1");
            ItemSource_Brake_Locker_Direction.Add("-1");
            ComboBox_Brake_Locker_Direction.ItemsSource = ItemSource_Brake_Locker_Direction;


            ItemSource_Motor_Encoder_Direction.Add("+1");
            ItemSource_Motor_Encoder_Direction.Add("-1");
            ComboBox_Motor_Encoder_Direction.ItemsSource = ItemSource_Motor_Encoder_Direction;

            ItemSource_Reducer_Encoder_Direction.Add("+1");
            ItemSource_Reducer_Encoder_Direction.Add("-1");
            ComboBox_Reducer_Encoder_Direction.ItemsSource = ItemSource_Reducer_Encoder_Direction;


            ItemSource_Auto_Return_Zero_Point.Add("Yes");
            ItemSource_Auto_Return_Zero_Point.Add("No");
            ComboBox_Auto_Return_Zero_Point.ItemsSource = ItemSource_Auto_Return_Zero_Point;


            ItemSource_Position_Mode_Selected_Encoder.Add("Motor");
            ItemSource_Position_Mode_Selected_Encoder.Add("Reducer");
            ComboBox_Position_Mode_Selected_Encoder.ItemsSource = ItemSource_Position_Mode_Selected_Encoder;
        }


        /// <summary>
        /// When this handler runs, it sends the reset frame and then ends the whole process, not
        /// just this window, with the current exit code.
        /// </summary>
        private void Motor_Parameter_AM_Set_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();
            System.Environment.Exit(System.Environment.ExitCode);
        }





        // comx 数据到达 接收中断响应
        public delegate void delegate1(); // 终止 操作BYTE数组变量 原问题所在页

        /// <summary>
        /// SerialPort raises DataReceived on a worker thread, so decoding is queued to the UI
        /// thread, where the controls may be touched. The event only triggers a check, and the byte
        /// count is read again there.
        /// </summary>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(Process_COM_Receive));
        }

        /// <summary>
        /// This handles one 13-byte frame per call, and queues another call for any whole frame
        /// still waiting. The frame layout is: header, three ID bytes, area byte, command,
        /// address, four value bytes (big-endian), then two filler bytes.
        /// </summary>
        public void Process_COM_Receive()
        {
            byte[] received_buff = new byte[13];    // 每次接收一帧指令?

            // With fewer than 13 bytes buffered nothing is read. The partial frame stays in the
            // port buffer until a later DataReceived event brings the rest.
            int received_bytes_cnt = com1.BytesToRead;
            if (received_bytes_cnt < 13) return;

            com1.Read(received_buff, 0, 13);
            // One event can bring several frames; while another whole frame waits, a further pass
            // is queued for it.
            if (com1.BytesToRead >= 13) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(Process_COM_Receive));

            // A wrong first byte means the stream is out of step. Everything buffered is thrown
            // away, including any whole frames behind it, so resynchronisation happens on the next
            // frame that starts cleanly. A pass queued above then finds the buffer short and
            // returns, unless new bytes have arrived.
            if (received_buff[0] != Sequence_Of_Header)
            {
                // 数据帧无效, 丢弃不完整数据
                com1.ReadExisting();
                return;
            }

            // 判断数据来源 敲定一个特征魔术字符串
            if ((received_buff[1] != Sequence_Of_CAN_ID1) || (received_buff[2] != Sequence_Of_CAN_ID2) || (received_buff[3] != Sequence_Of_CAN_ID3) || (received_buff[4] != Sequence_Of_EEPROM))
            {
                // 数据非目标, 丢弃
                return;
            }
            // 上位机为主机, 应该接收数据来源于下位机, 若非报文类型错误, 丢弃
            if (received_buff[5] != Sequence_Of_CMD_Feedback)
            {
                // 数据非目标, 丢弃
                return;
            }

            // Bytes 7 to 10 form a big-endian signed int. For example, 00 00 08 00 gives 2048, and
            // FF FF FF FF gives -1 because byte 7 lands in the sign bit; this is how the direction
            // registers report -1.
            int cur_val = (received_buff[7] << 24) | (received_buff[8] << 16) | (received_buff[9] <<  8) | (received_buff[10] <<  0);


            // Each register block below compares byte 6 separately. At most one matches, and an
            // address with no block leaves the window unchanged.
            if (received_buff[6] == Sequence_Of_Const_Complete_Flag)
            {
                if (cur_val == Const_Complete_Flag)
                {
                    // Completion restores Read and Return, which auto-set disabled. Auto Settings
                    // itself stays disabled until the positive-limit reply of a later read sweep.
                    TextBlock_Auto_Set_Text_Chinese.Text = "电机参数识别完成";
                    TextBlock_Auto_Set_Text_English.Text = "Calibration Completed";
                    Button_Auto_Settings.Foreground = Brushes.Blue;

                    
                    Button_Return.IsEnabled = true;
                    Button_Read_All_Parameters.IsEnabled = true;
                }
            }

            //* ADC 输入偏置校准值
            if (received_buff[6] == Sequence_Of_ADC_Current_Center_Value_A)
            {
                // Foreground is set black after Text because assigning Text fires this box's
                // TextChanged handler, which paints it red. Black therefore marks a value that
                // came from the device.
                TextBox_AD_Center_Value_A.Text = cur_val.ToString();
                TextBox_AD_Center_Value_A.Foreground = Brushes.Black;
                // The write button is enabled here, in response to a device reply for this
                // register.
                Button_Write_AD_Center_Value_A.IsEnabled = true;
            }
            else if (received_buff[6] == Sequence_Of_ADC_Current_Center_Value_B)
            {
                TextBox_AD_Center_Value_B.Text = cur_val.ToString();
                TextBox_AD_Center_Value_B.Foreground = Brushes.Black;
                Button_Write_AD_Center_Value_B.IsEnabled = true;
            }
            else if (received_buff[6] == Sequence_Of_ADC_Current_Center_Value_C)
            {
                TextBox_AD_Center_Value_C.Text = cur_val.ToString();
                TextBox_AD_Center_Value_C.Foreground = Brushes.Black;
                Button_Write_AD_Center_Value_C.IsEnabled = true;
            }





            //* 刹车辅助锁 剎車補助ロック
            if (received_buff[6] == Sequence_Of_Brake_Locker_Direction)
            {
                // Only 1 and -1 are shown. Any other value leaves the selection, the colour and
                // the write button as they were.
                if (cur_val == 1)
                {
                    // Setting SelectedIndex fires the SelectionChanged handler, which paints red,
                    // so black is applied after it.
                    ComboBox_Brake_Locker_Direction.SelectedIndex = ItemSource_Brake_Locker_Direction.IndexOf("+1");
                    ComboBox_Brake_Locker_Direction.Foreground = Brushes.Black;
                    Button_Write_Brake_Locker_Direction.IsEnabled = true;
                }

                else if (cur_val == -1)
                {
                    ComboBox_Brake_Locker_Direction.SelectedIndex = ItemSource_Brake_Locker_Direction.IndexOf("-1");
                    ComboBox_Brake_Locker_Direction.Foreground = Brushes.Black;
                    Button_Write_Brake_Locker_Direction.IsEnabled = true;
                }
            }


            //* 电机绝对式编码器方向  モーター絶対式エンコーダの方向
            if (received_buff[6] == Sequence_Of_Motor_Encoder_Direction)
            {
                // Same 1 / -1 mapping as the brake direction; other values are ignored.
                if (cur_val == 1)
                {
                    ComboBox_Motor_Encoder_Direction.SelectedIndex = ItemSource_Motor_Encoder_Direction.IndexOf("+1");
                    ComboBox_Motor_Encoder_Direction.Foreground = Brushes.Black;
                    Button_Write_Motor_Encoder_Direction.IsEnabled = true;
                }

                else if (cur_val == -1)
                {
                    ComboBox_Motor_Encoder_Direction.SelectedIndex = ItemSource_Motor_Encoder_Direction.IndexOf("-1");
                    ComboBox_Motor_Encoder_Direction.Foreground = Brushes.Black;
                    Button_Write_Motor_Encoder_Direction.IsEnabled = true;
                }
            }


            //*     电机绝对式编码器零点  モーター絶対式エンコーダのゼロ点
            if (received_buff[6] == Sequence_Of_Motor_Encoder_Zero_Point)
            {
                // Shown as the raw signed value, with no range applied on display or on write.
                TextBox_Motor_Encoder_Zero_Point.Text = cur_val.ToString();
                TextBox_Motor_Encoder_Zero_Point.Foreground = Brushes.Black;
                Button_Write_Motor_Encoder_Zero_Point.IsEnabled = true;
            }


            //*     电机极对数  モーターの極対数
            if (received_buff[6] == Sequence_Of_Motor_Pole_Pair_Number)
            {
                // Only 7, 10 and 14 count as normal here. Any other value, say 5, is shown as
                // "Error 5" on a red background. The write button is enabled either way, but
                // "Error 5" fails int.Parse if written back unchanged, so a number must be typed
                // first.
                if (!((cur_val == 7) || (cur_val == 10) || (cur_val == 14)))
                {
                    // * 电机极对数输入异常
                    TextBox_Motor_Pole_Pair_Number.Text = "Error " + cur_val.ToString();
                    TextBox_Motor_Pole_Pair_Number.Background = Brushes.Red;
                    TextBox_Motor_Pole_Pair_Number.Foreground = Brushes.Black;
                    Button_Write_Motor_Pole_Pair_Number.IsEnabled = true;
                }
                else
                {
                    // * 电机极对数正常
                    TextBox_Motor_Pole_Pair_Number.Text = cur_val.ToString();
                    // The background goes back to white because an earlier reply may have left it
                    // red.
                    TextBox_Motor_Pole_Pair_Number.Background = Brushes.White;
                    TextBox_Motor_Pole_Pair_Number.Foreground = Brushes.Black;
                    Button_Write_Motor_Pole_Pair_Number.IsEnabled = true;
                }
            }



            //* 减速机绝对式编码器方向 減速機絶対式エンコーダの方向
            if (received_buff[6] == Sequence_Of_Reducer_Encoder_Direction)
            {
                // Same 1 / -1 mapping as the other direction registers.
                if (cur_val == 1)
                {
                    ComboBox_Reducer_Encoder_Direction.SelectedIndex = ItemSource_Reducer_Encoder_Direction.IndexOf("+1");
                    ComboBox_Reducer_Encoder_Direction.Foreground = Brushes.Black;
                    Button_Write_Reducer_Encoder_Direction.IsEnabled = true;
                }

                else if (cur_val == -1)
                {
                    ComboBox_Reducer_Encoder_Direction.SelectedIndex = ItemSource_Reducer_Encoder_Direction.IndexOf("-1");
                    ComboBox_Reducer_Encoder_Direction.Foreground = Brushes.Black;
                    Button_Write_Reducer_Encoder_Direction.IsEnabled = true;
                }
            }


            //* 编码位置步进模式下 反馈选用哪个编码器 編码位置步进模式下反饋選擇用哪個編碼器
            if (received_buff[6] == Sequence_Of_Position_Mode_Selected_Encoder)
            {
                // This register uses 0 for the motor encoder and 1 for the reducer encoder, unlike
                // the ±1 direction registers. Other values are ignored.
                if (cur_val == 0)
                {
                    ComboBox_Position_Mode_Selected_Encoder.SelectedIndex = ItemSource_Position_Mode_Selected_Encoder.IndexOf("Motor");
                    ComboBox_Position_Mode_Selected_Encoder.Foreground = Brushes.Black;
                    Button_Write_Position_Mode_Selected_Encoder.IsEnabled = true;
                }

                else if (cur_val == 1)
                {
                    ComboBox_Position_Mode_Selected_Encoder.SelectedIndex = ItemSource_Position_Mode_Selected_Encoder.IndexOf("Reducer");
                    ComboBox_Position_Mode_Selected_Encoder.Foreground = Brushes.Black;
                    Button_Write_Position_Mode_Selected_Encoder.IsEnabled = true;
                }
            }


            //*     减速机减速比分子 減速機減速比分子
            if (received_buff[6] == Sequence_Of_Reduction_Ratio_Numerator)
            {
                // Numerator and denominator are separate registers, each shown raw and each
                // written by its own button.
                TextBox_Reduction_Ratio_Numerator.Text = cur_val.ToString();
                TextBox_Reduction_Ratio_Numerator.Foreground = Brushes.Black;
                Button_Write_Reduction_Ratio_Numerator.IsEnabled = true;
            }

            //*     减速机减速比分母 減速機減速比分母
            if (received_buff[6] == Sequence_Of_Reduction_Ratio_Denominator)
            {
                TextBox_Reduction_Ratio_Denominator.Text = cur_val.ToString();
                TextBox_Reduction_Ratio_Denominator.Foreground = Brushes.Black;
                Button_Write_Reduction_Ratio_Denominator.IsEnabled = true;
            }

            //*     减速机编码绝对值零点偏置量 減速機則符號値零点偏差量
            if (received_buff[6] == Sequence_Of_Reducer_Encoder_Zero_Bias)
            {
                // Shown raw; its write button limits it to ±32000.
                TextBox_Reducer_Encoder_Zero_Bias.Text = cur_val.ToString();
                TextBox_Reducer_Encoder_Zero_Bias.Foreground = Brushes.Black;
                Button_Write_Reducer_Encoder_Zero_Bias.IsEnabled = true;
            }


            //* 是否需要通电自动回到零点 通電自動回到零点かどうか
            if (received_buff[6] == Sequence_Of_Auto_Return_Zero_Point)
            {
                // Stored as 1 for Yes and 0 for No; any other value is ignored.
                if (cur_val == 1)
                {
                    ComboBox_Auto_Return_Zero_Point.SelectedIndex = ItemSource_Auto_Return_Zero_Point.IndexOf("Yes");
                    ComboBox_Auto_Return_Zero_Point.Foreground = Brushes.Black;
                    Button_Write_Auto_Return_Zero_Point.IsEnabled = true;
                }

                else if (cur_val == 0)
                {
                    ComboBox_Auto_Return_Zero_Point.SelectedIndex = ItemSource_Auto_Return_Zero_Point.IndexOf("No");
                    ComboBox_Auto_Return_Zero_Point.Foreground = Brushes.Black;
                    Button_Write_Auto_Return_Zero_Point.IsEnabled = true;
                }
            }


            //*     开环加速度 開環加速度
            if (received_buff[6] == Sequence_Of_Openloop_Acceleration)
            {
                // The four ramp values are shown raw; their write buttons only refuse negative
                // numbers.
                TextBox_Openloop_Acceleration.Text = cur_val.ToString();
                TextBox_Openloop_Acceleration.Foreground = Brushes.Black;
                Button_Write_Openloop_Acceleration.IsEnabled = true;
            }

            //*     开环减速度 開環減速度
            if (received_buff[6] == Sequence_Of_Openloop_Deceleration)
            {
                TextBox_Openloop_Deceleration.Text = cur_val.ToString();
                TextBox_Openloop_Deceleration.Foreground = Brushes.Black;
                Button_Write_Openloop_Deceleration.IsEnabled = true;
            }

            //*     速度环加速度 速度環加速度
            if (received_buff[6] == Sequence_Of_Velocity_Acceleration)
            {
                TextBox_Velocity_Acceleration.Text = cur_val.ToString();
                TextBox_Velocity_Acceleration.Foreground = Brushes.Black;
                Button_Write_Velocity_Acceleration.IsEnabled = true;
            }

            //*     速度环减速度 速度環減速度
            if (received_buff[6] == Sequence_Of_Velocity_Deceleration)
            {
                TextBox_Velocity_Deceleration.Text = cur_val.ToString();
                TextBox_Velocity_Deceleration.Foreground = Brushes.Black;
                Button_Write_Velocity_Deceleration.IsEnabled = true;
            }

            //*     电流极限 電流極限
            if (received_buff[6] == Sequence_Of_Max_Current_Limit)
            {
                // Shown raw; the write button accepts only 100 to 32000.
                TextBox_Max_Current_Limit.Text = cur_val.ToString();
                TextBox_Max_Current_Limit.Foreground = Brushes.Black;
                Button_Write_Max_Current_Limit.IsEnabled = true;
            }

            //*     速度极限 速度極限
            if (received_buff[6] == Sequence_Of_Max_Velocity_Limit)
            {
                TextBox_Max_Velocity_Limit.Text = cur_val.ToString();
                TextBox_Max_Velocity_Limit.Foreground = Brushes.Black;
                Button_Write_Max_Velocity_Limit.IsEnabled = true;
            }

            //*     负向位置极限 負向位置極限
            if (received_buff[6] == Sequence_Of_Negative_Position_Limit)
            {
                // Position limits are shown and written without any range check.
                TextBox_Negative_Position_Limit.Text = cur_val.ToString();
                TextBox_Negative_Position_Limit.Foreground = Brushes.Black;
                Button_Write_Negative_Position_Limit.IsEnabled = true;
            }

            //*     正向位置极限 正向位置極限
            if (received_buff[6] == Sequence_Of_Positive_Position_Limit)
            {
                // 0x2F is the last address of the sweep, so its reply is what enables Auto
                // Settings. If this one reply is lost, auto-set stays disabled even though the
                // other fields filled in.
                TextBox_Positive_Position_Limit.Text = cur_val.ToString();
                TextBox_Positive_Position_Limit.Foreground = Brushes.Black;
                Button_Write_Positive_Position_Limit.IsEnabled = true;
                // 放在最后一个  使能触发
                Button_Auto_Settings.IsEnabled = true;
            }
        }



        



        /// <summary>
        /// Reset frame: area byte 0x00 and no command, address or value; bytes 5 to 12 are all
        /// 0x55. It is sent before leaving this window, both by Return and by the unload handler.
        /// </summary>
        void Serial_Port_Send_Reset_Command()
        {
            byte[] tx_buff = new byte[13];
            tx_buff[0] = Sequence_Of_Header;

            tx_buff[1] = Sequence_Of_CAN_ID1;
            tx_buff[2] = Sequence_Of_CAN_ID2;
            tx_buff[3] = Sequence_Of_CAN_ID3;

            tx_buff[4] = Sequence_Of_Reset;

            tx_buff[5] = 0x55;
            tx_buff[6] = 0x55;
            tx_buff[7] = 0x55;
            tx_buff[8] = 0x55;

            tx_buff[9] = 0x55;
            tx_buff[10] = 0x55;
            tx_buff[11] = 0x55;
            tx_buff[12] = 0x55;

            com1.Write(tx_buff, 0, 13);
        }


        /// <summary>
        /// Read request: command 0x52 with the address in byte 6 and the value bytes filled with
        /// 0x55. Nothing here waits for an answer; any reply is handled later by
        /// Process_COM_Receive according to that reply's own byte 6.
        /// </summary>
        void Serial_Port_Read_Register_Value(byte Addr)
        {
            byte[] tx_buff = new byte[13];
            tx_buff[0] = Sequence_Of_Header;

            tx_buff[1] = Sequence_Of_CAN_ID1;
            tx_buff[2] = Sequence_Of_CAN_ID2;
            tx_buff[3] = Sequence_Of_CAN_ID3;

            tx_buff[4] = Sequence_Of_EEPROM;

            tx_buff[5] = Sequence_Of_CMD_Read;
            tx_buff[6] = Addr;

            tx_buff[7] = 0x55;
            tx_buff[8] = 0x55;
            tx_buff[9] = 0x55;
            tx_buff[10] = 0x55;

            tx_buff[11] = 0x55;
            tx_buff[12] = 0x55;

            com1.Write(tx_buff, 0, 13);
        }


        /// <summary>
        /// Write request: command 0x57, the address in byte 6 and the value in bytes 7 to 10, in
        /// the same big-endian order Process_COM_Receive uses to decode.
        /// </summary>
        void Serial_Port_Write_Register_Value(byte Addr, int Value)
        {
            byte[] tx_buff = new byte[13];
            tx_buff[0] = Sequence_Of_Header;

            tx_buff[1] = Sequence_Of_CAN_ID1;
            tx_buff[2] = Sequence_Of_CAN_ID2;
            tx_buff[3] = Sequence_Of_CAN_ID3;

            tx_buff[4] = Sequence_Of_EEPROM;

            tx_buff[5] = Sequence_Of_CMD_Write;
            tx_buff[6] = Addr;
            // Example: 2048 gives 00 00 08 00, and -1 gives FF FF FF FF. >> keeps the sign and
            // each byte is masked to 0..255, so Convert.ToByte never sees an out-of-range value.
            tx_buff[7] = Convert.ToByte((Value >> 24) & 0xFF);
            tx_buff[8] = Convert.ToByte((Value >> 16) & 0xFF);
            tx_buff[9] = Convert.ToByte((Value >> 8) & 0xFF);
            tx_buff[10] = Convert.ToByte((Value >> 0) & 0xFF);
            tx_buff[11] = 0x55;
            tx_buff[12] = 0x55;

            // Writing does not repaint the field. It stays red until a later read reply reports
            // the value.
            com1.Write(tx_buff, 0, 13);
        }




        private void Button_Return_Click(object sender, RoutedEventArgs e)
        {
            // Order matters: first reset, then detach the receive handler so this hidden window
            // stops taking bytes meant for the next one. Removing with a new delegate works
            // because delegates compare equal by target and method.
            Serial_Port_Send_Reset_Command();
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            // The same port and start ID are handed on unchanged, and this window is only hidden,
            // not closed.
            Mode_Select_Window mode_select_window = new Mode_Select_Window(com1, CAN_ID_Start);
            this.Hide();
            mode_select_window.Show();
        }




        
        private void Button_Read_All_Parameters_Click(object sender, RoutedEventArgs e)
        {
            //* 设定定时器时间 读取参数间隔 50ms
            // Removed first, so a click during a sweep still leaves a single handler.
            Timer_Read_All_Parameters.Tick -= new EventHandler(Timer_IRQHandler_Read_All_Parameters);
            Timer_Read_All_Parameters.Tick += new EventHandler(Timer_IRQHandler_Read_All_Parameters);
            // 50 ms between read requests, so a full sweep of 28 addresses takes about 1.4 s.
            Timer_Read_All_Parameters.Interval = new TimeSpan(0, 0, 0, 0, 50);
            Timer_Read_All_Parameters.Start();

            // The counter is set after Start, but no tick can run before this handler returns,
            // because DispatcherTimer ticks on the same UI thread.
            enter_reader_cnt = Sequence_Start;  // 20
        }

        /// <summary>
        /// Each tick sends one read and advances the counter. The tick after 0x2F has been sent
        /// detaches the handler and stops the timer, so a run is 28 reads plus one final tick. The
        /// counter peaks at 0x30, well inside the byte range.
        /// </summary>
        private void Timer_IRQHandler_Read_All_Parameters(object sender, EventArgs e)
        {
            if (enter_reader_cnt <= Sequence_End)  // 47
            {
                Serial_Port_Read_Register_Value(enter_reader_cnt);
                enter_reader_cnt++;
            }
            else if (enter_reader_cnt > Sequence_End)  // 47
            {
                Timer_Read_All_Parameters.Tick -= new EventHandler(Timer_IRQHandler_Read_All_Parameters);
                Timer_Read_All_Parameters.Stop();
            }
        }



        /// <summary>
        /// Accepted range is 1048 to 3048 inclusive. Outside it a warning appears, the box is reset
        /// to 2048 and nothing is sent. Empty or non-numeric text, or text beyond int range, makes
        /// int.Parse throw, and the catch shows the exception message instead.
        /// </summary>
        private void Button_Write_AD_Center_Value_A_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_AD_Center_Value_A.Text);
                if (AD > 3048) {
                    MessageBox.Show("输入的数据可能有误", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Resetting the text fires TextChanged, so the box turns red: 2048 is only a
                    // suggestion, not a device value.
                    TextBox_AD_Center_Value_A.Text = "2048";
                    return;
                }
                else if (AD < 1048)
                {
                    MessageBox.Show("输入的数据可能有误", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    TextBox_AD_Center_Value_A.Text = "2048";
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_ADC_Current_Center_Value_A, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Same 1048 to 3048 rule as channel A, applied to channel B.
        /// </summary>
        private void Button_Write_AD_Center_Value_B_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_AD_Center_Value_B.Text);
                if (AD > 3048) {
                    MessageBox.Show("输入的数据可能有误", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    TextBox_AD_Center_Value_B.Text = "2048";
                    return;
                }
                else if (AD < 1048)
                {
                    MessageBox.Show("输入的数据可能有误", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    TextBox_AD_Center_Value_B.Text = "2048";
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_ADC_Current_Center_Value_B, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Same 1048 to 3048 rule as channel A, applied to channel C.
        /// </summary>
        private void Button_Write_AD_Center_Value_C_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_AD_Center_Value_C.Text);
                if (AD > 3048) {
                    MessageBox.Show("输入的数据可能有误", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    TextBox_AD_Center_Value_C.Text = "2048";
                    return;
                }
                else if (AD < 1048)
                {
                    MessageBox.Show("输入的数据可能有误", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    TextBox_AD_Center_Value_C.Text = "2048";
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_ADC_Current_Center_Value_C, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Brake_Locker_Direction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The combo text is "+1" or "-1", and int.Parse accepts the leading plus sign,
                // giving 1 or -1. With nothing selected the text is empty and the parse exception
                // is shown.
                int Direction = int.Parse(ComboBox_Brake_Locker_Direction.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Brake_Locker_Direction, Direction);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Motor_Encoder_Direction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same ±1 parse as the brake direction.
                int Direction = int.Parse(ComboBox_Motor_Encoder_Direction.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Motor_Encoder_Direction, Direction);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Motor_Encoder_Zero_Point_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sent as typed with no range check; negative values go out in two's complement.
                int AD = int.Parse(TextBox_Motor_Encoder_Zero_Point.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Motor_Encoder_Zero_Point, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Motor_Pole_Pair_Number_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_Motor_Pole_Pair_Number.Text);
                // Writes accept 1 to 33 inclusive, a wider set than the 7, 10 or 14 the display
                // treats as normal. For example, 0 or 34 is refused with a warning.
                if (AD>33)
                {
                    MessageBox.Show("极对数最大仅支持到33！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (AD < 1)
                {
                    MessageBox.Show("极对数输入不正确！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_Motor_Pole_Pair_Number, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Reducer_Encoder_Direction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same ±1 parse as the other direction writers.
                int Direction = int.Parse(ComboBox_Reducer_Encoder_Direction.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Reducer_Encoder_Direction, Direction);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Position_Mode_Selected_Encoder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Mode = 0;
                // Maps the displayed name back to 0 or 1. With no selection the handler returns
                // silently: it sends nothing and shows no message.
                if (ComboBox_Position_Mode_Selected_Encoder.Text == "Motor") Mode = 0;
                else if (ComboBox_Position_Mode_Selected_Encoder.Text == "Reducer") Mode = 1;
                else return;
                Serial_Port_Write_Register_Value(Sequence_Of_Position_Mode_Selected_Encoder, Mode);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Reduction_Ratio_Numerator_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // No range check; any value that parses as an int is sent.
                int AD = int.Parse(TextBox_Reduction_Ratio_Numerator.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Reduction_Ratio_Numerator, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Reduction_Ratio_Denominator_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_Reduction_Ratio_Denominator.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Reduction_Ratio_Denominator, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Reducer_Encoder_Zero_Bias_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_Reducer_Encoder_Zero_Bias.Text);
                // The limit is ±32000 inclusive: 32000 is sent, 32001 is refused.
                if ((AD > 32000) || (AD < -32000))
                {
                    MessageBox.Show("零点偏置范围超过限制 允许范围-32000 ~ +32000");
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_Reducer_Encoder_Zero_Bias, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Auto_Return_Zero_Point_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                int Selection = 0;
                // "Yes" becomes 1 and "No" becomes 0. An empty selection returns without sending
                // anything.
                if (ComboBox_Auto_Return_Zero_Point.Text == "Yes") Selection = 1;
                else if (ComboBox_Auto_Return_Zero_Point.Text == "No") Selection = 0;
                else return;
                Serial_Port_Write_Register_Value(Sequence_Of_Auto_Return_Zero_Point, Selection);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Openloop_Acceleration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_Openloop_Acceleration.Text);
                // Zero is allowed; only negative values are refused.
                if (AD<0) {
                    MessageBox.Show("输入数据不可小于0", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_Openloop_Acceleration, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Openloop_Deceleration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_Openloop_Deceleration.Text);
                // Same rule as open-loop acceleration: zero or more.
                if (AD<0)
                {
                    MessageBox.Show("输入数据不可小于0", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_Openloop_Deceleration, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Velocity_Acceleration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_Velocity_Acceleration.Text);
                // Same non-negative rule as the open-loop ramps.
                if (AD<0)
                {
                    MessageBox.Show("输入数据不可小于0", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_Velocity_Acceleration, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Velocity_Deceleration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_Velocity_Deceleration.Text);
                // Same non-negative rule as the open-loop ramps.
                if (AD<0)
                {
                    MessageBox.Show("输入数据不可小于0", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_Velocity_Deceleration, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        private void Button_Write_Max_Current_Limit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_Max_Current_Limit.Text);
                // Inclusive range 100 to 32000: 99 and 32001 are each refused with their own
                // warning.
                if (AD>32000)
                {
                    MessageBox.Show("输入数据不可大于32000", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (AD < 100)
                {
                    MessageBox.Show("输入数据不可小于100", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_Max_Current_Limit, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Max_Velocity_Limit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int AD = int.Parse(TextBox_Max_Velocity_Limit.Text);
                // Same 100 to 32000 rule as the current limit.
                if ( AD>32000)
                {
                    MessageBox.Show("输入数据不可大于32000", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if ( AD<100)
                {
                    MessageBox.Show("输入数据不可小于100", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Serial_Port_Write_Register_Value(Sequence_Of_Max_Velocity_Limit, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Negative_Position_Limit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Position limits go out as typed, with no range check; negative values are sent
                // in two's complement.
                int AD = int.Parse(TextBox_Negative_Position_Limit.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Negative_Position_Limit, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        private void Button_Write_Positive_Position_Limit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as the negative limit: sent as typed.
                int AD = int.Parse(TextBox_Positive_Position_Limit.Text);
                Serial_Port_Write_Register_Value(Sequence_Of_Positive_Position_Limit, AD);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }








        /// <summary>
        /// Red marks a field whose shown value has not come from the device since it last changed.
        /// These handlers also fire on programmatic updates from Process_COM_Receive, which is why
        /// that code paints black after setting each value.
        /// </summary>
        private void TextBox_AD_Center_Value_A_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_AD_Center_Value_A.Foreground = Brushes.Red;
        }

        private void TextBox_AD_Center_Value_B_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_AD_Center_Value_B.Foreground = Brushes.Red;
        }

        private void TextBox_AD_Center_Value_C_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_AD_Center_Value_C.Foreground = Brushes.Red;
        }

        /// <summary>
        /// Same red marker for combo boxes, raised by any selection change, including those made by
        /// the receive path.
        /// </summary>
        private void ComboBox_Brake_Locker_Direction_SelectionChanged(object sender , SelectionChangedEventArgs e)
        {
            ComboBox_Brake_Locker_Direction.Foreground = Brushes.Red;
        }

        private void ComboBox_Motor_Encoder_Direction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox_Motor_Encoder_Direction.Foreground = Brushes.Red;
        }

        private void TextBox_Motor_Encoder_Zero_Point_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Motor_Encoder_Zero_Point.Foreground = Brushes.Red;
        }

        private void TextBox_Motor_Pole_Pair_Number_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the text colour changes. A red error background from the receive path stays
            // until a normal reply or an auto-set run clears it.
            TextBox_Motor_Pole_Pair_Number.Foreground = Brushes.Red;
        }

        private void ComboBox_Reducer_Encoder_Direction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox_Reducer_Encoder_Direction.Foreground = Brushes.Red;
        }

        private void ComboBox_Position_Mode_Selected_Encoder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox_Position_Mode_Selected_Encoder.Foreground = Brushes.Red;
        }

        private void TextBox_Reduction_Ratio_Numerator_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Reduction_Ratio_Numerator.Foreground = Brushes.Red;
        }

        private void TextBox_Reduction_Ratio_Denominator_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Reduction_Ratio_Denominator.Foreground = Brushes.Red;
        }

        private void TextBox_Reducer_Encoder_Zero_Bias_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Reducer_Encoder_Zero_Bias.Foreground = Brushes.Red;
        }

        private void TextBox_Openloop_Acceleration_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Openloop_Acceleration.Foreground = Brushes.Red;
        }

        private void TextBox_Openloop_Deceleration_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Openloop_Deceleration.Foreground = Brushes.Red;
        }

        private void TextBox_Velocity_Acceleration_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Velocity_Acceleration.Foreground = Brushes.Red;
        }

        private void TextBox_Velocity_Deceleration_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Velocity_Deceleration.Foreground = Brushes.Red;
        }

        private void TextBox_Max_Current_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Max_Current_Limit.Foreground = Brushes .Red;
        }

        private void TextBox_Max_Velocity_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Max_Velocity_Limit.Foreground = Brushes.Red;
        }

        private void TextBox_Negative_Position_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Negative_Position_Limit.Foreground = Brushes.Red;
        }

        private void TextBox_Positive_Position_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Positive_Position_Limit.Foreground = Brushes.Red;
        }

        private void ComboBox_Auto_Return_Zero_Point_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox_Auto_Return_Zero_Point.Foreground = Brushes.Red;
        }

        /// <summary>
        /// Auto-set frame: command 0x41 with bytes 6 to 12 all 0x55, carrying no address and no
        /// value.
        /// </summary>
        private void Button_Auto_Settings_Click(object sender, RoutedEventArgs e)
        {
            byte[] tx_buff = new byte[13];
            tx_buff[0] = Sequence_Of_Header;

            tx_buff[1] = Sequence_Of_CAN_ID1;
            tx_buff[2] = Sequence_Of_CAN_ID2;
            tx_buff[3] = Sequence_Of_CAN_ID3;

            tx_buff[4] = Sequence_Of_EEPROM;

            tx_buff[5] = Sequence_Of_CMD_Auto_Set;     // 0x41
            tx_buff[6] = 0x55;
            tx_buff[7] = 0x55;
            tx_buff[8] = 0x55;
            tx_buff[9] = 0x55;

            tx_buff[10] = 0x55;
            tx_buff[11] = 0x55;
            tx_buff[12] = 0x55;

            // If the write throws, the message is shown and the buttons keep their state, so the
            // user can try again.
            try
            {
                com1.Write(tx_buff, 0, 13);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

            // The buttons are disabled only after the command went out. The completion frame
            // re-enables Read and Return.
            Button_Auto_Settings.IsEnabled = false;
            

            Button_Read_All_Parameters.IsEnabled = false;
            Button_Return.IsEnabled = false;


            // Only these fields are marked red: the three current-sense centres, brake and motor
            // encoder directions, encoder zero, pole pairs and reducer encoder direction. Ratio,
            // ramps, limits and the other fields keep their colour, and a read sweep after
            // completion turns the reported fields black again.
            TextBox_AD_Center_Value_A.Foreground = Brushes.Red;
            TextBox_AD_Center_Value_B.Foreground = Brushes.Red;
            TextBox_AD_Center_Value_C.Foreground = Brushes.Red; 

            ComboBox_Brake_Locker_Direction.Foreground = Brushes.Red;

            ComboBox_Motor_Encoder_Direction.Foreground = Brushes.Red;
            TextBox_Motor_Encoder_Zero_Point.Foreground = Brushes.Red;
            TextBox_Motor_Pole_Pair_Number.Foreground = Brushes.Red;

            ComboBox_Reducer_Encoder_Direction.Foreground = Brushes.Red;


            // Clears any red error background left over from an out-of-range pole-pair reply.
            TextBox_Motor_Pole_Pair_Number.Background = Brushes.White;
        }
    }
}
