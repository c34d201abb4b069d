/*
 * Exposes one drive axis's wind-generator settings as bindable properties. Most setters store the
 * value, raise a change notification and pass the value to UpdateObjectDictionary under the
 * property's own name. The constructor uses AddProperty to link each of those names to a drive
 * object name. Several pairs share state: StartGen and IsStartEnabled, ManualControl and
 * IsManualMode, MaximumTorqueCiA402 and BrakingTorque (converted through RatedCurrent), and
 * WindSpeedThreeshold and its display form (converted through VoltPerMtPerSec). The writeEnabled
 * flag decides whether the converting setters send a value to the drive or only recompute what is
 * shown. Three commands set StartGen to 0, 1 or 2 while connected, and a fourth opens the
 * power-curve dialog.
 */
#region Using

using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View.OperationModes;
using System;
using System.Windows.Input;

#endregion Using

namespace Valrolor.DriveManager.ViewModel
{
    internal class ValvotoVelocityViewModel : AbstractViewModel
    {
        #region Private fields

        /// <summary>
        /// Built once in the constructor for the same axis. It is refreshed and reloaded after this
        /// view model and is the data handed to the power-curve dialog.
        /// </summary>
        private readonly PowerCurveViewModel powerCurveViewModel;

        /// <summary>
        /// Only bits 0x8000 and 0x0100 of the incoming status word survive in DriveStatus.
        /// </summary>
        private const UInt16 FSM_MASK = 0x8100;
        private DriveStatusWindGenEnum driveState;

        /// <summary>
        /// Derived from the high byte of selectionCode whenever SelectionCode is set. It is not
        /// sent to the drive.
        /// </summary>
        private bool isSensorless;
        private UInt16 selectionCode;
        private PositionVelocityFeedbackEnum velocityFeedback;

        /// <summary>
        /// Optional child view model. When it is not null, it is refreshed and reloaded right after
        /// the base class.
        /// </summary>
        private AbstractViewModel activeViewModel;
        private System.Windows.Controls.Control activeItem;

        private Byte direction;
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
        private Byte startGen;
        private float constantPower;
        private UInt32 ratedCurrent;
        private UInt16 maximumTorqueCiA402;
        private Double brakingTorque;
        private Byte manualControl;
        private Boolean isManualMode;
        private Boolean isStartEnabled;
        private float windSpeedThreeshold;
        private float voltPerMtPerSec;
        /// <summary>
        /// Threshold in the units shown to the user. windSpeedThreeshold holds the same threshold
        /// multiplied by voltPerMtPerSec and rounded to two decimals.
        /// </summary>
        private float windSpeedThreesholdDisplay;
        private ICommand enableCommand;
        private ICommand disableCommand;
        private ICommand enableCommand2;

        #endregion Private fields

        #region Public properties

        public DriveStatusWindGenEnum DriveStatus
        {
            get { return driveState; }
            set
            {
                // Example: 0x8137 & 0x8100 gives 0x8100, which the check below replaces with
                // ERROR. 0x0137 gives 0x0100, which is kept as is.
                driveState = (DriveStatusWindGenEnum)((UInt16)value & FSM_MASK);
                if (driveState == (DriveStatusWindGenEnum)FSM_MASK)
                {
                    // Invalid BIT combination
                    driveState = DriveStatusWindGenEnum.ERROR;
                }

                OnPropertyChanged("DriveStatus");
            }
        }

        public Boolean IsSensorless
        {
            get { return isSensorless; }
            set
            {
                isSensorless = value;
                OnPropertyChanged("IsSensorless");
            }
        }

        public UInt16 SelectionCode
        {
            get { return selectionCode; }
            set
            {
                selectionCode = value;
                // Only the high byte is used. For example, 0x0312 & 0xFF00 is 0x0300, and shifting
                // right by 8 gives 3. SelectionCode itself raises no notification; only
                // IsSensorless does.
                velocityFeedback = (PositionVelocityFeedbackEnum)((this.SelectionCode & 0xFF00) >> 8);
                IsSensorless = (velocityFeedback == PositionVelocityFeedbackEnum.AUX_Input);
            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged event, unlike ActiveItem.
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }

        public System.Windows.Controls.Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }


