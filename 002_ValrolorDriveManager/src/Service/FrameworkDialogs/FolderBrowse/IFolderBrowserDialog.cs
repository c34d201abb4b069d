/*
 * Settable folder-picker options and selected path, the argument type of
 * IDialogService.ShowFolderBrowserDialog.
 */
namespace Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowse
{
    public interface IFolderBrowserDialog
    {
        string Description { get; set; }
        string SelectedPath { get; set; }
        bool ShowNewFolderButton { get; set; }
    }
}
