/*
 * Loads the program's user settings from a file of key=value entries on the first read of Default
 * and keeps them as plain properties; they reach the disk again only when Save is called. The
 * constructor first sets every property to its default and then copies each key the file holds, so
 * a file that is absent or lacks a key still gives en-US and empty folders. Save writes all four
 * keys back in the same form that the constructor reads.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Valrolor.DriveManager.Properties
{
    /// <summary>
    /// User settings of the program: the UI culture and the folders last used by its dialogs,
    /// kept in DriveManager.settings in the user's application data folder.
    /// </summary>
    public sealed class Settings
    {
        /// <summary>
        /// Created on the first read of Default and reused for every later read, so all callers
        /// share one set of values.
        /// </summary>
        private static Settings defaultInstance;
        private readonly string path;

        public static Settings Default
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new Settings(Valrolor.IO.Properties.SettingsFile.UserPath("DriveManager.settings"));
                }
                return defaultInstance;
            }
        }

        public CultureInfo ApplicationCulture { get; set; }
        public string IdToolFolder { get; set; }
        public string OscilloScopeDialog { get; set; }
        public string UpDownDialog { get; set; }

        private Settings(string path)
        {
            this.path = path;
            // The defaults come first so that each key missing from the file keeps its default
            // value.
            ApplicationCulture = new CultureInfo("en-US");
            IdToolFolder = string.Empty;
            OscilloScopeDialog = string.Empty;
            UpDownDialog = string.Empty;
            Dictionary<string, string> values = Valrolor.IO.Properties.SettingsFile.Read(path);
            if (values.ContainsKey("ApplicationCulture"))
            {
                // The stored value is a culture name such as "en-US", as Save writes it, and it is
                // turned back into a CultureInfo here.
                ApplicationCulture = new CultureInfo(values["ApplicationCulture"]);
            }
            if (values.ContainsKey("IdToolFolder"))
            {
                IdToolFolder = values["IdToolFolder"];
            }
            if (values.ContainsKey("OscilloScopeDialog"))
            {
                OscilloScopeDialog = values["OscilloScopeDialog"];
            }
            if (values.ContainsKey("UpDownDialog"))
            {
                UpDownDialog = values["UpDownDialog"];
            }
        }

        public void Save()
        {
            // Each setting is written as "Key=value", with the culture written by its Name, which
            // is exactly what the constructor parses back.
            Valrolor.IO.Properties.SettingsFile.Write(path,
                "ApplicationCulture=" + ApplicationCulture.Name,
                "IdToolFolder=" + IdToolFolder,
                "OscilloScopeDialog=" + OscilloScopeDialog,
                "UpDownDialog=" + UpDownDialog);
        }
    }
}
