/*
 * Backs the linear homing screen by binding properties to drive parameters and decoding the status
 * word into a homing state. It also converts stroke length and the two stroke limits between
 * encoder increments and user units. Each conversion divides increments by EncoderIncs, multiplies
 * by Feed and by PositionIncs2User_itf from the axis factor group, and rounds to four decimals.
 * The limit setters also run the inverse. EnableCommand sets bit 4 of ControlLocal, and the status
 * setter clears it while homing is HOMING_ON_GOING. WorkingMode and Locmod keep each other in
 * step, with the mode in the low four bits and bit 4 preserved.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View model used for linearmm homing
    /// </summary>
    class HomingLinearViewModel : AbstractViewModel
    {
        #region Private Properties

        private AbstractViewModel activeViewModel;

        /// <summary>
        /// View Active Item
        /// </summary>
        private System.Windows.Controls.Control activeItem;

        /// <summary>
        /// Drive Global State
        /// </summary>
        private UInt16 driveState;

        /// <summary>
        /// Homing status
        /// </summary>
        private HomingLinearStatusEnum _homingStatus;

        /// <summary>
        /// Mirror of the controlLocal parameter. This class only ever sets or clears bit 4
        /// (VOLTAGE_ENABLE_MASK) in it.
        /// </summary>
        private UInt16 controlLocal;

        private int homingLinearSpeed;

        private float homingCurrentLimit;

        // Parameters used in the calculation of mm strokes
        private uint encoderIncs;

        /// <summary>
        /// Multiplier applied after increments are divided by encoderIncs. Like encoderIncs, it is
        /// only read here and never written to the drive.
        /// </summary>
        private uint feed;

        /// <summary>
        /// Holds the converted user-unit value, not the raw increments handed to the setter.
        /// </summary>
        private double strokeLength;

        private float homingStrokeRatio;

        /// <summary>
        /// Raw limit in increments as exchanged with the drive. A value of -1 is passed to
        /// leftLimit unconverted.
        /// </summary>
        private int leftLimitCiA402;

        private double leftLimit;

        /// <summary>
        /// Raw second limit in increments, with the same -1 pass-through as the left limit.
        /// </summary>
        private int rightLimitCiA402;

        private double rightLimit;

        private StrokePositionStatusEnum positionStatus;

        /// <summary>
        /// The low four bits of locmod carry the working mode.
        /// </summary>
        private const int LOCMOD_MASK = 0xF;
        /// <summary>
        /// Bit 4. It is kept when the mode part of locmod changes, and it is set in controlLocal by
        /// EnableCommand.
        /// </summary>
        private const int VOLTAGE_ENABLE_MASK = 0x10;

        private WorkingModeEnum workingMode;
        private sbyte locmod;
        #endregion

        #region Public Properties

        /// <summary>
        /// Supplies PositionIncs2User_itf for every increment-to-user conversion below.
        /// </summary>
        public FactorGroup FactorGroup { get { return this.dataService.Axis.FactorGroup; } }

        /// <summary>
        /// ViewModel Active Item
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set
            {
                activeViewModel = value;
            }
        }

        /// <summary>
        /// View Active Item
        /// </summary>
        public System.Windows.Controls.Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                this.OnPropertyChanged("ActiveItem");
            }
        }

        /// <summary>
        /// Actual Status of Homing
        /// </summary>
        public HomingLinearStatusEnum HomingStatus
        {
            get { return _homingStatus; }
            set
            {
                // Keep the drive state and obtain only homing status bits
                driveState = (UInt16)value;
                // The whole status word is kept in driveState, and bits 12 and 13 become the
                // homing status, always 0 to 3. For example, 0x1027 is stored as is and yields
                // (0x1027 & 0x3000) >> 12 = 1.
                _homingStatus = (HomingLinearStatusEnum)(((UInt16)value & 0x3000) >> 12);
                // While homing is running, bit 4 of ControlLocal is cleared (0xFFEF is every bit
                // except 0x10). Assigning through the property also writes the parameter.
                if (_homingStatus == HomingLinearStatusEnum.HOMING_ON_GOING)
                {
                    ControlLocal &= 0xFFEF;
                }

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        public UInt16 ControlLocal
        {
            get { return controlLocal; }
            set
            {
                controlLocal = value;
                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), controlLocal);
                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        public int HomingLinearSpeed
        {
            get { return homingLinearSpeed; }
            set
            {
                homingLinearSpeed = value;

                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value);

                this.OnPropertyChanged("HomingLinearSpeed");
            }
        }

        public float HomingCurrentLimit
        {
            get { return homingCurrentLimit; }
            set
            {
                homingCurrentLimit = value;

                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value);

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Only stored and shown. Stroke and limits already converted are not recalculated when it
        /// changes.
        /// </summary>
        public uint EncoderIncs
        {
            get { return encoderIncs; }
            set
            {
                encoderIncs = value;
                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        public uint Feed
        {
            get { return feed; }
            set
            {
                feed = value;
                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// The setter converts and displays but never calls UpdateObjectDictionary, so this value
        /// is not written back.
        /// </summary>
        public double StrokeLength
        {
            get { return strokeLength; }
            set
            {
                // Takes raw increments and stores user units. For example, 20000 increments with
                // EncoderIncs 4096, Feed 10 and factor 1 give 20000 / 4096 × 10 = 48.828125,
                // stored as 48.8281. EncoderIncs of 0 gives 0.
                double encoderRev = 0;
                if (encoderIncs != 0)
                {
                    encoderRev = ((double)value / (double)encoderIncs) * feed;
                }
                strokeLength = System.Math.Round(encoderRev * FactorGroup.PositionIncs2User_itf, 4);

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        public float HomingStrokeRatio
        {
            get { return homingStrokeRatio; }
            set
            {
                homingStrokeRatio = value;

                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value);

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        public int LeftLimitCiA402
        {
            get { return leftLimitCiA402; }
            set
            {
                leftLimitCiA402 = value;

                // -1 is copied straight through, so the user-unit limit also reads -1.
                if (value == -1)
                {
                    leftLimit = value;
                }
                else
                {
                    double encoderRev = 0;
                    if (encoderIncs != 0)
                    {
                        encoderRev = ((double)value / (double)encoderIncs) * feed;
                    }
                    leftLimit = System.Math.Round(encoderRev * FactorGroup.PositionIncs2User_itf, 4);
                }

                // Raw increments go to the drive, and only LeftLimit is notified, as the view
                // shows the converted value.
                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value);

                this.OnPropertyChanged("LeftLimit");
            }
        }

        public double LeftLimit
        {
            get { return leftLimit; }
            set
            {
                // Inverse conversion, rounded to whole increments and sent through
                // LeftLimitCiA402, which recomputes leftLimit from the rounded value. For example,
                // 48.8281 with factor 1, Feed 10 and EncoderIncs 4096 gives 19999.99, so 20000
                // increments, shown again as 48.8281. A zero Feed changes nothing.
                if (feed == 0)
                    return;
                double encoder = (((double)value / FactorGroup.PositionIncs2User_itf) / feed) * encoderIncs;
                LeftLimitCiA402 = (int)System.Math.Round(encoder);
            }
        }

        public int RightLimitCiA402
        {
            get { return rightLimitCiA402; }
            set
            {
                rightLimitCiA402 = value;

                // Same -1 pass-through as the left limit.
                if (value == -1)
                {
                    rightLimit = value;
                }
                else
                {
                    double encoderRev = 0;
                    if (encoderIncs != 0)
                    {
                        encoderRev = ((double)value / (double)encoderIncs) * feed;
                    }
                    rightLimit = System.Math.Round(encoderRev * FactorGroup.PositionIncs2User_itf, 4);
                }

                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value);

                this.OnPropertyChanged("RightLimit");
            }
        }

        public double RightLimit
        {
            get { return rightLimit; }
            set
            {
                // Same inverse conversion as LeftLimit, applied to the second limit.
                if (feed == 0)
                    return;
                double encoder = (((double)value / FactorGroup.PositionIncs2User_itf) / feed) * encoderIncs;
                RightLimitCiA402 = (int)System.Math.Round(encoder);
            }
        }

        public StrokePositionStatusEnum PositionStatus
        {
            get { return positionStatus; }
            set
            {
                // Round-trips through UInt16, so only the low 16 bits of the assigned value
                // survive.
                positionStatus = (StrokePositionStatusEnum)(UInt16)value;
                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Axis Working Mode
        /// </summary>
        public WorkingModeEnum WorkingMode
        {
            get { return workingMode; }
            set
            {
                workingMode = value;

                // The combined byte is sent only when writes are enabled. Otherwise the mode is
                // just stored and shown.
                if (this.writeEnabled == true)
                {
                    // Keeps bit 4 of the current locmod and adds the mode value. For example,
                    // locmod 0x13 with a mode value of 2 gives 0x10 + 2 = 0x12.
                    this.Locmod = (sbyte)((this.locmod & VOLTAGE_ENABLE_MASK) + (int)workingMode);
                }

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Axis Working Mode in protocol format (NO SET FORCE MODE CAN BE SET)
        /// </summary>
        public sbyte Locmod
        {
            get { return locmod; }
            set
            {
                locmod = value;

                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value);

                // Setting the field rather than the property keeps this from calling back into the
                // WorkingMode setter and writing again. The mode always matches the low four bits
                // just written.
                workingMode = (WorkingModeEnum)(this.locmod & LOCMOD_MASK);
                this.OnPropertyChanged("WorkingMode");
            }
        }

        private System.Windows.Input.ICommand enableCommand;

        public System.Windows.Input.ICommand EnableCommand
        {
            get
            {
                if (enableCommand == null)
                {
                    enableCommand = new DelegateCommand(EnableCommandExecuted,
                                                           EnableCommandCanExecute);
                }
                return enableCommand;
            }
        }

        private Boolean EnableCommandCanExecute()
        {
            // True only when connected, in Local mode, and the last status word masked with 0x6F
            // equals 0x27. For example, 0x0027 and 0x0037 pass because bit 4 is outside the mask,
            // while 0x0023 fails.
            return connectionManager.IsConnected &&
                   (this.WorkingMode == WorkingModeEnum.Local) &&
                   (this.driveState & 0x6F) == 0x27;
        }

        private void EnableCommandExecuted()
        {
            // Sets bit 4 and writes controlLocal. The HomingStatus setter clears the bit again
            // once the status word reports HOMING_ON_GOING.
            this.ControlLocal |= VOLTAGE_ENABLE_MASK;

            // Makes WPF re-evaluate EnableCommandCanExecute, whose inputs change without going
            // through the command.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region Constructor and internal methods

        public HomingLinearViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Linear Homing";

            // statusWord feeds HomingStatus, which also keeps the whole word in driveState for
            // EnableCommandCanExecute.
            this.AddProperty("HomingStatus", "statusWord");
            this.AddProperty("ControlLocal", "controlLocal");
            this.AddProperty("HomingLinearSpeed", "lm_homing_linear_speed");
            this.AddProperty("HomingCurrentLimit", "lm_homing_current_limit");
            // Parameters used in the calculation of mm strokes
            this.AddProperty("StrokeLength", "strokeLength");
            this.AddProperty("EncoderIncs", "encoderIncrements");
            this.AddProperty("Feed", "feed");
            // The locmod parameter is bound to Locmod, which derives WorkingMode from the low bits.
            this.AddProperty("Locmod", "locmod");
            this.AddProperty("HomingStrokeRatio", "strokeTolerance");
            this.AddProperty("LeftLimitCiA402", "safePosition1");
            this.AddProperty("RightLimitCiA402", "safePosition2");
            this.AddProperty("PositionStatus", "strokeEndLimitStatus");
        }

        /// <summary>
        /// Refreshes this view model's own parameters first, then the inner view model when one is
        /// set.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();

            // Refresh Inner ViewModels
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        #endregion

        #region Commands

        public override void ReloadViewSync()
        {
            // Base Implementation
            base.ReloadViewSync();

            // Inner Implementation
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

        }

        #endregion
    }
}
