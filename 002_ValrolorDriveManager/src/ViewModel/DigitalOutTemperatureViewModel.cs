/*
 * Holds the two motor temperature thresholds used for digital outputs as bindable properties,
 * paired with elements 0 and 1 of the motorTempThForDigOut array entry. Each setter raises its
 * notification before calling UpdateObjectDictionary. The constructor pairs both properties before
 * calling RefreshContent. OKCanExecute always returns true, so the OK command is never disabled.
 */
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    internal class DigitalOutTemperatureViewModel : AbstractViewModel
    {
        private ushort motorTempTh0;

        private ushort motorTempTh1;

        private DelegateCommand okCommand;

        #region Interface

        public ushort MotorTempTh0 {
            set {
                motorTempTh0 = value;
                OnPropertyChanged("MotorTempTh0");
                UpdateObjectDictionary("MotorTempTh0", value);
            }
            get {
                return motorTempTh0;
            }
        }

        public ushort MotorTempTh1 {
            set {
                motorTempTh1 = value;
                OnPropertyChanged("MotorTempTh1");
                UpdateObjectDictionary("MotorTempTh1", value);
            }
            get {
                return motorTempTh1;
            }
        }

        public ICommand OKCommand {
            get {
                if (okCommand == null) {
                    okCommand = new DelegateCommand(OKExecuted, OKCanExecute);
                }

                return okCommand;
            }
        }

        private bool OKCanExecute() {
            return true;
        }

        private void OKExecuted() {
            
        }

        #endregion

        #region Constructor

        public DigitalOutTemperatureViewModel(Valrolor.DriveManager.Model.DriveAxis axis)
            : base(axis) {

            // The index suffixes address single array elements, one per threshold.
            AddProperty("MotorTempTh0", "motorTempThForDigOut[0]");
            AddProperty("MotorTempTh1", "motorTempThForDigOut[1]");

            RefreshContent();
        }

        #endregion
    }
}
