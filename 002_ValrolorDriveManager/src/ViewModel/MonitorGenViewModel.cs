/*
 * Turns raw drive values into the figures shown on a monitor page. The constructor links most
 * properties to object dictionary entries through AddProperty. Each setter then takes the raw
 * value, scales, masks or splits it, stores the result and raises a change notification. Only
 * OperatingMode passes its value back through UpdateObjectDictionary. The status word feeds two
 * properties: one keeps the state machine bits, the other bits 12 to 14. The digital I/O word is
 * split into nine boolean flags. Velocity and position are converted with the axis factor group,
 * power values are divided by 1000, and currents are divided by the square root of two when read.
 */
using System;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel of the MonitorGen view.
    /// This view shows general monitor data about a drive.
    /// </summary>
    internal class MonitorGenViewModel : AbstractViewModel
    {
        #region Declarations

        /// <summary>
        /// Mask for the first statusword's bit.
        /// </summary>
        private const UInt16 FSM_MASK = 111;
        /// <summary>
        /// Finite state machine co402.
        /// </summary>
        private Cia402State driveState;
        /// <summary>
        /// Mask for operational statusword's bits.
        /// </summary>
        private const UInt16 LT_MASK = 7;
        /// <summary>
        /// Shift for operational statusword's bits.
        /// </summary>
        private const UInt16 LT_SHIFT = 12;
        /// <summary>
        /// Local and remote and emergency control.
        /// </summary>
        private LTStatus status;
        /// <summary>
        /// Speed reference.
        /// </summary>
        private float speedReference;
        /// <summary>
        /// Motor speed.
        /// </summary>
        private double motorSpeed;
        /// <summary>
        /// DC bus.
        /// </summary>
        private UInt32 dCBus;
        /// <summary>
        /// ActiveSTO (NHS only).
        /// </summary>
        private Boolean activeSTO;

        /// <summary>
        /// Heatsink.
        /// </summary>
        private float heatsinkTemperature;

        /// <summary>
        /// Actual position.
        /// </summary>
        private float actualPosition;

        /// <summary>
        /// Power average.
        /// </summary>
        private float powerAvg;

        /// <summary>
        /// Target power.
        /// </summary>
        private float targetPower;

        /// <summary>
        /// Measured Velocity.
        /// </summary>
        private float measuredVelocity;

        /// <summary>
        /// Measured quadrature current component.
        /// </summary>
        private float measuredIq;

        /// <summary>
        /// Measured magnetizing current component.
        /// </summary>
        private float measuredId;

        /// <summary>
        /// OperatingMode.
        /// </summary>
        private OperatingModeEnum operatingMode;

        /// <summary>
        /// Flags decoded from IOStatus, one bit each. They are set only by the IOStatus setter.
        /// </summary>
        private Boolean input01IsHigh;
        private Boolean input02IsHigh;
        private Boolean output01IsHigh;
        private Boolean output02IsHigh;
        private Boolean sTOIsHigh;
        private Boolean isDriveOK;
        private Boolean iOAIsHigh;
        private Boolean iOBIsHigh;
        private Boolean iOCIsHigh;
        /// <summary>
        /// Raw digital I/O word as last received. The flags above are derived from it on every set.
        /// </summary>
        private UInt16 iOStatus;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the factor group from drive.
        /// </summary>
        public UnitConversion.FactorGroup FactorGroup
        {
            get
            {
                // Read on every access rather than stored, so the velocity and position setters
                // scale with whatever factor group the axis holds at that moment.
                return this.dataService.Axis.FactorGroup;
            }
        }

        /// <summary>
        /// Gets and sets the drive finite state machine.
        /// </summary>
        public Cia402State DriveStatus
        {
            get { return driveState; }
            set
            {
                // The raw status word arrives cast to Cia402State. FSM_MASK is decimal 111, that
                // is 0x6F, so it keeps bits 0–3, 5 and 6 and clears bit 4 and bits 7–15. For
                // example, 0x1237 becomes 0x27.
                driveState = (Cia402State)((UInt16)value & FSM_MASK);
                OnPropertyChanged("DriveStatus");
            }
        }

        /// <summary>
        /// Gets and sets the local/remote status.
        /// </summary>
        public LTStatus Status
        {
            get { return status; }
            set
            {
                // Fed by the same status word as DriveStatus. Shifting right by 12 and masking
                // with 7 keeps bits 12–14, so 0x1237 gives 1.
                status = (LTStatus)(((UInt16)value >> LT_SHIFT) & LT_MASK);
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Gets and sets the speed reference.
        /// </summary>
        public float SpeedReference
        {
            get { return speedReference; }
            set
            {
                // Converts drive increments to user units with the factor group and rounds to two
                // decimals. With a factor of 0.5, a raw 1235 is stored as 617.5.
                speedReference = (float)Math.Round((value * FactorGroup.VelocityIncs2User_trdVel), 2);
                OnPropertyChanged("SpeedReference");
            }
        }

        /// <summary>
        /// Gets and sets the motor speed.
        /// </summary>
        public double MotorSpeed
        {
            get { return motorSpeed; }
            set
            {
                // Same conversion and rounding as SpeedReference, but kept as a double.
                motorSpeed = Math.Round((value * FactorGroup.VelocityIncs2User_trdVel), 2);
                OnPropertyChanged("MotorSpeed");
            }
        }

        /// <summary>
        /// Gets and sets the DC bus.
        /// </summary>
        public UInt32 DCBus
        {
            get { return dCBus; }
            set
            {
                // Integer division truncates, so a raw 565432 is stored as 565.
                dCBus = value / 1000;
                OnPropertyChanged("DCBus");
            }
        }

        /// <summary>
        /// Gets and sets active STO.
        /// </summary>
        public Boolean ActiveSTO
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

        /// <summary>
        /// Gets and sets the heatsink temperature.
        /// </summary>
        public float HeatsinkTemperature
        {
            get { return heatsinkTemperature; }
            set
            {
                heatsinkTemperature = value;
                OnPropertyChanged("HeatsinkTemperature");
            }
        }

        /// <summary>
        /// Gets and sets the actual position.
        /// </summary>
        public float ActualPosition
        {
            get
            {
                return actualPosition;
            }
            set
            {
                // Scaled with the position factor rather than the velocity one, then rounded to
                // two decimals.
                actualPosition = (float)Math.Round((value * FactorGroup.PositionIncs2User_itf), 2);
                OnPropertyChanged("ActualPosition");
            }
        }

        /// <summary>
        /// Gets and sets the instant power.
        /// </summary>
        public double PowerAvg
        {
            get
            {
                // The setter stores a thousandth of the raw value as a float, and rounding to
                // three decimals happens on read. A raw 2500 reads back as 2.5.
                return Math.Round(powerAvg, 3);
            }
            set
            {
                powerAvg = (float)(value / 1000);
                OnPropertyChanged("PowerAvg");
            }
        }

        /// <summary>
        /// Gets and sets the target power.
        /// </summary>
        public double TargetPower
        {
            get
            {
                return Math.Round(targetPower, 3);
            }
            set
            {
                // Uses OperatingMode and MeasuredVelocity as they stand when this value arrives. A
                // later change to either does not recompute it. In this mode a raw 2000 with a
                // velocity of -50 gives 2 × 50 = 100; in any other mode it gives 2.
                if (OperatingMode == OperatingModeEnum.ValvotoTorqueMode)
                {
                    targetPower = (float)((value / 1000) * Math.Abs(MeasuredVelocity));
                }
                else
                {
                    targetPower = (float)(value / 1000);
                }
                OnPropertyChanged("TargetPower");
            }
        }

        /// <summary>
        /// Gets and sets the measured velocity.
        /// </summary>
        public float MeasuredVelocity
        {
            get
            {
                return measuredVelocity;
            }
            set
            {
                measuredVelocity = value;
                OnPropertyChanged("MeasuredVelocity");
            }
        }

        /// <summary>
        /// Gets and sets the measured quadrature current.
        /// </summary>
        public double MeasuredIq
        {
            get
            {
                // Divides the stored value by √2 and rounds to three decimals on each read, so a
                // stored 10 reads as 7.071.
                return Math.Round((measuredIq / Math.Sqrt(2)), 3);
            }
            set
            {
                measuredIq = (float)value;
                OnPropertyChanged("MeasuredIq");
            }
        }

        /// <summary>
        /// Gets and sets the measured magnetizing current.
        /// </summary>
        public double MeasuredId
        {
            get
            {
                // Same √2 division and rounding as MeasuredIq.
                return Math.Round((measuredId / Math.Sqrt(2)), 3);
            }
            set
            {
                measuredId = (float)value;
                OnPropertyChanged("MeasuredId");
            }
        }

        /// <summary>
        /// Gets and sets the operating mode.
        /// </summary>
        public OperatingModeEnum OperatingMode
        {
            get
            {
                return this.operatingMode;
            }
            set
            {
                this.operatingMode = value;
                // The only monitor property whose setter passes its value back through
                // UpdateObjectDictionary.
                UpdateObjectDictionary("OperatingMode", value);
                OnPropertyChanged("OperatingMode");
            }
        }

        #endregion

        #region Constructors

         /// <summary>
        /// Base constructor of the class.
        /// </summary>
        /// <param name="axis">Wrapped drive axis</param>
        public MonitorGenViewModel(DriveAxis axis)
            : base(axis)
        {
            this.ViewModelName = "Monitor";
            // DriveStatus and Status are both linked to statusWord. Each setter extracts its own
            // bits from the same raw word.
            AddProperty("DriveStatus", "statusWord");
            AddProperty("SpeedReference", "velocityDemandValue");
            AddProperty("MotorSpeed", "velSensorActualValue");
            AddProperty("DCBus", "dcLinkVoltage");
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");
            AddProperty("ActualPosition", "positionActualValue");
            AddProperty("PowerAvg", "PotenzaMedia");
            AddProperty("TargetPower", "targetPower");
            AddProperty("MeasuredIq", "current_Iq");
            AddProperty("MeasuredId", "current_Id");
            // IOStatus fans out into the nine flag properties, which have no entries of their own.
            AddProperty("IOStatus", "digitalIOStatus");
            AddProperty("Status", "statusWord");
            AddProperty("MeasuredVelocity", "omega_rads");
            AddProperty("OperatingMode", "modesOfOperation");
        }

        #endregion
        /// <summary>
        /// Like the other flags, this is written from IOStatus. A direct set is overwritten by the
        /// next IOStatus value.
        /// </summary>
        public Boolean Input01IsHigh
        {
            get
            {
                return input01IsHigh;
            }
            set
            {
                input01IsHigh = value;
                this.OnPropertyChanged("Input01IsHigh");
            }
        }

        public Boolean Input02IsHigh
        {
            get
            {
                return input02IsHigh;
            }
            set
            {
                input02IsHigh = value;
                this.OnPropertyChanged("Input02IsHigh");
            }
        }

        public Boolean Output01IsHigh
        {
            get
            {
                return output01IsHigh;
            }
            set
            {
                output01IsHigh = value;
                this.OnPropertyChanged("Output01IsHigh");
            }
        }

        public Boolean Output02IsHigh
        {
            get
            {
                return output02IsHigh;
            }
            set
            {
                output02IsHigh = value;
                this.OnPropertyChanged("Output02IsHigh");
            }
        }

        public Boolean STOIsHigh
        {
            get
            {
                return sTOIsHigh;
            }
            set
            {
                sTOIsHigh = value;
                this.OnPropertyChanged("STOIsHigh");
            }
        }

        public Boolean IsDriveOK
        {
            get
            {
                return isDriveOK;
            }
            set
            {
                isDriveOK = value;
                this.OnPropertyChanged("IsDriveOK");
            }
        }

        public Boolean IOAIsHigh
        {
            get
            {
                return iOAIsHigh;
            }
            set
            {
                iOAIsHigh = value;
                this.OnPropertyChanged("IOAIsHigh");
            }
        }

        public Boolean IOBIsHigh
        {
            get
            {
                return iOBIsHigh;
            }
            set
            {
                iOBIsHigh = value;
                this.OnPropertyChanged("IOBIsHigh");
            }
        }

        public Boolean IOCIsHigh
        {
            get
            {
                return iOCIsHigh;
            }
            set
            {
                iOCIsHigh = value;
                this.OnPropertyChanged("IOCIsHigh");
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
                // Bits 0 and 1 are the inputs, bit 2 is STO, bits 4–6 are IOA to IOC, bits 8 and 9
                // are the outputs and bit 10 is drive OK. Bits 3, 7 and 11–15 are ignored. Each
                // flag raises its own notification before IOStatus does. For example, 0x0405 sets
                // Input01IsHigh, STOIsHigh and IsDriveOK and clears the rest.
                iOStatus = value;
                Input01IsHigh = (iOStatus & 0x0001) > 0;
                Input02IsHigh = (iOStatus & 0x0002) > 0;
                STOIsHigh = (iOStatus & 0x0004) > 0;
                IOAIsHigh = (iOStatus & 0x0010) > 0;
                IOBIsHigh = (iOStatus & 0x0020) > 0;
                IOCIsHigh = (iOStatus & 0x0040) > 0;
                Output01IsHigh = (iOStatus & 0x0100) > 0;
                Output02IsHigh = (iOStatus & 0x0200) > 0;
                IsDriveOK = (iOStatus & 0x0400) > 0;
                this.OnPropertyChanged("IOStatus");
            }
        }
    }
}
