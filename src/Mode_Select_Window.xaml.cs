/*
 * Runs the motor start-up dialog. It takes an open serial link to a CAN adapter and the motor's
 * CAN ID, and both are passed on to whichever mode or settings window the user picks. On load it
 * sends a reset frame, then listens for a 13-byte feedback frame carrying the motor's serial
 * number and firmware value, and stops listening once one arrives. Every frame in both directions
 * has the same layout: header 0x88, three CAN ID bytes, a command byte and eight data bytes.
 * Pressing Enter saves the choice to the INI file, opens the next window and sends a mode-select
 * frame. Unloading sends a reset and ends the process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using System.Windows.Threading;

namespace IxmeVex
{
    /// <summary>
    /// Mode_Select_Window.xaml 的交互逻辑
    /// </summary>
    public partial class Mode_Select_Window : Window
    {
        //CAN ID
        int CAN_ID_Start;
        /// <summary>
        /// Bits 24–28, 16–23 and 8–15 of the CAN ID start, placed in bytes 1–3 of every frame sent
        /// and compared against bytes 1–3 of every frame received.
        /// </summary>
        byte Sequence_Of_CAN_ID1;
        byte Sequence_Of_CAN_ID2;
        byte Sequence_Of_CAN_ID3;

        /// <summary>
        /// Byte 0 of every frame; a received frame with any other first byte makes the receive
        /// buffer be discarded.
        /// </summary>
        private byte Sequence_Of_Header = 0x88;
        /// <summary>
        /// Command byte (frame byte 4) of the reset frame; its eight data bytes are all 0x55.
        /// </summary>
        private byte Sequence_Of_Reset = 0x00;
        /// <summary>
        /// Command byte of the mode-select frame; the mode codes below go in byte 5 of that frame.
        /// </summary>
        private byte Sequence_Of_Mode_Select = 0x01;
        private byte Sequence_Of_ASYNC_Mode = 0x03;
        private byte Sequence_Of_Openloop_Mode = 0x04;
        private byte Sequence_Of_Current_Mode = 0x05;
        private byte Sequence_Of_Profile_Velocity_Mode = 0x06;
        private byte Sequence_Of_Profile_Position_Mode = 0x07;
        private byte Sequence_Of_Position_Mode = 0x08;
        private byte Sequence_Of_MIT_Mode = 0x09;
        /// <summary>
        /// Sent for the bootloader, factory reset, parameter and protection/PID windows, always
        /// with all three feedback periods set to zero.
        /// </summary>
        private byte Sequence_Of_EEPROM_Mode = 0x0E;
        /// <summary>
        /// Command byte a received frame must carry to be read as the serial number and firmware
        /// feedback.
        /// </summary>
        private byte Sequence_Of_CAN_Feedback_0 = 0xB0;

        //串口
        SerialPort com1;

        //CAN通讯周期
        byte CAN_B1_Cycle = 0;
        /// <summary>
        /// B1–B3 go unchanged into bytes 6–8 of the mode-select frame for the motion modes and are
        /// never changed after the constructor.
        /// </summary>
        byte CAN_B2_Cycle = 0;
        byte CAN_B3_Cycle = 0;

        /// <summary>
        /// comx should already be open, because DiscardInBuffer throws on a closed port;
        /// can_id_start keeps only bits 8–28 in the frames.
        /// </summary>
        public Mode_Select_Window(SerialPort comx, int can_id_start)
        {
            InitializeComponent();

            //获取传入COM口
            com1 = comx;

            //获取传入CAN_ID起始
            CAN_ID_Start = can_id_start;
            // Example: 0x12345678 gives ID1 0x12, ID2 0x34, ID3 0x56; the low byte 0x78 is not
            // used, and the 0x1F mask keeps 0x3F000000 to ID1 0x1F.
            Sequence_Of_CAN_ID1 = (byte)((CAN_ID_Start & 0x1F000000) >> 24);
            Sequence_Of_CAN_ID2 = (byte)((CAN_ID_Start & 0x00FF0000) >> 16);
            Sequence_Of_CAN_ID3 = (byte)((CAN_ID_Start & 0x0000FF00) >> 8);

            //清除串口COM1缓存
            try
            {
                // Stale bytes left by earlier traffic would misalign the 13-byte frame reads, so
                // the buffer is emptied before the handler is attached; a failure here is only
                // shown in a message box and construction goes on.
                com1.DiscardInBuffer();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            com1.ReadExisting();//清空串口接收缓冲区

            // Attached here and detached in process_comm_receive after the first matching feedback
            // frame, so only one serial number/firmware reply is taken.
            com1.DataReceived += new
            System.IO.Ports.SerialDataReceivedEventHandler(comm_DataReceived);//加载串口接收数据中断服务

            //读取INI作为填充
            string filling;
            // Restores the last chosen option; an empty or unknown value matches none of these
            // branches, so this code checks no button.
            filling = INI.ReadIni("Mode_Select_Window", "Mode");
            if (filling == "ASYNC_Mode")
                RadioButton_ASYNC_Mode.IsChecked = true;
            else if (filling == "Openloop_Mode")
                RadioButton_Openloop_Mode.IsChecked = true;
            else if (filling == "Current_Mode")
                RadioButton_Current_Mode.IsChecked = true;
            else if (filling == "Profile_Velocity_Mode")
                RadioButton_Profile_Velocity_Mode.IsChecked = true;
            else if (filling == "Profile_Position_Mode")
                RadioButton_Profile_Position_Mode.IsChecked = true;
            else if (filling == "Position_Mode")
                RadioButton_Position_Mode.IsChecked = true;
            else if (filling == "MIT_Mode")
                RadioButton_MIT_Mode.IsChecked = true;
            else if (filling == "Jump_To_Bootloader")
                RadioButton_Jump_To_Bootloader.IsChecked = true;
            else if (filling == "Factory_Reset")
                RadioButton_Factory_Reset.IsChecked = true;
            else if (filling == "Motor_Parameter_Preset")
                RadioButton_Motor_Parameter_Preset.IsChecked = true;
            else if (filling == "Motor_Parameter_AM_Set")
                RadioButton_Motor_Parameter_AM_Set.IsChecked = true;
            else if (filling == "Protection_Settings")
                RadioButton_Protection_Settings.IsChecked = true;
            else if (filling == "PID_Settings")
                RadioButton_PID_Settings.IsChecked = true;

            //CAN通讯周期
            try
            {
                // If any of the three values is missing or outside 0–255, byte.Parse throws and
                // all three are reset together, even ones that parsed.
                CAN_B1_Cycle = byte.Parse(INI.ReadIni("Mode_Select_Window", "Feedback1_Period"));
                CAN_B2_Cycle = byte.Parse(INI.ReadIni("Mode_Select_Window", "Feedback2_Period"));
                CAN_B3_Cycle = byte.Parse(INI.ReadIni("Mode_Select_Window", "Feedback3_Period"));
            }
            catch
            {
                // Default feedback periods used when the INI values cannot be parsed.
                CAN_B1_Cycle = 10;
                CAN_B2_Cycle = 100;
                CAN_B3_Cycle = 200;
            }
        }

        //接收串口中断
        public void comm_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            //不可在该处处理数据
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        /// <summary>
        /// Parameterless delegate matching process_comm_receive, so that the handler can be queued
        /// on the window's Dispatcher.
        /// </summary>
        public delegate void delegate1();

        //处理串口接收数据中断
        public void process_comm_receive()
        {
            //接收缓冲区
            byte[] Revieve_Buff = new byte[13];

            //获取接收长度
            int rx_length;
            // Reads nothing until a full 13-byte frame is waiting; the partial bytes stay in the
            // port and are checked again on the next DataReceived event.
            rx_length = com1.BytesToRead;
            if (rx_length < 13) return;//CAN消息长度13
            // Runs on the UI thread because of the BeginInvoke in comm_DataReceived, so the text
            // boxes can be set directly below.
            com1.Read(Revieve_Buff, 0, 13);
            // One event can bring several frames; while another whole frame waits, a further pass
            // is queued for it.
            if (com1.BytesToRead >= 13) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));

            //逻辑校验数据
            if (Revieve_Buff[0] != Sequence_Of_Header)
            {
                // A wrong header means the stream is out of step with the 13-byte framing, so
                // everything pending is dropped to start again at the next frame.
                com1.ReadExisting();//清空串口接收缓冲区
            }
            else
            {
                // A frame for another CAN ID or with another command byte is consumed and ignored;
                // the buffer is kept, so a following frame can still match.
                if ((Revieve_Buff[1] != Sequence_Of_CAN_ID1) || (Revieve_Buff[2] != Sequence_Of_CAN_ID2) || (Revieve_Buff[3] != Sequence_Of_CAN_ID3) || (Revieve_Buff[4] != Sequence_Of_CAN_Feedback_0))
                {
                    //如果帧ID不匹配或者SID不匹配
                    return;
                }
                else
                {
                    //接收数据给串口serial_number和firmware_data
                    int serial_number = ((Revieve_Buff[5] << 24) | (Revieve_Buff[6] << 16) | (Revieve_Buff[7] << 8) | (Revieve_Buff[8] << 0));
                    // Bytes 5–8 and 9–12 are big-endian; for example, bytes 00 00 12 AB give
                    // serial 0x000012AB, shown as "000012AB". firmware_data is a signed int, so a
                    // byte 9 of 0x80 or more gives a negative decimal.
                    int firmware_data = ((Revieve_Buff[9] << 24) | (Revieve_Buff[10] << 16) | (Revieve_Buff[11] << 8) | (Revieve_Buff[12] << 0));
                    TextBox_Serial_Number.Text = serial_number.ToString("X8");
                    // A non-empty firmware box is what Button_Enter_Select_Mode_Click checks
                    // before opening any mode other than the bootloader.
                    TextBox_Firmware_Data.Text = firmware_data.ToString();
                    // A newly built delegate still removes the subscription, because delegates
                    // with the same target and method compare equal; after this, later frames stay
                    // in the port for the next window to read.
                    com1.DataReceived -= new
                        System.IO.Ports.SerialDataReceivedEventHandler(comm_DataReceived);
                }
            }
        }

        //发送复位命令
        private void Serial_Port_Send_Reset_Command()
        {
            //定义发送数据缓存
            byte[] Sending_Buff = new byte[13];

            // The reset frame is sent on Loaded and again on Unloaded, so the motor gets a reset
            // at both ends of the session.
            Sending_Buff[0] = Sequence_Of_Header;
            Sending_Buff[1] = Sequence_Of_CAN_ID1;
            Sending_Buff[2] = Sequence_Of_CAN_ID2;
            Sending_Buff[3] = Sequence_Of_CAN_ID3;
            Sending_Buff[4] = Sequence_Of_Reset;
            Sending_Buff[5] = 0x55;
            Sending_Buff[6] = 0x55;
            Sending_Buff[7] = 0x55;
            Sending_Buff[8] = 0x55;
            Sending_Buff[9] = 0x55;
            Sending_Buff[10] = 0x55;
            Sending_Buff[11] = 0x55;
            Sending_Buff[12] = 0x55;

            // A blocking write of all 13 bytes; any exception it raises is not caught here and
            // reaches the calling event handler.
            com1.Write(Sending_Buff, 0, 13);
        }

        /// <summary>
        /// Builds the mode-select frame: command 0x01, mode code in byte 5, three feedback periods
        /// in bytes 6–8, and zeros in bytes 9–12.
        /// </summary>
        private void Serial_Port_Send_Selected_Mode(byte Selected_Mode, byte T1, byte T2, byte T3)
        {
            //定义发送数据缓存
            byte[] Sending_Buff = new byte[13];

            //固定串口发送
            Sending_Buff[0] = Sequence_Of_Header;
            Sending_Buff[1] = Sequence_Of_CAN_ID1;
            Sending_Buff[2] = Sequence_Of_CAN_ID2;
            Sending_Buff[3] = Sequence_Of_CAN_ID3;

            //指定模式选择
            Sending_Buff[4] = Sequence_Of_Mode_Select;
            // One of the Sequence_Of_*_Mode codes, for example 0x09 for MIT mode or 0x0E for the
            // EEPROM-style settings windows.
            Sending_Buff[5] = Selected_Mode;

            //指定反馈帧间隔时间
            Sending_Buff[6] = T1;
            Sending_Buff[7] = T2;
            Sending_Buff[8] = T3;

            //不占用
            Sending_Buff[9] = 0x00;
            Sending_Buff[10] = 0x00;
            Sending_Buff[11] = 0x00;
            Sending_Buff[12] = 0x00;

            // Called only after the next window is built and shown, so that window is set up
            // before the motor changes mode.
            com1.Write(Sending_Buff, 0, 13);
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // The new instance starts before the window closes, because closing leads to
            // Unloaded, which exits the process.
            Process.Start(Environment.ProcessPath);
            this.Close();
        }

        /// <summary>
        /// Sends the reset before any feedback is expected; the feedback frame that fills the
        /// serial number and firmware boxes is handled by process_comm_receive.
        /// </summary>
        private void Mode_Select_Window_Loaded(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();
        }

        private void Mode_Select_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Ends the process right after the reset, so no window this one opened stays open once
            // it unloads.
            Serial_Port_Send_Reset_Command();
            Environment.Exit(Environment.ExitCode);
        }

        private void Button_Enter_Select_Mode_Click(object sender, RoutedEventArgs e)
        {
            // Tested before the firmware check, so the bootloader window opens even when no
            // feedback frame has arrived.
            if (RadioButton_Jump_To_Bootloader.IsChecked == true)
            {
                // Each branch saves its choice under Mode so that the constructor checks the same
                // button the next time it runs.
                INI.WriteIni("Mode_Select_Window", "Mode", "Jump_To_Bootloader");
                Jump_To_Bootloader_Window Jump_To_Bootloader_Windows = new Jump_To_Bootloader_Window(com1, CAN_ID_Start);
                this.Hide();
                Jump_To_Bootloader_Windows.Show();
                // Like the other settings windows, the bootloader entry puts the motor in the 0x0E
                // mode with all feedback periods at zero.
                Serial_Port_Send_Selected_Mode(Sequence_Of_EEPROM_Mode, 0, 0, 0);
            }
            else if (TextBox_Firmware_Data.Text == "")
                MessageBox.Show(
                    "无法连接电机" + "\r" +
                    "1. 请确认CANID起始是否正确" + "\r" +
                    "2. 请检查电机是否正确通电" + "\r" +
                    "3. 请检查CAN线是否正确连接，CAN线上至少拥有1个120R终端电阻" + "\r" +
                    "4. 尝试重新插拔USB" + "\r" +
                    "\r" +
                    "Unable to connect the motor" + "\r" +
                    "1. Ensure CAN ID is Correct" + "\r" +
                    "2. Ensure the motor is powered on" + "\r" +
                    "3. Check the CAN wiring，it must have at least one 120Ω resistor" + "\r" +
                    "4. Reconnect the USB",
                    "提示",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            else if (RadioButton_ASYNC_Mode.IsChecked == true)
            {
                // Every motion mode shares Multi_Mode, told apart by the mode string, and sends
                // the INI-derived feedback periods.
                INI.WriteIni("Mode_Select_Window", "Mode", "ASYNC_Mode");
                Multi_Mode ASYNC_Mode_Windows = new Multi_Mode(com1, "ASYNC_Mode", CAN_ID_Start);
                this.Hide();
                ASYNC_Mode_Windows.Show();
                // With the defaults this sends periods 10, 100 and 200 in bytes 6, 7 and 8.
                Serial_Port_Send_Selected_Mode(Sequence_Of_ASYNC_Mode, CAN_B1_Cycle, CAN_B2_Cycle, CAN_B3_Cycle);
            }
            else if (RadioButton_Openloop_Mode.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "Openloop_Mode");
                Multi_Mode Openloop_Mode_Windows = new Multi_Mode(com1, "Openloop_Mode", CAN_ID_Start);
                this.Hide();
                Openloop_Mode_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_Openloop_Mode, CAN_B1_Cycle, CAN_B2_Cycle, CAN_B3_Cycle);
            }
            else if (RadioButton_Current_Mode.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "Current_Mode");
                Multi_Mode Current_Mode_Windows = new Multi_Mode(com1, "Current_Mode", CAN_ID_Start);
                this.Hide();
                Current_Mode_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_Current_Mode, CAN_B1_Cycle, CAN_B2_Cycle, CAN_B3_Cycle);
            }
            else if (RadioButton_Profile_Velocity_Mode.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "Profile_Velocity_Mode");
                Multi_Mode Profile_Velocity_Mode_Windows = new Multi_Mode(com1, "Profile_Velocity_Mode", CAN_ID_Start);
                this.Hide();
                Profile_Velocity_Mode_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_Profile_Velocity_Mode, CAN_B1_Cycle, CAN_B2_Cycle, CAN_B3_Cycle);
            }
            else if (RadioButton_Profile_Position_Mode.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "Profile_Position_Mode");
                Multi_Mode Profile_Position_Mode_Windows = new Multi_Mode(com1, "Profile_Position_Mode", CAN_ID_Start);
                this.Hide();
                Profile_Position_Mode_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_Profile_Position_Mode, CAN_B1_Cycle, CAN_B2_Cycle, CAN_B3_Cycle);
            }
            else if (RadioButton_Position_Mode.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "Position_Mode");
                Multi_Mode Position_Mode_Windows = new Multi_Mode(com1, "Position_Mode", CAN_ID_Start);
                this.Hide();
                Position_Mode_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_Position_Mode, CAN_B1_Cycle, CAN_B2_Cycle, CAN_B3_Cycle);
            }
            else if (RadioButton_MIT_Mode.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "MIT_Mode");
                Multi_Mode MIT_Windows = new Multi_Mode(com1, "MIT_Mode", CAN_ID_Start);
                this.Hide();
                MIT_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_MIT_Mode, CAN_B1_Cycle, CAN_B2_Cycle, CAN_B3_Cycle);
            }
            else if (RadioButton_Factory_Reset.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "Factory_Reset");
                // From here on, each settings window has its own class and receives only the port
                // and the CAN ID start.
                Factory_Reset_Window Factory_Reset_Windows = new Factory_Reset_Window(com1, CAN_ID_Start);
                this.Hide();
                Factory_Reset_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_EEPROM_Mode, 0, 0, 0);
            }
            else if (RadioButton_Motor_Parameter_Preset.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "Motor_Parameter_Preset");
                Motor_Parameter_Preset_Window Motor_Parameter_Preset_Windows = new Motor_Parameter_Preset_Window(com1, CAN_ID_Start);
                this.Hide();
                Motor_Parameter_Preset_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_EEPROM_Mode, 0, 0, 0);
            }
            else if (RadioButton_Motor_Parameter_AM_Set.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "Motor_Parameter_AM_Set");
                Motor_Parameter_AM_Set_Window Motor_Parameter_AM_Set_Windows = new Motor_Parameter_AM_Set_Window(com1, CAN_ID_Start);
                this.Hide();
                Motor_Parameter_AM_Set_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_EEPROM_Mode, 0, 0, 0);
            }

            else if (RadioButton_Protection_Settings.IsChecked == true)
            {
                INI.WriteIni("Mode_Select_Window", "Mode", "Protection_Settings");
                Protection_Settings_Window Protection_Settings_Windows = new Protection_Settings_Window(com1, CAN_ID_Start);
                this.Hide();
                Protection_Settings_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_EEPROM_Mode, 0, 0, 0);
            }
            else if (RadioButton_PID_Settings.IsChecked == true)
            {
                // If no button is checked and feedback has arrived, none of the branches runs and
                // the click has no effect.
                INI.WriteIni("Mode_Select_Window", "Mode", "PID_Settings");
                PID_Settings_Window PID_Settings_Windows = new PID_Settings_Window(com1, CAN_ID_Start);
                this.Hide();
                PID_Settings_Windows.Show();
                Serial_Port_Send_Selected_Mode(Sequence_Of_EEPROM_Mode, 0, 0, 0);
            }
        }

        /// <summary>
        /// Each option has a Checked/Unchecked pair like this one, so the selected entry shows in
        /// red and goes back to black when it is no longer selected.
        /// </summary>
        private void RadioButton_Jump_To_Bootloader_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Jump_To_Bootloader.Foreground = Brushes.Red;
        }

        private void RadioButton_Jump_To_Bootloader_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Jump_To_Bootloader.Foreground = Brushes.Black;
        }

        /// <summary>
        /// Same highlight pair for the factory reset entry.
        /// </summary>
        private void RadioButton_Factory_Reset_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Factory_Reset.Foreground = Brushes.Red;
        }

        private void RadioButton_Factory_Reset_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Factory_Reset.Foreground = Brushes.Black;
        }

        /// <summary>
        /// Same highlight pair for the motor parameter preset entry.
        /// </summary>
        private void RadioButton_Motor_Parameter_Preset_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Motor_Parameter_Preset.Foreground = Brushes.Red;
        }

        private void RadioButton_Motor_Parameter_Preset_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Motor_Parameter_Preset.Foreground = Brushes.Black;
        }

        /// <summary>
        /// Same highlight pair for the motor parameter AM set entry.
        /// </summary>
        private void RadioButton_Motor_Parameter_AM_Set_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Motor_Parameter_AM_Set.Foreground = Brushes.Red;
        }

        private void RadioButton_Motor_Parameter_AM_Set_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Motor_Parameter_AM_Set.Foreground = Brushes.Black;
        }

        /// <summary>
        /// Same highlight pair for the protection settings entry.
        /// </summary>
        private void RadioButton_Protection_Settings_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Protection_Settings.Foreground = Brushes.Red;
        }

        private void RadioButton_Protection_Settings_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Protection_Settings.Foreground = Brushes.Black;
        }

        /// <summary>
        /// Same highlight pair for the PID settings entry.
        /// </summary>
        private void RadioButton_PID_Settings_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PID_Settings.Foreground = Brushes.Red;
        }

        private void RadioButton_PID_Settings_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_PID_Settings.Foreground = Brushes.Black;
        }

        /// <summary>
        /// The motion-mode entries below use the same red/black highlight as the settings entries
        /// above.
        /// </summary>
        private void RadioButton_ASYNC_Mode_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_ASYNC_Mode.Foreground = Brushes.Red;
        }

        private void RadioButton_ASYNC_Mode_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_ASYNC_Mode.Foreground = Brushes.Black;
        }

        private void RadioButton_Openloop_Mode_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Openloop_Mode.Foreground = Brushes.Red;
        }

        private void RadioButton_Openloop_Mode_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Openloop_Mode.Foreground = Brushes.Black;
        }

        private void RadioButton_Current_Mode_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Current_Mode.Foreground = Brushes.Red;
        }

        private void RadioButton_Current_Mode_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Current_Mode.Foreground = Brushes.Black;
        }

        private void RadioButton_Profile_Velocity_Mode_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Profile_Velocity_Mode.Foreground = Brushes.Red;
        }

        private void RadioButton_Profile_Velocity_Mode_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Profile_Velocity_Mode.Foreground = Brushes.Black;
        }

        private void RadioButton_Profile_Position_Mode_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Profile_Position_Mode.Foreground = Brushes.Red;
        }

        private void RadioButton_Profile_Position_Mode_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Profile_Position_Mode.Foreground = Brushes.Black;
        }

        private void RadioButton_Position_Mode_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Position_Mode.Foreground = Brushes.Red;
        }

        private void RadioButton_Position_Mode_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_Position_Mode.Foreground = Brushes.Black;
        }

        /// <summary>
        /// The MIT mode entry is the last pair; any new option needs its own Checked/Unchecked
        /// handlers to get the highlight.
        /// </summary>
        private void RadioButton_MIT_Mode_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_MIT_Mode.Foreground = Brushes.Red;
        }

        private void RadioButton_MIT_Mode_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton_MIT_Mode.Foreground = Brushes.Black;
        }
    }
}
