/*
 * Edits grid converter parameters; most setters store the value, call UpdateObjectDictionary and
 * notify. Two values are derived rather than paired with an entry. InputAcVoltage is the DC bus
 * voltage divided by the square root of 2. MaximumCurrent comes from RatedCurrent and
 * MaximumCurrentCiA402, and the latter holds the maximum in thousandths of the rated current.
 * Edits to either derived value are turned into edits of the paired properties, whose setters then
 * recompute and round the derived value.
 */
using System;

namespace Valrolor.DriveManager.ViewModel
{
    public class GridPecosParametersViewModel : AbstractViewModel
    {

        #region Private Variables
        private double inputAcVoltage;
        private float dcBusVoltage;

        private ThermalFeedbackEnum thermalFeedback;
        private ushort tempFault;
        private uint overVoltageThreshold;
        private uint underVoltageThreshold;
        private float inductance;
        private float gridNominalFrequency;
        private uint ratedCurrent;

        private ushort maximumCurrentCiA402;
        private double maximumCurrent;
        private ushort gridFrequencyTolerance;
        private ushort gridVoltageTolerance;
        #endregion

        #region CiA402
        public double InputAcVoltage
        {
            set
            {
                inputAcVoltage = value;
                // Routes through DcBusVoltage, whose setter recomputes and rounds this field, so a
                // typed value ends up as a whole number: 230.4 gives 325.83 on the bus and comes
                // back as 230.
                DcBusVoltage = (float)(inputAcVoltage * (float)Math.Sqrt(2));

            }

            get
            {
                return inputAcVoltage;
            }

        }

        public float DcBusVoltage
        {
            set
            {
                dcBusVoltage = value;
                // Converts back with the same float square root, then rounds to whole volts; for
                // example, 565.69 gives 400.0005, which rounds to 400. Math.Round rounds halves to
                // even by default, so an exact 230.5 would give 230.
                inputAcVoltage = ((double)value / (float)Math.Sqrt(2));                
                inputAcVoltage = Math.Round(inputAcVoltage, 0);
                UpdateObjectDictionary("DcBusVoltage", value);
                OnPropertyChanged("InputAcVoltage");
            }

            get
            {
                return dcBusVoltage;
            }
        }

        public ThermalFeedbackEnum ThermalFeedback
        {
            set
            {
                thermalFeedback = value;
                UpdateObjectDictionary("ThermalFeedback", value);
                OnPropertyChanged("ThermalFeedback");
            }

            get
            {
                return thermalFeedback;
            }
        }

        /// <summary>
        /// Represents the temperature above the indicates if a temperature fault occurred
        /// </summary>
        public ushort TempFault
        {
            set
            {
                tempFault = value;                
                UpdateObjectDictionary("TempFault", value);
                OnPropertyChanged("TempFault");
            }
            get
            {
                return tempFault;
            }
        }

       

        /// <summary>
        /// Represents the voltage value used by the drive to detect over voltage condition
        /// </summary>
        public uint OverVoltageThreshold
        {
            set
            {
                overVoltageThreshold = value;                
                UpdateObjectDictionary("OverVoltageThreshold", value);
                OnPropertyChanged("OverVoltageThreshold");
            }
            get
            {
                return overVoltageThreshold;
            }
        }

        /// <summary>
        /// Represents the voltage value used by the drive to detect under voltage condition
        /// </summary>
        public uint UnderVoltageThreshold
        {
            set
            {
                underVoltageThreshold = value;                
                UpdateObjectDictionary("UnderVoltageThreshold", value);
                OnPropertyChanged("UnderVoltageThreshold");
            }
            get
            {
                return underVoltageThreshold;
            }
        }

        public float Inductance
        {
            set
            {
                inductance = value;
                
                UpdateObjectDictionary("Inductance", value);
                OnPropertyChanged("Inductance");
            }

            get
            {
                return inductance;
            }
        }

        public float GridNominalFrequency
        {
            set
            {
                gridNominalFrequency = value;
                
                UpdateObjectDictionary("GridNominalFrequency", value);
                OnPropertyChanged("GridNominalFrequency");
            }

            get
            {
                return gridNominalFrequency;
            }
        }

