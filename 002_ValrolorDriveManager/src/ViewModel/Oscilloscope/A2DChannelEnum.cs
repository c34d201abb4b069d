/*
 * The sixteen analog-to-digital channels are numbered 0 to 15 without gaps, FREE being the last,
 * so a value can serve as a 16-slot index.
 */
namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public enum A2DChannelEnum : int
    {
        SINAX1 = 0,
        COSAX1 = 1,
        SIN_Ax2 = 2,
        COS_Ax2 = 3,
        RES_CARRIER_AX1 = 4, 
        RES_CARRIER_AX2 = 5,
        Iu = 6,
        Iv = 7,
        VBUS = 8,
        TEMP_MOTOR = 9,
        TEMP_HEATSINK = 10,
        VRIF = 11,
        AUX_INPUT1 = 12,
        AUX_INPUT2 = 13,
        TEMP_BOARD = 14,
        FREE = 15
    }
}
