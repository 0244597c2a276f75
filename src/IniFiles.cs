/*
 * Looks up single values in the INI file whose path the constructor stores. Each call rereads
 * every line, takes the latest trimmed [header] as the current section, and returns the trimmed
 * text after the first '=' on the first matching key line; section and key compare
 * case-insensitively.
 */
using System;
using System.IO;
namespace pgk
{
    class IniFiles
    {
        private string inipath;

        public IniFiles(string INIPath)
        {
            inipath = INIPath;
        }

        //读取[Section]下Key的值，没有则返回""
        public string IniReadValue(string Section, string Key)
        {
            string section = "";
            foreach (string line in File.ReadAllLines(inipath))
            {
                string s = line.Trim();
                if (s.StartsWith("[") && s.EndsWith("]"))
                    section = s.Substring(1, s.Length - 2).Trim();
                else if (s.Contains("=") && section.Equals(Section, StringComparison.OrdinalIgnoreCase)
                    && s.Substring(0, s.IndexOf('=')).Trim().Equals(Key, StringComparison.OrdinalIgnoreCase))
                    return s.Substring(s.IndexOf('=') + 1).Trim();
            }
            return "";
        }
    }
}
