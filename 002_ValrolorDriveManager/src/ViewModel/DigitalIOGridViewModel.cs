/*
 * Holds the drive's I/O function choices for a grid layout, with one property per output, input,
 * digital I/O pin, slot configuration and simulated-encoder setting. Each setter saves the value,
 * hands the name and value to UpdateObjectDictionary, and then notifies. The constructor links
 * every property name to its object-dictionary entry through AddProperty. A change of X5Selection
 * also re-announces the selection-flag names so their bindings refresh. The calibration command
 * opens the grid variant of the offset calibration view for the same axis.
 */
using System;
using System.Windows.Input;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    class DigitalIOGridViewModel : AbstractViewModel
    {
        /// <summary>
        /// Each backing field keeps the value last assigned through its property; getters return it
        /// without reading from the drive.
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
        /// Filled on the first read of ShowsOffsetCalibration and reused afterwards.
        /// </summary>
        private DelegateCommand showsOffsetCalibration;
        /// <summary>
        /// Each set, even one repeating the current value, reaches UpdateObjectDictionary. The
        /// field is written before that call and before the notification, so the getter returns the
        /// new value during both.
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
        /// Digital inputs follow the same order of store, update and notify, registered against
        /// DI01_select and DI02_select.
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
        /// The DIOA, DIOB and DIOC pin selections share DigitalIOSelectEnum with the digital inputs
        /// and use the same setter order.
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
        /// In addition to storing and updating, the setter resets ViewModelName to the standard
        /// digital I/O view name. It then raises notifications for SimulatedEncoderIsSelected and
        /// each DigitalIOConfig…IsSelected name, so bindings on those flags refresh after every
        /// slot configuration change.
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
        /// The simulated-encoder setters hand the backing field, not value, to
        /// UpdateObjectDictionary; both hold the same value at that point.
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
        /// Analog outputs and inputs use the same store, update and notify order, registered
        /// against the aux1/aux2 out_select and in_select entries.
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
        /// Creates a CalibrationOffsetViewModel for this view model's Axis. It then has the dialog
        /// service show CalibrationOffsetGridView as a dialog, giving it this view model and the
        /// new one.
        /// </summary>
        private void ShowsOffsetCalibrationExecuted()
        {
            CalibrationOffsetViewModel calibrationOffsetViewModel =
                new CalibrationOffsetViewModel(Axis);
            dialogService.ShowDialog<CalibrationOffsetGridView>(this, calibrationOffsetViewModel);
        }

        /// <summary>
        /// Recomputed from the base AccessMode on every read; no notification for this name is
        /// raised here when the access level changes.
        /// </summary>
        public Boolean IsAdvancedMode
        {
            get
            {
                return AccessMode == AccessLevel.ADVANCED_LEVEL;
            }
        }

        /// <summary>
        /// Hands the axis to the base constructor and sets the view name. It then registers each
        /// property with its object-dictionary entry name, with X5Selection against IO_SlotConfig
        /// first.
        /// </summary>
        public DigitalIOGridViewModel(DriveAxis axis) : base(axis)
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
