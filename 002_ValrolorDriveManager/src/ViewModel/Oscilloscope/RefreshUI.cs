/*
 * Callback signature with no parameters and no return value, for UI refresh requests.
 */
namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public delegate void RefreshUI();
}
