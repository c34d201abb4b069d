/*
 * Two homing choices; 35 matches HomingMethodDs402Enum.METHOD35.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum HomingMethodEnum : int
    {
        NONE = 0,
        HOMING_ON_CURRENT_POSITION = 35
    };
}
