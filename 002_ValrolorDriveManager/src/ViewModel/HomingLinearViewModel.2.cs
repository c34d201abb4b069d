/*
 * Presents the linear-homing parameters and status of a drive axis, and converts stroke limits
 * between encoder increments and user units. A raw status word assigned to HomingStatus is kept in
 * driveState and reduced to a two-bit homing state. EnableCommand sets bit 4 of ControlLocal when
 * the drive state and working mode allow it, and an ongoing homing clears that bit again. Limits
 * come in pairs: the CiA402 setters take increments and derive the user-unit value, while the
 * user-unit setters convert back and go through the CiA402 setters. Every conversion uses
 * encoderIncs, feed and FactorGroup.PositionIncs2User_itf as they stand at the time of the call.
 */
using System;
using System.Text;
using System.Timers;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;
namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Modello della visualizzazione Homing tipo Lineare
    /// </summary>
    class HomingLinearViewModel : AbstractViewModel
    {
        // ViewModel da visualizzare attualmente
        private AbstractViewModel activeViewModel;
        /// <summary>
        /// ViewModel da visualizzare nell'interfaccia
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            // No notification is raised; this model never assigns a child itself, so the
            // forwarding overrides below act only if one is set from outside.
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }
        // Controllo da visualizzare nell'interfaccia
        private System.Windows.Controls.Control activeItem;
        /// <summary>
        /// Controllo da visualizzare nell'interfaccia
        /// </summary>
        public System.Windows.Controls.Control ActiveItem
        {
            get { return activeItem; }
            set 
            { 
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        public FactorGroup FactorGroup
        {
            get
            {
                // Read on every access, so the conversions always use the axis's current factor
                // group.
                return dataService.Axis.FactorGroup;
            }
        }

        // stato word
        private ushort driveState;
        private HomingLinearStatusEnum _homingStatus;
        public HomingLinearStatusEnum HomingStatus
        {
            get { return _homingStatus; }
            set
            {
                // The incoming value is a raw status word cast to the enum type; it is kept in
                // full in driveState for EnableCommandCanExecute.
                driveState = (ushort)value;
                // Keeps bits 12 and 13 only: a word of 0x2000 gives (0x2000 & 0x3000) >> 12 = 2.
                _homingStatus = (HomingLinearStatusEnum)(((ushort)value & 0x3000) >> 12);
                // While homing is ongoing, bit 4 of ControlLocal is cleared through the
                // ControlLocal setter, so the cleared word is also sent to UpdateObjectDictionary.
                if (_homingStatus == HomingLinearStatusEnum.HOMING_ON_GOING)
                    ControlLocal &= unchecked((ushort)~(0x01 << 4));
                OnPropertyChanged("HomingStatus");
            }
        }

        // controlLocal          word 
        private ushort controlLocal;
        public ushort ControlLocal
        {
            get { return controlLocal; }
            set
            {
                controlLocal = value;
                // The value goes to UpdateObjectDictionary before the notification, for every
                // assignment, including the bit changes made by EnableCommandExecuted and
                // HomingStatus.
                UpdateObjectDictionary("ControlLocal", controlLocal);
                OnPropertyChanged("ControlLocal");
            }
        }
        //lm_homing_linear_speed float
        private int homingLinearSpeed;
        public int HomingLinearSpeed
        {
            get { return homingLinearSpeed; }
            set
            {
                homingLinearSpeed = value;
                UpdateObjectDictionary("HomingLinearSpeed", value);
                OnPropertyChanged("HomingLinearSpeed");
            }
        }
        //lm_homing_current_limit float
        private float homingCurrentLimit;
        public float HomingCurrentLimit
        {
            get { return homingCurrentLimit; }
            set
            {
                homingCurrentLimit = value;
                UpdateObjectDictionary("HomingCurrentLimit", value);
                OnPropertyChanged("HomingCurrentLimit");
            }
        }

        // Encoder incs word
        private uint encoderIncs;
        public uint EncoderIncs
        {
            get { return encoderIncs; }
            set
            {
                // Only stored and notified; it feeds the increment-to-user conversions, which read
                // it when they run.
                encoderIncs = value;
                OnPropertyChanged("EncoderIncs");
            }
        }

        //feed word
        private uint feed;
        public uint Feed
        {
            get { return feed; }
            set
            {
                feed = value;
                OnPropertyChanged("Feed");
            }
        }
        //stroke length word
        private double strokeLength;
        public double StrokeLength
        {
            get { return strokeLength; }
            set
            {
                // Scales a stroke in increments to user units: value 8192, encoderIncs 4096 and
                // feed 10 give 8192 / 4096 * 10 = 20, then multiplied by PositionIncs2User_itf and
                // rounded to 4 decimals. With encoderIncs 0 the result is 0.
                double strokeLength_f = 0.0;
                if(encoderIncs!=0)
                    strokeLength_f = (double)(value / encoderIncs) * feed;
                strokeLength = Math.Round(strokeLength_f * FactorGroup.PositionIncs2User_itf, 4);
                OnPropertyChanged("StrokeLength");
            }
        }

        // strokeTolerance lm_homing_stroke_tolerance float 
        private float homingStrokeRatio;
        public float HomingStrokeRatio
        {
            get { return homingStrokeRatio; }
            set
            {
                // Only this raw value is passed on; no unit conversion is applied.
                homingStrokeRatio = value;
                UpdateObjectDictionary("HomingStrokeRatio", value);
                OnPropertyChanged("HomingStrokeRatio");
            }
        }

        //safePosition1 word
        private int leftLimitCiA402;
        public int LeftLimitCiA402
        {
            get { return leftLimitCiA402; }
            set
            {
                leftLimitCiA402 = value;
                // -1 is copied to the user-unit value unchanged and skips the conversion.
                if (value == -1)
                    leftLimit = value;
                else
                {
                    double leftLimit_f = 0.0;
                    if (encoderIncs != 0)
                        leftLimit_f = (double)(value / (double)encoderIncs) * feed;
                    leftLimit = Math.Round(leftLimit_f * FactorGroup.PositionIncs2User_itf, 4);
                }
                UpdateObjectDictionary("LeftLimitCiA402", value);
                // Notifies LeftLimit, the value bound in user units, while the increments
                // themselves go to UpdateObjectDictionary.
                OnPropertyChanged("LeftLimit");
            }
        }

        private double leftLimit;
        public double LeftLimit
        {
            get { return leftLimit; }
            set
            {
                // With feed 0 the input is dropped and no value is written.
                if (feed == 0)
                    return;
                // Inverse of the CiA402 conversion: 20 user units with factor 1, feed 10 and
                // encoderIncs 4096 give 20 / 1 / 10 * 4096 = 8192 increments. The result is
                // rounded to a whole increment, and the LeftLimitCiA402 setter then recomputes
                // leftLimit from that integer.
                double leftLimitCiA402_f = (double)value / (double)FactorGroup.PositionIncs2User_itf / feed * encoderIncs;
                LeftLimitCiA402 = (int)Math.Round(leftLimitCiA402_f);
            }
        }

        //safePosition2 word
        private int rightLimitCiA402;
        public int RightLimitCiA402
        {
            get { return rightLimitCiA402; }
            set
            {
                rightLimitCiA402 = value;
                // Mirrors LeftLimitCiA402: -1 passes through unchanged, any other value is scaled
                // by encoderIncs, feed and the factor group.
                if (value == -1)
                    rightLimit = value;
                else
                {
                    double rightLimit_f = 0.0;
                    if (encoderIncs != 0)
                        rightLimit_f = (double)(value / (double)encoderIncs) * feed;
                    rightLimit = Math.Round(rightLimit_f * FactorGroup.PositionIncs2User_itf, 4);
                }
                UpdateObjectDictionary("RightLimitCiA402", value);
                OnPropertyChanged("RightLimit");
            }
        }
        
        private double rightLimit;
        public double RightLimit
        {
            get { return rightLimit; }
            set
            {
                if (feed == 0)
                    return;
                // Divides by the factor and by feed, then multiplies by encoderIncs; feed 0 is
                // rejected above, and the rounded integer goes through RightLimitCiA402.
                double rightLimitCiA402_f = (double)value / (double)FactorGroup.PositionIncs2User_itf / feed * encoderIncs;
                RightLimitCiA402 = (int)Math.Round(rightLimitCiA402_f);
            }
        }

        private StrokePositionStatusEnum positionStatus;
        public StrokePositionStatusEnum PositionStatus
        {
            get { return positionStatus; }
            set
            {
                // The value is cast through ushort before storing, so the stored enum keeps only
                // the low 16 bits of what is assigned.
                positionStatus = (StrokePositionStatusEnum)(ushort)value;
                OnPropertyChanged("PositionStatus");
            }
        }

        private const Int32 LOCMOD_MASK = 0x0F;
        private const Int32 VOLTAGE_ENABLE_MASK = 0x10;
        private WorkingModeEnum workingMode;
        public WorkingModeEnum WorkingMode
        {
            get { return workingMode; }
            set
            {
                workingMode = value;
                if (writeEnabled)
                {
                    // Keeps bit 4 of locmod and puts the mode in the low nibble: locmod 0x12 with
                    // mode 1 gives 0x10 + 1 = 0x11. A mode above 15 would carry into bit 4, so
                    // modes must stay within 0 to 15.
                    Locmod = (sbyte)((locmod & VOLTAGE_ENABLE_MASK) + (Int32)workingMode);
                }
                OnPropertyChanged("WorkingMode");
            }
        }

        private SByte locmod;
        public SByte Locmod
        {
            get { return locmod; }
            set
            {
                locmod = value;
                // Assigning Locmod also sets workingMode from the low nibble directly, without
                // running the WorkingMode setter, so it does not write back to Locmod.
                UpdateObjectDictionary("Locmod", locmod);
                workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);
                OnPropertyChanged("WorkingMode");
            }
        }

        /// <summary>
        /// Comando di enable utilizzato per attivare il bit di abilitazione del runstop
        /// </summary>
        private ICommand enableCommand;
        public ICommand EnableCommand
        {
            get
            {
                if (enableCommand == null)
                {
                    enableCommand = new DelegateCommand(EnableCommandExecuted, EnableCommandCanExecute);
                }
                return enableCommand;
            }
        }

        private Boolean EnableCommandCanExecute()
        {
            // True only when connected, in Local mode, and with driveState masked by 0x6F equal to
            // 0x27; any other case keeps the command disabled.
            if (connectionManager.IsConnected)
            {
                if(WorkingMode == WorkingModeEnum.Local)
                    if((driveState & 0x6F)==0x27)
                        return true;
            }
            return false;
        }

        private void EnableCommandExecuted()
        {
            ControlLocal |= (0x01 << 4);
            // Makes WPF query CanExecute again, so buttons bound to this or other commands update
            // after the control word changes.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// ViewModel per la gestione del parametri di Homing
        /// </summary>
        public HomingLinearViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Linear Homing";

            // Stato di homing
            AddProperty("HomingStatus", "statusWord");
            // The first argument must equal the name each setter uses; HomingStatus receives the
            // key statusWord, and WorkingMode receives locmod.
            AddProperty("ControlLocal", "controlLocal");
            AddProperty("HomingLinearSpeed", "lm_homing_linear_speed");
            AddProperty("HomingCurrentLimit", "lm_homing_current_limit");
            AddProperty("StrokeLength", "strokeLength");
            AddProperty("EncoderIncs", "encoderIncrements");
            AddProperty("Feed", "feed");
            AddProperty("WorkingMode", "locmod");
            AddProperty("HomingStrokeRatio", "strokeTolerance");
            AddProperty("LeftLimitCiA402", "safePosition1");
            AddProperty("RightLimitCiA402", "safePosition2");
            AddProperty("PositionStatus", "strokeEndLimitStatus");
        }
        
        public override void RefreshContent()
        {
            // Base content refreshes first; a child is refreshed only if ActiveViewModel is set.
            base.RefreshContent();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }
    }
}
