namespace Valrolor.DriveManager.ViewModel.OperationModes
{
    /// <summary>
    /// Digital Input Selection Enumerator
    /// </summary>
    public enum DigitalInputFeedbackEnum : int
    {
        None = 0,
        Digital_Input1 = 1,
        Digital_Input2 = 2
    }
}
