/*
 * Edits a pump's maximum flow and displacement and turns them into speed, saturation and velocity
 * limits written to the drive. Flow, displacement and the two speed limits each exist twice: a
 * drive-side property and a _Display copy. For MaxFlow and CC the drive-side setter checks a new
 * value against the speed limits before storing it. The constructor loads every mapped parameter
 * with Update set to true, so MaxFlow and CC set during loading fill their display copies and fields unchecked. On
 * OK, the implied speed (flow times 1000 divided by displacement) must not exceed the motor or
 * pump speed limit. If it fits, the derived limits are written and Info turns green; otherwise it
 * turns red.
 */
using Valrolor.DriveManager.Model;
using System;
using System.Windows.Media;

namespace Valrolor.DriveManager.ViewModel
{
    public class PumpTuningViewModel : AbstractViewModel
    {
        private DriveAxis axis;

        public PumpTuningViewModel(DriveAxis axis) : base(axis)
        {
            this.axis = axis;
            // Each AddProperty pairs a property name with a drive parameter name; UpdateSync and
            // UpdateObjectDictionary look the pair up by the property name.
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
            AddProperty("MaxPumpSpeed", "max_vel_pump_gui");

            // Update stays true only while these initial reads run, so any MaxFlow or CC set
            // during them fills the display and stored fields instead of being checked and written back.
            this.Update = true;
            this.UpdateSync("Pres_sat");
            this.UpdateSync("Pres_vel_sat");
            this.UpdateSync("Pres_vel_sat_neg");
            this.UpdateSync("Pres_sat_neg");
            this.UpdateSync("MaximumSpeed");
            this.UpdateSync("MaximumVelocity");
            this.UpdateSync("MinimumVelocity");
            this.UpdateSync("MaxFlow");
            this.UpdateSync("CC");
            this.UpdateSync("MaxMotorSpeed");
            this.UpdateSync("MaxPumpSpeed");
            this.Update = false;
        }

        /// <summary>
        /// DelegateCommand for the OK button.
        /// </summary>
        private DelegateCommand okCommand;
        public System.Windows.Input.ICommand OKCommand
        {
            get
            {
                // Created on first read and reused afterwards, so every binding sees the same
                // command instance.
                this.okCommand = this.okCommand ?? new DelegateCommand(this.OKExecuted, this.OKCanExecute);
                return this.okCommand;
            }
        }

        /// <summary>
        /// Executed Condition of the OK command.
        /// </summary>
        private bool OKCanExecute()
        {
            // The button is always enabled; the range check happens inside OKExecuted.
            return true;
        }

        /// <summary>
        /// OK command enable by the CanExecute method.
        /// </summary>
        private void OKExecuted()
        {
            float maxSpeedMot = this.MaxMotorSpeed_Display;
            float maxSpeedPump = this.MaxPumpSpeed_Display;
            // Implied speed from the display values. Example: flow 30 and displacement 20 give 30
            // * 1000 / 20 = 1500, accepted only if both speed limits are at least 1500. A
            // displacement of 0 gives infinity, or NaN with zero flow, and both fail the
            // comparison against finite limits.
            float maxSpeedTmp = (((this.MaxFlow_Display) * 1000) / this.CC_Display);
            if (maxSpeedTmp <= maxSpeedMot && maxSpeedTmp <= maxSpeedPump)
            {
                this.OnPropertyChanged("MaxFlow_Display");
                this.UpdateObjectDictionary("MaxFlow", this.maxFlow_Display);
                this.OnPropertyChanged("CC_Display");
                this.UpdateObjectDictionary("CC", this.cc_Display);
                // The speed limits are committed from their display copies, because the display
                // setters never write to the drive.
                this.UpdateObjectDictionary("MaxMotorSpeed", this.MaxMotorSpeed_Display);
                this.UpdateObjectDictionary("MaxPumpSpeed", this.MaxPumpSpeed_Display);
                // The uint cast truncates, so 1500.9 becomes 1500; both saturations take the
                // untruncated speed.
                this.MaximumSpeed = (uint)((this.maxFlow_Display * 1000) / this.cc_Display);
                this.Pres_vel_sat = ((this.maxFlow_Display * 1000) / this.cc_Display);
                this.Pres_sat = ((this.maxFlow_Display * 1000) / this.cc_Display);
                // The negative saturation goes through Pres_vel_sat_neg, which truncates to a
                // whole number and also sets Pres_sat_neg.
                this.Pres_vel_sat_neg = (-1f) * this.Pres_vel_sat;
                // Multiplying by 2π/60 turns a per-minute revolution rate into radians per second,
                // so 1500 gives about 157.08; MinimumVelocity takes the same value with the
                // opposite sign.
                this.MaximumVelocity = ((this.maxFlow_Display * 1000 / this.cc_Display) * (2f * (float)Math.PI / 60f));
                this.MinimumVelocity = (-1f) * this.MaximumVelocity;
                // Only the display fields were checked; OK also copies them into the maxFlow and
                // cc fields.
                this.maxFlow = this.maxFlow_Display;
                this.cc = this.cc_Display;
                this.InfoColor = Brushes.Green;
                this.Info = Resources.UIStrings.labelPumpRightValues;
            }
            else
            {
                this.InfoColor = Brushes.Red;
                this.Info = Resources.UIStrings.labelPumpInvalidValues;
            }

        }

