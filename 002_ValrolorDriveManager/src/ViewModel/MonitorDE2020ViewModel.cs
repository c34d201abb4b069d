/*
 * Mirrors live readings of one drive axis onto bindable properties for a monitor view. The
 * constructor pairs each property with a drive object name through AddProperty. Every setter
 * stores the incoming value and raises OnPropertyChanged so bound controls update. Some setters
 * reshape the value on the way in: the status word is masked to its state bits, and the two
 * voltage readings are divided by 1000. The sensor type decides IsMotorTemperaturePresent, and the
 * packed IOStatus word is split into single-bit flags, each raised as its own property.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;

namespace Valrolor.DriveManager.ViewModel
{
    internal class MonitorDE2020ViewModel : AbstractViewModel
    {
        #region Costanti
        /// <summary>
        /// Applied to the status word before it is stored as a Cia402State. 0x6F keeps bits 0–3, 5
        /// and 6, and clears bit 4 and every bit from 7 up.
        /// </summary>
        const UInt16 FSM_MASK = 0x6F;
        #endregion

        #region Attributi
        /// <summary>
        /// Holds only the masked bits of the last status word, never the full word.
        /// </summary>
        private Cia402State driveState;
        //
        private uint dCBus;
        private uint dCScapVoltage;
        //
        private bool activeSTO;
        //
        private float heatsinkTemperature;
        //
        private float motorTemperature;
        private UInt16 motorSensorType;
        /// <summary>
        /// Rewritten every time MotorSensorType is set.
        /// </summary>
        private bool isMotorTemperaturePresent;
        //
        private float iu, iv, iw, iout;
        //
        private float sCapPower;
        //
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

        #endregion

        #region Proprieta'
        public FactorGroup FactorGroup
        {
            get { return this.dataService.Axis.FactorGroup; }
        }
        public Cia402State DriveStatus
        {
            get { return driveState; }
            set
            {
                // The incoming enum is cast to UInt16 and ANDed with FSM_MASK, so a status word of
                // 0x0237 is stored as 0x27.
                driveState = (Cia402State)((UInt16)value & FSM_MASK);
                OnPropertyChanged("DriveStatus");
            }
        }
        public uint DCBus
        {
            get { return dCBus; }
            set
            {
                // Integer division drops the remainder: a raw 48,500 is stored as 48, and anything
                // below 1000 is stored as 0.
                dCBus = value / 1000;
                OnPropertyChanged("DCBus");
            }
        }
        public uint DCScapVoltage
        {
            get { return dCScapVoltage; }
            set
            {
                // Same scaling as DCBus, with the same truncation.
                dCScapVoltage = value / 1000;
                OnPropertyChanged("DCScapVoltage");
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
        public UInt16 MotorSensorType
        {
            get { return motorSensorType; }
            set
            {

                // The raw code is kept as given. Only 0 and 2 count as no reading, so every other
                // code, including ones the comments below do not name, turns
                // IsMotorTemperaturePresent on. That flag's change is raised before
                // MotorSensorType's own.
                motorSensorType = value;
                //
                if (motorSensorType != 0 && motorSensorType != 2)
                {
                    // there is a temperature sensor, PT1000 or KTY84
                    IsMotorTemperaturePresent = true;
                }
                else
                {
                    // there is no valid temperature sensor: NONE or PTC 
                    IsMotorTemperaturePresent = false;
                }

                OnPropertyChanged("MotorSensorType");


            }
        }
        public bool IsMotorTemperaturePresent
        {
            get { return isMotorTemperaturePresent; }
            set
            {
                isMotorTemperaturePresent = value;
                OnPropertyChanged("IsMotorTemperaturePresent");
            }

        }
        public float Iu
        {
            get { return iu; }
            set
            {
                iu = value;
                OnPropertyChanged("Iu");
            }
        }
        public float Iv
        {
            get { return iv; }
            set
            {
                iv = value;
                OnPropertyChanged("Iv");
            }
        }
        public float Iw
        {
            get { return iw; }
            set
            {
                iw = value;
                OnPropertyChanged("Iw");
            }
        }
        public float Iout
        {
            get { return iout; }
            set
            {
                iout = value;
                OnPropertyChanged("Iout");
            }
        }
        public float SCapPower
        {
            get { return sCapPower; }
            set
            {
                sCapPower = value;
                OnPropertyChanged("SCapPower");
            }
        }
        public MonitorDE2020ViewModel(DriveAxis axis)
            : base(axis)
        {
            // Each call pairs one of this class's property names with a drive object name. The
            // strings are not checked by the compiler, so a renamed property needs its string
            // changed here and in its setter.
            ViewModelName = "Monitor";

            AddProperty("DriveStatus", "statusWord");
            AddProperty("DCBus", "dcLinkVoltage");
            AddProperty("DCScapVoltage", "dcLinkVoltageASDC");
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");
            AddProperty("MotorTemperature", "motorTemperature");
            AddProperty("MotorSensorType", "motorSensorType");
            // Mapped as one packed word; its setter fans it out into the Input, STO, IO, Output
            // and IsDriveOK flags.
            AddProperty("IOStatus", "digitalIOStatus");

            AddProperty("SCapPower", "actualScapPower");


            AddProperty("Iu", "currentPhaseU");
            AddProperty("Iv", "currentPhaseV");
            AddProperty("Iw", "currentPhaseW");
            AddProperty("Iout", "currentSum");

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
            get {return iOAIsHigh; }

            set { iOAIsHigh = value; OnPropertyChanged("IOAIsHigh"); }

        }

        public bool IOBIsHigh
        {
            get {  return iOBIsHigh; }
            set { iOBIsHigh = value; OnPropertyChanged("IOBIsHigh"); }

        }

        public bool IOCIsHigh
        {
            get {return iOCIsHigh; }
            set { iOCIsHigh = value; OnPropertyChanged("IOCIsHigh"); }
        }

        

        /// <summary>
        /// Last packed digital I/O word; the single flags are recomputed from it on every write.
        /// </summary>
        private ushort iOStatus;

        public ushort IOStatus
        {
            get { return iOStatus; }
            set
            {
                this.iOStatus = value;
                // Each flag tests one bit. For 0x0405, Input01IsHigh, STOIsHigh and IsDriveOK
                // become true and every other flag set here becomes false; bits 0x08 and 0x80 are
                // not read.
                this.Input01IsHigh = ((this.iOStatus & 0x01) != 0);
                this.Input02IsHigh = ((this.iOStatus & 0x02) != 0);

                this.STOIsHigh = ((this.iOStatus & 0x04) != 0);

                this.IOAIsHigh = ((this.iOStatus & 0x10) != 0);
                this.IOBIsHigh = ((this.iOStatus & 0x20) != 0);
                this.IOCIsHigh = ((this.iOStatus & 0x40) != 0);

                // Outputs are read from bits 8 and 9, the layout the position-mode monitor uses
                // only when IsNewDR2020 is false.
                this.Output01IsHigh = ((this.iOStatus & 0x100) != 0);
                this.Output02IsHigh = ((this.iOStatus & 0x200) != 0);

                this.IsDriveOK = ((this.iOStatus & 0x400) != 0);
                // Raised after all derived flags are written, so a handler reacting to IOStatus
                // reads flags that already match the new word.
                this.OnPropertyChanged("IOStatus");
            }
        }

        #endregion
    }
}
