/*
 * Binds the digital and analog IO settings of a drive axis to view properties. The configuration
 * setters store the value, forward it under the property name through UpdateObjectDictionary and
 * raise a change notification. The constructor pairs those names with object-dictionary entries
 * through AddProperty, and registers some of them only when the dictionary has the entry. The raw
 * simulated-encoder word is split into a resolution selection in its low byte and an
 * electrical-angle flag in bit 8, and both derived properties write back through the raw word.
 * RelOut and RelOutDisplay mirror each other, the X5 selection drives a set of read-only flags,
 * and two commands open offset-calibration dialogs for the same axis.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.View;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel for the Digital IO view for Drive states
    /// </summary>
    class DigitalIODsPumpViewModel : AbstractViewModel
    {
        /// <summary>
        /// Selection of output sources for X2 relay output 1
        /// </summary>
        private DigitalOutputEnum digitalOutput1;

        /// <summary>
        /// Selection of output source for X2 relay output 2
        /// </summary>
        private DigitalOutputEnum digitalOutput2;

        /// <summary>
        /// Selection of input source for X1 hardware input 1 and 2, output source for x1 outputs
        /// </summary>
        private DigitalIOSelectEnum digitalInput1;

        /// <summary>
        /// Selection of input source for X1 hardware input 1 and 2, output source for x1 outputs
        /// </summary>
        private DigitalIOSelectEnum digitalInput2;

        /// <summary>
        /// Selections for the DIO channels A, B and C, forwarded through their properties and
        /// paired with DIOA_select, DIOB_select and DIOC_select in the constructor.
        /// </summary>
        private DigitalIOSelectEnum dIOBSelect;

        private DigitalIOSelectEnum dIOASelect;

        private DigitalIOSelectEnum dIOCSelect;

        /// <summary>
        /// Select X5 communication
        /// </summary>
        private X5SelectionEnum x5Selection;

        /// <summary>
        /// Masks that split the raw simulated-encoder word: the low byte (0xFF) holds the
        /// resolution selection and bit 8 (0x100) holds the electrical-angle flag; the
        /// SEElectricalAngle setter clears bits 9 to 15.
        /// </summary>
        private const ushort PULSES_MASK = 0xFF;
        private const ushort ELECTRICAL_MASK = 0x100;
        /// <summary>
        /// Raw word as forwarded to the dictionary; simulatedEncoderResolution and
        /// seElectricalAngle are caches derived from it and are refreshed only inside the
        /// SimEncoderResolution setter, so all writes must go through that setter and not straight
        /// to these fields.
        /// </summary>
        private ushort simEncoderResolution;
        private SimulatedEncoderResolutionEnum simulatedEncoderResolution;
        private bool seElectricalAngle;
        private SimulatedEncoderMarkerEnum simulatedEncoderMarker;
        /// <summary>
        /// Filter time forwarded under DigitalInputFilter, which is paired with an entry only when
        /// the axis dictionary has digitalInputFilter.
        /// </summary>
        private ushort digitalInputFilter;

        /// <summary>
        /// Analog output sources, paired with aux1_out_select and aux2_out_select.
        /// </summary>
        private AnalogOutputPumpEnum analogOutput1;
        private AnalogOutputPumpEnum analogOutput2;

        /// <summary>
        /// Sources for the four analog inputs, paired with aux1_in_select to aux4_in_select.
        /// </summary>
        private AnalogInputPumpEnum analogInput1;
        private AnalogInputPumpEnum analogInput2;
        private AnalogInputPumpEnum analogInput3;
        private AnalogInputPumpEnum analogInput4;

        /// <summary>
        /// DriveOk configuration
        /// </summary>
        byte relOut;

        /// <summary>
        /// ComboBox for Drive Ok
        /// </summary>
        RelOutEnum relOutDisplay;

        /// <summary>
        /// Digital Input Filter Ok
        /// </summary>
        private bool isDigitalInputFilterOk;

        /// <summary>
        /// True if the axis runs the DS pump configuration
        /// </summary>
        private bool isDS;

        /// <summary>
        /// Each selection setter below follows the same order: it stores the field, forwards the
        /// new value under the property name, and then notifies bindings, so a binding that reads
        /// back gets the stored value.
        /// </summary>
        public DigitalOutputEnum DigitalOutput1
        {
            get { return digitalOutput1; }
            set
            {
                digitalOutput1 = value;
                UpdateObjectDictionary("DigitalOutput1", value);
                OnPropertyChanged("DigitalOutput1");
            }
        }

        public DigitalOutputEnum DigitalOutput2
        {
            get { return digitalOutput2; }
            set
            {
                digitalOutput2 = value;
                UpdateObjectDictionary("DigitalOutput2", value);
                OnPropertyChanged("DigitalOutput2");
            }
        }

        public DigitalIOSelectEnum DigitalInput1
        {
            get { return digitalInput1; }
            set
            {
                digitalInput1 = value;
                UpdateObjectDictionary("DigitalInput1", value);
                OnPropertyChanged("DigitalInput1");
            }
        }

        public DigitalIOSelectEnum DigitalInput2
        {
            get { return digitalInput2; }
            set
            {
                digitalInput2 = value;
                UpdateObjectDictionary("DigitalInput2", value);
                OnPropertyChanged("DigitalInput2");
            }
        }

        public DigitalIOSelectEnum DIOBSelect
        {
            get { return dIOBSelect; }
            set
            {
                dIOBSelect = value;
                UpdateObjectDictionary("DIOBSelect", value);
                OnPropertyChanged("DIOBSelect");
            }
        }

        public DigitalIOSelectEnum DIOASelect
        {
            get { return dIOASelect; }
            set
            {
                dIOASelect = value;
                UpdateObjectDictionary("DIOASelect", value);
                OnPropertyChanged("DIOASelect");
            }
        }

        public DigitalIOSelectEnum DIOCSelect
        {
            get { return dIOCSelect; }
            set
            {
                dIOCSelect = value;
                UpdateObjectDictionary("DIOCSelect", value);
                OnPropertyChanged("DIOCSelect");
            }
        }

        public X5SelectionEnum X5Selection
        {
            get
            {
                return x5Selection;
            }

            // Besides forwarding the value to the slot configuration, this setter resets
            // ViewModelName and raises notifications for SimulatedEncoderIsSelected and the
            // DigitalIOConfig flags, because those read-only properties derive from X5Selection
            // and raise no notification of their own.
            set
            {
                ViewModelName = (string)UIStrings.viewNameDigitalStandardIO;
                x5Selection = value;
                UpdateObjectDictionary("X5Selection", value);
                OnPropertyChanged("X5Selection");

                // Any new flag derived from X5Selection must be added to this list, or its bound
                // panel will not update when the slot configuration changes.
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

        public ushort SimEncoderResolution
        {
            get { return simEncoderResolution; }
            // Stores the raw word, forwards it, and then re-derives both caches. For example,
            // 0x0105 gives resolution value 5 (0x0105 & 0xFF) and electrical angle true (0x0105 &
            // 0x100 is nonzero). Notifications go out only for the two derived properties, not
            // under the SimEncoderResolution name.
            set
            {
                simEncoderResolution = value;
                UpdateObjectDictionary("SimEncoderResolution", simEncoderResolution);
                simulatedEncoderResolution = (SimulatedEncoderResolutionEnum)(simEncoderResolution & PULSES_MASK);
                seElectricalAngle = ((simEncoderResolution & ELECTRICAL_MASK) != 0) ? true : false;
                OnPropertyChanged("SimulatedEncoderResolution");
                OnPropertyChanged("SEElectricalAngle");
            }
        }

        public SimulatedEncoderResolutionEnum SimulatedEncoderResolution
        {
            get { return simulatedEncoderResolution; }
            // Keeps bit 8 of the current raw word and ORs in the chosen value, then routes through
            // SimEncoderResolution so the dictionary and both caches update. For example, with raw
            // 0x0103, choosing value 7 gives 0x0100 | 7 = 0x0107.
            set { SimEncoderResolution = (ushort)((simEncoderResolution & ELECTRICAL_MASK) | (ushort)value); }
        }

        public bool SEElectricalAngle
        {
            get { return seElectricalAngle; }

            set
            {
                // First drops everything above the low byte directly in the field, which forwards
                // nothing yet. It then sets bit 8 when the value is true and commits through
                // SimEncoderResolution. For example, raw 0x0105 set to false becomes 0x0005, and
                // raw 0x0005 set to true becomes 0x0105.
                simEncoderResolution &= PULSES_MASK;
                if (value)
                    SimEncoderResolution = (ushort)(simEncoderResolution | ELECTRICAL_MASK);
                else
                    SimEncoderResolution = simEncoderResolution;
            }
        }

        public SimulatedEncoderMarkerEnum SimulatedEncoderMarker
        {
            get { return (SimulatedEncoderMarkerEnum)simulatedEncoderMarker; }
            set
            {
                simulatedEncoderMarker = value;
                UpdateObjectDictionary("SimulatedEncoderMarker", simulatedEncoderMarker);
                OnPropertyChanged("SimulatedEncoderMarker");
            }
        }

        /// <summary>
        /// Read-only flags for showing the panel that matches the X5 slot configuration. Each
        /// compares X5Selection with one configuration and is refreshed by the X5Selection setter.
        /// </summary>
        public bool SimulatedEncoderIsSelected { get { return this.X5Selection == X5SelectionEnum.SIMULATED_ENCODER; } }

        public bool DigitalIOConfig0IsSelected { get { return X5Selection == X5SelectionEnum.RS232_AB_IN_PIN6_RX_PIN7_TX; } }
        public bool DigitalIOConfig1IsSelected { get { return X5Selection == X5SelectionEnum.RS232_A_OUT_B_IN_PIN6_RX_PIN7_RX; } }
        public bool DigitalIOConfig3IsSelected { get { return X5Selection == X5SelectionEnum.SYNC_OUT; } }
        public bool DigitalIOConfig4IsSelected { get { return X5Selection == X5SelectionEnum.CH_ABC_IN; } }
        public bool DigitalIOConfig5IsSelected { get { return X5Selection == X5SelectionEnum.CH_ABC_OUT; } }
        public bool DigitalIOConfig6IsSelected { get { return X5Selection == X5SelectionEnum.CH_A_IN_BC_OUT; } }
        public bool DigitalIOConfig7IsSelected { get { return X5Selection == X5SelectionEnum.CH_A_OUT_BC_IN; } }

        public ushort DigitalInputFilter
        {
            get { return digitalInputFilter; }
            set
            {
                digitalInputFilter = value;
                UpdateObjectDictionary("DigitalInputFilter", value);
                OnPropertyChanged("DigitalInputFilter");
            }
        }

        public AnalogOutputPumpEnum AnalogOutput1
        {
            get { return analogOutput1; }
            set
            {
                analogOutput1 = value;
                UpdateObjectDictionary("AnalogOutput1", analogOutput1);
                OnPropertyChanged("AnalogOutput1");
            }
        }

        public AnalogOutputPumpEnum AnalogOutput2
        {
            get { return analogOutput2; }
            set
            {
                analogOutput2 = value;
                UpdateObjectDictionary("AnalogOutput2", analogOutput2);
                OnPropertyChanged("AnalogOutput2");
            }
        }

        public AnalogInputPumpEnum AnalogInput1
        {
            get { return analogInput1; }
            set
            {
                analogInput1 = value;
                UpdateObjectDictionary("AnalogInput1", analogInput1);
                OnPropertyChanged("AnalogInput1");
            }
        }

        public AnalogInputPumpEnum AnalogInput2
        {
            get { return analogInput2; }
            set
            {
                analogInput2 = value;
                UpdateObjectDictionary("AnalogInput2", analogInput2);
                OnPropertyChanged("AnalogInput2");
            }
        }

        public AnalogInputPumpEnum AnalogInput3
        {
            get { return analogInput3; }
            set
            {
                analogInput3 = value;
                UpdateObjectDictionary("AnalogInput3", analogInput3);
                OnPropertyChanged("AnalogInput3");
            }
        }

        public AnalogInputPumpEnum AnalogInput4
        {
            get { return analogInput4; }
            set
            {
                analogInput4 = value;
                UpdateObjectDictionary("AnalogInput4", analogInput4);
                OnPropertyChanged("AnalogInput4");
            }
        }

        /// <summary>
        /// Drive Ok
        /// </summary>
        public byte RelOut
        {
            get
            {
                return relOut;
            }
            // The equality guard ends the loop with RelOutDisplay. If 2 is set here, relOut
            // becomes 2, and the RelOutDisplay setter stores (RelOutEnum)2 and calls back with 2,
            // which this guard ignores. The value is therefore forwarded under RelOut once, and
            // both properties notify.
            set
            {
                if (relOut != value)
                {
                    relOut = value;
                    RelOutDisplay = (RelOutEnum)relOut;
                    UpdateObjectDictionary("RelOut", relOut);
                    
                    OnPropertyChanged("RelOut");
                }
            }
        }

        /// <summary>
        /// Display Drive Ok Status
        /// </summary>
        public RelOutEnum RelOutDisplay
        {
            get
            {
                return relOutDisplay;
            }
            // Setting from the combo box stores the enum and pushes its numeric value through
            // RelOut, which does the forwarding. When RelOut tries to set this property back, the
            // guard here stops it, so the value is forwarded only from the RelOut setter.
            set
            {
                if (relOutDisplay != value)
                {
                    relOutDisplay = value;
                    RelOut = (byte)relOutDisplay;

                    OnPropertyChanged("RelOutDisplay");
                }
            }
        }

        /// <summary>
        /// Determines whether digital input filter time is valid.
        /// </summary>
        public bool IsDigitalInputFilterOk
        {
            get
            {
                return isDigitalInputFilterOk;
            }
            // Stores and notifies only; this flag is not forwarded through UpdateObjectDictionary.
            set
            {
                isDigitalInputFilterOk = value;
                OnPropertyChanged("IsDigitalInputFilterOk");
            }
        }

        /// <summary>
        /// Set in the constructor from the axis software configuration; like
        /// IsDigitalInputFilterOk, it is view state only and is not forwarded.
        /// </summary>
        public bool IsDS
        {
            get
            {
                return isDS;
            }
            set
            {
                isDS = value;
                OnPropertyChanged("IsDS");
            }
        }

        /// <summary>
        /// Created on first read and then reused, so bindings get the same command instance each
        /// time.
        /// </summary>
        DelegateCommand showsOffsetCalibrationX1X2;

        public ICommand ShowsOffsetCalibrationX1X2
        {
            get
            {
                if (showsOffsetCalibrationX1X2 == null)
                {
                    showsOffsetCalibrationX1X2 = new DelegateCommand(ShowsOffsetCalibrationX1X2Executed);
                }
                return showsOffsetCalibrationX1X2;
            }
        }

        /// <summary>
        /// Builds a calibration view model on this view model's Axis and hands it, with this view
        /// model, to dialogService. The X3X4 command below does the same with its own view and view
        /// model pair.
        /// </summary>
        void ShowsOffsetCalibrationX1X2Executed()
        {
            CalibrationOffsetPumpX1X2ViewModel vm = new CalibrationOffsetPumpX1X2ViewModel(Axis);
            dialogService.ShowDialog<CalibrationOffsetPumpX1X2View>(this, vm);
        }


        DelegateCommand showsOffsetCalibrationX3X4;

        public ICommand ShowsOffsetCalibrationX3X4
        {
            get
            {
                if (showsOffsetCalibrationX3X4 == null)
                {
                    showsOffsetCalibrationX3X4 = new DelegateCommand(showsOffsetCalibrationX3X4Executed);
                }
                return showsOffsetCalibrationX3X4;
            }
        }

        void showsOffsetCalibrationX3X4Executed()
        {
            CalibrationOffsetPumpX3X4ViewModel vm = new CalibrationOffsetPumpX3X4ViewModel(Axis);
            dialogService.ShowDialog<CalibrationOffsetPumpX3X4View>(this, vm);
        }

        /// <summary>
        /// Computed on each read from AccessMode. No change notification is raised for it here, so
        /// bindings see a new value only when they read it again.
        /// </summary>
        public bool IsAdvancedMode
        {
            get
            {
                return AccessMode == AccessLevel.ADVANCED_LEVEL;
            }
        }

        private bool isMarkerPositionAvailable;

        /// <summary>
        /// Shows '.Sim Encoder Marker Position' if the axis supports this feature.
        /// </summary>
        public bool IsMarkerPositionAvailable
        {
            get
            {
                return isMarkerPositionAvailable;
            }
            set
            {
                isMarkerPositionAvailable = value;
                OnPropertyChanged("IsMarkerPositionAvailable");
            }
        }
        /// <summary>
        /// Constructor for DigitalIODsPumpViewModel
        /// </summary>
        /// <param name="axis">DriveAxis</param>
        public DigitalIODsPumpViewModel(DriveAxis axis) : base(axis)
        {
            // Sets the view title; the X5Selection setter sets the same title again.
            ViewModelName = (string)UIStrings.viewNameDigitalStandardIO;

            // Each AddProperty pairs the name that a setter passes to UpdateObjectDictionary with
            // a drive object-dictionary entry name. These pairings and the two simulated-encoder
            // pairings below are registered for every axis.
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
            AddProperty("AnalogInput3", "aux3_in_select");
            AddProperty("AnalogInput4", "aux4_in_select");

            
            AddProperty("SimEncoderResolution", "simEncoderResolution");
            AddProperty("SimulatedEncoderMarker", "simEncoderMarker");

            // Optional entries are paired only when GetODEntry finds them. On an axis without
            // digitalInputFilter or drive_ok_config, the DigitalInputFilter or RelOut property is
            // left unpaired.
            if (dataService.GetODEntry("digitalInputFilter") != null)
                AddProperty("DigitalInputFilter", "digitalInputFilter");

            // simEncoderPositionMarker is only probed, not paired; its presence only sets
            // IsMarkerPositionAvailable, so the view can show the marker-position option.
            if (dataService.GetODEntry("simEncoderPositionMarker") != null)
            {
                //Axis has the new feature, show it
                this.IsMarkerPositionAvailable = true;
            }
            else
            {
                this.IsMarkerPositionAvailable = false;
            }

            if (dataService.GetODEntry("drive_ok_config") != null)
                AddProperty("RelOut", "drive_ok_config");

            // IsDS is true only for the PUMP_DS software configuration; any other configuration
            // clears it.
            if (Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
                IsDS = true;
            else
                IsDS = false;
        }
    }
}
