/*
 * Gates the jump into the device bootloader behind a password and sends the command that starts
 * it. A correct password enables the jump button, which writes the enter-bootloader frame and,
 * only if that write succeeds, opens the firmware update window on the same port and CAN ID.
 * Returning or unloading sends a reset frame instead; unloading also ends the process.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

namespace IxmeVex
{
    /// <summary>
    /// Jump_To_Bootloader.xaml 的交互逻辑
    /// </summary>
    public partial class Jump_To_Bootloader_Window : Window
    {
        //variable
        private int CAN_ID_Start = 0;
        byte Sequence_Of_Header = 0x88;
        byte Sequence_Of_CAN_ID1;
        byte Sequence_Of_CAN_ID2;
        byte Sequence_Of_CAN_ID3;
        byte Sequence_Of_Reset = 0x00;
        byte Sequence_Of_EEPROM = 0x0e;
        byte Sequence_Of_CMD_Enter_Bootloader = 0x42;
        //--------------------------------------------------------------

        SerialPort com1;
        public Jump_To_Bootloader_Window(SerialPort comx , int can_id_start)
        {
            CAN_ID_Start = can_id_start;
            // Keeps five bits of the top byte and the next two bytes of the start ID; 0x12345600
            // gives 0x12, 0x34 and 0x56.
            Sequence_Of_CAN_ID1 = (byte)((CAN_ID_Start & 0x1F000000) >> 24);
            Sequence_Of_CAN_ID2 = (byte)((CAN_ID_Start & 0x00FF0000) >> 16);
            Sequence_Of_CAN_ID3 = (byte)((CAN_ID_Start & 0x0000FF00) >> 8);

            InitializeComponent();
            // The port is taken as it is; unlike the other windows, no buffer clearing or line
            // settings happen here.
            com1 = comx;
        }

        private void Jump_To_Bootloader_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //Serial Communication;
            byte[] data = new byte[13];
            // Reset frame: byte 4 holds the reset code and the payload bytes are filler.
            data[0] = Sequence_Of_Header;
            data[1] = Sequence_Of_CAN_ID1;
            data[2] = Sequence_Of_CAN_ID2;
            data[3] = Sequence_Of_CAN_ID3;
            data[4] = Sequence_Of_Reset;
            data[5] = 0x55;
            data[6] = 0x55;
            data[7] = 0x55;
            data[8] = 0x55;
            data[9] = 0x55;
            data[10] = 0x55;
            data[11] = 0x55;
            data[12] = 0x55;
            com1.Write(data, 0, 13);
            // Ends the whole process once the reset frame is written.
            Environment.Exit(Environment.ExitCode);
        }

        private void Button_Return_Click(object sender, RoutedEventArgs e)
        {
            //Serial Communication;
            byte[] data = new byte[13];
            data[0] = Sequence_Of_Header;
            data[1] = Sequence_Of_CAN_ID1;
            data[2] = Sequence_Of_CAN_ID2;
            data[3] = Sequence_Of_CAN_ID3;
            data[4] = Sequence_Of_Reset;
            data[5] = 0x55;
            data[6] = 0x55;
            data[7] = 0x55;
            data[8] = 0x55;
            data[9] = 0x55;
            data[10] = 0x55;
            data[11] = 0x55;
            data[12] = 0x55;
            com1.Write(data, 0, 13);
            // The mode selection window gets the same port and start ID after the reset frame is
            // sent.
            Mode_Select_Window mode_select_window = new Mode_Select_Window(com1 , CAN_ID_Start);
            this.Hide();
            mode_select_window.Show(); 
        }

        private void Button_Jump_To_Bootloader_Click(object sender, RoutedEventArgs e)
        {
            //刷程序；
            //Serial Communication;
            byte[] data = new byte[13];
            data[0] = Sequence_Of_Header;
            data[1] = Sequence_Of_CAN_ID1;
            data[2] = Sequence_Of_CAN_ID2;
            data[3] = Sequence_Of_CAN_ID3;
            // Byte 4 carries the group code and byte 5 the enter-bootloader command; the remaining
            // bytes are filler.
            data[4] = Sequence_Of_EEPROM;
            data[5] = Sequence_Of_CMD_Enter_Bootloader;
            data[6] = 0x55;
            data[7] = 0x55;
            data[8] = 0x55;
            data[9] = 0x55;
            data[10] = 0x55;
            data[11] = 0x55;
            data[12] = 0x55;
            try
            {
                com1.Write(data, 0, 13);
            }
            catch (Exception ex)
            {
                // A failed write is reported and this window stays, since the device never got the
                // command.
                MessageBox.Show(ex.Message);
                return;
            }
            // The firmware window gets the same port and start ID, so its reset and length frames
            // reach the same device.
            Firmware_Update_Window firmware_update_window = new Firmware_Update_Window(com1, CAN_ID_Start);
            this.Hide();
            firmware_update_window.Show();
        }

        private void Button_Check_Password_Click(object sender, RoutedEventArgs e)
        {
            // Exact text comparison against a fixed literal. On a match the jump button is enabled
            // and both the box and the check button are locked, so the check succeeds only once.
            if (TextBox_Password.Text == "88888888")
            {
                Button_Check_Password.Content = "Password OK!";
                Button_Jump_To_Bootloader.IsEnabled = true;
                Button_Check_Password.IsEnabled = false;
                TextBox_Password.IsEnabled = false;
            }
            else
            {
                // On a mismatch the box is overwritten with the error text, so the user must clear
                // it before typing again.
                TextBox_Password.Text = "Password Error";
            }
        }
    }
}
