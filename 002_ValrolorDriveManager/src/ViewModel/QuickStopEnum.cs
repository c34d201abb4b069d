/*
 * Quick stop options; 3 and 4 are unused, and the Stay variants are 5 and 6.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum QuickStopEnum : int
    {
        Disable_Prive = 0,
        Slow_Down_Ramp_Transit = 1,       
        Quick_Stop_Ramp_Transit = 2,
        Slow_Down_Ramp_Stay = 5,
        Quick_Stop_Ramp_Stay = 6
    }
}
