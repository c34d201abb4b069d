/*
 * The sign selects the fault comparison: -1 lower, 1 greater, 0 off.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum NotSafePositionFaultEnum : int
    {
        Fault_Disabled = 0,
        Fault_When_Lower = -1,
        Fault_When_Greater = 1

    };
}
