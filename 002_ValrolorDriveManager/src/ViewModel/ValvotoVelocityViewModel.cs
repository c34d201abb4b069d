/*
 * Drives the wind-generator settings screen for one axis. The constructor registers each property
 * with a drive object name, and most setters store the value, notify the binding and call
 * UpdateObjectDictionary with the property name. Several values are derived: the status word is
 * masked to a fault or state, the sensor selection code's high byte sets IsSensorless, braking
 * torque and the maximum-torque word convert into each other through the rated current, and the
 * wind-speed threshold exists as a raw value and a display speed linked by VoltPerMtPerSec.
 * Manual/auto and start/stop each have a byte and a boolean view of one field, and three commands
 * set StartGen to 0, 1 or 2.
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
	/// Uses writeEnabled, connectionManager, dialogService, AddProperty and UpdateObjectDictionary
	/// from the base class throughout the setters and commands.
	/// </summary>
	internal class ValvotoVelocityViewModel : AbstractViewModel
	{
        #region Private Members

        //power Graph
        private readonly PowerCurveViewModel powerCurveViewModel = null;


        //Enum and Constant
        private const UInt16 FSM_MASK = 0x8100;
        /// <summary>
        /// Stores the status word masked with FSM_MASK, which keeps only bits 0x8000 and 0x0100.
        /// When both bits are set, the value becomes ERROR.
        /// </summary>
        private DriveStatusWindGenEnum driveState;
        /// <summary>
        /// Set only inside the SelectionCode setter and used there alone, to decide IsSensorless.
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
        /// Begins as true. DisableCommand is offered only while this is false, and running it
        /// restores true.
        /// </summary>
        private bool isGenEnable = true;
        private float constantPower;
        private UInt32 ratedCurrent;
        private UInt16 maximumTorqueCiA402;
        /// <summary>
        /// The BrakingTorque setter never writes this. The MaximumTorqueCiA402 setter recomputes it
        /// whenever a torque word is stored.
        /// </summary>
        private Double brakingTorque;
        private byte manualControl;
        private bool isManualMode;
        private bool isStartEnabled;

        /// <summary>
        /// The raw threshold. On the primary axis it equals the display speed times
        /// voltPerMtPerSec, rounded to two decimals.
        /// </summary>
        private float windSpeedThreeshold;
        private float voltPerMtPerSec;
        /// <summary>
        /// The speed the operator sees. On the primary axis it is the typed value; elsewhere it is
        /// the raw threshold divided by VoltPerMtPerSec.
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
                // Example: 0x81FF masks to 0x8100, which equals the mask and so becomes ERROR.
                // 0x0155 masks to 0x0100 and stays that enum value. A word with neither bit set
                // masks to 0.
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
                // Shifts the high byte down, so 0x0402 gives 4; the low byte does not matter here.
                // Only a match with AUX_Input sets IsSensorless. This setter raises no notice for
                // SelectionCode itself.
                velocityFeedback = (PositionVelocityFeedbackEnum)((SelectionCode & 0xFF00) >> 8);

                if (velocityFeedback == PositionVelocityFeedbackEnum.AUX_Input)
                    IsSensorless = true;
                else
                    IsSensorless = false;
            }
        }

        /// <summary>
        /// Raises no change notice. RefreshContent and ReloadViewSync use it to forward their calls
        /// when a child view model is set.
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
        /// Direction through JTurbina, and ConstantPower, each store the value, raise the notice
        /// and then call UpdateObjectDictionary. The name passed is the property name, not the
        /// drive object name registered with AddProperty.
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
                // Both 1 and 2 count as started here. IsAutoMode2 requires exactly 1, so both
                // derived properties are announced again.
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
        /// Never sent to UpdateObjectDictionary; this is a local flag that only enables
        /// DisableCommand.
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
        /// Holds milliamps. Setting it neither raises a notice nor refreshes brakingTorque, which
        /// keeps using the current held when the torque word last arrived.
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
                // Both values are divided by 1000 before multiplying. Example: RatedCurrent 4000
                // mA and a torque word of 2500 give 4.0 × 2.5 = 10.0 Nm.
                float fValue = (float)value / 1000f;
                // compute the braking torque
                brakingTorque = (double)aRatedCurrent * fValue;//in Nm

                // Rounded to one decimal, so 10.04 shows as 10.0.
                brakingTorque = Math.Round(brakingTorque, 1);

                // The unscaled word is passed on, and only BrakingTorque is announced.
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
                // Values below 0 become 0. On anything but the primary axis the input is
                // discarded.
                value = Math.Max(value, 0);
                if (writeEnabled)
                {
                    // Reverses the formula: 10.0 Nm with RatedCurrent 4000 mA gives 10.0 / 4.0 ×
                    // 1000 = 2500. That is stored through the MaximumTorqueCiA402 setter, so the
                    // shown torque is rebuilt from the rounded word.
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
                // Manual only when the byte is 1; every other value means automatic. IsAutoMode
                // and IsAutoMode2 depend on isManualMode, so they are announced again.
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
                // The field is written directly, so no ManualControl notice is raised. The value
                // sent is 1 or 0 under the ManualControl name.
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
                // Does not go through StartGen, so that property raises no notice. This path
                // yields only 1 or 0, never 2.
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
                    // Scales the typed speed to a raw threshold: 4.0 with a factor of 1.5 stores
                    // and sends 6.0. The display is then set to 4.0, and the display setter stops
                    // if it already holds that value or if 6.0 / 1.5 equals it.
                    windSpeedThreeshold = (float)Math.Round(value * voltPerMtPerSec, 2);
                    OnPropertyChanged("WindSpeedThreeshold");
                    UpdateObjectDictionary("WindSpeedThreeshold", windSpeedThreeshold);
                    WindSpeedThreesholdDisplay = value;
                }
                else
                {
                    // On other axes the incoming value is raw. It is kept in
                    // windSpeedThreeshold and passed to the display setter, which divides it, only
                    // when the converted speed differs from the current display.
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
                // The field must hold the new factor before the last line runs, because the
                // threshold setter multiplies by it. Example on the primary axis: display 4.0 with
                // a new factor of 2.0 sends 8.0.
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

                        // Turns the stored raw threshold back into a speed to skip resending a
                        // value that already matches. Otherwise WindSpeedThreeshold scales and
                        // sends, then calls back with the same value, which the first check
                        // ignores.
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
                    // Divides the raw value by the factor: 6.0 with 1.5 shows 4.0.
                    windSpeedThreesholdDisplay = value / VoltPerMtPerSec;
                    OnPropertyChanged("WindSpeedThreesholdDisplay");
                }
            }
        }






        /// <summary>
        /// Has no setter. The ManualControl and IsManualMode setters announce its changes.
        /// </summary>
        public bool IsAutoMode
        {
            get
            {
                return !isManualMode;
            }
        }

        /// <summary>
        /// Requires automatic control and StartGen equal to 1, so StartGen 2 gives false.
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
        /// Available only while connected with StartGen at 0, so it cannot be used from 1 or 2.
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
        /// Requires IsGenEnable to be false, which in this class only its public setter can do.
        /// </summary>
        private bool DisableCommandCanExecute()
        {
            return connectionManager.IsConnected && IsGenEnable == false;
        }
        private void DisableCommandExecuted()
        {
            // Setting 0 through StartGen also clears IsStartEnabled and sends the value. Restoring
            // IsGenEnable to true then disables this command.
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
        /// Available from 0 or 1. It sets StartGen to 2, which IsStartEnabled counts as started but
        /// IsAutoMode2 does not.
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

        public ValvotoVelocityViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = UIStrings.ViewModelWindGenMode;

            // Registers each property of this class with a drive object name.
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
            // The drive object names for KpOverPower and TiOverPower depend on the axis software
            // revision. For example, revision 4 maps to vel_kp and vel_ki, and revision 5, or any
            // firmware whose dictionary has vel_kp_over, to vel_kp_over and vel_Ti_over.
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

            // These registrations supply the inputs to the derived properties: status masking,
            // sensor detection, braking torque and manual/auto mode.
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
            // Runs the base class first, then the child if one is active, then the power-curve
            // view model. The power-curve view model is assigned once in the constructor and is
            // readonly, so it is never null here.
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
            // Uses the same three-step order as RefreshContent.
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
                    // Built once on first access and then reused.
                    configLookupTableCommand = new DelegateCommand<Control>(this.ConfigLookupTableExecuted);
                }

                return configLookupTableCommand;
            }
        }

        private void ConfigLookupTableExecuted(Control parameter)
        {
            //power Graph
            powerCurveViewModel.ReloadViewSync();
            // The power-curve view model is reloaded right before ShowDialog receives it together
            // with this view model.
            dialogService.ShowDialog<PowerCurveView>(this, powerCurveViewModel);
        }

        private DelegateCommand<Control> configLookupTableCommand;

        #endregion
	}
}