        /// <summary>
        /// This setter and the plain settings below follow one pattern: store the field, notify the
        /// view, then pass the stored value to UpdateObjectDictionary under the name registered in
        /// the constructor.
        /// </summary>
        public Byte Direction
        {
            get { return direction; }
            set
            {
                direction = value;
                OnPropertyChanged("Direction");
                UpdateObjectDictionary("Direction", direction);
            }
        }

        public float WindMinSpeed
        {
            get { return windMinSpeed; }
            set
            {
                windMinSpeed = value;
                OnPropertyChanged("WindMinSpeed");
                UpdateObjectDictionary("WindMinSpeed", windMinSpeed);
            }
        }

        public float WindMaxSpeed
        {
            get { return windMaxSpeed; }
            set
            {
                windMaxSpeed = value;
                OnPropertyChanged("WindMaxSpeed");
                UpdateObjectDictionary("WindMaxSpeed", windMaxSpeed);
            }
        }

        public float RateLimit1
        {
            get { return rateLimit1; }
            set
            {
                rateLimit1 = value;
                OnPropertyChanged("RateLimit1");
                UpdateObjectDictionary("RateLimit1", rateLimit1);
            }
        }

        public float RateLimit2
        {
            get { return rateLimit2; }
            set
            {
                rateLimit2 = value;
                OnPropertyChanged("RateLimit2");
                UpdateObjectDictionary("RateLimit2", rateLimit2);
            }
        }

        public float PowerThreeshold1
        {
            get { return powerThreeshold1; }
            set
            {
                powerThreeshold1 = value;
                OnPropertyChanged("PowerThreeshold1");
                UpdateObjectDictionary("PowerThreeshold1", powerThreeshold1);
            }
        }

        public float PowerThreeshold2
        {
            get { return powerThreeshold2; }
            set
            {
                powerThreeshold2 = value;
                OnPropertyChanged("PowerThreeshold2");
                UpdateObjectDictionary("PowerThreeshold2", powerThreeshold2);
            }
        }

        public float PowerThreeshold3
        {
            get { return powerThreeshold3; }
            set
            {
                powerThreeshold3 = value;
                OnPropertyChanged("PowerThreeshold3");
                UpdateObjectDictionary("PowerThreeshold3", powerThreeshold3);
            }
        }

        public float OverTime
        {
            get { return overTime; }
            set
            {
                overTime = value;
                OnPropertyChanged("OverTime");
                UpdateObjectDictionary("OverTime", overTime);
            }
        }

        public float NominalTime
        {
            get { return nominalTime; }
            set
            {
                nominalTime = value;
                OnPropertyChanged("NominalTime");
                UpdateObjectDictionary("NominalTime", nominalTime);
            }
        }

        public float KpOverPower
        {
            get { return kpOverPower; }
            set
            {
                kpOverPower = value;
                OnPropertyChanged("KpOverPower");
                UpdateObjectDictionary("KpOverPower", kpOverPower);
            }
        }

        public float TiOverPower
        {
            get { return tiOverPower; }
            set
            {
                tiOverPower = value;
                OnPropertyChanged("TiOverPower");
                UpdateObjectDictionary("TiOverPower", tiOverPower);
            }
        }

        public float JTurbina
        {
            get { return jTurbina; }
            set
            {
                jTurbina = value;
                OnPropertyChanged("JTurbina");
                UpdateObjectDictionary("JTurbina", jTurbina);
            }
        }

        /// <summary>
        /// Any value of 1 or more makes isStartEnabled true, so 2 from EnableCommand2 also counts
        /// as started. IsAutoMode2 needs exactly 1. Notifications for the dependent properties go
        /// out before the value is passed on.
        /// </summary>
        public Byte StartGen
        {
            get { return startGen; }
            set
            {
                startGen = value;
                isStartEnabled = startGen >= 1;
                OnPropertyChanged("StartGen");
                OnPropertyChanged("IsAutoMode2");
                OnPropertyChanged("IsStartEnabled");
                UpdateObjectDictionary("StartGen", StartGen);
            }
        }

