/*
 * Binds the wind-generator settings screen to a drive axis. The constructor registers each
 * property with a drive object name. Most setters store the value, raise a change notice and pass
 * the value to UpdateObjectDictionary under the property's own name. Some values are derived: the
 * status word is masked, the sensor selection code sets IsSensorless, braking torque converts to
 * and from the maximum-torque word through the rated current, and the wind-speed threshold is kept
 * both raw and scaled by VoltPerMtPerSec. StartGen and ManualControl each have a boolean twin that
 * writes the same field, and three commands move StartGen among 0, 1 and 2.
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
	/// <summary>
	/// The setters and commands below use writeEnabled, connectionManager, dialogService,
	/// AddProperty and UpdateObjectDictionary, which come from the base class.
	/// </summary>
	internal class WindGenMode2ViewModel: AbstractViewModel
	{
        #region Private Members

        //power Graph
        private readonly PowerCurveViewModel powerCurveViewModel = null;


        //Enum and Constant
        private const UInt16 FSM_MASK = 0x8100;
        /// <summary>
        /// Holds the status word after masking with FSM_MASK, so only bits 0x8000 and 0x0100
        /// survive; the case where both are set is replaced by ERROR.
        /// </summary>
        private DriveStatusWindGenEnum driveState;
        /// <summary>
        /// Written only from the high byte of SelectionCode and read only to decide IsSensorless.
        /// </summary>
        private PositionVelocityFeedbackEnum velocityFeedback;

        private Boolean isSensorless;
        private UInt16 selectionCode;

        //Active control
        private AbstractViewModel activeViewModel;
        private Control activeItem;

        //Parameters Local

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
        /// <summary>
        /// Starts true. DisableCommand can run only while this is false, and DisableCommandExecuted
        /// puts it back to true.
        /// </summary>
        private bool isGenEnable = true;
        private float constantPower;
        private UInt32 ratedCurrent;
        private UInt16 maximumTorqueCiA402;
        /// <summary>
        /// Never assigned by the BrakingTorque setter. Only the MaximumTorqueCiA402 setter
        /// recomputes it, so it always follows the last torque word received.
        /// </summary>
        private Double brakingTorque;
        private byte manualControl;
        private bool isManualMode;
        private bool isStartEnabled;

        /// <summary>
        /// The raw threshold. On the primary axis it is the display speed times voltPerMtPerSec,
        /// rounded to two decimals.
        /// </summary>
        private float windSpeedThreeshold;
        private float voltPerMtPerSec;
        /// <summary>
        /// The operator-facing wind speed. On the primary axis it is what was typed; on other axes
        /// it is the incoming raw threshold divided by VoltPerMtPerSec.
        /// </summary>
        private float windSpeedThreesholdDisplay;



        //Command
        private ICommand enableCommand;
        private ICommand disableCommand;
        private ICommand enableCommand2;


        #endregion

        #region Public Property

        public DriveStatusWindGenEnum DriveStatus
        {
            get
            {
                return driveState;
            }
            set
            {
                // Example: 0x8123 masks to 0x8100, equals the mask and becomes ERROR. 0x0137 masks
                // to 0x0100 and is kept as that enum value. Any word with neither bit set masks to
                // 0.
                driveState = (DriveStatusWindGenEnum)(value & (DriveStatusWindGenEnum)FSM_MASK);

                // Fault status
                if (driveState == (DriveStatusWindGenEnum)FSM_MASK)
                    driveState = DriveStatusWindGenEnum.ERROR;

                OnPropertyChanged("DriveStatus");
            }
        }

        public Boolean IsSensorless
        {
            get
            {
                return isSensorless;
            }
            set
            {
                isSensorless = value;
                OnPropertyChanged("IsSensorless");
            }
        }

        public UInt16 SelectionCode
        {
            get
            {
                return selectionCode;
            }
            set
            {
                selectionCode = value;
                // The high byte picks the feedback source, and the low byte plays no part here:
                // 0x0302 shifts down to 3. IsSensorless becomes true only when that byte matches
                // AUX_Input. SelectionCode itself raises no change notice.
                velocityFeedback = (PositionVelocityFeedbackEnum)((SelectionCode & 0xFF00) >> 8);

                if (velocityFeedback == PositionVelocityFeedbackEnum.AUX_Input)
                    IsSensorless = true;
                else
                    IsSensorless = false;
            }
        }

        /// <summary>
        /// Has no change notice. RefreshContent and ReloadViewSync read it to pass their calls down
        /// to the child view model when one is set.
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }

        public Control ActiveItem
        {
            get
            {
                return activeItem;
            }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        /// <summary>
        /// Direction through JTurbina, and ConstantPower, all follow one pattern: store, notify the
        /// binding, then pass the value on under the property name rather than the drive object
        /// name given to AddProperty.
        /// </summary>
        public byte Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
                OnPropertyChanged("Direction");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("Direction", direction);
            }
        }

        public float WindMinSpeed
        {
            get
            {
                return windMinSpeed;
            }
            set
            {
                windMinSpeed = value;
                OnPropertyChanged("WindMinSpeed");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("WindMinSpeed", windMinSpeed);
            }
        }
        public float WindMaxSpeed
        {
            get
            {
                return windMaxSpeed;
            }
            set
            {
                windMaxSpeed = value;
                OnPropertyChanged("WindMaxSpeed");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("WindMaxSpeed", windMaxSpeed);
            }
        }
        public float RateLimit1
        {
            get
            {
                return rateLimit1;
            }
            set
            {
                rateLimit1 = value;
                OnPropertyChanged("RateLimit1");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("RateLimit1", rateLimit1);
            }
        }
        public float RateLimit2
        {
            get
            {
                return rateLimit2;
            }
            set
            {
                rateLimit2 = value;
                OnPropertyChanged("RateLimit2");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("RateLimit2", rateLimit2);
            }
        }
        public float PowerThreeshold1
        {
            get
            {
                return powerThreeshold1;
            }
            set
            {
                powerThreeshold1 = value;
                OnPropertyChanged("PowerThreeshold1");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("PowerThreeshold1", powerThreeshold1);
            }
        }
        public float PowerThreeshold2
        {
            get
            {
                return powerThreeshold2;
            }
            set
            {
                powerThreeshold2 = value;
                OnPropertyChanged("PowerThreeshold2");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("PowerThreeshold2", powerThreeshold2);
            }
        }
        public float PowerThreeshold3
        {
            get
            {
                return powerThreeshold3;
            }
            set
            {
                powerThreeshold3 = value;
                OnPropertyChanged("PowerThreeshold3");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("PowerThreeshold3", powerThreeshold3);
            }
        }
        public float OverTime
        {
            get
            {
                return overTime;
            }
            set
            {
                overTime = value;
                OnPropertyChanged("OverTime");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("OverTime", overTime);
            }
        }
        public float NominalTime
        {
            get
            {
                return nominalTime;
            }
            set
            {
                nominalTime = value;
                OnPropertyChanged("NominalTime");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("NominalTime", nominalTime);
            }
        }
        public float KpOverPower
        {
            get
            {
                return kpOverPower;
            }
            set
            {
                kpOverPower = value;
                OnPropertyChanged("KpOverPower");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("KpOverPower", kpOverPower);
            }
        }
        public float TiOverPower
        {
            get
            {
                return tiOverPower;
            }
            set
            {
                tiOverPower = value;
                OnPropertyChanged("TiOverPower");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("TiOverPower", tiOverPower);
            }
        }
        public float JTurbina
        {
            get
            {
                return jTurbina;
            }
            set
            {
                jTurbina = value;
                OnPropertyChanged("JTurbina");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("JTurbina", jTurbina);
            }
        }
        public byte StartGen
        {
            get
            {
                return startGen;
            }
            set
            {
                startGen = value;
                // Any nonzero value, including the 2 from EnableCommand2, counts as started for
                // IsStartEnabled. IsAutoMode2 still needs exactly 1, which is why both are
                // announced again here.
                isStartEnabled = startGen >= 1 ? true : false;
                OnPropertyChanged("StartGen");
                OnPropertyChanged("IsAutoMode2");
                OnPropertyChanged("IsStartEnabled");

                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("StartGen", StartGen);
            }
        }
        public float ConstantPower
        {
            get
            {
                return constantPower;
            }
            set
            {
                constantPower = value;
                OnPropertyChanged("ConstantPower");
                // STB did not refresh when value is Updated on Remote side
                UpdateObjectDictionary("ConstantPower", constantPower);
            }
        }

        /// <summary>
        /// Not passed to UpdateObjectDictionary, so this is a screen-side flag whose only effect
        /// here is to gate DisableCommand.
        /// </summary>
        public Boolean IsGenEnable
        {
            get
            {
                return isGenEnable;
            }
            set
            {
                isGenEnable = value;
                OnPropertyChanged("IsGenEnable");
            }
        }

        /// <summary>
        /// Stores milliamps without recomputing brakingTorque or raising a notice. BrakingTorque
        /// therefore reflects the rated current held when MaximumTorqueCiA402 was last set.
        /// </summary>
        public UInt32 RatedCurrent
        {
            get
            {
                return ratedCurrent;
            }
            set
            {
                ratedCurrent = value;
            }
        }
        public UInt16 MaximumTorqueCiA402
        {
            get
            {
                return maximumTorqueCiA402;
            }
            set
            {
                maximumTorqueCiA402 = value;

                // get the currentBase in A
                float aRatedCurrent = (float)RatedCurrent / 1000f;//mA
                // Both inputs are scaled down by 1000. Example: RatedCurrent 5000 mA and a torque
                // word of 1500 give 5.0 × 1.5 = 7.5 Nm; a zero word or zero current gives 0.
                float fValue = (float)value / 1000f;
                // compute the braking torque
                brakingTorque = (double)aRatedCurrent * fValue;//in Nm

                // Rounds to one decimal, so 7.54 is shown as 7.5.
                brakingTorque = Math.Round(brakingTorque, 1);

                // The raw word is sent unchanged, and only BrakingTorque is announced; the
                // MaximumTorqueCiA402 property itself raises no notice.
                UpdateObjectDictionary("MaximumTorqueCiA402", value);
                OnPropertyChanged("BrakingTorque");
            }
        }
        public Double BrakingTorque
        {
            get
            {
                return brakingTorque;
            }
            set
            {
                // Negative torques are clamped to 0. Unless this is the primary axis, the value is
                // dropped and nothing is sent.
                value = Math.Max(value, 0);
                if (writeEnabled)
                {
                    // Inverts the formula above. 7.5 Nm with RatedCurrent 5000 mA gives 7.5 / 5.0
                    // × 1000 = 1500. That goes through the MaximumTorqueCiA402 setter, so
                    // BrakingTorque is recomputed from the rounded word rather than kept as typed.
                    double perMille = Math.Round((value / (RatedCurrent / 1000f)) * 1000);
                    if (RatedCurrent > 0 && perMille <= UInt16.MaxValue)
                        MaximumTorqueCiA402 = (UInt16)perMille;
                }
            }
        }

        public byte ManualControl
        {
            get
            {
                return manualControl;
            }
            set
            {
                manualControl = value;
                // Only 1 means manual; 0 or any other byte counts as automatic. Both IsAutoMode
                // properties read isManualMode, so they are announced again.
                isManualMode = manualControl == 1 ? true : false;
                UpdateObjectDictionary("ManualControl", manualControl);
                OnPropertyChanged("IsManualMode");
                OnPropertyChanged("IsAutoMode");
                OnPropertyChanged("IsAutoMode2");
            }
        }
        public Boolean IsManualMode
        {
            get
            {
                return isManualMode;
            }
            set
            {
                isManualMode = value;
                // Writes the field directly, so ManualControl raises no change notice. The drive
                // side still receives 1 or 0 under the ManualControl name.
                if (isManualMode) manualControl = 1;
                else manualControl = 0;

                UpdateObjectDictionary("ManualControl", manualControl);
                OnPropertyChanged("IsManualMode");
                OnPropertyChanged("IsAutoMode");
                OnPropertyChanged("IsAutoMode2");
            }
        }

        public Boolean IsStartEnabled
        {
            get
            {
                return isStartEnabled;
            }
            set
            {
                isStartEnabled = value;
                // Bypasses the StartGen setter, so no StartGen notice is raised. Checking gives 1
                // and unchecking gives 0; this path never produces 2.
                if (isStartEnabled) startGen = 1;
                else startGen = 0;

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
                    // Converts a typed speed to the raw threshold: 3.5 with voltPerMtPerSec 2.0
                    // stores and sends 7.0. The display is then set to 3.5. When the display
                    // already holds it, or 7.0 / 2.0 matches it, the display setter does not call
                    // back here.
                    windSpeedThreeshold = (float)Math.Round(value * voltPerMtPerSec, 2);
                    OnPropertyChanged("WindSpeedThreeshold");
                    UpdateObjectDictionary("WindSpeedThreeshold", windSpeedThreeshold);
                    WindSpeedThreesholdDisplay = value;
                }
                else
                {
                    // On other axes the argument is the raw threshold. It is stored in
                    // windSpeedThreeshold and handed to the display setter, which divides
                    // it, but only when the converted value differs from the current display.
                    windSpeedThreeshold = value;
                    float valueCalculated = value / VoltPerMtPerSec;
                    if (WindSpeedThreesholdDisplay != valueCalculated)
                    {
                        WindSpeedThreesholdDisplay = value;
                    }
                }
            }
        }
        public float VoltPerMtPerSec
        {
            get { return voltPerMtPerSec; }
            set
            {
                // The new factor must be stored before the last line, because WindSpeedThreeshold
                // multiplies by the field. Example on the primary axis: display 3.5 and a new
                // factor of 2.5 send a threshold of 8.75.
                if (value != voltPerMtPerSec)
                {
                    voltPerMtPerSec = (float)Math.Round((double)value, 2);
                    OnPropertyChanged("VoltPerMtPerSec");
                    UpdateObjectDictionary("VoltPerMtPerSec", voltPerMtPerSec);
                    WindSpeedThreeshold = writeEnabled ? WindSpeedThreesholdDisplay : windSpeedThreeshold;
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
                    if (value != windSpeedThreesholdDisplay)
                    {
                        windSpeedThreesholdDisplay = value;

                        // Converts the stored raw threshold back to a speed. A display change that
                        // already matches it is not sent again. A mismatch goes through
                        // WindSpeedThreeshold, which scales, sends and returns here with the same
                        // value, where the first check ends the loop.
                        float valueCalculated = WindSpeedThreeshold / VoltPerMtPerSec;
                        if (value != valueCalculated)
                        {
                            WindSpeedThreeshold = value;
                        }

                        OnPropertyChanged("WindSpeedThreesholdDisplay");
                    }
                }
                else
                {
                    // Divides the raw threshold into a speed: 7.0 with a factor of 2.0 displays
                    // 3.5.
                    windSpeedThreesholdDisplay = value / VoltPerMtPerSec;
                    OnPropertyChanged("WindSpeedThreesholdDisplay");
                }
            }
        }






        /// <summary>
        /// Read-only. Changes are announced by the ManualControl and IsManualMode setters.
        /// </summary>
        public bool IsAutoMode
        {
            get
            {
                return !isManualMode;
            }
        }

        /// <summary>
        /// True only under automatic control with StartGen exactly 1; StartGen 2 leaves it false.
        /// </summary>
        public bool IsAutoMode2
        {
            get
            {
                return !isManualMode && (StartGen == 1);
            }
        }

        public ICommand EnableCommand
        {
            get
            {
                if (enableCommand == null)
                {
                    enableCommand = new DelegateCommand(this.EnableCommandExecuted, this.EnableCommandCanExecute);
                }
                return enableCommand;
            }
        }

        /// <summary>
        /// Start is offered only while connected and with StartGen at 0, so it is unavailable from
        /// both 1 and 2.
        /// </summary>
        private bool EnableCommandCanExecute()
        {
            return connectionManager.IsConnected && StartGen == 0;
        }
        private void EnableCommandExecuted()
        {
            StartGen = 1;
        }







        public ICommand DisableCommand
        {
            get
            {
                if (disableCommand == null)
                {
                    disableCommand = new DelegateCommand(this.DisableCommandExecuted, this.DisableCommandCanExecute);
                }
                return disableCommand;
            }
        }
        /// <summary>
        /// Needs IsGenEnable to be false. Within this class, only the public IsGenEnable setter can
        /// make it false.
        /// </summary>
        private bool DisableCommandCanExecute()
        {
            return connectionManager.IsConnected && IsGenEnable == false;
        }
        private void DisableCommandExecuted()
        {
            // Writing 0 through StartGen also clears IsStartEnabled and sends the value. Setting
            // IsGenEnable back to true then makes this command unavailable again.
            StartGen = 0;
            // Reset the control
            IsGenEnable = true;          
        }

        public ICommand EnableCommand2
        {
            get
            {
                if (enableCommand2 == null)
                {
                    enableCommand2 = new DelegateCommand(this.EnableCommand2Executed, this.EnableCommand2CanExecute);
                }
                return enableCommand2;
            }
        }
        /// <summary>
        /// Offered from any StartGen other than 2, including 1. Running it sets 2, which
        /// IsStartEnabled treats as started but IsAutoMode2 does not.
        /// </summary>
        private bool EnableCommand2CanExecute()
        {
            return connectionManager.IsConnected && (StartGen != 2);
        }
        private void EnableCommand2Executed()
        {
            StartGen = 2;
        }

        #endregion


        #region Constructor

        public WindGenMode2ViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = UIStrings.ViewModelWindGenMode;

            // Each call registers a property of this class with a drive object name.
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
            // KpOverPower and TiOverPower use different drive object names depending on the axis
            // software revision. Revision 5 or later, or a dictionary with vel_kp_over, uses
            // vel_kp_over and vel_Ti_over; other firmware uses vel_kp and vel_ki.
            if(axis.SWVersion.Revision >= 5 || ObjectExists("vel_kp_over"))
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

            // These entries back the derived properties: DriveStatus masking, IsSensorless,
            // BrakingTorque through maxTorque and motorRatedCurrent, and the manual/auto flags.
            AddProperty("DriveStatus", "statusWord");
            AddProperty("SelectionCode", "sensorSelectionCode");
            AddProperty("MaximumTorqueCiA402", "maxTorque");
            AddProperty("RatedCurrent", "motorRatedCurrent");
            AddProperty("ManualControl", "manualControl");

            AddProperty("VoltPerMtPerSec", "voltPerMtPerSec");
            AddProperty("WindSpeedThreeshold", "vel_minima");

            //power Graph
            powerCurveViewModel = new PowerCurveViewModel(axis);
        }
        #endregion

        #region Abstract Method Overrides

        public override void RefreshContent()
        {
            // The order is fixed: first the base properties, then the active child if one is set,
            // then the power-curve view model. That last one is assigned in the constructor and is
            // readonly, so it needs no null check.
            base.RefreshContent();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }

            //power Graph
            powerCurveViewModel.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            // Follows the same order as RefreshContent: base first, then the optional child, then
            // the power curve.
            base.ReloadViewSync();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            //power Graph
            powerCurveViewModel.ReloadViewSync();
        }

        #endregion

        #region Commands

        public ICommand ConfigLookupTableCommand
        {
            get
            {
                if (configLookupTableCommand == null)
                {
                    // Created on first read and reused afterwards.
                    configLookupTableCommand = new DelegateCommand<Control>(this.ConfigLookupTableExecuted);
                }

                return configLookupTableCommand;
            }
        }

        private void ConfigLookupTableExecuted(Control parameter)
        {
            //power Graph
            powerCurveViewModel.ReloadViewSync();
            // The power-curve view model is reloaded just before the dialog opens. ShowDialog is
            // given this view model and the power-curve view model.
            dialogService.ShowDialog<PowerCurveView>(this, powerCurveViewModel);
        }

        private DelegateCommand<Control> configLookupTableCommand;

        #endregion
	}
}
