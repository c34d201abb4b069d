/*
 * Reuses Cia402State names with unrelated values, e.g. SWITCHED_ON is 0 here and 0x23 there; 4 is
 * unused.
 */
namespace Valrolor.DriveManager.ViewModel
{
    internal enum PsuStatusEnum: int
    {
        SWITCHED_ON = 0,
        NOT_READY_TO_SWITCH_ON = 1,
        SWITCH_ON_DISABLED = 2,
        READY_TO_SWITCH_ON = 3,
        OPERATION_ENABLE = 5,
        QUICK_STOP_ACTIVE = 6,
        FAULT_REACTION_ACTIVE = 7,
        FAULT = 8
    };
}
