/*
 * Checks the INI helper against a real file on disk. The constructor creates a randomly named temp
 * directory and makes it the process working directory, so INI's relative file name resolves
 * there; Dispose switches back and deletes the directory with everything in it. Each test writes
 * through WriteIni, then checks the result with ReadIni or by reading the file directly.
 */
using System;
using System.IO;
using IxmeVex;
using Xunit;

namespace IxmeVex.Tests
{
    /// <summary>
    /// Each test runs in a fresh, empty working directory, where INI keeps its file. The tests of
    /// one class run one after another, so the shared working directory is safe.
    /// </summary>
    public class INI_Tests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the directory from
        /// before the switch.
        /// </summary>
        private readonly string Old_Directory = Directory.GetCurrentDirectory();
        /// <summary>
        /// GetRandomFileName only makes up a name; CreateDirectory in the constructor creates the
        /// directory.
        /// </summary>
        private readonly string Test_Directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public INI_Tests()
        {
            Directory.CreateDirectory(Test_Directory);
            Directory.SetCurrentDirectory(Test_Directory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(Old_Directory);
            Directory.Delete(Test_Directory, true);
        }

        [Fact]
        public void Written_Value_Reads_Back_And_A_Second_Write_Replaces_It()
        {
            INI.WriteIni("Main_Window", "COM_Port_Name", "COM7");
            INI.WriteIni("Main_Window", "CAN_Baud_Rate", "1Mbps");
            Assert.Equal("COM7", INI.ReadIni("Main_Window", "COM_Port_Name"));

            INI.WriteIni("Main_Window", "COM_Port_Name", "COM3");
            Assert.Equal("COM3", INI.ReadIni("Main_Window", "COM_Port_Name"));
            Assert.Equal("1Mbps", INI.ReadIni("Main_Window", "CAN_Baud_Rate"));
            // The directory holds only the INI file, so GetFiles(".")[0] is that file; the second
            // write replaced the key's line instead of adding a second one.
            Assert.Single(File.ReadAllLines(Directory.GetFiles(".")[0]), line => line.StartsWith("COM_Port_Name"));
        }

        [Fact]
        public void Missing_File_Section_Or_Key_Reads_As_Empty()
        {
            Assert.Equal("", INI.ReadIni("Main_Window", "CAN_Baud_Rate"));
            // Reading never creates the file.
            Assert.Empty(Directory.GetFiles("."));

            INI.WriteIni("Multi_Mode", "Plot_Point_Number", "1500");
            // The file now exists but the section does not; the next line has the section but not
            // the key.
            Assert.Equal("", INI.ReadIni("Main_Window", "CAN_Baud_Rate"));
            Assert.Equal("", INI.ReadIni("Multi_Mode", "Max_Current_Value"));
        }

        [Fact]
        public void DeleteSection_Removes_Only_That_Section()
        {
            INI.WriteIni("Main_Window", "CAN_Baud_Rate", "1Mbps");
            INI.WriteIni("Mode_Select_Window", "Mode", "MIT_Mode");
            INI.WriteIni("Mode_Select_Window", "Feedback1_Period", "10");
            INI.WriteIni("Multi_Mode", "Plot_Point_Number", "1500");

            // This section sits between two others, so the removal has to stop at the next
            // section's header.
            INI.DeleteSection("Mode_Select_Window");

            Assert.Equal("", INI.ReadIni("Mode_Select_Window", "Mode"));
            Assert.Equal("", INI.ReadIni("Mode_Select_Window", "Feedback1_Period"));
            Assert.Equal("1Mbps", INI.ReadIni("Main_Window", "CAN_Baud_Rate"));
            Assert.Equal("1500", INI.ReadIni("Multi_Mode", "Plot_Point_Number"));
        }

        [Fact]
        public void One_Key_Name_In_Two_Sections_Keeps_Two_Values()
        {
            INI.WriteIni("Profile_Velocity_Mode", "Current", "10000");
            INI.WriteIni("MIT_Mode", "Current", "0");
            // The key is looked up only inside its own section, so the MIT_Mode line with the same
            // key name is left as it is.
            INI.WriteIni("Profile_Velocity_Mode", "Current", "12000");

            Assert.Equal("12000", INI.ReadIni("Profile_Velocity_Mode", "Current"));
            Assert.Equal("0", INI.ReadIni("MIT_Mode", "Current"));
        }
    }
}
