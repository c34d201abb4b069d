using System;
using System.Collections.Generic;
using System.IO;

namespace Valrolor.IO.Properties
{
    /// <summary>
    /// The key=value file behind each program's Settings: read into a dictionary (empty when the
    /// file is missing) and written line by line, creating its folder.
    /// </summary>
    public static class SettingsFile
    {
        /// <summary>Where a program's settings file lies: the Valrolor folder of the user's application data.</summary>
        public static string UserPath(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Valrolor", fileName);
        }

        public static Dictionary<string, string> Read(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                return values;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    values[line.Substring(0, split)] = line.Substring(split + 1);
                }
            }
            return values;
        }

        public static void Write(string path, params string[] lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }
    }
}
