/*
 * Callback signature that takes one OTrace channel to refresh on the oscilloscope.
 */
namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public delegate void RefreshOscilloscope(Utilities.OTrace displayChannel);
}
