/*
 * Exposes a drive axis's I/O configuration to a WPF settings view as bindable properties, each
 * backed by a field and mapped in the constructor to an object dictionary entry name. Every
 * configurable setter stores the value, passes it to UpdateObjectDictionary under its property
 * name, and raises PropertyChanged for itself and for any read-only flag derived from it. The
 * simulated encoder word is split into a pulses byte and an electrical-angle bit, and the two
 * split properties write back through the whole word. The constructor decides whether the digital
 * input filter and marker position are offered, using object dictionary lookups and the drive's
 * software version. Four lazily created commands open dialogs for the same axis.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using System;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Relies on AbstractViewModel for Axis, dialogService, AccessMode, ViewModelName, AddProperty
    /// and UpdateObjectDictionary; the dialog view models built by the commands receive this view
    /// model's Axis.
    /// </summary>
    internal class DigitalIOViewModel : AbstractViewModel
    {
        #region Fields

        /// <summary>
        /// Each of these selection fields is written only by the property of the same name.
        /// </summary>
        private DigitalOutputEnum digitalOutput1;
        private DigitalOutputEnum digitalOutput2;
        private DigitalIOSelectEnum digitalInput1;
        private DigitalIOSelectEnum digitalInput2;
        private DigitalIOSelectEnum dIOBSelect;
        private DigitalIOSelectEnum dIOASelect;
        private DigitalIOSelectEnum dIOCSelect;
        private X5SelectionEnum x5Selection;

        /// <summary>
        /// Bits 0-7 of the simulated encoder word hold the resolution selection and bit 8 holds the
        /// electrical-angle flag; bits 9-15 belong to neither mask.
        /// </summary>
        private const ushort PULSES_MASK = 0xFF;
        private const ushort ELECTRICAL_MASK = 0x0100;
        /// <summary>
        /// The raw word passed to UpdateObjectDictionary; the two fields below are derived from it
        /// in the SimEncoderResolution setter and are never assigned on their own.
        /// </summary>
        private ushort simEncoderResolution;
        private SimulatedEncoderResolutionEnum simulatedEncoderResolution;
        private bool seElectricalAngle;
        private SimulatedEncoderMarkerEnum simulatedEncoderMarker;
        private ushort digitalInputFilter;

        private AnalogOutputEnum analogOutput1;
        private AnalogOutputEnum analogOutput2;
        private AnalogInputEnum analogInput2;
        private AnalogInputEnum analogInput1;
        /// <summary>
        /// Set in the constructor from the configuration and firmware version check.
        /// </summary>
        private bool isDigitalInputFilterOk;

        /// <summary>
        /// Command instances are created on the first get of their properties and then reused.
        /// </summary>
        private DelegateCommand showsOffsetCalibration;
        private DelegateCommand showsAuxPositionConfiguration;
        private DelegateCommand showDigOutTemperatureConfiguration;
        private DelegateCommand showsMarkerSetting;
        private bool isMarkerPositionAvailable;
        #endregion

        #region Properties
        /// <summary>
        /// Selected Output for Steering Unit Digital Output Signal 0-4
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
                // The key passed to UpdateObjectDictionary is the property name registered by
                // AddProperty in the constructor, so the two strings must stay matching.
                UpdateObjectDictionary("DigitalOutput1", value);
                OnPropertyChanged("DigitalOutput1");
                // IsDigTemperatureSelected reads both digital outputs, so either output setter has
                // to announce it.
                OnPropertyChanged("IsDigTemperatureSelected");
            }
        }

        /// <summary>
        /// Selected Output for Steering Unit Digital Output Signal 0-5
        /// </summary>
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
                OnPropertyChanged("IsDigTemperatureSelected");
            }
        }

        /// <summary>
        /// Selected Output for Steering Unit Digital Input Signal 0-0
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

        /// <summary>
        /// Selected Output for Steering Unit Digital Input Signal 0-1
        /// </summary>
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
        /// Selects X5 ports function on the interface connector.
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

        /// <summary>
        /// Selects X5 ports function on the interface connector.
        /// </summary>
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

        /// <summary>
        /// Selects X5 ports function on the interface connector.
        /// </summary>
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
        /// Selects X5 ports function on the interface connector.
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
                // Each of these flags compares X5Selection with one enum member, so any of them
                // may change when it does; a selection matching none of them leaves every flag
                // false.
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
        /// Complete Simulated Encoder resolution word.  This word includes both the
        /// Simulated Encoder Resolution and the Simulated Encoder Electrical Angle
        /// fields.
        /// </summary>
        public ushort SimEncoderResolution
        {
            get
            {
                return simEncoderResolution;
            }
            set
            {
                simEncoderResolution = value;
                // The full word, bits 9-15 included, is written before the split values are
                // recomputed.
                UpdateObjectDictionary("SimEncoderResolution", simEncoderResolution);
                // Example: 0x0105 gives a resolution of (SimulatedEncoderResolutionEnum)0x05 and
                // SEElectricalAngle true; 0x0005 gives the same resolution with the flag false.
                simulatedEncoderResolution = (SimulatedEncoderResolutionEnum)(simEncoderResolution & PULSES_MASK);
                seElectricalAngle = ((simEncoderResolution & ELECTRICAL_MASK) != 0);
                // The derived fields are assigned directly rather than through their setters, so
                // no write loops back into this setter.
                OnPropertyChanged("SimulatedEncoderResolution");
                OnPropertyChanged("SEElectricalAngle");
            }
        }

        /// <summary>
        /// Pulses per revolution - when enabled.
        /// </summary>
        public SimulatedEncoderResolutionEnum SimulatedEncoderResolution
        {
            get
            {
                return simulatedEncoderResolution;
            }
            set
            {
                // Keeps only bit 8 of the current word and ORs in the new selection, so bits 9-15
                // are dropped; for example word 0x0105 and new value 0x03 yield 0x0103. Going
                // through SimEncoderResolution writes the dictionary and refreshes both derived
                // values.
                SimEncoderResolution = (ushort)((simEncoderResolution & ELECTRICAL_MASK) | (ushort)value);
            }
        }

        /// <summary>
        /// Boolean value of Simulated Encoder electrical angle
        /// </summary>
        public bool SEElectricalAngle
        {
            get
            {
                return seElectricalAngle;
            }
            set
            {
                // Clears bit 8 and bits 9-15 in the field first, leaving only the pulses byte; for
                // example 0x0105 becomes 0x0005.
                simEncoderResolution = (ushort)(simEncoderResolution & PULSES_MASK);
                if (value == true)
                {
                    // Setting true adds bit 8 back, so 0x0005 becomes 0x0105, and the setter call
                    // writes the dictionary and raises the notifications.
                    SimEncoderResolution = (ushort)(simEncoderResolution | ELECTRICAL_MASK);
                }
                else
                {
                    // The cleared word still goes through the setter for false, so the dictionary
                    // write and the recomputed seElectricalAngle happen in this case too.
                    SimEncoderResolution = simEncoderResolution;
                }
            }
        }

        /// <summary>
        /// Simulated Encoder Marker output pulse position in degrees mechanical angle
        /// </summary>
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
        /// Boolean property of X5Selection - Simulated Encoder.
        /// </summary>
        public bool SimulatedEncoderIsSelected
        {
            get
            {
                // Has no setter of its own; it is announced by the X5Selection setter.
                return X5Selection == X5SelectionEnum.SIMULATED_ENCODER;
            }
        }

        /// <summary>
        /// Boolean property of X5Selection - RS232 AB in Pin6 RX Pin7 TX.
        /// </summary>
        public bool DigitalIOConfig0IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.RS232_AB_IN_PIN6_RX_PIN7_TX;
            }
        }

        /// <summary>
        /// Boolean property of X5Selection - RS232 A out B in Pin6 RX Pin7 RX.
        /// </summary>
        public bool DigitalIOConfig1IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.RS232_A_OUT_B_IN_PIN6_RX_PIN7_RX;
            }
        }

        /// <summary>
        /// Boolean property of X5Selection - Sync out.
        /// </summary>
        public bool DigitalIOConfig3IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.SYNC_OUT;
            }
        }

        /// <summary>
        /// Boolean property of X5Selection - CH ABC IN.
        /// </summary>
        public bool DigitalIOConfig4IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.CH_ABC_IN;
            }
        }

        /// <summary>
        /// Boolean property of X5Selection - CH ABC OUT.
        /// </summary>
        public bool DigitalIOConfig5IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.CH_ABC_OUT;
            }
        }

        /// <summary>
        /// Boolean property of X5Selection - CH_A_IN_BC_OUT.
        /// </summary>
        public bool DigitalIOConfig6IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.CH_A_IN_BC_OUT;
            }
        }

        /// <summary>
        /// Boolean property of X5Selection - CH_BC_IN_A_OUT.
        /// </summary>
        public bool DigitalIOConfig7IsSelected
        {
            get
            {
                return X5Selection == X5SelectionEnum.CH_A_OUT_BC_IN;
            }
        }

        /// <summary>
        /// Filter time needed to consider valid the detected level
        /// </summary>
        public ushort DigitalInputFilter
        {
            // AddProperty for this property runs only when the digitalInputFilter entry exists,
            // but the setter calls UpdateObjectDictionary in every case.
            get => digitalInputFilter;
            set
            {
                digitalInputFilter = value;
                UpdateObjectDictionary("DigitalInputFilter", value);
                OnPropertyChanged("DigitalInputFilter");
            }
        }
        
        #region Analog Properties

        /// <summary>
        /// Selected Output for Steering Unit Analog Output Signal 1-0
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
                // IsAuxPositionSelected reads both analog outputs, so either output setter has to
                // announce it.
                OnPropertyChanged("IsAuxPositionSelected");
            }
        }

        /// <summary>
        /// Selected Output for Steering Unit Analog Output Signal 1-1
        /// </summary>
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
                OnPropertyChanged("IsAuxPositionSelected");
            }
        }

        /// <summary>
        /// Selected Output for Steering Unit Analog Input Signal 0-1
        /// </summary>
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

        /// <summary>
        /// Selected Output for Steering Unit Analog Input Signal 0-0
        /// </summary>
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
        /// Decides whether Digital Input filter can be exposed in this firmware version
        /// </summary>
        public bool IsDigitalInputFilterOk
        {
            get
            {
                return isDigitalInputFilterOk;
            }
            set
            {
                isDigitalInputFilterOk = value;
                OnPropertyChanged("IsDigitalInputFilterOk");
            }
        }
        #endregion
        #endregion

        #region Commands
        public ICommand ShowsOffsetCalibration
        {
            get
            {
                // Built on the first get and cached, so every binding receives the same command
                // instance.
                if (showsOffsetCalibration == null)
                {
                    showsOffsetCalibration = new DelegateCommand(ShowsOffsetCalibrationExecuted);
                }
                return showsOffsetCalibration;
            }
        }
        private void ShowsOffsetCalibrationExecuted()
        {
            // Each execution builds a fresh dialog view model over the same Axis and passes this
            // view model together with it to dialogService.ShowDialog.
            CalibrationOffsetViewModel offsetCalibrationViewModel = new CalibrationOffsetViewModel(this.Axis);
            dialogService.ShowDialog<CalibrationOffsetView>(this, offsetCalibrationViewModel);
        }

        public ICommand ShowsAuxPositionConfiguration
        {
            get
            {
                if (showsAuxPositionConfiguration == null)
                {
                    // Same lazy pattern as ShowsOffsetCalibration.
                    showsAuxPositionConfiguration = new DelegateCommand(ShowsAuxPositionConfigurationExecuted);
                }
                return showsAuxPositionConfiguration;
            }
        }

        private void ShowsAuxPositionConfigurationExecuted()
        {
            // Same pattern as the offset calibration handler, opening AuxOutPositionSetView.
            AuxOutPositionSetViewModel auxPosConfigurationViewModel = new AuxOutPositionSetViewModel(this.Axis);
            dialogService.ShowDialog<AuxOutPositionSetView>(this, auxPosConfigurationViewModel);
        }

        public ICommand ShowDigOutTemperatureConfiguration
        {
            get
            {
                if (showDigOutTemperatureConfiguration == null)
                {
                    // Same lazy pattern as ShowsOffsetCalibration.
                    showDigOutTemperatureConfiguration = new DelegateCommand(ShowDigOutTemperatureConfigurationExecuted);
                }
                return showDigOutTemperatureConfiguration;
            }
        }

        private void ShowDigOutTemperatureConfigurationExecuted()
        {
            // Same pattern as the offset calibration handler, opening DigitalOutTemperatureView.
            DigitalOutTemperatureViewModel digOutTemperatureConfigurationViewModel = new DigitalOutTemperatureViewModel(this.Axis);
            dialogService.ShowDialog<DigitalOutTemperatureView>(this, digOutTemperatureConfigurationViewModel);
        }

        public ICommand ShowsMarkerSetting
        {
            get
            {
                if (showsMarkerSetting == null)
                {
                    // The property and its handler carry different names; the handler opens
                    // MarkerPositionView.
                    showsMarkerSetting = new DelegateCommand(ShowMarkerPositionExecuted);
                }
                return showsMarkerSetting;
            }
        }

        private void ShowMarkerPositionExecuted()
        {
            // Same pattern as the offset calibration handler, with a fresh MarkerPositionViewModel
            // on each execution.
            MarkerPositionViewModel markerPosSelection = new MarkerPositionViewModel(this.Axis);
            dialogService.ShowDialog<MarkerPositionView>(this, markerPosSelection);
        }
        #endregion

        #region Constructors

        public DigitalIOViewModel (DriveAxis axis) : base(axis)
        {
            // The X5Selection setter assigns this same resource string again.
            ViewModelName = UIStrings.viewNameDigitalStandardIO;

            // Registers each bindable property with the object dictionary entry name it maps to;
            // the first argument must match the name the setter passes to UpdateObjectDictionary.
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
            AddProperty("SimEncoderResolution", "simEncoderResolution");
            AddProperty("SimulatedEncoderMarker", "simEncoderMarker");

            // The filter property is registered only when this lookup returns non-null, so a
            // dictionary without the entry leaves it unmapped.
            var odEntry = dataService.GetODEntry("digitalInputFilter");
            if(odEntry != null)
            {
                AddProperty("DigitalInputFilter", "digitalInputFilter");
            }

            // Records whether the simEncoderPositionMarker lookup returned non-null; assigning
            // through the property raises PropertyChanged.
            var markerPos = dataService.GetODEntry("simEncoderPositionMarker");
            if (markerPos != null)
            {
                IsMarkerPositionAvailable = true;
            }
            else
            {
                IsMarkerPositionAvailable = false;
            }

            // The drive version is rebuilt from its major, minor and revision parts, so only those
            // three parts enter the comparison with 1.0.7.
            SoftwareVersion digitalInputVersion = new SoftwareVersion(1, 0, 7);
            SoftwareVersion driveVersion = new SoftwareVersion(axis.SWVersion.MajorVersion, axis.SWVersion.MinorVersion, axis.SWVersion.Revision);

            // DR2020 and DI2020 configurations never get the filter, whatever their version. Other
            // configurations need a version of at least 1.0.7 by SoftwareVersion's >= operator:
            // 1.0.6 gives false and 1.0.7 gives true. This check does not depend on the
            // digitalInputFilter lookup above.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 || axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
            {
                IsDigitalInputFilterOk = false;
            }
            else
            {
                if (driveVersion >= digitalInputVersion)
                {
                    IsDigitalInputFilterOk = true;
                }
                else
                {
                    IsDigitalInputFilterOk = false;
                }
            }
        }

        #endregion

        #region Partial Class

        /// <summary>
        /// IO Aux Position Set dialog uses this bool.
        /// </summary>
        public bool IsAuxPositionSelected
        {
            get
            {
                // True when either analog output is SPD_TEST; announced by the AnalogOutput1 and
                // AnalogOutput2 setters.
                return AnalogOutput1 == AnalogOutputEnum.SPD_TEST || AnalogOutput2 == AnalogOutputEnum.SPD_TEST;
            }

        }

        /// <summary>
        /// DigOut Temeperature Config uses this.
        /// </summary>
        public bool IsDigTemperatureSelected
        {
            get
            {
                // True when either digital output is TURBINE_STATUS; announced by the
                // DigitalOutput1 and DigitalOutput2 setters.
                return DigitalOutput1 == DigitalOutputEnum.TURBINE_STATUS || DigitalOutput2 == DigitalOutputEnum.TURBINE_STATUS;
            }
        }

        public bool IsAdvancedMode
        {
          get
            {
              // Reads AccessMode on each get; no setter in this class raises a notification for
              // it.
              return AccessMode == AccessLevel.ADVANCED_LEVEL;
            }
        }

        public bool IsMarkerPositionAvailable
        {
            get => isMarkerPositionAvailable;
            set
            {
                isMarkerPositionAvailable = value;
                OnPropertyChanged("IsMarkerPositionAvailable");
            }
        }

        #endregion

    }

}
