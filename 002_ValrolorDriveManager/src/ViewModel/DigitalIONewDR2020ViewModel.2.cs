using System;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View model fir StandardIO view of NewDr2020 Drives.
    /// </summary>
    internal class DigitalIONewDR2020ViewModel: AbstractViewModel
    {
        #region Fields

        private DigitalOutputEnum digitalOutput1;
        private DigitalOutputEnum digitalOutput2;
        private DigitalOutputEnum digitalOutput3;
        private DigitalIOSelectEnum digitalInput1;
        private DigitalIOSelectEnum digitalInput2;
        private AnalogOutputEnum analogOutput1;
        private AnalogInputEnum analogInput1;
        private Int16 iOSlotConfiguration;
        private IOSelectionEnum ioSelection;
        private bool IsBrakePresent;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the digital output1.
        /// </summary>
        /// <value>
        /// The digital output1.
        /// </value>
        public DigitalOutputEnum DigitalOutput1
        {
            get
            {
                return digitalOutput1;
            }
            set
            {
                digitalOutput1 = value;
                UpdateObjectDictionary("DigitalOutput1", value);
                OnPropertyChanged("DigitalOutput1");
            }
        }

        /// <summary>
        /// Gets or sets the digital output2.
        /// </summary>
        /// <value>
        /// The digital output2.
        /// </value>
        public DigitalOutputEnum DigitalOutput2
        {
            get
            {
                return digitalOutput2;
            }
            set
            {
                digitalOutput2 = value;
                UpdateObjectDictionary("DigitalOutput2", value);
                OnPropertyChanged("DigitalOutput2");
            }
        }

        /// <summary>
        /// Gets or sets the digital output3.
        /// </summary>
        /// <value>
        /// The digital output3.
        /// </value>
        public DigitalOutputEnum DigitalOutput3
        {
            get
            {
                return digitalOutput3;
            }
            set
            {
                digitalOutput3 = value;
                UpdateObjectDictionary("DigitalOutput3", value);
                OnPropertyChanged("DigitalOutput3");
            }
        }

        /// <summary>
        /// Gets or sets the digital input1.
        /// </summary>
        /// <value>
        /// The digital input1.
        /// </value>
        public DigitalIOSelectEnum DigitalInput1
        {
            get
            {
                return digitalInput1;
            }
            set
            {
                digitalInput1 = value;
                UpdateObjectDictionary("DigitalInput1", value);
                OnPropertyChanged("DigitalInput1");
            }
        }

        /// <summary>
        /// Gets or sets the digital input2.
        /// </summary>
        /// <value>
        /// The digital input2.
        /// </value>
        public DigitalIOSelectEnum DigitalInput2
        {
            get
            {
                return digitalInput2;
            }
            set
            {
                digitalInput2 = value;
                UpdateObjectDictionary("DigitalInput2", value);
                OnPropertyChanged("DigitalInput2");
            }
        }

        /// <summary>
        /// Gets or sets the analog output1.
        /// </summary>
        /// <value>
        /// The analog output1.
        /// </value>
        public AnalogOutputEnum AnalogOutput1
        {
            get
            {
                return analogOutput1;
            }
            set
            {
                analogOutput1 = value;
                UpdateObjectDictionary("AnalogOutput1", analogOutput1);
                OnPropertyChanged("AnalogOutput1");
            }
        }

        /// <summary>
        /// Gets or sets the analog input1.
        /// </summary>
        /// <value>
        /// The analog input1.
        /// </value>
        public AnalogInputEnum AnalogInput1
        {
            get
            {
                return analogInput1;
            }
            set
            {
                analogInput1 = value;
                UpdateObjectDictionary("AnalogInput1", analogInput1);
                OnPropertyChanged("AnalogInput1");
            }
        }

        /// <summary>
        /// Gets or sets the io slot configuration.
        /// </summary>
        /// <value>
        /// The io slot configuration.
        /// </value>
        public Int16 IOSlotConfiguration
        {
            get
            {
                return iOSlotConfiguration;
            }
            set
            {
                iOSlotConfiguration = value;
                UpdateObjectDictionary("IOSlotConfiguration", value);
                ioSelection = (IOSelectionEnum)((iOSlotConfiguration & 0xf0) >> 4);
                OnPropertyChanged("IoSelection");
                OnPropertyChanged("IoSelection");
                OnPropertyChanged("DigitalOut1IsSelected");
                OnPropertyChanged("DigitalOut2IsSelected");
                OnPropertyChanged("DigitalOut3IsSelected");
                OnPropertyChanged("DigitalIn1IsSelected");
                OnPropertyChanged("DigitalIn2IsSelected");
                OnPropertyChanged("AnalogOutIsSelected");

            }
        }

        /// <summary>
        /// Gets or sets the io selection.
        /// </summary>
        /// <value>
        /// The io selection.
        /// </value>
        public IOSelectionEnum IoSelection
        {
            get
            {
                return ioSelection;
            }
            set
            {
                ViewModelName = UIStrings.viewNameDigitalStandardIO;
                ioSelection = value;
                if (isConfigurated)
                {
                    IOSlotConfiguration = (Int16)((IOSlotConfiguration & 0x0f) + (((Int16)(int)value) << 4));
                }
                OnPropertyChanged("IoSelection");
                OnPropertyChanged("DigitalOut1IsSelected");
                OnPropertyChanged("DigitalOut2IsSelected");
                OnPropertyChanged("DigitalOut3IsSelected");
                OnPropertyChanged("DigitalIn1IsSelected");
                OnPropertyChanged("DigitalIn2IsSelected");
                OnPropertyChanged("AnalogOutIsSelected");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [digital out1 is selected].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [digital out1 is selected]; otherwise, <c>false</c>.
        /// </value>
        public bool DigitalOut1IsSelected
        {
            get { return !IsBrakePresent; }
        }

        /// <summary>
        /// Gets a value indicating whether [digital out2 is selected].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [digital out2 is selected]; otherwise, <c>false</c>.
        /// </value>
        public bool DigitalOut2IsSelected
        {
            get { return IoSelection == IOSelectionEnum.DIGINPUT1_DIGOUTPUT1 || IoSelection == IOSelectionEnum.DIGOUTPUT2 || IoSelection == IOSelectionEnum.DIGOUTPUT1_AUXOUT1; }
        }

        /// <summary>
        /// Gets a value indicating whether [digital out3 is selected].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [digital out3 is selected]; otherwise, <c>false</c>.
        /// </value>
        public bool DigitalOut3IsSelected
        {
            get { return IoSelection == IOSelectionEnum.DIGOUTPUT2; }
        }

        /// <summary>
        /// Gets a value indicating whether [digital in1 is selected].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [digital in1 is selected]; otherwise, <c>false</c>.
        /// </value>
        public bool DigitalIn1IsSelected
        {
            get { return IoSelection == IOSelectionEnum.DIGNOTSELECTED || IoSelection == IOSelectionEnum.DIGINPUT1_AUXOUT1; }
        }

        /// <summary>
        /// Gets a value indicating whether [digital in2 is selected].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [digital in2 is selected]; otherwise, <c>false</c>.
        /// </value>
        public bool DigitalIn2IsSelected
        {
            get { return IoSelection == IOSelectionEnum.DIGNOTSELECTED || IoSelection == IOSelectionEnum.DIGINPUT1_DIGOUTPUT1; }
        }

        /// <summary>
        /// Gets a value indicating whether [analog out is selected].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [analog out is selected]; otherwise, <c>false</c>.
        /// </value>
        public bool AnalogOutIsSelected
        {
            get { return IoSelection == IOSelectionEnum.DIGINPUT1_AUXOUT1 || IoSelection == IOSelectionEnum.DIGOUTPUT1_AUXOUT1; }

        }

        private DelegateCommand showsOffsetCalibration;
        /// <summary>
        /// Gets the shows offset calibration.
        /// </summary>
        /// <value>
        /// The shows offset calibration.
        /// </value>
        public ICommand ShowsOffsetCalibration
        {
            get
            {
                if (showsOffsetCalibration == null)
                    showsOffsetCalibration = new DelegateCommand(ShowsOffsetCalibrationExecuted);
                return showsOffsetCalibration;
            }
        }

        /// <summary>
        /// Shows the offset calibration executed.
        /// </summary>
        private void ShowsOffsetCalibrationExecuted()
        {
            CalibrationOffsetViewModel calibrationOffsetViewModel = new CalibrationOffsetViewModel(Axis);
            dialogService.ShowDialog<CalibrationOffsetView>(this, calibrationOffsetViewModel);
        }

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalIONewDR2020ViewModel"/> class.
        /// </summary>
        /// <param name="axis">The axis.</param>
        public DigitalIONewDR2020ViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = UIStrings.viewNameDigitalStandardIO;
            AddProperty("IOSlotConfiguration", "IO_SlotConfig");
            AddProperty("DigitalOutput1", "DO03_select");
            AddProperty("DigitalOutput2", "DO04_select");
            AddProperty("DigitalOutput3", "DO05_select");
            AddProperty("DigitalInput1", "DI01_select");
            AddProperty("DigitalInput2", "DI02_select");
            AddProperty("AnalogOutput1", "aux3_out_select");
            AddProperty("AnalogInput1", "aux1_in_select");
            if (axis.OD.findObject("module_code") != null)
            {
                try
                {
                    char[] moduleCode = ((string)lowLevel.ReadUpdated("module_code")).ToCharArray();
                    if (moduleCode[8] == '0' && moduleCode[9] == '3')
                    {
                        IsBrakePresent =false;
                    }
                    else
                    {
                        IsBrakePresent = true;
                    }
                }
                catch (Exception)
                {
                    IsBrakePresent = true;
                }
            }
            else
            {
                IsBrakePresent = true;
            }
        }

        #endregion
    }
}
