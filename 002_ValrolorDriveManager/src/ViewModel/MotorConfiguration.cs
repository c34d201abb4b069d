/*
 * Motor setup selectors; BusReferenceEnum and GridFrequencyEnum values equal the volts or hertz in
 * their names, e.g. BR_730_VDC is 730, while the others are plain codes starting at 0.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum MotorTypeEnum : int
    {
        BRUSHLESS = 0,
        ASYNCHRONOUS_IFOC = 1,
        ASYNCHRONOUS_VF = 2
    }

    public enum I2TProtectionEnum : int
    {
        OFF = 0,
        ON = 1
    }

    public enum TypeCoolingEnum : int
    {
        Air = 0,
        Water = 1
    }

    public enum BusReferenceEnum : int
    {
        BR_680_VDC = 680,
        BR_730_VDC = 730
    }

    public enum GridFrequencyEnum : int
    {
        Grid50Hz = 50,
        Grid60Hz = 60
    }

    public enum IOSelectionEnum : int
    {
        DIGINPUT2 = 0,
        DIGOUTPUT2 = 1,
        DIGINPUT1_DIGOUTPUT1 = 2,
        DIGOUTPUT1_AUXOUT1 = 3,
        DIGINPUT1_AUXOUT1 = 4
    }
}
