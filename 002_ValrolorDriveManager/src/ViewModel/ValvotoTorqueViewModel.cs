/*
 * Binds the wind-generator settings screen to the parameters of one drive axis. The constructor
 * pairs each property with a drive parameter key through AddProperty. Most setters store the
 * value, notify the view and push it with UpdateObjectDictionary. Braking torque is derived from
 * maximum torque and rated current, and the wind-speed threshold is scaled by a
 * volts-per-metre-per-second factor. The manual and start flags mirror two byte fields. Commands
 * switch the start value among 0, 1 and 2. Refresh and reload calls reach an optional child view
 * model and a power-curve view model that another command opens as a dialog.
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
    internal class ValvotoTorqueViewModel : AbstractViewModel
    {
        /// <summary>
        /// Keeps only bits 15 and 8 of the status word. DriveStatus can therefore hold only 0x0000,
        /// 0x0100, 0x8000 or ERROR, which replaces the pattern 0x8100.
        /// </summary>
        private const ushort FSM_MASK = 0x8100;

        private DriveStatusWindGenEnum driveState;
        /// <summary>
        /// Derived from the high byte of SelectionCode and read only to decide IsSensorless.
        /// </summary>
        private PositionVelocityFeedbackEnum velocityFeedback;
        private bool isSensorless;
        private UInt16 selectionCode;

        /// <summary>
        /// Created once per axis in the constructor. It is refreshed and reloaded together with
        /// this view model, and ConfigLookupTableCommand shows it.
        /// </summary>
        private readonly PowerCurveViewModel powerCurveViewModel;
        /// <summary>
        /// When set, RefreshContent and ReloadViewSync are forwarded to it after the base
        /// implementation runs.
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
        /// Starts true, which keeps DisableCommand unavailable. Only a false written through
        /// IsGenEnable lets that command run, and running it sets this back to true.
        /// </summary>
        private bool isGenEnable = true;

        private UInt32 ratedCurrent;
        private UInt16 maximumTorqueCiA402;
        /// <summary>
        /// Written only by the MaximumTorqueCiA402 setter, from maximumTorqueCiA402 and
        /// ratedCurrent. The BrakingTorque setter never assigns it directly.
        /// </summary>
        private Double brakingTorque;
        private byte manualControl;
        /// <summary>
        /// Kept in step with manualControl: true exactly when that byte is 1.
        /// </summary>
        private bool isManualMode;
        /// <summary>
        /// True for any startGen of 1 or more, so start value 2 also counts as started.
        /// </summary>
        private bool isStartEnabled;
        private float windSpeedThreeshold;
        /// <summary>
        /// Factor between the displayed wind speed and the stored threshold: stored = displayed ×
        /// factor, rounded to two decimals.
        /// </summary>
        private float voltPerMtPerSec;
        /// <summary>
        /// Threshold in display units, the value the user types. windSpeedThreeshold holds the
        /// scaled value written to the drive.
        /// </summary>
        private float windSpeedThreesholdDisplay;

        public DriveStatusWindGenEnum DriveStatus
        {
            get { return driveState; }
            set
            {
                // Masks the incoming word before comparing. For example, 0x8137 becomes 0x8100 and
                // is reported as ERROR, while 0x0137 becomes 0x0100.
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
                // Takes the high byte, so a selection code of 0x0305 yields feedback value 3. Only
                // IsSensorless raises a change notification here; SelectionCode itself does not.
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
                // Same pattern as the plain parameters below: store the value, notify the view,
                // then write the new value to the drive under this property's name.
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
                // Any nonzero value enables start, but IsAutoMode2 holds only for exactly 1. Both
                // derived flags are therefore notified here along with StartGen.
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
        /// Filled from the drive but raises no notification and does not recompute brakingTorque.
        /// The torque uses whatever value is held here when MaximumTorqueCiA402 is next set.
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
                // The product just computed: RatedCurrent 5000 and maximum torque 1500 give 5.0 ×
                // 1.5 = 7.5, kept to one decimal. Only BrakingTorque is notified; the
                // maximum-torque value is written to the drive without its own notification.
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
                // Negative input is clamped to zero. While disconnected the input is dropped and
                // brakingTorque keeps its old value. When connected, the input is turned back into
                // a maximum-torque value: 7.5 with RatedCurrent 5000 gives 7.5 / 5.0 × 1000 =
                // 1500. That setter then recomputes and notifies the displayed torque.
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
                // Only 1 means manual; any other byte selects automatic. ManualControl itself
                // raises no change notification, only the three flags derived from it.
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

                // Writes the byte field directly rather than through ManualControl, then pushes it
                // once. The drive gets 1 for manual and 0 for automatic.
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

                // Maps the flag to 1 or 0 in the field directly, so setting true from a start
                // value of 2 writes 1. StartGen gets no change notification on this path.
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
                // When connected, the input is taken in display units: value 3 with factor 1.25
                // stores and pushes 3.75, then the display copy is set to 3. When disconnected,
                // the input is stored as already scaled, not pushed, and handed to the display
                // setter, which divides it, so 3.75 shows as 3.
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
                    // Passes the raw value, not displayValue, because the disconnected branch of
                    // the display setter does the division itself.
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
                // Compares the unrounded input with the stored, rounded factor. It then reapplies
                // the current display value through WindSpeedThreeshold so the threshold follows
                // the new factor. While connected, display 3 with a new factor of 1.5 stores 4.5.
                // While disconnected, the stored threshold is passed instead, so the display is
                // recomputed from it with the new factor.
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
                        // The field is assigned before WindSpeedThreeshold is called. That setter
                        // calls back here with the same value, and the second call finds no change
                        // and returns, which ends the cycle. Example: typing 3 with factor 1.25
                        // and an old threshold of 2.5 gives 2.5 / 1.25 = 2, which differs. The
                        // threshold becomes 3.75 and is pushed, and its callback with 3 stops
                        // here.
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
                    // While disconnected, the input is treated as a scaled value and divided: 3.75
                    // with factor 1.25 shows as 3.
                    this.windSpeedThreesholdDisplay = value / this.VoltPerMtPerSec;
                    this.OnPropertyChanged("WindSpeedThreesholdDisplay");
                }
            }
        }

        public Boolean IsAutoMode { get { return (this.isManualMode == false); } }
        /// <summary>
        /// Requires exactly 1, so start value 2 leaves this false even though IsStartEnabled is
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
            // Offered only while connected and stopped. Running it writes 1 through StartGen,
            // which also pushes the value to the drive.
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
            // Runs only when connected and IsGenEnable is false. Executing writes start value 0
            // and restores IsGenEnable to true, which makes the command unavailable again.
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
            // Available while connected for any start value other than 2, including 1, so it can
            // move the start value from 1 to 2.
            return this.connectionManager.IsConnected && !(StartGen == 2);
        }

        private void EnableCommand2Executed()
        {
            this.StartGen = 2;
        }

        public ValvotoTorqueViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = UIStrings.ViewModelWindGenMode;

            // Pairs each bindable property with a drive parameter key. The first argument is the
            // same name the setters pass to UpdateObjectDictionary.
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
            
            // Software revision 5 or later, or a dictionary with vel_kp_over, maps the two gains to
            // one pair of keys; other firmware maps the same properties to the other pair.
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
            // Base content first, then the child view model if one is set, then the power curve.
            base.RefreshContent();

            if (this.ActiveViewModel != null)
            {
                this.ActiveViewModel.RefreshContent();
            }

            this.powerCurveViewModel.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            // Same order as RefreshContent: base, optional child, power curve.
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
            // Reloads the power-curve view model immediately before showing it, on top of the
            // reloads that ReloadViewSync already forwards to it.
            this.powerCurveViewModel.ReloadViewSync();
            this.dialogService.ShowDialog<PowerCurveView>(this, this.powerCurveViewModel);
        }

    }
}
