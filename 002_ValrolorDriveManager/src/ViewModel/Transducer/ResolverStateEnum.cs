/*
 * Resolver states with implicit values, RES_HALTED being 0 and RES_GAIN_COMPENSATION 11, so
 * inserting or reordering members shifts every later value.
 */
namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public enum ResolverStateEnum
    {
        RES_HALTED,
        RES_INITIALISE,
        RES_ERROR_SIGNAL,
        RES_ERROR_SYNC,
        RES_ERROR_DUTY,
        RES_ERROR_PHASE,
        RES_OFFSET_COMPENSATION,
        RES_DUTY_COMPENSATION,
        RES_PHASE_COMPENSATION,
        RES_WAIT,
        RES_INIT_OK,
        RES_GAIN_COMPENSATION
    }
}
