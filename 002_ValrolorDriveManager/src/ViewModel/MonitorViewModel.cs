/*
 * Converts raw drive-object values into display values for a servo axis monitor and splits packed
 * status words into separate flags. The constructor pairs each view-model property with a drive
 * object name through AddProperty, and adds the optional entries only when findObject finds the
 * object. Setters then scale, round or mask the incoming raw value using the axis's FactorGroup
 * and raise change notifications. Some setters update other properties: the I/O word sets the
 * input and output flags, the energy-manager mask adds or removes the power entries, and the PIC
 * status word sets the phases-OK display. IsNewDR2020 is fixed in the constructor and chooses
 * which bits IOStatus reads as outputs.
 */
using System;
using System.Collections.Generic;
using System.Timers;

using System.Windows;
using log4net;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel {
    class MonitorViewModel : AbstractViewModel {
        /// <summary>
        /// Decimal 111 is binary 0110_1111: bits 0-3, 5 and 6 survive the mask, while bit 4 and
        /// every bit from 7 up are cleared.
        /// </summary>
        private const ushort FSM_MASK = 111;
        private Cia402State driveState;

        /// <summary>
        /// Read again on every conversion, so each incoming value uses the factors in effect at
        /// that moment; the axis must be a DriveAxis, since otherwise the as cast yields null and
        /// the property access throws.
        /// </summary>
        public FactorGroup FactorGroup {
            get {
                return (dataService.Axis as DriveAxis).FactorGroup;
            }
        }

        public Cia402State DriveStatus {
            get {
                return this.driveState;
            }
            set {
                // only first 7 states defined in the standard plus manufacturer specific states
                this.driveState = (Cia402State)unchecked((ushort)value & MonitorViewModel.FSM_MASK);
                OnPropertyChanged("DriveStatus");
            }
        }

        private float speedReference;
        public float SpeedReference {
            get {
                return this.speedReference;
            }
            set {
                // Raw increments are multiplied by the velocity factor and rounded to two
                // decimals; with a factor of 0.001, a raw 123456 becomes 123.456 and then 123.46.
                // The float cast happens after rounding.
                this.speedReference = (float)Math.Round(value * this.FactorGroup.VelocityIncs2User_trdVel, 2);
                OnPropertyChanged("SpeedReference");
            }
        }

        private double motorSpeed;
        public double MotorSpeed {
            get {
                return this.motorSpeed;
            }
            set {
                // Uses the same factor and rounding as SpeedReference but keeps the result as
                // double.
                this.motorSpeed = Math.Round(value * this.FactorGroup.VelocityIncs2User_trdVel, 2);
                OnPropertyChanged("MotorSpeed");
            }
        }

        private uint dCBus;
        public uint DCBus {
            get {
                return this.dCBus;
            }
            set {
                // Integer division drops the remainder, so 565999 becomes 565 and any value below
                // 1000 shows as 0.
                this.dCBus = value / 1000;
                OnPropertyChanged("DCBus");
            }
        }

        private bool activeSTO;
        public bool ActiveSTO {
            get {
                return this.activeSTO;
            }
            set {
                this.activeSTO = value;
                OnPropertyChanged("ActiveSTO");
            }
        }

        private float heatsinkTemperature;
        public float HeatsinkTemperature {
            get {
                return this.heatsinkTemperature;
            }
            set {
                this.heatsinkTemperature = value;
                OnPropertyChanged("HeatsinkTemperature");
                // MaxTemperature is computed rather than assigned here, so both temperature
                // setters must raise its notification for bindings to refresh.
                OnPropertyChanged("MaxTemperature");
            }
        }

        private float motorTemperature;
        public float MotorTemperature {
            get {
                return this.motorTemperature;
            }
            set {
                this.motorTemperature = value;
                OnPropertyChanged("MotorTemperature");
            }
        }


        private ushort motorSensorType;
        public ushort MotorSensorType {
            get {
                return this.motorSensorType;
            }
            set {
                this.motorSensorType = value;
                // Sensor types 0 and 2 turn the motor temperature display off; any other value,
                // including an unknown code, turns it on. The flag is updated before
                // MotorSensorType is announced.
                if (this.motorSensorType != 0 && this.motorSensorType != 2)
                    IsMotorTemperaturePresent = true;
                else
                    IsMotorTemperaturePresent = false;
                OnPropertyChanged("MotorSensorType");
            }
        }

        private bool isMotorTemperaturePresent;
        public bool IsMotorTemperaturePresent {
            get {
                return this.isMotorTemperaturePresent;
            }
            set {
                this.isMotorTemperaturePresent = value;
                OnPropertyChanged("IsMotorTemperaturePresent");
            }
        }

        private float boardTemperature;
        public float BoardTemperature {
            get {
                return this.boardTemperature;
            }
            set {
                this.boardTemperature = value;
                OnPropertyChanged("BoardTemperature");
                OnPropertyChanged("MaxTemperature");
            }
        }

        private float maxTemperature;
        public float MaxTemperature {
            get {
                // Computed from the two temperatures on each read, without using the
                // maxTemperature field; board 45.5 and heatsink 52 give 52. While BoardTemperature
                // is never assigned it stays 0, so any heatsink value above 0 wins.
                return (BoardTemperature > HeatsinkTemperature) ? BoardTemperature : HeatsinkTemperature;
            } set {
                this.maxTemperature = value;
                OnPropertyChanged("MaxTemperature");
            }
        }

        private float actualPosition;
        public float ActualPosition {
            get {
                return this.actualPosition;
            }
            set {
                // Position increments use the interface position factor with two-decimal rounding;
                // FollowingError applies the same factor, so both are shown in the same units.
                this.actualPosition = (float)Math.Round(value * this.FactorGroup.PositionIncs2User_itf, 2);
                OnPropertyChanged("ActualPosition");
            }
        }

        private float followingError;
        public float FollowingError {
            get {
                return this.followingError;
            }
            set {
                this.followingError = (float)Math.Round(value * this.FactorGroup.PositionIncs2User_itf, 2);
                OnPropertyChanged("FollowingError");
            }
        }

        private float torqueCalc;
        public float TorqueCalc {
            get {
                return this.torqueCalc;
            }
            set {
                // Only rounds; no factor applies, and the constructor maps no drive object to this
                // property.
                this.torqueCalc = (float)Math.Round(value, 2);
                OnPropertyChanged("TorqueCalc");
            }
        }

        private float measuredIq;
        public double MeasuredIq {
            get {
                // The raw value is stored as it arrives, and the 1/√2 scaling runs on each read: a
                // stored 10 reads as 7.071. MeasuredId follows the same rule.
                return Math.Round(measuredIq / Math.Sqrt(2), 3);
            }
            set {
                this.measuredIq = (float)value;
                OnPropertyChanged("MeasuredIq");
            }
        }

        private float measuredId;
        public double MeasuredId {
            get {
                return Math.Round(measuredId / Math.Sqrt(2), 3);
            }
            set {
                this.measuredId = (float)value;
                OnPropertyChanged("MeasuredId");
            }
        }

        private ushort isLinearPositionStatusVisible;
        public ushort IsLinearPositionStatusVisible {
            get {
                return this.isLinearPositionStatusVisible;
            } set {
                this.isLinearPositionStatusVisible = value;
                OnPropertyChanged("IsLinearPositionStatusVisible");
            }
        }

       
        private StrokePositionStatusEnum positionStatus;
        public StrokePositionStatusEnum PositionStatus {
            get {
                return this.positionStatus;
            }
            set {
                // Passes through ushort, so only the low 16 bits of the enum's underlying value
                // are kept.
                this.positionStatus = (StrokePositionStatusEnum)unchecked((ushort)value);
                OnPropertyChanged("PositionStatus");
            }
        }

        private float motorPower;
        public float MotorPower {
            get {
                return this.motorPower;
            }
            set {
                this.motorPower = value;
                OnPropertyChanged("MotorPower");
            }
        }

        private float recoveryPower;
        public float RecoveryPower {
            get {
                return this.recoveryPower;
            }
            set {
                this.recoveryPower = value;
                OnPropertyChanged("RecoveryPower");
            }
        }

        private bool isRecoveryPowerActive_Flag;
        public bool IsRecoveryPowerActive_Flag {
            get {
                return this.isRecoveryPowerActive_Flag;
            }
            set {
                // Adds or removes the RecoveryPower entry in propertyMap, which is keyed by the
                // same property name given to AddProperty, so the entry exists only while the flag
                // is true; the ContainsKey checks make repeated true or false assignments
                // harmless.
                if (value) {
                    if (!this.propertyMap.ContainsKey("RecoveryPower")) {
                        AddProperty("RecoveryPower", "actualRecoveryPower");
                    }
                } else {
                    if (this.propertyMap.ContainsKey("RecoveryPower")) {
                        this.propertyMap.Remove("RecoveryPower");
                    }
                }
                this.isRecoveryPowerActive_Flag = value;
                OnPropertyChanged("IsRecoveryPowerActive_Flag");
            }
        }

        private bool isMotorPowerActive_Flag;
        public bool IsMotorPowerActive_Flag {
            get {
                return this.isMotorPowerActive_Flag;
            }
            set {
                // Same pattern as IsRecoveryPowerActive_Flag, applied to the MotorPower entry.
                if (value) {
                    if (!this.propertyMap.ContainsKey("MotorPower")) {
                        AddProperty("MotorPower", "actualMotorPower");
                    }
                } else {
                    if (this.propertyMap.ContainsKey("MotorPower")) {
                        this.propertyMap.Remove("MotorPower");
                    }
                }
                this.isMotorPowerActive_Flag = value;
                OnPropertyChanged("IsMotorPowerActive_Flag");
            }
        }

        private ushort picStatusWord;
        public ushort PicStatusWord {
            get {
                return this.picStatusWord;
            }
            set {
                // Assigning the current value again does nothing and raises no notification;
                // because the field starts at 0, a first value of 0 leaves VhpdPhasesOk_Display
                // false without any event.
                if (value != this.picStatusWord) {
                    this.picStatusWord = value;
                    // Only the exact value 5 counts as phases OK; any other value, including one
                    // with an extra bit such as 7, gives false.
                    VhpdPhasesOk_Display = value == 5u;
                    OnPropertyChanged("PicStatusWord");
                }
            }
        }

        private bool vhpdPhasesOk_Display;
        public bool VhpdPhasesOk_Display {
            get {
                return this.vhpdPhasesOk_Display;
            }
            set {
                this.vhpdPhasesOk_Display = value;
                OnPropertyChanged("VhpdPhasesOk_Display");
            }
        }

        private bool vhpdPhases_Flag;
        public bool VhpdPhases_Flag {
            get {
                return this.vhpdPhases_Flag;
            }
            set {
                this.vhpdPhases_Flag = value;
                OnPropertyChanged("VhpdPhases_Flag");
            }
        }

        private byte enableEnergyManagerMask;
        public byte EnableEnergyManagerMask {
            get {
                return this.enableEnergyManagerMask;
            }
            set {
                this.enableEnergyManagerMask = value;
                // Bit 0 controls motor power and bit 1 recovery power; a mask of 2 removes the
                // MotorPower entry and keeps RecoveryPower, and a mask of 0 removes both entries
                // the constructor added.
                IsMotorPowerActive_Flag = ((this.enableEnergyManagerMask & 1) != 0);
                IsRecoveryPowerActive_Flag = ((this.enableEnergyManagerMask & 2) != 0);
                OnPropertyChanged("EnableEnergyManagerMask");
            }
        }

        public MonitorViewModel(DriveAxis axis) : base(axis) {
            this.ViewModelName = "Monitor";
            // Each call pairs a view-model property name with a drive object name; the property
            // strings must match the property names exactly, because the power flag setters test
            // these same strings in propertyMap.
            AddProperty("DriveStatus", "statusWord");
            AddProperty("SpeedReference", "velocityDemandValue");
            AddProperty("MotorSpeed", "velSensorActualValue");
            AddProperty("DCBus", "dcLinkVoltage");
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");	
            // Board temperature is mapped only for the DI2020 configuration; in other
            // configurations BoardTemperature keeps its default.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020) {
                AddProperty("BoardTemperature", "boardTemperature");
            }
            AddProperty("ActualPosition", "positionActualValue");
            AddProperty("FollowingError", "follErrorActualValue");
            AddProperty("MeasuredIq", "current_Iq");
            AddProperty("MeasuredId", "current_Id");
            AddProperty("IOStatus", "digitalIOStatus");
            AddProperty("MotorTemperature", "motorTemperature");
            AddProperty("MotorSensorType", "motorSensorType");
            // Optional objects are mapped only when findObject returns non-null for that name, so
            // properties tied to absent objects keep their defaults.
            if (axis.OD.findObject("lm_homing_done") != null) {
                AddProperty("IsLinearPositionStatusVisible", "lm_homing_done");
            }
            if (axis.OD.findObject("strokeEndLimitStatus") != null) {
                AddProperty("PositionStatus", "strokeEndLimitStatus");
            }
            if (axis.OD.findObject("enableEnergyManagerMask") != null) {
                // Both power entries start out mapped; the mask value, through the two flag
                // setters, then decides which of them stay.
                AddProperty("MotorPower", "actualMotorPower");
                AddProperty("RecoveryPower", "actualRecoveryPower");
                AddProperty("EnableEnergyManagerMask", "enableEnergyManagerMask");
            }

            if (axis.OD.findObject("pic_statusWord") != null) {
                // Set whenever the drive has a PIC status word, whatever its value.
                VhpdPhases_Flag = true;
                AddProperty("PicStatusWord", "pic_statusWord");
            }

            // True only for the DR2020 configuration at version 02.00.00 or later by
            // SoftwareVersion's >= comparison; it must be set before IOStatus is decoded, because
            // that setter reads it.
            if (Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 && Axis.SWVersion >= new SoftwareVersion(02, 00, 00)) {
                this.IsNewDR2020 = true;
            } else {
                this.IsNewDR2020 = false;
            }
        }

        private bool isNewDR2020;
        public bool IsNewDR2020 {
            get {
                return this.isNewDR2020;
            }
            set {
                this.isNewDR2020 = value;
                OnPropertyChanged("IsNewDR2020");
            }
        }

        private bool input01IsHigh;
        public bool Input01IsHigh {
            get {
                return this.input01IsHigh;
            }
            set {
                this.input01IsHigh = value;
                OnPropertyChanged("Input01IsHigh");
            }
        }

        private bool input02IsHigh;
        public bool Input02IsHigh {
            get {
                return this.input02IsHigh;
            }
            set {
                this.input02IsHigh = value;
                OnPropertyChanged("Input02IsHigh");
            }
        }

        private bool output01IsHigh;
        public bool Output01IsHigh {
            get {
                return this.output01IsHigh;
            }
            set {
                this.output01IsHigh = value;
                OnPropertyChanged("Output01IsHigh");
            }
        }

        private bool output02IsHigh;
        public bool Output02IsHigh {
            get {
                return this.output02IsHigh;
            }
            set {
                this.output02IsHigh = value;
                OnPropertyChanged("Output02IsHigh");
            }
        }

        private bool output03IsHigh;
        public bool Output03IsHigh {
            get {
                return this.output03IsHigh;
            }
            set {
                this.output03IsHigh = value;
                OnPropertyChanged("Output03IsHigh");
            }
        }

        private bool sTOIsHigh;
        public bool STOIsHigh {
            get {
                return this.sTOIsHigh;
            }
            set {
                this.sTOIsHigh = value;
                OnPropertyChanged("STOIsHigh");
            }
        }

        private bool isDriveOK;
        public bool IsDriveOK {
            get {
                return this.isDriveOK;
            }
            set {
                this.isDriveOK = value;
                OnPropertyChanged("IsDriveOK");
            }
        }

        private bool iOAIsHigh;
        public bool IOAIsHigh {
            get {
                return this.iOAIsHigh;
            }
            set {
                this.iOAIsHigh = value;
                OnPropertyChanged("IOAIsHigh");
            }
        }

        private bool iOBIsHigh;
        public bool IOBIsHigh {
            get {
                return this.iOBIsHigh;
            }
            set {
                this.iOBIsHigh = value;
                OnPropertyChanged("IOBIsHigh");
            }
        }

        private bool iOCIsHigh;
        public bool IOCIsHigh {
            get {
                return this.iOCIsHigh;
            }
            set {
                this.iOCIsHigh = value;
                OnPropertyChanged("IOCIsHigh");
            }
        }

        private ushort iOStatus;
        public ushort IOStatus {
            get {
                return this.iOStatus;
            }
            set {
                this.iOStatus = value;

                // Bits 0, 1 and 2 give the two inputs and STO, and bits 4 to 6 give IO A to C;
                // bits 3 and 7 are not decoded.
                Input01IsHigh	= ((this.iOStatus & 0b0000_0001) != 0);
                Input02IsHigh	= ((this.iOStatus & 0b0000_0010) != 0);
                STOIsHigh		= ((this.iOStatus & 0b0000_0100) != 0);
                IOAIsHigh		= ((this.iOStatus & 0b0001_0000) != 0);
                IOBIsHigh		= ((this.iOStatus & 0b0010_0000) != 0);
                IOCIsHigh		= ((this.iOStatus & 0b0100_0000) != 0);

                // The newer DR2020 layout puts three outputs in bits 13-15; the older layout has
                // two outputs in bits 8 and 9 and leaves Output03IsHigh at its last value. For
                // example, 0x2401 in the newer layout sets Input01, DriveOK and Output01 true,
                // while in the older layout both outputs read false.
                if (IsNewDR2020) {
                    Output01IsHigh	= ((this.iOStatus & 0b0010_0000_0000_0000) != 0);
                    Output02IsHigh	= ((this.iOStatus & 0b0100_0000_0000_0000) != 0);
                    Output03IsHigh	= ((this.iOStatus & 0b1000_0000_0000_0000) != 0);
                } else {
                    Output01IsHigh	= ((this.iOStatus & 0b0001_0000_0000) != 0);
                    Output02IsHigh	= ((this.iOStatus & 0b0010_0000_0000) != 0);
                }

                // Bit 10 means drive OK in both layouts.
                IsDriveOK		= ((this.iOStatus & 0b0100_0000_0000) != 0);

                // Raised last, after every derived flag has already sent its own notification.
                OnPropertyChanged("IOStatus");
            }
        }
    }
}
