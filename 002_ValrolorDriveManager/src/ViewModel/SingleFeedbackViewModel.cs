/*
 * Backs a single-feedback configuration screen for one drive axis. The constructor pairs each
 * bound property with a drive object name, setters push values through UpdateObjectDictionary, and
 * change notifications refresh the view. Packed drive words are split into separate view
 * properties and rebuilt from them: the sensor-select bits and the two feedback bytes of
 * SelectionCode. The chosen transducer decides which of eight child view models is reloaded and
 * shown. Four BackgroundWorkers run autophasing sequences, each polling PhasingProgress under a
 * shared 15-second stopwatch, while a separate monitor worker started by SetActive rereads drive
 * values and reloads the view when they differ from local state.
 */
using Valrolor.DriveManager;
using Valrolor.DriveManager.ViewModel.Transducer;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using System.Windows.Threading;
using System.ComponentModel;
using Valrolor.DriveManager.Resources;
using System.Threading;
using System.Diagnostics;

namespace Valrolor.DriveManager.ViewModel
{
	/// <summary>
	/// View model for the feedback page when the axis has a single feedback. It holds the local
	/// copies of the transducer, sensor, analog-input and phasing settings, and owns the child
	/// transducer view models and the background workers that drive autophasing and periodic
	/// rechecking.
	/// </summary>
	internal class SingleFeedbackViewModel : AbstractViewModel
	{
		/// <summary>
		/// Parameterless signature matching CallSelectedView, so the method can be passed to
		/// Dispatcher.Invoke and run on the UI thread from any caller.
		/// </summary>
		private delegate void SelectView();
		/// <summary>
		/// Captured from Dispatcher.CurrentDispatcher in the constructor, so it is the dispatcher
		/// of whichever thread builds this object; SelectTransducer uses it to run the view switch
		/// and the rollback on that thread.
		/// </summary>
		private Dispatcher _dispatcher;
		
        #region Resolver X3
		/// <summary>
		/// Polling worker started by SetActive and cancelled by SetInactive; it reports no progress
		/// and only checks CancellationPending between reads.
		/// </summary>
		private BackgroundWorker internalMonitor;
		
		/// <summary>
		/// Child view models, one per transducer family, all built in the constructor with the same
		/// axis and the argument 1; CallSelectedView toggles their IsVisible, and RefreshContent
		/// refreshes every one of them.
		/// </summary>
		private readonly ResolverViewModel resolverViewModelX3;
        private readonly EncoderStegmannViewModel encoderStegmannViewModel;
        private readonly Endat22ViewModel endat22ViewModel;
        private readonly EnDat01ViewModel endat01ViewModel;
        private readonly Sincoder5Vcc sincoder5VccViewModel;
        private readonly Sincoder8Vcc sincoder8VccViewModel;
        private readonly IncrementalEncoderViewModel incrementalEncoder;
        private readonly BissViewModel bissViewModel;
        
        private bool isServoPump = false;

        /// <summary>
        /// Local copy of the packed sensor word: bits 0 to 2 hold the SensorSelect value and bit 3
        /// the sensorless flag, split and rebuilt through the masks below.
        /// </summary>
        private ushort sensor_select;//DrvFdbkTransducerSelect_057:1
        /// <summary>
        /// Covers bits 0, 1 and 2, so SensorSelect values range from 0 to 7.
        /// </summary>
        ushort STD_ITF_MASK = 0x0007;//3
        /// <summary>
        /// Single bit 3, tested on its own to give SensorlessAlgoActive.
        /// </summary>
        ushort SENSORLESS_MASK = 0x0008;//4
        private SensorSelectEnum sensorSelect;
        private bool sensorlessAlgoActive;//DrvFdbkTransducerSelect_057:4

        private PositionVelocityFeedbackEnum positionFeedback;

        private PositionVelocityFeedbackEnum velocityFeedback;

        private float gearRatio;

        private AnalogInputFeedbackEnum analogInput;
        private AnalogInputEnum aux1Input;
        private AnalogInputEnum aux2Input;

        private float phasingCurrent;
        private ushort phasingTime;
        private float phasingVid;
        private ushort phasingTon;
        private float thetaError;
        private short phasingProgress;

        private PhasingTypeEnum phasingType;
        
        /// <summary>
        /// Created lazily by their property getters, so each command object exists once and is
        /// reused by every binding.
        /// </summary>
        private DelegateCommand startAutophasingCommand;
        private DelegateCommand startAutophasing17Command;
        private DelegateCommand startAutophasing13Command;
        private DelegateCommand startAutophasing14Command;
        
        /// <summary>
        /// One worker per autophasing variant, so a busy variant only blocks its own command
        /// through IsBusy in CanExecute.
        /// </summary>
        private BackgroundWorker startAutophasingWorker = new BackgroundWorker();
        private BackgroundWorker startAutophasing13Worker = new BackgroundWorker();
        private BackgroundWorker startAutophasing14Worker = new BackgroundWorker();
        private BackgroundWorker startAutophasing17Worker = new BackgroundWorker();
        /// <summary>
        /// Shared by all four workers: each Executed method restarts it, and every ProgressChanged
        /// handler compares ElapsedMilliseconds with 15000, so starting a second variant resets the
        /// first one's time limit.
        /// </summary>
        private Stopwatch stopWatch = new Stopwatch();
		
		/// <summary>
		/// The unsuffixed flags are shared by the standard, 13 and 14 sequences; only the 17
		/// sequence has its own set.
		/// </summary>
		private bool autophasingError = false;
		private bool autophasingError17 = false;
		/// <summary>
		/// Start code written to the drive: 1, 13, 14 or 17 by the Executed methods, and 0 after
		/// the 17 sequence completes.
		/// </summary>
		private ushort startAutophasing = 0;
		private bool autophasingInProgress = false;
		private bool autophasingInProgress17 = false;
		private bool autophasingDone = false;
		private bool autophasingDone17 = false;
        
        /// <summary>
        /// Selected interface; only the value 1 makes X3IsEnabled true and lets CallSelectedView
        /// show a child view.
        /// </summary>
        private byte selectInterface = 0;

        /// <summary>
        /// Packed feedback word: the low byte is the position feedback and the high byte the
        /// velocity feedback.
        /// </summary>
        private ushort selectionCode;

        private SelectView selectView;

        
        private TransducerEnum selectTransducer;

        /// <summary>
        /// Fixed at false for this single-feedback view model.
        /// </summary>
        public bool MultipleFeedbacks
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The child view models are exposed read-only so the view can bind to each transducer
        /// panel directly.
        /// </summary>
        public ResolverViewModel ResolverX3
        {
            get
            {
                return this.resolverViewModelX3;
            }
        }

        public EncoderStegmannViewModel EncoderStegmann
        {
            get
            {
                return this.encoderStegmannViewModel;
            }
        }

        public Endat22ViewModel Endat22
        {
            get
            {
                return this.endat22ViewModel;
            }
        }

        public EnDat01ViewModel Endat01
        {
            get
            {
                return this.endat01ViewModel;
            }
        }

        public Sincoder5Vcc Sincoder5Vcc
        {
            get
            {
                return this.sincoder5VccViewModel;
            }
        }

        public Sincoder8Vcc Sincoder8Vcc
        {
            get
            {
                return this.sincoder8VccViewModel;
            }
        }

        public IncrementalEncoderViewModel IncrementalEncoder
        {
            get
            {
                return this.incrementalEncoder;
            }
        }

        public BissViewModel BissEncoder
        {
            get
            {
                return this.bissViewModel;
            }
        }

