/*
 * Presents live drive telemetry for one axis as bindable properties. The constructor registers
 * pairs of property name and object-dictionary name with AddProperty, and checks the axis object
 * dictionary so that optional objects are registered only when the drive has them. Raw values
 * written to the setters are scaled with the axis FactorGroup, rounded, or split from packed words
 * into single flags before change notifications are raised. The status word and the digital I/O
 * word are both fanned out into boolean bit properties, and the I/O output bit layout depends on
 * IsNewDR2020, which is set at the end of construction. The energy-manager mask adds or removes
 * the power properties in propertyMap at run time.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;

namespace Valrolor.DriveManager.ViewModel
{
    internal class MonitorProfiDrivePositionModeViewModel : AbstractViewModel
    {
        #region PROPERTIES
        /// <summary>
        /// Reads through to Axis.FactorGroup on every access, so each conversion below uses
        /// whatever factors the axis holds at that moment.
        /// </summary>
        public Valrolor.DriveManager.ViewModel.UnitConversion.FactorGroup FactorGroup 
        { 
            get { return Axis.FactorGroup; }
        }

        /// <summary>
        /// 0x006F keeps bits 0–3, 5 and 6 of the status word, so bit 4 and bits 7–15 never reach
        /// the stored state value.
        /// </summary>
        private const ushort FSM_MASK = 0x006F; // drive status

        private Cia402State driveState;
        /// <summary>
        /// The setter receives the raw 16-bit status word cast to Cia402State. DriveStatus keeps
        /// only the masked bits, but each StatusWord_bitN flag is read from the unmasked word, so
        /// bits outside the mask still reach the view. Example: 0x0237 stores state 0x0027 and sets
        /// bits 0, 1, 2, 4, 5 and 9 true.
        /// </summary>
        public Cia402State DriveStatus
        {
            get { return driveState; }
            set
            {
                driveState = (Cia402State)((UInt16)value & FSM_MASK);
                StatusWord_bit0 = (((UInt16)value & 0x0001) > 0);
                StatusWord_bit1 = (((UInt16)value & 0x0002) > 0);
                StatusWord_bit2 = (((UInt16)value & 0x0004) > 0);
                StatusWord_bit3 = (((UInt16)value & 0x0008) > 0);
                StatusWord_bit4 = (((UInt16)value & 0x0010) > 0);
                StatusWord_bit5 = (((UInt16)value & 0x0020) > 0);
                StatusWord_bit6 = (((UInt16)value & 0x0040) > 0);
                StatusWord_bit7 = (((UInt16)value & 0x0080) > 0);
                StatusWord_bit8 = (((UInt16)value & 0x0100) > 0);
                StatusWord_bit9 = (((UInt16)value & 0x0200) > 0);
                StatusWord_bit10 = (((UInt16)value & 0x0400) > 0);
                StatusWord_bit11 = (((UInt16)value & 0x0800) > 0);
                StatusWord_bit12 = (((UInt16)value & 0x1000) > 0);
                StatusWord_bit13 = (((UInt16)value & 0x2000) > 0);
                StatusWord_bit14 = (((UInt16)value & 0x4000) > 0);
                StatusWord_bit15 = (((UInt16)value & 0x8000) > 0);
                OnPropertyChanged("DriveStatus");
                OnPropertyChanged("StatusWord_bit0");
                OnPropertyChanged("StatusWord_bit1");
                OnPropertyChanged("StatusWord_bit2");
                OnPropertyChanged("StatusWord_bit3");
                OnPropertyChanged("StatusWord_bit4");
                OnPropertyChanged("StatusWord_bit5");
                OnPropertyChanged("StatusWord_bit6");
                OnPropertyChanged("StatusWord_bit7");
                OnPropertyChanged("StatusWord_bit8");
                OnPropertyChanged("StatusWord_bit9");
                OnPropertyChanged("StatusWord_bit10");
                OnPropertyChanged("StatusWord_bit11");
                OnPropertyChanged("StatusWord_bit12");
                OnPropertyChanged("StatusWord_bit13");
                OnPropertyChanged("StatusWord_bit14");
                OnPropertyChanged("StatusWord_bit15");
            }
        }

        private ProfiDrivePositionModeState profiDrivePModeState;
        public ProfiDrivePositionModeState ProfiDrivePModeState
        {
            get { return profiDrivePModeState; }
            set
            {
                profiDrivePModeState = value;
                OnPropertyChanged("ProfiDrivePModeState");
            }
        }

        private float speedReference;
        /// <summary>
        /// Converts the raw velocity demand with VelocityIncs2User_trdVel and rounds it to two
        /// decimals. For example, with a factor of 0.06 a raw 1000 becomes 60.00. The getter
        /// returns the converted value, so writing a read value back would scale it a second time.
        /// </summary>
        public float SpeedReference
        {
            get { return speedReference; }
            set
            {
                speedReference = (float)Math.Round((value * FactorGroup.VelocityIncs2User_trdVel), 2);
                OnPropertyChanged("SpeedReference");
            }
        }

        private double motorSpeed;
        /// <summary>
        /// Uses the same conversion as SpeedReference but is kept as a double, so only the
        /// two-decimal rounding limits its precision.
        /// </summary>
        public double MotorSpeed
        {
            get { return motorSpeed; }
            set
            {
                motorSpeed = Math.Round((value * FactorGroup.VelocityIncs2User_trdVel), 2);
                OnPropertyChanged("MotorSpeed");
            }
        }

        private uint dCBus;
        /// <summary>
        /// Integer division by 1000 truncates. A raw 565432 is shown as 565, and any raw value
        /// below 1000 is shown as 0.
        /// </summary>
        public uint DCBus
        {
            get { return dCBus; }
            set
            {
                dCBus = value / 1000;
                OnPropertyChanged("DCBus");
            }
        }

        private bool activeSTO;
        public bool ActiveSTO
        {
            get { return activeSTO; }
            set
            {
                activeSTO = value;
                OnPropertyChanged("ActiveSTO");
            }
        }

        private float heatsinkTemperature;
        /// <summary>
        /// MaxTemperature is raised here as well because it is derived from this reading.
        /// </summary>
        public float HeatsinkTemperature
        {
            get { return heatsinkTemperature; }
            set
            {
                heatsinkTemperature = value;
                OnPropertyChanged("HeatsinkTemperature");
                OnPropertyChanged("MaxTemperature");
            }
        }

        private float boardTemperature;
        public float BoardTemperature
        {
            get { return boardTemperature; }
            set
            {
                boardTemperature = value;
                OnPropertyChanged("BoardTemperature");
                OnPropertyChanged("MaxTemperature");
            }
        }

        private float maxTemperature;
        /// <summary>
        /// The getter returns the larger of BoardTemperature and HeatsinkTemperature.
        /// BoardTemperature is registered only for the DI2020 configuration. On other drives it
        /// stays at its default of 0, so the maximum equals the heatsink reading, unless that
        /// reading is negative, in which case 0 is shown.
        /// </summary>
        public float MaxTemperature
        {
            get { return (BoardTemperature > HeatsinkTemperature) ? BoardTemperature : HeatsinkTemperature; }
            set { maxTemperature = value; OnPropertyChanged("MaxTemperature"); }
        }

        private float actualPosition;
        /// <summary>
        /// Scales the raw increments with PositionIncs2User_itf, rounds to two decimals, and stores
        /// the result as a float.
        /// </summary>
        public float ActualPosition
        {
            get { return actualPosition; }
            set
            {
                actualPosition = (float)Math.Round((value * FactorGroup.PositionIncs2User_itf),2);
                OnPropertyChanged("ActualPosition");
            }
        }

        private uint encoderIncs;
        /// <summary>
        /// EncoderIncs and Feed are stored unscaled; FollowingError reads their fields as inputs to
        /// its conversion.
        /// </summary>
        public uint EncoderIncs
        {
            get { return encoderIncs; }
            set
            {
                encoderIncs = value;
                OnPropertyChanged("EncoderIncs");
            }
        }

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

        private float followingError;
        /// <summary>
        /// Converts the raw following error in two steps. It first computes value / encoderIncs ×
        /// feed, then multiplies by PositionIncs2User_itf and rounds to two decimals. Example: a
        /// raw 512 with encoderIncs 4096 and feed 10000 gives 1250 before the factor is applied. It
        /// uses whatever encoderIncs and feed hold when the value arrives.
        /// </summary>
        public float FollowingError
        {
            get { return followingError; }
            set
            {
                double decimalExpression = 0.0;
                // A zero encoderIncs, which is its initial value, yields 0 instead of dividing by
                // zero.
                if (encoderIncs != 0)
                    decimalExpression = ((double)value / encoderIncs) * feed;

                followingError = (float)Math.Round(decimalExpression * FactorGroup.PositionIncs2User_itf, 2);

                OnPropertyChanged("FollowingError");
            }
        }

        private float torqueCalc;
        /// <summary>
        /// Only rounds the value to two decimals; no unit factor is applied.
        /// </summary>
        public float TorqueCalc
        {
            get { return torqueCalc; }
            set
            {
                torqueCalc = (float)Math.Round((double)value, 2);
                OnPropertyChanged("TorqueCalc");
            }
        }

        private float measuredIq;
        /// <summary>
        /// The setter stores the raw value. The getter divides it by √2 and rounds to three
        /// decimals on every read, so a stored 10 reads as 7.071. Because get and set differ,
        /// writing a read value back would change it.
        /// </summary>
        public double MeasuredIq
        {
            get { return Math.Round(measuredIq / Math.Sqrt(2), 3); }
            set
            {
                measuredIq = (float)value;
                OnPropertyChanged("MeasuredIq");
            }
        }

        private float measuredId;
        /// <summary>
        /// Uses the same scaling as MeasuredIq: the raw value is stored, and reads return it
        /// divided by √2 and rounded to three decimals.
        /// </summary>
        public double MeasuredId
        {
            get { return Math.Round(measuredId / Math.Sqrt(2), 3); }
            set
            {
                measuredId = (float)value;
                OnPropertyChanged("MeasuredId");
            }
        }

        private ushort isLinearPositionStatusVisible;
        /// <summary>
        /// Registered only when the drive has lm_homing_done; otherwise it keeps its default of 0.
        /// </summary>
        public ushort IsLinearPositionStatusVisible
        {
            get
            {
                return isLinearPositionStatusVisible;
            }
            set
            {
                isLinearPositionStatusVisible = value;
                OnPropertyChanged("IsLinearPositionStatusVisible");
            }
        }

        private StrokePositionStatusEnum positionStatus;
        public StrokePositionStatusEnum PositionStatus
        {
            get
            {
                return positionStatus;
            }
            set
            {
                // The cast through UInt16 keeps only the low 16 bits of the enum value.
                positionStatus = (StrokePositionStatusEnum)(UInt16)value;
                OnPropertyChanged("PositionStatus");
            }
        }

        private float motorPower;
        public float MotorPower
        {
            get { return motorPower; }
            set
            {
                motorPower = value;
                OnPropertyChanged("MotorPower");
            }
        }
        private float recoveryPower;
        public float RecoveryPower
        {
            get { return recoveryPower; }
            set
            {
                recoveryPower = value;
                OnPropertyChanged("RecoveryPower");
            }
        }

        private bool isRecoveryPowerActive_Flag;
        /// <summary>
        /// Adds the RecoveryPower mapping when the flag is true and removes it when it is false, so
        /// RecoveryPower is in propertyMap only while the flag is set. The ContainsKey checks let
        /// the same value be written repeatedly without adding or removing twice.
        /// </summary>
        public bool IsRecoveryPowerActive_Flag
        {
            get { return isRecoveryPowerActive_Flag; }
            set
            {
                if (value)
                {
                    if (!this.propertyMap.ContainsKey("RecoveryPower"))
                        AddProperty("RecoveryPower", "actualRecoveryPower");
                }
                else
                {
                    if (this.propertyMap.ContainsKey("RecoveryPower"))
                        this.propertyMap.Remove("RecoveryPower");
                }

                isRecoveryPowerActive_Flag = value;
                OnPropertyChanged("IsRecoveryPowerActive_Flag");
            }
        }

        private bool isMotorPowerActive_Flag;
        /// <summary>
        /// Does the same for the MotorPower mapping that IsRecoveryPowerActive_Flag does for
        /// RecoveryPower.
        /// </summary>
        public bool IsMotorPowerActive_Flag
        {
            get { return isMotorPowerActive_Flag; }
            set
            {
                if (value)
                {
                    if (!this.propertyMap.ContainsKey("MotorPower"))
                        AddProperty("MotorPower", "actualMotorPower");
                }
                else
                {
                    if (this.propertyMap.ContainsKey("MotorPower"))
                        this.propertyMap.Remove("MotorPower");
                }

                isMotorPowerActive_Flag = value;
                OnPropertyChanged("IsMotorPowerActive_Flag");
            }
        }

        private byte enableEnergyManagerMask;
        /// <summary>
        /// Bit 0 sets IsMotorPowerActive_Flag and bit 1 sets IsRecoveryPowerActive_Flag; other bits
        /// are stored but not decoded. Example: a mask of 0x02 removes MotorPower from propertyMap
        /// and keeps or re-adds RecoveryPower. Both power mappings stay as the constructor
        /// registered them until the mask is first written.
        /// </summary>
        public byte EnableEnergyManagerMask
        {
            get { return enableEnergyManagerMask; }
            set
            {
                enableEnergyManagerMask = value;
                IsMotorPowerActive_Flag = (((UInt32)enableEnergyManagerMask & (UInt32)(1 << 0)) > 0);
                IsRecoveryPowerActive_Flag = (((UInt32)enableEnergyManagerMask & (UInt32)(1 << 1)) > 0);
                OnPropertyChanged("EnableEnergyManagerMask");
            }
        }

        /// <summary>
        /// Also raises IsProfiDrivePositionMode, because that property is computed from this one.
        /// </summary>
        public sbyte ModesOfOperation
        {
            get { return this.modesOfOperation; }
            set
            {
                this.modesOfOperation = value;
                OnPropertyChanged("ModesOfOperation");
                OnPropertyChanged("IsProfiDrivePositionMode");
            }
        }
        /// <summary>
        /// Starts in position mode, so IsProfiDrivePositionMode stays false until a ProfiDrive mode
        /// value is written.
        /// </summary>
        private sbyte modesOfOperation = (sbyte)DriveMode.PositionMode;

        private bool isProfiDrivePositionModeAvailable = false;
        /// <summary>
        /// True only when the drive has pdpm_state, as recorded by the constructor, and the current
        /// mode equals DriveMode.ProfiDrive. ModesOfOperation is registered only in that same case,
        /// so on other drives it keeps its initial value.
        /// </summary>
        public bool IsProfiDrivePositionMode
        {
            get
            {
                return isProfiDrivePositionModeAvailable && ModesOfOperation == (sbyte)DriveMode.ProfiDrive;
            }
        }
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorProfiDrivePositionModeViewModel(DriveAxis axis)
            : base(axis)
        {
            this.ViewModelName = "Monitor";

            AddProperty("DriveStatus", "statusWord");
            AddProperty("SpeedReference", "velocityDemandValue");
            AddProperty("MotorSpeed", "velSensorActualValue");
            AddProperty("DCBus", "dcLinkVoltage");
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");
            // Board temperature is registered only for the DI2020 configuration.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
            {
                AddProperty("BoardTemperature", "boardTemperature");
            }
            AddProperty("ActualPosition", "positionActualValue");
            AddProperty("FollowingError", "follErrorActualValue");
            AddProperty("MeasuredIq", "current_Iq");
            AddProperty("MeasuredId", "current_Id");
            // IOStatus is decoded into the input, output, STO and drive-OK flags declared further
            // down.
            AddProperty("IOStatus", "digitalIOStatus");

            AddProperty("EncoderIncs", "encoderIncrements");
            AddProperty("Feed", "feed");

            // Each findObject check registers an optional property only when the axis object
            // dictionary contains that object, so drives without it never get the name mapped.
            if (axis.OD.findObject("lm_homing_done") != null)
                AddProperty("IsLinearPositionStatusVisible", "lm_homing_done");
            if (axis.OD.findObject("strokeEndLimitStatus") != null)
                AddProperty("PositionStatus", "strokeEndLimitStatus");
            // All three energy-manager properties depend on enableEnergyManagerMask alone.
            // MotorPower and RecoveryPower start out registered, and the mask's bits later decide
            // whether they stay.
            if (axis.OD.findObject("enableEnergyManagerMask") != null)
            {
                AddProperty("MotorPower", "actualMotorPower");
                AddProperty("RecoveryPower", "actualRecoveryPower");
                AddProperty("EnableEnergyManagerMask", "enableEnergyManagerMask");
            }


            // ModesOfOperation and the ProfiDrive state are registered only together with the
            // availability flag.
            if (axis.OD.findObject("pdpm_state") != null)
            {
                AddProperty("ModesOfOperation", "modesOfOperation");
                isProfiDrivePositionModeAvailable = true;
                AddProperty("ProfiDrivePModeState", "pdpm_state");
            }
            else
            {
                isProfiDrivePositionModeAvailable = false;
            }

            // IsNewDR2020 selects the output bit layout used by IOStatus. It requires the DR2020
            // configuration and software version 2.0.0 or later.
            if (Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020
                && Axis.SWVersion >= new SoftwareVersion(2, 0, 0))
            {
                IsNewDR2020 = true;
            }
            else
            {
                IsNewDR2020 = false;
            }
        }
        #endregion
        private bool isNewDR2020;
        public bool IsNewDR2020
        {
            get
            {
                return isNewDR2020;
            }
            set
            {
                isNewDR2020 = value;
                OnPropertyChanged("IsNewDR2020");
            }
        }

        private bool input01IsHigh;
        public bool Input01IsHigh
        {
            get
            {
                return input01IsHigh;
            }
            set
            {
                input01IsHigh = value;
                OnPropertyChanged("Input01IsHigh");
            }
        }

        private bool input02IsHigh;
        public bool Input02IsHigh
        {
            get
            {
                return input02IsHigh;
            }
            set
            {
                input02IsHigh = value;
                OnPropertyChanged("Input02IsHigh");
            }
        }

        private bool output01IsHigh;
        public bool Output01IsHigh
        {
            get
            {
                return output01IsHigh;
            }
            set
            {
                output01IsHigh = value;
                OnPropertyChanged("Output01IsHigh");
            }
        }

        private bool output02IsHigh;
        public bool Output02IsHigh
        {
            get
            {
                return output02IsHigh;
            }
            set
            {
                output02IsHigh = value;
                OnPropertyChanged("Output02IsHigh");
            }
        }

        private bool output03IsHigh;
        public bool Output03IsHigh
        {
            get
            {
                return output03IsHigh;
            }
            set
            {
                output03IsHigh = value;
                OnPropertyChanged("Output03IsHigh");
            }
        }

        private bool sTOIsHigh;
        public bool STOIsHigh
        {
            get
            {
                return sTOIsHigh;
            }
            set
            {
                sTOIsHigh = value;
                OnPropertyChanged("STOIsHigh");
            }
        }

        private bool isDriveOK;
        public bool IsDriveOK
        {
            get
            {
                return isDriveOK;
            }
            set
            {
                isDriveOK = value;
                OnPropertyChanged("IsDriveOK");
            }
        }

        private bool iOAIsHigh;
        public bool IOAIsHigh
        {
            get
            {
                return iOAIsHigh;
            }
            set
            {
                iOAIsHigh = value;
                OnPropertyChanged("IOAIsHigh");
            }
        }

        private bool iOBIsHigh;
        public bool IOBIsHigh
        {
            get
            {
                return iOBIsHigh;
            }
            set
            {
                iOBIsHigh = value;
                OnPropertyChanged("IOBIsHigh");
            }
        }

        private bool iOCIsHigh;
        public bool IOCIsHigh
        {
            get
            {
                return iOCIsHigh;
            }
            set
            {
                iOCIsHigh = value;
                OnPropertyChanged("IOCIsHigh");
            }
        }

        private ushort iOStatus;
        /// <summary>
        /// Fans the packed I/O word out into flags: 0x0001 and 0x0002 are the inputs, 0x0004 is
        /// STO, 0x0010 to 0x0040 are IOA to IOC, and 0x0400 is drive OK. Example: 0x2405 on a new
        /// DR2020 sets Input01, STO, Output01 and IsDriveOK and clears the other flags it assigns.
        /// </summary>
        public ushort IOStatus
        {
            get
            {
                return iOStatus;
            }
            set
            {
                iOStatus = value;
                Input01IsHigh = (iOStatus & 0x0001) != 0;
                Input02IsHigh = (iOStatus & 0x0002) != 0;

                STOIsHigh = (iOStatus & 0x0004) != 0;

                IOAIsHigh = (iOStatus & 0x0010) != 0;
                IOBIsHigh = (iOStatus & 0x0020) != 0;
                IOCIsHigh = (iOStatus & 0x0040) != 0;

                // Outputs are read from 0x2000 to 0x8000 on a new DR2020 and from 0x0100 to 0x0200
                // otherwise.
                if (IsNewDR2020)
                {
                    Output01IsHigh = (iOStatus & 0x2000) != 0;
                    Output02IsHigh = (iOStatus & 0x4000) != 0;
                    Output03IsHigh = (iOStatus & 0x8000) != 0;
                }
                else
                {
                    Output01IsHigh = (iOStatus & 0x0100) != 0;
                    // In this layout Output03IsHigh is not assigned, so it keeps its last value.
                    Output02IsHigh = (iOStatus & 0x0200) != 0;
                }

                IsDriveOK = (iOStatus & 0x0400) != 0;

                OnPropertyChanged("IOStatus");
            }
        }

        private bool statusWord_bit0;
        /// <summary>
        /// The DriveStatus setter writes this and the other StatusWord_bitN properties; each bit
        /// property only stores its value and notifies.
        /// </summary>
        public bool StatusWord_bit0
        {
            get
            {
                return statusWord_bit0;
            }
            set
            {
                statusWord_bit0 = value;
                OnPropertyChanged("StatusWord_bit0");
            }
        }


        private bool statusWord_bit1;
        public bool StatusWord_bit1
        {
            get
            {
                return statusWord_bit1;
            }
            set
            {
                statusWord_bit1 = value;
                OnPropertyChanged("StatusWord_bit1");
            }
        }


        private bool statusWord_bit2;
        public bool StatusWord_bit2
        {
            get
            {
                return statusWord_bit2;
            }
            set
            {
                statusWord_bit2 = value;
                OnPropertyChanged("StatusWord_bit2");
            }
        }


        private bool statusWord_bit3;
        public bool StatusWord_bit3
        {
            get
            {
                return statusWord_bit3;
            }
            set
            {
                statusWord_bit3 = value;
                OnPropertyChanged("StatusWord_bit3");
            }
        }


        private bool statusWord_bit4;
        public bool StatusWord_bit4
        {
            get
            {
                return statusWord_bit4;
            }
            set
            {
                statusWord_bit4 = value;
                OnPropertyChanged("StatusWord_bit4");
            }
        }


        private bool statusWord_bit5;
        public bool StatusWord_bit5
        {
            get
            {
                return statusWord_bit5;
            }
            set
            {
                statusWord_bit5 = value;
                OnPropertyChanged("StatusWord_bit5");
            }
        }


        private bool statusWord_bit6;
        public bool StatusWord_bit6
        {
            get
            {
                return statusWord_bit6;
            }
            set
            {
                statusWord_bit6 = value;
                OnPropertyChanged("StatusWord_bit6");
            }
        }


        private bool statusWord_bit7;
        public bool StatusWord_bit7
        {
            get
            {
                return statusWord_bit7;
            }
            set
            {
                statusWord_bit7 = value;
                OnPropertyChanged("StatusWord_bit7");
            }
        }


        private bool statusWord_bit8;
        public bool StatusWord_bit8
        {
            get
            {
                return statusWord_bit8;
            }
            set
            {
                statusWord_bit8 = value;
                OnPropertyChanged("StatusWord_bit8");
            }
        }


        private bool statusWord_bit9;
        public bool StatusWord_bit9
        {
            get
            {
                return statusWord_bit9;
            }
            set
            {
                statusWord_bit9 = value;
                OnPropertyChanged("StatusWord_bit9");
            }
        }


        private bool statusWord_bit10;
        public bool StatusWord_bit10
        {
            get
            {
                return statusWord_bit10;
            }
            set
            {
                statusWord_bit10 = value;
                OnPropertyChanged("StatusWord_bit10");
            }
        }


        private bool statusWord_bit11;
        public bool StatusWord_bit11
        {
            get
            {
                return statusWord_bit11;
            }
            set
            {
                statusWord_bit11 = value;
                OnPropertyChanged("StatusWord_bit11");
            }
        }


        private bool statusWord_bit12;
        public bool StatusWord_bit12
        {
            get
            {
                return statusWord_bit12;
            }
            set
            {
                statusWord_bit12 = value;
                OnPropertyChanged("StatusWord_bit12");
            }
        }


        private bool statusWord_bit13;
        public bool StatusWord_bit13
        {
            get
            {
                return statusWord_bit13;
            }
            set
            {
                statusWord_bit13 = value;
                OnPropertyChanged("StatusWord_bit13");
            }
        }


        private bool statusWord_bit14;
        public bool StatusWord_bit14
        {
            get
            {
                return statusWord_bit14;
            }
            set
            {
                statusWord_bit14 = value;
                OnPropertyChanged("StatusWord_bit14");
            }
        }


        private bool statusWord_bit15;
        public bool StatusWord_bit15
        {
            get
            {
                return statusWord_bit15;
            }
            set
            {
                statusWord_bit15 = value;
                OnPropertyChanged("StatusWord_bit15");
            }
        }
    }
}
