/*
 * Common settable properties of a file dialog, extended by IOpenFileDialog; FileName and FileNames
 * sit side by side, the latter as an array.
 */
namespace Valrolor.DriveManager.Service.FrameworkDialogs
{
    public interface IFileDialog
    {
        bool AddExtension { get; set; }
        bool CheckFileExists { get; set; }
        bool CheckPathExists { get; set; }
        string DefaultExt { get; set; }
        string FileName { get; set; }
        string[] FileNames { get; set; }
        string Filter { get; set; }
        string InitialDirectory { get; set; }
        string Title { get; set; }
    }
}
