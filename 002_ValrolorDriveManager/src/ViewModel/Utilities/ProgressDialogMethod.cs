namespace Valrolor.DriveManager.ViewModel.Utilities
{
    /// <summary>
    /// Used for ProgressDialog, use this delegate when you want to perform a job and
    /// then return a value when it is finish. In the same time, the dialog will be
    /// shown to let user know the job is running.
    /// 
    /// Acceptance values are:
    /// -1: job is still pending
    ///  0: job successfully done
    ///  1: job failed
    /// other vales: currently not allowed
    /// </summary>
    /// <returns></returns>
    public delegate int ProgressDialogMethod();
}
