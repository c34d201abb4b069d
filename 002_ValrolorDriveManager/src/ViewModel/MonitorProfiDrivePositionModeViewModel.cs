/*
 * Mirrors live readings of one drive axis onto bindable properties for a monitor that covers
 * status, speed, position, following error, currents, temperatures, power and digital I/O. The
 * constructor maps each property to a drive object through AddProperty. Optional objects are
 * mapped only when axis.OD.findObject finds them, and the same checks, plus the software
 * configuration and version, set isProfiDrivePositionModeAvailable and IsNewDR2020. Setters then
 * convert what arrives: speeds and positions are scaled through FactorGroup and rounded, and the
 * status word is spread over sixteen bit properties. IOStatus is decoded with a layout chosen by
 * IsNewDR2020, and EnableEnergyManagerMask adds or removes the power mappings at run time.
 * FollowingError reads the encoderIncs and feed fields, so its result depends on what those hold
 * when it is written.
 */
using System;
using System.Collections.Generic;
using log4net;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel
{
    internal class MonitorProfiDrivePositionModeViewModel : AbstractViewModel
    {
        #region Costanti
        /// <summary>
        /// Applied to DriveStatus only; the sixteen bit properties are taken from the unmasked
        /// word.
        /// </summary>
        private const UInt16 FSM_MASK = 0x6F;
        #endregion

        #region Attributi
        private Cia402State driveState;
        private ProfiDrivePositionModeState profiDrivePModeState;
        private float speedReference;
        private double motorSpeed;
        private uint dCBus;
        private bool activeSTO;
        private float heatsinkTemperature;
        private float boardTemperature;
        private float maxTemperature;

        private float actualPosition;

        private UInt32 encoderIncs;
        private UInt32 feed;
        private float followingError;
        private float torqueCalc;
        private float measuredIq;
        private float measuredId;
        private UInt16 isLinearPositionStatusVisible;
        private StrokePositionStatusEnum positionStatus;

        private float motorPower;
        private float recoveryPower;

        /// <summary>
        /// These two flags follow bits 0 and 1 of EnableEnergyManagerMask, and their setters keep
        /// the power mappings in step with them.
        /// </summary>
        private bool isRecoveryPowerActive_Flag;
        private bool isMotorPowerActive_Flag;

        private Byte enableEnergyManagerMask;

        /// <summary>
        /// Set once in the constructor from whether pdpm_state exists; IsProfiDrivePositionMode
        /// combines it with ModesOfOperation.
        /// </summary>
        private bool isProfiDrivePositionModeAvailable;


        /// <summary>
        /// Modalita' di funzionamento del drive
        /// </summary>
        private SByte modesOfOperation = 9;

        /// <summary>
        /// Selects which bits IOStatus reads as outputs; decided in the constructor from
        /// configuration and software version.
        /// </summary>
        private bool isNewDR2020;

        private bool input01IsHigh;
        private bool input02IsHigh;
        //
        private bool output01IsHigh;
        private bool output02IsHigh;
        private bool output03IsHigh;
        private bool sTOIsHigh;
        private bool isDriveOK;
        //
        private bool iOAIsHigh;
        private bool iOBIsHigh;
        private bool iOCIsHigh;
        //
        private ushort iOStatus;



        /// <summary>
        /// All sixteen bit fields are written from the full incoming word by the DriveStatus
        /// setter.
        /// </summary>
        private bool statusWord_bit0;   // ready to switch on
        private bool statusWord_bit1;   // switched on
        private bool statusWord_bit2;
        private bool statusWord_bit3;
        private bool statusWord_bit4;
        private bool statusWord_bit5;   // in legenda comunicazione per questo bit viene utilizzata la nomenclatura "quick stop"
        private bool statusWord_bit6;
        private bool statusWord_bit7;
        private bool statusWord_bit8;
        private bool statusWord_bit9;
        private bool statusWord_bit10;
        private bool statusWord_bit11;
        private bool statusWord_bit12;
        private bool statusWord_bit13;
        private bool statusWord_bit14;
        private bool statusWord_bit15;
        #endregion



        #region Proprieta'
        public FactorGroup FactorGroup
        {
            // Read through dataService.Axis on every call, so each conversion uses the factors current when
            // the raw value arrives. Values already stored are not rescaled if the factors change
            // later.
            get { return this.dataService.Axis.FactorGroup; }
        }
        public Cia402State DriveStatus
        {
            get { return driveState; }
            set
            {
                // For a status word of 0x0237 the stored state is 0x27, while the bit properties
                // below report bits 0, 1, 2, 4, 5 and 9 as true.
                driveState = (Cia402State)((UInt16)value & FSM_MASK);
                // Each bit setter already raises its own change; the list after DriveStatus raises
                // every bit name again once DriveStatus itself has been raised.
                this.StatusWord_bit0 = (( (ushort)value & 0x01)!=0);
                this.StatusWord_bit1 = (((ushort)value &0x02)!=0);
                this.StatusWord_bit2 = (((ushort)value &0x04)!=0);
                this.StatusWord_bit3 = (((ushort)value &0x08)!=0);
                this.StatusWord_bit4 = (((ushort)value &0x10)!=0);
                this.StatusWord_bit5 = (((ushort)value &0x20)!=0);
                this.StatusWord_bit6 = (((ushort)value &0x40)!=0);
                this.StatusWord_bit7 = (((ushort)value &0x80)!=0);
                this.StatusWord_bit8 = (((ushort)value &0x100)!=0);
                this.StatusWord_bit9 = (((ushort)value & 0x200)!=0);
                this.StatusWord_bit10= (((ushort)value &0x400)!=0);
                this.StatusWord_bit11 = (((ushort)value &0x800)!=0);
                this.StatusWord_bit12 = (((ushort)value &0x1000)!=0);
                this.StatusWord_bit13 = (((ushort)value &0x2000)!=0);
                this.StatusWord_bit14 = (((ushort)value &0x4000)!=0);
                this.StatusWord_bit15 = (((ushort)value &0x8000) != 0);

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
        public ProfiDrivePositionModeState ProfiDrivePModeState
        {
            get { return profiDrivePModeState; }
            set
            {
                profiDrivePModeState = value;
                OnPropertyChanged("ProfiDrivePModeState");
            }
        }
        public float SpeedReference
        {
            get { return speedReference; }
            set
            {
                // Raw velocity times VelocityIncs2User_trdVel, rounded to two decimals. With a
                // factor of 0.06, a raw 1234 gives 74.04. Math.Round with no mode rounds exact
                // midpoints to the even digit.
                this.speedReference = (float)Math.Round(value * FactorGroup.VelocityIncs2User_trdVel,2);
                OnPropertyChanged("SpeedReference");
            }

        }
        public double MotorSpeed
        {
            get { return motorSpeed; }
            set
            {
                // Same conversion as SpeedReference, kept as double, so there is no narrowing to
                // float after rounding.
                this.motorSpeed = Math.Round(value * FactorGroup.VelocityIncs2User_trdVel, 2);
                OnPropertyChanged("MotorSpeed");
            }

        }
        public uint DCBus
        {
            get { return dCBus; }
            set
            {
                // Integer division truncates: a raw 48,500 is stored as 48.
                dCBus = value / 1000;
                OnPropertyChanged("DCBus");
            }
        }
        public bool ActiveSTO
        {
            get { return activeSTO; }
            set
            {
                activeSTO = value;
                OnPropertyChanged("ActiveSTO");
            }
        }
        public float HeatsinkTemperature
        {
            get { return heatsinkTemperature; }
            set
            {
                heatsinkTemperature = value;
                OnPropertyChanged("HeatsinkTemperature");
                // MaxTemperature is computed from both temperatures, so each temperature setter
                // also raises it for bindings to read again.
                OnPropertyChanged("MaxTemperature");
            }
        }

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


        public float MaxTemperature
        {
            get 
            {


                // Recomputed on every read from the two properties; the larger one wins and a tie
                // returns the heatsink value. BoardTemperature is mapped only on DI2020.
                if (this.BoardTemperature > this.HeatsinkTemperature)
                {

                    return BoardTemperature;
                }
                else
                {

                    return HeatsinkTemperature;
                }


            }
            set { maxTemperature = value; OnPropertyChanged("MaxTemperature"); }

        }


        public float ActualPosition
        {
            get { return actualPosition; }
            set
            {
                // Raw position times PositionIncs2User_itf, rounded to two decimals; a raw 20000
                // with a factor of 0.001 gives 20.00.
                actualPosition = (float)Math.Round(value * FactorGroup.PositionIncs2User_itf, 2);
                OnPropertyChanged("ActualPosition");
            }
        }


        public UInt32 EncoderIncs
        {
            get { return encoderIncs; }
            set
            {
                encoderIncs = value;
                OnPropertyChanged("EncoderIncs");
            }
        }
        public UInt32 Feed
        {
            get { return feed; }
            set
            {
                feed = value;
                OnPropertyChanged("Feed");
            }
        }
        public float FollowingError
        {
            get { return followingError; }
            set
            {
                // The raw error is first turned into lead-screw travel, value divided by
                // encoderIncs and multiplied by feed, then scaled by PositionIncs2User_itf and
                // rounded. With value 500, encoderIncs 10000 and feed 5, the intermediate is 0.25
                // before scaling. When encoderIncs is 0 the division is skipped and the stored
                // error is 0.
                double leadScrew_rev = 0;
                if (this.encoderIncs != 0)
                {
                    leadScrew_rev =  ((double)value / (double)this.encoderIncs) * feed;
                }
                // Writing EncoderIncs or Feed afterwards does not recompute this value; only the
                // next FollowingError write does.
                followingError = (float)Math.Round((leadScrew_rev * this.FactorGroup.PositionIncs2User_itf), 2);
                OnPropertyChanged("FollowingError");
            }
        }
        public float TorqueCalc
        {
            get { return torqueCalc; }
            set
            {
                // Rounding only; no unit factor is applied to the torque.
                torqueCalc = (float)Math.Round((double)value, 2);
                OnPropertyChanged("TorqueCalc");
            }
        }
        public double MeasuredIq
        {
            // The setter keeps the raw value and the getter divides by √2 and rounds to three
            // decimals on each read, so writing 10 reads back as 7.071.
            get { return Math.Round( measuredIq / Math.Sqrt(2),3); }
            
            set
            {
                measuredIq = (float)value;
                OnPropertyChanged("MeasuredIq");
            }
        }

        public double MeasuredId
        {
            // Same as MeasuredIq: raw value stored, divided by √2 and rounded to three decimals on
            // read.
            get { return Math.Round( measuredId / Math.Sqrt(2),3); }
            set
            {
                measuredId = (float)value;
                OnPropertyChanged("MeasuredId");
            }
        }
        public UInt16 IsLinearPositionStatusVisible
        {
            get { return isLinearPositionStatusVisible; }
            set
            {
                isLinearPositionStatusVisible = value;
                OnPropertyChanged("IsLinearPositionStatusVisible");
            }
        }
        public StrokePositionStatusEnum PositionStatus
        {
            get { return positionStatus; }
            set
            {
                positionStatus = (StrokePositionStatusEnum)((UInt16)value);
                OnPropertyChanged("PositionStatus");
            }
        }
        public float MotorPower
        {
            get { return motorPower; }
            set
            {
                motorPower = value;
                OnPropertyChanged("MotorPower");
            }
        }
        public float RecoveryPower
        {
            get { return recoveryPower; }
            set
            {
                recoveryPower = value;
                OnPropertyChanged("RecoveryPower");
            }

        }



        public bool IsRecoveryPowerActive_Flag
        {
            get { return isRecoveryPowerActive_Flag; }
            set
            {
                // RecoveryPower is added to the property map when the flag turns on and removed
                // when it turns off. The ContainsKey checks mean that writing the same value again
                // leaves the map as it is.
                if (value == true)
                {
                    if (this.propertyMap.ContainsKey("RecoveryPower") == false)
                    {
                        this.AddProperty("RecoveryPower", "actualRecoveryPower");

                    }
                }
                else
                {
                    if (this.propertyMap.ContainsKey("RecoveryPower") == true)
                    {
                        this.propertyMap.Remove("RecoveryPower");

                    }
                }

                // The field changes only after the map is updated, so a handler on this flag sees
                // the mapping already in its new state.
                isRecoveryPowerActive_Flag = value;
                OnPropertyChanged("IsRecoveryPowerActive_Flag");

            }


        }

        public bool IsMotorPowerActive_Flag
        {
            get { return isMotorPowerActive_Flag; }
            set
            {
                // Same add-or-remove pattern as IsRecoveryPowerActive_Flag, for MotorPower and
                // actualMotorPower.
                if (value == true)
                {
                    if (this.propertyMap.ContainsKey("MotorPower") == false)
                    {
                        this.AddProperty("MotorPower", "actualMotorPower");

                    }
                }
                else
                {
                    if (this.propertyMap.ContainsKey("MotorPower") == true)
                    {
                        this.propertyMap.Remove("MotorPower");

                    }
                }
                isMotorPowerActive_Flag = value;
                OnPropertyChanged("IsMotorPowerActive_Flag");

            }

        }

        public byte EnableEnergyManagerMask
        {
            get { return enableEnergyManagerMask; }
            set
            {
                this.enableEnergyManagerMask = value;
                // Bit 0 drives the motor-power mapping and bit 1 the recovery-power mapping. For a
                // mask of 0x02, MotorPower is removed from the map and RecoveryPower kept; no
                // other bits are decoded.
                this.IsMotorPowerActive_Flag = ((this.EnableEnergyManagerMask & 0x01) != 0);
                this.IsRecoveryPowerActive_Flag = ((this.EnableEnergyManagerMask & 0x02) != 0);
                OnPropertyChanged("EnableEnergyManagerMask"); }
        }



        public SByte ModesOfOperation
        {
            get { return modesOfOperation; }
            set 
            { 
                this.modesOfOperation = value;
                OnPropertyChanged("ModesOfOperation");
                // IsProfiDrivePositionMode has no setter and is derived from ModesOfOperation, so
                // it is raised here to make bindings read it again.
                OnPropertyChanged("IsProfiDrivePositionMode");
            }
        }

        public Boolean IsProfiDrivePositionMode
        {
            // True only when pdpm_state was found and the mode equals -55. The initial value of 9
            // keeps this false until a mode is received.
            get { return (this.isProfiDrivePositionModeAvailable && this.ModesOfOperation == -55); }
        }

        public bool IsNewDR2020
        {
            get { return isNewDR2020; }
            set { isNewDR2020 = value; OnPropertyChanged("IsNewDR2020"); }
        }

        public MonitorProfiDrivePositionModeViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Monitor";

            // These mappings are made for every drive; the ones further down depend on
            // configuration or on objects present in axis.OD.
            AddProperty("DriveStatus", "statusWord");
            AddProperty("SpeedReference", "velocityDemandValue");
            
            AddProperty("MotorSpeed", "velSensorActualValue");
            AddProperty("DCBus", "dcLinkVoltage");
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");
            // BoardTemperature is mapped only on DI2020; on other configurations MaxTemperature
            // compares the heatsink reading with an unmapped board value.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
            {
                AddProperty("BoardTemperature", "boardTemperature");
            }

            AddProperty("ActualPosition", "positionActualValue");
            AddProperty("FollowingError", "follErrorActualValue");
            //
            AddProperty("MeasuredIq", "current_Iq");
            AddProperty("MeasuredId", "current_Id");

            // DR2020 new --> FSW2.0.0
            AddProperty("IOStatus", "digitalIOStatus");


            // Mapped so FollowingError has the divisor and multiplier it reads from the fields.
            AddProperty("EncoderIncs", "encoderIncrements");
            AddProperty("Feed", "feed");

            // Each optional object is mapped only if findObject returns it; otherwise the matching
            // property keeps its default.
            if (axis.OD.findObject("lm_homing_done") != null)
            {
                AddProperty("IsLinearPositionStatusVisible", "lm_homing_done");
            }
            if (axis.OD.findObject("strokeEndLimitStatus") != null)
            {
                AddProperty("PositionStatus", "strokeEndLimitStatus");

            }
            // Both power readings are mapped up front whenever the mask object exists. Writing
            // EnableEnergyManagerMask then removes those whose bit is clear.
            if (axis.OD.findObject("enableEnergyManagerMask") != null)
            {
                AddProperty("MotorPower", "actualMotorPower");
                AddProperty("RecoveryPower", "actualRecoveryPower");
                AddProperty("EnableEnergyManagerMask", "enableEnergyManagerMask");

            }
            if (axis.OD.findObject("pdpm_state") != null)
            {//Se il drive ha il ProfiDrive_position_mode
                // ModesOfOperation is mapped only in this branch, so without pdpm_state it stays
                // at its initial value.
                AddProperty("ModesOfOperation", "modesOfOperation");
                isProfiDrivePositionModeAvailable = true;
                AddProperty("ProfiDrivePModeState", "pdpm_state");

            }
            else
            {
                isProfiDrivePositionModeAvailable = false;

            }

            // IsNewDR2020 is true only for DR2020 at software version 2.0.0 or later; earlier
            // DR2020 versions and every other configuration use the older output layout.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.DR2020)
            {
                if (axis.SWVersion >= new SoftwareVersion(2,0,0))
                {
                    this.IsNewDR2020 = true;
                }
                else
                {
                    this.IsNewDR2020 = false;
                }
            }
            else
                this.IsNewDR2020 = false;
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
            get { return iOStatus; }
            set
            {
                // Inputs, STO and the IO flags use the same bits in both layouts; only the output
                // bits differ.
                this.iOStatus = value;
                this.Input01IsHigh = ((this.iOStatus & 0x01) != 0);
                this.Input02IsHigh = ((this.iOStatus & 0x02) != 0);

                this.STOIsHigh = ((this.iOStatus & 0x04) != 0);

                this.IOAIsHigh = ((this.iOStatus & 0x10) != 0);
                this.IOBIsHigh = ((this.iOStatus & 0x20) != 0);
                this.IOCIsHigh = ((this.iOStatus & 0x40) != 0);

                // The new layout reads outputs from bits 13, 14 and 15. For 0x6401 this gives
                // Input01IsHigh, Output01IsHigh, Output02IsHigh and IsDriveOK true and
                // Output03IsHigh false.
                if (this.IsNewDR2020)
                {
                    this.Output01IsHigh = ((this.iOStatus & 0x2000) != 0);
                    this.Output02IsHigh = ((this.iOStatus & 0x4000) != 0);
                    this.Output03IsHigh = ((this.iOStatus & 0x8000) != 0);

                }
                else
                {
                    // The older layout reads only two outputs, from bits 8 and 9. Output03IsHigh
                    // is not written here and keeps its last value.
                    this.Output01IsHigh = ((this.iOStatus & 0x100) != 0);
                    this.Output02IsHigh = ((this.iOStatus & 0x200) != 0);
                }
                // Bit 10 is read as IsDriveOK in both layouts.
                this.IsDriveOK = ((this.iOStatus & 0x400) != 0);

                this.OnPropertyChanged("IOStatus");
            }
        }
        /// <summary>
        /// Bit properties are normally written by the DriveStatus setter; each setter here also
        /// raises its own change.
        /// </summary>
        public bool StatusWord_bit0
        {
            get { return statusWord_bit0; }
            set
            {
                statusWord_bit0 = value;
                OnPropertyChanged("StatusWord_bit0");
            }
        }
        public bool StatusWord_bit1
        {
            get { return statusWord_bit1; }
            set
            {
                statusWord_bit1 = value;
                OnPropertyChanged("StatusWord_bit1");
            }

        }
        public bool StatusWord_bit2
        {
            get { return statusWord_bit2; }
            set
            {
                statusWord_bit2 = value;
                OnPropertyChanged("StatusWord_bit2");
            }

        }
        public bool StatusWord_bit3
        {
            get { return statusWord_bit3; }
            set
            {
                statusWord_bit3 = value;
                OnPropertyChanged("StatusWord_bit3");
            }

        }
        public bool StatusWord_bit4
        {
            get { return statusWord_bit4; }
            set
            {
                statusWord_bit4 = value;
                OnPropertyChanged("StatusWord_bit4");
            }

        }
        public bool StatusWord_bit5
        {
            get { return statusWord_bit5; }
            set
            {
                statusWord_bit5 = value;
                OnPropertyChanged("StatusWord_bit5");
            }

        }
        public bool StatusWord_bit6
        {
            get { return statusWord_bit6; }
            set
            {
                statusWord_bit6 = value;
                OnPropertyChanged("StatusWord_bit6");
            }

        }
        public bool StatusWord_bit7
        {
            get { return statusWord_bit7; }
            set
            {
                statusWord_bit7 = value;
                OnPropertyChanged("StatusWord_bit7");
            }

        }
        public bool StatusWord_bit8
        {
            get { return statusWord_bit8; }
            set
            {
                statusWord_bit8 = value;
                OnPropertyChanged("StatusWord_bit8");
            }

        }
        public bool StatusWord_bit9
        {
            get { return statusWord_bit9; }
            set
            {
                statusWord_bit9 = value;
                OnPropertyChanged("StatusWord_bit9");
            }

        }
        public bool StatusWord_bit10
        {
            get { return statusWord_bit10; }
            set
            {
                statusWord_bit10 = value;
                OnPropertyChanged("StatusWord_bit10");
            }

        }
        public bool StatusWord_bit11
        {
            get { return statusWord_bit11; }
            set
            {
                statusWord_bit11 = value;
                OnPropertyChanged("StatusWord_bit11");
            }

        }
        public bool StatusWord_bit12
        {
            get { return statusWord_bit12; }
            set
            {
                statusWord_bit12 = value;
                OnPropertyChanged("StatusWord_bit12");
            }

        }
        public bool StatusWord_bit13
        {
            get { return statusWord_bit13; }
            set
            {
                statusWord_bit13 = value;
                OnPropertyChanged("StatusWord_bit13");
            }

        }
        public bool StatusWord_bit14
        {
            get { return statusWord_bit14; }
            set
            {
                statusWord_bit14 = value;
                OnPropertyChanged("StatusWord_bit14");
            }

        }
        public bool StatusWord_bit15
        {
            get { return statusWord_bit15; }
            set
            {
                statusWord_bit15 = value;
                OnPropertyChanged("StatusWord_bit15");
            }

        }
        #endregion

    }
}
