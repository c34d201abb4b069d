/*
 * Exposes the pump drive's digital and analog I/O selections, simulated encoder settings and relay
 * output as bindable properties, each paired in the constructor with a dictionary entry name
 * through AddProperty. Almost every setter stores its field, passes the new value to
 * UpdateObjectDictionary and raises a change notification. Two groups are coupled.
 * SimEncoderResolution is one packed word that SimulatedEncoderResolution and SEElectricalAngle
 * both decode and rebuild. RelOut and RelOutDisplay mirror each other through equality-guarded
 * setters. X5Selection feeds a set of read-only IsSelected flags, one per selection value, and two
 * commands open offset calibration dialogs for the same axis.
 */
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    internal class DigitalIODsPumpViewModel : AbstractViewModel
    {
        private DigitalOutputEnum digitalOutput1;

        private DigitalOutputEnum digitalOutput2;

        private DigitalIOSelectEnum digitalInput1;

        private DigitalIOSelectEnum digitalInput2;

        private DigitalIOSelectEnum dIOBSelect;

        private DigitalIOSelectEnum dIOASelect;

        private DigitalIOSelectEnum dIOCSelect;

        private X5SelectionEnum x5Selection;

        /// <summary>
        /// Low byte of the packed encoder word, which holds the resolution enum value from 0 to
        /// 255.
        /// </summary>
        private const ushort PULSES_MASK = 0x00FF;

        /// <summary>
        /// Bit 8 of the packed encoder word, set when the electrical-angle option is on; bits 9 to
        /// 15 are covered by neither mask.
        /// </summary>
        private const ushort ELECTRICAL_MASK = 0x0100;

        /// <summary>
        /// Raw packed word as last assigned; the two decoded fields below are recomputed from it
        /// every time the SimEncoderResolution setter runs.
        /// </summary>
        private ushort simEncoderResolution;

        private SimulatedEncoderResolutionEnum simulatedEncoderResolution;

        private bool seElectricalAngle;

        private SimulatedEncoderMarkerEnum simulatedEncoderMarker;

        private ushort digitalInputFilter;

        private AnalogOutputPumpEnum analogOutput1;

        private AnalogOutputPumpEnum analogOutput2;

        private AnalogInputPumpEnum analogInput1;

        private AnalogInputPumpEnum analogInput2;

        private AnalogInputPumpEnum analogInput3;

        private AnalogInputPumpEnum analogInput4;

        /// <summary>
        /// Starts at 0, the same as relOutDisplay's default enum value, so assigning 0 to either
        /// relay property before any other value changes nothing and sends nothing to the
        /// dictionary.
        /// </summary>
        private byte relOut = 0x00;

        private RelOutEnum relOutDisplay;

        private bool isDigitalInputFilterOk;

        private bool isDS;

        private DelegateCommand showsOffsetCalibrationX1X2;
        private DelegateCommand showsOffsetCalibrationX3X4;
        private bool isMarkerPositionAvailable;

        public DigitalOutputEnum DigitalOutput1 {
            set {
                digitalOutput1 = value;  
                UpdateObjectDictionary("DigitalOutput1", value);
                OnPropertyChanged("DigitalOutput1");
            }

            get { return digitalOutput1; }
        }

        public DigitalOutputEnum DigitalOutput2 {
            set 
            {
                digitalOutput2 = value;  
                UpdateObjectDictionary("DigitalOutput2", value);
                OnPropertyChanged("DigitalOutput2");
            }

            get { return digitalOutput2; }
        }

        public DigitalIOSelectEnum DigitalInput1 {
            set 
            {
                digitalInput1 = value;          
                UpdateObjectDictionary("DigitalInput1", value);
                OnPropertyChanged("DigitalInput1");
            }

            get { return digitalInput1; }
        }

        public DigitalIOSelectEnum DigitalInput2 {
            set 
            {
                digitalInput2 = value;
                UpdateObjectDictionary("DigitalInput2", value);
                OnPropertyChanged("DigitalInput2");
            }

            get { return digitalInput2; }
        }

        public DigitalIOSelectEnum DIOBSelect
        {
            set
            {
                dIOBSelect = value;
                UpdateObjectDictionary("DIOBSelect", value);
                OnPropertyChanged("DIOBSelect");
            }

            get { return dIOBSelect; }
        }

        public DigitalIOSelectEnum DIOASelect
        {
            set
            {
                dIOASelect = value;
                UpdateObjectDictionary("DIOASelect", value);
                OnPropertyChanged("DIOASelect");
            }

            get { return dIOASelect; }
        }

        public DigitalIOSelectEnum DIOCSelect
        {
            set
            {
                dIOCSelect = value;
                UpdateObjectDictionary("DIOCSelect", value);
                OnPropertyChanged("DIOCSelect");
            }

            get { return dIOCSelect; }
        }

        public X5SelectionEnum X5Selection
        {
            set
            {
                // Reassigns the same resource string the constructor sets, on every selection
                // change.
                ViewModelName = UIStrings.viewNameDigitalStandardIO;

                x5Selection = value;
                UpdateObjectDictionary("X5Selection", value);
                OnPropertyChanged("X5Selection");
                // These flags are computed from X5Selection and have no setters, so these
                // notifications are the only signal that they changed; a new flag needs its own
                // line here.
                OnPropertyChanged("SimulatedEncoderIsSelected");
                OnPropertyChanged("DigitalIOConfig0IsSelected");
                OnPropertyChanged("DigitalIOConfig1IsSelected");
                OnPropertyChanged("DigitalIOConfig3IsSelected");
                OnPropertyChanged("DigitalIOConfig4IsSelected");
                OnPropertyChanged("DigitalIOConfig5IsSelected");
                OnPropertyChanged("DigitalIOConfig6IsSelected");
                OnPropertyChanged("DigitalIOConfig7IsSelected");
            }

            get {return x5Selection;}
        }

        public ushort SimEncoderResolution {
            set {
               
                simEncoderResolution    = value;
                UpdateObjectDictionary("SimEncoderResolution", simEncoderResolution);
                // Decodes the word: for example, 0x0105 gives resolution enum value 5 and, from
                // bit 8, electrical angle true, while 0x0005 gives 5 and false.
                simulatedEncoderResolution  = (SimulatedEncoderResolutionEnum)(simEncoderResolution & PULSES_MASK);
                seElectricalAngle           = ((simEncoderResolution & ELECTRICAL_MASK) >>8) > 0;

                OnPropertyChanged("SimulatedEncoderResolution");
                OnPropertyChanged("SEElectricalAngle");
            }

            get {
                return simEncoderResolution;
            }
        }

        public SimulatedEncoderResolutionEnum SimulatedEncoderResolution {
            set {

                // Keeps only the current electrical bit, ORs in the new enum value, then goes
                // through SimEncoderResolution so the dictionary write and both decoded fields
                // follow. For example, current 0x0103 and new value 4 give 0x0104; bits 9 to 15 of
                // the old word are dropped.
                SimEncoderResolution = (ushort)((simEncoderResolution & ELECTRICAL_MASK) 
                    | (ushort)value);                
            } 

            get {
                return simulatedEncoderResolution;
            }
        }

        public bool SEElectricalAngle {

            set {

                //Clear electrical bit
                simEncoderResolution = (ushort)(simEncoderResolution & PULSES_MASK);

                // The clear above touches only the field, with no dictionary write, and it also
                // removes bits 9 to 15. Both branches must still assign through the
                // SimEncoderResolution setter; for example, 0x0104 stays 0x0104 with true and
                // becomes 0x0004 with false.
                if (value) {

                    SimEncoderResolution = (ushort)(simEncoderResolution | ELECTRICAL_MASK);                   
                }

                else {

                    // Assigning the cleared value back to itself is what pushes it to the
                    // dictionary and refreshes SEElectricalAngle.
                    SimEncoderResolution = simEncoderResolution;
                }
            }

            get {
                return seElectricalAngle;
            }
        }

        public SimulatedEncoderMarkerEnum SimulatedEncoderMarker {
            set {
                simulatedEncoderMarker = value;
                UpdateObjectDictionary("SimulatedEncoderMarker", simulatedEncoderMarker);
                OnPropertyChanged("SimulatedEncoderMarker");
            }

            get {
                return simulatedEncoderMarker;
            }
        }

        public bool SimulatedEncoderIsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.SIMULATED_ENCODER;
            }
        }

        public bool DigitalIOConfig0IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.RS232_AB_IN_PIN6_RX_PIN7_TX;
            }
        }

        public bool DigitalIOConfig1IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.RS232_A_OUT_B_IN_PIN6_RX_PIN7_RX;
            }
        }

        public bool DigitalIOConfig3IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.SYNC_OUT;
            }
        }

        public bool DigitalIOConfig4IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.CH_ABC_IN;
            }
        }

        public bool DigitalIOConfig5IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.CH_ABC_OUT;
            }
        }

        public bool DigitalIOConfig6IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.CH_A_IN_BC_OUT;
            }
        }

        public bool DigitalIOConfig7IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.CH_A_OUT_BC_IN;
            }
        }

        /// <summary>
        /// Paired with a dictionary entry only when the drive has digitalInputFilter; otherwise it
        /// keeps its default of 0.
        /// </summary>
        public ushort DigitalInputFilter {
            set {
                digitalInputFilter = value;
                UpdateObjectDictionary("DigitalInputFilter", value);
                OnPropertyChanged("DigitalInputFilter");
            }

            get {
                return digitalInputFilter;
            }
        }

        public AnalogOutputPumpEnum AnalogOutput1 {
            set {
                analogOutput1 = value;
                UpdateObjectDictionary("AnalogOutput1", analogOutput1);
                OnPropertyChanged("AnalogOutput1");
            }

            get {
                return analogOutput1;
            }
        }

        public AnalogOutputPumpEnum AnalogOutput2 {
            set
            {
                analogOutput2 = value;
                UpdateObjectDictionary("AnalogOutput2", analogOutput2);
                OnPropertyChanged("AnalogOutput2");
            }

            get {
                return analogOutput2;
            }
        }

        public AnalogInputPumpEnum AnalogInput1 {
            set {
                analogInput1 = value;
                UpdateObjectDictionary("AnalogInput1", analogInput1);
                OnPropertyChanged("AnalogInput1");
            }
            get {
                return analogInput1;
            }
        }

        public AnalogInputPumpEnum AnalogInput2 {
            set {
                analogInput2 = value;
                UpdateObjectDictionary("AnalogInput2", analogInput2);
                OnPropertyChanged("AnalogInput2");
            }

            get {              
                return analogInput2;
            }
        }

        public AnalogInputPumpEnum AnalogInput3 {
            set {
                analogInput3 = value;
                UpdateObjectDictionary("AnalogInput3", analogInput3);
                OnPropertyChanged("AnalogInput3");
            }

            get {
                return analogInput3;
            }
        }

        public AnalogInputPumpEnum AnalogInput4 {
            set {
                analogInput4 = value;
                UpdateObjectDictionary("AnalogInput4", analogInput4);
                OnPropertyChanged("AnalogInput4");
            }

            get {
                return analogInput4;
            }
        }

        /// <summary>
        /// RelOut and RelOutDisplay set each other, and the inequality checks in both setters are
        /// what end the mutual calls. Setting RelOut from 0 to 2 stores 2 and sets RelOutDisplay to
        /// enum value 2, whose call back into RelOut finds 2 already stored and returns. It then
        /// writes 2 to the dictionary and raises RelOut.
        /// </summary>
        public byte RelOut
        {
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

            get
            {
                return relOut;
            }
        }

        /// <summary>
        /// An enum chosen in the view is stored, then forwarded as a byte to RelOut, which writes
        /// the dictionary and raises RelOut; RelOutDisplay is raised last.
        /// </summary>
        public RelOutEnum RelOutDisplay
        {
            set
            {
                if (relOutDisplay != value)
                {
                    relOutDisplay = value;
                    RelOut = (byte)relOutDisplay;
                    OnPropertyChanged("RelOutDisplay");
                }
            }

            get
            {
                return relOutDisplay;
            }
        }

        public bool IsDigitalInputFilterOk
        {
            set
            {
                isDigitalInputFilterOk = value;
                OnPropertyChanged("IsDigitalInputFilterOk");
            }

            get
            {
                return isDigitalInputFilterOk;
            }
        }

        public bool IsDS
        {
            set
            {
                isDS = value;
                OnPropertyChanged("IsDS");
            }
            get
            {
                return isDS;
            }
        }

        /// <summary>
        /// Created once on first read and cached, so every read returns the same command instance.
        /// </summary>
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
        /// Builds a fresh calibration view model for this view model's Axis on every run and passes
        /// it to dialogService.ShowDialog together with this view model.
        /// </summary>
        private void ShowsOffsetCalibrationX1X2Executed()
        {
            CalibrationOffsetPumpX1X2ViewModel viewModel = new CalibrationOffsetPumpX1X2ViewModel(Axis);

            dialogService.ShowDialog<CalibrationOffsetPumpX1X2View>(this, viewModel);
        }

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

        /// <summary>
        /// Same flow as the X1X2 handler, for the X3X4 calibration view and view model.
        /// </summary>
        private void showsOffsetCalibrationX3X4Executed()
        {
            CalibrationOffsetPumpX3X4ViewModel viewModel = new CalibrationOffsetPumpX3X4ViewModel(Axis);

            dialogService.ShowDialog<CalibrationOffsetPumpX3X4View>(this, viewModel);
        }

        /// <summary>
        /// Computed from AccessMode on every read; this class raises no notification for it.
        /// </summary>
        public bool IsAdvancedMode
        {
            get
            {
                return AccessMode == AccessLevel.ADVANCED_LEVEL;
            }
        }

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


        public DigitalIODsPumpViewModel(Valrolor.DriveManager.Model.DriveAxis axis)
            : base(axis)
        {
            ViewModelName = UIStrings.viewNameDigitalStandardIO;

            // Each first string matches the name that property's setter passes to
            // UpdateObjectDictionary.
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

            // Optional entries are checked first, so drives without them get no pairing.
            if (dataService.GetODEntry("digitalInputFilter") != null)
            {
                AddProperty("DigitalInputFilter", "digitalInputFilter");
            }

            // simEncoderPositionMarker is only checked, never paired with a property; its presence
            // only sets IsMarkerPositionAvailable.
            if (dataService.GetODEntry("simEncoderPositionMarker") != null)
            {
                IsMarkerPositionAvailable = true;
            }
            else
            {
                IsMarkerPositionAvailable = false;
            }

            // The relay word is paired only when drive_ok_config exists.
            if (dataService.GetODEntry("drive_ok_config") != null)
            {
                AddProperty("RelOut", "drive_ok_config");
            }

            // IsDS is true only for the PUMP_DS software configuration of this axis.
            if (Axis.SWVersion.Configuration == Valrolor.DriveManager.Model.SoftwareConfiguration.PUMP_DS)
            {
                IsDS = true;
            }
            else
            {
                IsDS = false;
            }

        }
    }
}
