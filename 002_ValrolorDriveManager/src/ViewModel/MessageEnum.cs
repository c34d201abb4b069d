namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Names of the messages sent through the message broker; each is sent by its ToString().
    /// </summary>
    public enum MessageEnum
    {
        SavingParams,
        SaveDone,
        ReloadingConfiguration,
        ConfigurationReloaded,
        ResettingDevice,
        ResetDone,
        RefreshTreeView
    }
}
