/*
 * View model of the digital I/O page DigitalIODmPumpView of a pump axis. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class DigitalIOPumpViewModel : AbstractViewModel
    {
        public DigitalIOPumpViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Digital I/O";
        }
    }
}
