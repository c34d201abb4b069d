using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using log4net;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View model for Drive parameter View of DE Drives.
    /// </summary>
    public class DEParametersViewModel : AbstractViewModel
    {
        private double inputAcVoltage;
        private float dcBusVoltage;
        private ThermalFeedbackEnum thermalFeedback;
        private float rOhmFault;
        private float inductance;
        private float maxCurrentLimit;
        private float minCurrentLimit;
        private bool isMinCurrentAvailable;
        private float currentRateLimit;
        private uint minScapVoltage;
        private uint maxScapVoltage;
        private uint overScapVoltage;
        private uint ratedScapPower;
        private uint voltageReference;
        private bool isGridFrequencyAvailable;
        private GridFrequencyEnum gridFrequency;

        /// <summary>
        /// Gets or sets the input AC voltage.
        /// </summary>
        /// <value>
        /// The input AC voltage.
        /// </value>
        public double InputAcVoltage
        {
            get { return inputAcVoltage; }
            set 
            {
                inputAcVoltage = value;
                DcBusVoltage = (float)(inputAcVoltage * 1.41);
            }
        }

        /// <summary>
        /// Gets or sets the DC bus voltage.
        /// </summary>
        /// <value>
        /// The DC bus voltage.
        /// </value>
        public float DcBusVoltage
        {
            get { return dcBusVoltage; }
            set
            {
                this.dcBusVoltage = value;
                this.inputAcVoltage = value / 1.41;
                inputAcVoltage = System.Math.Round(inputAcVoltage, 0);
                UpdateObjectDictionary("DcBusVoltage", value);
                OnPropertyChanged("DcBusVoltage");
                OnPropertyChanged("InputAcVoltage");
            }
        }

        /// <summary>
        /// Gets or sets the thermal feedback.
        /// </summary>
        /// <value>
        /// The thermal feedback.
        /// </value>
        public ThermalFeedbackEnum ThermalFeedback
        {
            get { return thermalFeedback; }
            set
            {
                this.thermalFeedback = value;
                UpdateObjectDictionary("ThermalFeedback", value);
                OnPropertyChanged("ThermalFeedback");
            }
        }

        /// <summary>
        /// Gets or sets the R ohm fault.
        /// </summary>
        /// <value>
        /// The R ohm fault.
        /// </value>
        public float ROHMFault
        {
            get { return rOhmFault; }
            set
            {
                this.rOhmFault = value;
                UpdateObjectDictionary("ROHMFault", value);
                OnPropertyChanged("ROHMFault");
            }
        }

        /// <summary>
        /// Gets or sets the inductance.
        /// </summary>
        /// <value>
        /// The inductance.
        /// </value>
        public float Inductance
        {
            get { return inductance; }
            set
            {
                this.inductance = value;
                UpdateObjectDictionary("Inductance", value);
                OnPropertyChanged("Inductance");
            }
        }

        /// <summary>
        /// Gets or sets the max current limit.
        /// </summary>
        /// <value>
        /// The max current limit.
        /// </value>
        public float MaxCurrentLimit
        {
            get { return maxCurrentLimit; }
            set
            {
                if (value < 0)
                {
                    return;
                }
                this.maxCurrentLimit = value;
                UpdateObjectDictionary("MaxCurrentLimit", value);
                OnPropertyChanged("MaxCurrentLimit");
            }
        }

        /// <summary>
        /// Gets or sets the min current limit.
        /// </summary>
        /// <value>
        /// The min current limit.
        /// </value>
        public float MinCurrentLimit
        {
            get { return minCurrentLimit; }
            set
            {
                this.minCurrentLimit = value;
                UpdateObjectDictionary("MinCurrentLimit", value);
                OnPropertyChanged("MinCurrentLimit");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is min current available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is min current available; otherwise, <c>false</c>.
        /// </value>
        public bool IsMinCurrentAvailable
        {
            get { return isMinCurrentAvailable; }
            set
            {

                this.isMinCurrentAvailable = value;
                OnPropertyChanged("IsMinCurrentAvailable");
            }
        }

        /// <summary>
        /// Gets or sets the current rate limit.
        /// </summary>
        /// <value>
        /// The current rate limit.
        /// </value>
        public float CurrentRateLimit
        {
            get { return currentRateLimit; }
            set
            {
                if (value < 0)
                {
                    return;                    
                }
                this.currentRateLimit = value;
                UpdateObjectDictionary("CurrentRateLimit", value);
                OnPropertyChanged("CurrentRateLimit");
            }
        }

        /// <summary>
        /// Gets or sets the min scap voltage.
        /// </summary>
        /// <value>
        /// The min scap voltage.
        /// </value>
        public uint MinScapVoltage
        {
            get { return minScapVoltage; }
            set
            {
                this.minScapVoltage = value;
                UpdateObjectDictionary("MinScapVoltage", value);
                OnPropertyChanged("MinScapVoltage");
            }
        }

        /// <summary>
        /// Gets or sets the max scap voltage.
        /// </summary>
        /// <value>
        /// The max scap voltage.
        /// </value>
        public uint MaxScapVoltage
        {
            get { return maxScapVoltage; }
            set
            {
                this.maxScapVoltage = value;
                UpdateObjectDictionary("MaxScapVoltage", value);               
                OnPropertyChanged("MaxScapVoltage");
            }
        }

        /// <summary>
        /// Gets or sets the over scap voltage.
        /// </summary>
        /// <value>
        /// The over scap voltage.
        /// </value>
        public uint OverScapVoltage
        {
            get { return overScapVoltage; }
            set
            {
                this.overScapVoltage = value;
                UpdateObjectDictionary("OverScapVoltage", value);               
                OnPropertyChanged("OverScapVoltage");
            }
        }

        /// <summary>
        /// Gets or sets the rated scap power.
        /// </summary>
        /// <value>
        /// The rated scap power.
        /// </value>
        public uint RatedScapPower
        {
            get { return ratedScapPower; }
            set
            {

                if (value<0)
                {
                    return;
                }
                this.ratedScapPower = value;
                UpdateObjectDictionary("RatedScapPower", value);
                OnPropertyChanged("RatedScapPower");
            }
        }

        /// <summary>
        /// Gets or sets the voltage reference.
        /// </summary>
        /// <value>
        /// The voltage reference.
        /// </value>
        public uint VoltageReference
        {
            get { return voltageReference; }
            set
            {
                this.voltageReference = value;
                UpdateObjectDictionary("VoltageReference", value);
                OnPropertyChanged("VoltageReference");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is grid frequency available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is grid frequency available; otherwise, <c>false</c>.
        /// </value>
        public bool IsGridFrequencyAvailable
        {
            get { return isGridFrequencyAvailable; }
            set
            {
                isGridFrequencyAvailable = value;
                OnPropertyChanged("IsGridFrequencyAvailable");
            }
        }

        /// <summary>
        /// Gets or sets the grid frequency.
        /// </summary>
        /// <value>
        /// The grid frequency.
        /// </value>
        public GridFrequencyEnum GridFrequency
        {
            get { return gridFrequency; }
            set
            {
                gridFrequency = value;
                UpdateObjectDictionary("GridFrequency", value);
                OnPropertyChanged("GridFrequency");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DEParametersViewModel"/> class.
        /// </summary>
        /// <param name="axis">The axis.</param>
        public DEParametersViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "System Parameters";
            AddProperty("DcBusVoltage", "dCBusVoltage");
            AddProperty("Inductance", "motorInductance");
            AddProperty("CurrentRateLimit", "Curr_Rate_Lim");
            AddProperty("MaxCurrentLimit", "Phase_Max_Curr");
            AddProperty("MinScapVoltage", "u_scap_min");
            AddProperty("MaxScapVoltage", "u_scap_max");
            AddProperty("VoltageReference", "u_scap_nom");
            AddProperty("OverScapVoltage", "u_scap_fault");
            AddProperty("RatedScapPower", "p_scap_nom");
            AddProperty("ThermalFeedback", "motorSensorType");
            AddProperty("ROHMFault", "Rohm_fault");
            if (axis.OD.findObject("gridFrq") != null)
            {
                IsGridFrequencyAvailable = true;
                AddProperty("GridFrequency", "gridFrq");
            }
            if (axis.OD.findObject("Phase_Min_Curr") != null)
            {
                AddProperty("MinCurrentLimit", "Phase_Min_Curr");
                IsMinCurrentAvailable=true;
            }
            else
            {
                IsMinCurrentAvailable=false; 
            }
        }

        
    }
}
