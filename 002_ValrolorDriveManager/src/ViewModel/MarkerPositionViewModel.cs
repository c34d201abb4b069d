/*
 * View model of the marker position dialog (MarkerPositionView) opened from the digital I/O page. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class MarkerPositionViewModel : AbstractViewModel
    {
        public MarkerPositionViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Marker Position";
        }
    }
}
