/*
 * Simulated encoder marker ratios; value 1 is unused.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum SimulatedEncoderMarkerEnum : int
    {
        SIM_ENC_1_1 = 0,
        SIM_ENC_1_2 = 2,
        SIM_ENC_1_4 = 3
    }
}
