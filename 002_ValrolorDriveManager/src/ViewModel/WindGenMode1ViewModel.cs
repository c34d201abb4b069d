/*
 * Connects the wind-generator settings screen to one drive axis's parameters. Its constructor
 * registers every property against a drive parameter key with AddProperty. Most setters keep the
 * value, notify the view and write it out through UpdateObjectDictionary. Braking torque is
 * computed from maximum torque and rated current, and the wind-speed threshold is scaled by a
 * volts-per-metre-per-second factor. The manual and start flags shadow two byte fields. Commands
 * set the start value to 0, 1 or 2. Refresh and reload calls are passed to an optional child view
 * model and to a power-curve view model that a further command shows in a dialog.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.OperationModes;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    internal class WindGenMode1ViewModel : AbstractViewModel
    {
        /// <summary>
        /// Masks the status word down to bits 15 and 8. DriveStatus then ends up as 0x0000, 0x0100,
        /// 0x8000 or ERROR, the last standing in place of 0x8100.
        /// </summary>
        private const ushort FSM_MASK = 0x8100;

        private DriveStatusWindGenEnum driveState;
        /// <summary>
        /// Set from the high byte of SelectionCode and used only to compute IsSensorless.
        /// </summary>
        private PositionVelocityFeedbackEnum velocityFeedback;
        private bool isSensorless;
        private UInt16 selectionCode;

        /// <summary>
        /// Built once in the constructor for the same axis. It follows this view model's refresh
        /// and reload, and ConfigLookupTableCommand opens it.
        /// </summary>
        private readonly PowerCurveViewModel powerCurveViewModel;
        /// <summary>
        /// If not null, receives RefreshContent and ReloadViewSync after the base class has run
        /// them.
        /// </summary>
        private AbstractViewModel activeViewModel;
        private Control activeItem;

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
        /// <summary>
        /// Initial true keeps DisableCommand unavailable. The command becomes runnable only after
        /// IsGenEnable is set false, and running it restores true.
        /// </summary>
        private bool isGenEnable = true;

        private UInt32 ratedCurrent;
        private UInt16 maximumTorqueCiA402;
        /// <summary>
        /// Assigned only inside the MaximumTorqueCiA402 setter, from the maximum-torque and
        /// rated-current fields. BrakingTorque's setter goes through MaximumTorqueCiA402 instead.
        /// </summary>
        private Double brakingTorque;
        private byte manualControl;
        /// <summary>
        /// Mirrors manualControl and is true only when that byte equals 1.
        /// </summary>
        private bool isManualMode;
        /// <summary>
        /// True whenever startGen is 1 or higher, so start value 2 counts as started too.
        /// </summary>
        private bool isStartEnabled;
        private float windSpeedThreeshold;
        /// <summary>
        /// Scale between displayed wind speed and stored threshold: stored equals displayed times
        /// this factor, rounded to two decimals.
        /// </summary>
        private float voltPerMtPerSec;
        /// <summary>
        /// User-facing threshold. windSpeedThreeshold keeps the scaled figure that is sent to the
        /// drive.
        /// </summary>
        private float windSpeedThreesholdDisplay;

        public DriveStatusWindGenEnum DriveStatus
        {
            get { return driveState; }
            set
            {
                // Applies the mask first. For example, 0x8142 reduces to 0x8100 and is reported as
                // ERROR, while 0x8042 reduces to 0x8000.
                this.driveState = (DriveStatusWindGenEnum)((UInt16)value & FSM_MASK);

                if (this.driveState == (DriveStatusWindGenEnum)FSM_MASK)
                {
                    this.driveState = DriveStatusWindGenEnum.ERROR;
                }

                this.OnPropertyChanged("DriveStatus");
            }
        }

        public Boolean IsSensorless
        {
            get { return isSensorless; }
            set
            {
                this.isSensorless = value;
                this.OnPropertyChanged("IsSensorless");
            }
        }

        public UInt16 SelectionCode
        {
            get { return selectionCode; }
            set
            {
                this.selectionCode = value;
                // Shifts the high byte down: 0x0205 gives feedback value 2. SelectionCode raises
                // no notification of its own; only IsSensorless does.
                this.velocityFeedback = (PositionVelocityFeedbackEnum)((this.SelectionCode & 0xFF00) >> 8);
                this.IsSensorless = (this.velocityFeedback == PositionVelocityFeedbackEnum.AUX_Input);
            }
        }

        public AbstractViewModel ActiveViewModel
        {
            get { return this.activeViewModel; }

            set
            {
                this.activeViewModel = value; // do not call OnPropertyChanged
            }
        }

        public Control ActiveItem
        {
            get { return this.activeItem; }
            set
            {
                this.activeItem = value;
                this.OnPropertyChanged("ActiveItem");
            }
        }


        public byte Direction
        {
            get { return direction; }
            set
            {
                // Pattern shared by the simple parameters that follow: keep the value, raise the
                // change, then send it to the drive under the property's name.
                this.direction = value;
                this.OnPropertyChanged("Direction");
                this.UpdateObjectDictionary("Direction", this.direction);
            }
        }

        public float WindMinSpeed
        {
            get { return windMinSpeed; }
            set { windMinSpeed = value;
                this.OnPropertyChanged("WindMinSpeed");
                this.UpdateObjectDictionary("WindMinSpeed", this.windMinSpeed); }
        }

        public float WindMaxSpeed
        {
            get { return windMaxSpeed; }
            set
            {
                windMaxSpeed = value;
                this.OnPropertyChanged("WindMaxSpeed");
                this.UpdateObjectDictionary("WindMaxSpeed", this.windMaxSpeed);
            }
        }
        public float RateLimit1
        {
            get { return rateLimit1; }
            set
            {
                this.rateLimit1 = value;
                this.OnPropertyChanged("RateLimit1");
                this.UpdateObjectDictionary("RateLimit1", this.rateLimit1);
            }
        }
        public float RateLimit2
        {
            get { return rateLimit2; }
            set
            {
                rateLimit2 = value;
                this.OnPropertyChanged("RateLimit2");
                this.UpdateObjectDictionary("RateLimit2", this.rateLimit2);
            }
        }
        public float PowerThreeshold1
        {
            get { return powerThreeshold1; }
            set
            {
                powerThreeshold1 = value;
                this.OnPropertyChanged("PowerThreeshold1");
                this.UpdateObjectDictionary("PowerThreeshold1", this.powerThreeshold1);
            }
        }
        public float PowerThreeshold2
        {
            get { return powerThreeshold2; }
            set
            {
                powerThreeshold2 = value;
                this.OnPropertyChanged("PowerThreeshold2");
                this.UpdateObjectDictionary("PowerThreeshold2", this.powerThreeshold2);
            }
        }
        public float PowerThreeshold3
        {
            get { return powerThreeshold3; }
            set
            {
                powerThreeshold3 = value;
                this.OnPropertyChanged("PowerThreeshold3");
                this.UpdateObjectDictionary("PowerThreeshold3", this.powerThreeshold3);
            }
        }
        public float OverTime
        {
            get { return overTime; }
            set
            {
                overTime = value;
                this.OnPropertyChanged("OverTime");
                this.UpdateObjectDictionary("OverTime", this.overTime);
            }
        }
        public float NominalTime
        {
            get { return nominalTime; }
            set
            {
                nominalTime = value;
                this.OnPropertyChanged("NominalTime");
                this.UpdateObjectDictionary("NominalTime", this.nominalTime);
            }
        }
        public float KpOverPower
        {
            get { return kpOverPower; }
            set
            {
                kpOverPower = value;
                this.OnPropertyChanged("KpOverPower");
                this.UpdateObjectDictionary("KpOverPower", this.kpOverPower);
            }
        }
        public float TiOverPower
        {
            get { return tiOverPower; }
            set
            {
                tiOverPower = value;
                this.OnPropertyChanged("TiOverPower");
                this.UpdateObjectDictionary("TiOverPower", this.tiOverPower);
            }
        }
        public float JTurbina
        {
            get { return jTurbina; }
            set
            {
                jTurbina = value;
                this.OnPropertyChanged("JTurbina");
                this.UpdateObjectDictionary("JTurbina", this.jTurbina);
            }
        }
        public byte StartGen
        {
            get { return startGen; }
            set
            {
                startGen = value;
                // Start values 1 and 2 both enable start, while IsAutoMode2 needs exactly 1. Both
                // dependent flags are notified together with StartGen.
                this.isStartEnabled = (startGen >= 1);

                this.OnPropertyChanged("StartGen");
                this.OnPropertyChanged("IsAutoMode2");
                this.OnPropertyChanged("IsStartEnabled");
                this.UpdateObjectDictionary("StartGen", this.StartGen);
            }
        }
        public float ConstantPower
        {
            get { return constantPower; }
            set
            {
                constantPower = value;
                this.OnPropertyChanged("ConstantPower");
                this.UpdateObjectDictionary("ConstantPower", this.constantPower);
            }
        }
        public Boolean IsGenEnable
        {
            get { return isGenEnable; }
            set
            {
                isGenEnable = value;
                this.OnPropertyChanged("IsGenEnable");
            }
        }

        /// <summary>
        /// Loaded from the drive without notification or recomputation of brakingTorque. A new
        /// rated current takes effect in the torque only when MaximumTorqueCiA402 is set again.
        /// </summary>
        public UInt32 RatedCurrent
        {
            get { return ratedCurrent; }
            set { ratedCurrent = value; } // no update... Motor current is not changeable in this mode
        }

        public UInt16 MaximumTorqueCiA402
        {
            get { return maximumTorqueCiA402; }
            set
            {
                maximumTorqueCiA402 = value;
                //compute torque
                brakingTorque = ((float)RatedCurrent / 1000f) * (value / 1000f);
                // Rounds the computed torque to one decimal: RatedCurrent 4000 with maximum torque
                // 2000 gives 4.0 × 2.0 = 8.0. BrakingTorque is notified, and the raw
                // maximum-torque value goes to the drive.
                brakingTorque = Math.Round(brakingTorque, 1);
                //Update 
                this.UpdateObjectDictionary("MaximumTorqueCiA402", value);
                this.OnPropertyChanged("BrakingTorque");
            }
        }

        public Double BrakingTorque
        {
            get { return brakingTorque; }
            set
            {
                // Values below zero become zero. Without a connection, the value is discarded and
                // the displayed torque stays as it was. With a connection it is converted to a
                // maximum-torque value: 8.0 with RatedCurrent 4000 gives 8.0 / 4.0 × 1000 = 2000.
                // That setter then recomputes brakingTorque.
                value = Math.Max(value, 0);
                if (this.connectionManager.IsConnected)
                {
                    this.MaximumTorqueCiA402 = (UInt16)Math.Round(value / ((float)RatedCurrent / 1000f) * 1000);
                }
            }
        }

        public byte ManualControl
        {
            get { return manualControl; }
            set
            {
                this.manualControl = value;
                // Manual only for byte 1; 0 or any other value counts as automatic. The three
                // dependent flags are notified, ManualControl is not.
                this.isManualMode = (manualControl == 1);

                this.UpdateObjectDictionary("ManualControl", this.manualControl);

                this.OnPropertyChanged("IsManualMode");
                this.OnPropertyChanged("IsAutoMode");
                this.OnPropertyChanged("IsAutoMode2");
            }
        }

        public bool IsManualMode
        {
            get { return isManualMode; }
            set
            {
                this.isManualMode = value;

                // Sets the byte field directly instead of going through ManualControl, so it is
                // pushed once, as 1 for manual or 0 for automatic.
                if (this.isManualMode == true)
                {
                    this.manualControl = 1;
                }
                else
                {
                    this.manualControl = 0;
                }

                this.UpdateObjectDictionary("ManualControl", this.manualControl);

                this.OnPropertyChanged("IsManualMode");
                this.OnPropertyChanged("IsAutoMode");
                this.OnPropertyChanged("IsAutoMode2");
            }
        }

        public bool IsStartEnabled
        {
            get { return isStartEnabled; }
            set
            {
                this.isStartEnabled = value;

                // Turns the flag into 1 or 0 in the field without the StartGen setter. Enabling
                // from start value 2 thus writes 1, and StartGen is not notified.
                if (this.isStartEnabled == true)
                {
                    this.startGen = 1;
                }
                else
                {
                    this.startGen = 0;
                }

                this.UpdateObjectDictionary("StartGen", this.startGen);

                this.OnPropertyChanged("IsStartEnabled");
                this.OnPropertyChanged("IsAutoMode2");

            }
        }

        public float WindSpeedThreeshold
        {
            get { return this.windSpeedThreeshold; }
            set
            {
                // Connected: the input is read as display units, so 4 with factor 0.5 stores and
                // sends 2.0, then the display copy is set to 4. Disconnected: the input counts as
                // already scaled and is stored, not sent, and the display setter divides it, so
                // 2.0 shows as 4.
                if (this.connectionManager.IsConnected)
                {
                    this.windSpeedThreeshold = (float)Math.Round(value * this.voltPerMtPerSec, 2);

                    this.OnPropertyChanged("WindSpeedThreeshold");
                    this.UpdateObjectDictionary("WindSpeedThreeshold", this.windSpeedThreeshold);
                    this.WindSpeedThreesholdDisplay = value;
                }
                else
                {
                    this.windSpeedThreeshold = value;
                    float displayValue = value / this.VoltPerMtPerSec;
                    // The undivided value is passed on because the display setter's disconnected
                    // branch divides it itself.
                    if (this.WindSpeedThreesholdDisplay != displayValue)
                    {
                        this.WindSpeedThreesholdDisplay = value;
                    }
                }
            }
        }

        public float VoltPerMtPerSec
        {
            get { return this.voltPerMtPerSec; }
            set
            {
                // Tests the raw input against the rounded stored factor. It then pushes the
                // current display value back through WindSpeedThreeshold, so the threshold tracks
                // the new factor. Connected, display 4 with factor 0.75 stores 3.0. Disconnected,
                // the stored threshold is passed instead, so the display is recomputed from it.
                if (value != this.voltPerMtPerSec)
                {
                    this.voltPerMtPerSec = (float)Math.Round(value, 2);

                    this.OnPropertyChanged("VoltPerMtPerSec");
                    this.UpdateObjectDictionary("VoltPerMtPerSec", this.voltPerMtPerSec);
                    this.WindSpeedThreeshold = this.connectionManager.IsConnected ? this.WindSpeedThreesholdDisplay : this.windSpeedThreeshold;
                }
            }
        }

        public float WindSpeedThreesholdDisplay
        {
            get { return this.windSpeedThreesholdDisplay; }
            set
            {
                if (this.connectionManager.IsConnected)
                {
                    if (value != this.windSpeedThreesholdDisplay)
                    {
                        // Stored before WindSpeedThreeshold runs, because that setter calls back
                        // here with the same value. The callback then sees no change and returns,
                        // ending the recursion. Example: typing 4 with factor 0.5 and an old
                        // threshold of 1.0 gives 1.0 / 0.5 = 2, which differs. The threshold
                        // becomes 2.0 and is sent, and the callback with 4 returns at once.
                        this.windSpeedThreesholdDisplay = value;

                        float encoderUnits = this.WindSpeedThreeshold / this.VoltPerMtPerSec;
                        if (value != encoderUnits)
                        {
                            this.WindSpeedThreeshold = value;
                        }

                        this.OnPropertyChanged("WindSpeedThreesholdDisplay");
                    }
                }
                else
                {
                    // Without a connection, the input is taken as a scaled figure and divided: 2.0
                    // with factor 0.5 shows as 4.
                    this.windSpeedThreesholdDisplay = value / this.VoltPerMtPerSec;
                    this.OnPropertyChanged("WindSpeedThreesholdDisplay");
                }
            }
        }

        public Boolean IsAutoMode { get { return (this.isManualMode == false); } }
        /// <summary>
        /// Needs start value exactly 1; value 2 keeps this false although IsStartEnabled reads
        /// true.
        /// </summary>
        public Boolean IsAutoMode2 { get { return ((this.isManualMode == false) && (this.StartGen == 1)); } }

        private ICommand enableCommand;
        public ICommand EnableCommand
        {
            get
            {
                if (this.enableCommand == null)
                {
                    this.enableCommand = new DelegateCommand(this.EnableCommandExecuted, this.EnableCommandCanExecute);
                }
                return this.enableCommand;
            }
        }

        private Boolean EnableCommandCanExecute()
        {
            // Enabled only while connected and with start value 0. Execution goes through the
            // StartGen setter, so the 1 is also sent to the drive.
            return this.connectionManager.IsConnected && (StartGen == 0);
        }

        private void EnableCommandExecuted()
        {
            this.StartGen = 1;
        }

        private ICommand disableCommand;
        public ICommand DisableCommand
        {
            get
            {
                if (this.disableCommand == null)
                {
                    this.disableCommand = new DelegateCommand(this.DisableCommandExecuted, this.DisableCommandCanExecute);
                }
                return this.disableCommand;
            }
        }

        private Boolean DisableCommandCanExecute()
        {
            // Needs a connection and IsGenEnable false. Running it sends start value 0 and sets
            // IsGenEnable back to true, so the command is unavailable again afterwards.
            return this.connectionManager.IsConnected && (IsGenEnable == false);
        }

        private void DisableCommandExecuted()
        {
            this.StartGen = 0;
            this.IsGenEnable = true;
        }

        private ICommand enableCommand2;
        public ICommand EnableCommand2
        {
            get
            {
                if (this.enableCommand2 == null)
                {
                    this.enableCommand2 = new DelegateCommand(this.EnableCommand2Executed, this.EnableCommand2CanExecute);
                }
                return this.enableCommand2;
            }
        }

        private Boolean EnableCommand2CanExecute()
        {
            // Enabled while connected for every start value except 2, so it can also switch from 1
            // to 2.
            return this.connectionManager.IsConnected && !(StartGen == 2);
        }

        private void EnableCommand2Executed()
        {
            this.StartGen = 2;
        }

        public WindGenMode1ViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = UIStrings.ViewModelWindGenMode;

            // Registers each bindable property against a drive parameter key. The property name is
            // the same string the setters hand to UpdateObjectDictionary.
            this.AddProperty("Direction", "direction");
            this.AddProperty("WindMinSpeed", "gen_speed1");
            this.AddProperty("WindMaxSpeed", "gen_speed2");
            this.AddProperty("JTurbina", "JTurbina");
            this.AddProperty("RateLimit1", "rate_limit1");
            this.AddProperty("RateLimit2", "rate_limit2");
            this.AddProperty("PowerThreeshold1", "power_thresold1");
            this.AddProperty("PowerThreeshold2", "power_thresold2");
            this.AddProperty("PowerThreeshold3", "power_thresold3");
            this.AddProperty("OverTime", "OverTime");
            this.AddProperty("NominalTime", "NominalTime");
            
            // From software revision 5, or with vel_kp_over in the dictionary, the two gains use
            // one pair of keys; other firmware binds the same two properties to another pair.
            if (axis.SWVersion.Revision >= 5 || ObjectExists("vel_kp_over"))
            {
                this.AddProperty("KpOverPower", "vel_kp_over");
                this.AddProperty("TiOverPower", "vel_Ti_over");
            }
            else
            {
                this.AddProperty("KpOverPower", "vel_kp");
                this.AddProperty("TiOverPower", "vel_ki");
            }
            
            this.AddProperty("ConstantPower", "cost_power");

            this.AddProperty("StartGen", "AVVIA");

            this.AddProperty("DriveStatus", "statusWord");
            this.AddProperty("SelectionCode", "sensorSelectionCode");

            this.AddProperty("MaximumTorqueCiA402", "maxTorque");

            this.AddProperty("RatedCurrent", "motorRatedCurrent");
            
            this.AddProperty("ManualControl", "manualControl");
            this.AddProperty("VoltPerMtPerSec", "voltPerMtPerSec");
            this.AddProperty("WindSpeedThreeshold", "vel_minima");

            this.powerCurveViewModel = new PowerCurveViewModel(axis);
        }

        public override void RefreshContent()
        {
            // Base refresh first, then the child view model when present, then the power curve.
            base.RefreshContent();

            if (this.ActiveViewModel != null)
            {
                this.ActiveViewModel.RefreshContent();
            }

            this.powerCurveViewModel.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            // Mirrors RefreshContent: base first, then optional child, then power curve.
            base.ReloadViewSync();

            if (this.ActiveViewModel != null)
            {
                this.ActiveViewModel.ReloadViewSync();
            }

            this.powerCurveViewModel.ReloadViewSync();
        }

        private DelegateCommand<Control> configLookupTableCommand;
        public ICommand ConfigLookupTableCommand
        {
            get
            {
                if (this.configLookupTableCommand == null)
                {
                    this.configLookupTableCommand = new DelegateCommand<Control>(this.ConfigLookupTableExecuted);
                }
                return this.configLookupTableCommand;
            }
        }

        private void ConfigLookupTableExecuted(Control parameter)
        {
            // Reloads the power-curve view model right before the dialog opens, besides the
            // reloads forwarded by ReloadViewSync.
            this.powerCurveViewModel.ReloadViewSync();
            this.dialogService.ShowDialog<PowerCurveView>(this, this.powerCurveViewModel);
        }

    }
}
