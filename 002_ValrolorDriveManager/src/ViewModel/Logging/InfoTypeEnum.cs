/*
 * Log entry severity: Info 0, Warning 1, Error 2.
 */
namespace Valrolor.DriveManager.ViewModel.Logging
{
    public enum InfoTypeEnum: int
    {
        Info = 0,
        Warning,
        Error
    }
}
