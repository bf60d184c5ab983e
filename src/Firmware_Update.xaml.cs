/*
 * Sends a firmware image from a .bin file to a device bootloader over the serial port and reports
 * progress. The open button picks the file and shows its size, name and time; download disables
 * the buttons and starts a background worker that reads the file, checks its size, sends a length
 * frame, then every 8-byte chunk tagged with its flash address, then the same chunks again for
 * verification. Progress reports drive the percentage text and a coloured step label telling the
 * user which LED colour to expect. Restart, re-enabled when the worker finishes, sends a reset
 * frame and returns to mode selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace IxmeVex
{
    /// <summary>
    /// Firmware_Update.xaml 的交互逻辑
    /// </summary>
    public partial class Firmware_Update_Window : Window
    {
        //variable
        private int CAN_ID_Start = 0;
        byte Sequence_Of_Header = 0x88;
        byte Sequence_Of_CAN_ID1;
        byte Sequence_Of_CAN_ID2;
        byte Sequence_Of_CAN_ID3;
        byte Sequence_Of_Reset = 0x00;
        OpenFileDialog file1 = new OpenFileDialog();
        BackgroundWorker BKGworker = new BackgroundWorker();
        /// <summary>
        /// Count of whole 8-byte chunks and of leftover bytes, both set by the worker; the leftover
        /// must be 0 or 4 to go on.
        /// </summary>
        int CAN_Pack_Number = 0;
        int CAN_Pack_Remain = 0;
        /// <summary>
        /// Sized for the largest accepted image; the worker replaces it with an array as long as
        /// the bytes read from the file.
        /// </summary>
        byte[] Bin_Arr = new byte[114688];
        //--------------------------------------------------------------

        //Import 多媒体功能，阻塞式定时；
        [DllImport("winmm.dll", EntryPoint = "timeBeginPeriod")]
        public static extern uint MM_BeginPeriod(uint uMilliseconds);

        /// <summary>
        /// timeBeginPeriod(1) lowers the system timer resolution to 1 ms so the Sleep(1) pauses in
        /// the worker last about a millisecond; every begin call needs a matching end call with the
        /// same value.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "timeEndPeriod")]
        public static extern uint MM_EndPeriod(uint uMilliseconds);


        SerialPort com1;
        public Firmware_Update_Window(SerialPort comx, int can_id_start)
        {
            CAN_ID_Start = can_id_start;
            // Same ID split as the other windows: 0x12345600 gives 0x12, 0x34 and 0x56, and the
            // low byte is dropped.
            Sequence_Of_CAN_ID1 = (byte)((CAN_ID_Start & 0x1F000000) >> 24);
            Sequence_Of_CAN_ID2 = (byte)((CAN_ID_Start & 0x00FF0000) >> 16);
            Sequence_Of_CAN_ID3 = (byte)((CAN_ID_Start & 0x0000FF00) >> 8);

            InitializeComponent();
            com1 = comx;
            //Clear serial port content;
            try
            {
                // Clears leftover input; a failure is shown and ignored, and ReadExisting below
                // drains anything still buffered.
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
            // Set up once here, before RunWorkerAsync can run; ReportProgress throws if progress
            // reporting is off.
            BKGworker.WorkerReportsProgress = true;
            BKGworker.WorkerSupportsCancellation = true;
            BKGworker.DoWork += new DoWorkEventHandler(BKGworker_DoWork);//first load event;
            BKGworker.ProgressChanged += new ProgressChangedEventHandler(BKGworker_ProgressChanged);//ReportProgress caller;
            BKGworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BKGworker_CompleteWork);//last complete event;
            
            
        }

        private void Firmware_Update_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //Serial Communication;
            byte[] data = new byte[13];
            // Reset frame sent on unload: byte 4 holds the reset code and the payload is filler,
            // followed by ending the whole process.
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
            Environment.Exit(Environment.ExitCode);
        }

        private void BKGworker_DoWork(object sender, DoWorkEventArgs e)
        {
            //主程序
            using FileStream file2 = new FileStream(file1.FileName, FileMode.Open, FileAccess.Read);
            using BinaryReader br = new BinaryReader(file2);
            // Holds the address of the last frame sent; the 4-byte tail later relies on it still
            // pointing at the last whole chunk.
            int CAN_ID_Address = 0x08010000;

            // Files over 114688 bytes or under 40000 bytes stop the work before anything is sent.
            // The using declarations close the stream and reader on those early returns too.
            int bin_len = (int)file2.Length;
            if (bin_len > 114688)
            {
                MessageBox.Show("Bin文件长度过长，最大长度支持到112k Byte= 114688 Byte" , "警告");
                return;
            }
            else if (bin_len< 40000)
            {
                MessageBox.Show("Bin文件长度异常，可能选错文件！", "警告");
                return;
            }

            Bin_Arr = br.ReadBytes(bin_len);
            br.Close();
            file2.Close();
            // Example: a 40004-byte file gives 5000 chunks and a remainder of 4, sent as one extra
            // padded frame; 40002 bytes leaves 2 and is rejected.
            CAN_Pack_Number = bin_len / 8;
            CAN_Pack_Remain = bin_len % 8;
            if (CAN_Pack_Remain != 0 && CAN_Pack_Remain != 4)
            {
                MessageBox.Show("Bin文件大小异常，必须是4字节的整数倍", "警告");
                return;
            }

            // Announces the image length before any data: bytes 1 to 4 hold a fixed value in place
            // of the device ID, and bytes 5 to 8 carry the length high byte first, so 65536 bytes
            // go out as 00 01 00 00.
            byte[] tdata = new byte[13];
            tdata[0] = Sequence_Of_Header;
            tdata[1] = 0x08;
            tdata[2] = 0x01;
            tdata[3] = 0xF0;
            tdata[4] = 0x00;
            tdata[5] = Convert.ToByte((bin_len >> 24) & 0xFF);
            tdata[6] = Convert.ToByte((bin_len >> 16) & 0xFF);
            tdata[7] = Convert.ToByte((bin_len >> 8) & 0xFF);
            tdata[8] = Convert.ToByte(bin_len & 0xFF);
            tdata[9] = 0x55;
            tdata[10] = 0x55;
            tdata[11] = 0x55;
            tdata[12] = 0x55;
            com1.Write(tdata, 0, 13);

            // Called only after every early return above, so none of them leaves a begin call
            // without its end.
            MM_BeginPeriod(1);
            System.Threading.Thread.Sleep(100);//使得bootloader准备好；

            for (int i = 0; i < CAN_Pack_Number; i++)//Normal disc file block;
            {
                // Each chunk's address steps 8 from the base and goes out high byte first in bytes
                // 1 to 4: chunk 2 goes to 0x08010010, and chunk 14335, the last of the largest
                // image, to 0x0802BFF8.
                CAN_ID_Address = 0x08010000 + i * 8;
                tdata[0] = Sequence_Of_Header;
                tdata[1] = Convert.ToByte((CAN_ID_Address >> 24) & 0xFF);
                tdata[2] = Convert.ToByte((CAN_ID_Address >> 16) & 0xFF);
                tdata[3] = Convert.ToByte((CAN_ID_Address >> 8) & 0xFF);
                tdata[4] = Convert.ToByte(CAN_ID_Address & 0xFF);
                tdata[5] = Bin_Arr[i * 8];
                tdata[6] = Bin_Arr[i * 8 + 1];
                tdata[7] = Bin_Arr[i * 8 + 2];
                tdata[8] = Bin_Arr[i * 8 + 3];
                tdata[9] = Bin_Arr[i * 8 + 4];
                tdata[10] = Bin_Arr[i * 8 + 5];
                tdata[11] = Bin_Arr[i * 8 + 6];
                tdata[12] = Bin_Arr[i * 8 + 7];
                com1.Write(tdata, 0, 13);
                //put a delay ; 经实测，uart 921600  在1ms即可，但是can网可能会出现硬件故障，因此需要增加1ms的延时， 每写入8个字节，等待1毫秒；
                System.Threading.Thread.Sleep(1);
                // Reports 0 to 49 while writing, in integer steps; with 5000 chunks, chunk 2500
                // reports 25. 50*i stays well inside int range since i is at most 14335.
                BKGworker.ReportProgress(50 * i / CAN_Pack_Number);//Windows Feedback;
            }


            if (CAN_Pack_Remain == 4)//写入最后还有4bytes,并凑满8个字节;
            {
                // Files under 40000 bytes are rejected, so the loop has run and left the last
                // chunk's address here; adding 8 lands on base plus CAN_Pack_Number*8, right after
                // it.
                CAN_ID_Address += 8;//指向新的一帧；
                tdata[0] = Sequence_Of_Header;
                tdata[1] = Convert.ToByte((CAN_ID_Address >> 24) & 0xFF);
                tdata[2] = Convert.ToByte((CAN_ID_Address >> 16) & 0xFF);
                tdata[3] = Convert.ToByte((CAN_ID_Address >> 8) & 0xFF);
                tdata[4] = Convert.ToByte(CAN_ID_Address & 0xFF);
                tdata[5] = Bin_Arr[CAN_Pack_Number * 8];
                tdata[6] = Bin_Arr[CAN_Pack_Number * 8 + 1];
                tdata[7] = Bin_Arr[CAN_Pack_Number * 8 + 2];
                tdata[8] = Bin_Arr[CAN_Pack_Number * 8 + 3];
                // Pads the second half with 0xFF so the 4 leftover bytes still travel as a full
                // 8-byte payload.
                tdata[9] = 0xFF;
                tdata[10] = 0xFF;
                tdata[11] = 0xFF;
                tdata[12] = 0xFF;
                com1.Write(tdata, 0, 13);
                System.Threading.Thread.Sleep(1);
                // 50 falls in the handler's downloading range, so the label does not yet change to
                // verifying.
                BKGworker.ReportProgress(50);//Windows Feedback;
            }

            System.Threading.Thread.Sleep(200);//凑成8个字节发送后，更需要疆固文件最后收到，相当于CAN读2frame，所以需要双倍的延时时间；

            //数据校验区；
            for (int i = 0; i < CAN_Pack_Number; i++)
            {
                // The verify pass resends every chunk with the same addresses and payloads and
                // reports 50 to 99; unlike the write pass it reports before pausing.
                CAN_ID_Address = 0x08010000 + i * 8;
                tdata[0] = Sequence_Of_Header;
                tdata[1] = Convert.ToByte((CAN_ID_Address >> 24) & 0xFF);
                tdata[2] = Convert.ToByte((CAN_ID_Address >> 16) & 0xFF);
                tdata[3] = Convert.ToByte((CAN_ID_Address >> 8) & 0xFF);
                tdata[4] = Convert.ToByte(CAN_ID_Address & 0xFF);
                tdata[5] = Bin_Arr[i * 8];
                tdata[6] = Bin_Arr[i * 8 + 1];
                tdata[7] = Bin_Arr[i * 8 + 2];
                tdata[8] = Bin_Arr[i * 8 + 3];
                tdata[9] = Bin_Arr[i * 8 + 4];
                tdata[10] = Bin_Arr[i * 8 + 5];
                tdata[11] = Bin_Arr[i * 8 + 6];
                tdata[12] = Bin_Arr[i * 8 + 7];
                com1.Write(tdata, 0, 13);
                BKGworker.ReportProgress(50 * i / CAN_Pack_Number + 50);//Windows Feedback;
                System.Threading.Thread.Sleep(1);
            }


            // The padded tail is resent the same way as in the write pass, without a progress
            // report of its own.
            if (CAN_Pack_Remain == 4)//写入最后还有4bytes,并凑满8个字节;
            {
                CAN_ID_Address += 8;//指向新的一帧；
                tdata[0] = Sequence_Of_Header;
                tdata[1] = Convert.ToByte((CAN_ID_Address >> 24) & 0xFF);
                tdata[2] = Convert.ToByte((CAN_ID_Address >> 16) & 0xFF);
                tdata[3] = Convert.ToByte((CAN_ID_Address >> 8) & 0xFF);
                tdata[4] = Convert.ToByte(CAN_ID_Address & 0xFF);
                tdata[5] = Bin_Arr[CAN_Pack_Number * 8];
                tdata[6] = Bin_Arr[CAN_Pack_Number * 8 + 1];
                tdata[7] = Bin_Arr[CAN_Pack_Number * 8 + 2];
                tdata[8] = Bin_Arr[CAN_Pack_Number * 8 + 3];
                tdata[9] = 0xFF;
                tdata[10] = 0xFF;
                tdata[11] = 0xFF;
                tdata[12] = 0xFF;
                com1.Write(tdata, 0, 13);
                System.Threading.Thread.Sleep(1);
            }
            // 100 is reported only here, after both passes, which switches the label to the
            // completed text.
            BKGworker.ReportProgress(100);
            System.Threading.Thread.Sleep(100);
            // Restores the timer resolution raised before the loops.
            MM_EndPeriod(1);
        }

        private void BKGworker_ProgressChanged(object sender, ProgressChangedEventArgs e)//Feedback Pace;
        {
            // Runs on the UI thread, so controls are set directly. A report of 0 matches no range
            // and leaves the step label as it was; 1 to 50 means downloading, 51 to 99 verifying,
            // 100 completed.
            TextBox_BinPace.Text = e.ProgressPercentage.ToString() + " %";

            if (e.ProgressPercentage >= 1 && e.ProgressPercentage <= 50)
            {
                TextBlock_Running_Step_Chinese.Text = "正在下载，注意LED为白灯";
                TextBlock_Running_Step_English.Text = "Downloading , LED must be white";
                TextBlock_Running_Step_Chinese.Foreground = Brushes.White;
                TextBlock_Running_Step_English.Foreground = Brushes.White;
            }
            else if (e.ProgressPercentage > 50 && e.ProgressPercentage < 100)
            {
                TextBlock_Running_Step_Chinese.Text = "正在校验，注意LED为紫灯";
                TextBlock_Running_Step_English.Text = "Verifying , LED must be purple";
                TextBlock_Running_Step_Chinese.Foreground = Brushes.Purple;
                TextBlock_Running_Step_English.Foreground = Brushes.Purple;
            }
            else if (e.ProgressPercentage == 100)
            {
                TextBlock_Running_Step_Chinese.Text = "升级完成，注意LED为蓝灯";
                TextBlock_Running_Step_English.Text = "Completed , LED must be blue";
                TextBlock_Running_Step_Chinese.Foreground = Brushes.Blue;
                TextBlock_Running_Step_English.Foreground = Brushes.Blue;
            }
            
        }

        /// <summary>
        /// This runs on success, early return and a failed write, so only Restart is re-enabled.
        /// Open and Download stay disabled. A write that threw in DoWork is shown here.
        /// </summary>
        private void BKGworker_CompleteWork(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null) MessageBox.Show(e.Error.Message, "警告");
            Button_Restart.IsEnabled = true;
        }



        private void Button_ReadBinFile_Click(object sender, RoutedEventArgs e)
        {
            file1.Filter = "Bin文件|*.bin";
            bool? b = file1.ShowDialog();
            if (b == true)
            {
                // Opened only to read the length and closed right after; the worker reopens the
                // file from file1.FileName, so a file must be picked before downloading.
                FileStream file2 = new FileStream(file1.FileName, FileMode.Open, FileAccess.Read);
                FileInfo file3 = new FileInfo(file1.FileName);
                TextBox_BinLen.Text = file2.Length.ToString() + " Byte";
                TextBox_BinName.Text = file3.Name;
                TextBox_BinTime.Text = file3.LastWriteTime.ToString();
                // Drops the last three characters of the formatted time text.
                TextBox_BinTime.Text = TextBox_BinTime.Text.Remove(TextBox_BinTime.Text.Length - 3);

                file2.Close();

                // Download becomes available only once a file has been chosen.
                Button_WriteBinFile.IsEnabled = true;
            }

        }

        private void Button_WriteBinFile_Click(object sender, RoutedEventArgs e)
        {
            // All three buttons go disabled first, so RunWorkerAsync cannot be called again while
            // the worker is busy, which would throw.
            Button_ReadBinFile.IsEnabled = false;
            Button_WriteBinFile.IsEnabled = false;
            Button_Restart.IsEnabled = false;

            BKGworker.RunWorkerAsync();//Running main Control;
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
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
            // Sends the reset frame, then hands the same open port on; this window is hidden, not
            // closed.
            com1.Write(data, 0, 13);
            Mode_Select_Window mode_select_window = new Mode_Select_Window(com1, CAN_ID_Start);
            this.Hide();
            mode_select_window.Show();
        }
    }
}
