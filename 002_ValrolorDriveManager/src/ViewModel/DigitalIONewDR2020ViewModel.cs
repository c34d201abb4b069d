/*
 * Lets the user assign functions to the digital and analog inputs and outputs of one axis and
 * choose which I/O combination the slot provides. Each assignment property writes its value to the
 * dictionary object registered for it in the constructor. The slot configuration word and
 * IoSelection share state: bits 4 to 7 of the word hold the selection. The IsSelected properties
 * derive from that selection which channels are active, so both setters re-raise their
 * notifications. The constructor decides from the module code whether the first digital output is
 * offered, and a command opens the offset calibration dialog for the same axis.
 */
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    using System;
    using Valrolor.DriveManager.Model;
    using Valrolor.DriveManager.View;
    using Valrolor.DriveManager.Resources;

    /// <summary>
    /// Digital IO view model for Dr20 and Dce
    /// </summary>
    internal class DigitalIONewDR2020ViewModel : AbstractViewModel
    {
        #region private variables
        private DigitalOutputEnum digitalOutput1;
        private DigitalOutputEnum digitalOutput2;
        private DigitalOutputEnum digitalOutput3;
        private DigitalIOSelectEnum digitalInput1;
        private DigitalIOSelectEnum digitalInput2;
        private AnalogOutputEnum analogOutput1;
        private AnalogInputEnum analogInput1;
        /// <summary>
        /// Raw slot configuration word; bits 4 to 7 hold the I/O selection and the low nibble is
        /// carried over when the selection is edited.
        /// </summary>
        private short iOSlotConfiguration;
        /// <summary>
        /// Cached copy of bits 4 to 7 of iOSlotConfiguration, kept in step by both setters.
        /// </summary>
        private IOSelectionEnum ioSelection;
        /// <summary>
        /// Set once in the constructor and the only input of DigitalOut1IsSelected; true hides that
        /// output.
        /// </summary>
        private bool IsBrakePresent;
        /// <summary>
        /// Created on the first read of ShowsOffsetCalibration and reused on later reads.
        /// </summary>
        private DelegateCommand showsOffsetCalibration;
        #endregion private variables

        #region public properties

        /// <summary>
        /// This property returns or sets digital out being used. 
        /// </summary>
        public DigitalOutputEnum DigitalOutput1
        {
            get
            {
                return this.digitalOutput1;
            }
            set
            {
                this.digitalOutput1 = value;
                this.UpdateObjectDictionary("DigitalOutput1", value);
                OnPropertyChanged("DigitalOutput1");
            }
        }

        /// <summary>
        /// This property returns or sets digital out being used. 
        /// </summary>
        public DigitalOutputEnum DigitalOutput2
        {
            get
            {
                return this.digitalOutput2;
            }
            set
            {
                this.digitalOutput2 = value;
                this.UpdateObjectDictionary("DigitalOutput2", value);
                OnPropertyChanged("DigitalOutput2");
            }
        }

        /// <summary>
        /// This property returns or sets digital out being used.
        /// </summary>
        public DigitalOutputEnum DigitalOutput3
        {
            get
            {
                return this.digitalOutput3;
            }
            set
            {
                this.digitalOutput3 = value;
                this.UpdateObjectDictionary("DigitalOutput3", value);
                OnPropertyChanged("DigitalOutput3");
            }
        }

        /// <summary>
        /// This property returns or sets digital in being used. 
        /// </summary>
        public DigitalIOSelectEnum DigitalInput1
        {
            get
            {
                return this.digitalInput1;
            }
            set
            {
                this.digitalInput1 = value;
                this.UpdateObjectDictionary("DigitalInput1", value);
                OnPropertyChanged("DigitalInput1");
            }
        }

        /// <summary>
        /// This property returns or sets digital in being used. 
        /// </summary>
        public DigitalIOSelectEnum DigitalInput2
        {
            get
            {
                return this.digitalInput2;
            }
            set
            {
                this.digitalInput2 = value;
                this.UpdateObjectDictionary("DigitalInput2", value);
                OnPropertyChanged("DigitalInput2");
            }
        }

        /// <summary>
        /// This property returns or sets analog out being used. 
        /// </summary>
        public AnalogOutputEnum AnalogOutput1
        {
            get
            {
                return this.analogOutput1;
            }
            set
            {
                this.analogOutput1 = value;
                this.UpdateObjectDictionary("AnalogOutput1", this.analogOutput1);
                OnPropertyChanged("AnalogOutput1");
            }
        }

        /// <summary>
        /// This property returns or sets analog in being used. 
        /// </summary>
        public AnalogInputEnum AnalogInput1
        {
            get
            {
                return this.analogInput1;
            }
            set
            {
                this.analogInput1 = value;
                this.UpdateObjectDictionary("AnalogInput1", this.analogInput1);
                OnPropertyChanged("AnalogInput1");
            }
        }

        /// <summary>
        /// This property returns or sets digital id being used. 
        /// </summary>
        public short IOSlotConfiguration
        {
            get
            {
                return this.iOSlotConfiguration;
            }
            set
            {
                this.iOSlotConfiguration = value;
                this.UpdateObjectDictionary("IOSlotConfiguration", value);
                // Extracts bits 4 to 7; e.g. a word of 0x35 masks to 0x30 and shifts to 3, the
                // enum member with value 3. Assigning the field rather than the property keeps the
                // IoSelection setter from running again, so nothing is written back.
                this.ioSelection = (IOSelectionEnum)((this.iOSlotConfiguration & 0xF0) >> 4);
                OnPropertyChanged("IoSelection");
                OnPropertyChanged("IoSelection");
                // The selection flags are computed properties, so they are notified whenever the
                // selection they read may have changed.
                OnPropertyChanged("DigitalOut1IsSelected");
                OnPropertyChanged("DigitalOut2IsSelected");
                OnPropertyChanged("DigitalOut3IsSelected");
                OnPropertyChanged("DigitalIn1IsSelected");
                OnPropertyChanged("DigitalIn2IsSelected");
                OnPropertyChanged("AnalogOutIsSelected");
            }
        }

        // Binding to I/O Selected radio button group.
        /// <summary>
        /// This property returns or sets io selection option. 
        /// </summary>
        public IOSelectionEnum IoSelection
        {
            get
            {
                return this.ioSelection;
            }
            set
            {
                // Sets the view name to the same string the constructor uses.
                ViewModelName = UIStrings.viewNameDigitalStandardIO;
                this.ioSelection = value;

                // When this condition is false only the cached selection changes and nothing
                // reaches the dictionary.
                if (this.writeEnabled)
                {
                    // Keeps only the low nibble and adds the selection shifted into bits 4 to 7;
                    // e.g. word 0x25 with selection 3 gives 0x05 + 0x30 = 0x35. Going through the
                    // IOSlotConfiguration setter writes the word and re-derives the same selection
                    // from it.
                    this.IOSlotConfiguration = (short)((this.IOSlotConfiguration & 0xF) + ((short)((int)value << 4)));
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
        /// This propert returns if Digital out1 is selected.
        /// </summary>
        public bool DigitalOut1IsSelected
        {
            get
            {
                // Depends only on the brake flag fixed in the constructor, not on IoSelection, so
                // changing the selection never changes it.
                return !this.IsBrakePresent;
            }
        }

        /// <summary>
        /// This propert returns if Digital out2 is selected.
        /// </summary>
        public bool DigitalOut2IsSelected
        {
            get
            {
                // Output 2 is offered for three selections. With DIGOUTPUT2, outputs 2 and 3 are
                // both active; with DIGINPUT1_DIGOUTPUT1 it pairs with input 2; with
                // DIGOUTPUT1_AUXOUT1 it pairs with the analog output.
                return this.IoSelection == IOSelectionEnum.DIGINPUT1_DIGOUTPUT1 ||
                        this.IoSelection == IOSelectionEnum.DIGOUTPUT2 ||
                        this.IoSelection == IOSelectionEnum.DIGOUTPUT1_AUXOUT1;
            }
        }

        /// <summary>
        /// This propert returns if Digital out3 is selected.
        /// </summary>
        public bool DigitalOut3IsSelected
        {
            get
            {
                return this.IoSelection == IOSelectionEnum.DIGOUTPUT2;
            }
        }

        /// <summary>
        /// This propert returns if Digital in1 is selected.
        /// </summary>
        public bool DigitalIn1IsSelected
        {
            get
            {
                // default(IOSelectionEnum) is the member with value 0, i.e. a slot word whose bits
                // 4 to 7 are clear; that selection enables both digital inputs.
                return this.IoSelection == default(IOSelectionEnum) ||
                        this.IoSelection == IOSelectionEnum.DIGINPUT1_AUXOUT1;
            }
        }

        /// <summary>
        /// This propert returns if Digital in2 is selected.
        /// </summary>
        public bool DigitalIn2IsSelected
        {
            get
            {
                return this.IoSelection == default(IOSelectionEnum) ||
                        this.IoSelection == IOSelectionEnum.DIGINPUT1_DIGOUTPUT1;
            }
        }

        /// <summary>
        /// This propert returns if Analog out is selected.
        /// </summary>
        public bool AnalogOutIsSelected
        {
            get
            {
                // The analog output is active only for the two selections whose names end in
                // AUXOUT1, each shared with one digital channel.
                return this.IoSelection == IOSelectionEnum.DIGINPUT1_AUXOUT1 ||
                        this.IoSelection == IOSelectionEnum.DIGOUTPUT1_AUXOUT1;
            }
        }

        public ICommand ShowsOffsetCalibration
        {
            get
            {
                // Builds the command only once, so every binding receives the same instance.
                if (null == this.showsOffsetCalibration)
                {
                    this.showsOffsetCalibration = new DelegateCommand(this.ShowsOffsetCalibrationExecuted);
                }

                return this.showsOffsetCalibration;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the DigitalIONEWDR2020ViewModel class.
        /// </summary>
        /// <param name="axis">Gets the drive Axis object</param>
        public DigitalIONewDR2020ViewModel(DriveAxis axis)
            : base(axis)
        {
            this.ViewModelName = UIStrings.viewNameDigitalStandardIO;
            // Each AddProperty pairs the literal a setter passes to UpdateObjectDictionary with a
            // dictionary object name; both must change together on a rename.
            this.AddProperty("IOSlotConfiguration", "IO_SlotConfig");
            this.AddProperty("DigitalOutput1", "DO03_select");
            this.AddProperty("DigitalOutput2", "DO04_select");
            this.AddProperty("DigitalOutput3", "DO05_select");
            this.AddProperty("DigitalInput1", "DI01_select");
            this.AddProperty("DigitalInput2", "DI02_select");
            this.AddProperty("AnalogOutput1", "aux3_out_select");
            this.AddProperty("AnalogInput1", "aux1_in_select");
            // Without a module_code object in the dictionary, the first digital output is hidden.
            if (axis.OD.findObject("module_code") != null)
            {
                try
                {
                    // The characters at indexes 8 and 9 of the code must be '0' and '3' for the
                    // first digital output to be offered; any other pair hides it.
                    char[] position_Slot = ((string)dataService.ReadUpdated("module_code")).ToCharArray();
                    if (position_Slot[8] == '0' && position_Slot[9] == '3')
                    {
                        // SBC is selected in Card Configuration. Go with DO1 Digital IO Selection.
                        this.IsBrakePresent = false;
                    }
                    else
                    {
                        // SBC is not selected in Card Configuration. Don't go with DO1 Digital IO Selection.
                        this.IsBrakePresent = true;
                    }
                }
                catch (Exception)
                {
                    // Remove the Digital IO 1. Since SBC is not availble.
                    this.IsBrakePresent = true;
                }
            }
            else
            {
                // When Module Code is not availble in D20
                this.IsBrakePresent = true;
            }
        }
        #endregion constructor

        /// <summary>
        /// Runs when the command fires: builds a calibration view model for the same axis and
        /// passes it to the dialog service, with this view model as the first argument.
        /// </summary>
        private void ShowsOffsetCalibrationExecuted()
        {
            CalibrationOffsetViewModel vCalibrationOffsetView = new CalibrationOffsetViewModel(this.Axis);
            this.dialogService.ShowDialog<CalibrationOffsetView>(this, vCalibrationOffsetView);
        }
    }
}
