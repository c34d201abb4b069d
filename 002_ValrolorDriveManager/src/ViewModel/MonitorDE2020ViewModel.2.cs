/*
 * Presents live drive status for a monitor screen. Each mapped property is bound to a drive object
 * in the constructor, and its setter converts or decodes the raw value before raising
 * PropertyChanged. The status word is masked before it is stored as a CiA 402 state, and bus
 * voltages are divided by 1000. The motor sensor type decides whether a motor temperature is
 * shown, and the digital IO word is split into separate flags. The input, output, STO, IO and
 * drive-OK flags have no drive mapping of their own; the ones IOStatus decodes are refreshed
 * together each time IOStatus is set.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;

namespace Valrolor.DriveManager.ViewModel
{
    internal class MonitorDE2020ViewModel : AbstractViewModel
    {
        #region Private Properties

        /// <summary>
        /// Only status word bits inside this mask are kept; all other bits are cleared before the
        /// cast to Cia402State.
        /// </summary>
        private const ushort FSM_MASK = 0x6F;

        /// <summary>
        /// Holds the masked status word, never the raw value.
        /// </summary>
        Cia402State driveState;

        /// <summary>
        /// Stored after division by 1000, not as received.
        /// </summary>
        private UInt32 dCBus;

        private UInt32 dCScapVoltage;
        
        private Boolean activeSTO;

        private float heatsinkTemperature;

        private float motorTemperature;

        private UInt16 motorSensorType;

        private Boolean isMotorTemperaturePresent;

        /// <summary>
        /// Phase currents and their sum are stored as received, with no scaling.
        /// </summary>
        private float iu;

        private float iv;

        private float iw;

        private float iout;

        private float sCapPower;

        private Boolean input01IsHigh;

        private Boolean input02IsHigh;

        private Boolean output01IsHigh;

        private Boolean output02IsHigh;

        private Boolean output03IsHigh;

        private Boolean sTOIsHigh;

        private Boolean isDriveOK;

        private Boolean iOAIsHigh;

        private Boolean iOBIsHigh;

        private Boolean iOCIsHigh;

        /// <summary>
        /// Raw IO word as last received; the flag properties are derived from it in its setter.
        /// </summary>
        private UInt16 iOStatus; 

        #endregion

        #region Public Properties

        /// <summary>
        /// Reads through to the axis on every access, so it reflects the factor group the axis
        /// holds at that moment.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                return dataService.Axis.FactorGroup;
            }
        }

        public Cia402State DriveStatus
        {
            get
            {
                return driveState;
            }
            set
            {
                // Example: a raw status word 0x0637 masked with 0x6F leaves 0x27, and that value
                // is what gets compared with the Cia402State members.
                driveState = (Cia402State)(((ushort)value) & FSM_MASK);     
                OnPropertyChanged("DriveStatus");
            }
        }

        public UInt32 DCBus
        {
            get
            {
                return dCBus;
            }
            set
            {
                // Integer division truncates: a raw 565432 is stored as 565.
                dCBus = value / 1000;           // V
                OnPropertyChanged("DCBus");
            }
        }

        public UInt32 DCScapVoltage
        {
            get
            {
                return dCScapVoltage;
            }
            set
            {
                // Same scaling as DCBus: a raw 48999 is stored as 48.
                dCScapVoltage = value / 1000;      //V
                OnPropertyChanged("DCScapVoltage");
            }
        }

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

        public float HeatsinkTemperature
        {
            get
            {
                return heatsinkTemperature;
            }
            set
            {
                heatsinkTemperature = value;        // °C
                OnPropertyChanged("HeatsinkTemperature");
            }
        }

        public float MotorTemperature
        {
            get
            {
                return motorTemperature;
            }
            set
            {
                motorTemperature = value;           // °C
                OnPropertyChanged("MotorTemperature");
            }
        }

        public UInt16 MotorSensorType
        {
            get
            {
                return motorSensorType;
            }
            set
            {
                motorSensorType = value;
                
                // Sensor types 0 and 2 clear IsMotorTemperaturePresent and any other code sets it.
                // That flag's notification fires before the one for MotorSensorType.
                if(motorSensorType !=0 && motorSensorType!=2)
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

        public Boolean IsMotorTemperaturePresent
        {
            get
            {
                return isMotorTemperaturePresent;
            }
            set
            {
                isMotorTemperaturePresent = value;
                OnPropertyChanged("IsMotorTemperaturePresent");
            }
        }

        public float Iu
        {
            get
            {
                return iu;
            }
            set
            {
                iu = value;
                OnPropertyChanged("Iu");
            }
        }


        public float Iv
        {
            get
            {
                return iv;
            }
            set
            {
                iv = value;
                OnPropertyChanged("Iv");
            }
        }

        public float Iw
        {
            get
            {
                return iw;
            }
            set
            {
                iw = value;
                OnPropertyChanged("Iw");
            }
        }

        public float Iout
        {
            get
            {
                return iout;
            }
            set
            {
                iout = value;
                OnPropertyChanged("Iout");
            }
        }

        public float SCapPower
        {
            get
            {
                return sCapPower;
            }
            set
            {
                sCapPower = value;             //  kW
                OnPropertyChanged("SCapPower");
            }
        }

        #endregion

        public MonitorDE2020ViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Monitor";
            // Each AddProperty pairs a property here with the drive object that feeds it;
            // DriveStatus and IOStatus receive raw words that their setters decode.
            AddProperty("DriveStatus", "statusWord");
            AddProperty("DCBus", "dcLinkVoltage");
            AddProperty("DCScapVoltage", "dcLinkVoltageASDC");
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");
            AddProperty("MotorTemperature", "motorTemperature");
            AddProperty("MotorSensorType", "motorSensorType");
            AddProperty("IOStatus", "digitalIOStatus");
            AddProperty("SCapPower", "actualScapPower");
            AddProperty("Iu", "currentPhaseU");
            AddProperty("Iv", "currentPhaseV");
            AddProperty("Iw", "currentPhaseW");
            AddProperty("Iout", "currentSum"); 
        }

        public Boolean Input01IsHigh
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

        public Boolean Input02IsHigh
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

        public Boolean Output01IsHigh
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

        public Boolean Output02IsHigh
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

        public Boolean Output03IsHigh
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

        public Boolean STOIsHigh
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

        public Boolean IsDriveOK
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

        public Boolean IOAIsHigh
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

        public Boolean IOBIsHigh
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

        public Boolean IOCIsHigh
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
                // Decoded bits: 0 and 1 are the inputs, 2 is STO, 4 to 6 are IO A to C, 8 and 9
                // are outputs 1 and 2, and 10 is drive OK. Bits 3, 7 and 11 to 15 are not read.
                // Example: 0x0405 sets Input01IsHigh, STOIsHigh and IsDriveOK and clears the other
                // decoded flags. Each flag raises its own notification before IOStatus does.
                iOStatus = value;
                Input01IsHigh = ((iOStatus & 0x0001) != 0);
                Input02IsHigh = ((iOStatus & 0x0002) != 0);
                STOIsHigh = ((iOStatus & 0x0004) != 0);
                IOAIsHigh = ((iOStatus & 0x0010) != 0);
                IOBIsHigh = ((iOStatus & 0x0020) != 0);
                IOCIsHigh = ((iOStatus & 0x0040) != 0);
                Output01IsHigh = ((iOStatus & 0x0100) != 0);
                Output02IsHigh = ((iOStatus & 0x0200) != 0);
                IsDriveOK = ((iOStatus & 0x0400) != 0);
                OnPropertyChanged("IOStatus");
            }
        }

    }
}
