/*
 * Turns raw drive readings into display values for a monitor view. The constructor registers each
 * public property name with a source name through AddProperty, and adds some only for one software
 * configuration or when axis.OD.findObject finds the source name. The setters receive raw values
 * and convert them before raising OnPropertyChanged: they mask the status word, scale and round
 * velocities and positions with the axis FactorGroup, truncate the DC bus, and split the IOStatus
 * and EnableEnergyManagerMask bit fields into boolean properties. MaxTemperature holds no state of
 * its own and is recomputed whenever either temperature setter raises its notification.
 */
namespace Valrolor.DriveManager.ViewModel
{
    using Valrolor.DriveManager.ViewModel.UnitConversion;
    using System;

    internal class MonitorElectroMagnetViewModel: AbstractViewModel
    {
        /// <summary>
        /// Mask for the status word: 0x006F keeps bits 0–3, 5 and 6 and clears bit 4 and every bit
        /// from 7 up, which are the state bits of a CiA 402 statusword.
        /// </summary>
        private const UInt16 FSM_MASK = 0x006F;

        /// <summary>
        /// Holds the status word only after FSM_MASK has been applied, so it never carries bit 4 or
        /// any bit above 6.
        /// </summary>
        private Cia402State driveState;

        private float speedReference;
        private double motorSpeed;
        private uint dCBus;
        private bool activeSTO;
        private float referenceAmplitude;
        private float measuredAmplitude;
        private OperatingStatusEnum operatingStatus;
        private float heatsinkTemperature;
        private float boardTemperature;
        private float maxTemperature;
        private float actualPosition;     // Position Actual Value
        private float followingError;     // Position Following Error
        private float torqueCalc;     // Torque calculated
        private float measuredIq;     // Current Iq
        private float measuredId;     // Current Id
        /// <summary>
        /// A raw ushort, not a bool, copied straight from its source with no conversion.
        /// </summary>
        private ushort isLinearPositionStatusVisible;
        private StrokePositionStatusEnum positionStatus;
        private float motorPower;    // Motor power
        private float recoveryPower; // Recovery power
        private bool  isRecoveryPowerActive_Flag;   // Recovery power flag
        private bool  isMotorPowerActive_Flag;      // Motor power flag
        private byte  enableEnergyManagerMask;      // Power management byte flag
        private bool input01IsHigh;
        private bool input02IsHigh;
        private bool output01IsHigh;
        private bool output02IsHigh;
        private bool sTOIsHigh;
        private bool isDriveOK;
        private bool iOAIsHigh;
        private bool iOBIsHigh;
        private bool iOCIsHigh;
        private ushort iOStatus;

        /// <summary>
        /// Registration decides which properties get data. Properties that are never registered
        /// keep their default value, which is zero or false.
        /// </summary>
        public MonitorElectroMagnetViewModel(Model.DriveAxis axis): base( axis)
        {
            ViewModelName = "Monitor";
            AddProperty("DriveStatus", "statusWord");
            AddProperty("SpeedReference", "velocityDemandValue");
            AddProperty("MotorSpeed", "velSensorActualValue");
            AddProperty("DCBus", "dcLinkVoltage");
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");

            // BoardTemperature is registered only for the DI2020 configuration. Otherwise
            // boardTemperature stays 0, so MaxTemperature returns the heatsink value unless that
            // value is below zero.
            if (axis.SWVersion.Configuration == Model.SoftwareConfiguration.DI2020)
            {
                AddProperty("BoardTemperature", "boardTemperature");
            }

            AddProperty("ActualPosition", "positionActualValue");
            AddProperty("FollowingError", "follErrorActualValue");

            AddProperty("MeasuredIq", "current_Iq");
            AddProperty("MeasuredId", "current_Id");
            AddProperty("ReferenceAmplitude", "Amp_ref");
            AddProperty("MeasuredAmplitude", "Amp_mis_filt");
            AddProperty("OperatingStatus", "FERMA");

            AddProperty("IOStatus", "digitalIOStatus");

            // Each optional property is registered only when its source name resolves to a
            // non-null result, so the same view model works against axes that lack these entries.
            if (axis.OD.findObject("lm_homing_done") != null)
            {
                AddProperty("IsLinearPositionStatusVisible", "lm_homing_done");
            }

            if( axis.OD.findObject("strokeEndLimitStatus") != null)
            {
                AddProperty( "PositionStatus", "strokeEndLimitStatus");
            }

            // The two power readings and the mask are registered as one group, gated only on the
            // mask entry being found.
            if (axis.OD.findObject("enableEnergyManagerMask") != null)
            {
                AddProperty("MotorPower", "actualMotorPower");
                AddProperty("RecoveryPower", "actualRecoveryPower");
                AddProperty("EnableEnergyManagerMask", "enableEnergyManagerMask");
            }
        }

