namespace Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowse
{
    /// <summary>The settings and result of a folder dialog, shown by DialogService.ShowFolderBrowserDialog.</summary>
    public class FolderBrowserDialogViewModel : IFolderBrowserDialog
    {
        public string Description { get; set; }
        public string SelectedPath { get; set; }
        public bool ShowNewFolderButton { get; set; }
    }
}
