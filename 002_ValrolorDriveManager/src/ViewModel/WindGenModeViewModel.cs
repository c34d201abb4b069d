/*
 * Backs the wind-generator screen. Its properties mirror drive table objects linked in the
 * constructor, and most setters notify the view and write the value back through
 * UpdateObjectDictionary. Several values are derived: the status word gives a drive state, the
 * sensor selection code gives IsSensorless, maxTorque scaled by the rated current gives
 * BrakingTorque, and vel_minima is shown divided by VoltPerMtPerSec. StartGen and ManualControl
 * each have a Boolean twin kept in step with them, and three commands write StartGen as 0, 1 or 2.
 * A power-curve view model is owned here, refreshed with this one and shown in a dialog.
 */
namespace Valrolor.DriveManager.ViewModel
{
    using Valrolor.DriveManager.Model;
    using Valrolor.DriveManager.Resources;
    using Valrolor.DriveManager.View.OperationModes;
    using System;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;

    internal class WindGenModeViewModel : AbstractViewModel
    {
        /// <summary>
        /// Created in the constructor and never replaced, so refresh, reload and the dialog command
        /// use it without a null check.
        /// </summary>
        private readonly PowerCurveViewModel powerCurveViewModel;
        /// <summary>
        /// Keeps bits 15 and 8 of the status word; both set at once is reported as ERROR.
        /// </summary>
        private const UInt16 FSM_MASK = 0x8100;
        private DriveStatusWindGenEnum driveState;
        private PositionVelocityFeedbackEnum velocityFeedback;
        private Boolean isSensorless;
        private UInt16 selectionCode;
        private AbstractViewModel activeViewModel;
        private Control activeItem;
        private byte direction;
        private Single windMinSpeed;
        private Single windMaxSpeed;
        private Single rateLimit1;
        private Single rateLimit2;

        private Single powerThreeshold1;
        private Single powerThreeshold2;
        private Single powerThreeshold3;
        private Single overTime;
        private Single nominalTime;
        private Single kpOverPower;
        private Single tiOverPower;
        private Single jTurbina;
        private Byte startGen;
        private Single constantPower;
        private Boolean isGenEnable = true;
        private UInt32 ratedCurrent;
        private UInt16 maximumTorqueCiA402;
        private Double brakingTorque;
        private Byte manualControl;
        private Boolean isManualMode;
        private Boolean isStartEnabled;
        private Single windSpeedThreeshold;
        private Single voltPerMtPerSec;
        private Single windSpeedThreesholdDisplay;
        private ICommand enableCommand;
        private ICommand disableCommand;
        private ICommand enableCommand2;

        public DriveStatusWindGenEnum DriveStatus
        {
            get
            {
                return this.driveState;
            }

            set
            {
                // For example, 0x8137 masks to 0x8100 and becomes ERROR, while 0x0137 masks to
                // 0x0100 and is kept as it is.
                this.driveState = (DriveStatusWindGenEnum)((UInt16)value & FSM_MASK);
                if ((UInt16)this.driveState == FSM_MASK)
                {
                    this.driveState = DriveStatusWindGenEnum.ERROR;
                }

                // The status only flows in: nothing is written back to the drive.
                this.OnPropertyChanged("DriveStatus");
            }
        }

        public Boolean IsSensorless
        {
            get
            {
                return this.isSensorless;
            }
            set
            {
                this.isSensorless = value;
                this.OnPropertyChanged("IsSensorless");
            }
        }

        public UInt16 SelectionCode
        {
            get
            {
                return this.selectionCode;
            }

            set
            {
                // The high byte selects the velocity feedback source, so 0x0302 gives 3.
                // IsSensorless is true only when that source is AUX_Input. The code is never
                // written back, and only IsSensorless is announced.
                this.selectionCode = value;
                this.velocityFeedback = (PositionVelocityFeedbackEnum)((this.SelectionCode & (UInt16)0xFF00) >> 8);
                this.IsSensorless = this.velocityFeedback == PositionVelocityFeedbackEnum.AUX_Input;
            }
        }

