/*
 * User settings of the EtherCAT boot loader: the port and baud rate the wizard last chose and the
 * culture its texts run in, kept in BootLoaderEtherCAT.settings in the user's application data folder.
 */
using System.Collections.Generic;
using System.Globalization;

namespace BootLoaderEtherCAT.Properties
{
    public sealed class Settings
    {
        private static Settings defaultInstance;
        private readonly string path;

        public static Settings Default
        {
            get
            {
                // Created on first use and kept for the process, so the file is read only once, in
                // the constructor.
                if (defaultInstance == null)
                    defaultInstance = new Settings(Valrolor.IO.Properties.SettingsFile.UserPath("BootLoaderEtherCAT.settings"));
                return defaultInstance;
            }
        }

        public string PortName { get; set; }
        public string BaudRate { get; set; }
        public CultureInfo ApplicationCulture { get; set; }

        private Settings(string path)
        {
            this.path = path;
            PortName = string.Empty;
            BaudRate = string.Empty;
            ApplicationCulture = CultureInfo.CurrentUICulture;
            // Defaults are set first, so a key absent from the file keeps an empty port or baud
            // rate and the current UI culture.
            Dictionary<string, string> values = Valrolor.IO.Properties.SettingsFile.Read(path);
            if (values.ContainsKey("PortName"))
                PortName = values["PortName"];
            if (values.ContainsKey("BaudRate"))
                BaudRate = values["BaudRate"];
            if (values.ContainsKey("ApplicationCulture"))
                ApplicationCulture = new CultureInfo(values["ApplicationCulture"]);
        }

        public void Save()
        {
            // Each call writes all three keys as key=value strings with the properties' current
            // values.
            Valrolor.IO.Properties.SettingsFile.Write(path,
                "PortName=" + PortName,
                "BaudRate=" + BaudRate,
                "ApplicationCulture=" + ApplicationCulture.Name);
        }
    }
}
