/*
 * Runs the first page of an identification wizard. When the page becomes current, a background
 * worker reads the current drive settings and copies them into the parent identification view
 * model. It then rewrites the drive for a jog test and arms the data logger. The worker's progress
 * codes set four status LED properties or raise a warning box, and on completion command states
 * are re-queried so IsValid can be re-read. Most properties pair a backing field with a drive
 * object key registered in the constructor, and their setters push new values through
 * UpdateObjectDictionary. User-unit speed, acceleration and the recording time are derived from
 * stroke length, encoder increments and function speed, and are recomputed when speed or
 * acceleration changes.
 */
using System;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using Valrolor.DriveManager.ViewModel.Oscilloscope;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel.WizardIdentification
{
    /// <summary>
    /// Drive access goes through the base helpers UpdateSync and UpdateObjectDictionary, keyed by
    /// property name. Setters in this class run on whatever thread assigns them; during
    /// initialization that is the background worker thread for most of them.
    /// </summary>
    class step1ViewModel: WizardViewModelBase
    {
        private float velocityUser;
        private float accelerationUser;
        private float oActualPositionToRecover;
        private ushort kCogging;
        private bool itsOk;
        private uint samples;
        private TransducerEnum selectTransducer;        
        private byte selectInterface;
        private ushort sensor_select;
        private ushort selectionCode;
        private double strokeLength;        
        private uint encoderIncs;
        private uint feed;
        /// <summary>
        /// Locmod packs the working mode in its low four bits (LOCMOD_MASK) and a separate flag in
        /// bit 0x10 (VOLTAGE_ENABLE_MASK); WorkingMode and Locmod use these masks to split and
        /// rebuild that byte.
        /// </summary>
        private const Int32 LOCMOD_MASK = 0x0F;        
        private const Int32 VOLTAGE_ENABLE_MASK = 0x10;
        /// <summary>
        /// One worker is reused for every visit to the page; its handlers are attached once in the
        /// constructor, and OnCurrentPageChanged does not start it again while a previous run is
        /// still busy.
        /// </summary>
        private BackgroundWorker bwInitialize = new BackgroundWorker();
        private bool savingParametersLed;
        private bool configurationParametersLed;
        private bool memoryCardDetectedLed;
        private bool resetFaultsLed;
        private string TempDir = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\Gui\\Rec\\";

        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
        /// <summary>
        /// Stroke length converted to revolutions (strokeLength / encoderIncs), multiplied by 60
        /// and rounded to four decimals; it starts at 0 and is only divided when EncoderIncs is
        /// nonzero.
        /// </summary>
        private double strokeLengthRound60;
        private Valrolor.DriveManager.Model.DriveAxis axis;
        /// <summary>
        /// Owner passed to the constructor: it supplies the axis, and DoWork fills its O-prefixed
        /// properties with the drive's values before this step overwrites them.
        /// </summary>
        public IdentificationFunctionViewModel identificationFunctionViewModel;
        private float actualPosition;
        private WorkingModeEnum workingMode;
        private uint recordingTime;
        private sbyte locmod;
        private OperatingModeEnum operatingMode;
        private PositionUnitsEnum positionUnits_trdVel;
        private VelocityUnitsEnum velocityUnits_trdVel;
        private AccelerationUnitsEnum accelerationUnits_trdVel;
        private float functionSpeed1;
        private float acceleration;
        private sbyte functionTrigger;
        private SamplingFrequencyEnum samplingFrequency;
        private byte triggerType;
        private ushort dataLoggerMask;
        private uint dataLoggerPtr1;
        private uint dataLoggerPtr2;
        private uint dataLoggerPtr3;
        private uint dataLoggerPtr4;
        private float velKP;
        private float velKI;
        /// <summary>
        /// Read on every access from dataService.Axis; all user-unit conversions in this class
        /// (velocity, acceleration, positions) are scaled through these factors.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                return dataService.Axis.FactorGroup;
            }
        }
        /// <summary>
        /// Each Inactive flag starts true and is cleared the first time the matching LED property
        /// is assigned, letting the view tell a step that has not reported yet apart from one that
        /// reported false.
        /// </summary>
        private bool savingParametersInactiveLed = true;
        private bool configurationParametersInactiveLed = true;
        private bool memoryCardDetectedInactiveLed = true;
        private bool resetFaultsInactiveLed = true;

        /// <summary>
        /// Takes the axis from the parent view model and registers property-to-object-key pairs.
        /// The first argument of each AddProperty is the name later passed to UpdateSync and
        /// UpdateObjectDictionary, so renaming a property means changing it in both places.
        /// </summary>
        public step1ViewModel(IdentificationFunctionViewModel identificationFunctionViewModel)
        {
            this.identificationFunctionViewModel = identificationFunctionViewModel;            
            this.axis = identificationFunctionViewModel.axis;
            Axis = identificationFunctionViewModel.axis;
            
            AddProperty("FunctionSpeed1", "fcnvel1");
            AddProperty("FunctionTrigger", "fcntrg");
            AddProperty("Acceleration", "fcnacc");
            AddProperty("PositionUnits_trdVel", "drvtrdunit[0]");
            AddProperty("VelocityUnits_trdVel", "drvtrdunit[1]");
            AddProperty("AccelerationUnits_trdVel", "drvtrdunit[2]");            
            AddProperty("ControlLocal", "controlLocal");
            AddProperty("DriveState", "statusWord");
            AddProperty("Locmod", "locmod");
            AddProperty("OperatingMode", "modesOfOperation");
            AddProperty("FunctionType", "fcntyp");
            AddProperty("DataLoggerMask", "dlgmask");
            AddProperty("DataLoggerPtr1", "dlgptr[0]");
            AddProperty("DataLoggerPtr2", "dlgptr[1]");
            AddProperty("DataLoggerPtr3", "dlgptr[2]");
            AddProperty("DataLoggerPtr4", "dlgptr[3]");
            AddProperty("TriggerType", "trgtyp");
            AddProperty("SamplingFrequency", "dlgdec");
            AddProperty("RecordingTime", "dlgrtim");
            AddProperty("EncoderIncs", "encoderIncrements");
            AddProperty("Feed", "feed");
            AddProperty("StrokeLength", "strokeLength");
            AddProperty("VelKP", "vel_kp");
            AddProperty("VelKI", "vel_ki");            
            AddProperty("ActualPosition", "positionActualValue");
            AddProperty("Sensor_Select", "sensor_select");
            AddProperty("SelectionCode", "sensorSelectionCode");            
            AddProperty("SelectInterface", "drvtrdnum");
            AddProperty("SelectTransducer", "drvtrdtyp");
            AddProperty("KCogging", "Kcogging");

            // WorkerReportsProgress must be true; otherwise each ReportProgress call in DoWork
            // throws InvalidOperationException.
            bwInitialize.WorkerReportsProgress = true;
            bwInitialize.DoWork += new DoWorkEventHandler(bwInitialize_DoWork);
            bwInitialize.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwInitialize_RunWorkerCompleted);
            bwInitialize.ProgressChanged += new ProgressChangedEventHandler(bwInitialize_ProgressChanged);
        }

        /// <summary>
        /// Maps the worker's progress codes to UI actions: codes 0 to 3 set one LED each from a
        /// bool passed as UserState, and code 4 shows UserState as a warning box. Any other code is
        /// ignored. The event is raised through the synchronization context captured by
        /// RunWorkerAsync, so these changes do not come from the worker thread.
        /// </summary>
        private void bwInitialize_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            switch (e.ProgressPercentage)
            {
                case 0:
                    {
                        SavingParametersLed = (bool)e.UserState;
                        break;
                    }
                case 1:
                    {
                        ConfigurationParametersLed = (bool)e.UserState;
                        break;
                    }
                case 2:
                    {
                        MemoryCardDetectedLed = (bool)e.UserState;
                        break;
                    }
                case 3:
                    {
                        ResetFaultsLed = (bool)e.UserState;
                        break;
                    }
                case 4:
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Convert.ToString(e.UserState), UIStrings.dlgWarning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                    }
            }
        }

        /// <summary>
        /// Asks WPF to re-run CanExecute on all commands, because the worker has just changed
        /// ItsOk, speed, acceleration and RecordingTime, which IsValid reads.
        /// </summary>
        private void bwInitialize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Runs on the worker thread in a fixed order: read the settings from the drive, save the
        /// originals, compute derived values, and disable the drive if needed. It then reconfigures
        /// the drive for the test, arms the data logger and resets faults. Each stage reports its
        /// outcome with ReportProgress codes 0 to 4.
        /// </summary>
        private void bwInitialize_DoWork(object sender, DoWorkEventArgs e)
        {
            // The reads come first so that the O-prefixed copies below hold the drive's values
            // rather than the defaults in this view model's fields.
            this.UpdateSync("PositionUnits_trdVel");
            this.UpdateSync("VelocityUnits_trdVel");
            this.UpdateSync("AccelerationUnits_trdVel");            
            this.UpdateSync("FunctionSpeed1");
            this.UpdateSync("Acceleration");
            this.UpdateSync("Locmod");
            this.UpdateSync("OperatingMode");
            this.UpdateSync("DataLoggerMask");
            this.UpdateSync("DataLoggerPtr1");
            this.UpdateSync("DataLoggerPtr2");
            this.UpdateSync("DataLoggerPtr3");
            this.UpdateSync("DataLoggerPtr4");
            this.UpdateSync("TriggerType");
            this.UpdateSync("ActualPosition");
            this.UpdateSync("FunctionType");
            this.UpdateSync("SamplingFrequency");
            this.UpdateSync("RecordingTime");
            this.UpdateSync("VelKP");
            this.UpdateSync("VelKI");
            this.UpdateSync("Feed");
            this.UpdateSync("EncoderIncs");
            this.UpdateSync("StrokeLength");
            this.UpdateSync("KCogging");

            // All copies are taken before any setter below writes new values. Moving this block
            // after the configuration section would save the test settings instead of the
            // originals.
            identificationFunctionViewModel.OPositionUnits = PositionUnits_trdVel;
            identificationFunctionViewModel.OVelocityUnits = VelocityUnits_trdVel;
            identificationFunctionViewModel.OAccelerationUnits = AccelerationUnits_trdVel;
            identificationFunctionViewModel.OFunctionSpeed1 = FunctionSpeed1;
            identificationFunctionViewModel.OAcceleration = Acceleration;
            identificationFunctionViewModel.OWorkingMode = WorkingMode;
            identificationFunctionViewModel.OOperatingMode = OperatingMode;            
            identificationFunctionViewModel.ODataLoggerMask = DataLoggerMask;
            identificationFunctionViewModel.ODataLoggerPtr1 = DataLoggerPtr1;
            identificationFunctionViewModel.ODataLoggerPtr2 = DataLoggerPtr2;
            identificationFunctionViewModel.ODataLoggerPtr3 = DataLoggerPtr3;
            identificationFunctionViewModel.ODataLoggerPtr4 = DataLoggerPtr4;
            identificationFunctionViewModel.OTriggerType = TriggerType;
            identificationFunctionViewModel.OFunctionType = FunctionType;
            identificationFunctionViewModel.OSamplingFrequency = SamplingFrequency;
            identificationFunctionViewModel.ORecordingTime = RecordingTime;
            identificationFunctionViewModel.OVelKP = VelKP;
            identificationFunctionViewModel.OVelKI= VelKI;            
            identificationFunctionViewModel.OKCogging = KCogging;

            // Converted to display units with the velocity and acceleration factors; Recalculate
            // repeats the same formulas when speed or acceleration changes later.
            VelocityUser = FunctionSpeed1 * (float)FactorGroup.VelocityRpm2User_trdVel;
            AccelerationUser = Acceleration * (float)FactorGroup.AccelerationRpm2User_trdVel;

            // With zero encoder increments the division is skipped, and the current
            // strokeLengthRound60 (0 on a first run) goes on to the multiplication below.
            if (encoderIncs != 0)
            {
                this.strokeLengthRound60 = ((double)strokeLength / (double)encoderIncs); //Stroke Length in Revs
            }

            // Example: strokeLength 20000 with 10000 encoder increments gives 2 revolutions, and 2
            // × 60 = 120 after rounding to four decimals.
            this.strokeLengthRound60 = Math.Round((this.strokeLengthRound60 * 60.0), 4);
            DriveControlStatus drvStatus = new DriveControlStatus(axis);

            // The drive is disabled only in OPERATION_ENABLE. ReportProgress posts the warning
            // asynchronously, so DisableDrive starts without waiting for the user to close the
            // box.
            if (drvStatus.DriveState == Cia402State.OPERATION_ENABLE)
            {
                bwInitialize.ReportProgress(4, UIStrings.DlgShowDisablingDriveCheckAxis);
                drvStatus.DisableDrive();
            }
            // The sleeps block only the worker thread, not the UI; they keep the LED progress
            // reports at least half a second apart.
            Thread.Sleep(2000);

            bwInitialize.ReportProgress(0, true);
            Thread.Sleep(500);
            // Cogging compensation is zeroed for the test; the drive's previous value was already
            // copied into OKCogging above. The setter writes only on change, so the check just
            // skips a redundant assignment.
            if (KCogging != 0)
            {
                KCogging = 0;
            }

            // Setting WorkingMode rebuilds and writes Locmod only when writeEnabled is set; each
            // of the following assignments calls UpdateObjectDictionary.
            this.WorkingMode = WorkingModeEnum.Local;
            this.OperatingMode = OperatingModeEnum.InternalVelocity;
            this.FunctionType = FunctionTypeEnum.FUNCTION_JOG;
            this.SamplingFrequency = SamplingFrequencyEnum.SF_100;            
            // Fixed logger mask and channel pointer values, written as-is to dlgmask and dlgptr[0]
            // to dlgptr[3].
            this.DataLoggerMask = 0x1c00;
            this.DataLoggerPtr1 = 0x60600020;
            this.DataLoggerPtr2 = 0x320F0060;            
            this.DataLoggerPtr3 = 0x606C0020;            
            this.DataLoggerPtr4 = 0x60770020;

            // Travel time plus a 5% margin, times 1000, in integer arithmetic after the casts.
            // Example: strokeLengthRound60 120 and FunctionSpeed1 3 give 40; 40 * 5 / 100 = 2; (40
            // + 2) * 1000 = 42000. Below a travel time of 20 the margin truncates to 0.
            // Recalculate uses a 10% margin instead.
            this.RecordingTime = ((((uint)(this.strokeLengthRound60 / FunctionSpeed1))
                + ((uint)(this.strokeLengthRound60 / FunctionSpeed1)) *5/100)
                * 1000);
            // Example: RecordingTime 42000 gives 100 * 42000 / 1000 = 4200 samples; the
            // multiplication happens before the division, in uint arithmetic.
            this.Samples = (100 * RecordingTime / 1000);            
            // The logger writes its capture to the SD card through OutputMode SAVE_ON_SD.
            DataLogger dataLogger = new DataLogger(axis);
            dataLogger.OutputMode = OutputModeEnum.SAVE_ON_SD;

            Oscilloscope.OnRecordingDone onRecordingDone = delegate(Byte[] rawData)
            {
                OutputModeEnum outputMode = dataLogger.OutputMode;
                return;//No implementation
            };
            bwInitialize.ReportProgress(1, true);
            Thread.Sleep(500);
            dataLogger.StartRecording(onRecordingDone);
            // LED 2 turns false only for SD_ERROR; any other DLError value is reported as a
            // detected memory card.
            if (dataLogger.DLError != DataLoggerError.SD_ERROR)
            {
                bwInitialize.ReportProgress(2, true);
            }
            else
            {
                bwInitialize.ReportProgress(2, false);
            }
            Thread.Sleep(500);
            // Recording is stopped half a second after it starts, independent of RecordingTime.
            dataLogger.StopRecording();

            // Fault reset is tried at most twice, the second time only when the first returns
            // false. ItsOk is set true only on a successful reset, and IsValid requires it.
            if (drvStatus.ResetFault())
            {
                ItsOk = true;
                bwInitialize.ReportProgress(3, true);
            }
            else if(drvStatus.ResetFault())
            {
                ItsOk = true;
                bwInitialize.ReportProgress(3, true);
            }
            else
            {
                bwInitialize.ReportProgress(3, false);                
            }
            Thread.Sleep(500);    
        }

        

        /// <summary>
        /// Recomputes the user-unit speed and acceleration and the recording time from
        /// FunctionSpeed1, Acceleration and strokeLengthRound60. It is called from those two
        /// setters on a real change, so RecordingTime is also written to the drive. Example with a
        /// 10% margin: travel time 40 gives 40 + 40 * 10 / 100 = 44, so RecordingTime 44000 and
        /// 4400 samples.
        /// </summary>
        private void Recalculate()
        {
            this.VelocityUser = (float)(this.FunctionSpeed1 * FactorGroup.VelocityRpm2User_trdVel);
            this.AccelerationUser = (float)(this.Acceleration * FactorGroup.AccelerationRpm2User_trdVel);
            this.RecordingTime = ((((uint)(this.strokeLengthRound60 / FunctionSpeed1))
                + ((uint)(this.strokeLengthRound60 / FunctionSpeed1)) * 10 / 100)
                * 1000);
            this.Samples = (100 * RecordingTime / 1000);
        }

        //Here are launched all the things that must be launched when this page becomes the current.
        internal override void OnCurrentPageChanged()
        {
            // Calling RunWorkerAsync while the worker is running throws InvalidOperationException,
            // so re-entering the page during initialization does not restart it.
            if (IsCurrentPage && !this.bwInitialize.IsBusy)
            {
                this.bwInitialize.RunWorkerAsync();
                    
            }
        }


        /// <summary>
        /// Display-only value: its setter neither writes to the drive nor feeds back into
        /// FunctionSpeed1.
        /// </summary>
        public float VelocityUser
        {
            get
            {
                return this.velocityUser;
            }

            set
            {
                if (this.velocityUser != value)
                {
                    this.velocityUser = value;
                    this.OnPropertyChanged("VelocityUser");
                }
            }
        }

        public float AccelerationUser
        {
            get
            {
                return this.accelerationUser;
            }

            set
            {
                if (this.accelerationUser != value)
                {
                    this.accelerationUser = value;
                    this.OnPropertyChanged("AccelerationUser");
                }
            }
        }

        /// <summary>
        /// Receives a value in encoder increments and stores it converted with
        /// PositionIncs2User_itf, rounded to two decimals, so the getter returns user units, not
        /// what was assigned. Example: 1000 with a factor of 0.01 reads back as 10.
        /// </summary>
        public float OActualPositionToRecover
        {
            get
            {
                return this.oActualPositionToRecover;
            }

            set
            {
                this.oActualPositionToRecover = (float)Math.Round((value * FactorGroup.PositionIncs2User_itf),2);
                this.OnPropertyChanged("OActualPositionToRecover");
            }
        }

        /// <summary>
        /// Writes to the drive's Kcogging key only when the value changes, then notifies.
        /// </summary>
        public ushort KCogging
        {
            get
            {
                return this.kCogging;
            }

            set
            {
                if (this.kCogging != value)
                {                    
                    this.kCogging = value;
                    this.UpdateObjectDictionary("KCogging", this.kCogging);
                    this.OnPropertyChanged("KCogging");                   
                }
            }
        }

        /// <summary>
        /// Set true by DoWork after a successful fault reset; no code in this class sets it false.
        /// </summary>
        public bool ItsOk
        {
            get
            {
                return this.itsOk;
            }

            set
            { 
                this.itsOk = value;
                this.OnPropertyChanged("ItsOk");
            }
        }

        /// <summary>
        /// Derived from RecordingTime; its setter only notifies and does not send the value to the
        /// drive.
        /// </summary>
        public UInt32 Samples
        {
            get
            {
                return this.samples;
            }

            set
            {
                this.samples = value;
                this.OnPropertyChanged("Samples");
            }
        }

        public TransducerEnum SelectTransducer
        {
            get
            {
                return this.selectTransducer;
            }

            set
            {
                this.selectTransducer = value;
                this.OnPropertyChanged("SelectTransducer");
            }
        }
        
        /// <summary>
        /// Writes on every assignment, even when the value is unchanged, unlike KCogging,
        /// FunctionType and FunctionSpeed1.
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
                this.UpdateObjectDictionary("SelectInterface", value);
                this.OnPropertyChanged("SelectInterface");
            }
        }        

        /// <summary>
        /// After writing the sensor selection, re-reads SelectionCode through UpdateSync; no
        /// PropertyChanged is raised for Sensor_Select here.
        /// </summary>
        public ushort Sensor_Select
        {
            get
            {
                return this.sensor_select;
            }

            set
            {
                this.sensor_select = value;
                this.UpdateObjectDictionary("Sensor_Select", value);
                this.UpdateSync("SelectionCode");
            }
        }

        /// <summary>
        /// Writes to the drive but raises no PropertyChanged.
        /// </summary>
        public ushort SelectionCode
        {
            get
            {
                return this.selectionCode;
            }

            set
            {
                this.selectionCode = value;
                this.UpdateObjectDictionary("SelectionCode", value);
            }
        }

        /// <summary>
        /// Writes only on change; the field starts as FUNCTION_ND, so a first assignment of
        /// FUNCTION_ND sends nothing.
        /// </summary>
        public FunctionTypeEnum FunctionType
        {
            get
            {
                return this.functionType;
            }

            set
            {
                if (this.functionType != value)
                {
                    this.functionType = value;
                    this.UpdateObjectDictionary("FunctionType", this.functionType);
                    this.OnPropertyChanged("FunctionType");
                }
            }
        }

        /// <summary>
        /// Not written back to the drive; DoWork reads it with EncoderIncs to derive
        /// strokeLengthRound60.
        /// </summary>
        public double StrokeLength
        {
            get
            {
                return strokeLength;
            }

            set
            {
                this.strokeLength = value;                
                this.OnPropertyChanged("StrokeLength");
            }
        }

        public uint EncoderIncs
        {
            get
            {
                return this.encoderIncs;
            }

            set
            {
                this.encoderIncs = value;
                this.OnPropertyChanged("EncoderIncs");
            }
        }

        public uint Feed
        {
            get
            {
                return this.feed;
            }

            set
            {
                this.feed = value;
                this.OnPropertyChanged("Feed");
            }
        }
             
        /// <summary>
        /// Every assignment, true or false, clears SavingParametersInactiveLed the first time; the
        /// other three LED properties follow the same pattern.
        /// </summary>
        public bool SavingParametersLed
        {
            get
            {
                return this.savingParametersLed;
            }

            set
            {
                this.savingParametersLed = value;
                if (SavingParametersInactiveLed)
                {
                    SavingParametersInactiveLed = false; 
                }
                this.OnPropertyChanged("SavingParametersLed");
            }
        }

        public bool ConfigurationParametersLed
        {
            get
            {
                return this.configurationParametersLed;
            }

            set
            {
                this.configurationParametersLed = value;
                if (ConfigurationParametersInactiveLed)
                {
                    ConfigurationParametersInactiveLed = false;
                }
                this.OnPropertyChanged("ConfigurationParametersLed");
            }
        }

        public bool MemoryCardDetectedLed
        {
            get
            {
                return this.memoryCardDetectedLed;
            }

            set
            {
                this.memoryCardDetectedLed = value;
                if (MemoryCardDetectedInactiveLed)
                {                    
                    MemoryCardDetectedInactiveLed =  false;                    
                }
                
                this.OnPropertyChanged("MemoryCardDetectedLed");
            }
        }

        public bool ResetFaultsLed
        {
            get
            {
                return this.resetFaultsLed;
            }

            set
            {
                this.resetFaultsLed = value;
                if (ResetFaultsInactiveLed)
                {
                    ResetFaultsInactiveLed = false;
                }
                this.OnPropertyChanged("ResetFaultsLed");
            }
        }

        public bool SavingParametersInactiveLed
        {
            get
            {
                return this.savingParametersInactiveLed;
            }

            set
            {
                this.savingParametersInactiveLed = value;
                this.OnPropertyChanged("SavingParametersInactiveLed");
            }
        }

        public bool ConfigurationParametersInactiveLed
        {
            get
            {
                return this.configurationParametersInactiveLed;
            }

            set
            {
                this.configurationParametersInactiveLed = value;
                this.OnPropertyChanged("ConfigurationParametersInactiveLed");
            }
        }

        public bool MemoryCardDetectedInactiveLed
        {
            get
            {
                return this.memoryCardDetectedInactiveLed;
            }

            set
            {
                this.memoryCardDetectedInactiveLed = value;
                this.OnPropertyChanged("MemoryCardDetectedInactiveLed");
            }
        }

        public bool ResetFaultsInactiveLed
        {
            get
            {
                return this.resetFaultsInactiveLed;
            }

            set
            {
                this.resetFaultsInactiveLed = value;
                this.OnPropertyChanged("ResetFaultsInactiveLed");
            }
        }       

        /// <summary>
        /// Same scaling as OActualPositionToRecover: incoming increments are stored in user units,
        /// rounded to two decimals.
        /// </summary>
        public float ActualPosition
        {
            get
            {
                return this.actualPosition;
            }

            set
            {
                this.actualPosition = (float)Math.Round((value * FactorGroup.PositionIncs2User_itf), 2);
                this.OnPropertyChanged("ActualPosition");
            }
        }

        /// <summary>
        /// When writeEnabled is set, rebuilds Locmod from the old value's bit 0x10 plus the new
        /// mode in the low bits; the Locmod setter then writes it and decodes workingMode again.
        /// Example: locmod 0x13 and mode value 2 give 0x10 + 2 = 0x12. Without writeEnabled only
        /// the field changes.
        /// </summary>
        public WorkingModeEnum WorkingMode
        {
            get
            {
                return workingMode;
            }

            set
            {
                this.workingMode = value;   
                if (this.writeEnabled)
                {
                    Locmod = (SByte)((locmod & VOLTAGE_ENABLE_MASK) + (Byte)workingMode);
                }
                this.OnPropertyChanged("WorkingMode");                
            }
        }

        /// <summary>
        /// Written to the drive on every assignment, including each Recalculate call.
        /// </summary>
        public uint RecordingTime
        {
            get
            {
                return this.recordingTime;
            }
            set
            {
                this.recordingTime = value;
                this.UpdateObjectDictionary("RecordingTime", this.recordingTime);
                OnPropertyChanged("RecordingTime");
            }
        }

        /// <summary>
        /// Raises PropertyChanged for WorkingMode, not Locmod, because the low nibble is decoded
        /// into workingMode here. Example: 0x12 &amp; 0x0F gives mode value 2.
        /// </summary>
        public SByte Locmod
        {
            get
            {
                return this.locmod;
            }
            set
            {
                this.locmod = value;
                this.UpdateObjectDictionary("Locmod", value);
                this.workingMode = (WorkingModeEnum)(this.locmod & LOCMOD_MASK);
                this.OnPropertyChanged("WorkingMode");
            }
        }

        public OperatingModeEnum OperatingMode
        {
            get
            {
                return this.operatingMode;
            }
            set
            {
                this.operatingMode = value;
                this.UpdateObjectDictionary("OperatingMode", value);
                OnPropertyChanged("OperatingMode");
            }
        }

        /// <summary>
        /// The three unit selectors map to drvtrdunit[0] to drvtrdunit[2] and are written on every
        /// assignment; DoWork reads them first and copies them into the parent's O-prefixed units.
        /// </summary>
        public PositionUnitsEnum PositionUnits_trdVel
        {
            get
            {
                return this.positionUnits_trdVel;
            }
            set
            {
                this.positionUnits_trdVel = value;
                this.UpdateObjectDictionary("PositionUnits_trdVel", value);
                OnPropertyChanged("PositionUnits_trdVel");
            }
        }

        public VelocityUnitsEnum VelocityUnits_trdVel
        {
            get
            {
                return this.velocityUnits_trdVel;
            }
            set
            {
                this.velocityUnits_trdVel = value;
                this.UpdateObjectDictionary("VelocityUnits_trdVel", value);
                OnPropertyChanged("VelocityUnits_trdVel");
            }
        }

        public AccelerationUnitsEnum AccelerationUnits_trdVel
        {
            get
            {
                return this.accelerationUnits_trdVel;
            }
            set
            {
                this.accelerationUnits_trdVel = value;
                this.UpdateObjectDictionary("AccelerationUnits_trdVel", value);
                OnPropertyChanged("AccelerationUnits_trdVel");
            }
        }

        /// <summary>
        /// On a change, Recalculate runs before the drive write, so VelocityUser and RecordingTime
        /// are already updated, and RecordingTime already written, when FunctionSpeed1 reaches the
        /// drive.
        /// </summary>
        public float FunctionSpeed1
        {
            get
            {
                return this.functionSpeed1;
            }
            set
            {
                if (this.functionSpeed1 != value)
                {
                    this.functionSpeed1 = value;
                    this.Recalculate();
                    this.UpdateObjectDictionary("FunctionSpeed1", this.functionSpeed1);
                    OnPropertyChanged("FunctionSpeed1");
                }
            }
        }

        /// <summary>
        /// Compares through the Acceleration getter, which returns the same field, then follows the
        /// same order as FunctionSpeed1: Recalculate, write, notify.
        /// </summary>
        public float Acceleration
        {
            get
            {
                return this.acceleration;
            }
            set
            {
                if (this.Acceleration != value)
                {
                    this.acceleration = value;
                    this.Recalculate();
                    this.UpdateObjectDictionary("Acceleration", this.acceleration);
                    OnPropertyChanged("Acceleration");
                }
            }
        }

        public SByte FunctionTrigger
        {
            get
            {
                return this.functionTrigger;
            }
            set
            {
                this.functionTrigger = value;
                this.UpdateObjectDictionary("FunctionTrigger", this.functionTrigger);
                OnPropertyChanged("FunctionTrigger");
            }
        }

        public SamplingFrequencyEnum SamplingFrequency
        {
            get
            {
                return this.samplingFrequency;
            }
            set
            {
                this.samplingFrequency = value;
                this.UpdateObjectDictionary("SamplingFrequency", this.samplingFrequency);
                OnPropertyChanged("SamplingFrequency");
            }
        }

        /// <summary>
        /// TriggerType and the four logger pointer setters write to the drive but raise no
        /// PropertyChanged.
        /// </summary>
        public byte TriggerType
        {
            get
            {
                return this.triggerType;
            }
            set
            {
                this.triggerType = value;
                this.UpdateObjectDictionary("TriggerType", this.triggerType);
            }
        }

        public ushort DataLoggerMask
        {
            get
            {
                return this.dataLoggerMask;
            }
            set
            {
                this.dataLoggerMask = value;
                this.UpdateObjectDictionary("DataLoggerMask", this.dataLoggerMask);
                OnPropertyChanged("DataLoggerMask");
            }
        }

        public uint DataLoggerPtr1
        {
            get
            {
                return this.dataLoggerPtr1;
            }
            set
            {
                this.dataLoggerPtr1 = value;
                this.UpdateObjectDictionary("DataLoggerPtr1", this.dataLoggerPtr1);                
            }
        }

        public uint DataLoggerPtr2
        {
            get
            {
                return this.dataLoggerPtr2;
            }
            set
            {
                this.dataLoggerPtr2 = value;
                this.UpdateObjectDictionary("DataLoggerPtr2", this.dataLoggerPtr2);                
            }
        }

        public uint DataLoggerPtr3
        {
            get
            {
                return this.dataLoggerPtr3;
            }
            set
            {
                this.dataLoggerPtr3 = value;
                this.UpdateObjectDictionary("DataLoggerPtr3", this.dataLoggerPtr3);                
            }
        }

        public uint DataLoggerPtr4
        {
            get
            {
                return this.dataLoggerPtr4;
            }
            set
            {
                this.dataLoggerPtr4 = value;
                this.UpdateObjectDictionary("DataLoggerPtr4", this.dataLoggerPtr4);                
            }
        }

        public float VelKP
        {
            get
            {
                return this.velKP;
            }
            set
            {
                this.velKP = value;
                this.UpdateObjectDictionary("VelKP", this.velKP);
                OnPropertyChanged("VelKP");
            }
        }

        public float VelKI
        {
            get
            {
                return this.velKI;
            }
            set
            {
                this.velKI = value;
                this.UpdateObjectDictionary("VelKI", this.velKI);
                OnPropertyChanged("VelKI");
            }
        }

        /// <summary>
        /// Adds nothing to the base refresh; the drive is re-read only by the worker started in
        /// OnCurrentPageChanged.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();            
        }

        /// <summary>
        /// Requires a successful fault reset plus nonzero speed, acceleration and recording time. A
        /// zero stroke length, or a speed high enough to truncate the travel time to 0, makes
        /// RecordingTime 0 and fails the check.
        /// </summary>
        internal override bool IsValid()
        {
            return ItsOk && FunctionSpeed1 != 0 && Acceleration != 0 && RecordingTime != 0;            
        }

        /// <summary>
        /// Shows the obstacle warning and always returns OK, so this method never blocks leaving
        /// the page.
        /// </summary>
        internal override TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Valrolor.DriveManager.Resources.UIStrings.DlgShowMakeSureNoObstaclesAroundTheMotorText, Valrolor.DriveManager.Resources.UIStrings.dlgInformation, MessageBoxButton.OK, MessageBoxImage.Warning);
            return TryGoNextEnum.OK;
        }
         
    }

    
}