        public uint RatedCurrent
        {
            set
            {
                ratedCurrent = value;
                // Keeps the absolute maximum current and recomputes its per-mille share against
                // the new rating. ratedCurrent is stored first because the MaximumCurrentCiA402
                // setter reads RatedCurrent. For example, MaximumCurrent 10 with a new rating of
                // 5000 gives 10 / 5 * 1000 = 2000.
                if (writeEnabled)
                {
                    double perMille = (double)(MaximumCurrent / (((float)value) / 1000.0f)) * 1000;
                    if (value > 0 && perMille <= ushort.MaxValue)
                        MaximumCurrentCiA402 = (ushort)perMille;
                }
                UpdateObjectDictionary("RatedCurrent", value);
                OnPropertyChanged("RatedCurrent");
                OnPropertyChanged("MaximumCurrent");
            }

            get
            {
                return ratedCurrent;
            }
        }

        public ushort MaximumCurrentCiA402
        {
            set
            {
                maximumCurrentCiA402 = value;
                // Both factors are scaled down by 1000: a rating of 5000 and a value of 2000 give
                // 5 * 2 = 10.
                maximumCurrent = (double)((float)RatedCurrent / 1000.0f) * (double)(value / 1000.0f);
                // Values above 100 round to whole units and the rest to two decimals; for example,
                // a rating of 80000 and a value of 1500 give 120, while 7.332 becomes 7.33.
                if (maximumCurrent > 100)
                {
                    maximumCurrent = Math.Round(maximumCurrent, 0);
                }
                else
                {
                    maximumCurrent = Math.Round(maximumCurrent, 2);
                }
                
                UpdateObjectDictionary("MaximumCurrentCiA402", value);
                OnPropertyChanged("MaximumCurrent");
            }

            get
            {
                return maximumCurrentCiA402;
            }
        }

        public double MaximumCurrent
        {
            set
            {
                // Negative entries are ignored and leave maximumCurrent as it was.
                if (value < 0)
                    return;

                // This setter never stores the field. It turns the value into the per-mille
                // setpoint, which the ushort cast truncates, and the MaximumCurrentCiA402 setter
                // then computes and rounds maximumCurrent from it. For example, 7.3333 at a rating
                // of 3000 gives 2444.43, stored as 2444 and shown back as 7.33. When
                // IsFeatureDefined is false, or the rating is 0 or the setpoint passes the ushort
                // range, the entry changes nothing.
                if (writeEnabled)
                {
                    double perMille = (double)(value / (((float)RatedCurrent / 1000.0f))) * 1000;
                    if (RatedCurrent > 0 && perMille <= ushort.MaxValue)
                        MaximumCurrentCiA402 = (ushort)perMille;

                }
            }

            get
            {
                return maximumCurrent;
            }
        }


        public ushort GridFrequencyTolerance {
            set {
                gridFrequencyTolerance = value;                
                UpdateObjectDictionary("GridFrequencyTolerance", value);
                OnPropertyChanged("GridFrequencyTolerance");
            }

            get {
                return gridFrequencyTolerance;
            }
        }

        public ushort GridVoltageTolerance {
            set {
                gridVoltageTolerance = value;                
                UpdateObjectDictionary("GridVoltageTolerance", value);
                OnPropertyChanged("GridVoltageTolerance");
            }

            get {
                return gridVoltageTolerance;
            }
        }


        #endregion

        #region Constructors

        public GridPecosParametersViewModel(Valrolor.DriveManager.Model.DriveAxis axis)
            : base(axis) {

            ViewModelName = "System Parameters";
            // InputAcVoltage and MaximumCurrent have no entry of their own here; they are derived
            // from DcBusVoltage, RatedCurrent and MaximumCurrentCiA402.
            AddProperty("DcBusVoltage", "dCBusVoltage");
            AddProperty("Inductance", "motorInductance");
            AddProperty("GridNominalFrequency", "grid_nominal_frequency");
            AddProperty("RatedCurrent", "motorRatedCurrent");
            AddProperty("MaximumCurrentCiA402", "maxCurrent");
            AddProperty("GridFrequencyTolerance", "grid_freq_fault_percentage");
            AddProperty("GridVoltageTolerance", "grid_volatge_fault_percentage");

            AddProperty("OverVoltageThreshold", "overVoltageThreshold");
            AddProperty("UnderVoltageThreshold", "underVoltageThreshold");
            AddProperty("ThermalFeedback", "motorSensorType");
            AddProperty("TempFault", "sensorTemperatureFault");
        }
        #endregion

    }
}
