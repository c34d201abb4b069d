/*
 * View model of the energy management dialog (EnergyManagementView) opened from the motor page. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class EnergyManagementViewModel : AbstractViewModel
    {
        public EnergyManagementViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Energy Management";
        }
    }
}
