/*
 * Lists four output destinations, with implicit values 0 to 3 in declaration order.
 */
namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public enum OutputModeEnum
    {
        UPLOAD_TO_GUI,
        SAVE_LOCAL_UCX,
        SAVE_LOCAL_CSV,
        SAVE_ON_SD
    }
}
