/*
 * Relay output condition: drive OK alone (0) or drive OK together with bus OK (1).
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum RelOutEnum : int
    {
        DRIVE_OK = 0,
        DRIVE_OK_AND_BUS_OK = 1

    }
}