        public float ConstantPower
        {
            get { return constantPower; }
            set
            {
                constantPower = value;
                OnPropertyChanged("ConstantPower");
                UpdateObjectDictionary("ConstantPower", constantPower);
            }
        }

        /// <summary>
        /// Controls only whether DisableCommand can run. Nothing here sends it to the drive.
        /// </summary>
        public Boolean IsGenEnable
        {
            get { return isGenEnable; }
            set
            {
                isGenEnable = value;
                OnPropertyChanged("IsGenEnable");
            }
        }

        /// <summary>
        /// Stored with no notification and no conversion. A later change does not recompute
        /// brakingTorque, which is only updated when MaximumTorqueCiA402 is set.
        /// </summary>
        public UInt32 RatedCurrent
        {
            get { return ratedCurrent; }
            set
            {
                ratedCurrent = value;
            }
        }

        public UInt16 MaximumTorqueCiA402
        {
            get { return maximumTorqueCiA402; }
            set
            {
                maximumTorqueCiA402 = value;
                // Both values are scaled down by 1000 and multiplied, then rounded to one decimal.
                // Example: RatedCurrent 12000 and value 1500 give 12 * 1.5 = 18.0.
                this.brakingTorque = ((float)this.RatedCurrent / 1000.0f) * (value / 1000.0f);
                this.brakingTorque = Math.Round(this.brakingTorque, 1);
                UpdateObjectDictionary("MaximumTorqueCiA402", value);
                // Only BrakingTorque is announced here. No notification is raised under the name
                // MaximumTorqueCiA402.
                OnPropertyChanged("BrakingTorque");
            }
        }

        public Double BrakingTorque
        {
            get { return brakingTorque; }
            set
            {
                // Negative input is clamped to 0. The setter never stores brakingTorque directly.
                // With writeEnabled it converts to the raw torque and lets the MaximumTorqueCiA402
                // setter recompute, forward and notify. Without writeEnabled the input is
                // discarded.
                value = Math.Max(value, 0.0);
                if (writeEnabled)
                {
                    // Inverse of the conversion above: 18.0 / (12000 / 1000) * 1000 = 1500,
                    // rounded to a whole number before the cast to UInt16.
                    this.MaximumTorqueCiA402 = (UInt16)Math.Round(value / ((float)this.RatedCurrent / 1000.0f) * 1000.0);
                }
            }
        }

        public Byte ManualControl
        {
            get { return manualControl; }
            set
            {
                manualControl = value;
                // Only 1 means manual. A value of 0, or any other value, leaves automatic mode on.
                isManualMode = (manualControl == 1);
                UpdateObjectDictionary("ManualControl", manualControl);
                OnPropertyChanged("IsManualMode");
                OnPropertyChanged("IsAutoMode");
                OnPropertyChanged("IsAutoMode2");
            }
        }

        /// <summary>
        /// Counterpart of ManualControl for the view. It writes 1 or 0 back under the ManualControl
        /// name but raises no ManualControl notification.
        /// </summary>
        public Boolean IsManualMode
        {
            get { return isManualMode; }
            set
            {
                isManualMode = value;

                if (isManualMode)
                {
                    manualControl = 1;
                }
                else
                {
                    manualControl = 0;
                }
                UpdateObjectDictionary("ManualControl", manualControl);
                OnPropertyChanged("IsManualMode");
                OnPropertyChanged("IsAutoMode");
                OnPropertyChanged("IsAutoMode2");
            }
        }

