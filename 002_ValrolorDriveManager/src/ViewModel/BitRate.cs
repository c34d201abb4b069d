/*
 * BitRateEnum values are ordinal codes 0 to 7, not rates (kbps_500 is 5), whereas TimeoutEnum
 * values equal their names' numbers; CommandType distinguishes read and write.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum BitRateEnum : int
    {
        kbps_10 = 0,
        kbps_20 = 1,
        kbps_50 = 2,
        kbps_125 = 3,
        kbps_250 = 4,
        kbps_500 = 5,
        kbps_800 = 6,
        kbps_1000 = 7
    }

    public enum TimeoutEnum : int
    {
        _100 = 100,
        _250 = 250,
        _500 = 500,
        _1000 = 1000,
        _2500 = 2500,
        _5000 = 5000
    }

    public enum CommandType : int
    {
        READ_COMMAND = 0,
        WRITE_COMMAND = 1
    }
}
