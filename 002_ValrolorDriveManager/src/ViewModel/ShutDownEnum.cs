/*
 * Shutdown reaction options, with the same values as DisableOperationEnum.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum ShutDownEnum : int
    {
        Disable_Prive = 0,
        Slow_Down_Ramp = 1,
        Quick_Stop_Ramp = 2
    }
}
