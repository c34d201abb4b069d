/*
 * Drives an operating-mode screen for a single drive axis by mirroring drive objects as bindable
 * properties. Most setters keep a local copy, notify bindings and pass the value to
 * UpdateObjectDictionary. Some properties are linked: StartGen with IsStartEnabled, ManualControl
 * with IsManualMode, maximum torque with braking torque, and the wind threshold with its display
 * form and scale factor, where updateNewValuesToHardware selects the direction of conversion.
 * Commands set the start value to 0, 1 or 2 while connected. Refresh and reload pass on to an
 * optional child view model and to a power-curve view model owned here, which a separate command
 * opens as a dialog.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View.OperationModes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    class WindGenMode1ViewModel : AbstractViewModel
    {
        #region Private Fields

        /// <summary>
        /// Built once in the constructor; the refresh methods and the dialog command share this
        /// single instance.
        /// </summary>
        private readonly PowerCurveViewModel powerCurveViewModel;

        /// <summary>
        /// Optional child; the refresh methods call it only when it is not null.
        /// </summary>
        private AbstractViewModel activeViewModel;
        private Control activeItem;

        private DriveStatusWindGenEnum driveState;
        /// <summary>
        /// Mask for bits 15 and 8 of the status word; a result equal to the whole mask is mapped to
        /// ERROR.
        /// </summary>
        private const ushort FSM_MASK = 0x8100;
        private PositionVelocityFeedbackEnum velocityFeedback;
        private bool isSensorless;

        /// <summary>
        /// High byte selects the velocity feedback source; the low byte is not read here.
        /// </summary>
        private ushort selectionCode;

        private byte direction;

        private float windMinSpeed;
        private float windMaxSpeed;
        private float rateLimit1;
        private float rateLimit2;
        private float powerThreeshold1;
        private float powerThreeshold2;
        private float powerThreeshold3;
        private float overTime;
        private float nominalTime;
        private float kpOverPower;
        private float tiOverPower;
        private float jTurbina;
        private byte startGen;
        private float constantPower;
        private uint ratedCurrent;
        private ushort maximumTorqueCiA402;
        private double brakingTorque;

        private byte manualControl;
        private bool isManualMode;
        private bool isStartEnabled;
        /// <summary>
        /// Initialised to true, which keeps DisableCommand unavailable until it is set to false.
        /// </summary>
        private bool isGenEnable = true;
        private float windSpeedThreeshold;
        private float voltPerMtPerSec;
        /// <summary>
        /// User-facing wind speed; windSpeedThreeshold is this multiplied by voltPerMtPerSec.
        /// </summary>
        private float windSpeedThreesholdDisplay;
        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Registers every property with its drive object name before the power-curve view model is
        /// built.
        /// </summary>
        public WindGenMode1ViewModel(DriveAxis axis) : base(axis)
        {
            ViewModelName = UIStrings.ViewModelWindGenMode;

            AddProperty("Direction", "direction");
            AddProperty("WindMinSpeed", "gen_speed1");
            AddProperty("WindMaxSpeed", "gen_speed2");
            AddProperty("JTurbina", "JTurbina");
            AddProperty("RateLimit1", "rate_limit1");
            AddProperty("RateLimit2", "rate_limit2");
            AddProperty("PowerThreeshold1", "power_thresold1");
            AddProperty("PowerThreeshold2", "power_thresold2");
            AddProperty("PowerThreeshold3", "power_thresold3");
            AddProperty("OverTime", "OverTime");
            AddProperty("NominalTime", "NominalTime");
            // The dedicated over-power objects are used from revision 5, or when vel_kp_over
            // already exists; otherwise KpOverPower and TiOverPower map to vel_kp and vel_ki.
            if (axis.SWVersion.Revision >= 5 || ObjectExists("vel_kp_over"))
            {
                AddProperty("KpOverPower", "vel_kp_over");
                AddProperty("TiOverPower", "vel_Ti_over");
            }
            else
            {
                AddProperty("KpOverPower", "vel_kp");
                AddProperty("TiOverPower", "vel_ki");
            }
            AddProperty("ConstantPower", "cost_power");
            // The start value that EnableCommand, DisableCommand and EnableCommand2 write.
            AddProperty("StartGen", "AVVIA");
            AddProperty("DriveStatus", "statusWord");
            AddProperty("SelectionCode", "sensorSelectionCode");
            AddProperty("MaximumTorqueCiA402", "maxTorque");
            // Its setter stores the value silently, so only later writes to MaximumTorqueCiA402
            // use a new current.
            AddProperty("RatedCurrent", "motorRatedCurrent");

            AddProperty("ManualControl", "manualControl");
            AddProperty("VoltPerMtPerSec", "voltPerMtPerSec");
            AddProperty("WindSpeedThreeshold", "vel_minima");

            powerCurveViewModel = new PowerCurveViewModel(axis);
        }
        
        #endregion Public Constructors

        #region State Properties
        public DriveStatusWindGenEnum DriveStatus
        {
            get => driveState;
            set
            {
                // Example: status 0x8012 masks to 0x8100 and becomes ERROR; 0x0012 masks to 0 and
                // is kept as 0.
                driveState = (DriveStatusWindGenEnum)(((ushort)value) & FSM_MASK);

                if ((ushort)driveState == FSM_MASK)
                {
                    driveState = DriveStatusWindGenEnum.ERROR;
                }

                OnPropertyChanged("DriveStatus");
            }
        }
        public bool IsSensorless
        {
            get => isSensorless;
            set
            {
                isSensorless = value;
                OnPropertyChanged("IsSensorless");
            }
        }

        public ushort SelectionCode
        {
            get => selectionCode;
            set
            {
                selectionCode = value;

                // Shifts the high byte down: 0x0207 gives 0x0200 after masking and 2 after the
                // shift.
                velocityFeedback = (PositionVelocityFeedbackEnum)((SelectionCode & 0xFF00) >> 8);
                // Goes through the property so its notification fires; no notification is raised
                // for SelectionCode.
                IsSensorless = (velocityFeedback == PositionVelocityFeedbackEnum.AUX_Input);
            }
        }
        #endregion State Properties

        #region Object Dictionary
        public AbstractViewModel ActiveViewModel
        {
            get => activeViewModel;
            set => activeViewModel = value;
        }

        public Control ActiveItem
        {
            get => activeItem;
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        public byte Direction
        {
            get => direction;
            set
            {
                direction = value;
                OnPropertyChanged("Direction");

                // Each numeric setter here notifies first and then calls UpdateObjectDictionary
                // with the stored field.
                UpdateObjectDictionary("Direction", direction);
            }
        }

        public float WindMinSpeed
        {
            get => windMinSpeed;
            set
            {
                windMinSpeed = value;
                OnPropertyChanged("WindMinSpeed");

                UpdateObjectDictionary("WindMinSpeed", windMinSpeed);
            }
        }

        public float WindMaxSpeed
        {
            get => windMaxSpeed;
            set
            {
                windMaxSpeed = value;
                OnPropertyChanged("WindMaxSpeed");

                UpdateObjectDictionary("WindMaxSpeed", windMaxSpeed);
            }
        }

        public float RateLimit1
        {
            get => rateLimit1;
            set
            {
                rateLimit1 = value;
                OnPropertyChanged("RateLimit1");

                UpdateObjectDictionary("RateLimit1", rateLimit1);
            }
        }

        public float RateLimit2
        {
            get => rateLimit2;
            set
            {
                rateLimit2 = value;
                OnPropertyChanged("RateLimit2");

                UpdateObjectDictionary("RateLimit2", rateLimit2);
            }
        }

        public float PowerThreeshold1
        {
            get => powerThreeshold1;
            set
            {
                powerThreeshold1 = value;
                OnPropertyChanged("PowerThreeshold1");

                UpdateObjectDictionary("PowerThreeshold1", powerThreeshold1);
            }
        }

        public float PowerThreeshold2
        {
            get => powerThreeshold2;
            set
            {
                powerThreeshold2 = value;
                OnPropertyChanged("PowerThreeshold2");

                UpdateObjectDictionary("PowerThreeshold2", powerThreeshold2);
            }
        }

        public float PowerThreeshold3
        {
            get => powerThreeshold3;
            set
            {
                powerThreeshold3 = value;
                OnPropertyChanged("PowerThreeshold3");

                UpdateObjectDictionary("PowerThreeshold3", powerThreeshold3);
            }
        }

        public float OverTime
        {
            get => overTime;
            set
            {
                overTime = value;
                OnPropertyChanged("OverTime");

                UpdateObjectDictionary("OverTime", overTime);
            }
        }

        public float NominalTime
        {
            get => nominalTime;
            set
            {
                nominalTime = value;
                OnPropertyChanged("NominalTime");

                UpdateObjectDictionary("NominalTime", nominalTime);
            }
        }

        public float KpOverPower
        {
            get => kpOverPower;
            set
            {
                kpOverPower = value;
                OnPropertyChanged("KpOverPower");

                UpdateObjectDictionary("KpOverPower", kpOverPower);
            }
        }

        public float TiOverPower
        {
            get => tiOverPower;
            set
            {
                tiOverPower = value;
                OnPropertyChanged("TiOverPower");

                UpdateObjectDictionary("TiOverPower", tiOverPower);
            }
        }

        public float JTurbina
        {
            get => jTurbina;
            set
            {
                jTurbina = value;
                OnPropertyChanged("JTurbina");

                UpdateObjectDictionary("JTurbina", jTurbina);
            }
        }

        public byte StartGen
        {
            get => startGen;
            set
            {
                startGen = value;
                // Treats any value of 1 or more as started, including the 2 written by
                // EnableCommand2.
                isStartEnabled = (startGen >= 1);
                OnPropertyChanged("StartGen");
                // The two derived flags are re-announced because both read startGen.
                OnPropertyChanged("IsAutoMode2");
                OnPropertyChanged("IsStartEnabled");

                // Property and field are equal here, so passing StartGen sends the new value.
                UpdateObjectDictionary("StartGen", StartGen);

            }
        }

        public float ConstantPower
        {
            get => constantPower;
            set
            {
                constantPower = value;
                OnPropertyChanged("ConstantPower");

                UpdateObjectDictionary("ConstantPower", constantPower);
            }
        }

        public bool IsGenEnable
        {
            get => isGenEnable;
            set
            {
                isGenEnable = value;
                OnPropertyChanged("IsGenEnable");
            }
        }

        public uint RatedCurrent
        {
            get => ratedCurrent;
            set => ratedCurrent = value;
        }

        public ushort MaximumTorqueCiA402
        {
            get => maximumTorqueCiA402;
            set
            {
                maximumTorqueCiA402 = value;
                // Example: RatedCurrent 8000 and value 2500 give 8 × 2.5 = 20.0 after rounding to
                // one decimal.
                brakingTorque = (double)((float)RatedCurrent / 1000f) * (double)(value / 1000f);
                brakingTorque = Math.Round(brakingTorque, 1);

                UpdateObjectDictionary("MaximumTorqueCiA402", value);
                // No notification is raised for MaximumTorqueCiA402 itself; only BrakingTorque is
                // announced.
                OnPropertyChanged("BrakingTorque");

            }
        }

        /// <summary>
        /// The setter reaches brakingTorque only through MaximumTorqueCiA402, which recalculates
        /// and rounds it.
        /// </summary>
        public double BrakingTorque
        {
            get => brakingTorque;
            set
            {
                // Values below zero are clamped to 0.0 before conversion.
                value = Math.Max(value, 0.0);
                // Inverse conversion: 20.0 / (8000 / 1000) × 1000 gives 2500. With the flag false,
                // the edit has no effect.
                if (updateNewValuesToHardware)
                    MaximumTorqueCiA402 = (ushort)(Math.Round(value / ((float)RatedCurrent / 1000f) * 1000));
            }
        }

        public byte ManualControl
        {
            get => manualControl;
            set
            {
                manualControl = value;
                // Only 1 selects manual mode; every other value is treated as automatic.
                isManualMode = (manualControl == 1);
                UpdateObjectDictionary("ManualControl", manualControl);
                OnPropertyChanged("IsManualMode");
                OnPropertyChanged("IsAutoMode");
                OnPropertyChanged("IsAutoMode2");

            }
        }

        /// <summary>
        /// Writes 1 or 0 into manualControl and sends it, mirroring the ManualControl setter from
        /// the boolean side.
        /// </summary>
        public bool IsManualMode
        {
            get => isManualMode;
            set
            {
                isManualMode = value;

                if (isManualMode)
                    manualControl = 1;
                else
                    manualControl = 0;

                UpdateObjectDictionary("ManualControl", manualControl);
                OnPropertyChanged("IsManualMode");
                OnPropertyChanged("IsAutoMode");
                OnPropertyChanged("IsAutoMode2");
            }
        }

        public bool IsStartEnabled
        {
            get => isStartEnabled;
            set
            {
                // Writes startGen directly: true stores 1 even if it was 2, false stores 0, and
                // StartGen raises no notification.
                isStartEnabled = value;

                if (isStartEnabled)
                {
                    startGen = 1;
                }
                else
                {
                    startGen = 0;
                }

                UpdateObjectDictionary("StartGen", startGen);
                OnPropertyChanged("IsStartEnabled");
                OnPropertyChanged("IsAutoMode2");
            }
        }

        public float WindSpeedThreeshold
        {
            get => windSpeedThreeshold;
            set
            {
                // With the hardware-update flag set, the value is a wind speed stored multiplied
                // by the factor: 4.0 with 0.75 stores 3.0.
                if (updateNewValuesToHardware)
                {
                    windSpeedThreeshold = (float)Math.Round((double)(value * voltPerMtPerSec), 2);
                    OnPropertyChanged("WindSpeedThreeshold");
                    UpdateObjectDictionary("WindSpeedThreeshold", windSpeedThreeshold);

                    // Updates the display; its setter stops re-entering this one once its field
                    // already equals the value.
                    WindSpeedThreesholdDisplay = value;
                }
                else
                {
                    // Without the flag, the value is stored as received and the display is derived
                    // from it: 3.0 with a factor of 0.75 shows 4.0.
                    windSpeedThreeshold = value;
                    var windSpeed = value / VoltPerMtPerSec;
                    if (WindSpeedThreesholdDisplay != windSpeed)
                    {
                        WindSpeedThreesholdDisplay = value;
                    }
                }

            }
        }

        public float VoltPerMtPerSec
        {
            get => voltPerMtPerSec;
            set
            {
                // The unrounded incoming value is compared with the rounded field, so a value that
                // rounds to the stored one still passes this check.
                if (value != voltPerMtPerSec)
                {
                    voltPerMtPerSec = (float)Math.Round((double)value, 2);
                    OnPropertyChanged("VoltPerMtPerSec");
                    UpdateObjectDictionary("VoltPerMtPerSec", voltPerMtPerSec);

                    // Pushes the display value back through WindSpeedThreeshold so the stored
                    // threshold matches the new factor. Without the hardware-update flag, the
                    // display value is treated as a reading and divided by the new factor.
                    WindSpeedThreeshold = WindSpeedThreesholdDisplay;
                }
            }
        }

        public float WindSpeedThreesholdDisplay
        {
            get => windSpeedThreesholdDisplay;
            set
            {
                if (updateNewValuesToHardware)
                {
                    // Returning on an equal value ends the back-and-forth calls with
                    // WindSpeedThreeshold.
                    if (value != windSpeedThreesholdDisplay)
                    {
                        windSpeedThreesholdDisplay = value;

                        // Only a display value that differs from threshold ÷ factor rewrites the
                        // threshold.
                        var windSpeed = WindSpeedThreeshold / VoltPerMtPerSec;
                        if (value != windSpeed)
                        {
                            WindSpeedThreeshold = value;
                        }
                        OnPropertyChanged("WindSpeedThreesholdDisplay");
                    }
                }
                else
                {
                    // The incoming value is a scaled reading here; a factor of 0 yields infinity
                    // or NaN.
                    windSpeedThreesholdDisplay = (value / VoltPerMtPerSec);
                    OnPropertyChanged("WindSpeedThreesholdDisplay");
                }
            }
        }

        public bool IsAutoMode
        {
            get => !isManualMode;
        }

        public bool IsAutoMode2
        {
            // Requires automatic mode and a start value of exactly 1; a value of 2 makes this
            // false.
            get => (!isManualMode && StartGen == 1);
        }

        #endregion Object Dictionary

        #region Commands
        private ICommand enableCommand;
        /// <summary>
        /// Lazily created on first access and then cached.
        /// </summary>
        public ICommand EnableCommand
        {
            get
            {
                if (enableCommand == null)
                {
                    enableCommand = new DelegateCommand(
                        EnableCommandExecuted, EnableCommandCanExecute);
                }
                return enableCommand;
            }
        }

        bool EnableCommandCanExecute()
        {
            // Enabled only while connected and while the start value is 0.
            return (connectionManager.IsConnected && StartGen == 0);
        }

        void EnableCommandExecuted()
        {
            StartGen = 1;
        }

        private ICommand disableCommand;
        public ICommand DisableCommand
        {
            get
            {
                if (disableCommand == null)
                {
                    disableCommand = new DelegateCommand(
                        DisableCommandExecuted, DisableCommandCanExecute);
                }
                return disableCommand;
            }
        }

        bool DisableCommandCanExecute()
        {
            // Enabled only while connected and IsGenEnable is false.
            return (connectionManager.IsConnected && !IsGenEnable);
        }

        void DisableCommandExecuted()
        {
            StartGen = 0;
            // Resets IsGenEnable to true, which makes the command unavailable again.
            IsGenEnable = true;
        }

        private ICommand enableCommand2;
        public ICommand EnableCommand2
        {
            get
            {
                if (enableCommand2 == null)
                {
                    enableCommand2 = new DelegateCommand(
                        EnableCommand2Executed, EnableCommand2CanExecute);
                }
                return enableCommand2;
            }
        }

        bool EnableCommand2CanExecute()
        {
            // Enabled while connected whenever the start value is not 2.
            return (connectionManager.IsConnected && StartGen != 2);
        }

        void EnableCommand2Executed()
        {
            StartGen = 2;
        }

        #endregion Commands


        #region Methods
        public override void RefreshContent()
        {
            base.RefreshContent();

            if (ActiveViewModel != null)
                ActiveViewModel.RefreshContent();

            powerCurveViewModel.RefreshContent();
        }

        /// <summary>
        /// Same order as RefreshContent: base class, then child if set, then power curve.
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();

            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();

            powerCurveViewModel.ReloadViewSync();
        }
        #endregion Methods


        #region Config Look-up Table Command
        private DelegateCommand<Control> configLookupTableCommand;
        public ICommand ConfigLookupTableCommand
        {
            get
            {
                if (configLookupTableCommand == null)
                {
                    configLookupTableCommand = new DelegateCommand<Control>(
                        ConfigLookupTableExecuted);
                }
                return configLookupTableCommand;
            }
        }

        void ConfigLookupTableExecuted(Control parameter)
        {
            // Reloads the power-curve view model before the dialog opens; the Control parameter is
            // not used.
            powerCurveViewModel.ReloadViewSync();
            this.dialogService.ShowDialog<PowerCurveView>(this, powerCurveViewModel);
        }
        #endregion Config Look-up Table Command

    }
}