        public AbstractViewModel ActiveViewModel
        {
            get
            {
                return this.activeViewModel;
            }

            set
            {
                this.activeViewModel = value;
            }
        }

        public Control ActiveItem
        {
            get
            {
                return this.activeItem;
            }

            set
            {
                this.activeItem = value;
                this.OnPropertyChanged("ActiveItem");
            }
        }

        public Byte Direction
        {
            get
            {
                return this.direction;
            }

            set
            {
                this.direction = value;
                this.OnPropertyChanged("Direction");
                this.UpdateObjectDictionary("Direction", this.direction);
            }
        }

        public Single WindMinSpeed
        {
            get
            {
                return this.windMinSpeed;
            }

            set
            {
                this.windMinSpeed = value;
                this.OnPropertyChanged("WindMinSpeed");
                this.UpdateObjectDictionary("WindMinSpeed", this.windMinSpeed);
            }
        }

        public Single WindMaxSpeed
        {
            get
            {
                return this.windMaxSpeed;
            }

            set
            {
                this.windMaxSpeed = value;
                this.OnPropertyChanged("WindMaxSpeed");
                this.UpdateObjectDictionary("WindMaxSpeed", this.windMaxSpeed);
            }
        }

        public Single RateLimit1
        {
            get
            {
                return this.rateLimit1;
            }

            set
            {
                this.rateLimit1 = value;
                this.OnPropertyChanged("RateLimit1");
                this.UpdateObjectDictionary("RateLimit1", this.rateLimit1);
            }
        }

        public Single RateLimit2
        {
            get
            {
                return this.rateLimit2;
            }

            set
            {
                this.rateLimit2 = value;
                this.OnPropertyChanged("RateLimit2");
                this.UpdateObjectDictionary("RateLimit2", this.rateLimit2);
            }
        }

        public Single PowerThreeshold1
        {
            get
            {
                return this.powerThreeshold1;
            }

            set
            {
                this.powerThreeshold1 = value;
                this.OnPropertyChanged("PowerThreeshold1");
                this.UpdateObjectDictionary("PowerThreeshold1", this.powerThreeshold1);
            }
        }

        public Single PowerThreeshold2
        {
            get
            {
                return this.powerThreeshold2;
            }

            set
            {
                this.powerThreeshold2 = value;
                this.OnPropertyChanged("PowerThreeshold2");
                this.UpdateObjectDictionary("PowerThreeshold2", this.powerThreeshold2);
            }
        }

        public Single PowerThreeshold3
        {
            get
            {
                return this.powerThreeshold3;
            }

            set
            {
                this.powerThreeshold3 = value;
                this.OnPropertyChanged("PowerThreeshold3");
                this.UpdateObjectDictionary("PowerThreeshold3", this.powerThreeshold3);
            }
        }

        public Single OverTime
        {
            get
            {
                return this.overTime;
            }

            set
            {
                this.overTime = value;
                this.OnPropertyChanged("OverTime");
                this.UpdateObjectDictionary("OverTime", this.overTime);
            }
        }

        public Single NominalTime
        {
            get
            {
                return this.nominalTime;
            }

            set
            {
                this.nominalTime = value;
                this.OnPropertyChanged("NominalTime");
                this.UpdateObjectDictionary("NominalTime", this.nominalTime);
            }
        }

        public Single KpOverPower
        {
            get
            {
                return this.kpOverPower;
            }

            set
            {
                this.kpOverPower = value;
                this.OnPropertyChanged("KpOverPower");
                this.UpdateObjectDictionary("KpOverPower", this.kpOverPower);
            }
        }

        public Single TiOverPower
        {
            get
            {
                return this.tiOverPower;
            }

            set
            {
                this.tiOverPower = value;
                this.OnPropertyChanged("TiOverPower");
                this.UpdateObjectDictionary("TiOverPower", this.tiOverPower);
            }
        }

