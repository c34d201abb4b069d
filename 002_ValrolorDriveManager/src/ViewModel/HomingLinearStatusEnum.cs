/*
 * Linear homing status; value 2 is unused, and completion reads as 3.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum HomingLinearStatusEnum : int
    {
        HOMING_DISABLED = 0,
        HOMING_ON_GOING = 1,
        HOMING_COMPLETED = 3
    }
}
