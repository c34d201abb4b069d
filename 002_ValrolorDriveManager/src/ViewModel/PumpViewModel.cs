/*
 * Presents the pump parameters of one DriveAxis as bindable properties. Most setters store the
 * value, raise OnPropertyChanged and pass it to UpdateObjectDictionary under the name the
 * constructor registered with AddProperty. Some values are derived from others: CC and MaxFlow
 * recompute MaximumSpeed, Pres_vel_sat and Pres_sat, and also the velocity values when the axis
 * dictionary has "maximumVelocity"; D, D1 and D2 recompute S1, S2 and FK. Rotation is mirrored by
 * the CW/CCW pair, and Flag_Vneg and Enable2ndPressureSensor by bool "_display" twins. The
 * constructor registers the optional entries only when Axis.OD.findObject finds them, then syncs
 * the values and derives the bool flags from them.
 */
using System;
using Valrolor.DriveManager.Model;
using System.Windows.Input;
using System.Windows.Threading;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.Resources;
using System.Windows;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
using System.Windows.Controls;

namespace Valrolor.DriveManager.ViewModel
{
    public class PumpViewModel : AbstractViewModel
    {

        #region Private Members

        /// <summary>
        /// Kept apart from the base Axis so ShowsPumpTuningExecuted can pass the same axis to a new
        /// PumpTuningViewModel.
        /// </summary>
        private DriveAxis axis;
        private Single pmax;
        private Single pmin;
        private Single timerOverunderpressure;
        private Single timerOverflow;
        private Single sensorVoltagePmin;
        private Single sensorVoltagePmax;
        private Single referenceVoltagePmin;
        private Single referenceVoltagePmax;
        private Single referencePmin;
        private Single referencePmax;
        /// <summary>
        /// Starts at 1 while cW and cCW both start false, so the flags only line up with the value
        /// after the constructor sets CW or CCW.
        /// </summary>
        private Int16 rotation = 1;
        private bool cW;
        private bool cCW;
        private Single pmaxSensor;
        private Single pminSensor;
        private Single cc;
        private UInt16 flag_Vneg;
        private bool flag_Vneg_display;
        private Int16 enable2ndPressureSensor;
        private bool enable2ndPressureSensor_display;
        /// <summary>
        /// 145 is the height used when the second sensor is enabled; 30 is used when it is disabled
        /// or its entry is absent.
        /// </summary>
        private int grpBox_AP_SP_Height = 145;
        private bool is2ndPressureSensorPresent;
        private bool isDsPump112OrNewer;
        private Single s1;
        private Single s2;
        /// <summary>
        /// With the defaults d=2 and d1=d2=1, both areas are π·(4−1)/4 ≈ 2.356, so AreaCalculation
        /// does not hit its zero-area warning.
        /// </summary>
        private Single d = 2;
        private Single d1 = 1;
        private Single d2 = 1;
        private Int16 fk = 1;
        private Single maximumVelocityDisplay;
        private Single minimumVelocityDisplay;
        private Single maxFlow;
        private Single pres_filt_b1;
        private Single pres_vel_sat;
        private Single pres_sat;
        private UInt32 maximumSpeed;
        private Single maximumVelocity;
        private Single minimumVelocity;

        private DelegateCommand showsPumpTuning;
        private AbstractViewModel activeViewModel;
        private Control activeItem;

        #endregion


        #region Public Properties

        public float Pmax
        {
            get { return pmax; }
            set
            {
                pmax = value;
                OnPropertyChanged("Pmax");
                UpdateObjectDictionary("Pmax", pmax);
            }
        }

        public float Pmin
        {
            get { return pmin; }
            set
            {
                pmin = value;
                OnPropertyChanged("Pmin");
                UpdateObjectDictionary("Pmin", pmin);
            }
        }

        public Single TimerOverunderpressure
        {
            get { return timerOverunderpressure; }
            set
            {
                timerOverunderpressure = value;
                OnPropertyChanged("TimerOverunderpressure");
                UpdateObjectDictionary("TimerOverunderpressure", timerOverunderpressure);
            }
        }

        public Single TimerOverflow
        {
            get { return timerOverflow; }
            set
            {
                timerOverflow = value;
                OnPropertyChanged("TimerOverflow");
                UpdateObjectDictionary("TimerOverflow", timerOverflow);
            }
        }