        /// <summary>
        /// True only during the constructor's initial reads, where it switches MaxFlow and CC to
        /// unchecked updates that are not written back.
        /// </summary>
        private bool update = false;
        public bool Update
        {
            get
            {
                return this.update;
            }
            set
            {
                this.update = value;
                this.OnPropertyChanged("Update");
            }
        }


        /// <summary>
        /// Result message of the last OK, shown in InfoColor.
        /// </summary>
        private string info = string.Empty;
        public string Info
        {
            get
            {
                return this.info;
            }
            set
            {
                this.info = value;
                this.OnPropertyChanged("Info");
            }
        }

        private Brush infoColor = Brushes.Black;
        public Brush InfoColor
        {
            get
            {
                return this.infoColor;
            }
            set
            {
                this.infoColor = value;
                this.OnPropertyChanged("InfoColor");
            }
        }


        private float maxMotorSpeed;
        public float MaxMotorSpeed
        {
            get
            {
                return this.maxMotorSpeed;
            }

            set
            {
                this.maxMotorSpeed = value;
                this.OnPropertyChanged("MaxMotorSpeed");
                this.UpdateObjectDictionary("MaxMotorSpeed", this.maxMotorSpeed);
                // Each drive-side speed limit is copied into its display field, which is what OK
                // compares against.
                this.MaxMotorSpeed_Display = value;
            }
        }

        private float maxPumpSpeed;
        public float MaxPumpSpeed
        {
            get
            {
                return this.maxPumpSpeed;
            }

            set
            {
                this.maxPumpSpeed = value;
                this.OnPropertyChanged("MaxPumpSpeed");
                this.UpdateObjectDictionary("MaxPumpSpeed", this.maxPumpSpeed);
                this.MaxPumpSpeed_Display = value;
            }
        }

        private float maxMotorSpeed_Display;
        public float MaxMotorSpeed_Display
        {
            get
            {
                return this.maxMotorSpeed_Display;
            }

            set
            {
                this.maxMotorSpeed_Display = value;
                this.OnPropertyChanged("MaxMotorSpeed_Display");
            }
        }

        private float maxPumpSpeed_Display;
        public float MaxPumpSpeed_Display
        {
            get
            {
                return this.maxPumpSpeed_Display;
            }

            set
            {
                this.maxPumpSpeed_Display = value;
                this.OnPropertyChanged("MaxPumpSpeed_Display");
            }
        }


        private uint maximumSpeed;
        public uint MaximumSpeed
        {
            get
            {
                return this.maximumSpeed;
            }
            set
            {
                this.maximumSpeed = value;
                this.UpdateObjectDictionary("MaximumSpeed", value);
                this.OnPropertyChanged("MaximumSpeed");
            }
        }

        private float maximumVelocity;
        public float MaximumVelocity
        {
            get
            {
                return this.maximumVelocity;
            }
            set
            {
                this.maximumVelocity = value;
                this.OnPropertyChanged("MaximumVelocity");
                this.UpdateObjectDictionary("MaximumVelocity", value);
            }
        }

        private float minimumVelocity;
        public float MinimumVelocity
        {
            get
            {
                return this.minimumVelocity;
            }
            set
            {
                this.minimumVelocity = value;
                this.OnPropertyChanged("MinimumVelocity");
                this.UpdateObjectDictionary("MinimumVelocity", value);
            }
        }

