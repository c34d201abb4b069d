/*
 * View model of the datum shift dialog (DatumShiftConfigView) opened from the EnDat 2.2 page. It
 * keeps the offset of the encoder option inside the transducer structure the page was built with.
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel.Transducer
{
    internal class DatumShiftConfigViewModel : AbstractViewModel
    {
        private readonly ushort optionOffset;

        public DatumShiftConfigViewModel(DriveAxis axis, ushort optionOffset) : base(axis)
        {
            this.optionOffset = optionOffset;
            this.ViewModelName = "Datum Shift";
        }
    }
}