        public Single SensorVoltagePmin
        {
            get { return sensorVoltagePmin; }
            set
            {
                sensorVoltagePmin = value;
                OnPropertyChanged("SensorVoltagePmin");
                UpdateObjectDictionary("SensorVoltagePmin", sensorVoltagePmin);
            }
        }

        public Single SensorVoltagePmax
        {
            get { return sensorVoltagePmax; }
            set
            {
                sensorVoltagePmax = value;
                OnPropertyChanged("SensorVoltagePmax");
                UpdateObjectDictionary("SensorVoltagePmax", sensorVoltagePmax);
            }
        }

        public Single ReferenceVoltagePmin
        {
            get { return referenceVoltagePmin; }
            set
            {
                referenceVoltagePmin = value;
                OnPropertyChanged("ReferenceVoltagePmin");
                UpdateObjectDictionary("ReferenceVoltagePmin", referenceVoltagePmin);
            }
        }

        public Single ReferenceVoltagePmax
        {
            get { return referenceVoltagePmax; }
            set
            {
                referenceVoltagePmax = value;
                OnPropertyChanged("ReferenceVoltagePmax");
                UpdateObjectDictionary("ReferenceVoltagePmax", referenceVoltagePmax);
            }
        }

        public Single ReferencePmin
        {
            get { return referencePmin; }
            set
            {
                referencePmin = value;
                OnPropertyChanged("ReferencePmin");
                UpdateObjectDictionary("ReferencePmin", referencePmin);
            }
        }

        public Single ReferencePmax
        {
            get { return referencePmax; }
            set
            {
                referencePmax = value;
                OnPropertyChanged("ReferencePmax");
                UpdateObjectDictionary("ReferencePmax", referencePmax);
            }
        }

        /// <summary>
        /// The guard means re-assigning the current value does nothing. Only 1 and -1 move the
        /// CW/CCW flags; any other value, such as 0, is stored and written but the flags keep their
        /// old state.
        /// </summary>
        public Int16 Rotation
        {
            get { return rotation; }
            set
            {
                if (rotation != value)
                {
                    rotation = value;

                    if (rotation == 1)
                    {
                        // This inner check skips the notifications when CW is already true, for
                        // example when the CW setter itself led here.
                        if (cW == false)
                        {
                            cW = true;
                            OnPropertyChanged("CW");

                            cCW = !cW;
                            OnPropertyChanged("CCW");
                        }
                    }

                    if (rotation == -1)
                    {
                        if (cCW == false)
                        {
                            cCW = true;
                            OnPropertyChanged("CCW");

                            cW = !cCW;
                            OnPropertyChanged("CW");
                        }
                    }

                    OnPropertyChanged("Rotation");
                    UpdateObjectDictionary("Rotation", rotation);
                }
 
            }
        }

        /// <summary>
        /// Acts only when the value becomes true. An assignment of false, which a radio-button
        /// binding sends for the unchecked button, is ignored; clearing CW is left to the CCW path.
        /// </summary>
        public bool CW
        {
            get { return cW; }
            set
            {
                if ((cW != value) && (value == true))
                {
                    if (value == true)
                    {
                        Rotation = 1;
                    }

                    // Rotation is synced again right after being set. The flags below change only
                    // if Rotation still equals 1 after that sync; otherwise they keep their state,
                    // so the UI follows what Rotation holds.
                    UpdateSync("Rotation");

                    if (Rotation == 1)
                    {
                        cW = value;
                        OnPropertyChanged("CW");

                        cCW = !cW;
                        OnPropertyChanged("CCW");
                    }
                }
            }
        }

        public bool CCW
        {
            get { return cCW; }
            set
            {
                // Mirrors CW: only a change to true counts, and the flags are set only if Rotation
                // is still -1 after the sync.
                if ((cCW != value) && (value == true))
                {
                    if (value == true)
                    {
                        Rotation = -1;
                    }

                    UpdateSync("Rotation");

                    if (Rotation == -1)
                    {
                        cCW = value;
                        OnPropertyChanged("CCW");

                        cW = !cCW;
                        OnPropertyChanged("CW");
                    }
                }
            }
        }

