/*
 * Turns raw drive readings into display values for the general monitor page. The constructor pairs
 * each property with an object-dictionary entry name through AddProperty. Setters convert the raw
 * value with bit masks, scale factors from the axis FactorGroup, division by 1000 or rounding, and
 * then raise PropertyChanged. One status word feeds two properties, and the digital I/O word is
 * split into separate boolean flags. Target power depends on the operating mode and measured
 * velocity held when it is set. OperatingMode is the only property here that is passed on to
 * UpdateObjectDictionary.
 */
using System;
using System.Threading;
using System.Timers;

using Valrolor.DriveManager;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Converter;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using Valrolor.IO;
using Xceed.Wpf.Toolkit;
using Valrolor.DriveManager.View;
using System.Windows.Interactivity;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.ViewModel.Utilities;

namespace Valrolor.DriveManager.ViewModel
{
    class MonitorGenViewModel : AbstractViewModel
    {
        /// <summary>
        /// Read from the data service's axis on every access, so the scaling always follows the
        /// current factor group.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get { return dataService.Axis.FactorGroup; }
        }

        /// <summary>
        /// Keeps bits 0 to 3, 5 and 6 of the CiA 402 status word and clears all other bits.
        /// </summary>
        private const UInt16 FSM_MASK = 0b0000000001101111;
		private Cia402State driveState;
        public Cia402State DriveStatus
        {
            get { return driveState; }

            set
            {
                // Example: a status word of 0x0237 masked with 0x006F gives 0x0027, so the
                // remaining bits do not affect the state comparison.
                driveState = (Cia402State)((UInt16)value & FSM_MASK);

                OnPropertyChanged("DriveStatus");
            }
        }

        /// <summary>
        /// Takes a three-bit field from bits 12 to 14 of the same status word.
        /// </summary>
        private const UInt16 LT_MASK = 0b0111;
        private const UInt16 LT_SHIFT = 12;
        private LTStatus status;
        public LTStatus Status
        {
            get { return status; }
            set
            {
                // Example: 0x5237 shifted right by 12 gives 5, and masking with 7 leaves 5.
                status = (LTStatus)(((UInt16)value >> LT_SHIFT) & LT_MASK);

                OnPropertyChanged("Status");
            }
        }

		private float speedReference;
        public float SpeedReference
        {
            get { return speedReference; }

            set
            {
                // The raw value is multiplied by the velocity factor and rounded to two decimals;
                // with a factor of 0.5, a raw 1235 shows as 617.5.
                speedReference = (float)Math.Round(value * FactorGroup.VelocityIncs2User_trdVel, 2);

                OnPropertyChanged("SpeedReference");
            }
        }

		private Double motorSpeed;
        public double MotorSpeed
        {
            get { return motorSpeed; }

            set
            {
                motorSpeed = Math.Round(value * FactorGroup.VelocityIncs2User_trdVel, 2);

                OnPropertyChanged("MotorSpeed");
            }
        }

        UInt32 dCBus;
        public UInt32 DCBus
        {
            get { return dCBus; }

            set
            {
                // Integer division drops the remainder, so 48750 becomes 48.
                dCBus = value / 1000;

                OnPropertyChanged("DCBus");
            }
        }

        bool activeSTO;
        public bool ActiveSTO 
        {
            get { return activeSTO; }
            set 
            {
                activeSTO = value;

                OnPropertyChanged("ActiveSTO");
            }
        }

        float heatsinkTemperature;
        public float HeatsinkTemperature
        {
            get { return heatsinkTemperature; }

            set
            {
                heatsinkTemperature = value;

                OnPropertyChanged("HeatsinkTemperature");
            }
        }

        float actualPosition;
        public float ActualPosition 
        {
            get { return actualPosition; }

            set
            {
                actualPosition = (float)Math.Round(value * FactorGroup.PositionIncs2User_itf, 2);

                OnPropertyChanged("ActualPosition");
            }
        }

        float powerAvg;
        public double PowerAvg 
        {
            // The setter has already divided by 1000, so the getter only rounds to three decimals.
            get { return Math.Round(powerAvg, 3); }

            set
            {
                powerAvg = (float)(value / 1000);

                OnPropertyChanged("PowerAvg");
            }
        }

        float targetPower;
        public double TargetPower
        {
            get { return Math.Round(targetPower, 3);  }

            set
            {
                // Uses the OperatingMode and MeasuredVelocity values held at this moment. In
                // ValvotoTorqueMode a value of 2000 with a velocity of -3 gives 2 × 3 = 6; in any
                // other mode it gives 2.
                if (OperatingMode != OperatingModeEnum.ValvotoTorqueMode)
                {
                    targetPower = (float)(value / 1000);
                }
                else
                {
                    targetPower = (float)(value / 1000 * Math.Abs(MeasuredVelocity));
                }

                OnPropertyChanged("TargetPower");
            }
        }

        float measuredVelocity;
        public float MeasuredVelocity
        {
            get { return measuredVelocity; }

            set
            {
                measuredVelocity = value;

                OnPropertyChanged("MeasuredVelocity");
            }
        }

