/*
 * Lets the user set a pump's maximum flow and displacement and derives the motor speed and
 * saturation limits that are written to the drive. Each property is mapped to a drive object in
 * the constructor and loaded with UpdateSync while Update is true; in that state the MaxFlow and
 * CC setters fill only the _Display copies the form edits. OKExecuted checks the required speed,
 * flow × 1000 / displacement, against both the motor and pump speed limits. If the speed fits, it
 * writes flow, displacement, speed limits and positive and negative saturation in one pass, and it
 * reports the outcome through Info and InfoColor.
 */
using Valrolor.DriveManager.Model;
using System;
using System.Windows.Input;
using System.Windows.Media;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;

namespace Valrolor.DriveManager.ViewModel
{
    public class PumpTuningViewModel:AbstractViewModel
    {
        #region Private Attributes

        private DriveAxis axis;

        private string info = string.Empty;

        /// <summary>
        /// Black until OK is first pressed; afterwards green on success and red on rejection.
        /// </summary>
        private Brush infoColor = Brushes.Black;

        private DelegateCommand okCommand;

        /// <summary>
        /// While true, the MaxFlow and CC setters copy into their _Display fields instead of
        /// validating and writing to the drive.
        /// </summary>
        private bool update;

        private float maxMotorSpeed;

        private float maxPumpSpeed;

        /// <summary>
        /// The _Display fields hold the values edited on the form; OKExecuted reads these and not
        /// the drive-side fields.
        /// </summary>
        private float maxMotorSpeed_Display;

        private float maxPumpSpeed_Display;

        private UInt32 maximumSpeed;

        private float maximumVelocity;

        private float minimumVelocity;

        private float maxFlow;

        private float maxFlow_Display;

        private float pres_vel_sat;

        private float pres_vel_sat_neg;

        private float pres_sat;

        private float pres_sat_neg;

        private float cc;

        private float cc_Display;

        #endregion

        #region Constructor

        public PumpTuningViewModel(DriveAxis axis) : base(axis)
       {
			this.axis = axis;

			AddProperty("Pres_sat", "pres_SAT");           
			AddProperty("Pres_vel_sat", "pres_VEL_SAT");
			AddProperty("Pres_vel_sat_neg", "pres_VEL_SATNEG");
			AddProperty("Pres_sat_neg", "pres_SATNEG");            
			AddProperty("MaximumSpeed", "maxMotorSpeed");        
			AddProperty("MaxFlow", "PressureAlarm3Window");        
			AddProperty("CC", "Cilindrata");        
			AddProperty("MaximumVelocity", "maximumVelocity");        
			AddProperty("MinimumVelocity", "minimumVelocity");        
            AddProperty("MaxMotorSpeed", "max_vel_mot_gui");
            AddProperty("MaxPumpSpeed","max_vel_pump_gui");



            // Update brackets the initial loads, so drive values fill the _Display copies without
            // running the flow and displacement check.
            Update = true;

			UpdateSync("Pres_sat");
			UpdateSync("Pres_vel_sat");
			UpdateSync("Pres_vel_sat_neg");
			UpdateSync("Pres_sat_neg");
			UpdateSync("MaximumSpeed");
			UpdateSync("MaximumVelocity");
			UpdateSync("MinimumVelocity");
			UpdateSync("MaxFlow");
			UpdateSync("CC");
            UpdateSync("MaxMotorSpeed");
            UpdateSync("MaxPumpSpeed");
            Update = false;

		}
        #endregion

        #region OK Command

        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(this.OKExecuted, this.OKCanExecute);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Always enabled; validation happens inside OKExecuted.
        /// </summary>
        private bool OKCanExecute()
        {
            return true;
        }

