/*
 * Holds the drive electronics system parameters for one axis and pushes each edit into the axis's
 * parameter dictionary. The constructor registers each property against a dictionary object name
 * with AddProperty. Each setter later passes the same property name to UpdateObjectDictionary,
 * which is how the right object is written. Most setters store the value, write it to the
 * dictionary, then raise change notification for bindings. Input AC and DC bus voltage are kept
 * coupled by a factor of 1.41, and only the bus voltage is written out. Grid frequency and minimum
 * current are registered only when the dictionary contains their objects, and two flags expose
 * that to the view.
 */
using System;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// A view model for the Drive Electronics System Parameters view.
    /// </summary>
    public class DEParametersViewModel : AbstractViewModel
    {
        #region private variables
        /// <summary>
        /// After any set it holds a whole-volt value derived from the bus voltage, because every
        /// assignment of DcBusVoltage recomputes and rounds it.
        /// </summary>
        private double inputAcVoltage;
        private float dcBusVoltage;
        private ThermalFeedbackEnum thermalFeedback;
        private float rOhmFault;
        private float inductance;
        private float maxCurrentLimit;
        private float minCurrentLimit;
        /// <summary>
        /// Set in the constructor from whether the dictionary has the minimum current object, so
        /// the view can tell whether MinCurrentLimit is backed by the drive.
        /// </summary>
        private bool isMinCurrentAvailable;
        private float currentRateLimit;
        private uint minScapVoltage;
        private uint maxScapVoltage;
        private uint overScapVoltage;
        private uint ratedScapPower;
        private uint voltageReference;
        /// <summary>
        /// Stays false unless the constructor finds the grid frequency object in the dictionary,
        /// since a bool field defaults to false.
        /// </summary>
        private bool isGridFrequencyAvailable;
        private GridFrequencyEnum gridFrequency;
        #endregion

        #region public properties
        /// <summary>
        /// Input AC voltage parameter to be set type double.
        /// </summary>
        public double InputAcVoltage
        {
            get
            {
                return this.inputAcVoltage;
            }
            set
            {
                this.inputAcVoltage = value;
                // Goes through the DcBusVoltage setter, so the dictionary write and the
                // InputAcVoltage notification happen there; e.g. 230 gives a bus of about 324.3,
                // which maps back to 230 after rounding.
                this.DcBusVoltage = (float)(this.inputAcVoltage * 1.41);
            }
        }

        /// <summary>
        /// DC bus voltage parameter to be set type float.
        /// </summary>
        public float DcBusVoltage
        {
            get
            {
                return dcBusVoltage;
            }
            set
            {
                dcBusVoltage = value;
                // Back-derives AC from the bus voltage; e.g. a bus of 325 gives about 230.496,
                // which the next line rounds to 230.
                this.inputAcVoltage = value / 1.41;
                // Math.Round without a mode rounds midpoints to the nearest even number, so 230.5
                // becomes 230 while 231.5 becomes 232.
                this.inputAcVoltage = Math.Round(this.inputAcVoltage, 0);
                // No dictionary object is registered for InputAcVoltage, so the bus voltage is the
                // only one of the pair written to the drive.
                this.UpdateObjectDictionary("DcBusVoltage", value);
                // Raised here rather than in the InputAcVoltage setter, so the AC field refreshes
                // on screen whichever of the two properties was edited.
                OnPropertyChanged("InputAcVoltage");
                OnPropertyChanged("DcBusVoltage");
            }
        }

        /// <summary>
        /// Property to get and set thermal feedback.
        /// </summary>
        public ThermalFeedbackEnum ThermalFeedback
        {
            get
            {
                return thermalFeedback;
            }
            set
            {
                thermalFeedback = value;
                this.UpdateObjectDictionary("ThermalFeedback", value);
                OnPropertyChanged("ThermalFeedback");
            }
        }

        /// <summary>
        /// Property to get and set rOhm fault.
        /// </summary>
        public float ROHMFault
        {
            get
            {
                return rOhmFault;
            }
            set
            {
                rOhmFault = value;
                this.UpdateObjectDictionary("ROHMFault", value);
                OnPropertyChanged("ROHMFault");
            }
        }

        /// <summary>
        /// Property to get and set inductance.
        /// </summary>
        public float Inductance
        {
            get
            {
                return inductance;
            }
            set
            {
                inductance = value;
                this.UpdateObjectDictionary("Inductance", value);
                OnPropertyChanged("Inductance");
            }
        }

        /// <summary>
        /// Property to get and set max current limit.
        /// </summary>
        public float MaxCurrentLimit
        {
            get
            {
                return maxCurrentLimit;
            }
            set
            {
                // Negative limits are dropped without an error: the field, the dictionary and
                // listeners stay as they were, so setting -2 leaves the previous limit in place.
                if (value < 0)
                {
                    return;
                }
                maxCurrentLimit = value;
                this.UpdateObjectDictionary("MaxCurrentLimit", value);
                OnPropertyChanged("MaxCurrentLimit");
            }
        }

        /// <summary>
        /// Property to get and set min current limit.
        /// </summary>
        public float MinCurrentLimit
        {
            get
            {
                return minCurrentLimit;
            }
            set
            {
                minCurrentLimit = value;
                this.UpdateObjectDictionary("MinCurrentLimit", value);
                OnPropertyChanged("MinCurrentLimit");
            }
        }

        /// <summary>
        /// Property to get and set min current limit availability.
        /// </summary>
        public bool IsMinCurrentAvailable
        {
            get
            {
                return isMinCurrentAvailable;
            }
            set
            {
                isMinCurrentAvailable = value;
                OnPropertyChanged("IsMinCurrentAvailable");
            }
        }

        /// <summary>
        /// Property to get and set current rate limit.
        /// </summary>
        public float CurrentRateLimit
        {
            get
            {
                return currentRateLimit;
            }
            set
            {
                // Same rule as MaxCurrentLimit: a negative rate is ignored and nothing is written
                // or notified.
                if (value < 0)
                {
                    return;
                }
                currentRateLimit = value;
                this.UpdateObjectDictionary("CurrentRateLimit", value);
                OnPropertyChanged("CurrentRateLimit");
            }
        }

        /// <summary>
        /// Property to get and set min scap voltage.
        /// </summary>
        public uint MinScapVoltage
        {
            get
            {
                return minScapVoltage;
            }
            set
            {
                minScapVoltage = value;
                this.UpdateObjectDictionary("MinScapVoltage", value);
                OnPropertyChanged("MinScapVoltage");
            }
        }

        /// <summary>
        /// Property to get and set max scap voltage
        /// </summary>
        public uint MaxScapVoltage
        {
            get
            {
                return maxScapVoltage;
            }
            set
            {
                maxScapVoltage = value;
                this.UpdateObjectDictionary("MaxScapVoltage", value);
                OnPropertyChanged("MaxScapVoltage");
            }
        }

        /// <summary>
        /// Property to get and set over scap voltage
        /// </summary>
        public uint OverScapVoltage
        {
            get
            {
                return overScapVoltage;
            }
            set
            {
                overScapVoltage = value;
                this.UpdateObjectDictionary("OverScapVoltage", value);
                OnPropertyChanged("OverScapVoltage");
            }
        }

        /// <summary>
        /// Property to get and set rated scap power.
        /// </summary>
        public uint RatedScapPower
        {
            get
            {
                return ratedScapPower;
            }
            set
            {
                if (value < 0)
                {
                    return;
                }
                ratedScapPower = value;
                this.UpdateObjectDictionary("RatedScapPower", value);
                OnPropertyChanged("RatedScapPower");
            }
        }

        /// <summary>
        /// Property to get and set voltage reference.
        /// </summary>
        public uint VoltageReference
        {
            get
            {
                return voltageReference;
            }
            set
            {
                voltageReference = value;
                this.UpdateObjectDictionary("VoltageReference", value);
                OnPropertyChanged("VoltageReference");
            }
        }

        public bool IsGridFrequencyAvailable
        {
            get
            {
                return isGridFrequencyAvailable;
            }
            set
            {
                isGridFrequencyAvailable = value;
                OnPropertyChanged("IsGridFrequencyAvailable");
            }
        }

        public GridFrequencyEnum GridFrequency
        {
            get
            {
                return gridFrequency;
            }
            set
            {
                gridFrequency = value;
                UpdateObjectDictionary("GridFrequency", value);
                OnPropertyChanged("GridFrequency");
            }
        }

        #endregion

        #region constructor
        /// <summary>
        /// Parameterized Constructor.
        /// </summary>
        /// <param name="axis">Axis, which are getting passed from Dashboard.</param>
        public DEParametersViewModel(Model.DriveAxis axis)
            : base(axis)
        {
            this.ViewModelName = "System Parameters";
            // The first argument matches the string literal each setter passes to
            // UpdateObjectDictionary, so renaming a property means changing both literals.
            this.AddProperty("DcBusVoltage", "dCBusVoltage");
            this.AddProperty("Inductance", "motorInductance");
            this.AddProperty("CurrentRateLimit", "Curr_Rate_Lim");
            this.AddProperty("MaxCurrentLimit", "Phase_Max_Curr");
            this.AddProperty("MinScapVoltage", "u_scap_min");
            this.AddProperty("MaxScapVoltage", "u_scap_max");
            this.AddProperty("VoltageReference", "u_scap_nom");
            this.AddProperty("OverScapVoltage", "u_scap_fault");
            this.AddProperty("RatedScapPower", "p_scap_nom");
            this.AddProperty("ThermalFeedback", "motorSensorType");
            this.AddProperty("ROHMFault", "Rohm_fault");
            // A null result means the drive's dictionary lacks the object, so grid frequency is
            // neither registered nor flagged available.
            if (axis.OD.findObject("gridFrq") != null)
            {
                this.IsGridFrequencyAvailable = true;
                this.AddProperty("GridFrequency", "gridFrq");
            }

            // Unlike grid frequency, the flag is assigned in both branches, so its change
            // notification is raised either way.
            if (axis.OD.findObject("Phase_Min_Curr") != null)
            {
                this.AddProperty("MinCurrentLimit", "Phase_Min_Curr");
                this.IsMinCurrentAvailable = true;
            }
            else
            {
                this.IsMinCurrentAvailable = false;
            }
        }
        #endregion
    }
}
