/*
 * Drives one motor controller over a serial link from a WPF window in a control mode chosen at
 * construction, and plots and shows what the controller reports back. Every command is a 13-byte
 * frame: a header byte, three bytes cut from the CAN ID, a command byte and eight payload bytes.
 * The Serial_Port_Send_* helpers and the button and key handlers build these frames from text
 * boxes that are clamped against limits read from the INI file. Bytes from the port are moved from
 * the DataReceived event onto the dispatcher, where process_comm_receive decodes 13-byte feedback
 * frames into the Feedback_* fields and appends chart points. A 500 ms DispatcherTimer copies
 * those fields into the read-outs on the same UI thread, so the fields are shared without locking.
 * Unloading sends a reset frame (except in Monitor_Mode) and exits the process, while Return hands
 * the port on to Mode_Select_Window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using System.IO.Ports;
using System.Timers;

using System.Windows.Threading;
using System.Threading;

using System.Runtime.InteropServices;



using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

using Microsoft.Win32;

namespace IxmeVex
{
    /// <summary>
    /// Multi_Mode.xaml 的交互逻辑
    /// </summary>
    public partial class Multi_Mode : Window
    {
        /// <summary>
        /// Win32 lookup of a top-level window by class name and caption. KillMessageBox passes a
        /// null class, so only the caption has to match, and a zero handle means no window was
        /// found.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Queues a message to the window's thread and returns without waiting for it to be
        /// handled. This lets KillMessageBox close a modal box from a timer thread while the UI
        /// thread is blocked inside MessageBox.Show.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);






        /// <summary>
        /// Full CAN ID passed in by the caller. Only bits 8 to 28 reach the frame bytes below, and
        /// the whole value is handed on unchanged to Mode_Select_Window on Return.
        /// </summary>
        private int CAN_ID_Start;
        /// <summary>
        /// These three ID bytes go at offsets 1 to 3 of every outgoing frame and are compared with
        /// offsets 1 to 3 of every received frame. The constructor derives them from CAN_ID_Start
        /// before anything can be sent.
        /// </summary>
        private byte Sequence_Of_CAN_ID1;
        private byte Sequence_Of_CAN_ID2;
        private byte Sequence_Of_CAN_ID3;


        /// <summary>
        /// Byte 0 of every frame in both directions. When a received frame starts with any other
        /// byte, process_comm_receive throws away everything buffered so it can line up on frames
        /// again.
        /// </summary>
        private byte Sequence_Of_Header = 0x88;


        /// <summary>
        /// Command byte used only by the unload handler. Its eight payload bytes are all filler.
        /// </summary>
        private byte Sequence_Of_Reset = 0x00;


        /// <summary>
        /// Command bytes for frame offset 4, one per control mode. Each Serial_Port_Send_* helper
        /// writes exactly one of them, and a changed value changes what the controller is told to
        /// do.
        /// </summary>
        private byte Sequence_Of_ASYNC_Mode = 0x03;
        private byte Sequence_Of_Openloop_Mode = 0x04;
        private byte Sequence_Of_Current_Mode = 0x05;
        private byte Sequence_Of_Profile_Velocity_Mode = 0x06;
        private byte Sequence_Of_Profile_Position_Mode = 0x07;
        private byte Sequence_Of_Position_Mode = 0x08;
        private byte Sequence_Of_MIT_Mode = 0x09;

        /// <summary>
        /// Shared by the lock and unlock brake buttons. The sign of the voltage in the payload is
        /// the only thing that tells the two apart.
        /// </summary>
        private byte Sequence_Of_Brake_Control = 0x20;
        /// <summary>
        /// Command byte of the second frame that Serial_Port_Send_For_MIT_Mode writes, which
        /// carries the KP and KD gains.
        /// </summary>
        private byte Sequence_Of_MIT_Mode_PD = 0x45;


        /// <summary>
        /// Values of byte 4 in received frames, each picking which Feedback_* fields the frame
        /// fills. A frame with any other value here is not counted and changes nothing.
        /// </summary>
        private byte Sequence_Of_CAN_Feedback_1 = 0xB1;
        private byte Sequence_Of_CAN_Feedback_2 = 0xB2;
        private byte Sequence_Of_CAN_Feedback_3 = 0xB3;


        /// <summary>
        /// Port opened by the caller and shared with Mode_Select_Window. This window drains, reads
        /// and writes it but never opens or closes it.
        /// </summary>
        private SerialPort com1;


        /// <summary>
        /// The constructor matches this string against fixed names to choose the visible command
        /// group, and the unload handler checks it to skip the reset frame in Monitor_Mode.
        /// </summary>
        private string This_Mode; // ASYNC_Mode Openloop_Mode Current_Mode Profile_Velocity_Mode Profile_Position_Mode Position_Mode

        /// <summary>
        /// Number of x positions in one sweep of the chart. Once display_cnt passes it, the visible
        /// traces restart at x = 0.
        /// </summary>
        private int Plot_Point_Number;
        /// <summary>
        /// Limits read from the INI file as absolute values, with defaults written back when
        /// reading fails. The TextChanged handlers clamp the matching text boxes to plus or minus
        /// each limit, and the profile velocity, position and MIT senders clamp current or velocity
        /// again before building frames.
        /// </summary>
        private int Max_ASYNC_PWM_Value;
        private int Max_Openloop_PWM_Value;
        private int Max_Current_Value;
        private int Max_Velocity_Value;
        /// <summary>
        /// The brake limits behave differently: an out-of-range brake entry is reset to half the
        /// voltage limit or a quarter of the time limit instead of being clamped.
        /// </summary>
        private int Max_Brake_Voltage_Value;
        private int Max_Brake_Hold_Time;
        /// <summary>
        /// Transparent, so the zero series adds points to the chart without drawing a visible line.
        /// </summary>
        private System.Windows.Media.Color Color_Zero = System.Windows.Media.Colors.Transparent;
        private System.Windows.Media.Color Color_Voltage = System.Windows.Media.Colors.Green;
        private System.Windows.Media.Color Color_PWM = System.Windows.Media.Colors.DeepSkyBlue;
        private System.Windows.Media.Color Color_Current = System.Windows.Media.Colors.Red;
        private System.Windows.Media.Color Color_Velocity = System.Windows.Media.Colors.Blue;
        /// <summary>
        /// Count of frames written by this window, shown in TextBox_Send_Cnt after every send. The
        /// MIT sender adds two per call.
        /// </summary>
        private int tx_cnt = 0;
        /// <summary>
        /// 0 while plotting and 1 while paused. Button_Plot_Stop_Continue_Click toggles it, and
        /// process_comm_receive checks it before appending any point.
        /// </summary>
        private int stop_plot_flag = 0;
        /// <summary>
        /// These start as detached LineGraph objects. The constructor and the check box handlers
        /// replace them with the graphs returned by AddLineGraph.
        /// </summary>
        private LineGraph Line_Graph_Voltage = new LineGraph();
        private LineGraph Line_Graph_PWM = new LineGraph();
        private LineGraph Line_Graph_Current = new LineGraph();
        private LineGraph Line_Graph_Velocity = new LineGraph();
        private LineGraph Line_Graph_Zero = new LineGraph();
        /// <summary>
        /// Point series for the four feedback traces. process_comm_receive appends to them whether
        /// or not a trace is shown, and replaces a shown trace's series at the end of each sweep.
        /// </summary>
        private ObservableDataSource<System.Windows.Point> Data_Source_Voltage = new ObservableDataSource<System.Windows.Point>();
        private ObservableDataSource<System.Windows.Point> Data_Source_PWM = new ObservableDataSource<System.Windows.Point>();
        private ObservableDataSource<System.Windows.Point> Data_Source_Current = new ObservableDataSource<System.Windows.Point>();
        private ObservableDataSource<System.Windows.Point> Data_Source_Velocity = new ObservableDataSource<System.Windows.Point>();
        /// <summary>
        /// Holds the flat y = 0 points from 0 to Plot_Point_Number that the constructor lays down
        /// once and never changes.
        /// </summary>
        private ObservableDataSource<System.Windows.Point> Data_Source_Zero = new ObservableDataSource<System.Windows.Point>();


        /// <summary>
        /// UI-thread timer that refreshes the read-outs every 500 ms. OnClosed stops it, and so
        /// does a successful Return.
        /// </summary>
        System.Windows.Threading.DispatcherTimer TIM1 = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// X coordinate of the next plotted point. It advances once per accepted Feedback_1 frame
        /// while plotting is not paused.
        /// </summary>
        private int display_cnt = 0;
        /// <summary>
        /// Number of accepted frames of each feedback type, shown in the read-outs so a stalled
        /// link can be told apart from steady values.
        /// </summary>
        private int Receive_Count_1 = 0;
        private int Receive_Count_2 = 0;
        private int Receive_Count_3 = 0;
        /// <summary>
        /// Latest decoded feedback values. Only process_comm_receive writes them, and Timer1_Tick
        /// and Button_Return_Click read them, all on the UI thread.
        /// </summary>
        private Int16 Feedback_Voltage = 0;
        private Int16 Feedback_PWM = 0;
        private Int16 Feedback_Current = 0;
        private Int16 Feedback_Velocity = 0;
        private Int32 Feedback_Motor_Position = 0;
        private Int32 Feedback_Reducer_Position = 0;
        /// <summary>
        /// Raw temperature bytes as received. Timer1_Tick shows values above 180 as negative.
        /// </summary>
        private byte Feedback_Mosfet_Temperature = 0;
        private byte Feedback_Motor_Temperature = 0;
        private byte Feedback_Mcu_Temperature = 0;
        private byte Feedback_Warning_Code = 0;
        private byte Feedback_Error_Code = 0;


        /// <summary>
        /// The window message that KillMessageBox posts to close the box.
        /// </summary>
        public const int WM_CLOSE = 0x0010;





        /// <summary>
        /// InitializeComponent must run before any control is touched. After it, the constructor
        /// loads the limits, derives the ID bytes, lays out the controls for the mode, takes over
        /// the already open port, sets up the chart and starts the timer.
        /// </summary>
        public Multi_Mode(SerialPort comx, string this_mode, int can_id_start)
        {
            /* 赋值 */
            This_Mode = this_mode;





            /* 初始化 */
            InitializeComponent();




            /* 读取配置文件 */
            try
            {
                // Each limit follows the same pattern: the INI text is parsed and its absolute
                // value taken, so "-1500" gives 1500. Any exception falls back to the default and
                // writes it back. That includes text that isn't an integer, or "-2147483648",
                // whose absolute value overflows.
                Plot_Point_Number = Math.Abs(Int32.Parse(INI.ReadIni("Multi_Mode", "Plot_Point_Number")));
            }
            catch
            {
                // Default sweep width in points. Writing it back means the key exists in the file
                // on the next start.
                Plot_Point_Number = 1500;
                INI.WriteIni("Multi_Mode", "Plot_Point_Number", Plot_Point_Number.ToString());
            }
            try
            {
                Max_ASYNC_PWM_Value = Math.Abs(Int32.Parse(INI.ReadIni("Multi_Mode", "Max_ASYNC_PWM_Value")));
            }
            catch
            {
                // Default ASYNC PWM limit. The ASYNC preset buttons only go up to ±800.
                Max_ASYNC_PWM_Value = 1500;
                INI.WriteIni("Multi_Mode", "Max_ASYNC_PWM_Value", Max_ASYNC_PWM_Value.ToString());
            }
            try
            {
                Max_Openloop_PWM_Value = Math.Abs(Int32.Parse(INI.ReadIni("Multi_Mode", "Max_Openloop_PWM_Value")));
            }
            catch
            {
                // Default Openloop limit, equal to the largest Openloop preset of ±3000.
                Max_Openloop_PWM_Value = 3000;
                INI.WriteIni("Multi_Mode", "Max_Openloop_PWM_Value", Max_Openloop_PWM_Value.ToString());
            }
            try
            {
                Max_Current_Value = Math.Abs(Int32.Parse(INI.ReadIni("Multi_Mode", "Max_Current_Value")));
            }
            catch
            {
                // Default current limit. It fits in Int16, which matters because the senders cast
                // the limit to Int16 when clamping, and that cast keeps the value exact only up to
                // 32767.
                Max_Current_Value = 18000;
                INI.WriteIni("Multi_Mode", "Max_Current_Value", Max_Current_Value.ToString());
            }
            try
            {
                Max_Velocity_Value = Math.Abs(Int32.Parse(INI.ReadIni("Multi_Mode", "Max_Velocity_Value")));
            }
            catch
            {
                // Default velocity limit, above the ±4000 presets of Profile_Velocity_Mode.
                Max_Velocity_Value = 5000;
                INI.WriteIni("Multi_Mode", "Max_Velocity_Value", Max_Velocity_Value.ToString());
            }
            try
            {
                Max_Brake_Voltage_Value = Math.Abs(Int32.Parse(INI.ReadIni("Multi_Mode", "Max_Brake_Voltage_Value")));
            }
            catch
            {
                // With this default, an out-of-range brake voltage entry resets to 1500.
                Max_Brake_Voltage_Value = 3000;
                INI.WriteIni("Multi_Mode", "Max_Brake_Voltage_Value", Max_Brake_Voltage_Value.ToString());
            }
            try
            {
                Max_Brake_Hold_Time = Math.Abs(Int32.Parse(INI.ReadIni("Multi_Mode", "Max_Brake_Hold_Time")));
            }
            catch
            {
                // With this default, an out-of-range hold time entry resets to 500.
                Max_Brake_Hold_Time = 2000;
                INI.WriteIni("Multi_Mode", "Max_Brake_Hold_Time", Max_Brake_Hold_Time.ToString());
            }
            // The brake fields start with the values the brake buttons last saved. These two keys
            // have no fallback here, so whatever ReadIni returns is shown as it is.
            TextBox_Brake_Voltage_Value.Text = INI.ReadIni("Multi_Mode", "Default_Brake_Voltage_Value");
            TextBox_Brake_Hold_Time.Text = INI.ReadIni("Multi_Mode", "Default_Brake_Hold_Time");






            /* 生成CAN_ID_SEQ */
            CAN_ID_Start = can_id_start;
            // Takes bits 24 to 28, 16 to 23 and 8 to 15 out of the ID. Bits 29 to 31 and the low
            // byte never appear in frames. Example: 0x12345678 gives 0x12, 0x34 and 0x56, and
            // 0xFF345678 gives 0x1F, 0x34 and 0x56.
            Sequence_Of_CAN_ID1 = (byte)((CAN_ID_Start & 0x1F000000) >> 24);
            Sequence_Of_CAN_ID2 = (byte)((CAN_ID_Start & 0x00FF0000) >> 16);
            Sequence_Of_CAN_ID3 = (byte)((CAN_ID_Start & 0x0000FF00) >> 8);






            /* 写The_Mode */
            if (this_mode == "Monitor_Mode")
            {
                // Monitor_Mode only listens. Every command group and the Return button are hidden,
                // the send counter is hidden, the command column shrinks to 5 pixels and the
                // window narrows to 1200.
                TextBlock_Title.Text = "监听模式 Monitor Mode";
                GroupBox_ASYNC_Mode.Visibility = Visibility.Hidden;
                GroupBox_Openloop_Mode.Visibility = Visibility.Hidden;
                GroupBox_Current_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Velocity_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_MIT_Mode.Visibility = Visibility.Hidden;

                Button_Return.Visibility = Visibility.Hidden;

                TextBox_Send_Cnt.Visibility = Visibility.Hidden;
                Collumn_CMD.Width = new GridLength(5);
                Window_Multi_Mode.Width = 1200;
            }
            else if (this_mode == "ASYNC_Mode")
            {
                // Each mode branch shows only its own command group. A mode string that matches no
                // branch leaves the visibilities as the XAML sets them.
                TextBlock_Title.Text = "异步模式 ASYNC Mode";
                GroupBox_ASYNC_Mode.Visibility = Visibility.Visible;
                GroupBox_Openloop_Mode.Visibility = Visibility.Hidden;
                GroupBox_Current_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Velocity_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_MIT_Mode.Visibility = Visibility.Hidden;
            }
            else if (this_mode == "Openloop_Mode")
            {
                TextBlock_Title.Text = "开环模式 Openloop Mode";
                GroupBox_ASYNC_Mode.Visibility = Visibility.Hidden;
                GroupBox_Openloop_Mode.Visibility = Visibility.Visible;
                GroupBox_Current_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Velocity_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_MIT_Mode.Visibility = Visibility.Hidden;
            }
            else if (this_mode == "Current_Mode")
            {
                TextBlock_Title.Text = "电流模式 Current Mode";
                GroupBox_ASYNC_Mode.Visibility = Visibility.Hidden;
                GroupBox_Openloop_Mode.Visibility = Visibility.Hidden;
                GroupBox_Current_Mode.Visibility = Visibility.Visible;
                GroupBox_Profile_Velocity_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_MIT_Mode.Visibility = Visibility.Hidden;
            }
            else if (this_mode == "Profile_Velocity_Mode")
            {
                TextBlock_Title.Text = "轮廓速度模式 Profile Velocity Mode";
                // The current comes back from the last profile velocity send, which saves it under
                // Profile_Velocity_Mode. Velocity is not saved, so its box starts from the XAML
                // text.
                TextBox_Current_Value_For_Profile_Velocity_Mode.Text = INI.ReadIni("Profile_Velocity_Mode", "Current");
                GroupBox_ASYNC_Mode.Visibility = Visibility.Hidden;
                GroupBox_Openloop_Mode.Visibility = Visibility.Hidden;
                GroupBox_Current_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Velocity_Mode.Visibility = Visibility.Visible;
                GroupBox_Profile_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_MIT_Mode.Visibility = Visibility.Hidden;
            }
            else if (this_mode == "Profile_Position_Mode")
            {
                TextBlock_Title.Text = "轮廓位置模式 Profile Position Mode";
                // Current and velocity are restored from the keys the profile position sender
                // saves. Position is not saved, so its box starts from the XAML text.
                TextBox_Current_Value_For_Profile_Position_Mode.Text = INI.ReadIni("Profile_Position_Mode", "Current");
                TextBox_Velocity_Value_For_Profile_Position_Mode.Text = INI.ReadIni("Profile_Position_Mode", "Velocity");
                GroupBox_ASYNC_Mode.Visibility = Visibility.Hidden;
                GroupBox_Openloop_Mode.Visibility = Visibility.Hidden;
                GroupBox_Current_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Velocity_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Position_Mode.Visibility = Visibility.Visible;
                GroupBox_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_MIT_Mode.Visibility = Visibility.Hidden;
            }
            else if (this_mode == "Position_Mode")
            {
                TextBlock_Title.Text = "位置模式 Position Mode";
                // Restores the Position_Mode current and velocity that
                // Serial_Port_Send_For_Position_Mode saved on its last successful send.
                TextBox_Current_Value_For_Position_Mode.Text = INI.ReadIni("Position_Mode", "Current");
                TextBox_Velocity_Value_For_Position_Mode.Text = INI.ReadIni("Position_Mode", "Velocity");
                GroupBox_ASYNC_Mode.Visibility = Visibility.Hidden;
                GroupBox_Openloop_Mode.Visibility = Visibility.Hidden;
                GroupBox_Current_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Velocity_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_Position_Mode.Visibility = Visibility.Visible;
                GroupBox_MIT_Mode.Visibility = Visibility.Hidden;
            }
            else if (this_mode == "MIT_Mode")
            {
                TextBlock_Title.Text = "混合模式 MIT Mode";
                // MIT mode restores all four saved settings. KP and KD come back as the text
                // float.ToString wrote.
                TextBox_Current_Value_For_MIT_Mode.Text = INI.ReadIni("MIT_Mode", "Current");
                TextBox_Velocity_Value_For_MIT_Mode.Text = INI.ReadIni("MIT_Mode", "Velocity");
                TextBox_KP_Value_For_MIT_Mode.Text = INI.ReadIni("MIT_Mode", "KP");
                TextBox_KD_Value_For_MIT_Mode.Text = INI.ReadIni("MIT_Mode", "KD");
                GroupBox_ASYNC_Mode.Visibility = Visibility.Hidden;
                GroupBox_Openloop_Mode.Visibility = Visibility.Hidden;
                GroupBox_Current_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Velocity_Mode.Visibility = Visibility.Hidden;
                GroupBox_Profile_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_Position_Mode.Visibility = Visibility.Hidden;
                GroupBox_MIT_Mode.Visibility = Visibility.Visible;
            }






            /* SerialPorts初始化 */
            com1 = comx;
            // Stale bytes are dropped before the handler is attached, so the first frame read
            // starts on fresh data. A failure here is shown in a box but does not stop the
            // constructor.
            try { com1.DiscardInBuffer(); } catch (Exception ex) { MessageBox.Show(ex.Message); }
            com1.RtsEnable = true;//设置接收,允许接收数据






            // Empties whatever arrived after the discard. Unlike the call above, it is not
            // wrapped, so a port that isn't open throws InvalidOperationException here.
            com1.ReadExisting();








            //首先读掉串口原有记录，否则可能溢出



            com1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(comm_DataReceived);


            // The transparent zero line spans x = 0 to Plot_Point_Number at y = 0, so the chart
            // has points across a full sweep before any feedback arrives. The loop's <= bound
            // gives N + 1 points, which is 1501 with the default. AppendAsync adds each point
            // through the dispatcher.
            Line_Graph_Zero = ChartPlotter_Data.AddLineGraph(Data_Source_Zero, Color_Zero, 1, " ");
            for(int i=0;i<=Plot_Point_Number;i++)
            {
                Data_Source_Zero.AppendAsync(this.Dispatcher, new System.Windows.Point(i, 0));
            }


            // Only the traces whose boxes are checked in the XAML are attached now. The rest are
            // attached later by the check box handlers, using the same data sources, which have
            // been collecting points in the meantime.
            if (CheckBox_Voltage.IsChecked == true) Line_Graph_Voltage = ChartPlotter_Data.AddLineGraph(Data_Source_Voltage, Color_Voltage, 1, "电源");
            if (CheckBox_PWM.IsChecked == true) Line_Graph_PWM = ChartPlotter_Data.AddLineGraph(Data_Source_PWM, Color_PWM, 1, "占空");
            if (CheckBox_Current.IsChecked == true) Line_Graph_Current = ChartPlotter_Data.AddLineGraph(Data_Source_Current, Color_Current, 1, "电流");
            if (CheckBox_Velocity.IsChecked == true) Line_Graph_Velocity = ChartPlotter_Data.AddLineGraph(Data_Source_Velocity, Color_Velocity, 1, "速度");




            /* TIM1初始化 */
            TIM1.Interval = TimeSpan.FromSeconds(0.5); //设置定时间隔为500毫秒
            // DispatcherTimer ticks run on the dispatcher thread, so Timer1_Tick reads the
            // feedback fields on the same thread that writes them.
            TIM1.Tick += new EventHandler(Timer1_Tick);
            TIM1.Start(); //启动仪表盘的定时器 TIM1




        }




        /// <summary>
        /// Copies the latest feedback into the read-outs. The values are only as fresh as the last
        /// decoded frame of each type. Only the three receive counters show whether frames are
        /// still arriving.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            TextBox_Receive_Cnt_1.Text = Receive_Count_1.ToString();
            TextBox_Receive_Cnt_2.Text = Receive_Count_2.ToString();
            TextBox_Receive_Cnt_3.Text = Receive_Count_3.ToString();
            TextBox_Rx_Voltage.Text = Feedback_Voltage.ToString();
            TextBox_Rx_PWM.Text = Feedback_PWM.ToString();
            TextBox_Rx_Current.Text = Feedback_Current.ToString();
            TextBox_Rx_Velocity.Text = Feedback_Velocity.ToString();
            TextBox_Rx_Motor_Position.Text = Feedback_Motor_Position.ToString();
            TextBox_Rx_Reducer_Position.Text = Feedback_Reducer_Position.ToString();
            // Temperature bytes above 180 are read as two's-complement negatives, so 250 shows as
            // -6, while 180 still shows as 180.
            TextBox_MOSFET_Temperature.Text = (Feedback_Mosfet_Temperature>180? Feedback_Mosfet_Temperature-0x100: Feedback_Mosfet_Temperature).ToString();
            TextBox_MOTOR_Temperature.Text = (Feedback_Motor_Temperature > 180 ? Feedback_Motor_Temperature - 0x100 : Feedback_Motor_Temperature).ToString();
            TextBox_MCU_Temperature.Text = (Feedback_Mcu_Temperature > 180 ? Feedback_Mcu_Temperature - 0x100 : Feedback_Mcu_Temperature).ToString();
            // Codes are shown as two-digit hex, so 10 becomes 0x0A. A change to the error text
            // runs TextBox_Error_Code_TextChanged.
            TextBox_Warning_Code.Text = "0x" + Feedback_Warning_Code.ToString("X2");
            TextBox_Error_Code.Text = "0x" + Feedback_Error_Code.ToString("X2");





        }





        /// <summary>
        /// Stops the read-out timer before the base close handling, so no later tick writes to the
        /// window's controls.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            TIM1.Stop();
            base.OnClosed(e);





        }


        /// <summary>
        /// Sends a reset frame to the motor, then ends the whole process with Environment.Exit,
        /// which closes every other window as well. In Monitor_Mode nothing is written, since that
        /// mode hides the command groups.
        /// </summary>
        private void Multi_Mode_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Reset frame: header, the three ID bytes and Sequence_Of_Reset, followed by eight
            // filler bytes.
            byte[] txbuf1 = new byte[13];
            txbuf1[0] = Sequence_Of_Header;
            txbuf1[1] = Sequence_Of_CAN_ID1;
            txbuf1[2] = Sequence_Of_CAN_ID2;
            txbuf1[3] = Sequence_Of_CAN_ID3;
            txbuf1[4] = Sequence_Of_Reset;
            txbuf1[5] = 0x55;
            txbuf1[6] = 0x55;
            txbuf1[7] = 0x55;
            txbuf1[8] = 0x55;
            txbuf1[9] = 0x55;
            txbuf1[10] = 0x55;
            txbuf1[11] = 0x55;
            txbuf1[12] = 0x55;


            // The write has to come before Exit, because Exit ends the process and nothing after
            // it runs.
            if(This_Mode!= "Monitor_Mode")
            com1.Write(txbuf1, 0, 13);




            // Passes the current exit code on while ending the process.
            System.Environment.Exit(System.Environment.ExitCode);
            //关闭程序











        }

        /// <summary>
        /// Refuses to leave while the last reported velocity is beyond ±200. Exactly 200 or -200 is
        /// allowed, and 201 is refused. If no Feedback_1 frame has arrived, Feedback_Velocity is
        /// still 0 and Return goes ahead.
        /// </summary>
        private void Button_Return_Click(object sender, RoutedEventArgs e)
        {
            if (Feedback_Velocity > 200 || Feedback_Velocity < -200)
            {
                MessageBox.Show("请先停止电机，然后再点击返回!", "警告");
            }
            else
            {
                // The next window gets the same open port and the full CAN_ID_Start, not the
                // derived ID bytes.
                Mode_Select_Window Next_Window = new Mode_Select_Window(this.com1, this.CAN_ID_Start);
                Hide(); // 隐藏本窗口
                // A hidden window is never shown again, so its display tick stops here.
                TIM1.Stop();
                // Removing a new delegate instance works because delegates with the same target
                // and method compare equal. Without this, this hidden window would keep reading
                // and decoding frames from the shared port.
                com1.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(comm_DataReceived);
                // Shown only after this window is hidden and detached from the port and its timer
                // stopped.
                Next_Window.Show();
            }
        }

        /* 串口接收处理 */


        // 委托定义.
        public delegate void delegate1();

        /// <summary>
        /// SerialPort raises DataReceived on a worker thread, so this handler only posts
        /// process_comm_receive to the dispatcher. All reading and decoding then happen on the UI
        /// thread, next to the timer and the controls. Several events can queue several passes, and
        /// extra passes find too few bytes and return.
        /// </summary>
        public void comm_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        /// <summary>
        /// Handles one 13-byte frame per call and queues another call while a whole frame is
        /// still waiting. A partial frame waits for the next DataReceived event.
        /// </summary>
        public void process_comm_receive()
        {


            // A frame is exactly 13 bytes: header, three ID bytes, a type byte and eight data
            // bytes.
            byte[] rxbuf1 = new byte[13];
            int rxcnt = com1.BytesToRead;
            // Returning before Read leaves the bytes in the port buffer in order, so the frame
            // boundary is kept for the next pass.
            if (rxcnt < 13) return;



            // Takes the next 13 bytes as one frame. Staying in step depends on every frame being
            // 13 bytes long, because the data is not searched for the header.
            com1.Read(rxbuf1, 0, 13);
            // One event can bring several frames; while another whole frame waits, a further pass
            // is queued for it.
            if (com1.BytesToRead >= 13) this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new delegate1(process_comm_receive));


            // A wrong first byte means the frame boundary is lost. ReadExisting throws away
            // everything buffered, including any later whole frames, and the extra pass queued
            // above then finds too few bytes and returns. Reading starts again with whatever
            // arrives next.
            if (rxbuf1[0] != Sequence_Of_Header)
            {
                com1.ReadExisting();
                return;
            }
            // Frames for other IDs are dropped quietly. They leave the counters unchanged, and the
            // frame boundary is kept because exactly 13 bytes were consumed.
            if (rxbuf1[1] != Sequence_Of_CAN_ID1 || rxbuf1[2] != Sequence_Of_CAN_ID2 || rxbuf1[3] != Sequence_Of_CAN_ID3)
            {
                return;
            }

            // Feedback_1 carries four big-endian Int16 values. Example: bytes 0x01 0xF4 give 500.
            // Bytes 0xFF 0x38 give 0xFF38, which the Int16 cast turns into -200.
            if (rxbuf1[4] == Sequence_Of_CAN_Feedback_1)
            {
                Feedback_Voltage = (Int16)((rxbuf1[5] << 8) | rxbuf1[6]);
                Feedback_PWM = (Int16)((rxbuf1[7] << 8) | rxbuf1[8]);
                Feedback_Current = (Int16)((rxbuf1[9] << 8) | rxbuf1[10]);
                Feedback_Velocity = (Int16)((rxbuf1[11] << 8) | rxbuf1[12]);
                Receive_Count_1++;








                // While plotting is paused, the read-outs still update, but no points are appended
                // and the x position stays where it is.
                if (stop_plot_flag == 0)
                {
                    // All four series get a point at the same x, whether or not their trace is
                    // shown. A trace checked later therefore shows the data collected while it was
                    // hidden.
                    Data_Source_Voltage.AppendAsync(this.Dispatcher, new System.Windows.Point(display_cnt, Feedback_Voltage));
                    Data_Source_PWM.AppendAsync(this.Dispatcher, new System.Windows.Point(display_cnt, Feedback_PWM));
                    Data_Source_Current.AppendAsync(this.Dispatcher, new System.Windows.Point(display_cnt, Feedback_Current));
                    Data_Source_Velocity.AppendAsync(this.Dispatcher, new System.Windows.Point(display_cnt, Feedback_Velocity));
                    // Example with 1500: points go in at x = 0 to 1500. After the point at 1500
                    // the counter reaches 1501, passes the limit, and the sweep restarts.
                    display_cnt++;
                    if (display_cnt > Plot_Point_Number)
                    {
                        // Each shown trace is detached and redrawn from a new empty series, which
                        // clears the old sweep. The series of an unchecked trace is not replaced.
                        if (CheckBox_Voltage.IsChecked == true)
                        {
                            Line_Graph_Voltage.Remove();
                            Data_Source_Voltage = new ObservableDataSource<System.Windows.Point>();
                            Line_Graph_Voltage = ChartPlotter_Data.AddLineGraph(Data_Source_Voltage, Color_Voltage, 1, "电源");
                        }
                        if (CheckBox_PWM.IsChecked == true)
                        {
                            Line_Graph_PWM.Remove();
                            Data_Source_PWM = new ObservableDataSource<System.Windows.Point>();
                            Line_Graph_PWM = ChartPlotter_Data.AddLineGraph(Data_Source_PWM, Color_PWM, 1, "占空");
                        }
                        if (CheckBox_Current.IsChecked == true)
                        {
                            Line_Graph_Current.Remove();
                            Data_Source_Current = new ObservableDataSource<System.Windows.Point>();
                            Line_Graph_Current = ChartPlotter_Data.AddLineGraph(Data_Source_Current, Color_Current, 1, "电流");
                        }
                        if (CheckBox_Velocity.IsChecked == true)
                        {
                            Line_Graph_Velocity.Remove();
                            Data_Source_Velocity = new ObservableDataSource<System.Windows.Point>();
                            Line_Graph_Velocity = ChartPlotter_Data.AddLineGraph(Data_Source_Velocity, Color_Velocity, 1, "速度");
                        }


                        // The next point goes back to x = 0 at the left edge of the chart.
                        display_cnt = 0;
                    }



                }
            }
            else if (rxbuf1[4] == Sequence_Of_CAN_Feedback_2)
            {
                // Big-endian signed 32-bit. Shifts are 24, 16 and 8. Example: 00 01 00
                // 00 gives 65536.
                Feedback_Motor_Position = (rxbuf1[5] << 24)|(rxbuf1[6]<<16)|(rxbuf1[7]<<8)|rxbuf1[8];
                // Same big-endian layout as the motor position. The int shifts wrap, so bytes FF
                // FF FF FE give -2.
                Feedback_Reducer_Position = (rxbuf1[9] << 24) | (rxbuf1[10] << 16) | (rxbuf1[11] << 8) | rxbuf1[12];
                Receive_Count_2++;
            }
            else if (rxbuf1[4] == Sequence_Of_CAN_Feedback_3)
            {
                // Feedback_3 uses bytes 5 to 9 only; bytes 10 to 12 are not read.
                Feedback_Mosfet_Temperature = rxbuf1[5];
                Feedback_Motor_Temperature = rxbuf1[6];
                Feedback_Mcu_Temperature = rxbuf1[7];
                Feedback_Warning_Code = rxbuf1[8];
                Feedback_Error_Code = rxbuf1[9];
                Receive_Count_3++;
            }



















        }






        /// <summary>
        /// Sets up a one-shot close, after tim milliseconds, of the message box whose caption
        /// matches the one used by the MessageBox.Show calls in this file. It has to be called
        /// before MessageBox.Show, because Show blocks until the box closes. Each call creates its
        /// own System.Timers.Timer.
        /// </summary>
        private void StartKiller(int tim)



        {
            System.Timers.Timer timer = new System.Timers.Timer();

            timer.Interval = tim;//以毫秒为单位指定间隔，之后弹窗自动关闭
            // Elapsed is raised on a thread-pool thread, so Timer_Tick can close the box while the
            // UI thread is waiting inside MessageBox.Show.
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick);
            timer.Start();
        }
        /// <summary>
        /// A System.Timers.Timer repeats by default, so the handler stops it after the first
        /// Elapsed. The box is looked for only once, and if the user already closed it nothing else
        /// happens.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            KillMessageBox();
            ((System.Timers.Timer)sender).Stop();
        }
        private void KillMessageBox()
        {
            // Matches by caption alone, with no class filter, so the top-level window found is
            // whichever one carries that caption.
            IntPtr ptr = FindWindow(null, "提示"); //获取消息弹出框句柄
            if (ptr != IntPtr.Zero)
            {
                // Posting WM_CLOSE closes the box as if its close button were pressed, and the
                // blocked MessageBox.Show then returns.
                PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }







        /// <summary>
        /// Checking attaches a new graph to the existing voltage series, so points gathered while
        /// the trace was hidden appear at once. Unchecking detaches it through LineGraph.Remove,
        /// while the other three boxes detach through ChartPlotter_Data.Children.Remove.
        /// </summary>
        private void CheckBox_Voltage_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_Voltage.IsChecked == true)
            {
                Line_Graph_Voltage = ChartPlotter_Data.AddLineGraph(Data_Source_Voltage, Color_Voltage, 1, "电源");
            }
            else
            {
                Line_Graph_Voltage.Remove();
            }
        }

        /// <summary>
        /// Checking adds a graph over Data_Source_PWM as it stands; unchecking removes the graph
        /// from the plotter's children, while the series keeps filling.
        /// </summary>
        private void CheckBox_PWM_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_PWM.IsChecked == true)
            {
                Line_Graph_PWM = ChartPlotter_Data.AddLineGraph(Data_Source_PWM, Color_PWM, 1, "占空");
            }
            else
            {
                ChartPlotter_Data.Children.Remove(Line_Graph_PWM);
            }
        }

        /// <summary>
        /// Same pattern for the current trace: re-add over the current series, or remove from the
        /// plotter's children.
        /// </summary>
        private void CheckBox_Current_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_Current.IsChecked == true)
            {
                Line_Graph_Current = ChartPlotter_Data.AddLineGraph(Data_Source_Current, Color_Current, 1, "电流");
            }
            else
            {
                ChartPlotter_Data.Children.Remove(Line_Graph_Current);
            }
        }

        /// <summary>
        /// Same pattern for the velocity trace, whose series keeps receiving points while hidden.
        /// </summary>
        private void CheckBox_Velocity_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_Velocity.IsChecked == true)
            {
                Line_Graph_Velocity = ChartPlotter_Data.AddLineGraph(Data_Source_Velocity, Color_Velocity, 1, "速度");
            }
            else
            {
                ChartPlotter_Data.Children.Remove(Line_Graph_Velocity);
            }
        }


        /// <summary>
        /// Switches between plotting and paused and swaps the button's Chinese and English
        /// captions. The flag only ever takes the values 0 and 1.
        /// </summary>
        private void Button_Plot_Stop_Continue_Click(object sender, RoutedEventArgs e)
        {
            if (stop_plot_flag == 0)
            {
                stop_plot_flag = 1;
                TextBlock_Plot_Stop_Continue_Chinese.Text = "继续绘图";
                TextBlock_Plot_Stop_Continue_English.Text = "Continue Plot";
            }
            else if (stop_plot_flag == 1)
            {
                stop_plot_flag = 0;
                TextBlock_Plot_Stop_Continue_Chinese.Text = "暂停绘图";
                TextBlock_Plot_Stop_Continue_English.Text = "Stop Plot";
            }


        }

        /// <summary>
        /// Shows a nonzero error code by turning the text red and the chart background light coral.
        /// The test compares formatted text, so it depends on Timer1_Tick's "0x" plus two-digit hex
        /// form. This handler only sets the colours, so they stay after the code goes back to 0x00.
        /// </summary>
        private void TextBox_Error_Code_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextBox_Error_Code.Text != "0x00")
            {
                TextBox_Error_Code.Foreground = System.Windows.Media.Brushes.Red;
                ChartPlotter_Data.Background = System.Windows.Media.Brushes.LightCoral;
            }
        }

        /*********************************异步************************************/
        /*********************************异步************************************/
        /*********************************异步************************************/

        private void Serial_Port_Send_PWM_Value_For_ASYNC_Mode(Int16 pwm_value)
        {

            // ASYNC frame: Sequence_Of_ASYNC_Mode, then the PWM value as a big-endian Int16 in
            // bytes 5 and 6. The value is not clamped here, so preset and parsed values reach the
            // port as given. Example: -100 is 0xFF9C, sent as 0xFF and then 0x9C.
            byte[] txbuf1 = new byte[13];
            txbuf1[0] = Sequence_Of_Header;
            txbuf1[1] = Sequence_Of_CAN_ID1;
            txbuf1[2] = Sequence_Of_CAN_ID2;
            txbuf1[3] = Sequence_Of_CAN_ID3;
            txbuf1[4] = Sequence_Of_ASYNC_Mode;
            // The right shift keeps the sign bits of a negative value, and & 0xFF cuts each byte
            // to 0..255, so Convert.ToByte never receives a negative number.
            txbuf1[5] = Convert.ToByte((pwm_value >> 8) & 0xFF);
            txbuf1[6] = Convert.ToByte(pwm_value & 0xFF);
            // Bytes 7 to 12 carry the fixed filler 0x55, not caller data.
            txbuf1[7] = 0x55;
            txbuf1[8] = 0x55;
            txbuf1[9] = 0x55;
            txbuf1[10] = 0x55;
            txbuf1[11] = 0x55;
            txbuf1[12] = 0x55;


            // The frame is written before the counter and the text change, so an exception from
            // the port skips both and goes back to the caller.
            com1.Write(txbuf1, 0, 13);
            tx_cnt++;
            TextBox_Send_Cnt.Text = tx_cnt.ToString();


            // Shows the value just sent, so after a preset button the box holds that value for the
            // next Enter or Send.
            TextBox_PWM_For_ASYNC_Mode.Text = pwm_value.ToString();


        }


        /// <summary>
        /// Int16.Parse accepts -32768 to 32767. Empty text, non-numbers and values outside that
        /// range throw and bring up the auto-closing error box instead of sending.
        /// </summary>
        private void Button_PWM_Send_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 pwm_value = Int16.Parse(TextBox_PWM_For_ASYNC_Mode.Text);
                Serial_Port_Send_PWM_Value_For_ASYNC_Mode(pwm_value);

            }
            catch
            {

                StartKiller(1000);//创建一个程序来杀死弹窗
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }


        }

        /// <summary>
        /// Sends 0 directly, without reading the text box.
        /// </summary>
        private void Button_PWM_Send_0_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(0);
        }


        /// <summary>
        /// Clamps typed text to ±Max_ASYNC_PWM_Value, so 1600 becomes 1500 with the default.
        /// Setting Text raises this handler again, which then finds the value in range and stops.
        /// Partial input such as "-" fails to parse and is left alone.
        /// </summary>
        private void TextBox_PWM_For_ASYNC_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_PWM_For_ASYNC_Mode.Text);
                if (S1_value > Max_ASYNC_PWM_Value)
                {
                    TextBox_PWM_For_ASYNC_Mode.Text = Max_ASYNC_PWM_Value.ToString();
                    TextBox_PWM_For_ASYNC_Mode.Select(TextBox_PWM_For_ASYNC_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_ASYNC_PWM_Value)
                {
                    TextBox_PWM_For_ASYNC_Mode.Text = (-Max_ASYNC_PWM_Value).ToString();
                    TextBox_PWM_For_ASYNC_Mode.Select(TextBox_PWM_For_ASYNC_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enter sends the same way as the Send button, including the error box. Other keys pass
        /// through untouched.
        /// </summary>
        private void TextBox_PWM_For_ASYNC_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    Int16 pwm_value = Int16.Parse(TextBox_PWM_For_ASYNC_Mode.Text);
                    Serial_Port_Send_PWM_Value_For_ASYNC_Mode(pwm_value);
                }
                catch
                {

                    StartKiller(1000);//创建一个程序来杀死弹窗
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Fixed presets from -800 to 800 in steps of 100 send their value directly, skipping the
        /// text box and its clamp.
        /// </summary>
        private void Button_PWM_Send_N100_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(-100);
        }

        private void Button_PWM_Send_N200_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(-200);
        }

        private void Button_PWM_Send_N300_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(-300);
        }

        private void Button_PWM_Send_N400_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(-400);
        }

        private void Button_PWM_Send_N500_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(-500);
        }

        private void Button_PWM_Send_N600_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(-600);
        }

        private void Button_PWM_Send_N700_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(-700);
        }

        private void Button_PWM_Send_N800_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(-800);
        }

        /// <summary>
        /// The positive presets mirror the negative ones and leave their value in the text box
        /// after sending.
        /// </summary>
        private void Button_PWM_Send_P100_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(100);
        }

        private void Button_PWM_Send_P200_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(200);
        }

        private void Button_PWM_Send_P300_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(300);
        }

        private void Button_PWM_Send_P400_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(400);
        }

        private void Button_PWM_Send_P500_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(500);
        }

        private void Button_PWM_Send_P600_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(600);
        }

        private void Button_PWM_Send_P700_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(700);
        }

        private void Button_PWM_Send_P800_For_ASYNC_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_ASYNC_Mode(800);
        }

        /*********************************开环************************************/
        /*********************************开环************************************/
        /*********************************开环************************************/





        private void Serial_Port_Send_PWM_Value_For_Openloop_Mode(Int16 pwm_value)
        {

            // Openloop frame: same layout as the ASYNC frame, with Sequence_Of_Openloop_Mode in
            // byte 4 and the PWM value big-endian in bytes 5 and 6. Example: 2500 is 0x09C4, sent
            // as 0x09 and then 0xC4.
            byte[] txbuf1 = new byte[13];
            txbuf1[0] = Sequence_Of_Header;
            txbuf1[1] = Sequence_Of_CAN_ID1;
            txbuf1[2] = Sequence_Of_CAN_ID2;
            txbuf1[3] = Sequence_Of_CAN_ID3;
            txbuf1[4] = Sequence_Of_Openloop_Mode;
            txbuf1[5] = Convert.ToByte((pwm_value >> 8) & 0xFF);
            txbuf1[6] = Convert.ToByte(pwm_value & 0xFF);
            // Filler bytes 0x55 fill the payload after the PWM value, as in the ASYNC frame.
            txbuf1[7] = 0x55;
            txbuf1[8] = 0x55;
            txbuf1[9] = 0x55;
            txbuf1[10] = 0x55;
            txbuf1[11] = 0x55;
            txbuf1[12] = 0x55;


            com1.Write(txbuf1, 0, 13);
            tx_cnt++;
            TextBox_Send_Cnt.Text = tx_cnt.ToString();


            // Leaves the sent value in the box, as ASYNC mode does.
            TextBox_PWM_For_Openloop_Mode.Text = pwm_value.ToString();


        }


        /// <summary>
        /// Parses as Int16, so any value from -32768 to 32767 is sent as typed. Only text outside
        /// that range, or text that isn't a number, brings up the auto-closing error box.
        /// </summary>
        private void Button_PWM_Send_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 pwm_value = Int16.Parse(TextBox_PWM_For_Openloop_Mode.Text);
                Serial_Port_Send_PWM_Value_For_Openloop_Mode(pwm_value);

            }
            catch
            {

                StartKiller(1000);//创建一个程序来杀死弹窗
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }


        }
        /// <summary>
        /// Enter in the Openloop box behaves like its Send button.
        /// </summary>
        private void TextBox_PWM_For_Openloop_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    Int16 pwm_value = Int16.Parse(TextBox_PWM_For_Openloop_Mode.Text);
                    Serial_Port_Send_PWM_Value_For_Openloop_Mode(pwm_value);
                }
                catch
                {

                    StartKiller(1000);//创建一个程序来杀死弹窗
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }
        /// <summary>
        /// Clamps to ±Max_Openloop_PWM_Value, so typing -3500 becomes -3000 with the default. Text
        /// that doesn't parse is left as it is.
        /// </summary>
        private void TextBox_PWM_For_Openloop_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_PWM_For_Openloop_Mode.Text);
                if (S1_value > Max_Openloop_PWM_Value)
                {
                    TextBox_PWM_For_Openloop_Mode.Text = Max_Openloop_PWM_Value.ToString();
                    TextBox_PWM_For_Openloop_Mode.Select(TextBox_PWM_For_Openloop_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Openloop_PWM_Value)
                {
                    TextBox_PWM_For_Openloop_Mode.Text = (-Max_Openloop_PWM_Value).ToString();
                    TextBox_PWM_For_Openloop_Mode.Select(TextBox_PWM_For_Openloop_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Zero and the ±500 to ±3000 presets send their fixed values straight to the port.
        /// </summary>
        private void Button_PWM_Send_0_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(0);
        }

        private void Button_PWM_Send_N500_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(-500);
        }

        private void Button_PWM_Send_N1000_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(-1000);
        }

        private void Button_PWM_Send_N1500_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(-1500);
        }

        private void Button_PWM_Send_N2000_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(-2000);
        }

        private void Button_PWM_Send_N2500_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(-2500);
        }

        private void Button_PWM_Send_N3000_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(-3000);
        }

        private void Button_PWM_Send_P500_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(500);
        }

        private void Button_PWM_Send_P1000_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(1000);
        }

        private void Button_PWM_Send_P1500_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(1500);
        }

        private void Button_PWM_Send_P2000_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(2000);
        }

        private void Button_PWM_Send_P2500_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(2500);
        }

        private void Button_PWM_Send_P3000_For_Openloop_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Value_For_Openloop_Mode(3000);
        }

        /*********************************电流************************************/
        /*********************************电流************************************/
        /*********************************电流************************************/
        private void Serial_Port_Send_Current_Value_For_Current_Mode(Int16 current_value)
        {

            // Current frame: Sequence_Of_Current_Mode, then the current as a big-endian Int16 in
            // bytes 5 and 6, not clamped here. Example: 15000 is 0x3A98, sent as 0x3A and then
            // 0x98.
            byte[] txbuf1 = new byte[13];
            txbuf1[0] = Sequence_Of_Header;
            txbuf1[1] = Sequence_Of_CAN_ID1;
            txbuf1[2] = Sequence_Of_CAN_ID2;
            txbuf1[3] = Sequence_Of_CAN_ID3;
            txbuf1[4] = Sequence_Of_Current_Mode;
            txbuf1[5] = Convert.ToByte((current_value >> 8) & 0xFF);
            txbuf1[6] = Convert.ToByte(current_value & 0xFF);
            txbuf1[7] = 0x55;
            txbuf1[8] = 0x55;
            txbuf1[9] = 0x55;
            txbuf1[10] = 0x55;
            txbuf1[11] = 0x55;
            txbuf1[12] = 0x55;


            com1.Write(txbuf1, 0, 13);
            tx_cnt++;
            TextBox_Send_Cnt.Text = tx_cnt.ToString();


            // Shows the sent current, which also leaves a preset's value in the box.
            TextBox_Current_For_Current_Mode.Text = current_value.ToString();


        }


        /// <summary>
        /// Parse failure or a value outside Int16 sends nothing and brings up the auto-closing
        /// error box.
        /// </summary>
        private void Button_Current_Send_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_For_Current_Mode.Text);
                Serial_Port_Send_Current_Value_For_Current_Mode(current_value);

            }
            catch
            {

                StartKiller(1000);//创建一个程序来杀死弹窗
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }


        }

        /// <summary>
        /// Clamps to ±Max_Current_Value, so typing 20000 becomes 18000 with the default.
        /// </summary>
        private void TextBox_Current_For_Current_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Current_For_Current_Mode.Text);
                if (S1_value > Max_Current_Value)
                {
                    TextBox_Current_For_Current_Mode.Text = Max_Current_Value.ToString();
                    TextBox_Current_For_Current_Mode.Select(TextBox_Current_For_Current_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Current_Value)
                {
                    TextBox_Current_For_Current_Mode.Text = (-Max_Current_Value).ToString();
                    TextBox_Current_For_Current_Mode.Select(TextBox_Current_For_Current_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Enter in the current box sends like the Send button.
        /// </summary>
        private void TextBox_Current_For_Current_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    Int16 current_value = Int16.Parse(TextBox_Current_For_Current_Mode.Text);
                    Serial_Port_Send_Current_Value_For_Current_Mode(current_value);
                }
                catch
                {

                    StartKiller(1000);//创建一个程序来杀死弹窗
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Zero and the presets from ±1000 to ±15000 send directly, skipping the text box clamp.
        /// </summary>
        private void Button_Current_Send_0_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(0);
        }

        private void Button_Current_Send_N1000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(-1000);
        }

        private void Button_Current_Send_N2000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(-2000);
        }

        private void Button_Current_Send_N3000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(-3000);
        }

        private void Button_Current_Send_N4000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(-4000);
        }

        private void Button_Current_Send_N5000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(-5000);
        }

        /// <summary>
        /// The ±10000 and ±15000 presets are the largest current presets, below the default limit
        /// of 18000.
        /// </summary>
        private void Button_Current_Send_N10000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(-10000);
        }

        private void Button_Current_Send_N15000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(-15000);
        }

        private void Button_Current_Send_P1000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(1000);
        }

        private void Button_Current_Send_P2000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(2000);
        }

        private void Button_Current_Send_P3000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(3000);
        }

        private void Button_Current_Send_P4000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(4000);
        }

        private void Button_Current_Send_P5000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(5000);
        }

        private void Button_Current_Send_P10000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(10000);
        }

        private void Button_Current_Send_P15000_For_Current_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Value_For_Current_Mode(15000);
        }

        /*********************************梯形************************************/
        /*********************************梯形************************************/
        /*********************************梯形************************************/

        private void Serial_Port_Send_Current_And_Velocity_Value(Int16 current_value, Int16 velocity_value)
        {

            // Profile velocity frame: current in bytes 5 and 6 and velocity in bytes 7 and 8, both
            // big-endian Int16, then four filler bytes. This method clamps the current and saves
            // it to the INI file, but it does not clamp the velocity.
            byte[] txbuf1 = new byte[13];
            txbuf1[0] = Sequence_Of_Header;
            txbuf1[1] = Sequence_Of_CAN_ID1;
            txbuf1[2] = Sequence_Of_CAN_ID2;
            txbuf1[3] = Sequence_Of_CAN_ID3;
            txbuf1[4] = Sequence_Of_Profile_Velocity_Mode;


            // The current is clamped before anything is shown or written, so 20000 goes out as
            // 18000 with the default.
            if (current_value > Max_Current_Value) current_value = (Int16)Max_Current_Value;
            if (current_value < -Max_Current_Value) current_value = (Int16)(-Max_Current_Value);
            // The clamped current is shown and saved before the frame is written, so it stays
            // saved even if the write throws.
            TextBox_Current_Value_For_Profile_Velocity_Mode.Text = current_value.ToString();
            INI.WriteIni("Profile_Velocity_Mode", "Current", current_value.ToString());
            txbuf1[5] = Convert.ToByte((current_value >> 8) & 0xFF);
            txbuf1[6] = Convert.ToByte(current_value & 0xFF);
            txbuf1[7] = Convert.ToByte((velocity_value >> 8) & 0xFF);
            txbuf1[8] = Convert.ToByte(velocity_value & 0xFF);
            txbuf1[9] = 0x55;
            txbuf1[10] = 0x55;
            txbuf1[11] = 0x55;
            txbuf1[12] = 0x55;


            com1.Write(txbuf1, 0, 13);
            tx_cnt++;
            TextBox_Send_Cnt.Text = tx_cnt.ToString();


            // Velocity is shown as sent, which leaves a preset's velocity in the box.
            TextBox_Velocity_Value_For_Profile_Velocity_Mode.Text = velocity_value.ToString();


        }


        /// <summary>
        /// Enter in the velocity box parses both boxes and sends. If either box doesn't hold a
        /// valid Int16, nothing is sent.
        /// </summary>
        private void TextBox_Velocity_Value_For_Profile_Velocity_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                    Int16 velocity_value = Int16.Parse(TextBox_Velocity_Value_For_Profile_Velocity_Mode.Text);
                    Serial_Port_Send_Current_And_Velocity_Value(current_value, velocity_value);
                }
                catch
                {

                    StartKiller(1000);//创建一个程序来杀死弹窗
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }
        /// <summary>
        /// Enter in the current box sends the same way, with the velocity that is already in its
        /// box.
        /// </summary>
        private void TextBox_Current_Value_For_Profile_Velocity_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                    Int16 velocity_value = Int16.Parse(TextBox_Velocity_Value_For_Profile_Velocity_Mode.Text);
                    Serial_Port_Send_Current_And_Velocity_Value(current_value, velocity_value);
                }
                catch
                {

                    StartKiller(1000);//创建一个程序来杀死弹窗
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }
        /// <summary>
        /// Clamps the current text to ±Max_Current_Value as the user types.
        /// </summary>
        private void TextBox_Current_Value_For_Profile_Velocity_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                if (S1_value > Max_Current_Value)
                {
                    TextBox_Current_Value_For_Profile_Velocity_Mode.Text = Max_Current_Value.ToString();
                    TextBox_Current_Value_For_Profile_Velocity_Mode.Select(TextBox_Current_Value_For_Profile_Velocity_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Current_Value)
                {
                    TextBox_Current_Value_For_Profile_Velocity_Mode.Text = (-Max_Current_Value).ToString();
                    TextBox_Current_Value_For_Profile_Velocity_Mode.Select(TextBox_Current_Value_For_Profile_Velocity_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Clamps the velocity text to ±Max_Velocity_Value, so 6000 becomes 5000 with the default.
        /// </summary>
        private void TextBox_Velocity_Value_For_Profile_Velocity_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Velocity_Value_For_Profile_Velocity_Mode.Text);
                if (S1_value > Max_Velocity_Value)
                {
                    TextBox_Velocity_Value_For_Profile_Velocity_Mode.Text = Max_Velocity_Value.ToString();
                    TextBox_Velocity_Value_For_Profile_Velocity_Mode.Select(TextBox_Velocity_Value_For_Profile_Velocity_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Velocity_Value)
                {
                    TextBox_Velocity_Value_For_Profile_Velocity_Mode.Text = (-Max_Velocity_Value).ToString();
                    TextBox_Velocity_Value_For_Profile_Velocity_Mode.Select(TextBox_Velocity_Value_For_Profile_Velocity_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The Send button reads both boxes. Any parse failure brings up the auto-closing error
        /// box.
        /// </summary>
        private void Button_Send_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Int16 velocity_value = Int16.Parse(TextBox_Velocity_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, velocity_value);

            }
            catch
            {

                StartKiller(1000);//创建一个程序来杀死弹窗
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }
        }

        /// <summary>
        /// Zero and the ±500 to ±4000 presets reuse the current in the text box with a fixed
        /// velocity. Unlike the Send button, a parse failure here shows the full exception text in
        /// a box that does not close on its own.
        /// </summary>
        private void Button_Send_0_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, 0);
            }
            catch(Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        /// <summary>
        /// Each negative preset differs only in the fixed velocity it passes on.
        /// </summary>
        private void Button_Send_N500_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, -500);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_N1000_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, -1000);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_N1500_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, -1500);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_N2000_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, -2000);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_N2500_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, -2500);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_N3000_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, -3000);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_N3500_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, -3500);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_N4000_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, -4000);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        /// <summary>
        /// The positive velocity presets follow the same pattern as the negative ones.
        /// </summary>
        private void Button_Send_P500_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, 500);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_P1000_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, 1000);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_P1500_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, 1500);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_P2000_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, 2000);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_P2500_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, 2500);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_P3000_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, 3000);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_P3500_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, 3500);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }

        private void Button_Send_P4000_For_Profile_Velocity_Mode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Velocity_Mode.Text);
                Serial_Port_Send_Current_And_Velocity_Value(current_value, 4000);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }


        }


        /*********************************位置************************************/
        /*********************************位置************************************/
        /*********************************位置************************************/

        private void Serial_Port_Send_For_Profile_Position_Mode()
        {
            // Reads current, velocity and position from the text boxes, clamps the first two,
            // sends one frame, then writes the values back and saves current and velocity. Any
            // failure skips the rest and shows the exception message in the auto-closing box,
            // whether it comes from parsing, evaluation, the cast or the port.
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Profile_Position_Mode.Text);
                Int16 velocity_value = Int16.Parse(TextBox_Velocity_Value_For_Profile_Position_Mode.Text);
                System.Data.DataTable dt = new System.Data.DataTable();
                // DataTable.Compute evaluates the position text as an arithmetic expression, so
                // text such as "4096*10" is computed rather than parsed. The object result is
                // unboxed straight to Int32, so an expression whose result comes back as another
                // numeric type throws InvalidCastException.
                Int32 position_value = (Int32)dt.Compute(TextBox_Position_Value_For_Profile_Position_Mode.Text, "");
                // Clamping happens after parsing, so velocity 6000 goes out as 5000 with the
                // default limit.
                if (current_value > Max_Current_Value) current_value = (Int16)Max_Current_Value;
                else if (current_value < -Max_Current_Value) current_value = (Int16)(-Max_Current_Value);
                if (velocity_value > Max_Velocity_Value) velocity_value = (Int16)Max_Velocity_Value;
                else if (velocity_value < -Max_Velocity_Value) velocity_value = (Int16)(-Max_Velocity_Value);
                byte[] txbuf1 = new byte[13];
                txbuf1[0] = Sequence_Of_Header;
                txbuf1[1] = Sequence_Of_CAN_ID1;
                txbuf1[2] = Sequence_Of_CAN_ID2;
                txbuf1[3] = Sequence_Of_CAN_ID3;
                // Current is in bytes 5 and 6 and velocity in bytes 7 and 8 as big-endian Int16.
                // Position is in bytes 9 to 12 as a big-endian Int32, so 40960 is 00 00 A0 00 and
                // -1 is FF FF FF FF.
                txbuf1[4] = Sequence_Of_Profile_Position_Mode;
                txbuf1[5] = Convert.ToByte((current_value >> 8) & 0xFF);
                txbuf1[6] = Convert.ToByte(current_value & 0xFF);
                txbuf1[7] = Convert.ToByte((velocity_value >> 8) & 0xFF);
                txbuf1[8] = Convert.ToByte(velocity_value & 0xFF);
                // For a negative position the arithmetic shift keeps the sign bits, and & 0xFF
                // keeps every byte within 0..255 for Convert.ToByte.
                txbuf1[9] = Convert.ToByte((position_value >> 24) & 0xFF);
                txbuf1[10] = Convert.ToByte((position_value >> 16) & 0xFF);
                txbuf1[11] = Convert.ToByte((position_value >> 8) & 0xFF);
                txbuf1[12] = Convert.ToByte(position_value & 0xFF);


                com1.Write(txbuf1, 0, 13);
                tx_cnt++;
                TextBox_Send_Cnt.Text = tx_cnt.ToString();


                // Writing back replaces an expression in the position box with its computed value.
                // The position itself is not saved to the INI file.
                TextBox_Current_Value_For_Profile_Position_Mode.Text = current_value.ToString();
                TextBox_Velocity_Value_For_Profile_Position_Mode.Text = velocity_value.ToString();
                TextBox_Position_Value_For_Profile_Position_Mode.Text = position_value.ToString();
                INI.WriteIni("Profile_Position_Mode", "Current", current_value.ToString());
                INI.WriteIni("Profile_Position_Mode", "Velocity", velocity_value.ToString());
            }
            catch (Exception e1)
            {
                StartKiller(1000);//创建一个程序来杀死弹窗
                MessageBox.Show(e1.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Clamps the profile position current text to ±Max_Current_Value while typing.
        /// </summary>
        private void TextBox_Current_Value_For_Profile_Position_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Current_Value_For_Profile_Position_Mode.Text);
                if (S1_value > Max_Current_Value)
                {
                    TextBox_Current_Value_For_Profile_Position_Mode.Text = Max_Current_Value.ToString();
                    TextBox_Current_Value_For_Profile_Position_Mode.Select(TextBox_Current_Value_For_Profile_Position_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Current_Value)
                {
                    TextBox_Current_Value_For_Profile_Position_Mode.Text = (-Max_Current_Value).ToString();
                    TextBox_Current_Value_For_Profile_Position_Mode.Select(TextBox_Current_Value_For_Profile_Position_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Clamps the profile position velocity text to ±Max_Velocity_Value while typing.
        /// </summary>
        private void TextBox_Velocity_Value_For_Profile_Position_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Velocity_Value_For_Profile_Position_Mode.Text);
                if (S1_value > Max_Velocity_Value)
                {
                    TextBox_Velocity_Value_For_Profile_Position_Mode.Text = Max_Velocity_Value.ToString();
                    TextBox_Velocity_Value_For_Profile_Position_Mode.Select(TextBox_Velocity_Value_For_Profile_Position_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Velocity_Value)
                {
                    TextBox_Velocity_Value_For_Profile_Position_Mode.Text = (-Max_Velocity_Value).ToString();
                    TextBox_Velocity_Value_For_Profile_Position_Mode.Select(TextBox_Velocity_Value_For_Profile_Position_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// All error handling happens inside the sender, so the button needs no try block.
        /// </summary>
        private void Button_Send_For_Profile_Position_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_For_Profile_Position_Mode();
        }

        /// <summary>
        /// Sets the position text to "0" first, so the frame carries position 0 together with the
        /// current and velocity in their boxes.
        /// </summary>
        private void Button_Send_0_For_Profile_Position_Mode_Click(object sender, RoutedEventArgs e)
        {
            TextBox_Position_Value_For_Profile_Position_Mode.Text = "0";
            Serial_Port_Send_For_Profile_Position_Mode();
        }

        /// <summary>
        /// Only the position box sends on Enter in this mode.
        /// </summary>
        private void TextBox_Position_Value_For_Profile_Position_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Serial_Port_Send_For_Profile_Position_Mode();
            }
        }
        /*********************************位置************************************/
        /*********************************位置************************************/
        /*********************************位置************************************/

        private void Serial_Port_Send_For_Position_Mode()
        {
            // Same steps and byte layout as the profile position send, but with
            // Sequence_Of_Position_Mode in byte 4, and values saved under the Position_Mode
            // section.
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_Position_Mode.Text);
                Int16 velocity_value = Int16.Parse(TextBox_Velocity_Value_For_Position_Mode.Text);
                System.Data.DataTable dt = new System.Data.DataTable();
                // The position text is evaluated as an expression here too, with the same direct
                // unboxing to Int32.
                Int32 position_value = (Int32)dt.Compute(TextBox_Position_Value_For_Position_Mode.Text, "");
                if (current_value > Max_Current_Value) current_value = (Int16)Max_Current_Value;
                if (current_value < -Max_Current_Value) current_value = (Int16)(-Max_Current_Value);
                if (velocity_value > Max_Velocity_Value) velocity_value = (Int16)Max_Velocity_Value;
                if (velocity_value < -Max_Velocity_Value) velocity_value = (Int16)(-Max_Velocity_Value);
                byte[] txbuf1 = new byte[13];
                txbuf1[0] = Sequence_Of_Header;
                txbuf1[1] = Sequence_Of_CAN_ID1;
                txbuf1[2] = Sequence_Of_CAN_ID2;
                txbuf1[3] = Sequence_Of_CAN_ID3;
                txbuf1[4] = Sequence_Of_Position_Mode;
                txbuf1[5] = Convert.ToByte((current_value >> 8) & 0xFF);
                txbuf1[6] = Convert.ToByte(current_value & 0xFF);
                txbuf1[7] = Convert.ToByte((velocity_value >> 8) & 0xFF);
                txbuf1[8] = Convert.ToByte(velocity_value & 0xFF);
                txbuf1[9] = Convert.ToByte((position_value >> 24) & 0xFF);
                txbuf1[10] = Convert.ToByte((position_value >> 16) & 0xFF);
                txbuf1[11] = Convert.ToByte((position_value >> 8) & 0xFF);
                txbuf1[12] = Convert.ToByte(position_value & 0xFF);


                // The single frame goes out before anything is shown or saved, so a port failure
                // leaves the boxes and the INI file as they were.
                com1.Write(txbuf1, 0, 13);
                tx_cnt++;
                TextBox_Send_Cnt.Text = tx_cnt.ToString();




                // The position is shown as evaluated but not saved.
                TextBox_Current_Value_For_Position_Mode.Text = current_value.ToString();
                TextBox_Velocity_Value_For_Position_Mode.Text = velocity_value.ToString();
                TextBox_Position_Value_For_Position_Mode.Text = position_value.ToString();
                INI.WriteIni("Position_Mode", "Current", current_value.ToString());
                INI.WriteIni("Position_Mode", "Velocity", velocity_value.ToString());
            }
            catch (Exception e1)
            {
                StartKiller(1000);//创建一个程序来杀死弹窗
                MessageBox.Show(e1.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Clamps the Position_Mode current text to ±Max_Current_Value while typing.
        /// </summary>
        private void TextBox_Current_Value_For_Position_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Current_Value_For_Position_Mode.Text);
                if (S1_value > Max_Current_Value)
                {
                    TextBox_Current_Value_For_Position_Mode.Text = Max_Current_Value.ToString();
                    TextBox_Current_Value_For_Position_Mode.Select(TextBox_Current_Value_For_Position_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Current_Value)
                {
                    TextBox_Current_Value_For_Position_Mode.Text = (-Max_Current_Value).ToString();
                    TextBox_Current_Value_For_Position_Mode.Select(TextBox_Current_Value_For_Position_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Clamps the Position_Mode velocity text to ±Max_Velocity_Value while typing.
        /// </summary>
        private void TextBox_Velocity_Value_For_Position_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Velocity_Value_For_Position_Mode.Text);
                if (S1_value > Max_Velocity_Value)
                {
                    TextBox_Velocity_Value_For_Position_Mode.Text = Max_Velocity_Value.ToString();
                    TextBox_Velocity_Value_For_Position_Mode.Select(TextBox_Velocity_Value_For_Position_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Velocity_Value)
                {
                    TextBox_Velocity_Value_For_Position_Mode.Text = (-Max_Velocity_Value).ToString();
                    TextBox_Velocity_Value_For_Position_Mode.Select(TextBox_Velocity_Value_For_Position_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Enter in the position box sends the frame through the shared sender.
        /// </summary>
        private void TextBox_Position_Value_For_Position_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Serial_Port_Send_For_Position_Mode();
            }
        }

        private void Button_Send_For_Position_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_For_Position_Mode();
        }

        /// <summary>
        /// Forces the position to 0 before sending, keeping the current and velocity in their
        /// boxes.
        /// </summary>
        private void Button_Send_0_For_Position_Mode_Click(object sender, RoutedEventArgs e)
        {
            TextBox_Position_Value_For_Position_Mode.Text = "0";
            Serial_Port_Send_For_Position_Mode();
        }
        /*********************************MIT************************************/
        /*********************************MIT************************************/
        /*********************************MIT************************************/



        private void Serial_Port_Send_For_MIT_Mode()
        {
            // MIT mode sends two frames in order: a setpoint frame shaped like the position
            // frames, then a Sequence_Of_MIT_Mode_PD frame with KP and KD. A failure before the
            // first write sends nothing. A failure on the second write leaves only the first frame
            // sent.
            try
            {
                Int16 current_value = Int16.Parse(TextBox_Current_Value_For_MIT_Mode.Text);
                Int16 velocity_value = Int16.Parse(TextBox_Velocity_Value_For_MIT_Mode.Text);
                System.Data.DataTable dt = new System.Data.DataTable();
                Int32 position_value = (Int32)dt.Compute(TextBox_Position_Value_For_MIT_Mode.Text, "");
                // float.Parse uses the current culture. The values are saved with float.ToString
                // in the same culture, so the saved text reads back the same way.
                float kp_value = float.Parse(TextBox_KP_Value_For_MIT_Mode.Text);
                float kd_value = float.Parse(TextBox_KD_Value_For_MIT_Mode.Text);

                // Reinterprets each float's bits as an int. GetBytes and ToInt32 use the same byte
                // order, so kp holds the IEEE 754 single-precision pattern, and 1.0 gives
                // 0x3F800000.
                int kp = BitConverter.ToInt32(BitConverter.GetBytes(kp_value), 0);
                int kd = BitConverter.ToInt32(BitConverter.GetBytes(kd_value), 0);

                // Clamps current and velocity before either frame is built.
                if (current_value > Max_Current_Value) current_value = (Int16)Max_Current_Value;
                if (current_value < -Max_Current_Value) current_value = (Int16)(-Max_Current_Value);
                if (velocity_value > Max_Velocity_Value) velocity_value = (Int16)Max_Velocity_Value;
                if (velocity_value < -Max_Velocity_Value) velocity_value = (Int16)(-Max_Velocity_Value);
                byte[] txbuf1 = new byte[13];
                txbuf1[0] = Sequence_Of_Header;
                txbuf1[1] = Sequence_Of_CAN_ID1;
                txbuf1[2] = Sequence_Of_CAN_ID2;
                txbuf1[3] = Sequence_Of_CAN_ID3;
                txbuf1[4] = Sequence_Of_MIT_Mode;
                txbuf1[5] = Convert.ToByte((current_value >> 8) & 0xFF);
                txbuf1[6] = Convert.ToByte(current_value & 0xFF);
                txbuf1[7] = Convert.ToByte((velocity_value >> 8) & 0xFF);
                txbuf1[8] = Convert.ToByte(velocity_value & 0xFF);
                txbuf1[9] = Convert.ToByte((position_value >> 24) & 0xFF);
                txbuf1[10] = Convert.ToByte((position_value >> 16) & 0xFF);
                txbuf1[11] = Convert.ToByte((position_value >> 8) & 0xFF);
                txbuf1[12] = Convert.ToByte(position_value & 0xFF);


                // The setpoint frame goes out, and the counter advances, before the gain frame is
                // built.
                com1.Write(txbuf1, 0, 13);
                tx_cnt++;
                TextBox_Send_Cnt.Text = tx_cnt.ToString();


                // The buffer is reused and all 13 bytes are overwritten, so nothing from the
                // setpoint frame carries over.
                txbuf1[0] = Sequence_Of_Header;
                txbuf1[1] = Sequence_Of_CAN_ID1;
                txbuf1[2] = Sequence_Of_CAN_ID2;
                txbuf1[3] = Sequence_Of_CAN_ID3;
                txbuf1[4] = Sequence_Of_MIT_Mode_PD;
                // Gains go out big-endian, KP in bytes 5 to 8 and KD in bytes 9 to 12. KP 1.0 is
                // sent as 3F 80 00 00.
                txbuf1[5] = Convert.ToByte((kp >> 24) & 0xFF);
                txbuf1[6] = Convert.ToByte((kp >> 16) & 0xFF);
                txbuf1[7] = Convert.ToByte((kp >> 8) & 0xFF);
                txbuf1[8] = Convert.ToByte(kp & 0xFF);
                txbuf1[9] = Convert.ToByte((kd >> 24) & 0xFF);
                txbuf1[10] = Convert.ToByte((kd >> 16) & 0xFF);
                txbuf1[11] = Convert.ToByte((kd >> 8) & 0xFF);
                txbuf1[12] = Convert.ToByte(kd & 0xFF);


                com1.Write(txbuf1, 0, 13);
                tx_cnt++;
                TextBox_Send_Cnt.Text = tx_cnt.ToString();

                // The boxes are rewritten only after both frames are written, with clamped values
                // and the evaluated position.
                TextBox_Current_Value_For_MIT_Mode.Text = current_value.ToString();
                TextBox_Velocity_Value_For_MIT_Mode.Text = velocity_value.ToString();
                TextBox_Position_Value_For_MIT_Mode.Text = position_value.ToString();
                // Current, velocity and both gains are saved so the constructor can restore them.
                // Position is not saved.
                INI.WriteIni("MIT_Mode", "Current", current_value.ToString());
                INI.WriteIni("MIT_Mode", "Velocity", velocity_value.ToString());
                INI.WriteIni("MIT_Mode", "KP", kp_value.ToString());
                INI.WriteIni("MIT_Mode", "KD", kd_value.ToString());
            }
            catch (Exception e1)
            {
                StartKiller(1000);//创建一个程序来杀死弹窗
                MessageBox.Show(e1.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Clamps the MIT current text to ±Max_Current_Value while typing.
        /// </summary>
        private void TextBox_Current_Value_For_MIT_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Current_Value_For_MIT_Mode.Text);
                if (S1_value > Max_Current_Value)
                {
                    TextBox_Current_Value_For_MIT_Mode.Text = Max_Current_Value.ToString();
                    TextBox_Current_Value_For_MIT_Mode.Select(TextBox_Current_Value_For_MIT_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Current_Value)
                {
                    TextBox_Current_Value_For_MIT_Mode.Text = (-Max_Current_Value).ToString();
                    TextBox_Current_Value_For_MIT_Mode.Select(TextBox_Current_Value_For_MIT_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Clamps the MIT velocity text to ±Max_Velocity_Value while typing.
        /// </summary>
        private void TextBox_Velocity_Value_For_MIT_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Velocity_Value_For_MIT_Mode.Text);
                if (S1_value > Max_Velocity_Value)
                {
                    TextBox_Velocity_Value_For_MIT_Mode.Text = Max_Velocity_Value.ToString();
                    TextBox_Velocity_Value_For_MIT_Mode.Select(TextBox_Velocity_Value_For_MIT_Mode.Text.Length, 0);//始终让光标的位置在最右侧

                }
                else if (S1_value < -Max_Velocity_Value)
                {
                    TextBox_Velocity_Value_For_MIT_Mode.Text = (-Max_Velocity_Value).ToString();
                    TextBox_Velocity_Value_For_MIT_Mode.Select(TextBox_Velocity_Value_For_MIT_Mode.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }
        private void Button_Send_For_MIT_Mode_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_For_MIT_Mode();
        }
        /// <summary>
        /// Enter in the position, velocity or current box sends both MIT frames. KP and KD have no
        /// Enter handler here.
        /// </summary>
        private void TextBox_Position_Value_For_MIT_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Serial_Port_Send_For_MIT_Mode();
            }
        }
        private void TextBox_Velocity_Value_For_MIT_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Serial_Port_Send_For_MIT_Mode();
            }
        }
        private void TextBox_Current_Value_For_MIT_Mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Serial_Port_Send_For_MIT_Mode();
            }
        }

        /*********************************闸************************************/
        /*********************************闸************************************/
        /*********************************闸************************************/

        private void Button_Send_Brake_UnLock_Value_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlock sends the voltage negated. The absolute value of the text is negated and
                // written back, so "1500" and "-1500" both go out as -1500, bytes FA 24. Math.Abs
                // on -32768 throws OverflowException, which the catch reports.
                Int16 brake_voltage_value = Math.Abs(Int16.Parse(TextBox_Brake_Voltage_Value.Text));
                brake_voltage_value = (Int16)(-brake_voltage_value);
                TextBox_Brake_Voltage_Value.Text = brake_voltage_value.ToString();
                // Hold time is always sent as a positive value, so 500 goes out as 01 F4.
                Int16 brake_hold_time = Math.Abs(Int16.Parse(TextBox_Brake_Hold_Time.Text));
                TextBox_Brake_Hold_Time.Text = brake_hold_time.ToString();



                byte[] txbuf1 = new byte[13];
                txbuf1[0] = Sequence_Of_Header;
                txbuf1[1] = Sequence_Of_CAN_ID1;
                txbuf1[2] = Sequence_Of_CAN_ID2;
                txbuf1[3] = Sequence_Of_CAN_ID3;
                txbuf1[4] = Sequence_Of_Brake_Control;
                txbuf1[5] = Convert.ToByte((brake_voltage_value >> 8) & 0xFF);
                txbuf1[6] = Convert.ToByte(brake_voltage_value & 0xFF);
                txbuf1[7] = Convert.ToByte((brake_hold_time >> 8) & 0xFF);
                txbuf1[8] = Convert.ToByte(brake_hold_time & 0xFF);
                // Brake frames pad with 0x00 rather than the 0x55 filler of the mode frames.
                txbuf1[9] = 0x00;
                txbuf1[10] = 0x00;
                txbuf1[11] = 0x00;
                txbuf1[12] = 0x00;


                com1.Write(txbuf1, 0, 13);
                tx_cnt++;
                TextBox_Send_Cnt.Text = tx_cnt.ToString();

                // The signed voltage is saved, so after an unlock the next start shows a negative
                // voltage.
                INI.WriteIni("Multi_Mode", "Default_Brake_Voltage_Value", brake_voltage_value.ToString());
                INI.WriteIni("Multi_Mode", "Default_Brake_Hold_Time", brake_hold_time.ToString());

            }
            catch
            {

                StartKiller(1000);//创建一个程序来杀死弹窗
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }

        }

        private void Button_Send_Brake_Lock_Value_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Lock sends the absolute voltage as a positive value. The frame layout matches
                // unlock, and only the sign differs.
                Int16 brake_voltage_value = Math.Abs(Int16.Parse(TextBox_Brake_Voltage_Value.Text));
                TextBox_Brake_Voltage_Value.Text = brake_voltage_value.ToString();
                Int16 brake_hold_time = Math.Abs(Int16.Parse(TextBox_Brake_Hold_Time.Text));
                TextBox_Brake_Hold_Time.Text = brake_hold_time.ToString();



                byte[] txbuf1 = new byte[13];
                txbuf1[0] = Sequence_Of_Header;
                txbuf1[1] = Sequence_Of_CAN_ID1;
                txbuf1[2] = Sequence_Of_CAN_ID2;
                txbuf1[3] = Sequence_Of_CAN_ID3;
                txbuf1[4] = Sequence_Of_Brake_Control;
                txbuf1[5] = Convert.ToByte((brake_voltage_value >> 8) & 0xFF);
                txbuf1[6] = Convert.ToByte(brake_voltage_value & 0xFF);
                txbuf1[7] = Convert.ToByte((brake_hold_time >> 8) & 0xFF);
                txbuf1[8] = Convert.ToByte(brake_hold_time & 0xFF);
                txbuf1[9] = 0x00;
                txbuf1[10] = 0x00;
                txbuf1[11] = 0x00;
                txbuf1[12] = 0x00;


                com1.Write(txbuf1, 0, 13);
                tx_cnt++;
                TextBox_Send_Cnt.Text = tx_cnt.ToString();

                // After a lock the saved voltage is positive.
                INI.WriteIni("Multi_Mode", "Default_Brake_Voltage_Value", brake_voltage_value.ToString());
                INI.WriteIni("Multi_Mode", "Default_Brake_Hold_Time", brake_hold_time.ToString());

            }
            catch
            {

                StartKiller(1000);//创建一个程序来杀死弹窗
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }

        }

        /// <summary>
        /// An out-of-range voltage is reset to half the limit, not clamped, so with the default
        /// 3000 both 3500 and -3500 become 1500. Negative values inside the range are kept, because
        /// unlock writes a negated value back into this box.
        /// </summary>
        private void TextBox_Brake_Voltage_Value_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Brake_Voltage_Value.Text);
                if (S1_value > Max_Brake_Voltage_Value || S1_value < -Max_Brake_Voltage_Value)
                {
                    TextBox_Brake_Voltage_Value.Text = (Max_Brake_Voltage_Value / 2).ToString();
                    TextBox_Brake_Voltage_Value.Select(TextBox_Brake_Voltage_Value.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An out-of-range hold time becomes a quarter of the limit, so with the default 2000,
        /// typing 2500 gives 500. Text that doesn't parse, such as a lone "-", is left alone.
        /// </summary>
        private void TextBox_Brake_Hold_Time_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int S1_value = Int32.Parse(TextBox_Brake_Hold_Time.Text);
                if (S1_value > Max_Brake_Hold_Time || S1_value < -Max_Brake_Hold_Time)
                {
                    TextBox_Brake_Hold_Time.Text = (Max_Brake_Hold_Time / 4).ToString();
                    TextBox_Brake_Hold_Time.Select(TextBox_Brake_Hold_Time.Text.Length, 0);//始终让光标的位置在最右侧
                }
            }
            catch
            {
            }
        }
    }
}