        /// <summary>
        /// Read from dataService.Axis on every access, so each conversion uses the factors current
        /// at the moment of the set. This is not cached.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get { return dataService.Axis.FactorGroup; }
        }

        public Cia402State DriveStatus
        {
            get
            {
                return driveState;
            }

            set
            {
                // Example: a raw 0x0637 masked with 0x006F is stored as 0x0027.
                driveState = (Cia402State)(value & (Cia402State)FSM_MASK);
                OnPropertyChanged("DriveStatus");
            }
        }

        public float SpeedReference
        {
            get
            {
                return speedReference;
            }

            set
            {
                // The raw velocity is scaled to user units and rounded to two decimals. Example: a
                // raw 1234 with a factor of 0.06 gives 74.04. The result is then narrowed to
                // float.
                speedReference = (float)Math.Round(value * FactorGroup.VelocityIncs2User_trdVel, 2);
                OnPropertyChanged("SpeedReference");
            }
        }

        public double MotorSpeed
        {
            get
            {
                return motorSpeed;
            }

            set
            {
                // Uses the same conversion as SpeedReference but keeps double precision.
                motorSpeed = Math.Round(value * FactorGroup.VelocityIncs2User_trdVel, 2);
                OnPropertyChanged("MotorSpeed");
            }
        }

        public uint DCBus
        {
            get
            {
                return dCBus;
            }

            set
            {
                // Integer division truncates rather than rounds. For example, 565999 is stored as
                // 565, and any raw value below 1000 becomes 0.
                dCBus = value / 1000; // use voltage in [kV]
                // This ensures backward compatibility with the osc signals range that were defined to match [kV] dc bus values
                OnPropertyChanged("DCBus");
            }
        }

        public bool ActiveSTO
        {
            get
            {
                return activeSTO;
            }

            set
            {
                activeSTO = value;
                OnPropertyChanged("ActiveSTO");
            }
        }

        public float ReferenceAmplitude
        {
            get
            {
                return referenceAmplitude;
            }

            set
            {
                referenceAmplitude = value;
                OnPropertyChanged("ReferenceAmplitude");
            }
        }

        public float MeasuredAmplitude
        {
            get
            {
                return measuredAmplitude;
            }

            set
            {
                measuredAmplitude = value;
                OnPropertyChanged("MeasuredAmplitude");
            }
        }

        public OperatingStatusEnum OperatingStatus
        {
            get
            {
                return operatingStatus;
            }

            set
            {
                operatingStatus = value;
                OnPropertyChanged("OperatingStatus");
            }
        }

        public float HeatsinkTemperature
        {
            get
            {
                return heatsinkTemperature;
            }

            set
            {
                heatsinkTemperature = value;
                OnPropertyChanged("HeatsinkTemperature");
                // MaxTemperature is derived from this value, so bindings to it must be told to
                // re-read it as well.
                OnPropertyChanged("MaxTemperature");
            }
        }

        public float BoardTemperature
        {
            get
            {
                return boardTemperature;
            }

            set
            {
                boardTemperature = value;
                OnPropertyChanged("BoardTemperature");
                OnPropertyChanged("MaxTemperature");
            }
        }

        /// <summary>
        /// This is calculated property from Board and Heatsink temperature
        /// </summary>
        public float MaxTemperature
        {
            get
            {
                // Returns the larger of the two temperatures. When they are equal, the heatsink
                // value is returned, which is the same number.
                if(BoardTemperature > HeatsinkTemperature)
                {
                    return BoardTemperature;
                }
                return HeatsinkTemperature;
            }

            set
            {
                maxTemperature = value;
                OnPropertyChanged("MaxTemperature");
            }
        }

        public float ActualPosition
        {
            get
            {
                return actualPosition;
            }

            set
            {
                // Scales raw position increments with the position factor and rounds to two
                // decimals, in the same way as FollowingError below.
                actualPosition = (float)Math.Round(value * FactorGroup.PositionIncs2User_itf, 2);
                OnPropertyChanged("ActualPosition");
            }
        }

        public float FollowingError
        {
            get
            {
                return followingError;
            }

            set
            {
                followingError = (float)Math.Round(value * FactorGroup.PositionIncs2User_itf, 2);
                OnPropertyChanged("FollowingError");
            }
        }

        public float TorqueCalc
        {
            get
            {
                return torqueCalc;
            }

            set
            {
                // Only rounding is applied here. No FactorGroup scaling is used for torque.
                torqueCalc = (float)Math.Round(value, 2);
                OnPropertyChanged("TorqueCalc");
            }
        }