        public Single JTurbina
        {
            get
            {
                return this.jTurbina;
            }

            set
            {
                this.jTurbina = value;
                this.OnPropertyChanged("JTurbina");
                this.UpdateObjectDictionary("JTurbina", this.jTurbina);
            }
        }

        public Byte StartGen
        {
            get
            {
                return this.startGen;
            }

            set
            {
                this.startGen = value;

                // Any non-zero value counts as started, including 2 from EnableCommand2, while
                // IsAutoMode2 needs exactly 1.
                this.isStartEnabled = this.startGen >= 1;

                this.OnPropertyChanged("StartGen");
                // Both derived properties are announced here because they depend on StartGen but
                // have no setter path of their own.
                this.OnPropertyChanged("IsAutoMode2");
                this.OnPropertyChanged("IsStartEnabled");
                this.UpdateObjectDictionary("StartGen", this.StartGen);
            }
        }

        public Single ConstantPower
        {
            get
            {
                return this.constantPower;
            }

            set
            {
                this.constantPower = value;
                this.OnPropertyChanged("ConstantPower");
                this.UpdateObjectDictionary("ConstantPower", this.constantPower);
            }
        }

        public Boolean IsGenEnable
        {
            get
            {
                return this.isGenEnable;
            }

            set
            {
                this.isGenEnable = value;
                this.OnPropertyChanged("IsGenEnable");
            }
        }

        public UInt32 RatedCurrent
        {
            get
            {
                return this.ratedCurrent;
            }

            set
            {
                // Stored without notification or write-back; it serves only as the scale for
                // BrakingTorque.
                this.ratedCurrent = value;
            }
        }

        public UInt16 MaximumTorqueCiA402
        {
            get
            {
                return this.maximumTorqueCiA402;
            }
            set
            {
                this.maximumTorqueCiA402 = value;

                // Both values are read in thousandths. Rated current 12000 with maxTorque 500
                // gives 12 × 0.5 = 6.0, rounded to one decimal. The result uses whatever
                // RatedCurrent holds at this moment, and setting RatedCurrent alone does not
                // recompute it.
                this.brakingTorque = (Double)((Single)this.RatedCurrent / 1000) * (Double)(value / 1000f);
                this.brakingTorque = Math.Round(this.brakingTorque, 1);

                this.UpdateObjectDictionary("MaximumTorqueCiA402", value);

                // maxTorque goes to the drive unchanged; only the derived BrakingTorque is
                // announced.
                this.OnPropertyChanged("BrakingTorque");
            }
        }

        public Double BrakingTorque
        {
            get
            {
                return this.brakingTorque;
            }
            set
            {
                // A negative torque is raised to 0 before conversion.
                value = Math.Max(value, 0);

                // Only while writeEnabled is set is the torque turned back into maxTorque, whose setter
                // then recomputes and announces BrakingTorque. Otherwise the input is dropped and
                // the field keeps its value. For example, 6.0 with rated current 12000 gives 6 /
                // 12 × 1000 = 500, which maps back to 6.0.
                if (this.writeEnabled)
                {
                    this.MaximumTorqueCiA402 = (UInt16)(Math.Round(value / ((Single)this.RatedCurrent / 1000) * 1000));
                }
            }
        }

        public Byte ManualControl
        {
            get
            {
                return this.manualControl;
            }

            set
            {
                this.manualControl = value;
                // Only 1 means manual; any other byte, including 2, counts as auto.
                this.isManualMode = this.manualControl == 1;

                // ManualControl itself is not announced; only the three Boolean views of it are.
                this.UpdateObjectDictionary("ManualControl", this.manualControl);
                this.OnPropertyChanged("IsManualMode");
                this.OnPropertyChanged("IsAutoMode");
                this.OnPropertyChanged("IsAutoMode2");
            }
        }

