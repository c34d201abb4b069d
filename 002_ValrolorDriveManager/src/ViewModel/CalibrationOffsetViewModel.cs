/*
 * View model of the offset calibration dialog (CalibrationOffsetView) opened from the digital I/O pages. The page binds to none of its own members, so it holds only what
 * AbstractViewModel gives every axis page (axis, access level, reload and help commands).
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class CalibrationOffsetViewModel : AbstractViewModel
    {
        public CalibrationOffsetViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Calibration Offset";
        }
    }
}
