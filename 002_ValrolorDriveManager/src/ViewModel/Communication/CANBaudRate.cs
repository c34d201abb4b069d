/*
 * CAN baud rates whose values are bits per second, e.g. BAUD_125Kbs is 125000, unlike the ordinal
 * BitRateEnum.
 */
namespace Valrolor.DriveManager.ViewModel.Communication
{
    public enum CANBaudRate : int
    {
        BAUD_20Kbs = 20000,
        BAUD_50Kbs = 50000,
        BAUD_100Kbs = 100000,
        BAUD_125Kbs = 125000,
        BAUD_250Kbs = 250000,
        BAUD_500Kbs = 500000,
        BAUD_1Mbs = 1000000
    }
}