        public Boolean IsManualMode
        {
            get
            {
                return this.isManualMode;
            }

            set
            {
                // This is the two-way twin of ManualControl: true writes 1 and false writes 0 to
                // the same drive object, with the same notifications.
                this.isManualMode = value;

                if (this.isManualMode)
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
        public Boolean IsStartEnabled
        {
            get
            {
                return this.isStartEnabled;
            }

            set
            {
                // The field is set directly, not through StartGen, so no StartGen notification is
                // raised, and a stored 2 becomes 1 when this is set true.
                this.isStartEnabled = value;

                if (this.isStartEnabled)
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
        public Single WindSpeedThreeshold
        {
            get
            {
                return this.windSpeedThreeshold;
            }

            set
            {
                // While writeEnabled is set, value is the speed the user entered. The drive gets that
                // speed times VoltPerMtPerSec, rounded to two decimals (3 × 1.25 = 3.75), and the
                // entered speed becomes the display value.
                if (this.writeEnabled)
                {
                    this.windSpeedThreeshold = (Single)Math.Round(value * this.VoltPerMtPerSec, 2);
                    this.OnPropertyChanged("WindSpeedThreeshold");
                    this.UpdateObjectDictionary("WindSpeedThreeshold", this.windSpeedThreeshold);
                    this.WindSpeedThreesholdDisplay = value;
                }
                else
                {
                    // A value from the drive updates only the display, through its setter, which
                    // divides by VoltPerMtPerSec (3.75 / 1.25 = 3). The backing field keeps its
                    // previous value in this branch.
                    Single el = value / this.VoltPerMtPerSec;
                    if (this.WindSpeedThreesholdDisplay != el)
                    {
                        this.WindSpeedThreesholdDisplay = value;
                    }
                }
            }
        }

        public Single VoltPerMtPerSec
        {
            get
            {
                return this.voltPerMtPerSec;
            }

            set
            {
                // The unrounded input is compared with the rounded stored value, so 1.254 against
                // a stored 1.25 still runs the branch and stores 1.25 again.
                if (value != this.voltPerMtPerSec)
                {
                    this.voltPerMtPerSec = (Single)Math.Round(value, 2);
                    this.OnPropertyChanged("VoltPerMtPerSec");
                    this.UpdateObjectDictionary("VoltPerMtPerSec", this.voltPerMtPerSec);
                    // While writeEnabled is set, re-applies the displayed speed so the drive threshold
                    // follows the new factor: a display of 3 with the factor changed from 1.25 to
                    // 2 writes 6.00. Otherwise the display follows the next vel_minima value.
                    if (this.writeEnabled)
                    {
                        this.WindSpeedThreeshold = this.WindSpeedThreesholdDisplay;
                    }
                }
            }
        }

        public Single WindSpeedThreesholdDisplay
        {
            get
            {
                return this.windSpeedThreesholdDisplay;
            }

            set
            {
                if (this.writeEnabled)
                {
                    // This equality check ends the mutual recursion: WindSpeedThreeshold calls
                    // back into this setter with the same value, which then does nothing. For
                    // example, display 4, factor 1.25 and threshold 3.75 give el 3, which differs
                    // from 4, so the threshold becomes 5.00 and the re-entry stops.
                    if (value != this.windSpeedThreesholdDisplay)
                    {
                        this.windSpeedThreesholdDisplay = value;
                        Single el = this.WindSpeedThreeshold / this.VoltPerMtPerSec;
                        if (value != el)
                        {
                            this.WindSpeedThreeshold = value;
                        }

                        this.OnPropertyChanged("WindSpeedThreesholdDisplay");
                    }
                }
                else
                {
                    // While writeEnabled is clear the incoming value is in drive units and is
                    // divided down to the displayed speed.
                    this.windSpeedThreesholdDisplay = value / this.VoltPerMtPerSec;
                    this.OnPropertyChanged("WindSpeedThreesholdDisplay");
                }
            }
        }

        public Boolean IsAutoMode
        {
            get
            {
                return !this.isManualMode;
            }
        }

        public Boolean IsAutoMode2
        {
            get
            {
                // True only in auto mode with StartGen exactly 1; a start through EnableCommand2
                // (value 2) leaves it false.
                return !this.isManualMode && this.StartGen == 1;
            }
        }

        public ICommand EnableCommand
        {
            get
            {
                if (this.enableCommand == null)
                {
                    this.enableCommand = new DelegateCommand(this.EnableCommandExecuted,
                                                             this.EnableCommandCanExecute);
                }
                return this.enableCommand;
            }
        }

        private Boolean EnableCommandCanExecute()
        {
            // Enable writes 1 and is offered only from the stopped state 0. EnableCommand2 writes
            // 2 and is offered from any state except 2.
            return this.connectionManager.IsConnected && this.StartGen == 0;
        }

        private void EnableCommandExecuted()
        {
            this.StartGen = 1;
        }

        public ICommand DisableCommand
        {
            get
            {
                if (this.disableCommand == null)
                {
                    this.disableCommand = new DelegateCommand(
                        this.DisableCommandExecuted,
                        this.DisableCommandCanExecute);
                }
                return this.disableCommand;
            }
        }

        private Boolean DisableCommandCanExecute()
        {
            // Unlike the Enable commands, Disable is gated on the local IsGenEnable flag, not on
            // StartGen. Running it writes 0 and sets the flag back to true.
            return this.connectionManager.IsConnected && !this.IsGenEnable;
        }

        private void DisableCommandExecuted()
        {
            this.StartGen = 0;
            this.IsGenEnable = true;
        }

        public ICommand EnableCommand2
        {
            get
            {
                if (this.enableCommand2 == null)
                {
                    this.enableCommand2 = new DelegateCommand(this.EnableCommand2Executed,
                                                              this.EnableCommand2CanExecute);
                }
                return this.enableCommand2;
            }
        }

        private Boolean EnableCommand2CanExecute()
        {
            // Allowed from both 0 and 1, so the generator can move straight from StartGen 1 to 2.
            return this.connectionManager.IsConnected && this.StartGen != 2;
        }

        private void EnableCommand2Executed()
        {
            this.StartGen = 2;
        }

        // costruttore
        public WindGenModeViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = UIStrings.ViewModelWindGenMode;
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
            // From firmware revision 5 on, or with vel_kp_over in the dictionary, the over-power
            // gains use vel_kp_over and vel_Ti_over; older firmware uses vel_kp and vel_ki.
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
            // maxTorque and motorRatedCurrent together produce BrakingTorque, which has no drive
            // object of its own.
            this.AddProperty("MaximumTorqueCiA402", "maxTorque");
            this.AddProperty("RatedCurrent", "motorRatedCurrent");
            this.AddProperty("ManualControl", "manualControl");
            // VoltPerMtPerSec is the factor between vel_minima on the drive and the speed shown in
            // WindSpeedThreesholdDisplay.
            this.AddProperty("VoltPerMtPerSec", "voltPerMtPerSec");
            this.AddProperty("WindSpeedThreeshold", "vel_minima");
            this.powerCurveViewModel = new PowerCurveViewModel(axis);
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
            if (this.ActiveViewModel != null)
            {
                this.ActiveViewModel.RefreshContent();
            }

            // The power curve is refreshed on every refresh of this screen, even though it is
            // shown only in its dialog.
            this.powerCurveViewModel.RefreshContent();
        }

        public override void ReloadViewSync()
        {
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
            // The power curve is reloaded before the dialog opens, so the dialog starts from the
            // drive's current values.
            this.powerCurveViewModel.ReloadViewSync();
            this.dialogService.ShowDialog<PowerCurveView>(
                this,
                this.powerCurveViewModel);
        }
    }
}
