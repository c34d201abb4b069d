/*
 * Lets the user view and edit the motor parameters of one drive axis. Properties registered with
 * AddProperty in the constructor mirror object-dictionary entries, and most setters keep a local
 * copy, send the value on through UpdateObjectDictionary and raise change notifications. The
 * constructor probes the axis object dictionary and compares the software configuration and
 * version to decide which entries are mapped. The derived Boolean properties use the same facts to
 * show or hide parts of the view. Some values are coupled: the field-weakening word is split into
 * and rebuilt from three bit fields, and the maximum current is stored as per mille of
 * RatedCurrent, which is held in thousandths. Commands open dialogs for the motor database, brake,
 * energy management, thermal model, linear-motor parameters, motor curve and lookup tables; the
 * database command copies the chosen motor into these properties and checks its current against
 * the drive's peak current.
 */
#region USING_DIRECTIVES

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.IO.CANopen;
using Xceed.Wpf.Toolkit;

#endregion USING_DIRECTIVES

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View's name: Drive parameters - Motor parameters
    /// </summary>
    /// <remarks>
    /// Object dictionary parameters:
    /// motorInductance;
    /// motorResistance;
    /// motorSensorType;
    /// I2T_enable
    /// motorPoles
    /// motorRatedCurrent
    /// maxCurrent
    /// motorRatedSpeed
    /// maxMotorSpeed
    /// motorKtConstant
    /// Id_nominale
    /// scorrimentoNominale
    /// Res_th[0]
    /// Cap_th[0]
    /// Res_th[1]
    /// Cap_th[1]
    /// tempAlgo_enable
    /// brakeOpeningTime
    /// brakeClosingTime
    /// motorType
    /// </remarks>
    public class MotorViewModel : AbstractViewModel
    {
        #region FIELDS

        /// <summary>
        /// Bit masks that split the fieldWeakening word. The low two bits hold the type, bit 2
        /// holds the slope and bit 3 holds the ID limit. Because the masks do not overlap, adding
        /// the three parts back together gives the same result as OR-ing them.
        /// </summary>
        private ushort FW_ENABLE_MASK = 0x3;
        private ushort FW_ID_SLOPE_MASK = 0x4;
        private ushort FW_IDLIMIT_ENABLE_MASK = 0x8;
        /// <summary>
        /// Grid row index for the view. IsPTCSelected switches it between 2 (PTC chosen) and 1
        /// (anything else); it starts at 2.
        /// </summary>
        private ushort rowIndex = 2;
        private ThermalFeedbackEnum thermalFeedback;
        private bool isPTCSelected;
        private float rOhmFault;
        private I2TProtectionEnum i2TProtection;
        private ushort fieldWeakening;
        private FieldWeakeningEnum fieldWeakeningType;
        private FieldWeakeningSlopeEnum fieldWeakeningSlope;
        private FieldWeakeningIDLimitEnum fieldWeakeningIDLimit;
        private float ironPowerLoss;
        private TemperatureEstimationAlgorithmEnum temperatureEstimationAlgorithm;
        private Boolean motorBrake;
        private MotorTypeEnum motorType;
        private float motorInductance;
        private float motorResistance;
        private ushort poliMotor;
        private uint ratedCurrent;
        private ushort maximumCurrentCiA402;
        private double maximumCurrent;
        private float ratedSpeed;
        private uint maximumSpeed;
        private float magnetizingCurrent;
        private float motorThermalResistance1;
        private float motorThermalResistance2;
        private float motorThermalCapacitance1;
        private float motorThermalCapacitance2;
        private float kt;
        private short brakeOpeningTime;
        private short brakeClosingTime;
        private ushort deltaTemperatureWarning;
        private ushort deltaTemperatureFault;
        private float frequencyMin;
        private float frequencyMax;
        private float frequencyMaxAcceleration;
        private float motorRatedVoltage;
        private float motorRatedFrequency;
        private float deadBand;
        private float minimumVoltage;
        private float maxBoostVoltage;
        private float boostCurrent;
        private float boostIGain;
        private float frequencySlowAcceleration;
        private bool isMotorNameVisible;
        /// <summary>
        /// Threshold version 1.0.7, which FieldWeakeningProperties uses for STD drives. It is
        /// assigned in the constructor rather than here, so it is in place once construction has
        /// finished.
        /// </summary>
        private SoftwareVersion version107;
        private float slipFrequency;
        /// <summary>
        /// Starts as the localized label text; it is replaced only when a motorName value is loaded
        /// or assigned.
        /// </summary>
        private string motorName = UIStrings.labelMotorName;
        /// <summary>
        /// Maximum length allowed for the motor name. It is 31 unless the constructor lowers it to
        /// 10 for certain configurations and versions, and the database command trims motor ids to
        /// fit only in the 10 case.
        /// </summary>
        private byte stringMotorNameMaxLength = 31;
        private bool isMotorAlgoPresent;
        // Field Weakening LUT
        private LookupViewModel lookupThetaOffsetViewModel;
        /// <summary>
        /// Lookup-table view models. Each is created only when its first table entry exists in the
        /// object dictionary and otherwise stays null, so the commands that open them depend on the
        /// matching availability flag.
        /// </summary>
        private LookupViewModel lookupFWViewModel;
        private bool isFWLUTAvailable;

        /// <summary>
        /// Command instances are created on first access by their property getters and reused after
        /// that.
        /// </summary>
        private DelegateCommand showMotorDatabase;
        private DelegateCommand showBrakeWindow;
        private DelegateCommand showEnergyManagementWindow;
        private DelegateCommand showThermalModelConfiguration;
        private DelegateCommand showAdvancedParametersForLinearMotors;

        // Energy Management
        private bool isEnergyManagementSupported;

        // KCogging
        private ushort kCogging;
        /// <summary>
        /// Mirrors whether KCogging equals 1. The KCogging setter writes this field directly rather
        /// than through IsKCoggingEnabled, so the two setters do not call each other in a loop.
        /// </summary>
        private bool isKCoggingEnabled;

        // Theta Offset
        private DelegateCommand<Control> showThetaOffsetView;
        /// <summary>
        /// Set in the constructor from the presence of the theta-offset table, and used to decide
        /// whether the theta-offset command has a view model to show.
        /// </summary>
        private bool isThethaOffsetLUTAvailable;

        // Configure FW LUT
        private DelegateCommand showMotorCurveWindow;
        private DelegateCommand<Control> showConfigureFWLUTWindow;
        
        #endregion FIELDS

        #region PROPERTIES

        /// <summary>
        /// Grid row index for the view. It has no object-dictionary mapping; it only changes
        /// through IsPTCSelected or direct assignment.
        /// </summary>
        public ushort RowIndex
        {
            get { return this.rowIndex; }
            set
            {
                this.rowIndex = value;
                this.OnPropertyChanged("RowIndex");
            }

        }

        public ThermalFeedbackEnum ThermalFeedback
        {
            get { return this.thermalFeedback; }
            set
            {
                // The stored value decides IsPTCSelected, which in turn moves RowIndex, before the
                // value is written to the drive.
                this.thermalFeedback = value;

                if (value == ThermalFeedbackEnum.PTC)
                {
                    this.IsPTCSelected = true;
                }
                else
                {
                    this.IsPTCSelected = false;
                }

                // The handler timeout is raised to 15000 for this single write and restored
                // straight afterwards, so the longer wait does not carry over to other transfers
                // on the same handler.
                int saveTimeout = this.Axis.Handler.Timeout;
                this.Axis.Handler.Timeout = 15000;
                UpdateObjectDictionary("ThermalFeedback", value);
                this.Axis.Handler.Timeout = saveTimeout;

                this.OnPropertyChanged("ThermalFeedback");
            }
        }

        public bool IsPTCSelected
        {
            get
            {
                return isPTCSelected;
            }

            set
            {
                // Drives the grid layout: true selects row 2 and false selects row 1. The
                // ThermalFeedback setter sets it, and it has no object-dictionary mapping of its
                // own.
                this.isPTCSelected = value;

                if (this.isPTCSelected == true)
                {
                    this.RowIndex = 2;
                }
                else
                {
                    this.RowIndex = 1;
                }

                this.OnPropertyChanged("IsPTCSelected");
            }
        }

        /// <summary>
        /// The usual setter pattern: store the field, pass the value to UpdateObjectDictionary
        /// under this property's name as registered with AddProperty (here it maps to Rohm_fault),
        /// then raise the change notification.
        /// </summary>
        public float ROHMFault
        {
            get { return this.rOhmFault; }
            set
            {
                this.rOhmFault = value;
                UpdateObjectDictionary("ROHMFault", value);
                this.OnPropertyChanged("ROHMFault");
            }
        }

        /// <summary>
        /// Also notifies TempEstimationAlgoIsSelected so that bindings depending on the
        /// temperature-algorithm state are reevaluated.
        /// </summary>
        public I2TProtectionEnum I2TProtection
        {
            get { return this.i2TProtection; }
            set
            {
                this.i2TProtection = value;
                UpdateObjectDictionary("I2TProtection", value);
                this.OnPropertyChanged("I2TProtection");
                this.OnPropertyChanged("TempEstimationAlgoIsSelected");
            }
        }

        /// <summary>
        /// Composite field-weakening word mapped to the fieldWeakening entry. Setting it writes the
        /// whole word and then splits it into the three part fields.
        /// </summary>
        public ushort FieldWeakening
        {
            get
            {
                return fieldWeakening;
            }
            set
            {
                fieldWeakening = value;
                // The word is written before it is decomposed. The part fields are assigned
                // directly instead of through their properties, so their setters do not run and do
                // not write the word again.
                UpdateObjectDictionary("FieldWeakening", value);

                // Worked example: a word of 0x0D gives a type of 0x0D & 0x3 = 1, a slope of 0x0D &
                // 0x4 = 4 and an ID limit of 0x0D & 0x8 = 8. Each part keeps its bit position, so
                // the parts can simply be added back together.
                fieldWeakeningType = (FieldWeakeningEnum)(fieldWeakening & FW_ENABLE_MASK);
                fieldWeakeningSlope = (FieldWeakeningSlopeEnum)(fieldWeakening & FW_ID_SLOPE_MASK);
                fieldWeakeningIDLimit = (FieldWeakeningIDLimitEnum)(fieldWeakening & FW_IDLIMIT_ENABLE_MASK);
                
                // Notifies every property derived from the type, so the enabled and visible states
                // in the view follow a word that was loaded from the drive.
                this.OnPropertyChanged("FieldWeakening");

                this.OnPropertyChanged("FieldWeakeningType");
                this.OnPropertyChanged("FieldWeakeningSlope");
                this.OnPropertyChanged("FieldWeakeningIDLimit");
                this.OnPropertyChanged("FieldWeakeningEnabled");
                this.OnPropertyChanged("IsLUTFieldweakeningSelected");
                this.OnPropertyChanged("IsFWLUTVisible");
                this.OnPropertyChanged("FieldWeakeningSlopeEnabled");
                this.OnPropertyChanged("FieldWeakeningProperties");
            }
        }

        /// <summary>
        /// Changing the type rebuilds the word, but only while writeEnabled is true. Otherwise just
        /// the field and the notifications change.
        /// </summary>
        public FieldWeakeningEnum FieldWeakeningType
        {
            get
            {
                return fieldWeakeningType;
            }
            set
            {
                this.fieldWeakeningType = value;

                if (this.writeEnabled == true)
                {
                    // When the type value is 1, the stored slope and ID-limit bits are kept.
                    // Example: type 1, slope 4 and ID limit 8 give 1 + 4 + 8 = 13.
                    if ((ushort)fieldWeakeningType == 0x01)
                    {
                        FieldWeakening = (ushort)((ushort)fieldWeakeningIDLimit + (ushort)fieldWeakeningSlope + (ushort)fieldWeakeningType);
                    }
                    else
                    {
                        // Any other type writes only its own bits. Example: type 2 gives a word of
                        // 2, and decomposing that word (2 & 4 = 0, 2 & 8 = 0) clears the slope and
                        // ID-limit fields.
                        FieldWeakening = (ushort)fieldWeakeningType;
                    }
                }

                this.OnPropertyChanged("FieldWeakeningType");
                this.OnPropertyChanged("FieldWeakeningEnabled");
                this.OnPropertyChanged("IsLUTFieldweakeningSelected");
                this.OnPropertyChanged("IsFWLUTVisible");
                this.OnPropertyChanged("FieldWeakeningSlopeEnabled");
                this.OnPropertyChanged("FieldWeakeningProperties");
            }
        }

        /// <summary>
        /// Slope bit of the field-weakening word. While writeEnabled is true, changing it rebuilds
        /// the word from all three stored parts, whatever the type is.
        /// </summary>
        public FieldWeakeningSlopeEnum FieldWeakeningSlope
        {
            get
            {
                return this.fieldWeakeningSlope;
            }
            set
            {
                this.fieldWeakeningSlope = value;

                if (this.writeEnabled == true)
                {
                    // Goes through the FieldWeakening setter, which writes the word and decomposes
                    // it again, so the three part fields stay consistent with what was written.
                    FieldWeakening = (ushort)((ushort)fieldWeakeningIDLimit + (ushort)fieldWeakeningSlope + (ushort)fieldWeakeningType);
                }

                this.OnPropertyChanged("FieldWeakeningSlope");
            }
        }

        public FieldWeakeningIDLimitEnum FieldWeakeningIDLimit
        {
            get
            {
                return this.fieldWeakeningIDLimit;
            }
            set
            {
                // ID-limit bit of the field-weakening word. It follows the same rebuild path as
                // the slope: the sum of all three parts, and only while writeEnabled is true.
                this.fieldWeakeningIDLimit = value;

                if (this.writeEnabled == true)
                {
                    FieldWeakening = (ushort)((ushort)fieldWeakeningIDLimit + (ushort)fieldWeakeningSlope + (ushort)fieldWeakeningType);
                }

                this.OnPropertyChanged("FieldWeakeningIDLimit");
            }
        }

        public float IronPowerLoss
        {
            get { return this.ironPowerLoss; }
            set
            {
                this.ironPowerLoss = value;
                UpdateObjectDictionary("IronPowerLoss", value);
                this.OnPropertyChanged("IronPowerLoss");
            }
        }

        public TemperatureEstimationAlgorithmEnum TemperatureEstimationAlgorithm
        {
            get { return this.temperatureEstimationAlgorithm; }
            set
            {
                // Changing the algorithm selection also notifies TempEstimationAlgoIsSelected,
                // which is derived from this value being ON.
                this.temperatureEstimationAlgorithm = value;
                UpdateObjectDictionary("TemperatureEstimationAlgorithm", value);
                this.OnPropertyChanged("TemperatureEstimationAlgorithm");
                this.OnPropertyChanged("TempEstimationAlgoIsSelected");
            }
        }

        public Boolean MotorBrake
        {
            get { return this.motorBrake; }
            set
            {
                this.motorBrake = value;
                UpdateObjectDictionary("MotorBrake", value);
                this.OnPropertyChanged("MotorBrake");
            }
        }

        public MotorTypeEnum MotorType
        {
            get { return this.motorType; }
            set
            {
                // Motor type controls whether the motor is treated as asynchronous, and that flag
                // gates every field-weakening property. All of those flags are therefore notified
                // along with the type.
                this.motorType = value;
                UpdateObjectDictionary("MotorType", value);
                this.OnPropertyChanged("MotorType");
                this.OnPropertyChanged("AsynchronousIsSelected");
                this.OnPropertyChanged("VFAsynchronousIsSelected");
                this.OnPropertyChanged("IFOCAsynchronousIsSelected");
                this.OnPropertyChanged("FieldWeakeningEnabled");
                this.OnPropertyChanged("IsLUTFieldweakeningSelected");
                this.OnPropertyChanged("IsFWLUTVisible");
                this.OnPropertyChanged("FieldWeakeningSlopeEnabled");
                this.OnPropertyChanged("FieldWeakeningProperties");
            }
        }

        public float MotorInductance
        {
            get { return this.motorInductance; }
            set
            {
                this.motorInductance = value;
                UpdateObjectDictionary("MotorInductance", value);
                this.OnPropertyChanged("MotorInductance");
            }
        }

        public float MotorResistance
        {
            get { return this.motorResistance; }
            set
            {
                this.motorResistance = value;
                UpdateObjectDictionary("MotorResistance", value);
                this.OnPropertyChanged("MotorResistance");
            }
        }

        public ushort PoliMotor
        {
            get { return this.poliMotor; }
            set
            {
                this.poliMotor = value;
                UpdateObjectDictionary("PoliMotor", value);
                this.OnPropertyChanged("PoliMotor");
            }
        }

        /// <summary>
        /// Rated current in thousandths, mapped to motorRatedCurrent. Changing it rescales the
        /// per-mille maximum current so that the whole-unit maximum stays roughly the same.
        /// </summary>
        public uint RatedCurrent
        {
            get { return this.ratedCurrent; }
            set
            {
                this.ratedCurrent = value;
                if (writeEnabled == true)
                {
                    // Worked example: a MaximumCurrent of 10 with a new RatedCurrent of 5000 gives
                    // (10 / 5) * 1000 = 2000 per mille. Casting to ushort truncates, so 1999.9
                    // becomes 1999.
                    double perMille = (MaximumCurrent / (ratedCurrent / 1000f)) * 1000;
                    // Skips the rescale when the rating is 0, because dividing by zero would give
                    // an infinite or NaN ratio. It also skips values above 65535: a rating of 1000
                    // with a maximum of 70 gives 70000, and the old per-mille value is kept.
                    if (ratedCurrent > 0 && perMille <= ushort.MaxValue)
                        MaximumCurrentCiA402 = (ushort)perMille;
                }
                // The per-mille maximum is written before the rated current itself, because the
                // rescale runs first inside this setter.
                UpdateObjectDictionary("RatedCurrent", value);
                this.OnPropertyChanged("RatedCurrent");
                this.OnPropertyChanged("MaximumCurrent");
            }
        }

        /// <summary>
        /// Maximum current as per mille of RatedCurrent, mapped to maxCurrent. Setting it also
        /// recalculates the whole-unit MaximumCurrent shown in the view.
        /// </summary>
        public ushort MaximumCurrentCiA402
        {
            get
            {
                return this.maximumCurrentCiA402;
            }
            set
            {
                this.maximumCurrentCiA402 = value;
                // Worked example: RatedCurrent 4000 and a value of 2500 give (4000 / 1000) * (2500
                // / 1000) = 4 * 2.5 = 10.
                this.maximumCurrent = (RatedCurrent / 1000f) * (value / 1000f);

                // Values above 100 are rounded to whole units, for example 120.06 becomes 120.
                // Smaller values keep two decimals, for example 12.3456 becomes 12.35.
                if (maximumCurrent > 100)
                {
                    maximumCurrent = System.Math.Round(maximumCurrent, 0);
                }
                else
                {
                    maximumCurrent = System.Math.Round(maximumCurrent, 2);
                }

                UpdateObjectDictionary("MaximumCurrentCiA402", value);
                this.OnPropertyChanged("MaximumCurrent");
            }
        }

        /// <summary>
        /// Whole-unit maximum current. It is not mapped to the object dictionary itself; assigning
        /// it converts the value to per mille and goes through MaximumCurrentCiA402, which stores
        /// the rounded result and raises the notification.
        /// </summary>
        public Double MaximumCurrent
        {
            get
            {
                return this.maximumCurrent;
            }
            set
            {
                // Negative values are ignored. A value is also dropped when writeEnabled is false,
                // when RatedCurrent is 0, or when the per-mille result exceeds 65535.
                if (value < 0)
                {
                    return;
                }

                if (writeEnabled == true)
                {
                    // Worked example: a value of 15 with RatedCurrent 5000 gives (15 / 5) * 1000 =
                    // 3000 per mille.
                    double perMille = (value / (RatedCurrent / 1000f)) * 1000;
                    if (RatedCurrent > 0 && perMille <= ushort.MaxValue)
                        MaximumCurrentCiA402 = (ushort)perMille;
                }
            }
        }

        public float RatedSpeed
        {
            get { return this.ratedSpeed; }
            set
            {
                this.ratedSpeed = value;
                UpdateObjectDictionary("RatedSpeed", value);
                this.OnPropertyChanged("RatedSpeed");
            }
        }

        public uint MaximumSpeed
        {
            get { return this.maximumSpeed; }
            set
            {
                this.maximumSpeed = value;
                UpdateObjectDictionary("MaximumSpeed", value);
                this.OnPropertyChanged("MaximumSpeed");
            }
        }

        public float MagnetizingCurrent
        {
            get { return this.magnetizingCurrent; }
            set
            {
                this.magnetizingCurrent = value;
                UpdateObjectDictionary("MagnetizingCurrent", value);
                this.OnPropertyChanged("MagnetizingCurrent");
            }
        }

        public float MotorThermalResistance1
        {
            get { return this.motorThermalResistance1; }
            set
            {
                this.motorThermalResistance1 = value;
                UpdateObjectDictionary("MotorThermalResistance1", value);
                this.OnPropertyChanged("MotorThermalResistance1");
            }
        }

        public float MotorThermalResistance2
        {
            get { return this.motorThermalResistance2; }
            set
            {
                this.motorThermalResistance2 = value;
                UpdateObjectDictionary("MotorThermalResistance2", value);
                this.OnPropertyChanged("MotorThermalResistance2");
            }
        }

        public float MotorThermalCapacitance1
        {
            get { return this.motorThermalCapacitance1; }
            set
            {
                this.motorThermalCapacitance1 = value;
                UpdateObjectDictionary("MotorThermalCapacitance1", value);
                this.OnPropertyChanged("MotorThermalCapacitance1");
            }
        }

        public float MotorThermalCapacitance2
        {
            get { return this.motorThermalCapacitance2; }
            set
            {
                this.motorThermalCapacitance2 = value;
                UpdateObjectDictionary("MotorThermalCapacitance2", value);
                this.OnPropertyChanged("MotorThermalCapacitance2");
            }
        }

        public float Kt
        {
            get { return this.kt; }
            set
            {
                this.kt = value;
                UpdateObjectDictionary("Kt", value);
                this.OnPropertyChanged("Kt");
            }
        }

        /// <summary>
        /// Brake times are signed 16-bit values mapped to brakeOpeningTime and brakeClosingTime.
        /// The database command also sets them.
        /// </summary>
        public short BrakeOpeningTime
        {
            get { return this.brakeOpeningTime; }
            set
            {
                this.brakeOpeningTime = value;
                UpdateObjectDictionary("BrakeOpeningTime", value);
                this.OnPropertyChanged("BrakeOpeningTime");
            }
        }

        public short BrakeClosingTime
        {
            get { return this.brakeClosingTime; }
            set
            {
                this.brakeClosingTime = value;
                UpdateObjectDictionary("BrakeClosingTime", value);
                this.OnPropertyChanged("BrakeClosingTime");
            }
        }

        /// <summary>
        /// Temperature warning and fault deltas are mapped only when the thermal-model entries
        /// exist, that is, when IsMotorAlgoPresent is true.
        /// </summary>
        public ushort DeltaTemperatureWarning
        {
            get { return this.deltaTemperatureWarning; }
            set
            {
                this.deltaTemperatureWarning = value;
                UpdateObjectDictionary("DeltaTemperatureWarning", value);
                this.OnPropertyChanged("DeltaTemperatureWarning");
            }
        }

        public ushort DeltaTemperatureFault
        {
            get { return this.deltaTemperatureFault; }
            set
            {
                this.deltaTemperatureFault = value;
                UpdateObjectDictionary("DeltaTemperatureFault", value);
                this.OnPropertyChanged("DeltaTemperatureFault");
            }
        }

        /// <summary>
        /// This property and the frequency, voltage and boost properties below are mapped by the
        /// constructor only for STD drives.
        /// </summary>
        public float FrequencyMin
        {
            get { return this.frequencyMin; }
            set
            {
                this.frequencyMin = value;
                UpdateObjectDictionary("FrequencyMin", value);
                this.OnPropertyChanged("FrequencyMin");
            }
        }

        public float FrequencyMax
        {
            get { return this.frequencyMax; }
            set
            {
                this.frequencyMax = value;
                UpdateObjectDictionary("FrequencyMax", value);
                this.OnPropertyChanged("FrequencyMax");
            }
        }

        public float FrequencyMaxAcceleration
        {
            get { return this.frequencyMaxAcceleration; }
            set
            {
                this.frequencyMaxAcceleration = value;
                UpdateObjectDictionary("FrequencyMaxAcceleration", value);
                this.OnPropertyChanged("FrequencyMaxAcceleration");
            }
        }

        public float MotorRatedVoltage
        {
            get { return this.motorRatedVoltage; }
            set
            {
                this.motorRatedVoltage = value;
                UpdateObjectDictionary("MotorRatedVoltage", value);
                this.OnPropertyChanged("MotorRatedVoltage");
            }
        }

        public float MotorRatedFrequency
        {
            get { return this.motorRatedFrequency; }
            set
            {
                this.motorRatedFrequency = value;
                UpdateObjectDictionary("MotorRatedFrequency", value);
                this.OnPropertyChanged("MotorRatedFrequency");
            }
        }

        public float DeadBand
        {
            get { return this.deadBand; }
            set
            {
                this.deadBand = value;
                UpdateObjectDictionary("DeadBand", value);
                this.OnPropertyChanged("DeadBand");
            }
        }

        public float MinimumVoltage
        {
            get { return this.minimumVoltage; }
            set
            {
                this.minimumVoltage = value;
                UpdateObjectDictionary("MinimumVoltage", value);
                this.OnPropertyChanged("MinimumVoltage");
            }
        }

        public float MaxBoostVoltage
        {
            get { return this.maxBoostVoltage; }
            set
            {
                this.maxBoostVoltage = value;
                UpdateObjectDictionary("MaxBoostVoltage", value);
                this.OnPropertyChanged("MaxBoostVoltage");
            }
        }

        public float BoostCurrent
        {
            get { return this.boostCurrent; }
            set
            {
                this.boostCurrent = value;
                UpdateObjectDictionary("BoostCurrent", value);
                this.OnPropertyChanged("BoostCurrent");
            }
        }

        public float BoostIGain
        {
            get { return this.boostIGain; }
            set
            {
                this.boostIGain = value;
                UpdateObjectDictionary("BoostIGain", value);
                this.OnPropertyChanged("BoostIGain");
            }
        }

        public float FrequencySlowAcceleration
        {
            get { return this.frequencySlowAcceleration; }
            set
            {
                this.frequencySlowAcceleration = value;
                UpdateObjectDictionary("FrequencySlowAcceleration", value);
                this.OnPropertyChanged("FrequencySlowAcceleration");
            }
        }

        /// <summary>
        /// Set by the constructor from the configuration, the software version and whether the
        /// motorName entry exists.
        /// </summary>
        public bool IsMotorNameVisible
        {
            get { return this.isMotorNameVisible; }
            set
            {
                this.isMotorNameVisible = value;
                this.OnPropertyChanged("IsMotorNameVisible");
            }
        }

        /// <summary>
        /// Derived motor-type flags. They have no setters and are refreshed through the
        /// notifications raised by MotorType.
        /// </summary>
        public bool VFAsynchronousIsSelected
        {
            get { return this.MotorType == MotorTypeEnum.ASYNCHRONOUS_VF; }
        }

        public bool AsynchronousIsSelected
        {
            get { return (this.MotorType == MotorTypeEnum.ASYNCHRONOUS_IFOC) || (this.MotorType == MotorTypeEnum.ASYNCHRONOUS_VF); }
        }

        public bool IFOCAsynchronousIsSelected
        { 
            get { return this.MotorType == MotorTypeEnum.ASYNCHRONOUS_IFOC; }
        }

        /// <summary>
        /// True only when the temperature-estimation algorithm is ON.
        /// </summary>
        public bool TempEstimationAlgoIsSelected
        {
            get { return this.TemperatureEstimationAlgorithm == TemperatureEstimationAlgorithmEnum.ON; }
        }

        /// <summary>
        /// Decides whether the field-weakening settings are offered. The decision depends on the
        /// software configuration, the version and, for some versions, on the type being STANDARD,
        /// and it is always false for asynchronous motors.
        /// </summary>
        public bool FieldWeakeningProperties
        {
            get
            {
                bool fwPropertyAvailable = false;

                // DR2020 and DI2020 allow every type. The configuration is tested before the drive
                // version, so a DS2020 drive that is also STD takes the DS2020 branch.
                if ((this.Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020) ||
                    (this.Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020))
                {
                    fwPropertyAvailable = true;
                }
                else if (this.Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020)
                {
                    // DS2020 from 1.0.6 onward allows every type. Older DS2020 versions allow the
                    // settings only with the STANDARD type.
                    if(this.Axis.SWVersion >= new SoftwareVersion(1, 0, 6))
                    {
                        fwPropertyAvailable = true;
                    }
                    else
                    {
                        fwPropertyAvailable = (this.FieldWeakeningType == FieldWeakeningEnum.STANDARD) ? true : false;
                    }
                }
                else if((this.Axis.DriveVersion == DriveVersionEnum.STD) && (this.Axis.SWVersion >= this.version107))
                {
                    // Other STD drives from 1.0.7 up to, but not including, 2.0.6 allow only the
                    // STANDARD type; 2.0.6 and later allow every type. STD drives below 1.0.7, and
                    // every other case, stay false.
                    if (this.Axis.SWVersion < new SoftwareVersion(2, 0, 6))
                    {
                        fwPropertyAvailable = (this.FieldWeakeningType == FieldWeakeningEnum.STANDARD) ? true : false;
                    }
                    else
                    {
                        fwPropertyAvailable = true;
                    }
                }

                // Asynchronous motor types hide the settings regardless of the version result.
                return (this.AsynchronousIsSelected == false && fwPropertyAvailable);

            }
        }

        /// <summary>
        /// True for synchronous motors with a type that is neither DISABLED nor LUT.
        /// </summary>
        public bool FieldWeakeningEnabled
        {
            get { return (this.AsynchronousIsSelected == false && this.FieldWeakeningType != FieldWeakeningEnum.DISABLED && this.FieldWeakeningType != FieldWeakeningEnum.LUT); }
        }

        /// <summary>
        /// Like FieldWeakeningEnabled, but INTEGRATIVE is also excluded, so the slope is offered
        /// only for the remaining types.
        /// </summary>
        public bool FieldWeakeningSlopeEnabled
        {
            get
            {
                return (this.AsynchronousIsSelected == false && this.FieldWeakeningType != FieldWeakeningEnum.DISABLED &&
                        this.FieldWeakeningType != FieldWeakeningEnum.INTEGRATIVE && this.FieldWeakeningType != FieldWeakeningEnum.LUT);
            }
        }

        /// <summary>
        /// True when the lookup-table type is selected on a non-asynchronous motor.
        /// </summary>
        public bool IsLUTFieldweakeningSelected
        {
            get { return (this.AsynchronousIsSelected == false && this.FieldWeakeningType == FieldWeakeningEnum.LUT); }
        }

        /// <summary>
        /// Depends on the presence of the field-weakening table found in the constructor, not on
        /// the selected type.
        /// </summary>
        public bool IsFWLUTVisible
        {
            get { return (this.AsynchronousIsSelected == false && this.isFWLUTAvailable == true); }
        }

        public float SlipFrequency
        {
            get { return this.slipFrequency; }
            set
            {
                this.slipFrequency = value;
                UpdateObjectDictionary("SlipFrequency", value);
                this.OnPropertyChanged("SlipFrequency");
            }
        }

        /// <summary>
        /// Mapped only when the configuration and version checks in the constructor find the
        /// motorName entry. The length limit is held separately in StringMotorNameMaxLength.
        /// </summary>
        public string MotorName
        {
            get { return this.motorName; }
            set
            {
                this.motorName = value;
                UpdateObjectDictionary("MotorName", value);
                this.OnPropertyChanged("MotorName");
            }
        }

        /// <summary>
        /// 31 by default. The constructor sets it to 10 for DI2020 and DR2020 below 1.0.3, and for
        /// other STD drives at exactly 2.0.7 or 2.0.8.
        /// </summary>
        public byte StringMotorNameMaxLength
        {
            get { return this.stringMotorNameMaxLength; }
            set
            {
                this.stringMotorNameMaxLength = value;
                this.OnPropertyChanged("StringMotorNameMaxLength");
            }
        }

        /// <summary>
        /// True only for STD drives, which are also the only ones that get MotorType and the
        /// asynchronous parameters mapped.
        /// </summary>
        public bool MultipleMotorTypes
        {
            get { return (this.Axis.DriveVersion == DriveVersionEnum.STD); }
        }

        /// <summary>
        /// True when the Res_th[0] entry exists. In that case the I2T, temperature-algorithm,
        /// thermal resistance and capacitance, delta-temperature and iron-loss properties are
        /// mapped.
        /// </summary>
        public bool IsMotorAlgoPresent
        {
            get
            {
                return this.isMotorAlgoPresent;
            }
            set
            {
                this.isMotorAlgoPresent = value;
                this.OnPropertyChanged("IsMotorAlgoPresent");
            }
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        /// <summary>
        /// Registers each property with its object-dictionary entry name. The optional groups are
        /// added only when the probed entries exist or the configuration and version allow them,
        /// and the availability flags and lookup-table models are set up here.
        /// </summary>
        public MotorViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = UIStrings.viewNameMotorParameters;
            this.AddProperty("MotorInductance", "motorInductance");
            this.AddProperty("MotorResistance", "motorResistance");
            this.AddProperty("ThermalFeedback", "motorSensorType");
            this.AddProperty("PoliMotor", "motorPoles");
            this.AddProperty("RatedCurrent", "motorRatedCurrent");
            // Only the per-mille value is mapped. MaximumCurrent is derived from it and from
            // RatedCurrent.
            this.AddProperty("MaximumCurrentCiA402", "maxCurrent");
            this.AddProperty("RatedSpeed", "motorRatedSpeed");
            this.AddProperty("MaximumSpeed", "maxMotorSpeed");
            this.AddProperty("Kt", "motorKtConstant");
            this.AddProperty("FieldWeakening", "fieldWeakening");
            this.AddProperty("ROHMFault", "Rohm_fault");

            this.AddProperty("BrakeOpeningTime", "brakeOpeningTime");
            this.AddProperty("BrakeClosingTime", "brakeClosingTime");

            // To avoid errors in old software versions this check is needed
            if (axis.OD.findObject("Res_th[0]") != null)
            {
                // Res_th[0] is probed on its own as the marker for the whole thermal-model group.
                // The other entries in the group are mapped without checking each one.
                this.IsMotorAlgoPresent = true;
                this.AddProperty("I2TProtection", "I2T_enable");
                this.AddProperty("TemperatureEstimationAlgorithm", "tempAlgo_enable");
                this.AddProperty("MotorThermalResistance1", "Res_th[0]");
                this.AddProperty("MotorThermalCapacitance1", "Cap_th[0]");
                this.AddProperty("MotorThermalResistance2", "Res_th[1]");
                this.AddProperty("MotorThermalCapacitance2", "Cap_th[1]");
                this.AddProperty("DeltaTemperatureWarning", "deltaTempWarning");
                this.AddProperty("DeltaTemperatureFault", "deltaTempFault");
                this.AddProperty("IronPowerLoss", "Pfen");
            }
            else
            {
                this.IsMotorAlgoPresent = false;
            }

            // Motor-type selection and the asynchronous (V/F and IFOC) parameters exist only on
            // STD drives.
            if (axis.DriveVersion == DriveVersionEnum.STD)
            {
                this.AddProperty("MotorType", "motorType");
                this.AddProperty("MagnetizingCurrent", "Id_nominale");
                this.AddProperty("SlipFrequency", "scorrimentoNominale");
                this.AddProperty("FrequencyMin", "frequencyMin");
                this.AddProperty("FrequencyMax", "frequencyMax");
                this.AddProperty("FrequencyMaxAcceleration", "frequencyMaxAcceleration");
                this.AddProperty("MotorRatedVoltage", "motorRatedVoltage");
                this.AddProperty("MotorRatedFrequency", "motorRatedFrequency");
                this.AddProperty("DeadBand", "deadBand");
                this.AddProperty("MinimumVoltage", "minimumVoltage");
                this.AddProperty("MaxBoostVoltage", "maxBoostVoltage");
                this.AddProperty("BoostCurrent", "boostCurrent");
                this.AddProperty("BoostIGain", "boostIGain");
                this.AddProperty("FrequencySlowAcceleration", "frequencySlowAcceleration");
            }

            // motorName short name property
            if (this.Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
            {
                // Before using motorName, first check if exists
                if (axis.OD.findObject("motorName") != null)
                {
                    this.AddProperty("MotorName", "motorName");
                    this.IsMotorNameVisible = true;
                }
                else
                {
                    this.IsMotorNameVisible = false;
                }

                // DI2020 maps motorName whenever the entry exists. Below 1.0.3 the name is limited
                // to 10 characters.
                SoftwareVersion version100_3 = new SoftwareVersion(1, 0, 3);
                if (axis.SWVersion < version100_3)
                {
                    this.StringMotorNameMaxLength = 10;
                }
            }
            else if (this.Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020)
            {
                // Before using motorName, first check if exists
                if ((this.Axis.SWVersion >= new SoftwareVersion(1, 0, 1)) && (axis.OD.findObject("motorName") != null))
                {
                    this.AddProperty("MotorName", "motorName");
                    this.IsMotorNameVisible = true;
                }
                else
                {
                    this.IsMotorNameVisible = false;
                }

                SoftwareVersion version100_3 = new SoftwareVersion(1, 0, 3);
                if (axis.SWVersion < version100_3)
                {
                    this.StringMotorNameMaxLength = 10;
                }
            }
            else if (this.Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020)
            {
                // Before using motorName, first check if exists
                if ((this.Axis.SWVersion >= new SoftwareVersion(1, 0, 6)) && (axis.OD.findObject("motorName") != null))
                {
                    // DS2020 needs 1.0.6 or later and the entry present. The length limit stays at
                    // 31.
                    this.AddProperty("MotorName", "motorName");
                    this.IsMotorNameVisible = true;
                }
                else
                {
                    this.IsMotorNameVisible = false;
                }
            }
            else if (this.Axis.DriveVersion == DriveVersionEnum.STD)
            {
                // Before using motorName, first check if exists
                if ((this.Axis.SWVersion >= new SoftwareVersion(2, 0, 3)) && (axis.OD.findObject("motorName") != null))
                {
                    // Other STD drives need 2.0.3 or later.
                    this.AddProperty("MotorName", "motorName");
                    this.IsMotorNameVisible = true;
                }
                else
                {
                    this.IsMotorNameVisible = false;
                }

                // Only versions 2.0.7 and 2.0.8 are matched exactly here. Earlier and later STD
                // versions keep the limit of 31.
                SoftwareVersion version200_7 = new SoftwareVersion(2, 0, 7);
                SoftwareVersion version200_8 = new SoftwareVersion(2, 0, 8);
                if ((this.Axis.SWVersion == version200_7) || (this.Axis.SWVersion == version200_8))
                {
                    this.StringMotorNameMaxLength = 10;
                }
            }

            // Software version >= 2.0.4
            if ((this.Axis.SWVersion >= new SoftwareVersion(2, 0, 4)) && (axis.OD.findObject("Kcogging") != null))
            {
                // KCogging is mapped only when the version is at least 2.0.4 and the Kcogging
                // entry exists. The version test applies to every configuration.
                this.AddProperty("KCogging", "Kcogging");
            }

            // Needed by FieldWeakeningProperties for the STD branch.
            this.version107 = new SoftwareVersion(1, 0, 7);

            if (axis.OD.findObject("enableEnergyManagerMask") != null)
            {
                // Set only when the entry exists. Otherwise the field keeps its default of false.
                this.IsEnergyManagementSupported = true;
            }

            // Create LUT View Model
            if (this.Axis.OD.findObject("LUT_theta_offset_in[0]") != null)
            {
                // The view model is created once here and reused every time the theta-offset
                // dialog opens.
                lookupThetaOffsetViewModel = new LookupViewModel(this.Axis, LookUpType.LU_THETA);
                this.IsThethaOffsetLUTAvailable = true;
            }
            else
            {
                this.IsThethaOffsetLUTAvailable = false;
            }

            // Check LUT presence and create View Model
            if (this.Axis.OD.findObject("fwLUTIn[0]") != null)
            {
                // The flag is written to the field directly, without a notification, because no
                // binding reads it during construction.
                lookupFWViewModel = new LookupViewModel(this.Axis, LookUpType.LU_FW);
                isFWLUTAvailable = true;
            }
            else
            {
                isFWLUTAvailable = false;
            }
        }

        #endregion CONSTRUCTORS

        #region COMMANDS

        #region SHOW_MOTOR_DATABASE_COMMAND

        /// <summary>
        /// Gets the ShowMotorDatabase command.
        /// Used to show motor database view
        /// </summary>
        public ICommand ShowMotorDatabase
        {
            // Created once and cached. Later calls return the same command instance.
            get
            {
                if (this.showMotorDatabase == null)
                {
                    this.showMotorDatabase = new DelegateCommand(this.ShowMotorDatabaseExecuted);
                }

                return this.showMotorDatabase;
            }
        }

        /// <summary>
        /// Show Motor Database Executed
        /// </summary>
        private void ShowMotorDatabaseExecuted()
        {
            // The resources object supplies the warning and error texts used further down in this
            // method.
            MWDriveResources mwResources = new MWDriveResources();
            DatabaseMotorsViewModel databaseMotorsViewModel = new DatabaseMotorsViewModel();
            // Shows the database dialog modally. The chosen motor is read back from the dialog's
            // view model afterwards.
            Boolean? dialogResult = this.dialogService.ShowDialog<DatabaseMotorsView>(this, databaseMotorsViewModel);

            // Nothing is applied unless a motor was selected and the dialog result is not false;
            // both true and null are accepted.
            if (databaseMotorsViewModel.MotorSelected != null)
            {
                if (dialogResult != false)
                {
                    // The motor type is set to BRUSHLESS before anything else is applied, whatever
                    // type was selected before.
                    this.MotorType = MotorTypeEnum.BRUSHLESS;

                    // Apply the selected motor's values
                    this.MotorInductance = databaseMotorsViewModel.MotorSelected.Inductance;
                    // Each assignment goes through its property setter, so every value is written
                    // to the drive on its own.
                    this.MotorResistance = databaseMotorsViewModel.MotorSelected.Resistance;
                    this.PoliMotor = databaseMotorsViewModel.MotorSelected.PoliMotor;
                    this.RatedSpeed = databaseMotorsViewModel.MotorSelected.RatedSpeed;
                    this.MaximumSpeed = databaseMotorsViewModel.MotorSelected.MaximumSpeed;
                    this.IronPowerLoss = databaseMotorsViewModel.MotorSelected.IronPowerLoss;
                    this.MotorThermalResistance1 = databaseMotorsViewModel.MotorSelected.MotorThermalResistance1;
                    this.MotorThermalCapacitance1 = databaseMotorsViewModel.MotorSelected.MotorThermalCapacitance1;
                    this.MotorThermalResistance2 = databaseMotorsViewModel.MotorSelected.MotorThermalResistance2;
                    this.MotorThermalCapacitance2 = databaseMotorsViewModel.MotorSelected.MotorThermalCapacitance2;
                    this.Kt = databaseMotorsViewModel.MotorSelected.Kt;

                    this.BrakeOpeningTime = databaseMotorsViewModel.MotorSelected.BrakeOpeningTime;
                    this.BrakeClosingTime = databaseMotorsViewModel.MotorSelected.BrakeClosingTime;

                    // Looked up again here so the name is written only when the drive has the
                    // entry, but this check is made only when the 10-character limit applies.
                    var motorNameID = Axis.OD.findObject("motorName");

                    // Ids longer than 10 characters are shortened step by step. Ids of 10
                    // characters or fewer are copied unchanged.
                    if (this.StringMotorNameMaxLength == 10)
                    {
                        // Check name size and remove elements before applying the name to the Motor Name field
                        if (motorNameID != null)
                        {
                            string motorNameString = databaseMotorsViewModel.MotorSelected.Id;

                            if (motorNameString.Length > 10)
                            {
                                // A leading "fas", in any letter case, is removed first. Example:
                                // "FAS1-2345-678" has 13 characters and becomes "1-2345-678" with
                                // 10, so the later steps do nothing.
                                if (string.Compare(motorNameString[0].ToString().ToLower(), "f") == 0)
                                {
                                    if (string.Compare(motorNameString[1].ToString().ToLower(), "a") == 0)
                                    {
                                        if (string.Compare(motorNameString[2].ToString().ToLower(), "s") == 0)
                                        {
                                            motorNameString = motorNameString.Substring(3);
                                        }
                                    }
                                }

                                // If the id is still too long, every hyphen is removed.
                                if (motorNameString.Length > 10)
                                {
                                    motorNameString = motorNameString.Replace("-", string.Empty);
                                }

                                // Anything still longer is cut to its first 10 characters.
                                if (motorNameString.Length > 10)
                                {
                                    motorNameString = motorNameString.Substring(0, 10);
                                }
                            }

                            // Assigned through the setter, which writes the shortened name to the
                            // drive.
                            this.MotorName = motorNameString;
                        }
                    }
                    else
                    {
                        // Direct copy to the Motor Name field
                        this.MotorName = databaseMotorsViewModel.MotorSelected.Id;
                    }

                    // Force max_current to 1000 (100%)
                    this.dataService.SilentWrite("maxCurrent", (ushort)1000);

                    // Write the rated current of the motor
                    UpdateObjectDictionary("RatedCurrent", (uint)Math.Round(databaseMotorsViewModel.MotorSelected.RatedCurrent * 1000));
                    // The RatedCurrent setter is bypassed, so its per-mille rescale does not run
                    // against the old maximum. UpdateSync is called before RatedCurrent is read in
                    // the calculations below.
                    this.UpdateSync("RatedCurrent");

                    // First READ PEAK Current of Drive
                    double peakCurrDrive = (float)this.dataService.ReadUpdated("driveCurrentPeak");

                    // Now we divide for sqrt of 2 to convert from peak to sinusoidal rms
                    peakCurrDrive /= Math.Sqrt(2);

                    // Round 2 decimals
                    peakCurrDrive = Math.Round(peakCurrDrive, 2);

                    // Convert in actual value, instead of normalized one
                    peakCurrDrive /= (RatedCurrent / 1000f);
                    // Converts the drive peak to per mille of the new rating. Worked example: a
                    // peak of 20 gives 14.142, rounded to 14.14; 14.14 / 5 (for RatedCurrent 5000)
                    // = 2.828, and * 1000 = 2828.
                    peakCurrDrive *= 1000;

                    // Check maximumCurrent vs the read value
                    SoftwareVersion v100_6 = new SoftwareVersion (1, 0, 6);
                    // The motor's maximum is compared in per mille. With a maximum of 15 and
                    // RatedCurrent 5000 the value is 3000, which exceeds 2828, so the warning path
                    // runs. Because && binds tighter than ||, the 1.0.6 test applies only to the
                    // STD case; the four named configurations match at any version.
                    if (((databaseMotorsViewModel.MotorSelected.MaximumCurrent / (RatedCurrent / 1000f)) * 1000) > peakCurrDrive)
                    {
                        // Processing when SW version is 1.0.6 or greater
                        if ((this.dataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020) ||
                            (this.dataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020) ||
                            (this.dataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020) ||
                            (this.dataService.Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS) ||
                            (this.dataService.Axis.DriveVersion == DriveVersionEnum.STD) && (this.dataService.Axis.SWVersion >= v100_6))
                        {
                            // A warning is shown, and the motor's maximum is still applied
                            // afterwards.
                            Xceed.Wpf.Toolkit.MessageBox.Show(
                                Application.Current.MainWindow,
                                mwResources.GetDlgMotorCurrentIsBiggerThanDriveCurrent,
                                mwResources.GetDlgWarning,
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            // Goes through the MaximumCurrent setter, so it is subject to its
                            // writeEnabled, zero-rating and 65535 guards.
                            this.MaximumCurrent = databaseMotorsViewModel.MotorSelected.MaximumCurrent;
                        }
                        else // Processing when SW version is < 1.0.6
                        {
                            // An error is shown, and the maximum current is not applied. The 1000
                            // per mille written earlier stays in place.
                            Xceed.Wpf.Toolkit.MessageBox.Show(
                                Application.Current.MainWindow,
                                mwResources.GetDlgMotorCurrentIsBiggerThanDriveCurrent_VerLess_106,
                                mwResources.GetDlgError,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        // The motor's maximum fits within the drive peak, so it is applied
                        // directly.
                        this.MaximumCurrent = databaseMotorsViewModel.MotorSelected.MaximumCurrent;
                    }

                    // Run on every accepted selection, whichever branch was taken, so the
                    // per-mille value and the derived displays are refreshed together.
                    this.UpdateSync("MaximumCurrentCiA402");
                    this.OnPropertyChanged("MaximumCurrent");
                    this.OnPropertyChanged("RatedCurrent");
                }
            }
        }

        #endregion SHOW_MOTOR_DATABASE_COMMAND

        /// <summary>
        /// Lazily created command for the brake dialog. Unlike the thermal, linear and lookup-table
        /// dialogs, its handler does not reload this view when the dialog closes.
        /// </summary>
        public ICommand ShowBrakeWindow
        {
            get
            {
                if (this.showBrakeWindow == null)
                {
                    this.showBrakeWindow = new DelegateCommand(this.ShowBrakeWindowExecuted);
                }

                return this.showBrakeWindow;
            }
        }

        public ICommand ShowEnergyManagementWindow
        {
            get
            {
                if (this.showEnergyManagementWindow == null)
                {
                    this.showEnergyManagementWindow = new DelegateCommand(this.ShowEnergyManagementWindowExecuted);
                }

                return this.showEnergyManagementWindow;
            }
        }

        /// <summary>
        /// Show the Brake window.
        /// </summary>
        private void ShowBrakeWindowExecuted()
        {
            // A new BrakeViewModel is built for the axis each time, so the dialog starts from
            // fresh state.
            BrakeViewModel brakeViewModel = new BrakeViewModel(this.Axis);
            this.dialogService.ShowDialog<BrakeView>(this, brakeViewModel);
        }

        private void ShowEnergyManagementWindowExecuted()
        {
            // Opens energy management with a new view model for the same axis. Whether this
            // command is offered is decided separately by IsEnergyManagementSupported.
            EnergyManagementViewModel energyManagementViewModel = new EnergyManagementViewModel(this.Axis);
            this.dialogService.ShowDialog<EnergyManagementView>(this, energyManagementViewModel);
        }

        /// <summary>
        /// Show Thermal model window
        /// </summary>
        public ICommand ShowThermalModelConfiguration
        {
            get
            {
                if (this.showThermalModelConfiguration == null)
                {
                    this.showThermalModelConfiguration = new DelegateCommand(this.ShowThermalModelConfigurationExecuted);
                }

                return this.showThermalModelConfiguration;
            }
        }

        /// <summary>
        /// After the dialog closes, RefreshContent reloads this view's values regardless of how the
        /// dialog ended.
        /// </summary>
        private void ShowThermalModelConfigurationExecuted()
        {
            ThermalModelViewModel thermalModelViewModel = new ThermalModelViewModel(this.Axis);
            this.dialogService.ShowDialog<ThermalModelView>(this, thermalModelViewModel);

            // Reload properties
            this.RefreshContent();
        }

        /// <summary>
        /// Advanced Parameters for Linear Motors
        /// </summary>
        public ICommand ShowAdvancedParametersForLinearMotors
        {
            get
            {
                if (this.showAdvancedParametersForLinearMotors == null)
                {
                    this.showAdvancedParametersForLinearMotors = new DelegateCommand(this.ShowAdvancedParametersForLinearMotorsExecuted);
                }

                return this.showAdvancedParametersForLinearMotors;
            }
        }

        /// <summary>
        /// Set to true in the constructor when the enableEnergyManagerMask entry exists.
        /// </summary>
        public bool IsEnergyManagementSupported
        {
            get
            {
                return this.isEnergyManagementSupported;
            }
            set
            {
                this.isEnergyManagementSupported = value;
                this.OnPropertyChanged("IsEnergyManagementSupported");
            }
        }

        /// <summary>
        /// Sets and gets the Kcogging.
        /// A value of 1 means enabled.
        /// </summary>
        public ushort KCogging
        {
            get
            {
                return this.kCogging;
            }
            set
            {
                // Any value other than 1, for example 0 or 2, counts as disabled.
                this.kCogging = value;

                // 1 means enabled
                if (this.kCogging != 1)
                {
                    this.isKCoggingEnabled = false;
                }
                else
                {
                    this.isKCoggingEnabled = true;
                }

                // The raw value is written unchanged, so a value such as 2 stays 2 on the drive
                // while the checkbox shows unchecked.
                UpdateObjectDictionary("KCogging", value);
                this.OnPropertyChanged("KCogging");
                this.OnPropertyChanged("IsKCoggingEnabled");
            }
        }

        /// <summary>
        /// Sets and gets if K Cogging is enabled.
        /// </summary>
        public bool IsKCoggingEnabled
        {
            get
            {
                return this.isKCoggingEnabled;
            }
            set
            {
                // A true value writes 1 and false writes 0 through the KCogging setter, which also
                // updates the field and raises both notifications.
                this.isKCoggingEnabled = value;

                if (isKCoggingEnabled == true)
                {
                    this.KCogging = 1;
                }
                else
                {
                    this.KCogging = 0;
                }

                this.OnPropertyChanged("IsKCoggingEnabled");
            }
        }

        /// <summary>
        /// Like the thermal-model command, this reloads the view after the dialog closes.
        /// </summary>
        private void ShowAdvancedParametersForLinearMotorsExecuted()
        {
            AdvancedLinearMotorsViewModel advancedLinearMotorsViewModel = new AdvancedLinearMotorsViewModel(this.Axis);
            this.dialogService.ShowDialog<AdvancedLinearMotorsView>(this, advancedLinearMotorsViewModel);

            // Reload properties
            this.RefreshContent();
        }

        /// <summary>
        /// The Control parameter from the binding is passed on to the dialog service as a third
        /// argument when the table view is shown.
        /// </summary>
        public ICommand ShowThetaOffsetView
        {
            get
            {
                if (this.showThetaOffsetView == null)
                {
                    this.showThetaOffsetView = new DelegateCommand<Control>(this.ShowThetaOffsetViewExecuted);
                }

                return this.showThetaOffsetView;
            }
        }

        private void ShowThetaOffsetViewExecuted(Control parameter)
        {
            // First reload factor group
            this.dataService.Axis.FactorGroup.ReloadViewSync();

            // The factor group is reloaded first, then the table model. The table model is used
            // without a null check, so this command depends on IsThethaOffsetLUTAvailable being
            // true.
            this.lookupThetaOffsetViewModel.ReloadViewSync();
            // Show LUTView window
            this.dialogService.ShowDialog<LUTView>(this, this.lookupThetaOffsetViewModel, parameter);

            // Reload properties
            this.RefreshContent();
        }

        /// <summary>
        /// Set in the constructor from the presence of LUT_theta_offset_in[0].
        /// </summary>
        public bool IsThethaOffsetLUTAvailable
        {
            get
            {
                return this.isThethaOffsetLUTAvailable;
            }
            set
            {
                this.isThethaOffsetLUTAvailable = value;
                this.OnPropertyChanged("IsThethaOffsetLUTAvailable");
            }
        }

        /// <summary>
        /// Gets the ShowMotorCurveWindow command.
        /// Used to show Motor Curve window
        /// </summary>
        public ICommand ShowMotorCurveWindow
        {
            get
            {
                if (this.showMotorCurveWindow == null)
                {
                    this.showMotorCurveWindow = new DelegateCommand(this.ShowMotorCurveWindowExecuted);
                }

                return this.showMotorCurveWindow;
            }
        }

        /// <summary>
        /// Show Motor Curve window
        /// </summary>
        private void ShowMotorCurveWindowExecuted()
        {
            // Builds a new motor-curve view model for the axis each time. No reload follows the
            // dialog.
            MotorCurveViewModel motorCurveViewModel = new MotorCurveViewModel(this.Axis);
            this.dialogService.ShowDialog<MotorCurveView>(this, motorCurveViewModel);
        }

        /// <summary>
        /// Gets the ShowConfigureFWLUT command.
        /// Used to show Configure Field Weakening LUT
        /// </summary>
        public ICommand ShowConfigureFWLUTWindow
        {
            get
            {
                if (this.showConfigureFWLUTWindow == null)
                {
                    this.showConfigureFWLUTWindow = new DelegateCommand<Control>(this.ShowConfigureFWLUTWindowExecuted);
                }

                return this.showConfigureFWLUTWindow;
            }
        }

        /// <summary>
        /// Follows the same reload, show and refresh sequence as the theta-offset command, but uses
        /// the field-weakening table.
        /// </summary>
        private void ShowConfigureFWLUTWindowExecuted(Control parameter)
        {
            // First reload factor group
            this.dataService.Axis.FactorGroup.ReloadViewSync();

            // lookupFWViewModel exists only when fwLUTIn[0] was found, which is the same condition
            // that drives IsFWLUTVisible.
            this.lookupFWViewModel.ReloadViewSync();
            // Show LUTView window
            this.dialogService.ShowDialog<LUTView>(this, this.lookupFWViewModel, parameter);

            // Reload properties
            this.RefreshContent();
        }
       
        #endregion COMMANDS
    }
}
