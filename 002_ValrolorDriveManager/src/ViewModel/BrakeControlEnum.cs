/*
 * DEFAULT is -1, so default(BrakeControlEnum) is BRAKE_NOT_PRESENT, not DEFAULT.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum BrakeControlEnum : int
    {
        DEFAULT = -1,
        BRAKE_NOT_PRESENT = 0,
        AUTO_FSM_BRAKE = 1,
        CTRL_WORD_BRAKE = 2,
        CTRL_WORD_BRAKE_TOTAL = 3
    };
}
