namespace Valrolor.DriveManager.ViewModel.Utilities
{
    /// <summary>
    /// Used for WaitDialog, use this delegate when you want the dialog to show
    /// some message while a job is being done.
    /// 
    /// This delegate will be called when the WaitDialog is shown, the job should
    /// be started here. It is also recommended to create a separate thread for
    /// the job so as not to block the GUI thread, and return the calling as soon
    /// as possible.
    /// 
    /// The WaitDialog class (consumer) will check the return value of the job
    /// until it is finished.
    /// </summary>
    /// <returns>
    /// Result of the job: 
    /// true: job has finished
    /// false: job is pending
    /// </returns>
    public delegate bool WaitDialogMethod();
}
