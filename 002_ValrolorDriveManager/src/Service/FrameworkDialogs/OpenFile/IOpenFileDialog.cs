/*
 * Adds Multiselect to IFileDialog; the argument type of IDialogService.ShowOpenFileDialog.
 */
namespace Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile
{
    public interface IOpenFileDialog : IFileDialog
    {
        bool Multiselect { get; set; }
    }
}
