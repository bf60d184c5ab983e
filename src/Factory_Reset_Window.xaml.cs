/*
 * Lets the user erase a device's stored settings over a serial link and shows when the device
 * confirms it. Every frame sent or read here is 13 bytes: a header byte, three bytes taken from
 * the CAN ID passed in, a group byte, then eight payload bytes padded with 0x55. Clicking the
 * erase button sends the erase-all frame and only then attaches the receive handler, which hops
 * onto the UI thread to parse replies and reveal the result text. Leaving by the return button or
 * by unloading sends a reset frame first; return also detaches the handler and hands the same port
 * to mode selection.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IxmeVex
{
    /// <summary>
    /// Factory_Reset_Window.xaml 的交互逻辑
    /// </summary>
    public partial class Factory_Reset_Window : Window
    {
        //variable
        private int CAN_ID_Start = 0;
        /// <summary>
        /// Fixed first byte of every frame, both sent and expected in replies; a reply that starts
        /// with anything else makes the receiver drop all buffered input.
        /// </summary>
        byte Sequence_Of_Header = 0x88;
        byte Sequence_Of_CAN_ID1;
        byte Sequence_Of_CAN_ID2;
        byte Sequence_Of_CAN_ID3;
        byte Sequence_Of_Reset = 0x00;
        byte Sequence_Of_EEPROM = 0x0E;
        byte Sequence_Of_CMD_Feedback = 0x46;
        byte Sequence_Of_CMD_Erase_All = 0x45;
        byte Sequence_Of_Const_Complete_Flag = 0x3F;
        /// <summary>
        /// Compared against bytes 7 to 10 of a reply, assembled with byte 7 as the most
        /// significant; a match shows the result text, anything else pops an error box.
        /// </summary>
        int Const_Complete_Flag = 0x12F1ACEE;
        //--------------------------------------------------------------
        void Serial_Port_Send_Reset_Command()
        {
            // Builds the reset frame: byte 4 carries the reset code in place of a group code, and
            // the eight payload bytes are only filler.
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
        }

        public delegate void delegate1();//委托 Declare;
        

        SerialPort com1;
        public Factory_Reset_Window(SerialPort comx, int can_id_start)
        {
            CAN_ID_Start = can_id_start;
            // Splits the start ID into three bytes; the low byte is dropped and only five bits of
            // the top byte survive, so 0x3F345600 gives 0x1F, 0x34 and 0x56.
            Sequence_Of_CAN_ID1 = (byte)((CAN_ID_Start & 0x1F000000) >> 24);
            Sequence_Of_CAN_ID2 = (byte)((CAN_ID_Start & 0x00FF0000) >> 16);
            Sequence_Of_CAN_ID3 = (byte)((CAN_ID_Start & 0x0000FF00) >> 8);

            InitializeComponent();
            com1 = comx;
            //Clear serial port content;
            try
            {
                // Stale input is cleared twice: DiscardInBuffer may throw (the error is shown and
                // ignored), then ReadExisting empties whatever remains before any reply is
                // awaited.
                com1.DiscardInBuffer();
            }
            catch (Exception ex) 
            {
                MessageBox.Show(ex.Message);
            }
            com1.ReadExisting();

            com1.RtsEnable = true;

            //This is needed when the we wait or read until NewLine is recieved.
            com1.NewLine = "\r\n";

            // Stays hidden until a frame carrying the expected completion value arrives.
            TextBlock_Result.Visibility = Visibility.Hidden;
        }

        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // DataReceived fires on a worker thread, so parsing is queued to the window's
            // dispatcher, where it may touch controls.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        public void process_comm_receive()
        {
            byte[] data = new byte[13];

            // With fewer than 13 bytes nothing is consumed; the partial frame stays buffered until
            // the next event.
            int count = com1.BytesToRead;
            if (count < 13)//一帧结束;
                return;

            com1.Read(data, 0, 13);
            // One event can bring several frames; while another whole frame waits, a further pass
            // is queued for it.
            if (com1.BytesToRead >= 13) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
            if (data[0] != Sequence_Of_Header)
            {
                // A wrong header means the stream is out of step, so everything buffered is thrown
                // away to start fresh with the next frame.
                com1.ReadExisting();
                return;
            }
            // Frames for another ID, group or command are consumed and ignored without any
            // message.
            if (data[1] != Sequence_Of_CAN_ID1 ||
                data[2] != Sequence_Of_CAN_ID2 ||
                data[3] != Sequence_Of_CAN_ID3 ||
                data[4] != Sequence_Of_EEPROM ||
                data[5] != Sequence_Of_CMD_Feedback)
                return;

            if (data[6] != Sequence_Of_Const_Complete_Flag)
                return;

            int feedback_complete_flag = data[7] << 24 | data[8] << 16 | data[9] << 8 | data[10];
            if (feedback_complete_flag == Const_Complete_Flag)
            {
                TextBlock_Result.Visibility = Visibility.Visible;
            }
            else
            {
                MessageBox.Show("错误的数据接收", "提示");
            }           
        }

        private void Button_Factory_Reset_Click(object sender, RoutedEventArgs e)
        {
            byte[] data = new byte[13];
            data[0] = Sequence_Of_Header;
            data[1] = Sequence_Of_CAN_ID1;
            data[2] = Sequence_Of_CAN_ID2;
            data[3] = Sequence_Of_CAN_ID3;
            data[4] = Sequence_Of_EEPROM;
            data[5] = Sequence_Of_CMD_Erase_All;
            data[6] = 0x55;
            data[7] = 0x55;
            data[8] = 0x55;
            data[9] = 0x55;
            data[10] = 0x55;
            data[11] = 0x55;
            data[12] = 0x55;
            com1.Write(data, 0, 13);

            // The handler is attached only after the command is written, and disabling the button
            // keeps it from being attached a second time.
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            Button_Factory_Reset.IsEnabled = false;
        }

        private void Button_Return_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();
            // Removal works by delegate equality: a new delegate for the same method and target
            // matches the one attached on erase.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);

            Mode_Select_Window mode_select_window = new Mode_Select_Window(com1 , CAN_ID_Start);
            this.Hide();
            mode_select_window.Show();
        }

        private void Factory_Reset_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Reset_Command();
            // Ends the whole process after the reset frame, not just this window.
            Environment.Exit(Environment.ExitCode);
        }
    }
}
