namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    /// <summary>
    /// State machine of DataLogger. For detailed explanation of states look to the drive comm list CCA002010941
    /// </summary>
    public enum DataLoggerControl : int
    {
        Configuration = 0,
        WatingForTrigger,
        Recording,
        ReadyForDownload,
        SavingOnSD,
        Waiting,
        CancellingOperation
    }

    /// <summary>
    /// Errors of the state of DataLogger
    /// </summary>
    public enum DataLoggerError : int
    {
        NO_ERROR = 0,
        SD_ERROR,
        CONFIG_ERROR,
        REC_ERROR,
        BUSY_ERROR
    }
}
