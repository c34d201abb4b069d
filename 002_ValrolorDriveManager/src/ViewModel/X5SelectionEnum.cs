/*
 * Connector X5 function choices, numbered 0 to 7 without gaps; RS232_AB_IN_PIN6_RX_PIN7_TX is the
 * default.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum X5SelectionEnum : int
    {
        RS232_AB_IN_PIN6_RX_PIN7_TX = 0,
        RS232_A_OUT_B_IN_PIN6_RX_PIN7_RX = 1,
        SIMULATED_ENCODER = 2,
        SYNC_OUT = 3,
        CH_ABC_IN = 4,
        CH_ABC_OUT = 5,
        CH_A_IN_BC_OUT = 6,
        CH_A_OUT_BC_IN = 7
    };
}
