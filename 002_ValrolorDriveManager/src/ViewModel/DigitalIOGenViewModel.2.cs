using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// The <see cref="DigitalIOGenViewModel"/> defines the data displayed in the <see cref="Valrolor.DriveManager.View.DigitalIOView"/> 
    /// </summary>
    internal class DigitalIOGenViewModel : AbstractViewModel
    {
        #region constructor

        /// <summary>
        /// The <see cref="DigitalIOGenViewModel"/> constructor, it initialize an axis and a view monitoring properties.
        /// </summary>
        /// <param name="axis">The axis to be monitored</param>
        public DigitalIOGenViewModel(Valrolor.DriveManager.Model.DriveAxis axis)
            : base(axis)
        {
            ViewModelName = Valrolor.DriveManager.Resources.UIStrings.viewNameDigitalStandardIO;

            AddProperty("X5Selection", "IO_SlotConfig");
            AddProperty("DigitalOutput1", "DO01_select");
            AddProperty("DigitalOutput2", "DO02_select");
            AddProperty("DigitalInput1", "DI01_select");
            AddProperty("DigitalInput2", "DI02_select");
            AddProperty("DIOASelect", "DIOA_select");
            AddProperty("DIOBSelect", "DIOB_select");
            AddProperty("DIOCSelect", "DIOC_select");
            AddProperty("AnalogOutput1", "aux1_out_select");
            AddProperty("AnalogOutput2", "aux2_out_select");
            AddProperty("AnalogInput1", "aux1_in_select");
            AddProperty("AnalogInput2", "aux2_in_select");
            AddProperty("SimulatedEncoderResolution", "simEncoderResolution");
            AddProperty("SimulatedEncoderMarker", "simEncoderMarker");
        }

        #endregion

        #region properties

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.DigitalOutputEnum digitalOutput1;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.DigitalOutputEnum DigitalOutput1
        {
            get
            {
                return this.digitalOutput1;
            }

            set
            {
                this.digitalOutput1 = value;
                UpdateObjectDictionary("DigitalOutput1", value);
                OnPropertyChanged("DigitalOutput1");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.DigitalOutputEnum digitalOutput2;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.DigitalOutputEnum DigitalOutput2
        {
            get
            {
                return this.digitalOutput2;
            }

            set
            {
                this.digitalOutput2 = value;
                UpdateObjectDictionary("DigitalOutput2", value);
                OnPropertyChanged("DigitalOutput2");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.DigitalIOSelectEnum digitalInput1;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.DigitalIOSelectEnum DigitalInput1
        {
            get
            {
                return this.digitalInput1;
            }

            set
            {
                this.digitalInput1 = value;
                UpdateObjectDictionary("DigitalInput1", value);
                OnPropertyChanged("DigitalInput1");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.DigitalIOSelectEnum digitalInput2;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.DigitalIOSelectEnum DigitalInput2
        {
            get
            {
                return this.digitalInput2;
            }

            set
            {
                this.digitalInput2 = value;
                UpdateObjectDictionary("DigitalInput2", value);
                OnPropertyChanged("DigitalInput2");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.DigitalIOSelectEnum dIOBSelect;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.DigitalIOSelectEnum DIOBSelect
        {
            get
            {
                return this.dIOBSelect;
            }

            set
            {
                this.dIOBSelect = value;
                UpdateObjectDictionary("DIOBSelect", value);
                OnPropertyChanged("DIOBSelect");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.DigitalIOSelectEnum dIOASelect;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.DigitalIOSelectEnum DIOASelect
        {
            get
            {
                return this.dIOASelect;
            }

            set
            {
                this.dIOASelect = value;
                UpdateObjectDictionary("DIOASelect", value);
                OnPropertyChanged("DIOASelect");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.DigitalIOSelectEnum dIOCSelect;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.DigitalIOSelectEnum DIOCSelect
        {
            get
            {
                return this.dIOCSelect;
            }

            set
            {
                this.dIOCSelect = value;
                UpdateObjectDictionary("DIOCSelect", value);
                OnPropertyChanged("DIOCSelect");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.X5SelectionEnum x5Selection;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.X5SelectionEnum X5Selection
        {
            get
            {
                return this.x5Selection;
            }

            set
            {
                ViewModelName = Valrolor.DriveManager.Resources.UIStrings.viewNameDigitalStandardIO;
                this.x5Selection = value;
                UpdateObjectDictionary("X5Selection", value);
                OnPropertyChanged("X5Selection");
                OnPropertyChanged("SimulatedEncoderIsSelected");
                OnPropertyChanged("DigitalIOConfig0IsSelected");
                OnPropertyChanged("DigitalIOConfig1IsSelected");
                OnPropertyChanged("DigitalIOConfig3IsSelected");
                OnPropertyChanged("DigitalIOConfig4IsSelected");
                OnPropertyChanged("DigitalIOConfig5IsSelected");
                OnPropertyChanged("DigitalIOConfig6IsSelected");
                OnPropertyChanged("DigitalIOConfig7IsSelected");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.SimulatedEncoderResolutionEnum simulatedEncoderResolution;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.SimulatedEncoderResolutionEnum SimulatedEncoderResolution
        {
            get
            {
                return this.simulatedEncoderResolution;
            }

            set
            {
                this.simulatedEncoderResolution = value;
                UpdateObjectDictionary("SimulatedEncoderResolution", simulatedEncoderResolution);
                OnPropertyChanged("SimulatedEncoderResolution");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.SimulatedEncoderMarkerEnum simulatedEncoderMarker;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.SimulatedEncoderMarkerEnum SimulatedEncoderMarker
        {
            get
            {
                return this.simulatedEncoderMarker;
            }

            set
            {
                this.simulatedEncoderMarker = value;
                UpdateObjectDictionary("SimulatedEncoderMarker", simulatedEncoderMarker);
                OnPropertyChanged("SimulatedEncoderMarker");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.AnalogOutputEnum analogOutput1;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.AnalogOutputEnum AnalogOutput1
        {
            get
            {
                return this.analogOutput1;
            }

            set
            {
                this.analogOutput1 = value;
                UpdateObjectDictionary("AnalogOutput1", analogOutput1);
                OnPropertyChanged("AnalogOutput1");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.AnalogOutputEnum analogOutput2;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.AnalogOutputEnum AnalogOutput2
        {
            get
            {
                return this.analogOutput2;
            }

            set
            {
                this.analogOutput2 = value;
                UpdateObjectDictionary("AnalogOutput2", analogOutput2);
                OnPropertyChanged("AnalogOutput2");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.AnalogInputEnum analogInput2;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.AnalogInputEnum AnalogInput2
        {
            get
            {
                return this.analogInput2;
            }

            set
            {
                this.analogInput2 = value;
                UpdateObjectDictionary("AnalogInput2", analogInput2);
                OnPropertyChanged("AnalogInput2");
            }
        }

        /// <summary>
        /// Parameter's backing object that is either displayed or edited. 
        /// </summary>
        private Valrolor.DriveManager.AnalogInputEnum analogInput1;

        /// <summary>
        /// Parameter's property that is either displayed or edited. 
        /// </summary>
        public Valrolor.DriveManager.AnalogInputEnum AnalogInput1
        {
            get
            {
                return this.analogInput1;
            }

            set
            {
                this.analogInput1 = value;
                UpdateObjectDictionary("AnalogInput1", analogInput1);
                OnPropertyChanged("AnalogInput1");
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// The single instance of the showsOffsetCalibration command
        /// </summary>
        private DelegateCommand showsOffsetCalibration;

        /// <summary>
        /// Gets the command to show the view "Calibration of Offset"
        /// </summary>
        public ICommand ShowsOffsetCalibration
        {
            get
            {
                if (showsOffsetCalibration == null)
                {
                    showsOffsetCalibration = new DelegateCommand(ShowsOffsetCalibrationExecuted);
                }
                return showsOffsetCalibration;
            }
        }

        private void ShowsOffsetCalibrationExecuted()
        {
            Valrolor.DriveManager.ViewModel.CalibrationOffsetViewModel vm = new Valrolor.DriveManager.ViewModel.CalibrationOffsetViewModel(Axis);
            dialogService.ShowDialog<Valrolor.DriveManager.View.CalibrationOffsetGenView>(this, vm);
        }
        #endregion

        public bool IsAdvancedMode { get { return AccessMode == AccessLevel.ADVANCED_LEVEL; } }
    }
}
