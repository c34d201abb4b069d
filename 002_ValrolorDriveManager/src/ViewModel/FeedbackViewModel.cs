/*
 * Backs the drive's feedback configuration screen for one axis, mirroring transducer, sensor and
 * feedback-selection objects as bindable properties; most edits are written through
 * UpdateObjectDictionary and then announced with property-change notifications. Packed drive words
 * are split into separate UI fields and rebuilt from them: sensor_select into interface,
 * sensorless and reverse-direction bits, and sensorSelectionCode into position (low byte) and
 * velocity (high byte) feedback. Choosing an interface and transducer type runs CallSelectedView,
 * which reloads and shows the child transducer view model for that combination and hides the rest.
 * Four BackgroundWorkers run autophasing by writing a start code and polling the drive's progress
 * counter against a 15 s limit. A separate monitor worker, started by SetActive and stopped by
 * SetInactive, polls the drive about every 2.5 s and reloads when its selection diverges from this
 * view model.
 */
using log4net;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.ViewModel.Transducer;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Holds one instance per physical interface of each transducer view model, all created once in
    /// the constructor; the X1/X2/X3 suffix matches the interface number passed there, which is 3
    /// for X1, 2 for X2 and 1 for X3.
    /// </summary>
    public class FeedbackViewModel : AbstractViewModel
    {
        /// <summary>
        /// Dispatcher of the thread that constructed this object; SelectTransducer uses it to run
        /// CallSelectedView on that thread when the setter is reached from another thread.
        /// </summary>
        private Dispatcher _dispatcher;

        #region Multiple Feedbacks BOOL
        /// <summary>
        /// Returns true with no condition, so anything bound to it never changes.
        /// </summary>
        public bool MultipleFeedbacks
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Encoder Stegmann

        /// <summary>
        /// Stegmann encoders exist on X1 and X2 only; CallSelectedView shows the X2 instance for
        /// interface 2 and the X1 instance for interface 3.
        /// </summary>
        private readonly EncoderStegmannViewModel encoderStegmannViewModelX1;
        public EncoderStegmannViewModel StegmannX1
        {
            get
            {
                return encoderStegmannViewModelX1;
            }
        }

        private readonly EncoderStegmannViewModel encoderStegmannViewModelX2;
        public EncoderStegmannViewModel StegmannX2
        {
            get
            {
                return encoderStegmannViewModelX2;
            }
        }

        #endregion

        #region Resolver

        /// <summary>
        /// Only the resolver has an X3 instance; it is built for interface 1, the same number
        /// X3IsEnabled tests.
        /// </summary>
        private readonly ResolverViewModel resolverViewModelX3;
        public ResolverViewModel ResolverX3
        {
            get
            {
                return resolverViewModelX3;
            }
        }

        private readonly ResolverViewModel resolverViewModelX1;
        public ResolverViewModel ResolverX1
        {
            get
            {
                return resolverViewModelX1;
            }
        }

        #endregion

        #region Endat

        /// <summary>
        /// EnDat 0.1 has a single instance on X2, so CallSelectedView shows it only when
        /// SelectInterface is 2.
        /// </summary>
        private readonly EnDat01ViewModel endat01ViewModelX2;
        public EnDat01ViewModel Endat01X2
        {
            get
            {
                return endat01ViewModelX2;
            }
        }

        private readonly Endat22ViewModel endat22ViewModelX2;
        public Endat22ViewModel Endat22X2
        {
            get
            {
                return endat22ViewModelX2;
            }
        }

        private readonly Endat22ViewModel endat22ViewModelX1;
        public Endat22ViewModel Endat22X1
        {
            get
            {
                return endat22ViewModelX1;
            }
        }

        #endregion

        #region Sincoder 5Vcc

        /// <summary>
        /// Each Sincoder family follows the same X1 = interface 3, X2 = interface 2 mapping as the
        /// Stegmann and EnDat 2.2 view models.
        /// </summary>
        private readonly Sincoder5Vcc sincoder5VccX1;
        public Sincoder5Vcc Sincoder5VccX1
        {
            get
            {
                return sincoder5VccX1;
            }
        }

        private readonly Sincoder5Vcc sincoder5VccX2;
        public Sincoder5Vcc Sincoder5VccX2
        {
            get
            {
                return sincoder5VccX2;
            }
        }

        #endregion

        #region Sincoder 8Vcc

        private readonly Sincoder8Vcc sincoder8VccX1;
        public Sincoder8Vcc Sincoder8VccX1
        {
            get
            {
                return sincoder8VccX1;
            }
        }

        private readonly Sincoder8Vcc sincoder8VccX2;
        public Sincoder8Vcc Sincoder8VccX2
        {
            get
            {
                return sincoder8VccX2;
            }
        }

        #endregion

        #region Incremental Encoder

        /// <summary>
        /// Single instance bound to interface 3 (X1); it also serves the HallSensors transducer
        /// type, see IncrementalEncoderIsSelected.
        /// </summary>
        private readonly IncrementalEncoderViewModel incrementalEncoderViewModel;
        public IncrementalEncoderViewModel IncrementalEncoder
        {
            get
            {
                return incrementalEncoderViewModel;
            }
        }

        #endregion

        #region BiSS Encoder

        /// <summary>
        /// Single instance bound to interface 2 (X2); CallSelectedView makes it visible only there.
        /// </summary>
        private readonly BissViewModel bissViewModel;
        public BissViewModel BissEncoder
        {
            get
            {
                return bissViewModel;
            }
        }

        #endregion

        #region Unit Conversion

        /// <summary>
        /// Read through dataService.Axis on every access, so it reflects whatever FactorGroup that
        /// axis holds at the moment; several getters below write flags into it as a side effect of
        /// being read.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                return this.dataService.Axis.FactorGroup;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set only in the constructor for the pump software configurations; it has no drive object
        /// behind it and is never written to the drive.
        /// </summary>
        private bool isServoPump;
        public bool IsServoPump
        {
            get { return this.isServoPump; }
            set
            {
                this.isServoPump = value;
                this.OnPropertyChanged("IsServoPump");
            }
        }

        /// <summary>
        /// Bound to a drive object only when the drive defines commutationOffset;
        /// IsCommutationOffsetAvailable tells the view whether this field is backed by the drive at
        /// all.
        /// </summary>
        private float commutationOffset;
        public float CommutationOffset
        {
            get { return this.commutationOffset; }
            set
            {
                this.commutationOffset = value;
                this.UpdateObjectDictionary("CommutationOffset", value);
                this.OnPropertyChanged("CommutationOffset");
            }
        }

        private int homeOffset;
        public int HomeOffset
        {
            get { return this.homeOffset; }
            set
            {
                this.homeOffset = value;
                this.UpdateObjectDictionary("HomeOffset", value);
                this.OnPropertyChanged("HomeOffset");
            }
        }

        private bool isCommutationOffsetAvailable;
        public bool IsCommutationOffsetAvailable
        {
            get { return this.isCommutationOffsetAvailable; }
            set
            {
                this.isCommutationOffsetAvailable = value;
                this.OnPropertyChanged("IsCommutationOffsetAvailable");
            }
        }

        private bool isHomeOffsetAvailable;
        public bool IsHomeOffsetAvailable
        {
            get { return this.isHomeOffsetAvailable; }
            set
            {
                this.isHomeOffsetAvailable = value;
                this.OnPropertyChanged("IsHomeOffsetAvailable");
            }
        }

        #endregion

        #region Sensor Select

        /// <summary>
        /// Bit fields of the sensor_select word: bits 0-2 select the standard interface, bit 3
        /// enables the sensorless algorithm and bit 15 reverses the counting direction. The
        /// constructor tests the same bit 15 in the object's HiLimit to set
        /// IsReverseCountingDirectionAvailable.
        /// </summary>
        private ushort STD_ITF_MASK = 0x7;
        private ushort SENSORLESS_MASK = 0x8;
        private ushort REVERSE_COUNTING_DIRECTION_MASK = 0X8000;

        /// <summary>
        /// Raw sensor_select word; the three properties below are views onto its bits. With
        /// writeEnabled false the setter decodes the word into them; with it true those properties
        /// re-encode into this word instead, so neither direction calls back into the other.
        /// Example: 0x800A decodes to SensorSelect 2 (0xA &amp; 0x7), sensorless true (0x8 set) and
        /// reverse true (0x8000 set).
        /// </summary>
        private ushort sensor_select;
        public ushort Sensor_Select
        {
            get { return this.sensor_select; }
            set
            {
                this.sensor_select = value;
                this.UpdateObjectDictionary("Sensor_Select", value);
                if (!this.writeEnabled)
                {
                    this.SensorSelect = (SensorSelectEnum)(sensor_select & STD_ITF_MASK);
                    this.SensorlessAlgoActive = (sensor_select & SENSORLESS_MASK) != 0;
                    this.ReverseCountingDirection = (sensor_select & REVERSE_COUNTING_DIRECTION_MASK) != 0;
                }
                // SelectionCode is re-synchronised after every write of this word, whether the new
                // value came from the drive or from one of the bit properties.
                this.UpdateSync("SelectionCode");
            }
        }

        private SensorSelectEnum sensorSelect;
        public SensorSelectEnum SensorSelect
        {
            get { return this.sensorSelect; }
            set
            {
                this.sensorSelect = value;
                if (this.writeEnabled)
                {
                    // Keeps every bit outside the interface field and replaces bits 0-2. Example:
                    // Sensor_Select 0x800A with SensorSelect set to 5 gives otherBits 0x8008 and a
                    // new word 0x800D. The enum value is OR'd in without masking, so it has to fit
                    // in three bits to leave the other flags untouched.
                    ushort otherBits = (ushort)(Sensor_Select & ~STD_ITF_MASK);
                    Sensor_Select = (ushort)(otherBits | (ushort)sensorSelect);
                }
                this.OnPropertyChanged("SensorSelect");
            }
        }


        private bool sensorlessAlgoActive;
        public bool SensorlessAlgoActive
        {
            get { return this.sensorlessAlgoActive; }
            set
            {
                this.sensorlessAlgoActive = value;
                if (this.writeEnabled)
                {
                    // Clears the sensorless bit first and sets it again only when enabled, so
                    // assigning the same value twice leaves the word as it was; each of these
                    // assignments passes through the Sensor_Select setter and therefore writes the
                    // drive.
                    Sensor_Select &= ((ushort)(~SENSORLESS_MASK));
                    if (this.sensorlessAlgoActive)
                    {
                        Sensor_Select |= SENSORLESS_MASK;
                    }
                }
                this.OnPropertyChanged("SensorlessAlgoActive");
            }
        }

        private bool reverseCountingDirection;
        public bool ReverseCountingDirection
        {
            get { return this.reverseCountingDirection; }
            set
            {
                this.reverseCountingDirection = value;
                if (this.writeEnabled)
                {
                    // Same clear-then-set pattern on bit 15: true turns 0x0002 into 0x8002 and
                    // false turns it back into 0x0002.
                    Sensor_Select &= ((ushort)(~REVERSE_COUNTING_DIRECTION_MASK));
                    if (this.reverseCountingDirection)
                    {
                        Sensor_Select |= REVERSE_COUNTING_DIRECTION_MASK;
                    }
                }
                this.OnPropertyChanged("ReverseCountingDirection");
            }
        }

        /// <summary>
        /// Position feedback lives in the low byte of SelectionCode. The setter rebuilds the word
        /// keeping the high (velocity) byte and assigns SelectionCode, whose setter decodes both
        /// bytes again and writes the drive. The extra notifications cover getters derived from
        /// PositionFeedback.
        /// </summary>
        private PositionVelocityFeedbackEnum positionFeedback;
        public PositionVelocityFeedbackEnum PositionFeedback
        {
            get { return this.positionFeedback; }
            set
            {
                this.positionFeedback = value;

                // Example: SelectionCode 0x0302 with PositionFeedback set to 5 gives 0x0300 | 0x05
                // = 0x0305, leaving velocity feedback 3 unchanged. The enum value is OR'd in
                // unmasked, so a value above 0xFF would also alter the velocity byte.
                ushort newValueMask = (ushort)(SelectionCode & 0xFF00);
                ushort newValue = (ushort)PositionFeedback;
                SelectionCode = (ushort)(newValueMask | newValue);
                //Aggiunto perchè cambia "Analog Input"
                this.OnPropertyChanged("ConfrontoPositionVelocity");
                //Aggiunto perchè cambia "AnalogInput"
                this.OnPropertyChanged("ConfrontoPositionInput");
                //Aggiunto perchè cambia "Rapporto di Riduzione" sulla GUI
                this.OnPropertyChanged("PosFbIsAvailabelAndIsAux");
                this.OnPropertyChanged("PosFbIsAvailabelAndIsNotAux");
            }
        }

        private PositionVelocityFeedbackEnum velocityFeedback;
        public PositionVelocityFeedbackEnum VelocityFeedback
        {
            get { return this.velocityFeedback; }
            set
            {

                this.velocityFeedback = value;
                // Velocity feedback occupies the high byte: VelocityFeedback 4 with SelectionCode
                // 0x0305 gives (4 << 8) | 0x05 = 0x0405, preserving position feedback 5. Only
                // ConfrontoPositionVelocity is notified here; SelectionCode's setter raises the
                // remaining notifications.
                ushort newValueMask = (ushort)(((ushort)this.VelocityFeedback) << 8);
                ushort newValue = (ushort)(SelectionCode & 0x00FF);
                SelectionCode = (ushort)(newValueMask | newValue);
                //Aggiunto perchè cambia "Analog Input"
                this.OnPropertyChanged("ConfrontoPositionVelocity");
            }
        }

        /// <summary>
        /// True when position and velocity use different feedbacks, a position feedback is set and
        /// velocity does not come from the aux input. Each read has side effects: it sets
        /// FactorGroup.IsVelocityAndPositionFeedbackDifferent and swaps the two group-box labels;
        /// the false branch also resets gearRatio to 1 through the field, so the reset is shown but
        /// no UpdateObjectDictionary call is made for it.
        /// </summary>
        public bool ConfrontoPositionVelocity
        {
            get
            {
                // Example: equal position and velocity feedback, or PositionFeedback None, always
                // take the else branch, whatever the velocity source is.
                if ((VelocityFeedback != PositionFeedback && this.PositionFeedback != PositionVelocityFeedbackEnum.None && this.VelocityFeedback != PositionVelocityFeedbackEnum.AUX_Input))
                {
                    FactorGroup.IsVelocityAndPositionFeedbackDifferent = true;
                    this.unitsVelocityFeedbackLabel = UIStrings.groupBoxUnitsVelocityFeedback;
                    this.conversionVelocityFeedbackLabel = UIStrings.groupBoxConversionVelocityFeedback;
                    this.OnPropertyChanged("UnitsVelocityFeedbackLabel");
                    this.OnPropertyChanged("ConversionVelocityFeedbackLabel");
                    return true;
                }
                else
                {
                    FactorGroup.IsVelocityAndPositionFeedbackDifferent = false;
                    this.gearRatio = 1; //Reset rapporto di riduzione
                    this.unitsVelocityFeedbackLabel = UIStrings.groupBoxUnits;
                    this.conversionVelocityFeedbackLabel = UIStrings.groupBoxConversion;
                    this.OnPropertyChanged("GearRatio");
                    this.OnPropertyChanged("UnitsVelocityFeedbackLabel");
                    this.OnPropertyChanged("ConversionVelocityFeedbackLabel");
                    return false;
                }
            }
        }

        /// <summary>
        /// Starts with the label used by the false branch of ConfrontoPositionVelocity; that getter
        /// writes this field directly and notifies, bypassing this setter.
        /// </summary>
        private string unitsVelocityFeedbackLabel = UIStrings.groupBoxUnits;
        public string UnitsVelocityFeedbackLabel
        {
            get { return this.unitsVelocityFeedbackLabel; }
            set
            {
                this.unitsVelocityFeedbackLabel = value;
                this.OnPropertyChanged("UnitsVelocityFeedbackLabel");
            }
        }

        private string conversionVelocityFeedbackLabel = UIStrings.groupBoxConversion;
        public string ConversionVelocityFeedbackLabel
        {
            get { return this.conversionVelocityFeedbackLabel; }
            set
            {
                this.conversionVelocityFeedbackLabel = value;
                this.OnPropertyChanged("ConversionVelocityFeedbackLabel");
            }
        }

        /// <summary>
        /// True only when position feedback is the aux input, position-feedback units are available
        /// and the feedbacks differ. ConfrontoPositionInput, with its FactorGroup side effect, is
        /// evaluated on every read, while ConfrontoPositionVelocity runs only when the first two
        /// conditions hold because &amp;&amp; short-circuits. The NotAux variant differs only in
        /// the first test, so at most one of the two is true.
        /// </summary>
        public bool PosFbIsAvailabelAndIsAux
        {
            get
            {
                if (ConfrontoPositionInput == true && Axis.FactorGroup.UnitsForPositionFbAvailable && ConfrontoPositionVelocity)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool PosFbIsAvailabelAndIsNotAux
        {
            get
            {
                if (ConfrontoPositionInput == false && Axis.FactorGroup.UnitsForPositionFbAvailable && ConfrontoPositionVelocity)
                {
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Reset to 1 by ConfrontoPositionVelocity whenever the feedbacks are considered equal;
        /// that reset goes to the field and skips the drive write done here.
        /// </summary>
        private float gearRatio;
        public float GearRatio
        {
            get { return this.gearRatio; }
            set
            {
                this.gearRatio = value;
                this.UpdateObjectDictionary("GearRatio", value);
                this.OnPropertyChanged("GearRatio");
            }
        }
        /// <summary>
        /// Getter with a side effect: mirrors the aux-position test into
        /// FactorGroup.IsPositionFeedbackAux on every read, which is why SelectionCode and
        /// PositionFeedback raise notifications for it.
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
        /// Same test as ConfrontoPositionInput but without touching FactorGroup.
        /// </summary>
        public bool ControlloAnalogInput
        {
            get
            {
                if (this.PositionFeedback == PositionVelocityFeedbackEnum.AUX_Input)
                {
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Chooses which aux analog input, if any, carries the position reference. The setter keeps
        /// at most one of Aux1Input and Aux2Input at POSITION_REFERENCE: it clears the other input
        /// before claiming the chosen one, and any other choice clears both. Each Aux setter called
        /// here writes its own drive object.
        /// </summary>
        private AnalogInputFeedbackEnum analogInput;
        public AnalogInputFeedbackEnum AnalogInput
        {
            get { return this.analogInput; }
            set
            {
                this.analogInput = value;

                this.OnPropertyChanged("AnalogInput");

                // Check Analog Input Selection
                if (this.analogInput == AnalogInputFeedbackEnum.Analog_Input1)
                {
                    // Clearing Aux2 before setting Aux1 means the two drive writes never leave
                    // both inputs at POSITION_REFERENCE, even between them.
                    if (Aux2Input == AnalogInputEnum.POSITION_REFERENCE) { Aux2Input = AnalogInputEnum.NONE; }
                    Aux1Input = AnalogInputEnum.POSITION_REFERENCE;
                }
                else if (this.analogInput == AnalogInputFeedbackEnum.Analog_Input2)
                {
                    if (Aux1Input == AnalogInputEnum.POSITION_REFERENCE) { Aux1Input = AnalogInputEnum.NONE; }
                    Aux2Input = AnalogInputEnum.POSITION_REFERENCE;
                }
                else
                {
                    // Any value other than the two inputs, such as None, releases whichever input
                    // held the position reference and assigns neither.
                    if (Aux2Input == AnalogInputEnum.POSITION_REFERENCE) { Aux2Input = AnalogInputEnum.NONE; }
                    if (Aux1Input == AnalogInputEnum.POSITION_REFERENCE) { Aux1Input = AnalogInputEnum.NONE; }
                }
            }
        }

        private AnalogInputEnum aux1Input;
        /// <summary>
        /// Auxiliary analog input selection
        /// </summary>
        public AnalogInputEnum Aux1Input
        {
            get { return this.aux1Input; }
            set
            {
                // When set to POSITION_REFERENCE the analogInput field is updated directly, not
                // through AnalogInput, so the other input is not cleared on this path;
                // RefreshContent later recomputes analogInput from both inputs, giving Aux1
                // priority.
                this.aux1Input = value;

                if (this.aux1Input == AnalogInputEnum.POSITION_REFERENCE)
                {
                    this.analogInput = AnalogInputFeedbackEnum.Analog_Input1;
                }

                this.UpdateObjectDictionary("Aux1Input", value);
                this.OnPropertyChanged("AnalogInput");
            }
        }

        private AnalogInputEnum aux2Input;
        /// <summary>
        /// Auxiliary analog input selection
        /// </summary>
        public AnalogInputEnum Aux2Input
        {
            get { return this.aux2Input; }
            set
            {
                // Mirror of Aux1Input for input 2, mapping POSITION_REFERENCE to Analog_Input2.
                this.aux2Input = value;

                if (this.aux2Input == AnalogInputEnum.POSITION_REFERENCE)
                {
                    this.analogInput = AnalogInputFeedbackEnum.Analog_Input2;
                }
                this.UpdateObjectDictionary("Aux2Input", value);
                this.OnPropertyChanged("AnalogInput");
            }
        }

        #endregion

        #region Phasing

        private float phasingCurrent = 0.0f;
        /// <summary>
        /// Autophasing current value in A
        /// </summary>
        public float PhasingCurrent
        {
            get { return this.phasingCurrent; }
            set
            {
                this.phasingCurrent = value;
                this.UpdateObjectDictionary("PhasingCurrent", value);
                this.OnPropertyChanged("PhasingCurrent");
            }
        }

        private ushort phasingTime = 0;
        /// <summary>
        /// Autophasing test I time in ms
        /// </summary>
        public ushort PhasingTime
        {
            get { return this.phasingTime; }
            set
            {
                this.phasingTime = value;
                this.UpdateObjectDictionary("PhasingTime", value);
                this.OnPropertyChanged("PhasingTime");
            }
        }

        private float phasingVid = 0.0f;
        public float PhasingVid
        {
            get { return this.phasingVid; }
            set
            {
                this.phasingVid = value;
                this.UpdateObjectDictionary("PhasingVid", value);
                this.OnPropertyChanged("PhasingVid");
            }
        }

        private ushort phasingTon = 0;
        public ushort PhasingTon
        {
            get { return this.phasingTon; }
            set
            {
                this.phasingTon = value;
                this.UpdateObjectDictionary("PhasingTon", value);
                this.OnPropertyChanged("PhasingTon");
            }
        }

        private float thetaError = 0.0f;
        /// <summary>
        /// Mechanical Theta Error in elect. deg.
        /// </summary>
        public float ThetaError
        {
            get { return this.thetaError; }
            set
            {
                this.thetaError = value;
                this.UpdateObjectDictionary("ThetaError", value);
                this.OnPropertyChanged("ThetaError");
            }
        }

        /// <summary>
        /// Counter bound to phacnt; the setter never writes back to the drive. The phasing workers
        /// refresh it with UpdateSync and read the field directly, ending their polling loops once
        /// it leaves the range each procedure waits on.
        /// </summary>
        private short phasingProgress = 0;
        /// <summary>
        /// Phasing procedure progress in %
        /// </summary>
        public short PhasingProgress
        {
            get { return this.phasingProgress; }
            set
            {
                this.phasingProgress = value;
                this.OnPropertyChanged("PhasingProgress");
            }
        }

        /// <summary>
        /// No drive object behind it; it only selects which of the four start commands can execute,
        /// and the extra notifications refresh the four Is...Phasing flags derived from it.
        /// </summary>
        private PhasingTypeEnum phasingType;
        /// <summary>
        /// Type of autophasing procedure
        /// </summary>
        public PhasingTypeEnum PhasingType
        {
            get { return this.phasingType; }
            set
            {
                this.phasingType = value;
                this.OnPropertyChanged("PhasingType");
                this.OnPropertyChanged("IsStandardPhasing");
                this.OnPropertyChanged("IsReadingStandardPhasing");
                this.OnPropertyChanged("IsAdvanced1Phasing");
                this.OnPropertyChanged("IsAdvanced2Phasing");
            }
        }

        public bool IsStandardPhasing
        {
            get { return this.phasingType == PhasingTypeEnum.StandardSet; }
        }

        public bool IsReadingStandardPhasing
        {
            get { return this.phasingType == PhasingTypeEnum.StandardRead; }
        }

        public bool IsAdvanced1Phasing
        {
            get { return this.phasingType == PhasingTypeEnum.Advanced1; }
        }

        public bool IsAdvanced2Phasing
        {
            get { return this.phasingType == PhasingTypeEnum.Advanced2; }
        }

        private DelegateCommand startAutophasingCommand;
        /// <summary>
        /// Created on first read and reused afterwards; the same lazy pattern is used by the other
        /// three start commands.
        /// </summary>
        public ICommand StartAutophasingCommand
        {
            get
            {
                if (this.startAutophasingCommand == null)
                {
                    this.startAutophasingCommand = new DelegateCommand(this.StartAutophasingExecuted, this.StartAutophasingCanExecute);
                }
                return this.startAutophasingCommand;
            }
        }

        /// <summary>
        /// Enabled only for StandardSet phasing while its worker is idle, so a second run cannot
        /// start over a running one.
        /// </summary>
        private bool StartAutophasingCanExecute()
        {
            return !this.startAutophasingWorker.IsBusy && this.IsStandardPhasing;
        }

        /// <summary>
        /// The start code is written to the drive before the stopwatch restarts and the worker
        /// launches, so the 15 s timeout counts from the moment the start request is sent.
        /// </summary>
        private void StartAutophasingExecuted()
        {
            // Code 1 starts standard phasing; the other three commands use codes 17, 13 and 14 on
            // the same StartAutophasing object.
            this.StartAutophasing = 1;// Start
            this.stopWatch.Restart();
            this.startAutophasingWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Given progress reporting, cancellation and its three handlers in the constructor.
        /// </summary>
        BackgroundWorker startAutophasingWorker = new BackgroundWorker();
        /// <summary>
        /// Runs on a pool thread. It stops the internal monitor for the whole run
        /// (RunWorkerCompleted restarts it), then reads StartAutophasing back from the drive; if
        /// that reads 0 the run is abandoned and -1 reported, which ProgressChanged turns into an
        /// error.
        /// </summary>
        private void startAutophasingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.messageBroker.NotifyColleagues("Phasing");
            this.SetInactive();
            this.UpdateSync("StartAutophasing");
            if (this.StartAutophasing == 0)
            {
                this.startAutophasingWorker.ReportProgress(-1);
                return;
            }
            this.UpdateSync("PhasingProgress");
            // Polls every 250 ms until the counter leaves 0-99; the loop ends only once UpdateSync
            // has moved phasingProgress out of that range or the worker has been cancelled.
            while ((this.phasingProgress >= 0 && this.phasingProgress < 100))
            {
                int time = 250;
                // At exactly 50 the next poll waits 5 s instead of 250 ms; cancellation is only
                // noticed after that sleep finishes.
                if (this.phasingProgress == 50)
                {
                    time = 5000;
                }
                if (!this.startAutophasingWorker.CancellationPending)
                {
                    Thread.Sleep(time);
                    this.UpdateSync("PhasingProgress");
                    this.startAutophasingWorker.ReportProgress(this.phasingProgress);
                }
                else return;
            }
        }

        /// <summary>
        /// Raised through the synchronization context captured by RunWorkerAsync. Branch order
        /// decides the outcome: 0 within 15 s means idle, 100 means done, -1 means error, and any
        /// other value turns into an error once the stopwatch passes 15 s. Example: progress 40 at
        /// 16 s takes the timeout branch, and so does progress 0 at 16 s because its first test
        /// fails on the time.
        /// </summary>
        private void startAutophasingWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (!this.startAutophasingWorker.CancellationPending)
            {
                if (e.ProgressPercentage == 0 && stopWatch.ElapsedMilliseconds <= 15000)
                {
                    this.AutophasingError = false;
                    this.AutophasingInProgress = false;
                    this.AutophasingDone = false;
                }
                else if (e.ProgressPercentage == 100)
                {
                    this.AutophasingError = false;
                    this.AutophasingInProgress = false;
                    this.AutophasingDone = true;
                    this.stopWatch.Stop();
                }
                else if (e.ProgressPercentage == -1)
                {
                    this.AutophasingError = true;
                    this.AutophasingInProgress = false;
                    this.AutophasingDone = false;
                }
                else if (stopWatch.ElapsedMilliseconds > 15000)
                {
                    // The flags are set here directly because the -1 report posted just before
                    // CancelAsync is handled later, when the CancellationPending check above makes
                    // this handler ignore it. Cancellation then makes DoWork return at its next
                    // check.
                    this.startAutophasingWorker.ReportProgress(-1);
                    this.startAutophasingWorker.CancelAsync();
                    this.stopWatch.Stop();
                    this.AutophasingError = true;
                    this.AutophasingInProgress = false;
                    this.AutophasingDone = false;
                }
                else
                {
                    // Any other value within 15 s, normally 1-99, marks the run as in progress.
                    this.AutophasingInProgress = true;
                    this.AutophasingError = false;
                    this.AutophasingDone = false;
                }
            }
        }

        /// <summary>
        /// Runs when DoWork returns, whether the run finished, failed or was cancelled; it restarts
        /// the monitor and re-queries CanExecute so the start command can be enabled again.
        /// </summary>
        private void startAutophasingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.messageBroker.NotifyColleagues("PhasingDone");
            this.SetActive();
            CommandManager.InvalidateRequerySuggested();
        }

        private DelegateCommand startAutophasing17Command;
        public ICommand StartAutophasing17Command
        {
            get
            {
                if (this.startAutophasing17Command == null)
                {
                    this.startAutophasing17Command = new DelegateCommand(this.StartAutophasing17Executed, this.StartAutophasing17CanExecute);
                }
                return this.startAutophasing17Command;
            }
        }

        /// <summary>
        /// Enabled for StandardRead phasing while its worker is idle.
        /// </summary>
        private bool StartAutophasing17CanExecute()
        {
            return !this.startAutophasing17Worker.IsBusy && this.IsReadingStandardPhasing;
        }

        private void StartAutophasing17Executed()
        {
            // Code 17 reports through its own Error17, InProgress17 and Done17 flags, leaving the
            // standard-phasing flags untouched, but it shares stopWatch with the other procedures.
            this.StartAutophasing = 17;// Start
            this.stopWatch.Restart();
            this.startAutophasing17Worker.RunWorkerAsync();
        }

        BackgroundWorker startAutophasing17Worker = new BackgroundWorker();
        /// <summary>
        /// Unlike standard phasing it leaves the internal monitor running. Completion is signalled
        /// by the counter reaching 25 rather than 100: the loop polls until it leaves 0-24, and
        /// only an exact 25 is turned into a 100 report after one more 250 ms wait; any other exit,
        /// negative or above 25, reports nothing more.
        /// </summary>
        private void startAutophasing17Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.messageBroker.NotifyColleagues("Phasing");
            this.UpdateSync("StartAutophasing");
            if (this.StartAutophasing == 0)
            {
                this.startAutophasing17Worker.ReportProgress(-1);
                return;
            }
            this.UpdateSync("PhasingProgress");
            while ((this.phasingProgress >= 0 && this.phasingProgress < 25))
            {
                if (!this.startAutophasing17Worker.CancellationPending)
                {
                    Thread.Sleep(250);
                    this.UpdateSync("PhasingProgress");
                    this.startAutophasing17Worker.ReportProgress(this.phasingProgress);
                }
                else return;
            }
            if (this.phasingProgress == 25)
            {
                Thread.Sleep(250);
                this.startAutophasing17Worker.ReportProgress(100);
            }
        }

        /// <summary>
        /// Same decision order and 15 s limit as the standard handler, applied to the 17 flags.
        /// </summary>
        private void startAutophasing17Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (!this.startAutophasing17Worker.CancellationPending)
            {
                if (e.ProgressPercentage == 0 && stopWatch.ElapsedMilliseconds <= 15000)
                {
                    this.AutophasingError17 = false;
                    this.AutophasingInProgress17 = false;
                    this.AutophasingDone17 = false;
                }
                else if (e.ProgressPercentage == 100)
                {
                    this.AutophasingError17 = false;
                    this.AutophasingInProgress17 = false;
                    this.AutophasingDone17 = true;
                    this.stopWatch.Stop();
                }
                else if (e.ProgressPercentage == -1)
                {
                    this.AutophasingError17 = true;
                    this.AutophasingInProgress17 = false;
                    this.AutophasingDone17 = false;
                }
                else if (stopWatch.ElapsedMilliseconds > 15000)
                {
                    this.startAutophasing17Worker.ReportProgress(-1);
                    this.startAutophasing17Worker.CancelAsync();
                    this.stopWatch.Stop();
                    this.AutophasingError17 = true;
                    this.AutophasingInProgress17 = false;
                    this.AutophasingDone17 = false;
                }
                else
                {
                    this.AutophasingInProgress17 = true;
                    this.AutophasingError17 = false;
                    this.AutophasingDone17 = false;
                }
            }
        }

        /// <summary>
        /// Derives the electrical angle from the mechanical position: position times pole pairs
        /// (MotorPoles / 2), divided by increments per degree, then wrapped by whole turns.
        /// Example: ActualPosition 1000, MotorPoles 8 and PositionDeg2Incs_itf 100 give 1000 * 8 /
        /// 2 / 100 = 40 degrees. The calculation runs whatever the outcome of the worker was.
        /// </summary>
        private void startAutophasing17Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.messageBroker.NotifyColleagues("PhasingDone");

            // Both values are pulled from the drive now so the angle uses their current values;
            // ActualPosition's setter raises no notification, so nothing else reacts to this read.
            this.UpdateSync("ActualPosition");
            this.UpdateSync("MotorPoles");
            // The double cast happens first, so the product and the division by 2 are done in
            // floating point and an odd pole count is not truncated.
            double positionValue = (double)this.ActualPosition * this.MotorPoles / 2;

            positionValue /= this.FactorGroup.PositionDeg2Incs_itf;

            // Wraps by whole turns into the 0-360 range: -30 becomes 330 and 410 becomes 50;
            // exactly 360 stays 360 because the second test is strictly greater.
            while (positionValue < 0)
            {
                positionValue += 360;
            }
            while (positionValue > 360)
            {
                positionValue -= 360;
            }

            this.ThetaElec = (float)positionValue;

            // Writes 0 to the start object once the angle is computed, clearing the code set by
            // StartAutophasing17Executed.
            this.StartAutophasing = 0;
            CommandManager.InvalidateRequerySuggested();
        }

        private DelegateCommand startAutophasing13Command;
        public ICommand StartAutophasing13Command
        {
            get
            {
                if (this.startAutophasing13Command == null)
                {
                    this.startAutophasing13Command = new DelegateCommand(this.StartAutophasing13Executed, this.StartAutophasing13CanExecute);
                }
                return this.startAutophasing13Command;
            }
        }

        /// <summary>
        /// Advanced1 phasing, started with code 13, while its worker is idle.
        /// </summary>
        private bool StartAutophasing13CanExecute()
        {
            return !this.startAutophasing13Worker.IsBusy && this.IsAdvanced1Phasing;
        }

        private void StartAutophasing13Executed()
        {
            this.StartAutophasing = 13;// Start
            this.stopWatch.Restart();
            this.startAutophasing13Worker.RunWorkerAsync();
        }

        BackgroundWorker startAutophasing13Worker = new BackgroundWorker();
        /// <summary>
        /// Same start check and 250 ms polling as standard phasing, but without the 5 s pause at 50
        /// and without stopping the internal monitor.
        /// </summary>
        private void startAutophasing13Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.messageBroker.NotifyColleagues("Phasing");
            this.UpdateSync("StartAutophasing");
            if (this.StartAutophasing == 0)
            {
                this.startAutophasing13Worker.ReportProgress(-1);
                return;
            }
            this.UpdateSync("PhasingProgress");
            while ((this.phasingProgress >= 0 && this.phasingProgress < 100))
            {
                if (!this.startAutophasing13Worker.CancellationPending)
                {
                    Thread.Sleep(250);
                    this.UpdateSync("PhasingProgress");
                    this.startAutophasing13Worker.ReportProgress(this.phasingProgress);
                }
                else return;
            }
        }

        /// <summary>
        /// Like the standard handler but AutophasingInProgress is never set here, so this procedure
        /// exposes only the error and done states.
        /// </summary>
        private void startAutophasing13Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (!this.startAutophasing13Worker.CancellationPending)
            {
                if (e.ProgressPercentage == 0 && stopWatch.ElapsedMilliseconds <= 15000)
                {
                    this.AutophasingError = false;
                    this.AutophasingDone = false;
                }
                else if (e.ProgressPercentage == 100)
                {
                    this.AutophasingError = false;
                    this.AutophasingDone = true;
                    this.stopWatch.Stop();
                }
                else if (e.ProgressPercentage == -1)
                {
                    this.AutophasingError = true;
                    this.AutophasingDone = false;
                }
                else if (stopWatch.ElapsedMilliseconds > 15000)
                {
                    this.startAutophasing13Worker.ReportProgress(-1);
                    this.startAutophasing13Worker.CancelAsync();
                    this.stopWatch.Stop();
                    this.AutophasingError = true;
                    this.AutophasingDone = false;
                }
                else
                {
                    this.AutophasingError = false;
                    this.AutophasingDone = false;
                }
            }
        }

        /// <summary>
        /// Only notifies and re-queries commands; it does not call SetActive, matching DoWork,
        /// which never calls SetInactive.
        /// </summary>
        private void startAutophasing13Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.messageBroker.NotifyColleagues("PhasingDone");
            CommandManager.InvalidateRequerySuggested();
        }

        private DelegateCommand startAutophasing14Command;
        public ICommand StartAutophasing14Command
        {
            get
            {
                if (this.startAutophasing14Command == null)
                {
                    this.startAutophasing14Command = new DelegateCommand(this.StartAutophasing14Executed, this.StartAutophasing14CanExecute);
                }
                return this.startAutophasing14Command;
            }
        }

        /// <summary>
        /// Advanced2 phasing, started with code 14; its worker and handlers repeat the code 13
        /// logic on their own BackgroundWorker.
        /// </summary>
        private bool StartAutophasing14CanExecute()
        {
            return !this.startAutophasing14Worker.IsBusy && this.IsAdvanced2Phasing;
        }

        private void StartAutophasing14Executed()
        {
            this.StartAutophasing = 14;// Start
            this.stopWatch.Restart();
            this.startAutophasing14Worker.RunWorkerAsync();
        }

        BackgroundWorker startAutophasing14Worker = new BackgroundWorker();
        /// <summary>
        /// Same start check and polling loop as the code 13 worker.
        /// </summary>
        private void startAutophasing14Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.messageBroker.NotifyColleagues("Phasing");
            this.UpdateSync("StartAutophasing");
            if (this.StartAutophasing == 0)
            {
                this.startAutophasing14Worker.ReportProgress(-1);
                return;
            }
            this.UpdateSync("PhasingProgress");
            while ((this.phasingProgress >= 0 && this.phasingProgress < 100))
            {
                if (!this.startAutophasing14Worker.CancellationPending)
                {
                    Thread.Sleep(250);
                    this.UpdateSync("PhasingProgress");
                    this.startAutophasing14Worker.ReportProgress(this.phasingProgress);
                }
                else return;
            }
        }

        /// <summary>
        /// Same decision order as the code 13 handler, also leaving AutophasingInProgress
        /// untouched.
        /// </summary>
        private void startAutophasing14Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (!this.startAutophasing14Worker.CancellationPending)
            {
                if (e.ProgressPercentage == 0 && stopWatch.ElapsedMilliseconds <= 15000)
                {
                    this.AutophasingError = false;
                    this.AutophasingDone = false;
                }
                else if (e.ProgressPercentage == 100)
                {
                    this.AutophasingError = false;
                    this.AutophasingDone = true;
                    this.stopWatch.Stop();
                }
                else if (e.ProgressPercentage == -1)
                {
                    this.AutophasingError = true;
                    this.AutophasingDone = false;
                }
                else if (stopWatch.ElapsedMilliseconds > 15000)
                {
                    this.startAutophasing14Worker.ReportProgress(-1);
                    this.startAutophasing14Worker.CancelAsync();
                    this.stopWatch.Stop();
                    this.AutophasingError = true;
                    this.AutophasingDone = false;
                }
                else
                {
                    this.AutophasingError = false;
                    this.AutophasingDone = false;
                }
            }
        }

        private void startAutophasing14Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.messageBroker.NotifyColleagues("PhasingDone");
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Shared by the code 1, 13 and 14 procedures; code 17 has its own set of flags.
        /// </summary>
        private bool autophasingError = false;
        public bool AutophasingError
        {
            get { return this.autophasingError; }
            set
            {
                this.autophasingError = value;
                this.OnPropertyChanged("AutophasingError");
            }
        }

        /// <summary>
        /// Set only by the code 17 handler.
        /// </summary>
        private bool autophasingError17 = false;
        public bool AutophasingError17
        {
            get { return this.autophasingError17; }
            set
            {
                this.autophasingError17 = value;
                this.OnPropertyChanged("AutophasingError17");
            }
        }

        /// <summary>
        /// Every assignment writes the procedure code to the drive; the DoWork methods read it back
        /// and abandon the run when it comes back as 0.
        /// </summary>
        private ushort startAutophasing = 0;
        public ushort StartAutophasing
        {
            get { return this.startAutophasing; }
            set
            {
                this.startAutophasing = value;
                this.UpdateObjectDictionary("StartAutophasing", startAutophasing);
                this.OnPropertyChanged("StartAutophasing");
            }
        }

        /// <summary>
        /// Set only by the standard (code 1) handler.
        /// </summary>
        private bool autophasingInProgress = false;
        public bool AutophasingInProgress
        {
            get { return this.autophasingInProgress; }
            set
            {
                this.autophasingInProgress = value;
                this.OnPropertyChanged("AutophasingInProgress");
            }
        }

        private bool autophasingInProgress17 = false;
        public bool AutophasingInProgress17
        {
            get { return this.autophasingInProgress17; }
            set
            {
                this.autophasingInProgress17 = value;
                this.OnPropertyChanged("AutophasingInProgress17");
            }
        }

        /// <summary>
        /// Shared by the code 1, 13 and 14 procedures.
        /// </summary>
        private bool autophasingDone = false;
        public bool AutophasingDone
        {
            get { return this.autophasingDone; }
            set
            {
                this.autophasingDone = value;
                this.OnPropertyChanged("AutophasingDone");
            }
        }

        private bool autophasingDone17 = false;
        public bool AutophasingDone17
        {
            get { return this.autophasingDone17; }
            set
            {
                this.autophasingDone17 = value;
                this.OnPropertyChanged("AutophasingDone17");
            }
        }

        #endregion

        #region Transducer

        /// <summary>
        /// One stopwatch for all four phasing procedures, restarted by each Executed method and
        /// stopped on success or timeout.
        /// </summary>
        Stopwatch stopWatch = new Stopwatch();
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Interface number: 1 is X3, 2 is X2, 3 is X1 (see the X1IsEnabled to X3IsEnabled
        /// getters); 4 reloads FactorGroup; any other value is only stored and notified.
        /// </summary>
        private byte selectInterface = 0;
        /// <summary>
        /// Interface X1,X2,X3 Selection
        /// </summary>
        public byte SelectInterface
        {
            get { return this.selectInterface; }
            set
            {
                this.selectInterface = value;
                if ((this.SelectInterface != 0) && (this.SelectInterface < 4))
                {
                    // UPDATE IN THE ONLINE DICTIONARY
                    this.UpdateObjectDictionary("SelectInterface", value);
                    // GET INTERFACE TYPE/STRUCTURE
                    if (App.IsOffline && Strutturona != null)
                    {
                        // Offline with a loaded table, the transducer type comes from the table
                        // instead of the drive: each interface owns a 104-entry block whose first
                        // entry holds the type, so interface 1 reads entry 0, interface 2 entry
                        // 104 and interface 3 entry 208. Going through the SelectTransducer setter
                        // refreshes the child views as well.
                        this.SelectTransducer = (TransducerEnum)this.Strutturona[(this.SelectInterface - 1) * 104];
                    }
                    else { this.UpdateSync("SelectTransducer"); }
                }
                else if (this.SelectInterface == 4)
                {
                    // Interface 4 only reloads the unit-conversion group; no
                    // UpdateObjectDictionary call is made for it.
                    FactorGroup.ReloadViewSync();
                }
                this.OnPropertyChanged("SelectInterface");
            }
        }

        /// <summary>
        /// Packed feedback selection, low byte position and high byte velocity. The setter writes
        /// the two backing fields directly rather than through the PositionFeedback and
        /// VelocityFeedback setters, which themselves assign SelectionCode, so there is no
        /// recursion. Example: 0x0302 gives position 2 and velocity 3.
        /// </summary>
        private ushort selectionCode;
        public ushort SelectionCode
        {
            get { return this.selectionCode; }
            set
            {
                this.selectionCode = value;

                this.positionFeedback = (PositionVelocityFeedbackEnum)(SelectionCode & 0x00FF);
                this.velocityFeedback = (PositionVelocityFeedbackEnum)((SelectionCode & 0xFF00) >> 8);
                this.UpdateObjectDictionary("SelectionCode", value);

                this.OnPropertyChanged("PositionFeedback");
                this.OnPropertyChanged("VelocityFeedback");
                //Aggiunto perchè cambia "Analog Input"
                this.OnPropertyChanged("ConfrontoPositionVelocity");
                //Aggiunto perchè cambia "AnalogInput"
                this.OnPropertyChanged("ConfrontoPositionInput");
                //Aggiunto perchè cambia "Rapporto di Riduzione" sulla GUI
                this.OnPropertyChanged("PosFbIsAvailabelAndIsAux");
                this.OnPropertyChanged("PosFbIsAvailabelAndIsNotAux");
                // Simulation mode can be toggled only while the whole selection code is 0, meaning
                // no feedback is selected for either position or velocity.
                this.SimulationModeCheckIsEnabled = value == 0 ? true : false;
            }
        }

        private bool simulationModeCheckIsEnabled;
        public bool SimulationModeCheckIsEnabled
        {
            get { return simulationModeCheckIsEnabled; }
            set
            {
                this.simulationModeCheckIsEnabled = value;
                this.OnPropertyChanged("SimulationModeCheckIsEnabled");
            }
        }

        /// <summary>
        /// Delegate type so CallSelectedView can be handed to Dispatcher.Invoke and BeginInvoke in
        /// SelectTransducer.
        /// </summary>
        delegate void SelectView();
        SelectView selectView;
        /// <summary>
        /// Aligns the child transducer views with SelectTransducer and SelectInterface: for the
        /// selected family it reloads the instance matching the interface and makes it visible, and
        /// for every other family it hides the instances. SelectTransducer calls it on the
        /// dispatcher thread, while the monitor worker calls it directly from its own thread.
        /// </summary>
        void CallSelectedView()
        {
            #region Encoder Stegmann

            // Stegmann: interface 2 shows X2 and interface 3 shows X1; there is no interface 1
            // instance.
            if (this.EncoderStegmanIsSelected)
            {
                if (this.SelectInterface == 2)
                {
                    this.encoderStegmannViewModelX2.ReloadViewSync();
                    this.encoderStegmannViewModelX2.IsVisible = true;
                }
                else if (this.SelectInterface == 3)
                {
                    this.encoderStegmannViewModelX1.ReloadViewSync();
                    this.encoderStegmannViewModelX1.IsVisible = true;
                }
            }
            else
            {
                this.encoderStegmannViewModelX1.IsVisible = false;
                this.encoderStegmannViewModelX2.IsVisible = false;
            }

            #endregion

            #region Resolver

            // The resolver uses interfaces 1 (X3) and 3 (X1) instead of 2 and 3.
            if (this.ResolverIsSelected)
            {
                if (this.SelectInterface == 1)
                {
                    this.resolverViewModelX3.ReloadViewSync();
                    this.resolverViewModelX3.IsVisible = true;
                }
                else if (this.SelectInterface == 3)
                {
                    this.resolverViewModelX1.ReloadViewSync();
                    this.resolverViewModelX1.IsVisible = true;
                }
            }
            else
            {
                this.resolverViewModelX1.IsVisible = false;
                this.resolverViewModelX3.IsVisible = false;
            }

            #endregion

            #region Endat

            // EnDat 2.2 uses the same mapping as Stegmann: interface 2 for X2, interface 3 for X1.
            if (this.Endat22IsSelected)
            {
                if (this.SelectInterface == 2)
                {
                    this.endat22ViewModelX2.ReloadViewSync();
                    this.endat22ViewModelX2.IsVisible = true;
                }
                else if (this.SelectInterface == 3)
                {
                    this.endat22ViewModelX1.ReloadViewSync();
                    this.endat22ViewModelX1.IsVisible = true;
                }
            }
            else
            {
                this.endat22ViewModelX1.IsVisible = false;
                this.endat22ViewModelX2.IsVisible = false;
            }

            #endregion

            #region Sincoder 5Vcc

            if (this.Sincoder5VccIsSelected)
            {
                if (this.SelectInterface == 2)
                {
                    this.sincoder5VccX2.ReloadViewSync();
                    this.sincoder5VccX2.IsVisible = true;
                }
                else if (this.SelectInterface == 3)
                {
                    this.sincoder5VccX1.ReloadViewSync();
                    this.sincoder5VccX1.IsVisible = true;
                }
            }
            else
            {
                this.sincoder5VccX2.IsVisible = false;
                this.sincoder5VccX1.IsVisible = false;
            }

            #endregion

            #region Sincoder 8Vcc

            if (this.Sincoder8VccIsSelected)
            {
                if (this.SelectInterface == 2)
                {
                    this.sincoder8VccX2.ReloadViewSync();
                    this.sincoder8VccX2.IsVisible = true;
                }
                else if (this.SelectInterface == 3)
                {
                    this.sincoder8VccX1.ReloadViewSync();
                    this.sincoder8VccX1.IsVisible = true;
                }
            }
            else
            {
                this.sincoder8VccX2.IsVisible = false;
                this.sincoder8VccX1.IsVisible = false;
            }

            #endregion

            #region Endat 0.1

            // EnDat 0.1 and the incremental encoder have one instance each, so the interface test
            // is part of the condition and any other interface hides them.
            if (this.Endat01IsSelected && this.SelectInterface == 2)
            {
                this.endat01ViewModelX2.ReloadViewSync();
                this.endat01ViewModelX2.IsVisible = true;
            }
            else
            {
                this.endat01ViewModelX2.IsVisible = false;
            }

            #endregion

            #region Incremental Encoder

            if (this.IncrementalEncoderIsSelected && this.SelectInterface == 3)
            {
                this.incrementalEncoderViewModel.ReloadViewSync();
                this.incrementalEncoderViewModel.IsVisible = true;
            }
            else
            {
                this.incrementalEncoderViewModel.IsVisible = false;
            }

            #endregion

            #region BiSS Encoder

            // BiSS is shown only on interface 2.
            if (this.BissEncoderIsSelected)
            {
                if (this.SelectInterface == 2)
                {
                    this.bissViewModel.ReloadViewSync();
                    this.bissViewModel.IsVisible = true;
                }
            }
            else
            {
                this.bissViewModel.IsVisible = false;
            }

            #endregion

            // Refreshes the interface-enable and family-selection flags derived from
            // SelectTransducer and SelectInterface.
            this.OnPropertyChanged("X3IsEnabled");
            this.OnPropertyChanged("X2IsEnabled");
            this.OnPropertyChanged("X1IsEnabled");
            this.OnPropertyChanged("ResolverIsSelected");
            this.OnPropertyChanged("Endat22IsSelected");
            this.OnPropertyChanged("EncoderStegmanIsSelected");
            this.OnPropertyChanged("Sincoder5VccIsSelected");
            this.OnPropertyChanged("Sincoder8VccIsSelected");
            this.OnPropertyChanged("IncrementalEncoderIsSelected");
        }

        TransducerEnum selectTransducer;
        public TransducerEnum SelectTransducer
        {
            get { return selectTransducer; }
            set
            {
                // The previous type is kept so a failed drive write can be rolled back.
                var previousTransducer = selectTransducer;

                this.selectTransducer = value;

                // The handler timeout is raised to 5 s only for this write and restored on both
                // paths, before any view refresh.
                var oldTimeout = Axis.Handler.Timeout;
                Axis.Handler.Timeout = 5000;

                // ConfiguringTransducer is sent only when writeEnabled is set, while
                // ConfigurationDone is sent on both the success and failure paths.
                if (this.writeEnabled)
                {
                    this.messageBroker.NotifyColleagues("ConfiguringTransducer");
                }

                if (this.UpdateObjectDictionary("SelectTransducer", value))
                {
                    Axis.Handler.Timeout = oldTimeout;
                    Thread.Sleep(50);
                    // Invoke blocks until the views are updated when called from another thread;
                    // on the dispatcher's own thread selectView is called directly instead.
                    if (this._dispatcher.Thread != Thread.CurrentThread)
                    {
                        this._dispatcher.Invoke(DispatcherPriority.DataBind, this.selectView);
                    }
                    else
                    {
                        this.selectView();
                    }
                    this.messageBroker.NotifyColleagues("ConfigurationDone");
                    this.OnPropertyChanged("SelectTransducer");
                }
                else
                {
                    // BeginInvoke does not wait, so the revert, view refresh and notification
                    // happen after this setter returns; until then the field still holds the
                    // rejected value.
                    this._dispatcher.BeginInvoke((Action)delegate
                    {
                        this.selectTransducer = previousTransducer;
                        this.selectView();
                        this.OnPropertyChanged("SelectTransducer");
                    }, DispatcherPriority.DataBind);
                    Axis.Handler.Timeout = oldTimeout;
                    this.messageBroker.NotifyColleagues("ConfigurationDone");
                }
            }
        }

        /// <summary>
        /// X1 is interface 3; an interface counts as enabled only when a transducer other than
        /// Disabled is selected on it.
        /// </summary>
        public bool X1IsEnabled
        {
            get
            {
                if ((this.SelectTransducer != TransducerEnum.Disabled) && (this.SelectInterface == 3))
                {
                    return true;
                }
                else return false;
            }
        }

        public bool X2IsEnabled
        {
            get
            {
                if ((this.SelectTransducer != TransducerEnum.Disabled) && (this.SelectInterface == 2))
                {
                    return true;
                }
                else return false;
            }
        }

        public bool X3IsEnabled
        {
            get
            {
                if ((this.SelectTransducer != TransducerEnum.Disabled) && (this.SelectInterface == 1))
                {
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Each family flag is a plain comparison of SelectTransducer with one enum value.
        /// </summary>
        public bool ResolverIsSelected
        {
            get
            {
                if (this.SelectTransducer == TransducerEnum.Resolver)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool Endat22IsSelected
        {
            get
            {
                if (this.SelectTransducer == TransducerEnum.Endat22)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool Endat01IsSelected
        {
            get
            {
                if (this.SelectTransducer == TransducerEnum.Endat01)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool EncoderStegmanIsSelected
        {
            get
            {
                if (this.SelectTransducer == TransducerEnum.Encoder_Stegmann)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool Sincoder5VccIsSelected
        {
            get
            {
                if (this.SelectTransducer == TransducerEnum.Sincoder5Vcc)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool Sincoder8VccIsSelected
        {
            get
            {
                if (this.SelectTransducer == TransducerEnum.Sincoder8Vcc)
                {
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Hall sensors share the incremental encoder view, so both types select it.
        /// </summary>
        public bool IncrementalEncoderIsSelected
        {
            get
            {
                if (
                    this.SelectTransducer == TransducerEnum.IncrementalEncoder ||
                    this.SelectTransducer == TransducerEnum.HallSensors)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool BissEncoderIsSelected
        {
            get
            {
                if (this.SelectTransducer == TransducerEnum.Biss)
                {
                    return true;
                }
                else return false;
            }
        }

        #endregion

        #region Reload

        public override void ReloadViewSync()
        {
            //Save the current value of the selected interface
            byte selectedInterface = this.SelectInterface;
            // Keeps the user's interface selection across a full reload: the value is saved, base
            // and FactorGroup reload, and if the reload changed it, a saved 1-3 value is assigned
            // back, which writes it to the drive again. A saved 0 or 4 is not restored.
            base.ReloadViewSync();
            this.FactorGroup.ReloadViewSync();
            //Reload the value of the current value of the selected interface
            if (selectedInterface != 0 && selectedInterface < 4 && selectedInterface != this.SelectInterface)
            {
                this.SelectInterface = selectedInterface;
            }
        }

        #endregion

        #region Refresh

        /// <summary>
        /// Update the content of the View Model, without performing every time a query to the drive
        /// </summary>
        public override void RefreshContent()
        {
            //refresh principale
            byte selectedInterface = this.SelectInterface;
            base.RefreshContent();
            // Unlike ReloadViewSync, the saved interface is reassigned unconditionally, so for
            // values 1-3 the setter's drive write and transducer refresh run on every refresh.
            this.SelectInterface = selectedInterface;

            //refresh secondari
            this.encoderStegmannViewModelX1.RefreshContent();
            // Every child view model is refreshed, visible or not, followed by the unit-conversion
            // group.
            this.encoderStegmannViewModelX2.RefreshContent();
            this.endat22ViewModelX1.RefreshContent();
            this.endat22ViewModelX2.RefreshContent();
            this.resolverViewModelX3.RefreshContent();
            this.resolverViewModelX1.RefreshContent();
            this.sincoder5VccX1.RefreshContent();
            this.sincoder5VccX2.RefreshContent();
            this.sincoder8VccX1.RefreshContent();
            this.sincoder8VccX2.RefreshContent();
            this.endat01ViewModelX2.RefreshContent();
            this.incrementalEncoderViewModel.RefreshContent();
            this.bissViewModel.RefreshContent();
            this.FactorGroup.RefreshContent();

            // analogInput is rebuilt from the two aux selections, not read from the drive; if both
            // hold POSITION_REFERENCE, Aux1 wins.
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

        #endregion

        #region New implementation for Selection transducer type

        /// <summary>
        /// Transducer table of three 104-entry blocks, one per interface, entry 0 of each block
        /// holding the transducer type read in SelectInterface. The setter ignores null, so once
        /// constructed the property cannot become null through it.
        /// </summary>
        private ushort[] strutturona = new ushort[MAX_DRVTRDSTC_ENTRIES];
        public ushort[] Strutturona
        {
            get { return this.strutturona; }
            set
            {
                if (value != null)
                {
                    this.strutturona = value;
                }
            }
        }

        private ushort transducerElement1;
        private ushort transducerElement2;
        private ushort transducerElement3;

        /// <summary>
        /// Used when the drive exposes the table element by element: each element property copies
        /// its value into the first entry of one block (0, 104 or 208) and reassigns the same array
        /// through the Strutturona setter.
        /// </summary>
        public ushort TransducerElement1
        {
            get { return transducerElement1; }
            set
            {
                this.transducerElement1 = value;
                if (this.Strutturona != null)
                {
                    this.strutturona[0] = value;
                    this.Strutturona = this.strutturona;
                }
            }
        }
        public ushort TransducerElement2
        {
            get { return transducerElement2; }
            set
            {
                this.transducerElement2 = value;
                if (this.Strutturona != null)
                {
                    this.strutturona[104] = value;
                    this.Strutturona = this.strutturona;
                }
            }
        }
        public ushort TransducerElement3
        {
            get { return transducerElement3; }
            set
            {
                this.transducerElement3 = value;
                if (this.Strutturona != null)
                {
                    this.strutturona[208] = value;
                    this.Strutturona = this.strutturona;
                }
            }
        }

        #endregion

        #region initialization

        /// <summary>
        /// Size of the full table: 3 blocks of 104 entries.
        /// </summary>
        private const int MAX_DRVTRDSTC_ENTRIES = 312;

        /// <summary>
        /// Registers drive objects, picks the table layout, builds the child view models, wires the
        /// workers and derives capability flags from the axis. Because it captures
        /// Dispatcher.CurrentDispatcher, the constructing thread is the one SelectTransducer later
        /// dispatches view updates to.
        /// </summary>
        public FeedbackViewModel(DriveAxis axis)
            : base(axis)
        {
            this.ViewModelName = "Feedback";

            // Each AddProperty pairs a property of this class with a drive object name; the
            // optional objects further down are registered only when findObject reports them.
            this.AddProperty("Sensor_Select", "sensor_select");
            this.AddProperty("StartAutophasing", "phactrl");
            this.AddProperty("PhasingCurrent", "phasingCurrent");
            this.AddProperty("PhasingTime", "phaTime");
            this.AddProperty("PhasingProgress", "phacnt");
            this.AddProperty("SelectionCode", "sensorSelectionCode");
            this.AddProperty("SelectInterface", "drvtrdnum");
            this.AddProperty("SelectTransducer", "drvtrdtyp");

            // Feedback MultipleTransducer
            if (axis.OD.findObject("drvtrdstc[0]") != null)
            {
                //Elementi con indice a steps di 104
                int childItemIndex = 0;
                //0
                this.AddProperty("TransducerElement1", "drvtrdstc[" + childItemIndex + "]");
                //104
                childItemIndex = 104;
                // When the drive exposes drvtrdstc per element, only the block heads at 0, 104 and
                // 208 are registered, the second and third only if present; otherwise the whole
                // array is bound to Strutturona.
                if (axis.OD.findObject("drvtrdstc[" + childItemIndex + "]") != null) { this.AddProperty("TransducerElement2", "drvtrdstc[" + childItemIndex + "]"); }
                //208
                childItemIndex = 208;
                if (axis.OD.findObject("drvtrdstc[" + childItemIndex + "]") != null) { this.AddProperty("TransducerElement3", "drvtrdstc[" + childItemIndex + "]"); }
            }
            else
            {
                // Feedback SingleTransducer
                this.AddProperty("Strutturona", "drvtrdstc");
            }

            this.AddProperty("GearRatio", "gear_ratio");
            this.AddProperty("Aux1Input", "aux1_in_select");
            this.AddProperty("Aux2Input", "aux2_in_select");
            this.AddProperty("ActualPosition", "positionActualValue");
            this.AddProperty("MotorPoles", "motorPoles");
            // Optional objects: the property is bound and its availability flag raised only when
            // the drive defines the object.
            if (axis.OD.findObject("commutationOffset") != null)
            {
                this.AddProperty("CommutationOffset", "commutationOffset");
                this.IsCommutationOffsetAvailable = true;
            }
            if (axis.OD.findObject("homeOffset") != null)
            {
                this.AddProperty("HomeOffset", "homeOffset");
                this.IsHomeOffsetAvailable = true;
            }

            // The interface numbers passed here fix the mapping used throughout: 3 for X1, 2 for
            // X2, 1 for X3.
            this.encoderStegmannViewModelX1 = new EncoderStegmannViewModel(axis, 3);
            this.encoderStegmannViewModelX2 = new EncoderStegmannViewModel(axis, 2);

            this.endat22ViewModelX1 = new Endat22ViewModel(axis, 3);
            this.endat22ViewModelX2 = new Endat22ViewModel(axis, 2);

            this.resolverViewModelX3 = new ResolverViewModel(axis, 1);
            this.resolverViewModelX1 = new ResolverViewModel(axis, 3);

            this.sincoder5VccX1 = new Sincoder5Vcc(axis, 3);
            this.sincoder5VccX2 = new Sincoder5Vcc(axis, 2);

            this.sincoder8VccX1 = new Sincoder8Vcc(axis, 3);
            this.sincoder8VccX2 = new Sincoder8Vcc(axis, 2);

            this.endat01ViewModelX2 = new EnDat01ViewModel(axis, 2);

            this.incrementalEncoderViewModel = new IncrementalEncoderViewModel(axis, 3);
            this.bissViewModel = new BissViewModel(axis, 2);

            // Wraps CallSelectedView in the SelectView delegate for the dispatcher calls in
            // SelectTransducer.
            this.selectView = delegate
            {
                CallSelectedView();
            };

            this._dispatcher = Dispatcher.CurrentDispatcher;

            #region Phasing BackgroundWorker Init

            // All four phasing workers get progress reporting and cancellation, which their DoWork
            // and ProgressChanged handlers rely on through ReportProgress and CancelAsync.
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

            #endregion


            #region  internalMonitor

            // The monitor supports cancellation only and reports no progress.
            this.internalMonitor = new BackgroundWorker();
            this.internalMonitor.DoWork += new DoWorkEventHandler(internalMonitor_DoWork);
            this.internalMonitor.WorkerSupportsCancellation = true;

            #endregion

            // On the three pump configurations the view is marked as servo pump and
            // position-feedback units are disabled in the axis FactorGroup.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE ||
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE)
            {
                this.IsServoPump = true;
                axis.FactorGroup.UnitsForPositionFbAvailable = false;
            }

            if (axis.OD.findObject("simulationMode") != null)
            {
                this.IsSimulationModeAvailable = true;
                this.AddProperty("SimulationMode", "simulationMode");
            }

            // Reverse counting is offered only when the upper limit of sensor_select allows bit
            // 15, the same bit as REVERSE_COUNTING_DIRECTION_MASK.
            if (((ushort)axis.OD.findObject("sensor_select").HiLimit & 0x8000) != 0)
            {
                this.IsReverseCountingDirectionAvailable = true;
            }
            else
            {
                this.IsReverseCountingDirectionAvailable = false;
            }
        }

        private bool isSimulationModeAvailable;
        public bool IsSimulationModeAvailable
        {
            get { return this.isSimulationModeAvailable; }
            set
            {
                this.isSimulationModeAvailable = value;
                this.OnPropertyChanged("IsSimulationModeAvailable");
            }
        }

        private bool isReverseCountingDirectionAvailable;
        public bool IsReverseCountingDirectionAvailable
        {
            get { return this.isReverseCountingDirectionAvailable; }
            set
            {
                this.isReverseCountingDirectionAvailable = value;
                this.OnPropertyChanged("IsReverseCountingDirectionAvailable");
            }
        }

        /// <summary>
        /// Registered only when the drive defines simulationMode; SimulationModeCheckIsEnabled
        /// governs when it may be changed.
        /// </summary>
        private ushort simulationMode;
        public ushort SimulationMode
        {
            get { return this.simulationMode; }
            set
            {
                this.simulationMode = value;
                this.UpdateObjectDictionary("SimulationMode", value);
                this.OnPropertyChanged("SimulationMode");
            }
        }

        #endregion

        #region internal monitor

        /// <summary>
        /// Read from positionActualValue by the code 17 completion handler; the setter raises no
        /// change notification.
        /// </summary>
        private int actualPosition; // to performa autophasing
        /// <summary>
        /// Motor Shaft Actual Position (Read Only)
        /// </summary>
        public int ActualPosition
        {
            get { return this.actualPosition; }
            set
            {
                this.actualPosition = value;
            }
        }

        /// <summary>
        /// Result of the code 17 angle calculation in 0-360 electrical degrees; it is never written
        /// to the drive.
        /// </summary>
        private float thetaElec;
        /// <summary>
        /// Theta Position in elect. degrees (Read Only)
        /// </summary>
        public float ThetaElec
        {
            get { return this.thetaElec; }
            set
            {
                this.thetaElec = value;
                this.OnPropertyChanged("ThetaElec");
            }
        }

        private ushort motorPoles;
        /// <summary>
        /// Motor Poles (Read Only)
        /// </summary>
        public ushort MotorPoles
        {
            get { return this.motorPoles; }
            set
            {
                this.motorPoles = value;
                this.OnPropertyChanged("MotorPoles");
            }
        }

        /// <summary>
        /// Monitor loop, started by SetActive and stopped by SetInactive. About every 2.5 s, while
        /// the connection is online and no nameplate refresh runs, it compares the drive's
        /// interface and selection words with this view model and reloads on a mismatch.
        /// </summary>
        private BackgroundWorker internalMonitor;
        void internalMonitor_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!this.internalMonitor.CancellationPending)
            {
                if ((connectionManager.Connection != null) && (!connectionManager.Connection.IsOffLine))
                {
                    if (!EncoderNameplateViewModel.IsNameplateRefreshing)
                    {
                        // The result is used only when it is a byte; null or any other type skips
                        // the whole check for this cycle.
                        Object syncRead = this.AxisDataService.ReadUpdated("drvtrdnum");
                        if (syncRead != null)
                        {
                            if (syncRead is Byte)
                            {
                                Byte index = (Byte)syncRead;
                                bool uploadOnTrdTypeChange = true;
                                // If the drive's interface differs from a local 1-3 selection, the
                                // local one is pushed back to the drive, except on the DS2020,
                                // DR2020, DI2020 and PUMP_DS configurations, where the comparison
                                // continues without writing. A failed write skips the rest of this
                                // cycle.
                                if (this.SelectInterface > 0 && this.SelectInterface < 4 && this.SelectInterface != index && Axis.SWVersion.Configuration != SoftwareConfiguration.DS2020 && Axis.SWVersion.Configuration != SoftwareConfiguration.DR2020 && Axis.SWVersion.Configuration != SoftwareConfiguration.DI2020 && Axis.SWVersion.Configuration != SoftwareConfiguration.PUMP_DS)
                                {
                                    uploadOnTrdTypeChange = this.AxisDataService.Write("drvtrdnum", this.SelectInterface);
                                }
                                if (uploadOnTrdTypeChange)
                                {
                                    // sensor_select is compared first and sensorSelectionCode only
                                    // when it matches; a mismatch in either calls the base reload,
                                    // not this class's override, so the interface restore in
                                    // ReloadViewSync does not run.
                                    ushort synchSelectSensor = (ushort)(this.dataService.ReadUpdated("sensor_select"));
                                    if (this.Sensor_Select != synchSelectSensor)
                                    {
                                        base.ReloadViewSync();
                                    }
                                    else
                                    {
                                        ushort synchSelectionCode = (ushort)this.dataService.ReadUpdated("sensorSelectionCode");
                                        if (this.SelectionCode != synchSelectionCode)
                                        {
                                            base.ReloadViewSync();
                                        }
                                    }
                                    // Child views are refreshed only while some interface is
                                    // enabled, that is a non-disabled transducer on interface 1-3;
                                    // this call runs on the monitor's own thread.
                                    if (this.X3IsEnabled || this.X2IsEnabled || this.X1IsEnabled)
                                    {
                                        this.CallSelectedView();
                                    }
                                }
                            }
                        }
                    }
                }
                // Sleeps 25 × 100 ms = 2.5 s between cycles in small steps, so a cancellation
                // request is seen within about 100 ms.
                int i = 25;
                while (i-- > 0)
                {
                    if (this.internalMonitor.CancellationPending)
                    {
                        return;
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the monitor unless an upload is in progress. If the worker is still busy, for
        /// example just cancelled, it waits 100 ms once and starts it only if it has stopped by
        /// then; otherwise nothing is started.
        /// </summary>
        public override void SetActive()
        {
            if (!MainWindowViewModel.UploadInProgress)
            {
                if (this.internalMonitor.IsBusy)
                {
                    Thread.Sleep(100);
                }
                if (!this.internalMonitor.IsBusy)
                {
                    this.internalMonitor.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Only requests cancellation; the loop exits at its next check, after at most one 100 ms
        /// sleep or the cycle already running.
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
