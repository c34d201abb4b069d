/*
 * FaultReactionEnum leaves 3 unused and puts STOP at 127; FaultReactionAPEnum repeats the 0 to 2
 * ramp choices.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum FaultReactionEnum : int
    {
        NONE = 0,
        EMERGENCY = 1,
        DISABLE = 2,
        STOP = 127,
        PARKING = 4
    }

    public enum FaultReactionAPEnum : int
    {
        Disable_Prive = 0,
        Slow_Down_Ramp = 1,
        Quick_Stop_Ramp = 2
    }
}
