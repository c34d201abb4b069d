/*
 * Presents live drive telemetry as bindable properties for a monitor view. The constructor
 * registers each property name with a drive-side key string through the base class's AddProperty.
 * Every setter stores a value and raises OnPropertyChanged with the property's exact name. Unit
 * scaling happens in the setter for some properties and in the getter for others, so a value read
 * back can differ from the value written. IOStatus is one packed word; its setter splits the bits
 * into separate boolean flags, each with its own change notification.
 */
using System;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel
{
    class MonitorWindViewModel : AbstractViewModel
    {
        /// <summary>
        /// Keeps only the lowest seven bits of the status word when DriveStatus is assigned.
        /// </summary>
        private const UInt16 FSM_MASK = 0x7f;
        private Cia402State driveState;
        private float gridVoltage;
        private float gridFrequency;
        private uint dCBus;
        private bool activeSTO;
        private float heatsinkTemperature;
        private float realPower;
        private float reactivePower;
        private float measuredIq;
        private float measuredId;
        private float ioutU;
        private float ioutV;
        private float ioutW;
        private bool input01IsHigh;
        private bool input02IsHigh;
        private bool output01IsHigh;
        private bool output02IsHigh;
        private bool sTOIsHigh;
        private bool isDriveOK;
        private bool iOAIsHigh;
        private bool iOBIsHigh;
        private bool iOCIsHigh;
        private UInt16 iOStatus;

        /// <summary>
        /// Read through dataService.Axis on every access and never cached here.
        /// </summary>
        public FactorGroup FactorGroup { get { return dataService.Axis.FactorGroup; } }

        public Cia402State DriveStatus
        {
            get { return driveState; }
            set
            {
                // Higher bits are dropped before the cast, so 0x0237 is stored as 0x37.
                driveState = (Cia402State)((UInt16)value & FSM_MASK);
                OnPropertyChanged("DriveStatus");
            }
        }

        public Single GridVoltage
        {
            // Rounds to a whole number with banker's rounding, so 230.5 reads as 230 and 231.5
            // reads as 232.
            get { return (Single)Math.Round(gridVoltage, MidpointRounding.ToEven); }
            set
            {
                // Dividing by √2 turns a sine peak into its RMS value, so an incoming 565.7 is
                // stored as 400.0.
                gridVoltage = value / (float)Math.Sqrt(2);
                OnPropertyChanged("GridVoltage");
            }
        }
        public Single GridFrequency
        {
            // The full value is stored and rounding to two decimals happens only on read.
            get { return (Single)Math.Round(gridFrequency, 2); }
            set
            {
                gridFrequency = value;
                OnPropertyChanged("GridFrequency");
            }
        }

        public UInt32 DCBus
        {
            get { return dCBus; }
            set
            {
                // Integer division truncates, so 565999 is stored as 565; the getter returns this
                // scaled value unchanged.
                dCBus = value / 1000;
                OnPropertyChanged("DCBus");
            }
        }

        /// <summary>
        /// Not registered in the constructor; it changes only when code sets it directly, unlike
        /// STOIsHigh, which follows IOStatus.
        /// </summary>
        public Boolean ActiveSTO
        {
            get { return activeSTO; }
            set
            {
                activeSTO = value;
                OnPropertyChanged("ActiveSTO");
            }
        }

        /// <summary>
        /// Passed through with no scaling or rounding.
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

        public Single RealPower
        {
            get { return realPower; }
            set
            {
                // Divides by 1000 and rounds to two decimals when stored, so 12346 is kept as
                // 12.35.
                realPower = (Single)Math.Round(value / 1000d, 2);
                OnPropertyChanged("RealPower");
            }
        }

        public Single ReactivePower
        {
            get { return reactivePower; }
            set
            {
                reactivePower = (Single)Math.Round(value / 1000d, 2);
                OnPropertyChanged("ReactivePower");
            }
        }

        public Double MeasuredIq
        {
            // The raw value is kept and scaled only on read, so setting 14.142 reads back as 10.0
            // after dividing by √2 and rounding.
            get { return Math.Round(measuredIq / Math.Sqrt(2), 2); }
            set
            {
                // The incoming double is narrowed to single precision before storage.
                measuredIq = (Single)value;
                OnPropertyChanged("MeasuredIq");
            }
        }

        public Double MeasuredId
        {
            get { return Math.Round(measuredId / Math.Sqrt(2), 2); }
            set
            {
                measuredId = (Single)value;
                OnPropertyChanged("MeasuredId");
            }
        }

        public Double IoutU
        {
            // Rounds to three decimals on read only; the stored value keeps full single precision.
            get { return Math.Round(ioutU, 3); }
            set
            {
                ioutU = (Single)value;
                OnPropertyChanged("IoutU");
            }
        }

        public Double IoutV
        {
            get { return Math.Round(ioutV, 3); }
            set
            {
                ioutV = (Single)value;
                OnPropertyChanged("IoutV");
            }
        }

        public Double IoutW
        {
            get { return Math.Round(ioutW, 3); }
            set
            {
                ioutW = (Single)value;
                OnPropertyChanged("IoutW");
            }
        }

        /// <summary>
        /// Each AddProperty call pairs a property of this class with a drive key string. The first
        /// argument must match a property name exactly, because nothing ties the string to the
        /// property at compile time.
        /// </summary>
        public MonitorWindViewModel(Model.DriveAxis axis) : base(axis)
        {
            ViewModelName = "Monitor";
            AddProperty("DriveStatus", "statusWord");
            AddProperty("GridFrequency", "freq_rete");
            AddProperty("GridVoltage", "tri_phase_peakF");
            AddProperty("DCBus", "dcLinkVoltage");
            AddProperty("HeatsinkTemperature", "heatsinkTemperature");
            AddProperty("RealPower", "f_activePower");
            AddProperty("ReactivePower", "f_reactivePower");
            AddProperty("MeasuredIq", "current_Iq");
            AddProperty("MeasuredId", "current_Id");
            // Registering the packed word, rather than the individual flags, means each update
            // refreshes all the bit flags at once through the IOStatus setter.
            AddProperty("IOStatus", "digitalIOStatus");
            AddProperty("IoutU", "iout_rms[0]");
            AddProperty("IoutV", "iout_rms[1]");
            AddProperty("IoutW", "iout_rms[2]");
        }

        public Boolean Input01IsHigh
        {
            get { return input01IsHigh; }
            set
            {
                input01IsHigh = value;
                OnPropertyChanged("Input01IsHigh");
            }
        }

        public Boolean Input02IsHigh
        {
            get { return input02IsHigh; }
            set
            {
                input02IsHigh = value;
                OnPropertyChanged("Input02IsHigh");
            }
        }

        public Boolean Output01IsHigh
        {
            get { return output01IsHigh; }
            set
            {
                output01IsHigh = value;
                OnPropertyChanged("Output01IsHigh");
            }
        }

        public Boolean Output02IsHigh
        {
            get { return output02IsHigh; }
            set
            {
                output02IsHigh = value;
                OnPropertyChanged("Output02IsHigh");
            }
        }

        public Boolean STOIsHigh
        {
            get { return sTOIsHigh; }
            set
            {
                sTOIsHigh = value;
                OnPropertyChanged("STOIsHigh");
            }
        }

        public Boolean IsDriveOK
        {
            get { return isDriveOK; }
            set
            {
                isDriveOK = value;
                OnPropertyChanged("IsDriveOK");
            }
        }

        public Boolean IOAIsHigh
        {
            get { return iOAIsHigh; }
            set
            {
                iOAIsHigh = value;
                OnPropertyChanged("IOAIsHigh");
            }
        }

        public Boolean IOBIsHigh
        {
            get { return iOBIsHigh; }
            set
            {
                iOBIsHigh = value;
                OnPropertyChanged("IOBIsHigh");
            }
        }

        public Boolean IOCIsHigh
        {
            get { return iOCIsHigh; }
            set
            {
                iOCIsHigh = value;
                OnPropertyChanged("IOCIsHigh");
            }
        }

        public UInt16 IOStatus
        {
            get { return iOStatus; }
            set
            {
                iOStatus = value;
                // Each flag tests one bit, so 0x0405 sets Input01IsHigh, STOIsHigh and IsDriveOK
                // and clears the rest. Bits 3, 7 and 11 to 15 are ignored.
                Input01IsHigh = (iOStatus & (1 << 0)) != 0;
                Input02IsHigh = (iOStatus & (1 << 1)) != 0;
                STOIsHigh = (iOStatus & (1 << 2)) != 0;

                IOAIsHigh = (iOStatus & (1 << 4)) != 0;
                IOBIsHigh = (iOStatus & (1 << 5)) != 0;
                IOCIsHigh = (iOStatus & (1 << 6)) != 0;

                Output01IsHigh = (iOStatus & (1 << 8)) != 0;
                Output02IsHigh = (iOStatus & (1 << 9)) != 0;

                IsDriveOK = (iOStatus & (1 << 10)) != 0;
                // Raised after all flag notifications, so a listener on IOStatus already sees the
                // updated flags.
                OnPropertyChanged("IOStatus");
            }
        }
    }
}
