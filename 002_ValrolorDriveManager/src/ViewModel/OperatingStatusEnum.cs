/*
 * Operating status codes; 3 to 6 are unused, and BRAKING is 7.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum OperatingStatusEnum : int
    {
        AMPLITUDE_CONTROL = 0,
        IDENTIFICATION = 1,
        IDLE = 2,
        BRAKING = 7
    };
}
