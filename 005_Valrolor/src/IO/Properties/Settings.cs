/*
 * Keeps the communication library's last interface, port and baud rate for the whole process: one
 * instance reads them from a key=value file through SettingsFile on first use, and Save writes all
 * three back to the same file.
 */
using System;
using System.Collections.Generic;

namespace Valrolor.IO.Properties
{
    /// <summary>
    /// User settings of the communication library: the last interface, port and baud rate,
    /// kept in Valrolor.IO.settings in the user's application data folder.
    /// </summary>
    public sealed class Settings
    {
        private static Settings defaultInstance;
        private readonly string path;

        public static Settings Default
        {
            get
            {
                if (defaultInstance == null)
                {
                    // The file is read only here, on the first access to Default, so later changes
                    // to the file are not seen until the process restarts.
                    defaultInstance = new Settings(SettingsFile.UserPath("Valrolor.IO.settings"));
                }
                return defaultInstance;
            }
        }

        public InterfaceType CommunicationInterface { get; set; }
        public string CommunicationPort { get; set; }
        public string BaudRate { get; set; }

        private Settings(string path)
        {
            this.path = path;
            CommunicationInterface = InterfaceType.None;
            CommunicationPort = string.Empty;
            BaudRate = string.Empty;
            Dictionary<string, string> values = SettingsFile.Read(path);
            InterfaceType type;
            // If the key is missing or its value doesn't parse, the value stays None.
            // Enum.TryParse is case-sensitive and also accepts a plain number.
            if (values.ContainsKey("CommunicationInterface") && Enum.TryParse(values["CommunicationInterface"], out type))
            {
                CommunicationInterface = type;
            }
            if (values.ContainsKey("CommunicationPort"))
            {
                CommunicationPort = values["CommunicationPort"];
            }
            if (values.ContainsKey("BaudRate"))
            {
                BaudRate = values["BaudRate"];
            }
        }

        public void Save()
        {
            // Values are written unescaped, and the enum is written by name, which TryParse reads
            // back. Read splits each line at its first '=', so "CommunicationPort=COM3" gives back
            // COM3, and a value that contains '=' still comes back whole.
            SettingsFile.Write(path,
                "CommunicationInterface=" + CommunicationInterface,
                "CommunicationPort=" + CommunicationPort,
                "BaudRate=" + BaudRate);
        }
    }
}
