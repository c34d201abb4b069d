/*
 * Trigger slope choices; TRIGGER_BOTH is 3, which equals TRIGGER_RISING | TRIGGER_FALLING (1 | 2).
 */
namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public enum TriggerSlopeEnum
    {
        TRIGGER_RISING = 1,
        TRIGGER_FALLING = 2,
        TRIGGER_BOTH = 3
    }
}
