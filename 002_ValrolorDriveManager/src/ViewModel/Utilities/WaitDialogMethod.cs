namespace Valrolor.DriveManager.ViewModel.Utilities
{
    /// <summary>
    /// Used for WaitDialog, use this delegate when you want the dialog to show
    /// some message while a job is being done.
    /// 
    /// This delegate will be called when the WaitDialog is shown and does the job
    /// itself: WaitDialogViewModel runs it on a background worker, so the GUI
    /// thread is not blocked, and closes the dialog when it returns.
    /// </summary>
    /// <returns>
    /// Result of the job, kept in WaitDialogViewModel.Result:
    /// true: job has succeeded
    /// false: job has failed
    /// </returns>
    public delegate bool WaitDialogMethod();
}
