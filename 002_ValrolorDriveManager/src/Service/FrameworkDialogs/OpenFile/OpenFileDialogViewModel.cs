/*
 * Holds the settings of an open-file dialog, which a view model fills and DialogService copies
 * into the WinForms dialog; after the dialog closes, FileName and FileNames hold what the user
 * chose.
 */
namespace Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile
{
    /// <summary>The settings and result of an open-file dialog, shown by DialogService.ShowOpenFileDialog.</summary>
    public class OpenFileDialogViewModel : IOpenFileDialog
    {
        public bool Multiselect { get; set; }
        public bool AddExtension { get; set; }
        public bool CheckFileExists { get; set; }
        public bool CheckPathExists { get; set; }
        public string DefaultExt { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// DialogService fills this with every selected path and fills FileName with the first one.
        /// </summary>
        public string[] FileNames { get; set; }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public string Title { get; set; }
    }
}