        /// <summary>
        /// Turns a true/false state into StartGen 1 or 0 and passes it on under the StartGen name.
        /// Setting true while StartGen is 2 replaces it with 1. No StartGen notification is raised.
        /// </summary>
        public Boolean IsStartEnabled
        {
            get { return isStartEnabled; }
            set
            {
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
            get { return windSpeedThreeshold; }
            set
            {
                if (writeEnabled)
                {
                    // Converts the shown speed to the stored value, rounded to two decimals.
                    // Example: 3.0 with a factor of 1.25 gives 3.75. Setting the display
                    // afterwards does not loop, because that setter only calls back here when the
                    // two disagree.
                    windSpeedThreeshold = (float)Math.Round(value * this.voltPerMtPerSec, 2);
                    OnPropertyChanged("WindSpeedThreeshold");
                    UpdateObjectDictionary("WindSpeedThreeshold", windSpeedThreeshold);
                    this.WindSpeedThreesholdDisplay = value;
                }
                else
                {
                    // With writing disabled, the incoming value is treated as the stored form.
                    // Only the display is updated, through the display setter's own division, and
                    // windSpeedThreeshold is left unchanged. Example: 3.75 with a factor of 1.25
                    // shows 3.0.
                    float tmp = value / VoltPerMtPerSec;

                    if (this.WindSpeedThreesholdDisplay != tmp)
                    {
                        this.WindSpeedThreesholdDisplay = value;
                    }
                }
            }
        }

        public float VoltPerMtPerSec
        {
            get { return voltPerMtPerSec; }
            set
            {
                // The comparison uses the unrounded input. So 1.251 against a stored 1.25 still
                // passes, and 1.25 is stored and forwarded again.
                if (value != voltPerMtPerSec)
                {
                    voltPerMtPerSec = (float)Math.Round(value, 2);
                    OnPropertyChanged("VoltPerMtPerSec");
                    UpdateObjectDictionary("VoltPerMtPerSec", voltPerMtPerSec);
                    // Re-applies the shown speed so the stored threshold follows the new factor.
                    // With writeEnabled, a display of 3.0 and a new factor of 1.5 store 4.5.
                    this.WindSpeedThreeshold = this.WindSpeedThreesholdDisplay;
                }
            }
        }

        public float WindSpeedThreesholdDisplay
        {
            get { return windSpeedThreesholdDisplay; }
            set
            {
                if (writeEnabled)
                {
                    // The equality guard ends the back-and-forth with WindSpeedThreeshold. Setting
                    // the field first matters: that setter assigns the same value back here, and
                    // this check then ignores it.
                    if (value != windSpeedThreesholdDisplay)
                    {
                        windSpeedThreesholdDisplay = value;

                        // Skips the write when the stored value already corresponds to the new
                        // display value. With a factor of 0, this float division gives infinity or
                        // NaN, the comparison below is true, and the write goes ahead.
                        float tmp = this.WindSpeedThreeshold / VoltPerMtPerSec;

                        if (value != tmp)
                        {
                            this.WindSpeedThreeshold = value;
                        }
                        OnPropertyChanged("WindSpeedThreesholdDisplay");
                    }
                }
                else
                {
                    // Divides a value given in stored units by the factor for display, without
                    // rounding and without sending anything to the drive.
                    windSpeedThreesholdDisplay = (value) / VoltPerMtPerSec;

                    OnPropertyChanged("WindSpeedThreesholdDisplay");
                }
            }
        }

        /// <summary>
        /// Computed from isManualMode. It is announced by the ManualControl and IsManualMode
        /// setters.
        /// </summary>
        public Boolean IsAutoMode
        {
            get { return !isManualMode; }
        }

        public Boolean IsAutoMode2
        {
            // True only in automatic mode with StartGen exactly 1. StartGen 2 makes it false.
            get { return (!isManualMode) && this.StartGen == 1; }
        }

        public ICommand EnableCommand
        {
            get
            {
                if (enableCommand == null)
                {
                    // Created on first access and reused afterwards.
                    enableCommand = new DelegateCommand(EnableCommandExecuted, EnableCommandCanExecute);
                }

                return enableCommand;
            }
        }

        private Boolean EnableCommandCanExecute()
        {
            // Offered only while connected and stopped, meaning StartGen is 0.
            return (connectionManager.IsConnected && this.StartGen==0);
        }

        private void EnableCommandExecuted()
        {
            this.StartGen = 1;
        }

        public ICommand DisableCommand
        {
            get
            {
                if (disableCommand == null)
                {
                    disableCommand = new DelegateCommand(DisableCommandExecuted, DisableCommandCanExecute);
                }

                return disableCommand;
            }
        }

        private Boolean DisableCommandCanExecute()
        {
            // isGenEnable starts as true, so this stays false until IsGenEnable is set to false.
            return (connectionManager.IsConnected && IsGenEnable==false);
        }

        private void DisableCommandExecuted()
        {
            // Sends StartGen 0, then sets IsGenEnable back to true, which makes this command
            // unavailable again.
            this.StartGen = 0;
            IsGenEnable = true;
        }

        public ICommand EnableCommand2
        {
            get
            {
                if (enableCommand2 == null)
                {
                    enableCommand2 = new DelegateCommand(EnableCommand2Executed, EnableCommand2CanExecute);
                }

                return enableCommand2;
            }
        }

        /// <summary>
        /// The initial value true keeps DisableCommand unavailable from the start.
        /// </summary>
        private bool isGenEnable = true;

        private Boolean EnableCommand2CanExecute()
        {
            // Offered while connected unless StartGen is already 2, so it can move either 0 or 1
            // to 2.
            return (connectionManager.IsConnected && this.StartGen !=2);
        }

        private void EnableCommand2Executed()
        {
            this.StartGen = 2;
        }
        #endregion Public properties

        #region CTOR

        public ValvotoVelocityViewModel(DriveAxis axis)
    : base(axis)
        {

            // Registers each property's drive object name before the power-curve view model is
            // created.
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
            // Revision 5 or later, or an axis that has a vel_kp_over object, uses the dedicated
            // over-power objects. Otherwise KpOverPower and TiOverPower are linked to vel_kp and
            // vel_ki and edit those objects instead.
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
            AddProperty("StartGen", "AVVIA");
            AddProperty("DriveStatus", "statusWord");
            AddProperty("SelectionCode", "sensorSelectionCode");

            // MaximumTorqueCiA402 and RatedCurrent feed the BrakingTorque conversion.
            // VoltPerMtPerSec and vel_minima feed the wind speed threshold conversion.
            AddProperty("MaximumTorqueCiA402", "maxTorque");
            AddProperty("RatedCurrent", "motorRatedCurrent");
            AddProperty("ManualControl", "manualControl");
            AddProperty("VoltPerMtPerSec", "voltPerMtPerSec");
            AddProperty("WindSpeedThreeshold", "vel_minima");

            powerCurveViewModel = new PowerCurveViewModel(axis);


        }

        #endregion CTOR

        #region Command/button logic


        /// <summary>
        /// Refreshes in a fixed order: base class, then the active child if one is set, then the
        /// power-curve view model.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }

            this.powerCurveViewModel.RefreshContent();

        }

        /// <summary>
        /// Same order as RefreshContent, using the synchronous reload.
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            this.powerCurveViewModel.ReloadViewSync();

        }


        #endregion Command/button logic

        #region Config Lookup commands

        /// <summary>
        /// Created lazily with only an execute delegate.
        /// </summary>
        private DelegateCommand<System.Windows.Controls.Control> configLookupTableCommand;
        public ICommand ConfigLookupTableCommand
        {
            get
            {
                if (configLookupTableCommand == null)
                {
                    configLookupTableCommand = new DelegateCommand<System.Windows.Controls.Control>(ConfigLookupTableExecuted);
                }

                return configLookupTableCommand;
            }
        }

        private void ConfigLookupTableExecuted(System.Windows.Controls.Control parameter)
        {
            // Reloads the curve data synchronously before the dialog opens, so the dialog starts
            // from current values. Both this view model and powerCurveViewModel are then passed to
            // ShowDialog.
            this.powerCurveViewModel.ReloadViewSync();

            this.dialogService.ShowDialog<PowerCurveView>(this, powerCurveViewModel);


        }

        #endregion  Config Lookup commands
    }
}
