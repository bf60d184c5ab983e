using System.Collections.Generic;
using System.IO;

namespace IxmeVex
{
    /// <summary>
    /// The settings file: plain INI text, "[Section]" lines followed by "key=value" lines. Its name
    /// is relative, so it is resolved against the working directory at each call.
    /// </summary>
    public static class INI
    {
        private const string File_Name = "TA-Debugger.ini";

        /// <summary>
        /// The saved value, or "" when the file, the section or the key is not there.
        /// </summary>
        public static string ReadIni(string section, string key)
        {
            List<string> lines = Read_Lines();
            int start = Find_Section(lines, section);
            if (start < 0) return "";
            int line = Find_Key(lines, start, key);
            if (line < 0) return "";
            return lines[line].Substring(lines[line].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Replaces the key's value in its section, or adds the key, the section or the file as
        /// needed. Every other line stays as it is.
        /// </summary>
        public static void WriteIni(string section, string key, string value)
        {
            List<string> lines = Read_Lines();
            int start = Find_Section(lines, section);
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            else
            {
                int line = Find_Key(lines, start, key);
                if (line < 0)
                    lines.Insert(Section_End(lines, start), key + "=" + value);
                else
                    lines[line] = key + "=" + value;
            }
            File.WriteAllLines(File_Name, lines);
        }

        /// <summary>
        /// Removes the section's header and keys, and nothing else.
        /// </summary>
        public static void DeleteSection(string section)
        {
            List<string> lines = Read_Lines();
            int start = Find_Section(lines, section);
            if (start < 0) return;
            lines.RemoveRange(start, Section_End(lines, start) - start);
            File.WriteAllLines(File_Name, lines);
        }

        private static List<string> Read_Lines()
        {
            if (!File.Exists(File_Name)) return new List<string>();
            return new List<string>(File.ReadAllLines(File_Name));
        }

        /// <summary>
        /// The name inside a "[Section]" line, or null for any other line.
        /// </summary>
        private static string Section_Name(string line)
        {
            string text = line.Trim();
            if (text.StartsWith("[") && text.EndsWith("]")) return text.Substring(1, text.Length - 2);
            return null;
        }

        /// <summary>
        /// Index of the section's header line, or -1.
        /// </summary>
        private static int Find_Section(List<string> lines, string section)
        {
            return lines.FindIndex(line => Section_Name(line) == section);
        }

        /// <summary>
        /// Index of the next section's header after start, or the line count at the end of the file.
        /// </summary>
        private static int Section_End(List<string> lines, int start)
        {
            int end = start + 1;
            while (end < lines.Count && Section_Name(lines[end]) == null) end++;
            return end;
        }

        /// <summary>
        /// Index of the key's line within the section that starts at start, or -1.
        /// </summary>
        private static int Find_Key(List<string> lines, int start, string key)
        {
            int end = Section_End(lines, start);
            for (int line = start + 1; line < end; line++)
            {
                int equal = lines[line].IndexOf('=');
                if (equal >= 0 && lines[line].Substring(0, equal).Trim() == key) return line;
            }
            return -1;
        }
    }
}
