/*
 * Startup window that saves the serial-port and CAN settings to the INI file, opens the shared
 * SerialPort and hands it to the next window. On load, Check_INI writes default settings when the
 * stored baud-rate entry reads back empty. The saved choices are then restored into the controls,
 * and the two SelectionChanged handlers enable Button_Enter only while both combo boxes have a
 * selection. Button_Enter opens Mode_Select_Window, and clicking the monitor text opens Multi_Mode
 * in monitor mode; both hide this window and pass along the open port and the parsed start ID.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;

namespace IxmeVex
{
    public partial class Main_Window : Window
    {
        /// <summary>
        /// Base CAN identifier parsed as hex from the text box and handed to whichever window opens
        /// next.
        /// </summary>
        private int CAN_ID_Start;
        /// <summary>
        /// The one port object for the session: it is opened here and then passed to the next
        /// window, not copied.
        /// </summary>
        public SerialPort comm = new SerialPort();

        public Main_Window() {
            InitializeComponent();

            string exename = "TA-Debugger.exe";
            string dllname = "DynamicDataDisplay.dll";
            // A relative name resolves against the current working directory, which is not
            // necessarily the folder holding the exe.
            var exe = new FileInfo(exename);
            TextBlock_Version_Date.Text = exe.LastWriteTime.Date.ToShortDateString();

            var dll = new FileInfo(dllname);
            // The plotting library must sit beside the exe; without it the warning is shown and
            // this window closes.
            if (!dll.Exists)
            {
                MessageBox.Show("请将“DynamicDataDisplay.dll”与“TA-Debugger.exe”放在同一文件夹下再运行exe", "警告");
                Close();
            }
        }

        private void Button_Enter_Click(object sender, RoutedEventArgs e)
        {
            // Settings are written before the port is opened, so the entries are remembered even
            // when the connection then fails.
            INI.WriteIni("Main_Window", "COM_Port_Name", ComboBox_COM_Port_Name.Text);
            INI.WriteIni("Main_Window", "CAN_Baud_Rate", ComboBox_CAN_Baud_Rate.Text);
            INI.WriteIni("Main_Window", "CAN_ID_Start", TextBox_CAN_ID_Start.Text);

            try {
                // The CAN rate label maps to a serial link rate of 921600; any other text leaves
                // the port's BaudRate as it was.
                if (ComboBox_CAN_Baud_Rate.Text == "1Mbps") {
                    comm.BaudRate = 921600;
                }
                comm.PortName = ComboBox_COM_Port_Name.Text;
                // Throws if the port is missing or already in use, which lands in the catch below.
                comm.Open();

                // Parsed after Open, so a bad hex string throws with the port already open. The
                // catch then shows the message and closes the port and this window.
                CAN_ID_Start = Convert.ToInt32(TextBox_CAN_ID_Start.Text, 16);

                // This window is hidden, not closed, and the new window now uses comm.
                Mode_Select_Window newform = new Mode_Select_Window(comm, CAN_ID_Start);
                this.Hide();
                newform.Show();
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
                comm.Close();
                Close();
            }
        }

        /// <summary>
        /// Same sequence as Button_Enter_Click but skips mode selection. Nothing here checks the
        /// combo selections, so an empty port name throws when assigned and ends in the catch.
        /// </summary>
        private void TextBlock_Monitor_Mode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            INI.WriteIni("Main_Window", "COM_Port_Name", ComboBox_COM_Port_Name.Text);
            INI.WriteIni("Main_Window", "CAN_Baud_Rate", ComboBox_CAN_Baud_Rate.Text);
            INI.WriteIni("Main_Window", "CAN_ID_Start", TextBox_CAN_ID_Start.Text);

            try {
                if (ComboBox_CAN_Baud_Rate.Text == "1Mbps") {
                    comm.BaudRate = 921600;
                }
                comm.PortName = ComboBox_COM_Port_Name.Text;
                comm.Open();

                // Example: "05060000" parses to 0x05060000 = 84279296. Eight hex digits above
                // 7FFFFFFF come back negative, and more than eight throw.
                CAN_ID_Start = Convert.ToInt32(TextBox_CAN_ID_Start.Text, 16);

                Multi_Mode newform = new Multi_Mode(comm, "Monitor_Mode", CAN_ID_Start);
                this.Hide();
                newform.Show();
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
                comm.Close();
                Close();
            }
        }

        /// <summary>
        /// An empty stored baud rate makes the whole file count as unset: the per-mode sections are
        /// deleted and every default is written again. Multi_Mode is not deleted; only its listed
        /// keys are overwritten.
        /// </summary>
        private void Check_INI()
        {
            if (INI.ReadIni("Main_Window", "CAN_Baud_Rate") == "") {
                INI.DeleteSection("Main_Window");
                INI.DeleteSection("Mode_Select_Window");
                INI.DeleteSection("Profile_Velocity_Mode");
                INI.DeleteSection("Profile_Position_Mode");
                INI.DeleteSection("Position_Mode");
                INI.DeleteSection("MIT_Mode");
                INI.WriteIni("Multi_Mode", "Plot_Point_Number", "1500");
                INI.WriteIni("Multi_Mode", "Max_ASYNC_PWM_Value", "1500");
                INI.WriteIni("Multi_Mode", "Max_Openloop_PWM_Value", "3000");
                INI.WriteIni("Multi_Mode", "Max_Current_Value", "18000");
                INI.WriteIni("Multi_Mode", "Max_Velocity_Value", "5000");
                INI.WriteIni("Multi_Mode", "Max_Brake_Voltage_Value", "3000");
                INI.WriteIni("Multi_Mode", "Max_Brake_Hold_Time", "2000");
                INI.WriteIni("Multi_Mode", "Default_Brake_Voltage_Value", "1500");
                INI.WriteIni("Multi_Mode", "Default_Brake_Hold_Time", "500");

                // Main_Window_Loaded reads these values back into the controls right after this
                // runs.
                INI.WriteIni("Main_Window", "COM_Port_Name", "COM7");
                INI.WriteIni("Main_Window", "CAN_Baud_Rate", "1Mbps");
                INI.WriteIni("Main_Window", "CAN_ID_Start", "05060000");
                INI.WriteIni("Mode_Select_Window", "Mode", "Factory_Reset");
                INI.WriteIni("Mode_Select_Window", "Feedback1_Period", "10");
                INI.WriteIni("Mode_Select_Window", "Feedback2_Period", "100");
                INI.WriteIni("Mode_Select_Window", "Feedback3_Period", "200");

                INI.WriteIni("Profile_Velocity_Mode", "Current", "10000");

                INI.WriteIni("Profile_Position_Mode", "Current", "10000");
                INI.WriteIni("Profile_Position_Mode", "Velocity", "2000");

                INI.WriteIni("Position_Mode", "Current", "10000");
                INI.WriteIni("Position_Mode", "Velocity", "2000");

                INI.WriteIni("MIT_Mode", "Current", "0");
                INI.WriteIni("MIT_Mode", "Velocity", "0");
                INI.WriteIni("MIT_Mode", "KP", "0.09");
                INI.WriteIni("MIT_Mode", "KD", "13");
            }
        }

        private void Main_Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run before the reads below so they find defaults rather than empty values.
            Check_INI();

            List<string> Baudlist = new List<string>();
            Baudlist.Add("1Mbps");
            ComboBox_CAN_Baud_Rate.ItemsSource = Baudlist;
            // A saved rate not in the list gives -1, so nothing is selected and Button_Enter stays
            // disabled.
            ComboBox_CAN_Baud_Rate.SelectedIndex = Baudlist.IndexOf(INI.ReadIni("Main_Window", "CAN_Baud_Rate"));

            string[] ArrayPortName = System.IO.Ports.SerialPort.GetPortNames();
            // Plain string sort, so "COM10" comes before "COM2".
            System.Array.Sort(ArrayPortName);
            ComboBox_COM_Port_Name.ItemsSource = ArrayPortName;
            // Setting SelectedIndex fires the SelectionChanged handlers. The button is enabled
            // only once both indexes are set, and a saved port that is no longer present gives -1.
            ComboBox_COM_Port_Name.SelectedIndex = ComboBox_COM_Port_Name.Items.IndexOf(INI.ReadIni("Main_Window", "COM_Port_Name"));

            TextBox_CAN_ID_Start.Text = INI.ReadIni("Main_Window", "CAN_ID_Start");
        }

        private void ComboBox_COM_Port_Name_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The same rule is repeated in the baud-rate handler, so the button state is correct
            // whichever combo changes last.
            if ((ComboBox_COM_Port_Name.SelectedIndex != -1) && (ComboBox_CAN_Baud_Rate.SelectedIndex != -1)) {
                Button_Enter.IsEnabled = true;
            }
            else {
                Button_Enter.IsEnabled = false;
            }
        }

        private void ComboBox_CAN_Baud_Rate_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if ((ComboBox_COM_Port_Name.SelectedIndex != -1) && (ComboBox_CAN_Baud_Rate.SelectedIndex != -1)) {
                Button_Enter.IsEnabled = true;
            }
            else {
                Button_Enter.IsEnabled = false;
            }
        }

        private void TextBlock_Monitor_Mode_MouseEnter(object sender, MouseEventArgs e)
        {
            // A hand cursor marks the monitor-mode text as clickable; MouseLeave restores the
            // arrow.
            this.Cursor = Cursors.Hand;
        }

        private void TextBlock_Monitor_Mode_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
    }
}