        private float maxFlow;
        public float MaxFlow
        {
            get
            {
                return this.maxFlow;
            }
            set
            {
                float max_speed_mot;
                float max_speed_pump;
                float max_speed_tmp;

                // A repeated value is ignored entirely, including in the display path.
                if (this.maxFlow != value)
                {
                    if (this.Update)
                    {
                        this.maxFlow = value;
                        this.MaxFlow_Display = value;
                    }
                    else
                    {
                        // The check uses the committed cc, not CC_Display; a rejected value leaves
                        // maxFlow unchanged and raises no notification.
                        max_speed_mot = this.MaxMotorSpeed;
                        max_speed_pump = this.MaxPumpSpeed;
                        max_speed_tmp = (((value) * 1000) / this.cc);
                        if (max_speed_tmp <= max_speed_mot && max_speed_tmp <= max_speed_pump)
                        {
                            this.maxFlow = value;
                            this.OnPropertyChanged("MaxFlow");
                            this.UpdateObjectDictionary("MaxFlow", this.maxFlow);
                            // The derived values use the same formula as OK, but the negative
                            // saturations and MinimumVelocity are not set here.
                            this.MaximumSpeed = (uint)((this.maxFlow * 1000) / this.cc);
                            this.Pres_vel_sat = ((this.maxFlow * 1000) / this.cc);
                            this.Pres_sat = ((this.maxFlow * 1000) / this.cc);
                            // MaximumVelocity is written only when the drive's object dictionary
                            // has a maximumVelocity entry.
                            if (this.Axis.OD.findObject("maximumVelocity") != null)
                            {
                                this.MaximumVelocity = ((this.maxFlow * 1000 / this.cc) * (2f * (float)Math.PI / 60f));
                            }
                        }
                    }
               }      
            }
        }

        
        private float maxFlow_Display;
        public float MaxFlow_Display
        {
            get
            {
                return this.maxFlow_Display;
            }
            set
            {
                // Notifies only on a real change, so repeated sets from the constructor or OK
                // raise nothing.
                if (this.maxFlow_Display != value)
                {
                    this.maxFlow_Display = value;
                    this.OnPropertyChanged("MaxFlow_Display");
                }
            }
        }

        private float pres_vel_sat;
        public float Pres_vel_sat
        {
            get
            {
                return this.pres_vel_sat;
            }
            set
            {
                this.pres_vel_sat = value;
                this.OnPropertyChanged("Pres_vel_sat");
                this.UpdateObjectDictionary("Pres_vel_sat", value);
            }
        }


        private float pres_vel_sat_neg;
        public float Pres_vel_sat_neg
        {
            get
            {
                return this.pres_vel_sat_neg;
            }
            set
            {
                if (this.pres_vel_sat_neg != value)
                {
                    // The (int) cast truncates toward zero, so -1500.7 becomes -1500; the same
                    // truncated value goes to Pres_sat_neg and to the drive write below.
                    this.Pres_sat_neg = this.pres_vel_sat_neg = (int)value;
                    this.OnPropertyChanged("Pres_vel_sat_neg");
                    this.UpdateObjectDictionary("Pres_vel_sat_neg", this.pres_vel_sat_neg);
                }
            }
        }

        private float pres_sat;
        public float Pres_sat
        {
            get
            {
                return this.pres_sat;
            }
            set
            {
                this.pres_sat = value;
                this.OnPropertyChanged("Pres_sat");
                this.UpdateObjectDictionary("Pres_sat", value);
            }
        }

        private float pres_sat_neg;
        public float Pres_sat_neg
        {
            get
            {
                return this.pres_sat_neg;
            }
            set
            {
                // The field holds the value truncated to a whole number, while the drive receives
                // the value as passed.
                this.pres_sat_neg = (int)value;
                this.OnPropertyChanged("Pres_sat_neg");
                this.UpdateObjectDictionary("Pres_sat_neg", value);
            }
        }

        private float cc;
        public float CC
        {
            get
            {
                return this.cc;
            }
            set
            {
                float max_speed_mot;
                float max_speed_pump;
                float max_speed_tmp;

                if (this.cc != value)
                {
                    if (this.Update)
                    {
                        this.cc = value;
                        this.CC_Display = value;
                    }      
                    else
                    {
                        // The new displacement is checked against the committed MaxFlow: flow 30
                        // with displacement 15 implies 2000, which is rejected if either speed
                        // limit is below 2000.
                        float tmp = value;
                        max_speed_mot = this.MaxMotorSpeed;
                        max_speed_pump = this.MaxPumpSpeed;
                        max_speed_tmp = (((this.MaxFlow * 1000) / tmp));
                        if (max_speed_tmp <= max_speed_mot && max_speed_tmp <= max_speed_pump)
                        {
                            this.cc = value;
                            this.OnPropertyChanged("CC");
                            this.UpdateObjectDictionary("CC", this.CC);
                            // Convert.ToUInt32 rounds to the nearest integer, with halves going to
                            // the even one, whereas the MaxFlow setter's cast truncates; 1500.6
                            // becomes 1501 here and 1500 there.
                            this.MaximumSpeed = Convert.ToUInt32((this.maxFlow * 1000) / this.cc);
                            this.Pres_vel_sat = ((this.maxFlow * 1000) / this.cc);
                            this.Pres_sat = ((this.maxFlow * 1000) / this.cc);
                            if (this.Axis.OD.findObject("maximumVelocity") != null)
                            {
                                this.MaximumVelocity = ((this.maxFlow * 1000 / this.cc) * (2f * (float)Math.PI / 60f));
                            }
                        }
                    }
               }
            }
        }

        private float cc_Display;
        public float CC_Display
        {
            get
            {
                return this.cc_Display;
            }
            set
            {
                if (this.cc_Display != value)
                {
                    this.cc_Display = value;
                    this.OnPropertyChanged("CC_Display");
                }
            }
        }
    }
}
