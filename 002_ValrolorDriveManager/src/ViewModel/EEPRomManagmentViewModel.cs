/*
 * View model of the parameter memory dialog (EEPRomManagmentView) opened from the info pages. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class EEPRomManagmentViewModel : AbstractViewModel
    {
        public EEPRomManagmentViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "EEPRom Managment";
        }
    }
}
