/*
 * Backs a three-page identification wizard for one drive axis. Each main property setter stores
 * its value, pushes it to the drive through the base class's UpdateObjectDictionary under the name
 * it was registered with in the constructor, and usually raises PropertyChanged. A parallel set of
 * O-prefixed properties holds values that only stay in memory. RecoverParameters copies them back
 * through the main setters, which writes them to the drive again. Navigation passes through
 * CurrentPage: CmdNext asks the current page to validate and may wait for an asynchronous
 * callback, and waitingForNextConfirm locks both navigation commands until that callback arrives.
 * Closing restores the stored values before it requests the close.
 */
namespace Valrolor.DriveManager.ViewModel.WizardIdentification
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Xceed.Wpf.Toolkit;
    using Valrolor.DriveManager.Model;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;


    using Valrolor.DriveManager.ViewModel.UnitConversion;
    using Valrolor.DriveManager.ViewModel.Oscilloscope;



    /// <summary>
    /// Manages the Identification function
    /// </summary>
    public class IdentificationFunctionViewModel : BaseViewModel
    {

        /// <summary>
        /// Set while a page's TryGoNext has answered WAIT and its callback has not yet run. Both
        /// CanExecute checks return false while it is set, so the user cannot move between pages
        /// until CmdNextCompleted clears it.
        /// </summary>
        private bool waitingForNextConfirm;

        /// <summary>
        /// Holds the same axis that the constructor also assigns to the base class's Axis property.
        /// </summary>
        public DriveAxis axis;
        /// <summary>
        /// Read through dataService on every access, so it always reflects the service's current
        /// axis rather than the axis passed to the constructor.
        /// </summary>
        public FactorGroup FactorGroup { get { return dataService.Axis.FactorGroup; } }
        #region Get & Set
        private uint samples;

        public uint Samples
        {
            get
            {
                return samples;
            }
            set
            {
                samples = value;
                OnPropertyChanged("Samples");
            }
        }

        /// <summary>
        /// The O-prefixed fields below are never sent to the drive by their own setters. They only
        /// take effect when RecoverParameters assigns them to the matching main properties.
        /// </summary>
        private WorkingModeEnum oWorkingMode;

        private float oVelKP;

        private float oVelKI;

        private ushort oKCogging;

        private sbyte oLocmod;

        private OperatingModeEnum oOperatingMode;

        private FunctionTypeEnum oFunctionType = FunctionTypeEnum.FUNCTION_ND;

        private float oFunctionSpeed1;

        private float oAcceleration;

        private PositionUnitsEnum oPositionUnits;

        private VelocityUnitsEnum oVelocityUnits;

        private AccelerationUnitsEnum oAccelerationUnits;

        private ushort oDataLoggerMask;

        private uint oDataLoggerPtr1;

        private uint oDataLoggerPtr2;

        private uint oDataLoggerPtr3;

        private uint oDataLoggerPtr4;

        private SamplingFrequencyEnum oSamplingFrequency;

        private uint oRecordingTime;

        private byte oTriggerType;

        /// <summary>
        /// Low four bits of locmod carry the working mode. Bit 4, the value 16, is kept separately
        /// by VOLTAGE_ENABLE_MASK.
        /// </summary>
        private const int LOCMOD_MASK = 15;

        private const int VOLTAGE_ENABLE_MASK = 16;

        public WorkingModeEnum OWorkingMode
        {
            get
            {
                return oWorkingMode;
            }
            set
            {
                oWorkingMode = value;
                // When writeEnabled is set, the new mode replaces the low bits of the stored
                // locmod and bit 4 is kept. Example: oLocmod 19 and mode 5 give (19 & 16) + 5 =
                // 21. The sum only leaves bit 4 unchanged when the mode value fits in four bits.
                if (writeEnabled)
                {
                    OLocmod = (sbyte)((oLocmod & VOLTAGE_ENABLE_MASK) + (int)oWorkingMode);
                }
            }
        }

        public float OVelKP
        {
            get 
            { 
                return oVelKP; 
            }
            set
            {
                oVelKP = value;
                base.OnPropertyChanged("OVelKP");
            }
        }

        public float OVelKI
        {
            get
            {
                return oVelKI;
            }
            set
            {
                oVelKI = value;
                base.OnPropertyChanged("OVelKI");
            }
        }

        

        public ushort OKCogging
        {
            get 
            { 
                return oKCogging; 
            }
            set
            {
                oKCogging = value;
                base.OnPropertyChanged("OKCogging");
            }
        }

        public sbyte OLocmod
        {
            get
            {
                return oLocmod;
            }
            set
            {
                oLocmod = value;
                // Keeps oWorkingMode in step with the low four bits. Example: 21 & 15 = 5. No
                // PropertyChanged is raised here.
                oWorkingMode = (WorkingModeEnum)(oLocmod & LOCMOD_MASK);
            }
        }

        public OperatingModeEnum OOperatingMode
        {
            get
            {
                return oOperatingMode;
            }
            set
            {
                oOperatingMode = value;
            }
        }

        public FunctionTypeEnum OFunctionType
        {
            get
            {
                return oFunctionType;
            }
            set
            {
                // Only assigns when the value differs. Unlike FunctionType, it never notifies or
                // writes to the drive.
                if (oFunctionType != value)
                {
                    oFunctionType = value;
                }
            }
        }

        public float OFunctionSpeed1
        {
            get
            {
                return oFunctionSpeed1;
            }
            set
            {
                oFunctionSpeed1 = value;
            }
        }

        public float OAcceleration
        {
            get
            {
                return oAcceleration;
            }
            set
            {
                oAcceleration = value;
            }
        }

        public PositionUnitsEnum OPositionUnits
        {
            get
            {
                return oPositionUnits;
            }
            set
            {
                oPositionUnits = value;
            }
        }

        public VelocityUnitsEnum OVelocityUnits
        {
            get
            {
                return oVelocityUnits;
            }
            set
            {
                oVelocityUnits = value;
            }
        }

        public AccelerationUnitsEnum OAccelerationUnits
        {
            get
            {
                return oAccelerationUnits;
            }
            set
            {
                oAccelerationUnits = value;
            }
        }

        public ushort ODataLoggerMask
        {
            get
            {
                return oDataLoggerMask;
            }
            set
            {
                oDataLoggerMask = value;
            }
        }

        public uint ODataLoggerPtr1
        {
            get
            {
                return oDataLoggerPtr1;
            }
            set
            {
                oDataLoggerPtr1 = value;
            }
        }

        public uint ODataLoggerPtr2
        {
            get
            {
                return oDataLoggerPtr2;
            }
            set
            {
                oDataLoggerPtr2 = value;
            }
        }

        public uint ODataLoggerPtr3
        {
            get
            {
                return oDataLoggerPtr3;
            }
            set
            {
                oDataLoggerPtr3 = value;
            }
        }

        public uint ODataLoggerPtr4
        {
            get
            {
                return oDataLoggerPtr4;
            }
            set
            {
                oDataLoggerPtr4 = value;
            }
        }

        public SamplingFrequencyEnum OSamplingFrequency
        {
            get
            {
                return oSamplingFrequency;
            }
            set
            {
                oSamplingFrequency = value;
            }
        }

        public uint ORecordingTime
        {
            get
            {
                return oRecordingTime;
            }
            set
            {
                oRecordingTime = value;
            }
        }

        public byte OTriggerType
        {
            get { return oTriggerType; }
            set { oTriggerType = value; }
        }

        private WorkingModeEnum workingMode;
        public WorkingModeEnum WorkingMode
        {
            get
            {
                return workingMode;
            }
            set
            {
                workingMode = value;
                // Only while writeEnabled is set does a mode change rebuild locmod. The rebuilt
                // value then goes through the Locmod setter, which writes it to the drive and
                // derives workingMode again from the same low bits. In that case "WorkingMode" is
                // raised twice.
                if (writeEnabled)
                {
                    Locmod = (sbyte)((locmod & VOLTAGE_ENABLE_MASK) + (int)workingMode);
                }
                base.OnPropertyChanged("WorkingMode");
            }
        }

        private uint recordingTime;
        public uint RecordingTime
        {
            get
            {
                return recordingTime;
            }
            set
            {
                recordingTime = value;
                // The drive write comes before the notification, so bound views re-read a value
                // that has already been sent.
                base.UpdateObjectDictionary("RecordingTime", recordingTime);
                base.OnPropertyChanged("RecordingTime");
            }
        }

        private sbyte locmod;
        public sbyte Locmod
        {
            get
            {
                return locmod;
            }
            set
            {
                locmod = value;
                // The whole byte, including bit 4, is written to the drive. Then workingMode is
                // derived from it so the mode selector follows a locmod read from the drive. The
                // setter raises "WorkingMode", not "Locmod".
                base.UpdateObjectDictionary("Locmod", value);
                workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);
                base.OnPropertyChanged("WorkingMode");
            }
        }

        private OperatingModeEnum operatingMode;
        public OperatingModeEnum OperatingMode
        {
            get
            {
                return operatingMode;
            }
            set
            {
                operatingMode = value;
                base.UpdateObjectDictionary("OperatingMode", value);
                base.OnPropertyChanged("OperatingMode");
            }
        }

        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;

        /// <summary>
        /// Function type value
        /// </summary>
        public FunctionTypeEnum FunctionType
        {
            get
            {
                return functionType;
            }
            set
            {
                // Guarding on change means assigning the current value neither rewrites the drive
                // parameter nor notifies. RecoverParameters depends on this when the stored value
                // already matches.
                if (functionType != value)
                {
                    functionType = value;
                    UpdateObjectDictionary("FunctionType", functionType);
                    OnPropertyChanged("FunctionType");
                }
            }
        }

        #region Unit Information

        /// <summary>
        /// Sensor position value units
        /// </summary>
        private PositionUnitsEnum positionUnits_trdVel;
        public PositionUnitsEnum PositionUnits_trdVel
        {
            get
            {
                return positionUnits_trdVel;
            }
            set
            {
                positionUnits_trdVel = value;
                // The three unit properties map to elements 0, 1 and 2 of the same drive array, as
                // registered in the constructor.
                UpdateObjectDictionary("PositionUnits_trdVel", value);
                base.OnPropertyChanged("PositionUnits_trdVel");

            }
        }

        /// <summary>
        /// Sensor velocity value units
        /// </summary>
        private VelocityUnitsEnum velocityUnits_trdVel;
        public VelocityUnitsEnum VelocityUnits_trdVel
        {
            get
            {
                return velocityUnits_trdVel;
            }
            set
            {
                velocityUnits_trdVel = value;
                UpdateObjectDictionary("VelocityUnits_trdVel", value);
                base.OnPropertyChanged("VelocityUnits_trdVel");

            }
        }

        /// <summary>
        /// Sensor acceleration value units
        /// </summary>
        private AccelerationUnitsEnum accelerationUnits_trdVel;
        public AccelerationUnitsEnum AccelerationUnits_trdVel
        {
            get
            {
                return accelerationUnits_trdVel;
            }
            set
            {
                accelerationUnits_trdVel = value;
                UpdateObjectDictionary("AccelerationUnits_trdVel", value);
                base.OnPropertyChanged("AccelerationUnits_trdVel");

            }
        }
        #endregion

        /// <summary>
        /// Function speed value
        /// </summary>
        private float functionSpeed1;
        public float FunctionSpeed1
        {
            get
            {
                return functionSpeed1;
            }
            set
            {
                functionSpeed1 = value;
                UpdateObjectDictionary("FunctionSpeed1", functionSpeed1);
                base.OnPropertyChanged("FunctionSpeed1");
            }
        }

        /// <summary>
        /// Function acceleration value
        /// </summary>
        private float acceleration;
        public float Acceleration
        {
            get
            {
                return acceleration;
            }
            set
            {
                acceleration = value;
                UpdateObjectDictionary("Acceleration", acceleration);
                base.OnPropertyChanged("Acceleration");

            }
        }

        #region Step1 Parameters

        /// <summary>
        /// Function trigger value
        /// </summary>
        private sbyte functionTrigger;
        public sbyte FunctionTrigger
        {
            get
            {
                return functionTrigger;
            }
            set
            {
                functionTrigger = value;
                UpdateObjectDictionary("FunctionTrigger", functionTrigger);
                base.OnPropertyChanged("FunctionTrigger");

            }
        }

        /// <summary>
        /// Frequency Sampling values
        /// </summary>
        private SamplingFrequencyEnum samplingFrequency;
        public SamplingFrequencyEnum SamplingFrequency
        {
            get
            {
                return samplingFrequency;
            }
            set
            {
                samplingFrequency = value;
                UpdateObjectDictionary("SamplingFrequency", samplingFrequency);
                base.OnPropertyChanged("SamplingFrequency");
            }
        }

        /// <summary>
        /// Trigger type values
        /// </summary>
        private byte triggerType;
        public byte TriggerType
        {
            get
            {
                return triggerType;
            }
            set
            {
                triggerType = value;
                // Written to the drive without raising PropertyChanged. The same holds for the
                // four DataLoggerPtr setters below.
                UpdateObjectDictionary("TriggerType", triggerType);
            }
        }
        #endregion

        #region "Step1 Data Logger"
        
        /// <summary>
        /// Data logger mask
        /// </summary>
        private ushort dataLoggerMask;
        public ushort DataLoggerMask
        {
            get
            {
                return dataLoggerMask;
            }
            set
            {
                dataLoggerMask = value;
                UpdateObjectDictionary("DataLoggerMask", dataLoggerMask);
                base.OnPropertyChanged("DataLoggerMask");
            }
        }

        /// <summary>
        /// Data Logger pointer 1
        /// </summary>
        private uint dataLoggerPtr1;
        public uint DataLoggerPtr1
        {
            get
            {
                return dataLoggerPtr1;
            }
            set
            {
                dataLoggerPtr1 = value;
                UpdateObjectDictionary("DataLoggerPtr1", dataLoggerPtr1);
            }
        }

        /// <summary>
        /// Data Logger pointer 2
        /// </summary>
        private uint dataLoggerPtr2;
        public uint DataLoggerPtr2
        {
            get
            {
                return dataLoggerPtr2;
            }
            set
            {
                dataLoggerPtr2 = value;
                UpdateObjectDictionary("DataLoggerPtr2", dataLoggerPtr2);
            }
        }

        /// <summary>
        /// Data Logger pointer 3
        /// </summary>
        private uint dataLoggerPtr3;
        public uint DataLoggerPtr3
        {
            get
            {
                return dataLoggerPtr3;
            }
            set
            {
                dataLoggerPtr3 = value;
                UpdateObjectDictionary("DataLoggerPtr3", dataLoggerPtr3);
            }
        }

        /// <summary>
        /// Data Logger pointer 4
        /// </summary>
        private uint dataLoggerPtr4;
        public uint DataLoggerPtr4
        {
            get
            {
                return dataLoggerPtr4;
            }
            set
            {
                dataLoggerPtr4 = value;
                UpdateObjectDictionary("DataLoggerPtr4", dataLoggerPtr4);
            }
        }
        #endregion

        #region "Step1 Common KI-KP"

        /// <summary>
        /// Velocity controller KP value
        /// </summary>
        private float velKP;
        public float VelKP
        {
            get
            {
                return velKP;
            }
            set
            {
                velKP = value;
                // Notifies before writing to the drive, which is the reverse of the order the
                // other setters use. VelKI does the same.
                OnPropertyChanged("VelKP");
                UpdateObjectDictionary("VelKP", velKP);
            }
        }

        /// <summary>
        /// Velocity controller KI value
        /// </summary>
        private float velKI;
        public float VelKI
        {
            get
            {
                return velKI;
            }
            set
            {
                velKI = value;
                OnPropertyChanged("VelKI");
                UpdateObjectDictionary("VelKI", velKI);
            }
        }
        #endregion

        #region "Step1 Common Kcog"

        /// <summary>
        /// Cogging gain
        /// </summary>
        private ushort kCogging;
        public ushort KCogging
        {
            get
            {
                return kCogging;
            }
            set
            {
                // Skips both the drive write and the notification when the value is unchanged.
                if (kCogging != value)
                {
                    kCogging = value;
                    UpdateObjectDictionary("KCogging", kCogging);
                    OnPropertyChanged("KCogging");
                }
            }
        }
        #endregion

        #region "Step2 Parameters"

        /// <summary>
        /// Test mechanism stroke length
        /// </summary>
        private double strokeLength;
        public double StrokeLength
        {
            get
            {
                return strokeLength;
            }
            set
            {
                // The incoming value is treated as encoder increments. It is scaled by feed over
                // encoderIncs and then by the factor group's increment-to-user factor. Example:
                // value 20000, encoderIncs 10000 and feed 5 give 10, which is then multiplied by
                // PositionIncs2User_itf and rounded to 4 decimals. If encoderIncs is 0, the result
                // is 0 instead of a division by zero. The getter returns the converted figure, not
                // the value that was set, and nothing is written to the drive here.
                double conversion = 0;
                // encoderIncs and feed are read as currently stored, so the result is only
                // meaningful after those two have been set.
                if (encoderIncs != 0)
                {
                    conversion = ((double)value / encoderIncs) * feed;
                }
                strokeLength = System.Math.Round((conversion * FactorGroup.PositionIncs2User_itf), 4);
                OnPropertyChanged("StrokeLength");
            }
        }


        /// <summary>
        /// Encoder Increments
        /// </summary>
        private uint encoderIncs;
        public uint EncoderIncs
        {
            get
            {
                return encoderIncs;
            }
            set
            {
                encoderIncs = value;
                OnPropertyChanged("EncoderIncs");
            }
        }


        /// <summary>
        /// Feed
        /// </summary>
        private uint feed;
        public uint Feed
        {
            get
            {
                return feed;
            }
            set
            {
                feed = value;
                OnPropertyChanged("Feed");
            }
        }

        #endregion

        private bool isParametersChanged;

        /// <summary>
        /// Only read by CanExecuteClosing, to decide whether to show the extra save reminder.
        /// </summary>
        public bool IsParametersChanged
        {
            get
            {
                return isParametersChanged;
            }
            set
            {
                isParametersChanged = value;
                OnPropertyChanged("IsParametersChanged");
            }
        }

        #endregion

        /// <summary>
        /// Binds the view model properties to the drive parameters and creates the wizard pages
        /// </summary>
        /// <param name="axis"></param>
        public IdentificationFunctionViewModel(DriveAxis axis)
        {
            // The axis goes both into the public field and into the base class's Axis property.
            this.axis = axis;
            Axis = axis;
            // Each AddProperty pairs a view model property name with a drive parameter name.
            // Bracketed names such as "dlgptr[0]" address one element of an array parameter. The
            // first string must match the name the setters pass to UpdateObjectDictionary, or
            // their writes will not line up with these mappings.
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
            AddProperty("KCogging", "Kcogging");
            AddProperty("ActualPosition", "positionActualValue");
            AddProperty("Sensor_Select", "sensor_select");
            AddProperty("SelectionCode", "sensorSelectionCode");
            AddProperty("SelectInterface", "drvtrdnum");
            AddProperty("SelectTransducer", "drvtrdtyp");
            // Pages must exist before the first page can be selected. Setting CurrentPage marks
            // page 0 as current and raises the navigation notifications.
            CreatePages();
            CurrentPage = Pages[0];
        }

        #region "Commands"

        #region "CmdNext Command"
        /// <summary>
        /// Next button handler
        /// </summary>
        private DelegateCommand cmdNext;
        /// <summary>
        /// Gets the command to set to the application that the user wants
        /// to next the current wizard page
        /// </summary>
        public ICommand CmdNext
        {
            get
            {
                // Created once on first access, so every binding shares the same command instance.
                if (cmdNext == null)
                {
                    cmdNext = new DelegateCommand(CmdNextExecuted, CmdNextCanExecute);
                }
                return cmdNext;
            }
        }

        /// <summary>
        /// Determine whether the next command can be executed
        /// </summary>
        /// <returns></returns>
        private bool CmdNextCanExecute()
        {
            // While an asynchronous page check is pending, Next stays disabled even if the page is
            // valid.
            if (waitingForNextConfirm)
            {
                return false;
            }
            return CurrentPage != null && CurrentPage.IsValid();
        }

        /// <summary>
        /// A callback that finishes the asynchronous handling of CmdNext.
        /// </summary>
        /// <param name="result"></param>
        private void CmdNextCompleted(bool result)
        {
            // Called by the current page once its deferred check finishes. It clears the wait flag
            // and advances one page only when result is true.
            waitingForNextConfirm = false;
            if (result)
            {
                CurrentPage = Pages[CurrentPageIndex + 1];
            }
            // WPF only re-queries CanExecute on its own triggers. Without this call, Next and Prev
            // would stay disabled after the flag is cleared until the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Advance to the next wizard page
        /// </summary>
        private void CmdNextExecuted()
        {
            // The CanExecute check is repeated here because the command can be invoked directly,
            // without going through the button's enabled state.
            if (CmdNextCanExecute())
            {
                // On any page but the last, the page decides whether to advance. On the last page,
                // Next acts as finish and calls OnRequestClose.
                if (CurrentPageIndex < Pages.Count - 1)
                {
                    // TryGoNext receives CmdNextCompleted so that a page answering WAIT can report
                    // the outcome later.
                    TryGoNextEnum result = CurrentPage.TryGoNext(CmdNextCompleted);

                    // ERROR leaves the wizard on the same page. WAIT locks navigation until the
                    // callback. Any other result advances immediately.
                    if (result == TryGoNextEnum.ERROR)
                    {
                        return;
                    }
                    else if (result == TryGoNextEnum.WAIT)
                    {
                        waitingForNextConfirm = true;
                        return;
                    }
                    else
                    {
                        CurrentPage = Pages[CurrentPageIndex + 1];
                    }
                }
                else
                {
                    OnRequestClose();
                }
            }
        }

        private void OnRequestClose()
        {
        }
        #endregion

        #region "CmdPrev Command"
        /// <summary>
        /// Previous button handler
        /// </summary>
        private DelegateCommand cmdPrev;
        /// <summary>
        /// Gets the command to set to the application that the user wants
        /// to prev the current wizard page
        /// </summary>
        public ICommand CmdPrev
        {
            get
            {
                if (cmdPrev == null)
                {
                    cmdPrev = new DelegateCommand(CmdPrevExecuted, CmdPrevCanExecute);
                }
                return cmdPrev;
            }
        }

        /// <summary>
        /// Determine whether the previous command can be executed.
        /// </summary>
        /// <returns></returns>
        private bool CmdPrevCanExecute()
        {
            // Back is also blocked while waiting, so the page that started the asynchronous check
            // stays current when its callback arrives.
            if (waitingForNextConfirm)
            {
                return false;
            }
            // Example: with no current page the index is -1, and on the first page it is 0, so
            // Prev is only enabled from page two onward.
            return 0 < CurrentPageIndex;
        }

        /// <summary>
        /// Return to the dialog's previous page
        /// </summary>
        private void CmdPrevExecuted()
        {
            if (CmdPrevCanExecute())
            {
                CurrentPage = Pages[CurrentPageIndex - 1];
            }
        }
        #endregion

        /// <summary>
        /// Text for the dialog showing the product version number
        /// </summary>
        private string getProductVersion;
        public string GetProductVersion
        {
            get
            {
                // Reads the Windows Forms application's product version and wraps it as "[V:
                // version]". The stored field is not used by the getter.
                string productVersion = System.Windows.Forms.Application.ProductVersion;
                return "[V: " + productVersion + "]";
            }
            set
            {
                getProductVersion = value;
            }

        }
        #endregion

        #region "properties"
        /// <summary>
        /// Create pages for all the steps included in this feature
        /// </summary>
        private void CreatePages()
        {
            // Each step is built from the one before it, with step 1 taking this view model. The
            // pages therefore have to be constructed in this order, while the list order sets the
            // navigation order.
            List<WizardViewModelBase> wizardPages = new List<WizardViewModelBase>();

            step1ViewModel stepPage1 = new step1ViewModel(this);
            step2ViewModel stepPage2 = new step2ViewModel(stepPage1);
            step3ViewModel stepPage3 = new step3ViewModel(stepPage2);

            wizardPages.Add(stepPage1);
            wizardPages.Add(stepPage2);
            wizardPages.Add(stepPage3);

            // Wrapped read-only so that callers can navigate the list but cannot change it.
            pages = new ReadOnlyCollection<WizardViewModelBase>(wizardPages);
        }

        public bool IsOnLastPage
        {
            get
            {
                // Example: with three pages this is true only at index 2. With no current page the
                // index is -1, so it is false.
                return CurrentPageIndex == (Pages.Count - 1);
            }
        }

        /// <summary>
        /// Return a read-only list of all pages in the dialog
        /// </summary>
        public ReadOnlyCollection<WizardViewModelBase> Pages
        {
            get
            {
                // The constructor builds the pages before first use. This lazy path only matters
                // if pages is still null when this getter is read.
                if (pages == null)
                {
                    CreatePages();
                }
                return pages;
            }
        }
        /// <summary>
        /// Return the index of the current page. If there is no current page, return -1
        /// </summary>
        private int CurrentPageIndex
        {
            get
            {
                if (CurrentPage == null)
                {
                    return -1;
                }

                // IndexOf scans the three pages. It also returns -1 when the current page is not
                // in the list.
                return Pages.IndexOf(CurrentPage);
            }
        }

        private ReadOnlyCollection<WizardViewModelBase> pages;

        private WizardViewModelBase currentPage;
        /// <summary>
        /// Get/set the current page
        /// </summary>
        public WizardViewModelBase CurrentPage
        {
            get
            {
                return currentPage;
            }
            private set
            {
                // Reassigning the same page is ignored, so IsCurrentPage is not toggled and no
                // notifications fire.
                if (value == currentPage)
                {
                    return;
                }
                // Notify the current page that it is not current anymore
                if (currentPage != null)
                {
                    // The old page is cleared before the new one is set, so at most one page has
                    // IsCurrentPage true at a time.
                    currentPage.IsCurrentPage = false;
                }

                currentPage = value;

                // Notify the current page that it became the new current page
                if (currentPage != null)
                {
                    currentPage.IsCurrentPage = true;
                }
                OnPropertyChanged("CurrentPage");
                // IsOnLastPage is derived from the current page, so it has to be re-announced
                // whenever the page changes.
                OnPropertyChanged("IsOnLastPage");
            }
        }

        /// <summary>
        /// Command to shut down the application.
        /// </summary>
        private DelegateCommand exitCommand;
        public ICommand ExitCommand
        {
            get
            {
                if (exitCommand == null)
                {
                    exitCommand = new DelegateCommand(Exit);
                }
                return exitCommand;
            }
        }

        /// <summary>
        /// Shut down the application.
        /// </summary>
        private void Exit()
        {

            // Shuts down the whole WPF application, not just this wizard window.
            Application.Current.Shutdown();
        }

        #endregion

        #region "Closed"

        private DelegateCommand closedCommand;
        public ICommand ClosedCommand
        {
            get
            {
                if (closedCommand == null)
                {
                    closedCommand = new DelegateCommand(Closed);
                }
                return closedCommand;
            }
        }

        private void Closed()
        {
        }
        #endregion

        #region "Close Application"

        /// <summary>
        /// Command to close the window
        /// </summary>
        private DelegateCommand closingCommand;

        public ICommand ClosingCommand
        {
            get
            {
                if (closingCommand == null)
                {
                    // CanExecuteClosing is passed as the command's can-execute check, and
                    // ClosingAll is the action.
                    closingCommand = new DelegateCommand(ClosingAll, CanExecuteClosing);
                }
                return closingCommand;
            }
        }

        public bool RecoverParameters()
        {
            // Each O-prefixed value goes back through the public setter, so it is written to the
            // drive and notified like a user edit. FunctionType and KCogging skip both when the
            // value is unchanged. WorkingMode rebuilds locmod only while writeEnabled is set,
            // keeping bit 4 from the current locmod, not from oLocmod. StrokeLength, EncoderIncs
            // and Feed are not restored.
            PositionUnits_trdVel = oPositionUnits;
            VelocityUnits_trdVel = oVelocityUnits;
            AccelerationUnits_trdVel = oAccelerationUnits;
            FunctionSpeed1 = oFunctionSpeed1;
            Acceleration = oAcceleration;
            WorkingMode = oWorkingMode;
            OperatingMode = oOperatingMode;
            DataLoggerMask = oDataLoggerMask;
            DataLoggerPtr1 = oDataLoggerPtr1;
            DataLoggerPtr2 = oDataLoggerPtr2;
            DataLoggerPtr3 = oDataLoggerPtr3;
            DataLoggerPtr4 = oDataLoggerPtr4;
            TriggerType = oTriggerType;
            SamplingFrequency = oSamplingFrequency;
            RecordingTime = oRecordingTime;
            FunctionType = oFunctionType;
            VelKP = oVelKP;
            VelKI = oVelKI;
            KCogging = oKCogging;
            // Always returns true once every assignment has run without throwing, so ClosingAll
            // always goes on to ExecuteClosing in that case.
            return true;
        }

        public void ClosingAll()
        {
            // Parameters are restored before the close is requested.
            if (RecoverParameters())
            {
                ExecuteClosing();
            }
        }

        private void ExecuteClosing()
        {
            OnRequestClose();
        }

        private bool CanExecuteClosing()
        {
            // Warning message
            if (IsParametersChanged)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow,
                Resources.UIStrings.DlgShowSaveThemToApplyPermanently,
                Resources.UIStrings.dlgInformation,
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            }

            // question to continue
            MessageBoxResult result = Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow,
                                                    Resources.UIStrings.DlgShowSureToExitText,
                                                    Resources.UIStrings.DlgShowSureToExitTitle,
                                                    MessageBoxButton.YesNo,
                                                    MessageBoxImage.Exclamation);
            // Only an explicit Yes allows closing. No, or dismissing the box, returns false.
            if (result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        private DelegateCommand cancelClosingCommand;
        public ICommand CancelClosingCommand
        {
            get
            {
                if (cancelClosingCommand == null)
                {
                    cancelClosingCommand = new DelegateCommand(CancelClosing);
                }
                return cancelClosingCommand;
            }
        }

        private void CancelClosing()
        {
        }
        #endregion




    }

    /// <summary>
    /// Exposes resource strings and the product version as instance properties, so that an object
    /// of this class can supply them.
    /// </summary>
    public class MWResources
    {
        public MWResources() { }

        /// <summary>
        /// Get Message for "Exiting Identification Wizard"
        /// </summary>
        public string RDlgShowSureToExitText { get { return Valrolor.DriveManager.Resources.UIStrings.DlgShowSureToExitText; } }


        /// <summary>
        /// Get Title for "Exiting Identification Wizard"
        /// </summary>
        public string RDlgShowSureToExitTitle { get { return Valrolor.DriveManager.Resources.UIStrings.DlgShowSureToExitTitle; } }
        
        public string getBtnFinish { get { return Valrolor.DriveManager.Resources.UIStrings.buttonFinish; } }

        public string getBtnNext { get { return Valrolor.DriveManager.Resources.UIStrings.buttonNext; } }

        /// <summary>
        /// Returns the bare version, without the "[V: ...]" wrapping that GetProductVersion adds.
        /// </summary>
        public string getProductVersion { get { return System.Windows.Forms.Application.ProductVersion; } }




    }
}
