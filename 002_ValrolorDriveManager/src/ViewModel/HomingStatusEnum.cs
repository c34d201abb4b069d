/*
 * Homing status codes 0 to 4; DISABLED is the default.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum HomingStatusEnum : int
    {
        DISABLED = 0,
        START_HOMING = 1,
        HOMING_COMPLETED = 2,
        ERROR = 3,
        UNKNOWN = 4

    };
}
