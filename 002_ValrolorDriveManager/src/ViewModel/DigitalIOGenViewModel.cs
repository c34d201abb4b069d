/*
 * Presents the drive's I/O configuration as one selectable value per output, input, digital I/O
 * pin, slot configuration and simulated-encoder setting. Each setter stores the choice, passes the
 * property name and value to UpdateObjectDictionary, and raises the change notification. The
 * constructor pairs every property name with its object-dictionary entry name through AddProperty.
 * Changing X5Selection also re-announces a group of selection-flag names so that bindings
 * depending on the slot configuration refresh. A command opens the offset calibration dialog for
 * the same axis.
 */
using System;
using System.Windows.Input;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    class DigitalIOGenViewModel : AbstractViewModel
    {
        /// <summary>
        /// Each backing field holds the last value assigned through its property; the getters
        /// return these fields and do not read from the drive.
        /// </summary>
        private DigitalOutputEnum digitalOutput1;
        private DigitalOutputEnum digitalOutput2;
        private DigitalIOSelectEnum digitalInput1;
        private DigitalIOSelectEnum digitalInput2;
        private DigitalIOSelectEnum dIOBSelect;
        private DigitalIOSelectEnum dIOASelect;
        private DigitalIOSelectEnum dIOCSelect;
        private X5SelectionEnum x5Selection;
        private SimulatedEncoderResolutionEnum simulatedEncoderResolution;
        private SimulatedEncoderMarkerEnum simulatedEncoderMarker;
        
        private AnalogOutputEnum analogOutput1;
        private AnalogOutputEnum analogOutput2;
        private AnalogInputEnum analogInput2;
        private AnalogInputEnum analogInput1;

        /// <summary>
        /// Created on first read of ShowsOffsetCalibration and kept for later reads.
        /// </summary>
        private DelegateCommand showsOffsetCalibration;

        /// <summary>
        /// Every assignment, including one that repeats the current value, goes to
        /// UpdateObjectDictionary before the notification. The field is set first, so the getter
        /// already returns the new value during both calls.
        /// </summary>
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
        /// Same store, dictionary update and notify order; the constructor registers it against
        /// DI01_select, and DigitalInput2 against DI02_select.
        /// </summary>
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
        /// The three digital I/O pin selections use the same enum type as the two digital inputs
        /// and follow the same setter order.
        /// </summary>
        public DigitalIOSelectEnum DIOBSelect
        {
            get
            {                
                    return dIOBSelect;              
            }
            set
            {
                dIOBSelect = value;
                UpdateObjectDictionary("DIOBSelect", value);
                OnPropertyChanged("DIOBSelect");
            }
        }
        public DigitalIOSelectEnum DIOASelect
        {
            get
            {                
                    return dIOASelect;               
            }
            set
            {
                dIOASelect = value;
                UpdateObjectDictionary("DIOASelect", value);
                OnPropertyChanged("DIOASelect");
            }
        }
        public DigitalIOSelectEnum DIOCSelect
        {
            get
            {                
                    return dIOCSelect;                
            }
            set
            {
                dIOCSelect = value;
                UpdateObjectDictionary("DIOCSelect", value);
                OnPropertyChanged("DIOCSelect");
            }
        }


        /// <summary>
        /// Besides the usual store and dictionary update, the setter resets ViewModelName to the
        /// standard digital I/O name. It also raises notifications for SimulatedEncoderIsSelected
        /// and the DigitalIOConfig…IsSelected names, so bindings on those flags re-read whenever
        /// the slot configuration changes.
        /// </summary>
        public X5SelectionEnum X5Selection
        {
            get
            {
              
                    return x5Selection;              
            }
            set
            {
                ViewModelName = UIStrings.viewNameDigitalStandardIO;
                x5Selection = value;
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
        /// The simulated-encoder setters pass the backing field instead of value to
        /// UpdateObjectDictionary; after the assignment the two are equal.
        /// </summary>
        public SimulatedEncoderResolutionEnum SimulatedEncoderResolution
        {
            get
            {                 
                    return simulatedEncoderResolution;                
            }
            set
            {
                simulatedEncoderResolution = value;
                UpdateObjectDictionary("SimulatedEncoderResolution", simulatedEncoderResolution);
                OnPropertyChanged("SimulatedEncoderResolution");
            }
        }
        public SimulatedEncoderMarkerEnum SimulatedEncoderMarker
        {
            get
            {
                   return simulatedEncoderMarker;               
            }
            set
            {
                simulatedEncoderMarker = value;
                UpdateObjectDictionary("SimulatedEncoderMarker", simulatedEncoderMarker);
                OnPropertyChanged("SimulatedEncoderMarker");
            }
        }

        /// <summary>
        /// The analog output and input selections keep the same pattern and are registered against
        /// the aux1/aux2 out_select and in_select entries.
        /// </summary>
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
        public AnalogOutputEnum AnalogOutput2
        {
            get
            {                 
                    return analogOutput2;
                
            }
            set
            {
                analogOutput2 = value;
                UpdateObjectDictionary("AnalogOutput2", analogOutput2);
                OnPropertyChanged("AnalogOutput2");
            }
        }
        public AnalogInputEnum AnalogInput2
        {
            get
            {                 
                    return analogInput2;                
            }
            set
            {
                analogInput2 = value;
                UpdateObjectDictionary("AnalogInput2", analogInput2);
                OnPropertyChanged("AnalogInput2");
            }
        }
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

        /// <summary>
        /// Builds a CalibrationOffsetViewModel for this view model's Axis. It then asks the dialog
        /// service to show CalibrationOffsetGenView as a dialog, passing this view model and the
        /// new one.
        /// </summary>
        private void ShowsOffsetCalibrationExecuted()
        {
            CalibrationOffsetViewModel calibrationOffsetViewModel =
                new CalibrationOffsetViewModel(Axis);
            dialogService.ShowDialog<CalibrationOffsetGenView>(this, calibrationOffsetViewModel);
        }

        /// <summary>
        /// Evaluated on every read from the base AccessMode; nothing here raises a change
        /// notification when AccessMode changes.
        /// </summary>
        public Boolean IsAdvancedMode
        {
            get
            {
                return AccessMode == AccessLevel.ADVANCED_LEVEL;
            }
        }

        /// <summary>
        /// Passes the axis to the base constructor and sets the view name. It then registers each
        /// property with its entry name, starting with X5Selection against IO_SlotConfig.
        /// </summary>
        public DigitalIOGenViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = UIStrings.viewNameDigitalStandardIO;

            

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
    }
}
