using System.Globalization;

namespace Valrolor.DriveManager.Properties
{
    /// <summary>The culture App sets at start from Settings.Default.ApplicationCulture.</summary>
    public class Resources
    {
        public static CultureInfo Culture { get; set; }
    }
}
