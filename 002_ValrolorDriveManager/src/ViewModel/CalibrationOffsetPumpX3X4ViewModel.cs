/*
 * View model of the X3/X4 offset calibration dialog (CalibrationOffsetPumpX3X4View) of the pump I/O page. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class CalibrationOffsetPumpX3X4ViewModel : AbstractViewModel
    {
        public CalibrationOffsetPumpX3X4ViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Calibration Offset X3X4";
        }
    }
}
