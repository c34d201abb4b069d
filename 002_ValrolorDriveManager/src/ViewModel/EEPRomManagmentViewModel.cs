/*
 * View model of the parameter memory dialog (EEPRomManagmentView) opened from the info pages: the cells of the
 * axis's EEPROM (Axis.EEPRom), each with its address and value, as read when the dialog opens; a value changed
 * on the page is written back to its cell.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;

namespace Valrolor.DriveManager.ViewModel
{
    internal class EEPRomManagmentViewModel : AbstractViewModel
    {
        public EEPRomManagmentViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "EEPRom Managment";
            this.Cells = EEPRomCell.List(axis.EEPRom);
        }

        public List<EEPRomCell> Cells { get; private set; }
    }

    /// <summary>
    /// One cell of a drive's EEPROM: its address and the byte it holds. A new value is written to the cell
    /// (Eeprom.Write); when the drive refuses it the cell keeps the value it had.
    /// </summary>
    public class EEPRomCell : INotifyPropertyChanged
    {
        private readonly Eeprom eeprom;
        private byte value;

        public EEPRomCell(Eeprom eeprom, ushort address, byte value)
        {
            this.eeprom = eeprom;
            this.Address = address;
            this.value = value;
        }

        /// <summary>
        /// The cells of the EEPROM as the drive gives them (Eeprom.GetContent); none when the drive has no EEPROM
        /// objects (eeprom is null).
        /// </summary>
        public static List<EEPRomCell> List(Eeprom eeprom)
        {
            List<EEPRomCell> cells = new List<EEPRomCell>();
            if (eeprom != null)
            {
                byte[] content = eeprom.GetContent();
                for (ushort address = 0; address < content.Length; address++)
                {
                    cells.Add(new EEPRomCell(eeprom, address, content[address]));
                }
            }
            return cells;
        }

        public ushort Address { get; private set; }

        public byte Value
        {
            get { return value; }
            set
            {
                if (this.value != value && eeprom.Write(Address, value))
                {
                    this.value = value;
                }
                FirePropertyChanged("Value");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
