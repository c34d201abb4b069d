/*
 * Frequency scale steps valued 0 down to -4, FREQ_EP0 being zero.
 */
namespace Valrolor.DriveManager.ViewModel.FunctionGenerator
{
    public enum FrequencyScaleEnum : int
    {
        FREQ_EP0 = 0,
        FREQ_EM1 = -1,
        FREQ_EM2 = -2,
        FREQ_EM3 = -3,
        FREQ_EM4 = -4
    }
}
