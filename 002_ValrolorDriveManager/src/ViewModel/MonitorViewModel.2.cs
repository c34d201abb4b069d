/*
 * Exposes live drive readings for a monitor view. The constructor pairs each property name with a
 * drive object name through AddProperty, and adds the optional ones only when the axis object
 * dictionary has the object or the software configuration matches. Setters take raw values, scale,
 * mask or split them, and raise a change notification under the property's own name. Several
 * setters fan out: IOStatus splits one bit word into separate flags, EnableEnergyManagerMask adds
 * or removes the power entries in propertyMap, and both temperature setters also notify
 * MaxTemperature. IsNewDR2020 is fixed in the constructor and decides which IOStatus bits feed the
 * outputs.
 */
using System;
using Valrolor.DriveManager.Model;
using System.Collections.Generic;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel
{
    class MonitorViewModel : AbstractViewModel
    {
        /// <summary>
        /// Read on every scaling write, so the conversion factors come from the axis that
        /// dataService holds at the moment of the write, not at construction.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                return dataService.Axis.FactorGroup;
            }
        }
        #region PrivateVariables
        /// <summary>
        /// Keeps bits 0–3, 5 and 6 of the status word and clears every other bit.
        /// </summary>
        private const ushort FSM_MASK = 0x006F; //Marca esadecimalmente la matschera per la logica della Finite State Machne

        private Cia402State driveState;
        private float speedReference;
        private double motorSpeed;
        private uint dCBus;
        private bool activeSTO;
        private float heatsinkTemperature;
        private float motorTemperature;
        private ushort motorSensorType;
        private bool isMotorTemperaturePresent;
        private float boardTemperature;
        private float maxTemperature;
        private float actualPosition;
        private float followingError;
        private float torqueCalc;
        private float measuredIq;
        private float measuredId;
        private ushort isLinearPositionStatusVisible;
        private StrokePositionStatusEnum positionStatus;
        private float motorPower;
        private float recoveryPower;
        private bool isRecoveryPowerActive_Flag;
        private bool isMotorPowerActive_Flag;        
        private ushort picStatusWord;
        private bool vhpdPhasesOk_Display;
        private bool vhpdPhases_Flag;
        private Byte enableEnergyManagerMask;
        private bool isNewDR2020;
        private bool input01IsHigh;
        private bool input02IsHigh;
        private bool output01IsHigh;
        private bool output02IsHigh;
        private bool output03IsHigh;
        private bool sTOIsHigh;
        private bool isDriveOK;
        private bool iOAIsHigh;
        private bool iOBIsHigh;
        private bool iOCIsHigh;
        private ushort iOStatus;
        #endregion


        public Cia402State DriveStatus
        {
            get
            {
                return driveState;
            }
            set
            {
                // Only the masked bits reach driveState, so other status bits never change the
                // shown state; for example, a raw 0x0237 is stored as 0x0027 before the cast.
                driveState = (Cia402State)((ushort)value & FSM_MASK);
                OnPropertyChanged("DriveStatus");
            }
        }

        public float SpeedReference
        {
            get
            {
                return (speedReference);
            }
            set
            {
                // The raw velocity is scaled to user units and rounded to two decimals, e.g. 1000
                // with a factor of 0.06 gives 60.00; the getter returns the stored result
                // unchanged.
                speedReference = (float)Math.Round(value * FactorGroup.VelocityIncs2User_trdVel, 2);
                OnPropertyChanged("SpeedReference");
            }
        }

        public double MotorSpeed
        {
            get
            {
                return (motorSpeed);
            }
            set
            {
                // Uses the same velocity factor as SpeedReference, but keeps double precision
                // instead of narrowing to float.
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
                // Integer division truncates, so 565999 is stored as 565 and anything below 1000
                // becomes 0.
                dCBus = value / 1000;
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
                //Infrmo il binding che la massimatemperature è stata aggiornata
                OnPropertyChanged("MaxTemperature");
            }
        }

        public float MotorTemperature
        {
            get { return motorTemperature; }
            set
            {
                motorTemperature = value;
                OnPropertyChanged("MotorTemperature");
            }
        }

        public ushort MotorSensorType
        {
            get { return motorSensorType; }
            set
            {   
                motorSensorType = value;
                // Sensor types 0 and 2 hide the motor temperature and every other code shows it;
                // IsMotorTemperaturePresent notifies before MotorSensorType does.
                if (motorSensorType != 0 && motorSensorType != 2)
                {
                    IsMotorTemperaturePresent = true;
                }
                else
                {
                    IsMotorTemperaturePresent = false;
                }
                
                OnPropertyChanged("MotorSensorType");
            }
        }

        /// <summary>
        /// Set by the MotorSensorType setter, so a direct write lasts only until the next sensor
        /// type write.
        /// </summary>
        public bool IsMotorTemperaturePresent
        {
            get { return isMotorTemperaturePresent; }
            set
            {
                isMotorTemperaturePresent = value;
                OnPropertyChanged("IsMotorTemperaturePresent");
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
                //Infrmo il binding che la massimatemperature è stata aggiornata
                OnPropertyChanged("MaxTemperature");
            }
        }

        public float MaxTemperature
        {
            get 
            { 
                // Computed on each read as the larger of BoardTemperature and HeatsinkTemperature,
                // which is why both of their setters raise this notification.
                return (BoardTemperature > HeatsinkTemperature) ? BoardTemperature : HeatsinkTemperature;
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
                // The raw position is scaled with PositionIncs2User_itf and rounded to two
                // decimals.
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
                // Uses the same position factor as ActualPosition, so both values are shown in the
                // same units.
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
                // The value is only rounded, not scaled: 12.3456 becomes 12.35.
                torqueCalc = (float)Math.Round(value, 2);
                OnPropertyChanged("TorqueCalc");
            }
        }

        public Double MeasuredIq
        {
            get
            {
                // The stored value is divided by √2 and rounded to three places only when read, so
                // writing 2.0 reads back as 1.414.
                return (Math.Round((measuredIq / Math.Sqrt(2)), 3));
            }
            set
            {
                // The incoming double is narrowed to float before it is stored, so the getter
                // starts from float precision.
                measuredIq = (float)value;
                OnPropertyChanged("MeasuredIq");
            }
        }

        public Double MeasuredId
        {
            get
            {
                // Same √2 division and three-place rounding as MeasuredIq, applied to the d-axis
                // value.
                return (Math.Round((measuredId / Math.Sqrt(2)), 3));
            }
            set
            {
                measuredId = (float)value;
                OnPropertyChanged("MeasuredId");
            }
        }

        /// <summary>
        /// Paired with lm_homing_done only when the dictionary has that object; the raw ushort is
        /// stored as it is.
        /// </summary>
        public ushort IsLinearPositionStatusVisible
        {
            get
            {
                return (isLinearPositionStatusVisible);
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
                return (positionStatus);
            }
            set
            {
                positionStatus = (StrokePositionStatusEnum)(UInt16)value;
                OnPropertyChanged("PositionStatus");
            }
        }

        public float MotorPower
        {
            get
            {
                return (motorPower);
            }
            set
            {
                motorPower = value;
                OnPropertyChanged("MotorPower");
            }
        }

        public float RecoveryPower
        {
            get
            {
                return (recoveryPower);
            }
            set
            {
                recoveryPower = value;
                OnPropertyChanged("RecoveryPower");
            }
        }

        public bool IsRecoveryPowerActive_Flag
        {
            set
            {
                // Adding or removing the propertyMap entry decides whether RecoveryPower stays
                // paired with actualRecoveryPower; the ContainsKey checks stop a repeated true
                // from adding a duplicate key and a repeated false from removing a missing one.
                if (value)
                {
                    //Questa variabile è di tipo actual
                    if (!propertyMap.ContainsKey("RecoveryPower")) { AddProperty("RecoveryPower", "actualRecoveryPower"); }
                }
                else
                {
                    if (propertyMap.ContainsKey("RecoveryPower")) { propertyMap.Remove("RecoveryPower"); }
                }
                isRecoveryPowerActive_Flag = value;
                OnPropertyChanged("IsRecoveryPowerActive_Flag");
            }
            get
            {
                return (isRecoveryPowerActive_Flag);
            }
        }

        public bool IsMotorPowerActive_Flag
        {
            set
            {
                if (value)
                {
                    // Re-adds MotorPower with the same object name the constructor uses, so
                    // turning the bit back on restores the original pairing.
                    if (!propertyMap.ContainsKey("MotorPower")) { AddProperty("MotorPower", "actualMotorPower"); }
                }
                else
                {
                    if (propertyMap.ContainsKey("MotorPower")) { propertyMap.Remove("MotorPower"); }
                }
                isMotorPowerActive_Flag = value;
                OnPropertyChanged("IsMotorPowerActive_Flag");
            }
            get
            {
                return (isMotorPowerActive_Flag);
            }
        }


        public ushort PicStatusWord
        {
            set
            {
                // A write equal to the stored word does nothing and raises no notification; since
                // picStatusWord starts at 0, a first write of 0 also leaves VhpdPhasesOk_Display
                // at its default false.
                if (value != picStatusWord) {
                    picStatusWord = value;
                    // Only the exact word 5 counts as phases OK; any other value, including one
                    // with extra bits such as 0x0D, gives false.
                    VhpdPhasesOk_Display = value == 0x5;
                    OnPropertyChanged("PicStatusWord");
                }
            }
            get
            {
                return picStatusWord;
            }
        }

        /// <summary>
        /// Derived from PicStatusWord and set only when that word changes.
        /// </summary>
        public bool VhpdPhasesOk_Display
        {
            set
            {
                vhpdPhasesOk_Display = value;
                OnPropertyChanged("VhpdPhasesOk_Display");
            }
            get
            {
                return vhpdPhasesOk_Display;
            }
        }

        /// <summary>
        /// Set true in the constructor when pic_statusWord exists; nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool VhpdPhases_Flag
        {
            set
            {
                vhpdPhases_Flag = value;
                OnPropertyChanged("VhpdPhases_Flag");
            }
            get
            {
                return vhpdPhases_Flag;
            }
        }

        public Byte EnableEnergyManagerMask
        {
            set
            {
                enableEnergyManagerMask = value;
                // Bit 0 controls the motor-power entry and bit 1 the recovery-power entry, and all
                // other bits are ignored: 0x01 keeps MotorPower in propertyMap and removes
                // RecoveryPower, while 0x03 keeps both.
                IsMotorPowerActive_Flag = ((enableEnergyManagerMask & 0x01) > 0x00);
                IsRecoveryPowerActive_Flag = ((enableEnergyManagerMask & 0x02) > 0x00);
                OnPropertyChanged("EnableEnergyManagerMask");
            }
            get
            {
                return enableEnergyManagerMask;
            }
        }

        /// <summary>
        /// Mandatory readings are paired first, then the ones gated on configuration or on objects
        /// found in axis.OD; when an object is missing, its property is simply left unpaired.
        /// </summary>
        public MonitorViewModel(DriveAxis axis):base(axis)
        {
            ViewModelName = "Monitor";

            AddProperty("DriveStatus", "statusWord");
            AddProperty("SpeedReference", "velocityDemandValue");
            AddProperty("MotorSpeed", "velSensorActualValue");
            AddProperty("DCBus", "dcLinkVoltage");
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");

            // Only the DI2020 configuration pairs BoardTemperature; for the others, MaxTemperature
            // compares against whatever BoardTemperature holds.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
            {
                AddProperty("BoardTemperature", "boardTemperature");
            }
            AddProperty("ActualPosition", "positionActualValue");
            AddProperty("FollowingError", "follErrorActualValue");
            AddProperty("MeasuredIq", "current_Iq");
            AddProperty("MeasuredId", "current_Id");            
            AddProperty("IOStatus", "digitalIOStatus");
            AddProperty("MotorTemperature", "motorTemperature");
            AddProperty("MotorSensorType", "motorSensorType");

            if (axis.OD.findObject("lm_homing_done") != null)
            {
                AddProperty("IsLinearPositionStatusVisible", "lm_homing_done");
            }

            if (axis.OD.findObject("strokeEndLimitStatus") != null)
            {
                AddProperty("PositionStatus", "strokeEndLimitStatus");
            }
            // Both power readings are paired up front; a write to EnableEnergyManagerMask then
            // removes any whose bit is clear.
            if (axis.OD.findObject("enableEnergyManagerMask") != null)
            {
                AddProperty("MotorPower", "actualMotorPower");
                AddProperty("RecoveryPower", "actualRecoveryPower");
                AddProperty("EnableEnergyManagerMask", "enableEnergyManagerMask");
            }
            if (axis.OD.findObject("pic_statusWord") != null)
            {
                VhpdPhases_Flag = true;
                AddProperty("PicStatusWord", "pic_statusWord");
            }

            // Requires DR2020 at version 2.0.0 or later; the flag is set once here, and IOStatus
            // reads it on every write to choose the output bit positions.
            if (Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 && Axis.SWVersion >= new SoftwareVersion(2, 0, 0))
            {
                IsNewDR2020 = true;
            }
            else
            {
                IsNewDR2020 = false;
            }
        }

        /// <summary>
        /// Raises its own notification, but the IOStatus flags already set are not recomputed when
        /// this changes.
        /// </summary>
        public bool IsNewDR2020
        {
            get { return isNewDR2020; }
            set
            {
                isNewDR2020 = value;
                OnPropertyChanged("IsNewDR2020");
            }
        }

        public bool Input01IsHigh
        {
            get { return input01IsHigh; }
            set
            {
                input01IsHigh = value;
                OnPropertyChanged("Input01IsHigh");
            }
        }

        public bool Input02IsHigh
        {
            get { return input02IsHigh; }
            set
            {
                input02IsHigh = value;
                OnPropertyChanged("Input02IsHigh");
            }
        }

        public bool Output01IsHigh
        {
            get { return output01IsHigh; }
            set
            {
                output01IsHigh = value;
                OnPropertyChanged("Output01IsHigh");
            }
        }

        public bool Output02IsHigh
        {
            get { return output02IsHigh; }
            set
            {
                output02IsHigh = value;
                OnPropertyChanged("Output02IsHigh");
            }
        }

        public bool Output03IsHigh
        {
            get { return output03IsHigh; }
            set
            {
                output03IsHigh = value;
                OnPropertyChanged("Output03IsHigh");
            }
        }

        public bool STOIsHigh
        {
            get { return sTOIsHigh; }
            set
            {
                sTOIsHigh = value;
                OnPropertyChanged("STOIsHigh");
            }
        }

        public bool IsDriveOK
        {
            get { return isDriveOK; }
            set
            {
                isDriveOK = value;
                OnPropertyChanged("IsDriveOK");
            }
        }

        public bool IOAIsHigh
        {
            get { return iOAIsHigh; }
            set
            {
                iOAIsHigh = value;
                OnPropertyChanged("IOAIsHigh");
            }
        }

        public bool IOBIsHigh
        {
            get { return iOBIsHigh; }
            set
            {
                iOBIsHigh = value;
                OnPropertyChanged("IOBIsHigh");
            }
        }

        public bool IOCIsHigh
        {
            get { return iOCIsHigh; }
            set
            {
                iOCIsHigh = value;
                OnPropertyChanged("IOCIsHigh");
            }
        }
        public ushort IOStatus
        {
            get {
                    return iOStatus;
                }
            set
            {
                // Bits 0 and 1 are the inputs, bit 2 is STO and bits 4–6 are IOA to IOC; bits 3,
                // 7, 11 and 12 are never read. For example, 0x0405 sets Input01IsHigh, STOIsHigh
                // and IsDriveOK and clears the other flags written here.
                iOStatus = value;
                Input01IsHigh = ((iOStatus & (0x0001 << 0)) > 0);
                Input02IsHigh = ((iOStatus & (0x0001 << 1)) > 0);
                STOIsHigh = ((iOStatus & (0x0001 << 2)) > 0);
                IOAIsHigh = ((iOStatus & (0x0001 << 4)) > 0);
                IOBIsHigh = ((iOStatus & (0x0001 << 5)) > 0);
                IOCIsHigh = ((iOStatus & (0x0001 << 6)) > 0);
                // The newer DR2020 layout reports three outputs in bits 13–15, while the older
                // layout reports two in bits 8 and 9; on the older path Output03IsHigh is not
                // written, so it keeps its last value.
                if (IsNewDR2020)
                {
                    Output01IsHigh = ((iOStatus & (0x0001 << 13)) > 0);
                    Output02IsHigh = ((iOStatus & (0x0001 << 14)) > 0);
                    Output03IsHigh = ((iOStatus & (0x0001 << 15)) > 0);
                }
                else
                {
                    Output01IsHigh = ((iOStatus & (0x0001 << 8)) > 0);
                    Output02IsHigh = ((iOStatus & (0x0001 << 9)) > 0);
                }
                // Drive OK is bit 10 in both layouts, which is why it sits outside the branch;
                // each flag setter notifies on its own, so one write raises ten flag notifications
                // (nine on the older layout) before IOStatus itself.
                IsDriveOK = ((iOStatus & (0x0001 << 10)) > 0);
                OnPropertyChanged("IOStatus");
            }
        }
    }
}
