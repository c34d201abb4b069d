/*
 * Trigger modes with implicit values 0, 1 and 2 in declaration order.
 */
namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
        public enum TriggerTypeEnum
    {
         TRIGGER_FREE,
         TRIGGER_SINGLE,
         TRIGGER_CONTINUOS
    }
}