        public double MeasuredIq
        {
            // Value is multiplied by sqrt(2) in drive for issues related to the analog output definition
            get
            {
                // Example: a stored 14.142 is returned as 14.142 / 1.41421 ≈ 10.0, rounded to
                // three decimals. The division happens on every read.
                return Math.Round(measuredIq / Math.Sqrt( 2d), 3);
            }

            set
            {
                // The raw value is stored as float, so precision beyond float is lost before the
                // sqrt(2) division in the getter.
                measuredIq = (float)value;
                OnPropertyChanged("MeasuredIq");
            }
        }

        public double MeasuredId
        {
            // Value is multiplied by sqrt(2) in drive for issues related to the analog output definition
            get { return Math.Round(measuredId / Math.Sqrt( 2d), 3); }

            set
            {
                // Stores the raw value as float, in the same way as MeasuredIq. The scaling
                // happens only in the getter.
                measuredId = (float)value;
                OnPropertyChanged("MeasuredId");
            }
        }

        public UInt16 IsLinearPositionStatusVisible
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

        public StrokePositionStatusEnum PositionStatus
        {
            get
            {
                return positionStatus;
            }

            set
            {
                positionStatus = (StrokePositionStatusEnum) value;
                OnPropertyChanged("PositionStatus");
            }
        }

        public float MotorPower
        {
            get
            {
                return motorPower;
            }

            set 
            {
                // Stored unscaled and unrounded. The value is displayed as received.
                motorPower = value;
                OnPropertyChanged("MotorPower");
            }
        }

        public float RecoveryPower
        {
            get
            {
                return recoveryPower;
            }

            set 
            {
                recoveryPower = value;
                OnPropertyChanged("RecoveryPower");
            }
        }

        public bool IsRecoveryPowerActive_Flag
        {
            get
            {
                return isRecoveryPowerActive_Flag;
            }

            set 
            {
                // Normally set from bit 1 of EnableEnergyManagerMask. A direct set is overwritten
                // by the next mask update.
                isRecoveryPowerActive_Flag = value;
                OnPropertyChanged("IsRecoveryPowerActive_Flag");
            }
        }

        public bool IsMotorPowerActive_Flag
        {
            get
            {
                return isMotorPowerActive_Flag;
            }

            set 
            {
                // Normally set from bit 0 of EnableEnergyManagerMask. A direct set is overwritten
                // by the next mask update.
                isMotorPowerActive_Flag = value;
                OnPropertyChanged("IsMotorPowerActive_Flag");
            }
        }

        public byte EnableEnergyManagerMask
        {
            get
            {
                return enableEnergyManagerMask;
            }

            set
            {
                enableEnergyManagerMask = value;
                // Bit 0 drives the motor-power flag and bit 1 drives the recovery-power flag, and
                // the other bits are ignored. Example: 0x02 sets only the recovery flag, and 0x03
                // sets both. The flags raise their own notifications before the mask does.
                IsMotorPowerActive_Flag = (enableEnergyManagerMask & 0x01) != 0;
                IsRecoveryPowerActive_Flag = (enableEnergyManagerMask & 0x02) != 0;
                OnPropertyChanged("EnableEnergyManagerMask");
            }  
        }

        public bool Input01IsHigh
        {
            get
            {
                return input01IsHigh;
            }

            set
            {
                // Set from bit 0 of IOStatus. Like the other IO booleans below, it is overwritten
                // whenever IOStatus changes.
                input01IsHigh = value;
                OnPropertyChanged("Input01IsHigh");
            }
        }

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

        public bool IsDriveOK
        {
            get
            {
                return isDriveOK;
            }

            set
            {
                // Set from bit 10 of IOStatus.
                isDriveOK = value;
                OnPropertyChanged("IsDriveOK");
            }
        }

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

        public UInt16 IOStatus
        {
            get
            {
                return iOStatus;
            }

            set
            {
                iOStatus = value;
                // Each named bit is decoded independently: bits 0, 1, 2, 4, 5, 6, 8, 9 and 10.
                // Bits 3, 7 and 11–15 are ignored. Example: 0x0405 sets Input01IsHigh, STOIsHigh
                // and IsDriveOK and clears all the others.
                Input01IsHigh = (iOStatus & 0x0001) != 0;
                Input02IsHigh = (iOStatus & 0x0002) != 0;
                STOIsHigh = (iOStatus & 0x0004) != 0;
                IOAIsHigh = (iOStatus & 0x0010) != 0;
                IOBIsHigh = (iOStatus & 0x0020) != 0;
                IOCIsHigh = (iOStatus & 0x0040) != 0;
                Output01IsHigh = (iOStatus & 0x0100) != 0;
                Output02IsHigh = (iOStatus & 0x0200) != 0;
                IsDriveOK = (iOStatus & 0x0400) != 0;
                // Raised last, after every derived boolean has already raised its own
                // notification.
                OnPropertyChanged("IOStatus");
            }
        }
    }
}