        /// <summary>
        /// Taken from the data service's axis on each read rather than cached, so it always
        /// reflects that axis's current FactorGroup.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                return this.dataService.Axis.FactorGroup;
            }
        }
        
        public bool IsServoPump
        {
        	get
        	{
        		return this.isServoPump;
        	}
        	set
        	{
        		this.isServoPump = value;
        		OnPropertyChanged("IsServoPump");
        	}
        }

        /// <summary>
        /// Writing the packed word stores it and sends it to the drive. Only when writeEnabled is
        /// false does it unpack into SensorSelect and SensorlessAlgoActive. Those setters repack
        /// into this property only when writeEnabled is true, so the two directions never call each
        /// other in a loop.
        /// </summary>
        public ushort Sensor_Select
        {
            get
            {
                return this.sensor_select; // DrvFdbkTransducerSelect_057
            }
            set
            {
                this.sensor_select = value;
                UpdateObjectDictionary("Sensor_Select", value);
                if (!writeEnabled)
                {
	                // Example: a word of 0x000B gives SensorSelect 0x000B & 0x0007 = 3, and since
	                // 0x000B & 0x0008 is nonzero, SensorlessAlgoActive becomes true.
	                this.SensorSelect = (SensorSelectEnum)(this.sensor_select & STD_ITF_MASK);//the first three bits
	                this.SensorlessAlgoActive = (this.sensor_select & SENSORLESS_MASK) != 0;//the fourth bit
                }
                // Runs after every write of the word, including those coming from SensorSelect and
                // SensorlessAlgoActive, so SelectionCode is synchronized alongside the sensor
                // word.
                UpdateSync("SelectionCode");
            }
        }

        /// <summary>
        /// Stores the enum and, when writeEnabled is true, repacks it into the low three bits of
        /// Sensor_Select while keeping the other bits, which writes the word to the drive.
        /// </summary>
        public SensorSelectEnum SensorSelect
        {
            get
            {
                return this.sensorSelect;
            }
            set
            {
                this.sensorSelect = value;
                if (writeEnabled)
                {
                    // Example: with Sensor_Select 0x000B and a new SensorSelect of 5, the masked
                    // word is 0x0008, and 0x0008 | 5 gives 0x000D.
                    ushort newValue = (ushort)(this.Sensor_Select & ~STD_ITF_MASK);
                    this.Sensor_Select = (ushort)(newValue | (ushort)this.sensorSelect);
                }
                OnPropertyChanged("SensorSelect");
            }
        }
        
        /// <summary>
        /// Stores the flag and, when writeEnabled is true, rewrites bit 3 of Sensor_Select to
        /// match, leaving the SensorSelect bits as they were.
        /// </summary>
        public bool SensorlessAlgoActive
        {
            get
            {
                return this.sensorlessAlgoActive;
            }
            set
            {
                this.sensorlessAlgoActive = value;
                if (writeEnabled)
                {
                    // Clearing the bit first and setting it again only when active makes the
                    // result independent of the old bit; both steps go through the Sensor_Select
                    // setter, so the drive may be written twice.
                    this.Sensor_Select &= (ushort)~SENSORLESS_MASK;
                    if (sensorlessAlgoActive)
                    {
                        this.Sensor_Select |= SENSORLESS_MASK;
                    }
                }
                OnPropertyChanged("SensorlessAlgoActive");
            }
        }

        /// <summary>
        /// Replaces only the low byte of SelectionCode; the SelectionCode setter then writes the
        /// word to the drive and reloads both feedback fields from it.
        /// </summary>
        public PositionVelocityFeedbackEnum PositionFeedback
        {
            get
            {
                return this.positionFeedback;
            }
            set
            {
                this.positionFeedback = value;
                // Example: SelectionCode 0x0203 with a new position feedback of 5 gives tmp
                // 0x0200, and 0x0200 | 5 yields 0x0205, so the velocity byte 0x02 is kept.
                ushort tmp = (ushort)(this.SelectionCode & 0xFF00);
                ushort posFb = (ushort)this.PositionFeedback;
                this.SelectionCode = (ushort)(tmp | posFb);

                // These names are raised because their getters depend on PositionFeedback, and two
                // of them also update FactorGroup as a side effect of being read.
                OnPropertyChanged("ConfrontoPositionVelocity");
                OnPropertyChanged("ConfrontoPositionInput");
                OnPropertyChanged("PosFbIsAvailabelAndIsAux");
                OnPropertyChanged("PosFbIsAvailabelAndIsNotAux");
            }
        }

        /// <summary>
        /// Replaces only the high byte of SelectionCode, leaving the position byte unchanged.
        /// </summary>
        public PositionVelocityFeedbackEnum VelocityFeedback
        {
            get
            {
                return this.velocityFeedback;
            }
            set
            {
                this.velocityFeedback = value;
                // Example: a velocity feedback of 1 shifted left 8 gives 0x0100; combined with the
                // low byte 0x03 of 0x0203 it yields 0x0103.
                ushort velFb = (ushort)((ushort)this.VelocityFeedback << 8);
                ushort tmp = (ushort)(this.SelectionCode & 0x00FF);
                this.SelectionCode = (ushort)(velFb | tmp);

                OnPropertyChanged("ConfrontoPositionVelocity");
            }
        }

        /// <summary>
        /// Reading this getter has side effects: it sets
        /// FactorGroup.IsVelocityAndPositionFeedbackDifferent, switches the two group-box labels
        /// and raises their notifications. In the false case it also resets the local gear ratio to
        /// 1.
        /// </summary>
        public bool ConfrontoPositionVelocity
        {
            get
            {
                // True only if the two feedbacks differ, position is not None and velocity is not
                // AUX_Input. For example, position and velocity both at the same source, or
                // velocity on AUX_Input, gives false.
                if ((this.VelocityFeedback != PositionFeedback) && (this.PositionFeedback != PositionVelocityFeedbackEnum.None) && (this.VelocityFeedback != PositionVelocityFeedbackEnum.AUX_Input))
                {
                    FactorGroup.IsVelocityAndPositionFeedbackDifferent = true;
                    this.unitsVelocityFeedbackLabel = UIStrings.groupBoxUnitsVelocityFeedback;
                    this.conversionVelocityFeedbackLabel = UIStrings.groupBoxConversionVelocityFeedback;
                    OnPropertyChanged("UnitsVelocityFeedbackLabel");
                    OnPropertyChanged("ConversionVelocityFeedbackLabel");
                    return true;
                }
                else
                {
                    FactorGroup.IsVelocityAndPositionFeedbackDifferent = false;
                    // Writes the field directly, so the reset to 1 reaches only the view through
                    // the GearRatio notification; no UpdateObjectDictionary call is made here.
                    this.gearRatio = 1;
                    this.unitsVelocityFeedbackLabel = UIStrings.groupBoxUnits;
                    this.conversionVelocityFeedbackLabel = UIStrings.groupBoxConversion;
                    OnPropertyChanged("GearRatio");
                    OnPropertyChanged("UnitsVelocityFeedbackLabel");
                    OnPropertyChanged("ConversionVelocityFeedbackLabel");
                    return false;
                }
            }
        }

        /// <summary>
        /// Reading this getter sets FactorGroup.IsPositionFeedbackAux to match, as well as
        /// returning whether position feedback is AUX_Input.
        /// </summary>
        public bool ConfrontoPositionInput
        {
            get
            {
                if (this.PositionFeedback == PositionVelocityFeedbackEnum.AUX_Input)
                {
                    FactorGroup.IsPositionFeedbackAux = true;
                    return true;
                }
                else
                {
                    FactorGroup.IsPositionFeedbackAux = false;
                    return false;
                }
            }
        }

        /// <summary>
        /// Label text read by the view; ConfrontoPositionVelocity assigns the backing field
        /// directly and raises this name itself.
        /// </summary>
        public string UnitsVelocityFeedbackLabel
        {
            get
            {
                return this.unitsVelocityFeedbackLabel;
            }
            set
            {
                this.unitsVelocityFeedbackLabel = value;
                OnPropertyChanged("UnitsVelocityFeedbackLabel");
            }
        }

        public string ConversionVelocityFeedbackLabel
        {
            get
            {
                return this.conversionVelocityFeedbackLabel;
            }
            set
            {
                this.conversionVelocityFeedbackLabel = value;
                OnPropertyChanged("ConversionVelocityFeedbackLabel");
            }
        }

        /// <summary>
        /// Writes the new ratio to the drive; the reset in ConfrontoPositionVelocity bypasses this
        /// setter.
        /// </summary>
        public float GearRatio
        {
            get
            {
                return this.gearRatio;
            }
            set
            {
                this.gearRatio = value;
                UpdateObjectDictionary("GearRatio", value);
                OnPropertyChanged("GearRatio");
            }
        }

        /// <summary>
        /// Same test as ConfrontoPositionInput, but without touching FactorGroup.
        /// </summary>
        public bool ControlloAnalogInput
        {
            get
            {
                if (this.PositionFeedback == PositionVelocityFeedbackEnum.AUX_Input)
                {
                    return true;
                }
                return false;
            }
        }
        
        /// <summary>
        /// Keeps at most one of Aux1Input and Aux2Input at POSITION_REFERENCE. Choosing one input
        /// clears the other if it held that value, then assigns it to the chosen one; any other
        /// choice clears both.
        /// </summary>
        public AnalogInputFeedbackEnum AnalogInput
        {
            get
            {
                return this.analogInput;
            }
            set
            {
                this.analogInput = value;
                OnPropertyChanged("AnalogInput");
                // Example: with Aux2Input at POSITION_REFERENCE, choosing Analog_Input1 first sets
                // Aux2Input to NONE and then Aux1Input to POSITION_REFERENCE, so two drive writes
                // follow.
                if (this.analogInput == AnalogInputFeedbackEnum.Analog_Input1)
                {
                    if (this.Aux2Input == AnalogInputEnum.POSITION_REFERENCE)
                    {
                        this.Aux2Input = AnalogInputEnum.NONE;
                    }
                    this.Aux1Input = AnalogInputEnum.POSITION_REFERENCE;
                }
                else if (this.analogInput == AnalogInputFeedbackEnum.Analog_Input2)
                {
                    if (this.Aux1Input == AnalogInputEnum.POSITION_REFERENCE)
                    {
                        this.Aux1Input = AnalogInputEnum.NONE;
                    }
                    this.Aux2Input = AnalogInputEnum.POSITION_REFERENCE;
                }
                else
                {
                    // Covers None and any other value: neither aux input is left as position
                    // reference, and inputs holding other values are untouched.
                    if (this.Aux2Input == AnalogInputEnum.POSITION_REFERENCE)
                    {
                        this.Aux2Input = AnalogInputEnum.NONE;
                    }
                    if (this.Aux1Input == AnalogInputEnum.POSITION_REFERENCE)
                    {
                        this.Aux1Input = AnalogInputEnum.NONE;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the aux input to the drive. When it becomes POSITION_REFERENCE, analogInput is
        /// set through the field, not the property, so the AnalogInput setter's clearing logic is
        /// not re-entered.
        /// </summary>
        public AnalogInputEnum Aux1Input
        {
            get
            {
                return this.aux1Input;
            }
            set
            {
                this.aux1Input = value;
                if (this.aux1Input == AnalogInputEnum.POSITION_REFERENCE)
                {
                    // Choosing any value other than POSITION_REFERENCE leaves analogInput as it
                    // was; RefreshContent recomputes it from both inputs.
                    this.analogInput = AnalogInputFeedbackEnum.Analog_Input1;
                }
                UpdateObjectDictionary("Aux1Input", value);
                OnPropertyChanged("AnalogInput");
            }
        }

        /// <summary>
        /// Mirror of Aux1Input for the second input, mapping POSITION_REFERENCE to Analog_Input2.
        /// </summary>
        public AnalogInputEnum Aux2Input
        {
            get
            {
                return this.aux2Input;
            }
            set
            {
                this.aux2Input = value;
                if (this.aux2Input == AnalogInputEnum.POSITION_REFERENCE)
                {
                    this.analogInput = AnalogInputFeedbackEnum.Analog_Input2;
                }
                UpdateObjectDictionary("Aux2Input", value);
                OnPropertyChanged("AnalogInput");
            }
        }

        /// <summary>
        /// Each phasing parameter setter stores the value, sends it to the drive under its property
        /// name and raises its notification.
        /// </summary>
        public float PhasingCurrent
        {
            get
            {
                return this.phasingCurrent;
            }
            set
            {
                this.phasingCurrent = value;
                UpdateObjectDictionary("PhasingCurrent", value);
                OnPropertyChanged("PhasingCurrent");
            }
        }

        public ushort PhasingTime
        {
            get
            {
                return this.phasingTime;
            }
            set
            {
                this.phasingTime = value;
                UpdateObjectDictionary("PhasingTime", value);
                OnPropertyChanged("PhasingTime");
            }
        }

        public float PhasingVid
        {
            get
            {
                return this.phasingVid;
            }
            set
            {
                this.phasingVid = value;
                UpdateObjectDictionary("PhasingVid", value);
                OnPropertyChanged("PhasingVid");
            }
        }

        public ushort PhasingTon
        {
            get
            {
                return this.phasingTon;
            }
            set
            {
                this.phasingTon = value;
                UpdateObjectDictionary("PhasingTon", value);
                OnPropertyChanged("PhasingTon");
            }
        }

        public float ThetaError
        {
            get
            {
                return this.thetaError;
            }
            set
            {
                this.thetaError = value;
                UpdateObjectDictionary("ThetaError", value);
                OnPropertyChanged("ThetaError");
            }
        }

        /// <summary>
        /// The autophasing workers poll this value through UpdateSync; their loops read the field,
        /// so they depend on that call refreshing it.
        /// </summary>
        public short PhasingProgress
        {
            get
            {
                return this.phasingProgress;
            }
            set
            {
                this.phasingProgress = value;
                UpdateObjectDictionary("PhasingProgress", value);
                OnPropertyChanged("PhasingProgress");
            }
        }
        
        /// <summary>
        /// Raising the four Is*Phasing names updates the bindings that depend on them, since each
        /// of the four autophasing commands is enabled only under its matching phasing type.
        /// </summary>
        public PhasingTypeEnum PhasingType
        {
        	get
        	{
        		return phasingType;
        	}
        	set
        	{
        		phasingType = value;
        		OnPropertyChanged("PhasingType");
        		OnPropertyChanged("IsStandardPhasing");
        		OnPropertyChanged("IsReadingStandardPhasing");
        		OnPropertyChanged("IsAdvanced1Phasing");
        		OnPropertyChanged("IsAdvanced2Phasing");
        	}	
		}
        /// <summary>
        /// Each flag is true for exactly one PhasingTypeEnum value, so at most one of the four
        /// autophasing commands can be enabled at a time.
        /// </summary>
        public bool IsStandardPhasing
        {
        	get { return phasingType == PhasingTypeEnum.StandardSet; }	
        }
        
        public bool IsReadingStandardPhasing
        {
        	get { return phasingType == PhasingTypeEnum.StandardRead; }	
        }
        
        public bool IsAdvanced1Phasing
        {
        	get { return phasingType == PhasingTypeEnum.Advanced1; }	
        }
        
        public bool IsAdvanced2Phasing
        {
        	get { return phasingType == PhasingTypeEnum.Advanced2; }	
        }
        
        
        /// <summary>
        /// Standard autophasing command, enabled only when its worker is idle and the phasing type
        /// is StandardSet.
        /// </summary>
        public ICommand StartAutophasingCommand
        {
            get
            {
                if (null == startAutophasingCommand)
                {
                    startAutophasingCommand = new DelegateCommand(StartAutophasingExecuted, StartAutophasingCanExecute);
                }
                return startAutophasingCommand;
            }
        }
        
        private bool StartAutophasingCanExecute()
        {
            return !startAutophasingWorker.IsBusy && IsStandardPhasing;
        }
        
        /// <summary>
        /// The start code 1 is written to the drive before the stopwatch restarts and the worker
        /// launches, so the first poll in DoWork can read it back.
        /// </summary>
        private void StartAutophasingExecuted()
        {
            this.StartAutophasing = 1;
            stopWatch.Restart();
            this.startAutophasingWorker.RunWorkerAsync();
        }
        
        /// <summary>
        /// Runs on a worker thread: announces Phasing, stops the monitor, then polls until progress
        /// leaves the range 0 to 99 or cancellation is requested.
        /// </summary>
        void startAutophasingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
        	messageBroker.NotifyColleagues("Phasing");
        	
            // Stops the monitor worker so its periodic reads and reloads do not run during
            // phasing; RunWorkerCompleted restarts it through SetActive.
            this.SetInactive();
            
            this.UpdateSync("StartAutophasing");
            
            // If the start code reads back as 0 from the drive, the run is reported as -1, which
            // ProgressChanged turns into the error state.
            if (this.StartAutophasing == 0)
            {
            	this.startAutophasingWorker.ReportProgress(-1);
            	return;
            }
            
            this.UpdateSync("PhasingProgress");
			// Ends when progress reaches 100 or more or drops below 0; a negative value is never
			// reported from inside the loop, so it ends the run without setting the error flag
			// here.
			while (this.phasingProgress >= 0 && this.phasingProgress < 100)
			{
            	int sleepTime = 250;
            	// While progress sits at exactly 50, each poll waits 5000 ms instead of 250 ms, so
            	// with the 15000 ms limit only a few polls fit at that value.
            	if (this.phasingProgress == 50)
            	{
            		sleepTime = 5000;
            	}
				// CancelAsync from the timeout branch of ProgressChanged makes this check true,
				// ending DoWork at the next iteration.
				if (!this.startAutophasingWorker.CancellationPending)
				{
                	Thread.Sleep(sleepTime);
                	this.UpdateSync("PhasingProgress");
                	this.startAutophasingWorker.ReportProgress(this.phasingProgress);
				}
				else
				{
					return;
				}
			}
        }
        
        /// <summary>
        /// Runs on the thread that started the worker and maps each report to the three shared
        /// flags. Reports are ignored once cancellation is pending.
        /// </summary>
        void startAutophasingWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        	if (!this.startAutophasingWorker.CancellationPending)
        	{
	         	// Progress 0 within the time limit means not started yet, so all three flags are
	         	// cleared; after 15000 ms a 0 falls to the last branch and counts as a timeout.
	         	if (e.ProgressPercentage == 0 && stopWatch.ElapsedMilliseconds <= 15000)//inMoto
	           	{
	           		AutophasingError = false;
	           		AutophasingInProgress = false;
	           		AutophasingDone = false;
	           	}
	          	else if (e.ProgressPercentage == 100)//done
	         	{
	          		AutophasingError = false;
	           		AutophasingInProgress = false;
	           		AutophasingDone = true;
	           		this.stopWatch.Stop();
	         	}
	           	else if (e.ProgressPercentage == -1)//error
	           	{
	           		AutophasingError = true;
	           		AutophasingInProgress = false;
	           		AutophasingDone = false;
	           	}
	           	else
	           	{
	           		// Any other value, or a late 0, is checked against the limit: for example, a
	           		// report of 40 at 16000 ms cancels the run and flags an error.
	           		if (stopWatch.ElapsedMilliseconds > 15000)
	                {
	                	// The flags are set in this branch directly rather than left to the queued
	                	// -1 report, since that report arrives while cancellation is pending and
	                	// is skipped by the check above.
	                	this.startAutophasingWorker.ReportProgress(-1);
	                    this.startAutophasingWorker.CancelAsync();
	                    stopWatch.Stop();
	                    AutophasingError = true;
	                    AutophasingInProgress = false;
	                    AutophasingDone = false;
	                }
	                else
	                {
	                	AutophasingInProgress = true;
	                	AutophasingError = false;
	                	AutophasingDone = false;
	                }
	           	}
        	}
        }
        
        /// <summary>
        /// Runs after DoWork ends for any reason: it announces PhasingDone, restarts the monitor
        /// and makes WPF requery CanExecute so the command re-enables once IsBusy is false.
        /// </summary>
        void startAutophasingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           	messageBroker.NotifyColleagues("PhasingDone");
           	this.SetActive();
            CommandManager.InvalidateRequerySuggested();
        }
        
        /// <summary>
        /// Variant with start code 17, enabled only for StandardRead phasing and reporting through
        /// the separate *17 flags.
        /// </summary>
        public ICommand StartAutophasing17Command
        {
            get
            {
                if (null == startAutophasing17Command)
                {
                    startAutophasing17Command = new DelegateCommand(StartAutophasing17Executed, StartAutophasing17CanExecute);
                }
                return startAutophasing17Command;
            }
        }
        
        private bool StartAutophasing17CanExecute()
        {
            return !startAutophasing17Worker.IsBusy && IsReadingStandardPhasing;
        }
        
        private void StartAutophasing17Executed()
        {
            this.StartAutophasing = 17;
            stopWatch.Restart();
            this.startAutophasing17Worker.RunWorkerAsync();
        }
        
        /// <summary>
        /// Like the standard DoWork but without stopping the monitor; it polls until progress
        /// leaves 0 to 24 and treats exactly 25 as completion.
        /// </summary>
        void startAutophasing17Worker_DoWork(object sender, DoWorkEventArgs e)
        {
        	messageBroker.NotifyColleagues("Phasing");
            
            this.UpdateSync("StartAutophasing");
            
            if (this.StartAutophasing == 0)
            {
            	this.startAutophasing17Worker.ReportProgress(-1);
            	return;
            }

            this.UpdateSync("PhasingProgress");
			// A progress value above 25 ends the loop without the final report, so no done state
			// is reported for it.
			while (this.phasingProgress >= 0 && this.phasingProgress < 25)
			{
				if (!this.startAutophasing17Worker.CancellationPending)
				{
                	Thread.Sleep(250);
                	this.UpdateSync("PhasingProgress");
                	this.startAutophasing17Worker.ReportProgress(this.phasingProgress);
				}
				else
				{
					return;
				}
			}
			// The drive's progress stops at 25 for this variant; after a 250 ms pause the worker
			// reports 100 itself, which ProgressChanged turns into AutophasingDone17.
			if (this.phasingProgress == 25)
			{
				Thread.Sleep(250);
				this.startAutophasing17Worker.ReportProgress(100);
			}
        }
        
        /// <summary>
        /// Same mapping and 15000 ms limit as the standard handler, but written to the *17 flags so
        /// the two sequences show separate states.
        /// </summary>
        void startAutophasing17Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        	if (!this.startAutophasing17Worker.CancellationPending)
        	{
        		if (e.ProgressPercentage == 0 && stopWatch.ElapsedMilliseconds <= 15000)//in moto
            	{
            		AutophasingError17 = false;
            		AutophasingInProgress17 = false;
            		AutophasingDone17 = false;
            	}
            	else if (e.ProgressPercentage == 100)//done
            	{
            		AutophasingError17 = false;
            		AutophasingInProgress17 = false;
            		AutophasingDone17 = true;
            		this.stopWatch.Stop();
            	}
            	else if (e.ProgressPercentage == -1)
            	{
            		AutophasingError17 = true;
            		AutophasingInProgress17 = false;
            		AutophasingDone17 = false;
            	}
            	else
            	{
            		if (stopWatch.ElapsedMilliseconds > 15000)
                    {
                    	this.startAutophasing17Worker.ReportProgress(-1);
                        this.startAutophasing17Worker.CancelAsync();
                        stopWatch.Stop();
                        AutophasingError17 = true;
                        AutophasingInProgress17 = false;
                        AutophasingDone17 = false;
                    }
		            else
		            {
		            	AutophasingInProgress17 = true;
		            	AutophasingError17 = false;
		            	AutophasingDone17 = false;
		            }
            	}
        	}
        }
        
        /// <summary>
        /// After the read sequence, reads the actual position and pole count, turns them into an
        /// electrical angle in degrees for ThetaElec, and writes 0 back to the start code.
        /// </summary>
        void startAutophasing17Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            messageBroker.NotifyColleagues("PhasingDone");
            
            UpdateSync("ActualPosition");
            UpdateSync("MotorPoles");
            // Example: position 1000 with 4 poles gives 1000 * 4 / 2 = 2000; with
            // PositionDeg2Incs_itf at 10, the angle is 200.
            double phasingThetaMat = (double)this.ActualPosition * this.MotorPoles / 2;//[dpsi]
			phasingThetaMat /= FactorGroup.PositionDeg2Incs_itf;//[deg]
			// Wraps into the range 0 to 360: -50 becomes 310 and 400 becomes 40. Exactly 360 is
			// kept, because the upper loop uses a strict comparison.
			while (phasingThetaMat < 0.0)
				phasingThetaMat += 360.0;
			while (phasingThetaMat > 360.0)
				phasingThetaMat -= 360.0;
			ThetaElec = (float)phasingThetaMat;
			
            // The setter writes 0 to the drive, so the start code is cleared only by this
            // variant's completion.
            StartAutophasing = 0;
            CommandManager.InvalidateRequerySuggested();
        }
        
        /// <summary>
        /// Variant with start code 13, enabled only for Advanced1 phasing; it shares the unsuffixed
        /// error and done flags with the standard and 14 sequences.
        /// </summary>
        public ICommand StartAutophasing13Command
        {
            get
            {
                if (null == startAutophasing13Command)
                {
                    startAutophasing13Command = new DelegateCommand(StartAutophasing13Executed, StartAutophasing13CanExecute);
                }
                return startAutophasing13Command;
            }
        }
        
        private bool StartAutophasing13CanExecute()
        {
            return !startAutophasing13Worker.IsBusy && IsAdvanced1Phasing;
        }
        
        private void StartAutophasing13Executed()
        {
            this.StartAutophasing = 13;
            stopWatch.Restart();
            this.startAutophasing13Worker.RunWorkerAsync();
        }
        
        /// <summary>
        /// Same polling as the standard sequence but with a fixed 250 ms interval and without
        /// stopping the monitor.
        /// </summary>
        void startAutophasing13Worker_DoWork(object sender, DoWorkEventArgs e)
        {
        	messageBroker.NotifyColleagues("Phasing");
            
            this.UpdateSync("StartAutophasing");
            
            if (this.StartAutophasing == 0)
            {
            	this.startAutophasing13Worker.ReportProgress(-1);
            	return;
            }

            this.UpdateSync("PhasingProgress");
			while (this.phasingProgress >= 0 && this.phasingProgress < 100)
			{
				if (!this.startAutophasing13Worker.CancellationPending)
				{
                	Thread.Sleep(250);
                	this.UpdateSync("PhasingProgress");
                	this.startAutophasing13Worker.ReportProgress(this.phasingProgress);
				}
				else
				{
					return;
				}
			}
        }
        
        /// <summary>
        /// Updates only AutophasingError and AutophasingDone; AutophasingInProgress is left as the
        /// last sequence set it.
        /// </summary>
        void startAutophasing13Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        	if (!this.startAutophasing13Worker.CancellationPending)
        	{
	        	if (e.ProgressPercentage == 0 && stopWatch.ElapsedMilliseconds <= 15000)
	           	{
	           		AutophasingError = false;
	           		AutophasingDone = false;
	           	}
	          	else if (e.ProgressPercentage == 100)
	         	{
	          		AutophasingError = false;
	           		AutophasingDone = true;
	           		this.stopWatch.Stop();
	         	}
		        else if (e.ProgressPercentage == -1)
		        {
		        	AutophasingError = true;
	           		AutophasingDone = false;
		        }
	           	else
	           	{
	           		if (stopWatch.ElapsedMilliseconds > 15000)
	                {
	                    this.startAutophasing13Worker.ReportProgress(-1);
	                	this.startAutophasing13Worker.CancelAsync();
	                    stopWatch.Stop();
	                    AutophasingError = true;
	                    AutophasingDone = false;
	                }
		            else
		            {
		            	AutophasingError = false;
		            	AutophasingDone = false;
		            }
	           	}
        	}
        }
        
        /// <summary>
        /// Unlike the standard completion, the monitor is not restarted here, since this variant's
        /// DoWork never stopped it.
        /// </summary>
        void startAutophasing13Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           	messageBroker.NotifyColleagues("PhasingDone");
            CommandManager.InvalidateRequerySuggested();
        }
        
        /// <summary>
        /// Variant with start code 14, enabled only for Advanced2 phasing; its worker, handlers and
        /// flag use match the 13 variant.
        /// </summary>
        public ICommand StartAutophasing14Command
        {
            get
            {
                if (null == startAutophasing14Command)
                {
                    startAutophasing14Command = new DelegateCommand(StartAutophasing14Executed, StartAutophasing14CanExecute);
                }
                return startAutophasing14Command;
            }
        }
        
        private bool StartAutophasing14CanExecute()
        {
            return !startAutophasing14Worker.IsBusy && IsAdvanced2Phasing;
        }
        
        private void StartAutophasing14Executed()
        {
            this.StartAutophasing = 14;
            stopWatch.Restart();
            this.startAutophasing14Worker.RunWorkerAsync();
        }
        
        void startAutophasing14Worker_DoWork(object sender, DoWorkEventArgs e)
        {
        	messageBroker.NotifyColleagues("Phasing");
            
            this.UpdateSync("StartAutophasing");
            
            if (this.StartAutophasing == 0)
            {
            	this.startAutophasing14Worker.ReportProgress(-1);
            	return;
            }

            this.UpdateSync("PhasingProgress");
			while (this.phasingProgress >= 0 && this.phasingProgress < 100)
			{
				if (!this.startAutophasing14Worker.CancellationPending)
				{
                	Thread.Sleep(250);
                	this.UpdateSync("PhasingProgress");
                	this.startAutophasing14Worker.ReportProgress(this.phasingProgress);
				}
				else
				{
					return;
				}
			}
        }
        
        /// <summary>
        /// Same flag handling and 15000 ms limit as the 13 handler, reading its own worker's
        /// cancellation state.
        /// </summary>
        void startAutophasing14Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        	if (!this.startAutophasing14Worker.CancellationPending)
        	{
		        if (e.ProgressPercentage == 0 && stopWatch.ElapsedMilliseconds <= 15000)
		        {
		        	AutophasingError = false;
		        	AutophasingDone = false;
		        }
		        else if (e.ProgressPercentage == 100)
		        {
		        	AutophasingError = false;
		        	AutophasingDone = true;
		        	this.stopWatch.Stop();
		        }
		        else if (e.ProgressPercentage == -1)
		        {
		        	AutophasingError = true;
		        	AutophasingDone = false;
		        }
	           	else
	           	{
	           		if (stopWatch.ElapsedMilliseconds > 15000)
	                {
	                    this.startAutophasing14Worker.ReportProgress(-1);
	                	this.startAutophasing14Worker.CancelAsync();
	                	stopWatch.Stop();
	                    AutophasingError = true;
	                    AutophasingDone = false;
	                }
	                else
	                {
	                	AutophasingError = false;
	                	AutophasingDone = false;
	                }
	           	}
        	}
        }
        
        void startAutophasing14Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           	messageBroker.NotifyColleagues("PhasingDone");
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The flag properties only store and notify; the ProgressChanged handlers are their
        /// writers.
        /// </summary>
        public bool AutophasingError
        {
            get
            {
                return this.autophasingError;
            }
            set
            {
                this.autophasingError = value;
                OnPropertyChanged("AutophasingError");
            }
        }
        
        public bool AutophasingError17
        {
            get
            {
                return this.autophasingError17;
            }
            set
            {
                this.autophasingError17 = value;
                OnPropertyChanged("AutophasingError17");
            }
        }

        /// <summary>
        /// Every assignment, including 0, is sent to the drive, so setting this property itself
        /// issues the start or clear command.
        /// </summary>
        public ushort StartAutophasing
        {
            get
            {
                return this.startAutophasing;
            }
            set
            {
                this.startAutophasing = value;
                UpdateObjectDictionary("StartAutophasing", this.startAutophasing);
                OnPropertyChanged("StartAutophasing");
            }
        }
        
        public bool AutophasingInProgress
        {
            get
            {
                return this.autophasingInProgress;
            }
            set
            {
                this.autophasingInProgress = value;
                OnPropertyChanged("AutophasingInProgress");
            }
        }
        
        public bool AutophasingInProgress17
        {
            get
            {
                return this.autophasingInProgress17;
            }
            set
            {
                this.autophasingInProgress17 = value;
                OnPropertyChanged("AutophasingInProgress17");
            }
        }
        
        public bool AutophasingDone
        {
            get
            {
                return this.autophasingDone;
            }
            set
            {
                this.autophasingDone = value;
                OnPropertyChanged("AutophasingDone");
            }
        }
        
        public bool AutophasingDone17
        {
            get
            {
                return this.autophasingDone17;
            }
            set
            {
                this.autophasingDone17 = value;
                OnPropertyChanged("AutophasingDone17");
            }
        }
        
        
        /// <summary>
        /// Only the value 1 stores the choice on the drive and reloads the transducer type. The
        /// value 2 reloads FactorGroup instead, and any other value only stores and notifies.
        /// </summary>
        public byte SelectInterface
        {
            get
            {
                return this.selectInterface;
            }
            set
            {
                this.selectInterface = value;
                
                // Nonzero and below 2 means exactly 1.
                if (this.SelectInterface != 0 && this.SelectInterface < 2)
                {
                    // The drive write is skipped for the four software configurations listed here,
                    // but the transducer is still reloaded.
                    if ((this.Axis.SWVersion.Configuration != SoftwareConfiguration.DS2020 && this.Axis.SWVersion.Configuration != SoftwareConfiguration.DR2020) &&
                        (this.Axis.SWVersion.Configuration != SoftwareConfiguration.DI2020) && 
                        (this.Axis.SWVersion.Configuration != SoftwareConfiguration.PUMP_DS))
                    {
                        UpdateObjectDictionary("SelectInterface", value);
                    }
                    // When offline, the transducer type is taken from the local table: interface 1
                    // gives index (1 - 1) * 104 = 0. Online, it is synchronized from the drive
                    // instead.
                    if (App.IsOffline && this.strutturona != null)
                    {
                        //guarda se scelta interfaccia 1 oppure 2 poi carica porzione di stringa corrispondente
                        this.SelectTransducer = (TransducerEnum)(this.strutturona[(this.SelectInterface - 1) * 104]);
                    }
                    else
                    {
                        UpdateSync("SelectTransducer");
                    }
                }
                else if (this.SelectInterface == 2)
                {
                    FactorGroup.ReloadViewSync();
                }

                OnPropertyChanged("SelectInterface");
            }
        }


        // DrvFgbkSensorSelectionCode_57:2

        public ushort SelectionCode
        {
            // The single source for both feedback fields: writing the word refills them from its
            // bytes, sends the word to the drive and raises every dependent notification.
            get
            {
                return this.selectionCode;
            }
            set
            {
                this.selectionCode = value;
                // Example: 0x0203 gives position feedback 0x03 and velocity feedback 0x02.
                this.positionFeedback = (PositionVelocityFeedbackEnum)(this.SelectionCode & 0x00FF);
                this.velocityFeedback = (PositionVelocityFeedbackEnum)((this.SelectionCode & 0xFF00) >> 8);
                UpdateObjectDictionary("SelectionCode", value);
                OnPropertyChanged("PositionFeedback");
                OnPropertyChanged("VelocityFeedback");
                OnPropertyChanged("ConfrontoPositionVelocity");
                OnPropertyChanged("ConfrontoPositionInput");
                OnPropertyChanged("PosFbIsAvailabelAndIsAux");
                OnPropertyChanged("PosFbIsAvailabelAndIsNotAux");
            }
        }

        /// <summary>
        /// Brings each child view's visibility into line with SelectTransducer and SelectInterface.
        /// A selected child is reloaded and shown only when the interface is 1, any child not
        /// selected is hidden, and a selected child under another interface keeps its current
        /// visibility.
        /// </summary>
        private void CallSelectedView()
        {
            if (this.ResolverIsSelected)
            {
                if (this.SelectInterface == 1)
                {
                    this.resolverViewModelX3.ReloadViewSync();
                    this.resolverViewModelX3.IsVisible = true;
                }
            }
            else
            {
                this.resolverViewModelX3.IsVisible = false;
            }
            if (this.EncoderStegmanIsSelected)
            {
                if (this.SelectInterface == 1)
                {
                    this.encoderStegmannViewModel.ReloadViewSync();
                    this.encoderStegmannViewModel.IsVisible = true;
                }
            }
            else
            {
                this.encoderStegmannViewModel.IsVisible = false;
            }
            if (this.Endat22IsSelected)
            {
                if (this.SelectInterface == 1)
                {
                    this.endat22ViewModel.ReloadViewSync();
                    this.endat22ViewModel.IsVisible = true;
                }
            }
            else
            {
                this.endat22ViewModel.IsVisible = false;
            }
            if (this.Endat01IsSelected)
            {
                if (this.SelectInterface == 1)
                {
                    this.endat01ViewModel.ReloadViewSync();
                    this.endat01ViewModel.IsVisible = true;
                }
            }
            else
            {
                this.endat01ViewModel.IsVisible = false;
            }
            if (this.Sincoder5VccIsSelected)
            {
                if (this.SelectInterface == 1)
                {
                    this.sincoder5VccViewModel.ReloadViewSync();
                    this.sincoder5VccViewModel.IsVisible = true;
                }
            }
            else
            {
                this.sincoder5VccViewModel.IsVisible = false;
            }
            if (this.Sincoder8VccIsSelected)
            {
                if (this.SelectInterface == 1)
                {
                    this.sincoder8VccViewModel.ReloadViewSync();
                    this.sincoder8VccViewModel.IsVisible = true;
                }
            }
            else
            {
                this.sincoder8VccViewModel.IsVisible = false;
            }
            if (this.IncrementalEncoderIsSelected)
            {
                if (this.SelectInterface == 1)
                {
                    this.incrementalEncoder.ReloadViewSync();
                    this.incrementalEncoder.IsVisible = true;
                }
            }
            else
            {
                this.incrementalEncoder.IsVisible = false;
            }
            if (this.BissEncoderIsSelected)
            {
                if (this.SelectInterface == 1)
                {
                    this.bissViewModel.ReloadViewSync();
                    this.bissViewModel.IsVisible = true;
                }
            }
            else
            {
                this.bissViewModel.IsVisible = false;
            }
            // Raises the selection flags and X3IsEnabled so the view's bindings reread them after
            // the visibility changes.
            OnPropertyChanged("X3IsEnabled");
            OnPropertyChanged("ResolverIsSelected");
            OnPropertyChanged("EncoderStegmanIsSelected");
            OnPropertyChanged("Endat22IsSelected");
            OnPropertyChanged("Endat01IsSelected");
            OnPropertyChanged("Sincoder5VccIsSelected");
            OnPropertyChanged("Sincoder8VccIsSelected");
            OnPropertyChanged("IncrementalEncoderIsSelected");
        }

        /// <summary>
        /// Writes the transducer type with the handler timeout raised to 2500 for the duration of
        /// the write. On failure it rolls the value back; on success it switches the visible child
        /// view. Both paths end with ConfigurationDone, even when ConfiguringTransducer was not
        /// sent.
        /// </summary>
        public TransducerEnum SelectTransducer
        {
            get
            {
                return this.selectTransducer;
            }
            set
            {
            	TransducerEnum previousTransducer = this.selectTransducer;
                this.selectTransducer = value;
                // The previous timeout is saved so both the failure and success paths can restore
                // it after the write.
                int prevTimeout = this.Axis.Handler.Timeout;
                this.Axis.Handler.Timeout = 2500;
                
                if (writeEnabled)
                {
                	messageBroker.NotifyColleagues("ConfiguringTransducer");
                }
                
                // A false result from the write starts the rollback: the previous transducer is
                // restored, and the view is realigned and notified.
                if (!UpdateObjectDictionary("SelectTransducer", value))
                {
                    // BeginInvoke queues the rollback on the UI thread without waiting, so this
                    // setter returns before the old value is visible again.
                    this._dispatcher.BeginInvoke(new Action(()=>{
                         this.selectTransducer = previousTransducer;
                         this.selectView();
						OnPropertyChanged("SelectTransducer");
                    })
                                                 , DispatcherPriority.DataBind
                                                );
                    this.Axis.Handler.Timeout = prevTimeout;
                    messageBroker.NotifyColleagues("ConfigurationDone");
                    return;
                }

                this.Axis.Handler.Timeout = prevTimeout;
                
                // Pauses 50 ms after a successful write before the child view is reloaded.
                System.Threading.Thread.Sleep(50);

                // Invoke blocks a caller on another thread until CallSelectedView has run on the
                // dispatcher thread; on that thread it is called directly.
                if (this._dispatcher.Thread != System.Threading.Thread.CurrentThread)
                {
                    this._dispatcher.Invoke(DispatcherPriority.DataBind, this.selectView);
                }
                else
                {
                    this.selectView();
                }
                
                messageBroker.NotifyColleagues("ConfigurationDone");

                OnPropertyChanged("SelectTransducer");
            }
        }

        /// <summary>
        /// Requires both an enabled transducer and interface 1; the monitor calls CallSelectedView
        /// only when this is true.
        /// </summary>
        public bool X3IsEnabled
        {
            get
            {
                return this.SelectTransducer != TransducerEnum.Disabled && this.SelectInterface == 1;
            }
        }

        public bool ResolverIsSelected
        {
            get
            {
                return this.SelectTransducer == TransducerEnum.Resolver;
            }
        }

        public bool Endat22IsSelected
        {
            get
            {
                return this.SelectTransducer == TransducerEnum.Endat22;
            }
        }

        public bool Endat01IsSelected
        {
            get
            {
                return this.SelectTransducer == TransducerEnum.Endat01;
            }
        }

        public bool EncoderStegmanIsSelected
        {
            get
            {
                return this.SelectTransducer == TransducerEnum.Encoder_Stegmann;
            }
        }

        public bool Sincoder5VccIsSelected
        {
            get
            {
                return this.SelectTransducer == TransducerEnum.Sincoder5Vcc;
            }
        }

        public bool Sincoder8VccIsSelected
        {
            get
            {
                return this.SelectTransducer == TransducerEnum.Sincoder8Vcc;
            }
        }

        /// <summary>
        /// Both incremental encoders and Hall sensors use the same incremental encoder child view.
        /// </summary>
        public bool IncrementalEncoderIsSelected
        {
            get
            {
                return this.SelectTransducer == TransducerEnum.IncrementalEncoder || this.SelectTransducer == TransducerEnum.HallSensors;
            }
        }

        public bool BissEncoderIsSelected
        {
            get
            {
                return this.SelectTransducer == TransducerEnum.Biss;
            }
        }
        #endregion
        
        /// <summary>
        /// The base reload may change SelectInterface; if it was 1 before and is now different, the
        /// old value is put back through the setter, which writes it to the drive again.
        /// </summary>
        public override void ReloadViewSync()
        {
            byte previousSelection = this.SelectInterface;
            base.ReloadViewSync();
            this.FactorGroup.ReloadViewSync();
            if (previousSelection != 0 && previousSelection < 2 && previousSelection != this.SelectInterface)
            {
                this.SelectInterface = previousSelection;
            }
        }

        /// <summary>
        /// Unlike ReloadViewSync, the saved interface is always reassigned through the setter, so
        /// the drive write and transducer reload happen for interface 1 on every refresh.
        /// </summary>
        public override void RefreshContent()
        {
            byte prevSelectedIface = this.SelectInterface;
            
            base.RefreshContent();
            
            this.SelectInterface = prevSelectedIface;
            
            this.resolverViewModelX3.RefreshContent();
            this.encoderStegmannViewModel.RefreshContent();
            this.endat22ViewModel.RefreshContent();
            this.endat01ViewModel.RefreshContent();
            this.sincoder5VccViewModel.RefreshContent();
            this.sincoder8VccViewModel.RefreshContent();
            this.incrementalEncoder.RefreshContent();
            this.bissViewModel.RefreshContent();
            

            this.FactorGroup.RefreshContent();

            // analogInput is rebuilt from the two aux inputs through the field, so the AnalogInput
            // setter cannot clear an aux input during a refresh; Aux1Input wins if both hold
            // POSITION_REFERENCE.
            if (this.Aux1Input == AnalogInputEnum.POSITION_REFERENCE)
            {
                this.analogInput = AnalogInputFeedbackEnum.Analog_Input1;
            }
            else if (this.Aux2Input == AnalogInputEnum.POSITION_REFERENCE)
            {
                this.analogInput = AnalogInputFeedbackEnum.Analog_Input2;
            }
            else
            {
                this.analogInput = AnalogInputFeedbackEnum.None;
            }
            this.OnPropertyChanged("AnalogInput");
        }


        /// <summary>
        /// Local transducer table of 312 entries; each interface's block is 104 entries long,
        /// starting at 0, 104 and 208.
        /// </summary>
        private const int MAX_DRVTRDSTC_ENTRIES = 312;
        ushort[] strutturona = new ushort[MAX_DRVTRDSTC_ENTRIES];
        public ushort[] Strutturona
        {
            get { return strutturona; }
            set
            {
                // A null assignment is ignored, so the table keeps its previous contents.
                if (value != null)
                {
                    strutturona = value;
                }
            }
        }

        ushort transducerElement1;
        ushort transducerElement2;
        ushort transducerElement3;

        /// <summary>
        /// Used when the drive exposes the table by element: each setter mirrors its value into the
        /// first entry of its block (0, 104 or 208), which the offline branch of SelectInterface
        /// reads.
        /// </summary>
        public ushort TransducerElement1
        {
            get
            {
                return this.transducerElement1;
            }
            set
            {
                this.transducerElement1 = value;
                if (this.Strutturona != null)
                {
                    strutturona[0] = value;
                    this.Strutturona = strutturona;
                }
            }
        }

        public ushort TransducerElement2
        {
            get
            {
                return this.transducerElement2;
            }
            set
            {
                this.transducerElement2 = value;
                if (this.Strutturona != null)
                {
                    strutturona[104] = value;
                    this.Strutturona = strutturona;
                }
            }
        }

        public ushort TransducerElement3
        {
            get
            {
                return this.transducerElement3;
            }
            set
            {
                this.transducerElement3 = value;
                if (this.Strutturona != null)
                {
                    strutturona[208] = value;
                    this.Strutturona = strutturona;
                }
            }
        }
        /// <summary>
        /// Has no change notification; it is read in the 17 completion right after
        /// UpdateSync("ActualPosition").
        /// </summary>
        int actualPosition;
        public int ActualPosition
        {
            get
            {
                return actualPosition;
            }
            set
            {
                actualPosition = value;
            }
        }

        /// <summary>
        /// Electrical angle in degrees, between 0 and 360, set only by the 17 completion.
        /// </summary>
        float thetaElec;
        public float ThetaElec
        {
            get
            {
                return thetaElec;
            }
            set
            {
                thetaElec = value;
                OnPropertyChanged("ThetaElec");
            }
        }

        ushort motorPoles;
        public ushort MotorPoles
        {
            get
            {
                return motorPoles;
            }
            set
            {
                motorPoles = value;
                OnPropertyChanged("MotorPoles");
            }
        }

        /// <summary>
        /// Start with the shared-feedback texts; ConfrontoPositionVelocity swaps them for the
        /// velocity-feedback texts when the two feedbacks differ.
        /// </summary>
        string unitsVelocityFeedbackLabel = UIStrings.groupBoxUnits;
        string conversionVelocityFeedbackLabel = UIStrings.groupBoxConversion;

        #region Constructor
        /// <summary>
        /// Pairs each property with its drive object name, builds the child views, captures the
        /// current dispatcher and wires the workers. It must run on the UI thread, because
        /// _dispatcher is taken from the constructing thread.
        /// </summary>
        public SingleFeedbackViewModel(DriveAxis axis)
            : base(axis)
        {
            this.ViewModelName = "Feedback";
            this.AddProperty("Sensor_Select", "sensor_select");
            this.AddProperty("StartAutophasing", "phactrl");
            this.AddProperty("PhasingCurrent", "phasingCurrent");
            this.AddProperty("PhasingTime", "phaTime");
            this.AddProperty("PhasingProgress", "phacnt");
            this.AddProperty("SelectionCode", "sensorSelectionCode");
            this.AddProperty("SelectInterface", "drvtrdnum");
            this.AddProperty("SelectTransducer", "drvtrdtyp");
            // If the drive exposes the table as separate elements, the first entry of each block
            // is bound on its own, and blocks 2 and 3 only when they exist; otherwise the whole
            // table is bound to Strutturona.
            if (axis.OD.findObject("drvtrdstc[0]") != null)
            {
                int num = 0;
                this.AddProperty("TransducerElement1", "drvtrdstc[" + num + "]");
                num = 104;
                if (axis.OD.findObject("drvtrdstc[" + num + "]") != null)
                {
                    this.AddProperty("TransducerElement2", "drvtrdstc[" + num + "]");
                }
                num = 208;
                if (axis.OD.findObject("drvtrdstc[" + num + "]") != null)
                {
                    this.AddProperty("TransducerElement3", "drvtrdstc[" + num + "]");
                }
            }
            else
            {
                this.AddProperty("Strutturona", "drvtrdstc");
            }
            this.AddProperty("GearRatio", "gear_ratio");
            this.AddProperty("Aux1Input", "aux1_in_select");
            this.AddProperty("Aux2Input", "aux2_in_select");
            
            this.AddProperty("ActualPosition", "positionActualValue");
            this.AddProperty("MotorPoles", "motorPoles");
            // All child views share the axis and the argument 1.
            encoderStegmannViewModel = new EncoderStegmannViewModel(axis, 1);
            resolverViewModelX3 = new ResolverViewModel(axis, 1);
            endat22ViewModel = new Endat22ViewModel(axis, 1);
            endat01ViewModel = new EnDat01ViewModel(axis, 1);
            sincoder5VccViewModel = new Sincoder5Vcc(axis, 1);
            sincoder8VccViewModel = new Sincoder8Vcc(axis, 1);
            incrementalEncoder = new IncrementalEncoderViewModel(axis, 1);
            bissViewModel = new BissViewModel(axis, 1);
            this.selectView = new SelectView(CallSelectedView);
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Progress reports and cancellation are enabled on each autophasing worker, since the
            // handlers rely on ReportProgress and CancelAsync.
            this.startAutophasingWorker.WorkerReportsProgress = true;
            this.startAutophasingWorker.WorkerSupportsCancellation = true;
            this.startAutophasingWorker.DoWork += new DoWorkEventHandler(startAutophasingWorker_DoWork);
            this.startAutophasingWorker.ProgressChanged += new ProgressChangedEventHandler(startAutophasingWorker_ProgressChanged);
            this.startAutophasingWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(startAutophasingWorker_RunWorkerCompleted);
            
            this.startAutophasing13Worker.WorkerReportsProgress = true;
            this.startAutophasing13Worker.WorkerSupportsCancellation = true;
            this.startAutophasing13Worker.DoWork += new DoWorkEventHandler(startAutophasing13Worker_DoWork);
            this.startAutophasing13Worker.ProgressChanged += new ProgressChangedEventHandler(startAutophasing13Worker_ProgressChanged);
            this.startAutophasing13Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(startAutophasing13Worker_RunWorkerCompleted);
            
            this.startAutophasing14Worker.WorkerReportsProgress = true;
            this.startAutophasing14Worker.WorkerSupportsCancellation = true;
            this.startAutophasing14Worker.DoWork += new DoWorkEventHandler(startAutophasing14Worker_DoWork);
            this.startAutophasing14Worker.ProgressChanged += new ProgressChangedEventHandler(startAutophasing14Worker_ProgressChanged);
            this.startAutophasing14Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(startAutophasing14Worker_RunWorkerCompleted);
            
            this.startAutophasing17Worker.WorkerReportsProgress = true;
            this.startAutophasing17Worker.WorkerSupportsCancellation = true;
            this.startAutophasing17Worker.DoWork += new DoWorkEventHandler(startAutophasing17Worker_DoWork);
            this.startAutophasing17Worker.ProgressChanged += new ProgressChangedEventHandler(startAutophasing17Worker_ProgressChanged);
            this.startAutophasing17Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(startAutophasing17Worker_RunWorkerCompleted);
            
            // The monitor needs cancellation only; its DoWork never reports progress.
            internalMonitor = new BackgroundWorker();
            internalMonitor.DoWork += new DoWorkEventHandler(internalMonitor_DoWork);
			internalMonitor.WorkerSupportsCancellation = true;
			
			SoftwareConfiguration cfg = axis.SWVersion.Configuration;
        }
        #endregion

        /// <summary>
        /// Both flags read ConfrontoPositionInput and ConfrontoPositionVelocity, so evaluating them
        /// also updates FactorGroup and the velocity labels.
        /// </summary>
        public bool PosFbIsAvailabelAndIsAux
        {
            get
            {
                if (this.ConfrontoPositionInput == true && this.Axis.FactorGroup.UnitsForPositionFbAvailable && this.ConfrontoPositionVelocity == true)
                    return true;
                else
                    return false;
            }
        }

        public bool PosFbIsAvailabelAndIsNotAux
        {
            get
            {
                if (this.ConfrontoPositionInput == false && this.Axis.FactorGroup.UnitsForPositionFbAvailable && this.ConfrontoPositionVelocity == true)
                    return true;
                else
                    return false;
            }
        }
        
        /// <summary>
        /// Static log4net logger shared by all instances.
        /// </summary>
        static readonly log4net.ILog log =
	        log4net.LogManager.GetLogger(typeof(FeedbackViewModel));

		#region Interce audit variable reload management
		
		/// <summary>
		/// Loops until cancelled, with about 2.5 s between passes. While connected and online, it
		/// rereads the interface number, writes the local interface back when the drive differs,
		/// and then reloads the base view if the drive's sensor word or selection code differs from
		/// local.
		/// </summary>
		void internalMonitor_DoWork(object sender, DoWorkEventArgs e)
		{
			while (!this.internalMonitor.CancellationPending)
			{
				int i;				
				// With no connection, or while offline, no reads happen and the loop only waits.
				if (connectionManager.Connection != null && !connectionManager.Connection.IsOffLine)
				{
					object readValue = this.AxisDataService.ReadUpdated("drvtrdnum");
					if (readValue != null && readValue is byte)
					{
						byte selectionAudit = (byte)readValue;
						bool writeSuccessful = true;
			            // Only a local interface of 1 is pushed back, and the same four software
			            // configurations as in SelectInterface are excluded; otherwise
			            // writeSuccessful stays true.
			            if (this.SelectInterface != 0 && this.SelectInterface < 2 && this.SelectInterface != selectionAudit
			                && (this.Axis.SWVersion.Configuration != SoftwareConfiguration.DS2020 && this.Axis.SWVersion.Configuration != SoftwareConfiguration.DR2020) && 
                        (this.Axis.SWVersion.Configuration != SoftwareConfiguration.DI2020) && (this.Axis.SWVersion.Configuration != SoftwareConfiguration.PUMP_DS))
			            { 
				            writeSuccessful = this.AxisDataService.Write("drvtrdnum", this.SelectInterface);
			            }
			            // The selection code is compared only when the sensor word matches, so at
			            // most one reload happens per pass; the casts expect the reads to return
			            // boxed ushort values.
			            if (writeSuccessful)
			            {
			            	ushort sy = (ushort)dataService.ReadUpdated("sensor_select"); // Sensor_Select;
			            	if(this.Sensor_Select != sy)
			            	{
			            		base.ReloadViewSync();
			            	}
			            	else
			            	{
			            		ushort command = (ushort)dataService.ReadUpdated("sensorSelectionCode"); // SelectionCode;
			            		if(this.SelectionCode != command)
			            		{
        							base.ReloadViewSync();
			            		}
			            	}
			                // Runs CallSelectedView on this worker thread, reloading the selected
			                // child view on each pass while X3IsEnabled holds.
			                if (this.X3IsEnabled)
			                {
			                    this.CallSelectedView();
			                }
			            }
					}
				}
				// Sleeps 25 times for 100 ms, checking for cancellation before each sleep, so
				// SetInactive stops the loop within about 100 ms.
				for (i = 25; i > 0; i--)
				{
					if (internalMonitor.CancellationPending)
						return;
					System.Threading.Thread.Sleep(100);
				}
			}
		}
		
		/// <summary>
		/// Does nothing during an upload. If the monitor is still winding down, it waits 100 ms
		/// once and starts a new run only if the old one has stopped.
		/// </summary>
		public override void SetActive()
		{
			if (!MainWindowViewModel.UploadInProgress)
			{
				if (this.internalMonitor.IsBusy)
				{
					System.Threading.Thread.Sleep(100);
				}
				// se ancora non e' stoppato
				if(!this.internalMonitor.IsBusy)
				{
					this.internalMonitor.RunWorkerAsync();
				}
			}
		}
		
		/// <summary>
		/// Only requests cancellation; the monitor exits at its next check, so IsBusy can stay true
		/// briefly afterward.
		/// </summary>
		public override void SetInactive()
		{
			if (this.internalMonitor.IsBusy)
			{
				this.internalMonitor.CancelAsync();
			}
		}
		#endregion
	}
}
