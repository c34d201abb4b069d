namespace Valrolor.DriveManager.ViewModel
{
    public enum DriveStatusEnum : int
    {
        INIT = 0,
        OK = 0x1000,
        ERROR = 0x2000,
        FAILED = 0x3000 // both state bits; the view models fold it into ERROR
    }

    public enum DriveStatusWindGenEnum : int
    {
        INIT = 0,
        OK = 0x100,
        ERROR = 0x8000
    }

    public enum FaultState : int
    {
        OK = 0,
        FAULT = 1
    }
}
