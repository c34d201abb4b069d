/*
 * View model of the digital I/O page DigitalIODs2020View of a DS2020 axis. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class DigitalIODs2020ViewModel : AbstractViewModel
    {
        public DigitalIODs2020ViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Digital I/O";
        }
    }
}
