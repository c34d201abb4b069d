/*
 * View model of the DI2020 parameter memory dialog (DI2020EEPRomManagmentView) opened from the info page: the
 * cells of the axis's EEPROM (Axis.EEPRom), each with its address and value, as read when the dialog opens; a
 * value changed on the page is written back to its cell (EEPRomCell).
 */
using System.Collections.Generic;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    internal class DI2020EEPRomManagmentViewModel : AbstractViewModel
    {
        public DI2020EEPRomManagmentViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "DI2020 EEPRom Managment";
            this.Cells = EEPRomCell.List(axis.EEPRom);
        }

        public List<EEPRomCell> Cells { get; private set; }
    }
}
