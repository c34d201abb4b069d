using Valrolor.DriveManager.Model;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel for the Digital Output Temperature
    /// </summary>
    class DigitalOutTemperatureViewModel : AbstractViewModel
    {
        /// <summary>
        /// The digital output Motor Temp Th0
        /// </summary>
        private ushort motorTempTh0;

        /// <summary>
        /// The digital output Motor Temp Th1
        /// </summary>
        private ushort motorTempTh1;

        #region PROPERTIES

        /// <summary>
        /// Gets or sets the motor temperature threshold 0 for the digital output.
        /// </summary>
        public ushort MotorTempTh0
        {
            get
            {
                return motorTempTh0;
            }

            set
            {
                motorTempTh0 = value;
                OnPropertyChanged("MotorTempTh0");
                UpdateObjectDictionary("MotorTempTh0", value);
            }
        }

        /// <summary>
        /// Gets or sets the motor temperature threshold 1 for the digital output.
        /// </summary>
        public ushort MotorTempTh1
        {
            get
            {
                return motorTempTh1;
            }

            set
            {
                motorTempTh1 = value;
                OnPropertyChanged("MotorTempTh1");
                UpdateObjectDictionary("MotorTempTh1", value);
            }
        }

        #endregion PROPERTIES

        #region COMMANDS

        /// <summary>
        /// Command for OK Button
        /// </summary>
        private DelegateCommand okCommand;

        /// <summary>
        /// Gets the OKCommand.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(OKExecuted, OKCanExecute);
                }

                return okCommand;
            }
        }

        /// <summary>
        /// Determines whether [OKCommand can execute].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [OKCommand can execute]; otherwise, <c>false</c>.
        /// </returns>
        private bool OKCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Method for OKCommand execute.
        /// </summary>
        private void OKExecuted()
        {
        }

        #endregion COMMANDS

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalOutTemperatureViewModel" /> class.
        /// </summary>
        public DigitalOutTemperatureViewModel(DriveAxis axis)
            : base(axis)
        {

            AddProperty("MotorTempTh0", "motorTempThForDigOut[0]");
            AddProperty("MotorTempTh1", "motorTempThForDigOut[1]");

            RefreshContent();
        }
    }
}