        public Single PmaxSensor
        {
            get { return pmaxSensor; }
            set
            {
                pmaxSensor = value;
                OnPropertyChanged("PmaxSensor");
                UpdateObjectDictionary("PmaxSensor", pmaxSensor);
            }
        }

        public Single PminSensor
        {
            get { return pminSensor; }
            set
            {
                pminSensor = value;
                OnPropertyChanged("PminSensor");
                UpdateObjectDictionary("PminSensor", pminSensor);
            }
        }

        public Single CC
        {
            get { return cc; }
            set
            {
                // The guard skips equal values, so re-sending the same displacement does not
                // recompute the derived limits.
                if (cc != value)
                {
                    cc = value;
                    OnPropertyChanged("CC");
                    UpdateObjectDictionary("CC", CC);

                    // A zero cc stops here, before any division, so the derived speed and
                    // saturation values keep their previous contents.
                    if (cc == 0)
                        return;

                    // For example, maxFlow 10 and cc 20 give 10·1000/20 = 500 for MaximumSpeed,
                    // Pres_vel_sat and Pres_sat. Convert.ToUInt32 rounds to the nearest whole
                    // number, with ties going to the even one, so 666.67 becomes 667.
                    this.MaximumSpeed = Convert.ToUInt32(maxFlow * 1000 / cc);
                    this.Pres_vel_sat = maxFlow * 1000 / cc;
                    this.Pres_sat = maxFlow * 1000 / cc;

                    // Uses the same dictionary check as the constructor's registration of
                    // MaximumVelocity, so the velocity values are only set when that entry exists.
                    if (Axis.OD.findObject("maximumVelocity") != null)
                    {
                        MaximumVelocityDisplay = maxFlow * 1000 / cc;

                        // The display keeps the raw quotient, while MaximumVelocity is multiplied
                        // by 2π/60. For example, 500 becomes about 52.36.
                        this.MaximumVelocity = MaximumVelocityDisplay * (2 * (float)Math.PI) / 60.0f;
                    }
                   
                }

            }
        }

        /// <summary>
        /// A value of 1 turns the display flag on and any other value turns it off. The two setters
        /// call each other, and the display setter's change guard ends the chain. Tracing
        /// Flag_Vneg=1 while the display is false: the display flag becomes true and sets
        /// Flag_Vneg=1 again. That inner call finds the display already true, so it stops and
        /// writes. Then the outer call notifies and writes as well.
        /// </summary>
        public UInt16 Flag_Vneg
        {
            get { return flag_Vneg; }

            set
            {
                flag_Vneg = value;

                if (flag_Vneg == 1)
                {
                    Flag_Vneg_display = true;
                }
                else
                {
                    Flag_Vneg_display = false;
                }
                OnPropertyChanged("Flag_Vneg");
                UpdateObjectDictionary("Flag_Vneg", value);

            }
        }

        public bool Flag_Vneg_display
        {
            get { return flag_Vneg_display; }
            set
            {
                // This change guard is what stops the mutual recursion with Flag_Vneg; without it,
                // the two setters would call each other without end.
                if (flag_Vneg_display != value)
                {
                    flag_Vneg_display = value;

                    if (flag_Vneg_display == true)
                    {
                        Flag_Vneg = 1;
                    }
                    else
                    {
                        Flag_Vneg = 0;
                    }
                    OnPropertyChanged("Flag_Vneg_display");
                }
            }
        }

        public Int16 Enable2ndPressureSensor
        {
            get { return enable2ndPressureSensor; }

            set
            {
                // Follows the same two-way pattern as Flag_Vneg: 1 means enabled, anything else
                // means disabled, and the display setter's guard ends the mutual calls.
                enable2ndPressureSensor = value;

                if (enable2ndPressureSensor == 1)
                {
                    Enable2ndPressureSensor_display = true;
                }
                else
                {
                    Enable2ndPressureSensor_display = false;
                }
                // The group box height follows the same test: 145 when the value is 1, and 30 for
                // any other value.
                if(this.Enable2ndPressureSensor == 1)
                    this.GrpBox_AP_SP_Height = 145;
                else
                    this.GrpBox_AP_SP_Height = 30;
                OnPropertyChanged("Enable2ndPressureSensor");
                UpdateObjectDictionary("Enable2ndPressureSensor", value);

            }
        }

