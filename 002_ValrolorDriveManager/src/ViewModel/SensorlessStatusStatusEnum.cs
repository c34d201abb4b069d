namespace Valrolor.DriveManager.ViewModel
{
    // Two-bit sensorless status packed by SensorlessModeViewModel.DriveStatus: bit 0 is status word
    // bit 10, bit 1 is status word bit 13 (the error bit of DriveStatusEnum).
    public enum SensorlessStatusStatusEnum : int
    {
        INIT = 0,
        OK = 1,
        ERROR = 2
    }
}
