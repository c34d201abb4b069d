/*
 * Dialog kinds numbered 0 to 7 in declaration order, from SaveParameters to DeletePsuFaults.
 */
namespace Valrolor.DriveManager.ViewModel.Utilities
{
    public enum DialogTypeEnum
    {
        SaveParameters,
        ConversionParameters,
        TransferFiles,
        ReloadParameters,
        ResetDrive,
        ConnectDrive,
        EraseParameters,
        DeletePsuFaults
    }
}
