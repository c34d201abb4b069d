/*
 * Exposes the drive's Modbus node address as one bindable byte, tied to the drive object
 * modbusnod.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel.Communication
{
    public class ModbusViewModel : AbstractViewModel
    {
        #region Attributi
        private byte modbusNod;
        #endregion
        #region Costruttore
        public ModbusViewModel(DriveAxis axis) : base(axis)
        {
                AddProperty("ModbusNod", "modbusnod");
        }
        #endregion
		
        #region Proprietà
            /// <summary>
            /// Stores the value, passes it to UpdateObjectDictionary under ModbusNod, then notifies
            /// the view.
            /// </summary>
            public byte ModbusNod
            {
                get { return modbusNod; }
                set
                {
                    
                    modbusNod = value;

                    UpdateObjectDictionary("ModbusNod", value);

                    OnPropertyChanged("ModbusNod");
                    
                }
            }
        #endregion
    }
}
