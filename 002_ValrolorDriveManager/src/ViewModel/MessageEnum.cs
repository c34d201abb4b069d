namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Names of the messages view models send through the message broker; callers send
    /// MessageEnum.X.ToString(), the same text other view models send as a string literal.
    /// </summary>
    public enum MessageEnum
    {
        SavingParams,
        SaveDone,
        ResettingDevice,
        ResetDone,
        ReloadingConfiguration,
        ConfigurationReloaded,
        RefreshTreeView
    }
}