        public bool Enable2ndPressureSensor_display
        {
            get { return enable2ndPressureSensor_display; }
            set
            {
                if (enable2ndPressureSensor_display != value)
                {
                    enable2ndPressureSensor_display = value;

                    if (enable2ndPressureSensor_display == true)
                    {
                        Enable2ndPressureSensor = 1;
                    }
                    else
                    {
                        Enable2ndPressureSensor = 0;
                    }
                    OnPropertyChanged("Enable2ndPressureSensor_display");
                }
            }
        }

        public Int32 GrpBox_AP_SP_Height
        {
            get { return grpBox_AP_SP_Height; }

            set
            {
                grpBox_AP_SP_Height = value;

                OnPropertyChanged("GrpBox_AP_SP_Height");

            }
        }

        /// <summary>
        /// Set to true only in the constructor, when the "enable_2P_sensor" entry is found; no code
        /// here sets it back to false.
        /// </summary>
        public bool Is2ndPressureSensorPresent
        {
            get { return is2ndPressureSensorPresent; }

            set
            {
                is2ndPressureSensorPresent = value;

                OnPropertyChanged("Is2ndPressureSensorPresent");

            }
        }

        /// <summary>
        /// Set to true when "max_vel_mot_gui" exists in the axis dictionary, and never reset in
        /// this class.
        /// </summary>
        public bool IsDsPump112OrNewer
        {
            get { return isDsPump112OrNewer; }

            set
            {
                isDsPump112OrNewer = value;

                OnPropertyChanged("IsDsPump112OrNewer");

            }
        }

        public Single S1
        {
            get { return s1; }
            set
            {
                s1 = value;
                OnPropertyChanged("S1");
                UpdateObjectDictionary("S1", s1);
            }
        }

        public Single S2
        {
            get { return s2; }
            set
            {
                s2 = value;
                OnPropertyChanged("S2");
                UpdateObjectDictionary("S2", s2);
            }
        }

        /// <summary>
        /// AreaCalculation runs before D is notified and written, so the recomputed S1, S2 and FK
        /// reach the dictionary through their own setters before D does.
        /// </summary>
        public Single D
        {
            get { return d; }
            set
            {
                d = value;
                AreaCalculation();
                OnPropertyChanged("D");
                UpdateObjectDictionary("D", d);
            }
        }

        public Single D1
        {
            get { return d1; }
            set
            {
                d1 = value;
                AreaCalculation();
                OnPropertyChanged("D1");
                UpdateObjectDictionary("D1", d1);
            }
        }

        public Single D2
        {
            get { return d2; }
            set
            {
                d2 = value;
                AreaCalculation();
                OnPropertyChanged("D2");
                UpdateObjectDictionary("D2", d2);
            }
        }

        public Int16 FK
        {
            get { return fk; }
            set
            {
                fk = value;
                OnPropertyChanged("FK");
                UpdateObjectDictionary("FK", fk);
            }
        }

