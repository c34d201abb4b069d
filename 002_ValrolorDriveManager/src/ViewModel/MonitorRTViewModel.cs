/*
 * View model of the monitor page MonitorViewRT of an axis. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class MonitorRTViewModel : AbstractViewModel
    {
        public MonitorRTViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Monitor";
        }
    }
}