        private void OKExecuted()
        {
            // Required speed from the form values. Example: flow 60 with displacement 20 gives 60
            // × 1000 / 20 = 3000, which is accepted only if both display speed limits are at least
            // 3000. A displacement of 0 gives infinity or NaN, both fail the comparison, and the
            // red branch runs.
            float _Q_max = (MaxFlow_Display * 1000) / CC_Display;
            if (_Q_max <= MaxMotorSpeed_Display && _Q_max <= MaxPumpSpeed_Display)
            {
                OnPropertyChanged("MaxFlow_Display");
                UpdateObjectDictionary("MaxFlow", maxFlow_Display);

                OnPropertyChanged("CC_Display");
                UpdateObjectDictionary("CC", cc_Display);

                // The speed limits are also written from their display copies, so edits to them
                // reach the drive only here.
                UpdateObjectDictionary("MaxMotorSpeed", maxMotorSpeed_Display);
                UpdateObjectDictionary("MaxPumpSpeed", maxPumpSpeed_Display);

                // The cast truncates: 2999.7 becomes 2999.
                MaximumSpeed = (UInt32)((maxFlow_Display * 1000) / cc_Display);
                Pres_vel_sat = ((maxFlow_Display * 1000) / cc_Display);
                Pres_sat = ((maxFlow_Display * 1000) / cc_Display);
                // This must follow Pres_vel_sat because it negates the field just set, and its
                // setter also sets Pres_sat_neg. With the 3000 example, both become -3000.
                Pres_vel_sat_neg = (-1.0f * pres_vel_sat);

                // rpm -> rad/sec
                MaximumVelocity = ((float)((maxFlow_Display * 1000) / cc_Display) * 2.0f * (float)Math.PI / 60.0f);
                // With 3000 rpm, MaximumVelocity is 3000 × 2π / 60 ≈ 314.16, and MinimumVelocity
                // is its negative, ≈ -314.16.
                MinimumVelocity = -1.0f * MaximumVelocity;
                InfoColor = Brushes.Green;
                Info = UIStrings.labelPumpRightValues;
            }
            else
            {
                InfoColor = Brushes.Red;
                Info = UIStrings.labelPumpInvalidValues;
            }

        }

        #endregion

        #region Public Properties

        public bool Update
        {
            get { return update; }
            set
            {
                update = value;
                OnPropertyChanged("Update");
            }
        }

        public string Info
        {
            get
            {
                return info;
            }
            set
            {
                info = value;
                OnPropertyChanged("Info");
            }
        }

        public Brush InfoColor
        {
            get
            {
                return infoColor;
            }
            set
            {
                infoColor = value;
                OnPropertyChanged("InfoColor");
            }
        }

        public float MaxMotorSpeed
        {
            get { return maxMotorSpeed; }
            set
            {
                maxMotorSpeed = value;
                OnPropertyChanged("MaxMotorSpeed");
                UpdateObjectDictionary("MaxMotorSpeed", maxMotorSpeed);
                // Also refreshes the display copy, so loading this value during construction seeds
                // the limit OKExecuted checks against.
                MaxMotorSpeed_Display = value;
            }
        }

        public float MaxPumpSpeed
        {
            get { return maxPumpSpeed; }
            set
            {
                maxPumpSpeed = value;
					OnPropertyChanged("MaxPumpSpeed");
					UpdateObjectDictionary("MaxPumpSpeed", maxPumpSpeed);
                    MaxPumpSpeed_Display = value;
            }
        }

        public float MaxMotorSpeed_Display
        {
            get { return maxMotorSpeed_Display; }
            set
            {
                maxMotorSpeed_Display = value;
                OnPropertyChanged("MaxMotorSpeed_Display");
            }
        }

        public float MaxPumpSpeed_Display
        {
            get { return maxPumpSpeed_Display; }
            set
            {
                maxPumpSpeed_Display = value;
                OnPropertyChanged("MaxPumpSpeed_Display");
           
            }
        }

        /// <summary>
        /// Every assignment writes to the drive; callers compute the value from flow and
        /// displacement first.
        /// </summary>
        public UInt32 MaximumSpeed
        {
            get { return maximumSpeed; }
            set
            {
                maximumSpeed = value;
                UpdateObjectDictionary("MaximumSpeed", value);
                OnPropertyChanged("MaximumSpeed");
            }
        }

        public float MaximumVelocity
        {
            get { return maximumVelocity; }
            set
            {
                maximumVelocity = value;
                OnPropertyChanged("MaximumVelocity");
                UpdateObjectDictionary("MaximumVelocity", value);
            }
        }

        public float MinimumVelocity
        {
            get { return minimumVelocity; }
            set
            {
                minimumVelocity = value;
                OnPropertyChanged("MinimumVelocity");
                UpdateObjectDictionary("MinimumVelocity", value);
            }
        }

