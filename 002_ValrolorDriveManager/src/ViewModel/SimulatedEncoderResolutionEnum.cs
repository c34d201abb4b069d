/*
 * Code n selects 128 times 2 to the n, e.g. SIM_ENC_1024 is 3, and 128·8 = 1024; 8 disables.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum SimulatedEncoderResolutionEnum : int
    {
        SIM_ENC_128 = 0,
        SIM_ENC_256 = 1,
        SIM_ENC_512 = 2,
        SIM_ENC_1024 = 3,
        SIM_ENC_2048 = 4,
        SIM_ENC_4096 = 5,
        SIM_ENC_8192 = 6,
        SIM_ENC_16384 = 7,
        SIM_ENC_DISABLED = 8
    }
}
