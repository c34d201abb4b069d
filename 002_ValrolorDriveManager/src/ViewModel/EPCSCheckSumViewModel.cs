/*
 * View model of the EPCS checksum dialog (EPCSCheckSumView) opened from the info page. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class EPCSCheckSumViewModel : AbstractViewModel
    {
        public EPCSCheckSumViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "EPCS CheckSum";
        }
    }
}