        public float MaxFlow
        {
            get
            {
                return maxFlow;
            }
            set
            {
                // Outside Update mode the new flow is checked against MaxMotorSpeed and
                // MaxPumpSpeed, not the display copies, using the current cc. A rejected value
                // changes nothing and raises no notification. In Update mode maxFlow itself stays
                // as it was.
                if (maxFlow != value)
                {
                    if (Update)
                    {
                        MaxFlow_Display = value;
                    }
                    else
                    {
                        float _Q_max = (value * 1000) / cc;
                        if (_Q_max <= MaxMotorSpeed && _Q_max <= MaxPumpSpeed)
                        {
                            maxFlow = value;
                            OnPropertyChanged("MaxFlow");
                            UpdateObjectDictionary("MaxFlow", maxFlow);

                            MaximumSpeed = (UInt32)((maxFlow * 1000) / cc);
                            Pres_vel_sat = ((maxFlow * 1000) / cc);
                            Pres_sat = ((maxFlow * 1000) / cc);

                            // MaximumVelocity is written only when the drive has that object.
                            if (Axis.OD.findObject("maximumVelocity") != null)
                            {
                                // rpm -> rad/sec
                                MaximumVelocity = ((float)((maxFlow * 1000) / cc) * 2.0f * (float)Math.PI) / 60.0f;
                            }
                        }
                    }
                }
            }
        }

        public float MaxFlow_Display
        {
            get
            {
                return maxFlow_Display;
            }
            set
            {
                if (maxFlow_Display != value)
                {
                    maxFlow_Display = value;
                    OnPropertyChanged("MaxFlow_Display");
                }
            }
        }

        public float Pres_vel_sat
        {
            get { return pres_vel_sat; }
            set
            {
                pres_vel_sat = value;
                OnPropertyChanged("Pres_vel_sat");
                UpdateObjectDictionary("Pres_vel_sat", value);
            }
        }

        public float Pres_vel_sat_neg
        {
            get
            {
                return pres_vel_sat_neg;
            }
            set
            {
                if (pres_vel_sat_neg != value)
                {
                    // Truncates toward zero before storing: -3000.7 becomes -3000. The same whole
                    // value is assigned to Pres_sat_neg, whose setter writes it to the drive as
                    // well.
                    int _PressureVelSatNeg = (int)value;
                    Pres_sat_neg=pres_vel_sat_neg = (float)_PressureVelSatNeg;
                    OnPropertyChanged("Pres_vel_sat_neg");
                    UpdateObjectDictionary("Pres_vel_sat_neg", pres_vel_sat_neg);
                }
            }
        }

        public float Pres_sat
        {
            get { return pres_sat; }
            set
            {
                pres_sat = value;
                OnPropertyChanged("Pres_sat");
                UpdateObjectDictionary("Pres_sat", value);
            }
        }

        public float Pres_sat_neg
        {
            get { return pres_sat_neg; }
            set
            {
                // Stored truncated toward zero; for example, -12.9 becomes -12.
                pres_sat_neg = (int)value;       
                OnPropertyChanged("Pres_sat_neg");
                UpdateObjectDictionary("Pres_sat_neg", value);
            }
        }

        public float CC
        {
            get { return cc; }
            set
            {
                if (cc != value)
                {
                    if (Update)
                    {
                        CC_Display = value;
                    }
                    else
                    {
                        Single _cc = value;
                        // The new displacement is checked against the current maxFlow before it is
                        // accepted. Example: maxFlow 60 with a new CC of 15 needs 4000, which is
                        // rejected if either speed limit is below 4000.
                        Single _Q_max = (maxFlow * 1000) / _cc;

                        if (_Q_max <= MaxMotorSpeed && _Q_max <= MaxPumpSpeed)
                        {
                            cc = value;
                            OnPropertyChanged("CC");
                            UpdateObjectDictionary("CC", CC);

                            // Convert.ToUInt32 rounds to the nearest integer, with ties to even,
                            // while the MaxFlow setter truncates with a cast: 2999.6 gives 3000
                            // here and 2999 there.
                            MaximumSpeed = Convert.ToUInt32((maxFlow * 1000) / cc);
                            Pres_vel_sat = (maxFlow * 1000) / cc;
                            Pres_sat = (maxFlow * 1000) / cc;

                            // As in MaxFlow, MaximumVelocity is written only when the drive has
                            // that object.
                            if (Axis.OD.findObject("maximumVelocity") != null)
                            {
                                // rpm -> rad/sec
                                MaximumVelocity = ((float)((maxFlow * 1000) / cc) * 2.0f * (float)Math.PI) / 60.0f;
                            }
                        }
                    }
                }
            }
        }

        public float CC_Display
        {
            get
            {
                return cc_Display;
            }
            set
            {
                if (cc_Display != value)
                {
                    cc_Display = value;
                    OnPropertyChanged("CC_Display");
                }
            }
        }

        #endregion
}
}
