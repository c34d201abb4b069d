/*
 * View model of the X1/X2 offset calibration dialog (CalibrationOffsetPumpX1X2View) of the pump I/O page. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class CalibrationOffsetPumpX1X2ViewModel : AbstractViewModel
    {
        public CalibrationOffsetPumpX1X2ViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Calibration Offset X1X2";
        }
    }
}