        float measuredIq;
        public double MeasuredIq 
        {
            // Stored raw and divided by √2 only when read, so 1.0 shows as 0.707; MeasuredId does
            // the same.
            get { return Math.Round(measuredIq / Math.Sqrt(2), 3); }

            set
            {
                measuredIq = (float)value;

                OnPropertyChanged("MeasuredIq");
            }
        }

        float measuredId;
        public double MeasuredId 
        {
            get { return Math.Round(measuredId / Math.Sqrt(2), 3); }
            
            set
            {
                measuredId = (float)value;

                OnPropertyChanged("MeasuredId");
            }
        }

		OperatingModeEnum operatingMode;
        public OperatingModeEnum OperatingMode
        {
            get { return operatingMode; }

            set
            {
                operatingMode = value;

                // Every assignment is also passed to UpdateObjectDictionary, unlike the read-only
                // readings above.
                UpdateObjectDictionary("OperatingMode", value);

                OnPropertyChanged("OperatingMode");
            }
        }

        public MonitorGenViewModel(DriveAxis axis) :
            base(axis)
        {
            // DriveStatus and Status are both registered to statusWord, so each status word fills
            // both properties, and each setter keeps its own bits.
            ViewModelName = "Monitor";

            //General status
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
            // IOStatus is the only I/O entry registered; its setter fills the separate flag
            // properties below.
            AddProperty("IOStatus", "digitalIOStatus");
            AddProperty("Status", "statusWord");
            AddProperty("MeasuredVelocity", "omega_rads");
            AddProperty("OperatingMode", "modesOfOperation");
        }

        /// <summary>
        /// These flags are not registered themselves; in this class only the IOStatus setter
        /// assigns them.
        /// </summary>
        bool input01IsHigh;
        public bool Input01IsHigh 
        {
            get { return input01IsHigh; }
            set 
            {
                input01IsHigh = value; 

                OnPropertyChanged("Input01IsHigh");
            }
        }

        bool input02IsHigh;
        public bool Input02IsHigh 
        {
            get { return input02IsHigh; }
            set 
            { 
                input02IsHigh = value;

                OnPropertyChanged("Input02IsHigh");
            }
        }

        bool output01IsHigh;
        public bool Output01IsHigh 
        {
            get { return output01IsHigh; }
            set 
            { 
                output01IsHigh = value; 
                
                OnPropertyChanged("Output01IsHigh");
            }
        }

        bool output02IsHigh;
        public bool Output02IsHigh 
        {
            get { return output02IsHigh; }
            set 
            { 
                output02IsHigh = value;

                OnPropertyChanged("Output02IsHigh");
            }
        }

        bool sTOIsHigh;
        public bool STOIsHigh 
        {
            get { return sTOIsHigh; }
            set 
            { 
                sTOIsHigh = value;

                OnPropertyChanged("STOIsHigh");
            }
        }

        bool isDriveOK;
        public bool IsDriveOK 
        {
            get { return isDriveOK; }
            set 
            { 
                isDriveOK = value;

                OnPropertyChanged("IsDriveOK");
            }
        }

        bool iOAIsHigh;
        public bool IOAIsHigh 
        {
            get { return iOAIsHigh; }
            set 
            { 
                iOAIsHigh = value;

                OnPropertyChanged("IOAIsHigh");
            }
        }

        bool iOBIsHigh;
        public bool IOBIsHigh 
        {
            get { return iOBIsHigh; }
            set 
            { 
                iOBIsHigh = value;
                
                OnPropertyChanged("IOBIsHigh");
            }
        }

        bool iOCIsHigh;
        public bool IOCIsHigh 
        {
            get { return iOCIsHigh; }
            set 
            { 
                iOCIsHigh = value;
                
                OnPropertyChanged("IOCIsHigh");
            }
        }

        UInt16 iOStatus;
        public UInt16 IOStatus 
        {
            get { return iOStatus; }
            set 
            { 
                iOStatus = value;
                // Bit 0 and 1 are the inputs, bit 2 is STO, bits 4 to 6 are IOA to IOC, bits 8 and
                // 9 are the outputs and bit 10 is drive OK; bit 3 is not read. Example: 0x0405
                // sets Input01IsHigh, STOIsHigh and IsDriveOK, and clears the others.
                Input01IsHigh = (iOStatus & 0b0000000000000001) > 0;
                Input02IsHigh = (iOStatus & 0b0000000000000010) > 0;
                STOIsHigh = (iOStatus & 0b0000000000000100) > 0;
                IOAIsHigh = (iOStatus & 0b0000000000010000) > 0;
                IOBIsHigh = (iOStatus & 0b0000000000100000) > 0;
                IOCIsHigh = (iOStatus & 0b0000000001000000) > 0;
                Output01IsHigh = (iOStatus & 0b0000000100000000) > 0;
                Output02IsHigh = (iOStatus & 0b0000001000000000) > 0;
                IsDriveOK = (iOStatus & 0b0000010000000000) > 0;

                OnPropertyChanged("IOStatus");
            }
        }
    }
}
