/*
 * Homing method numbers with NONE as 0; METHOD35 equals HOMING_ON_CURRENT_POSITION.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum HomingMethodDs402Enum : int
    {
        NONE = 0,
        METHOD19 = 19,
        METHOD20 = 20,
        METHOD21 = 21,
        METHOD22 = 22,
        METHOD35 = 35
    };
}
