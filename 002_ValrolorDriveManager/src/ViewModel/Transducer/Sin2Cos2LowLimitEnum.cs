/*
 * Low-limit levels whose explicit hex values rise steadily from VERY_LOW to VERY_HIGH.
 */
namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public enum Sin2Cos2LowLimitEnum
    {
        VERY_LOW = 0x100000,
        LOW = 0x120000,
        MEDIUM = 0x180000,
        HIGH = 0x200000,
        VERY_HIGH = 0x250000
    }
}
