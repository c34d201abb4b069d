/*
 * View model of the DI2020 parameter memory dialog (DI2020EEPRomManagmentView) opened from the info page. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class DI2020EEPRomManagmentViewModel : AbstractViewModel
    {
        public DI2020EEPRomManagmentViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "DI2020 EEPRom Managment";
        }
    }
}
