/*
 * Internal allow or deny choice; Allow is 0, so it is the default.
 */
namespace Valrolor.DriveManager.ViewModel
{
    internal enum AccessEnum : int
    {
        Allow = 0,
        Deny = 1
    }
}