        /// <summary>
        /// Each area is π·(d² − dx²)/4, the area between two diameters. For example, with d=2,
        /// d1=1.5 and d2=1, area1 ≈ 1.374 and area2 ≈ 2.356, so FK becomes 2. This runs only when
        /// writeEnabled is true. If either area is exactly 0, for instance when d1 equals d, a
        /// warning box appears and S1, S2 and FK are left unchanged.
        /// </summary>
        void AreaCalculation()
        {
            if (writeEnabled == true)
            {
                Single area1 = (Single)(((Math.PI * (Math.Pow(d, 2) - (Math.Pow(d1, 2)))) / 4));
                Single area2 = (Single)(((Math.PI * (Math.Pow(d, 2) - (Math.Pow(d2, 2)))) / 4));

                if (area1 != 0 && area2 != 0)
                {
                    S1 = area1;
                    S2 = area2;

                    // Equal areas count as the first case, so FK is 1 when area1 ≥ area2 and 2
                    // only when area1 is strictly smaller.
                    if (area1 >= area2)
                    {
                        FK = 1;
                    }
                    else if (area1 < area2)
                    {
                        FK = 2;
                    }
                }
                else
                {
                    MessageBox.Show("Valori errati!", "Attenzione!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// The display-only velocity values notify the UI but are never written to the dictionary.
        /// </summary>
        public Single MaximumVelocityDisplay
        {
            get { return maximumVelocityDisplay; }
            set
            {
                maximumVelocityDisplay = value;
                OnPropertyChanged("MaximumVelocityDisplay");
            }
        }

        public Single MinimumVelocityDisplay
        {
            get { return minimumVelocityDisplay; }
            set
            {
                minimumVelocityDisplay = value;
                OnPropertyChanged("MinimumVelocityDisplay");
            }
        }

        public Single MaxFlow
        {
            get { return maxFlow; }
            set
            {
                // Uses the same derivation as CC, with the current cc as divisor. The (uint) cast
                // drops the fraction instead of rounding, so 666.67 gives 666 here but 667 through
                // the CC setter.
                if (maxFlow != value)
                {
                    maxFlow = value;
                    OnPropertyChanged("MaxFlow");
                    UpdateObjectDictionary("MaxFlow", maxFlow);

                    this.MaximumSpeed = (uint)(maxFlow * 1000 / cc);
                    this.Pres_vel_sat = maxFlow * 1000 / cc;
                    this.Pres_sat = maxFlow * 1000 / cc;

                    if (Axis.OD.findObject("maximumVelocity") != null)
                    {
                        MaximumVelocityDisplay = maxFlow * 1000 / cc;

                        this.MaximumVelocity = MaximumVelocityDisplay * (2 * (float)Math.PI) / 60.0f;
                    }
                    
                }

            }
        }

		public Single Pres_filt_b1
        {
            get { return pres_filt_b1; }
            set
            {
                pres_filt_b1 = value;
                UpdateObjectDictionary("Pres_filt_b1", pres_filt_b1);
                OnPropertyChanged("Pres_filt_b1");
            }
        }

		public Single Pres_vel_sat
        {
            get { return pres_vel_sat; }
            set
            {
                this.pres_vel_sat = value;
                OnPropertyChanged("Pres_vel_sat");
                UpdateObjectDictionary("Pres_vel_sat", value);
            }
        }

        public Single Pres_sat
        {
            get { return pres_sat; }
            set
            {
                this.pres_sat = value;
                OnPropertyChanged("Pres_sat");
                UpdateObjectDictionary("Pres_sat", value);
            }
        }

       /// <summary>
       /// Registered against the "maxMotorSpeed" key, and filled by both the CC and MaxFlow
       /// setters.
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

        /// <summary>
        /// Registered only when the "maximumVelocity" entry exists; otherwise the setter still runs
        /// from CC or MaxFlow but has no registered key.
        /// </summary>
        public Single MaximumVelocity
        {
            get { return maximumVelocity; }
            set
            {
                maximumVelocity = value;
                OnPropertyChanged("MaximumVelocity");
                UpdateObjectDictionary("MaximumVelocity", value);
            }
        }

        public Single MinimumVelocity
        {
            get { return minimumVelocity; }
            set
            {
                minimumVelocity = value;
                OnPropertyChanged("MinimumVelocity");
                UpdateObjectDictionary("MinimumVelocity", value);
            }
        }
        #endregion

        #region Constructor

        public PumpViewModel(DriveAxis axis)
            : base(axis)
        {
            // Both the base Axis and this field receive the same axis.
            this.axis = axis;

            ViewModelName =  UIStrings.viewNamePumpParameters;

            // Each first string must match exactly the name the matching setter passes to
            // UpdateObjectDictionary, for example "MaxFlow" with "PressureAlarm3Window".
            AddProperty("Pmax", "PressureAlarm1Window");
            AddProperty("Pmin", "PressureAlarm2Window");
            AddProperty("PmaxSensor", "Pmax_sensore");
            AddProperty("PminSensor", "Pmin_sensore");
            AddProperty("MaxFlow", "PressureAlarm3Window");
            AddProperty("CC", "Cilindrata");
            AddProperty("Pres_filt_b1", "pres_filt_b1");
			AddProperty("Rotation", "verso_rot");
            AddProperty("TimerOverunderpressure", "PressureAlarmTimeOut");
            AddProperty("TimerOverflow", "PressureAlarm3TimeOut");
            AddProperty("SensorVoltagePmin", "V0_sens");
            AddProperty("SensorVoltagePmax", "Vmax_sens");
            AddProperty("ReferencePmax", "Pmax_ref");
            AddProperty("ReferencePmin", "Pmin_ref");
            AddProperty("ReferenceVoltagePmin", "V0");
            AddProperty("ReferenceVoltagePmax", "Vmax");

			AddProperty("Pres_sat", "pres_SAT");
			AddProperty("Pres_vel_sat", "pres_VEL_SAT");
            AddProperty("MaximumSpeed", "maxMotorSpeed");
            AddProperty("Flag_Vneg", "flag_Vneg");

            // The velocity pair is registered only when the dictionary has the entry. The CC and
            // MaxFlow setters repeat this check before deriving velocities.
            if (Axis.OD.findObject("maximumVelocity") != null)
            {
                AddProperty("MaximumVelocity", "maximumVelocity");
                AddProperty("MinimumVelocity", "minimumVelocity");
            }

            if (Axis.OD.findObject("max_vel_mot_gui") != null)
                this.IsDsPump112OrNewer = true;

            // In this block the second-sensor entries are registered first, synced next, and only
            // then is the display flag set from the synced value. If the display flag already
            // matches, its change guard makes that final assignment do nothing.
            if (Axis.OD.findObject("enable_2P_sensor") != null)
            {
                this.AddProperty("Enable2ndPressureSensor", "enable_2P_sensor");
                this.AddProperty("S1", "S1");
                this.AddProperty("S2", "S2");
                this.AddProperty("D", "D");
                this.AddProperty("D1", "D1");
                this.AddProperty("D2", "D2");
                this.AddProperty("FK", "FK");
                this.Is2ndPressureSensorPresent = true;

                this.UpdateSync("Enable2ndPressureSensor");
                this.UpdateSync("S1");
                this.UpdateSync("S2");
                this.UpdateSync("D");
                this.UpdateSync("D1");
                this.UpdateSync("D2");
                this.UpdateSync("FK");

                this.Enable2ndPressureSensor_display = Enable2ndPressureSensor == 1 ? true : false;
            }
            else
                this.GrpBox_AP_SP_Height = 30;

            // These two are synced after all registrations, and before the flags are derived from
            // their fields below.
            this.UpdateSync("Rotation");
            this.UpdateSync("Flag_Vneg");

            // When the flag is still false, assigning it here runs UpdateSync("Rotation") again
            // inside the setter. A rotation other than 1 or -1 sets neither flag.
            if (rotation == 1)
            {
                CW = true;
            }
            else if (rotation == -1)
            {
                CCW = true;
            }

            // Derives the check box state from the synced field: 1 gives true, and any other value
            // gives false.
            Flag_Vneg_display = flag_Vneg == 1 ? true : false;
        }
        #endregion

        #region ICommand

        /// <summary>
        /// The command is created on the first read and reused after that.
        /// </summary>
        public ICommand ShowsPumpTuning
        {
            get
            {
                if (this.showsPumpTuning == null)
                {
                    this.showsPumpTuning = new DelegateCommand(this.ShowsPumpTuningExecuted);
                }
                return this.showsPumpTuning;
            }

        }

        #endregion

        #region ICommand Execute

        /// <summary>
        /// Builds a new PumpTuningViewModel for the same axis each time. RefreshContent on this
        /// view model runs only after ShowDialog returns.
        /// </summary>
        private void ShowsPumpTuningExecuted()
        {
            
            PumpTuningViewModel pumpTuningViewModel = new PumpTuningViewModel(axis);
            dialogService.ShowDialog<PumpTuningView>(this, pumpTuningViewModel);
            RefreshContent();
        }

        #endregion

        #region AbstractViewModel Override

        public AbstractViewModel ActiveViewModel
        {
            get { return this.activeViewModel; }
            set { this.activeViewModel = value; }
        }

        public Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        #endregion

        #region IRefereshContent Override/Implementation

        /// <summary>
        /// The base refresh runs first, then the optional child when it is set.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
             if (ActiveViewModel != null)
                ActiveViewModel.RefreshContent();


        }

        /// <summary>
        /// Uses the same order as RefreshContent: the base reload, then the child if one is set.
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();

        }
        #endregion
     }
}
