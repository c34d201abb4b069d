/*
 * Edits the power control loop parameters of one axis. The constructor maps property names to
 * object-dictionary names with AddProperty and registers optional objects only when findObject
 * finds them; the setters forward edits through UpdateObjectDictionary. The class owns a
 * PowerLoopGainCalcViewModel whose gains are copied into PotKp and PotKi when its dialog returns
 * true. On software 1.0.5 or later it also owns a filter view model and a notch-filter view model,
 * each opened by its own command. RefreshContent refreshes the base properties and then each owned
 * view model.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.SelectedFilter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    internal class PowerLoopViewModel : AbstractViewModel
    {
        #region FIELDS
        /// <summary>
        /// Created once in the constructor and reused, so values entered in the tuning dialog
        /// remain between openings.
        /// </summary>
        private readonly PowerLoopGainCalcViewModel tuningViewModel;
        /// <summary>
        /// These two filter view models are created only when the axis software is 1.0.5 or later,
        /// and otherwise stay null. RefreshContent checks the availability flags before using them.
        /// </summary>
        private readonly FilterViewModel filterViewModel0;
        private readonly FilterNotchViewModel filterNotchViewModel4;

        private bool isCurrentFilterAvailable;
        public bool IsCurrentFilterAvailable
        {
            get { return isCurrentFilterAvailable; }
            set
            {
                isCurrentFilterAvailable = value;
                OnPropertyChanged("IsCurrentFilterAvailable");
            }
        }

        private bool isSuperCapFilterAvailable;
        public bool IsSuperCapFilterAvailable
        {
            get { return isSuperCapFilterAvailable; }
            set
            {
                isSuperCapFilterAvailable = value;
                OnPropertyChanged("IsSuperCapFilterAvailable");
            }
        }

        private bool isMinCurrentAvailable;
        public bool IsMinCurrentAvailable
        {
            get { return isMinCurrentAvailable; }
            set
            {
                isMinCurrentAvailable = value;
                OnPropertyChanged("IsMinCurrentAvailable");
            }
        }

        private bool isEnableInterpEnabled;
        public bool IsEnableInterpEnabled
        {
            get { return isEnableInterpEnabled; }
            set
            {
                isEnableInterpEnabled = value;
                OnPropertyChanged("IsEnableInterpEnabled");
            }
        }

        private uint enableInterp;
        /// <summary>
        /// Any non-zero value turns IsEnableInterpEnabled on and zero turns it off; for example, 3
        /// enables it.
        /// </summary>
        public uint EnableInterp
        {
            get { return enableInterp; }
            set
            {
                enableInterp = value;
                if (value > 0)
                    IsEnableInterpEnabled = true;
                else
                    IsEnableInterpEnabled = false;

                OnPropertyChanged("EnableInterp");
            }
        }
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Constructor
        /// </summary>
        public PowerLoopViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Power Control Loop";
            AddProperty("CurrentRateLimit", "Curr_Rate_Lim");
            AddProperty("MaxCurrentLimit", "Phase_Max_Curr");

            // If the drive lacks Phase_Min_Curr, MinCurrentLimit is never mapped and
            // IsMinCurrentAvailable reports false.
            if (axis.OD.findObject("Phase_Min_Curr") != null)
            {
                AddProperty("MinCurrentLimit", "Phase_Min_Curr");
                IsMinCurrentAvailable = true;
            }
            else
            {
                IsMinCurrentAvailable = false;
            }

            // Without enab_interp, EnableInterp is never mapped and IsEnableInterpEnabled stays
            // false.
            if (axis.OD.findObject("enab_interp") != null)
            {
                AddProperty("EnableInterp", "enab_interp");
            }
            else
            {
                IsEnableInterpEnabled = false;
            }

            AddProperty("MinScapVoltage", "u_scap_min");
            AddProperty("MaxScapVoltage", "u_scap_max");
            AddProperty("VoltageReference", "u_scap_nom");
            AddProperty("RatedScapPower", "p_scap_nom");

            // The presence of potKp alone decides whether both PotKp and PotKi are mapped.
            if (axis.OD.findObject("potKp") != null)
            {
                AddProperty("PotKp", "potKp");
                AddProperty("PotKi", "potKi");
            }

            // The presence of u_dcBus_interp_low alone decides whether all four interpolation
            // thresholds are mapped.
            if (axis.OD.findObject("u_dcBus_interp_low") != null)
            {
                AddProperty("VbusTh1", "u_dcBus_interp_low");
                AddProperty("VbusTh2", "u_dcBus_interp_high");
                AddProperty("VScapTh1", "u_scap_interp_low");
                AddProperty("VScapTh2", "u_scap_interp_high");
            }

            // Built before the version check, so it exists on every drive; RefreshContent and
            // ConfigPowerPIGainsExecuted use it without a null check.
            this.tuningViewModel = new PowerLoopGainCalcViewModel(Axis);
            // Both filter flags are set together here and stay false on older software.
            if (this.Axis.SWVersion >= new SoftwareVersion(1, 0, 5))
            {
                this.IsCurrentFilterAvailable = true;
                this.IsSuperCapFilterAvailable = true;
                this.filterViewModel0 = new FilterViewModel(axis, 0);
                this.filterNotchViewModel4 = new FilterNotchViewModel(axis, 4);
            }
        }

        /// <summary>
        /// RefreshContent
        /// </summary>
        public override void RefreshContent()
        {
            // Refreshes the base properties first, then the tuning model, then each filter model
            // only when its flag shows it was created.
            base.RefreshContent();
            this.tuningViewModel.RefreshContent();
            if (this.IsSuperCapFilterAvailable)
            {
                this.filterViewModel0.RefreshContent();
            }
            if (this.IsCurrentFilterAvailable)
            {
                this.filterNotchViewModel4.RefreshContent();
            }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// the executing method of the filter0 ConfigFilter command.
        /// </summary>
        /// <param name="parameter"></param>
        private void ConfigFilter0Executed(Control parameter)
        {
            // ReloadViewSync is called before the dialog opens, so the filter model is reloaded
            // before it is shown.
            this.filterViewModel0.ReloadViewSync();
            dialogService.ShowDialog<FilterView>(this, this.filterViewModel0, parameter);
        }

        /// <summary>
        /// the executing method of the filter4 ConfigFilter command.
        /// </summary>
        /// <param name="parameter"></param>
        private void ConfigFilter4Executed(Control parameter)
        {
            this.filterNotchViewModel4.ReloadViewSync();
            dialogService.ShowDialog<FilterNotchView>(this, this.filterNotchViewModel4, parameter);
        }
        #endregion

        #region PROPERTIES
        private float maxCurrentLimit;
        private float minCurrentLimit;
        private float currentRateLimit;
        private uint minScapVoltage;
        private uint maxScapVoltage;
        private uint voltageReference;
        private uint vbusTh1;
        private uint vbusTh2;
        private uint vScapTh1;
        private uint vScapTh2;
        private float potKp;
        private float potKi;
        private uint ratedScapPower;
        /// <summary>
        /// Negative values are dropped: the field, the object dictionary and the notification are
        /// all left unchanged. Any other value is stored, sent through UpdateObjectDictionary under
        /// the property name, and then announced.
        /// </summary>
        public float MaxCurrentLimit
        {
            get { return maxCurrentLimit; }
            set
            {
                if (value < 0)
                    return;
                maxCurrentLimit = value;
                UpdateObjectDictionary("MaxCurrentLimit", value);
                OnPropertyChanged("MaxCurrentLimit");
            }
        }

        /// <summary>
        /// Accepts any value, including negative ones, and forwards it like the other setters.
        /// </summary>
        public float MinCurrentLimit
        {
            get { return minCurrentLimit; }
            set
            {
                minCurrentLimit = value;
                UpdateObjectDictionary("MinCurrentLimit", value);
                OnPropertyChanged("MinCurrentLimit");
            }
        }

        /// <summary>
        /// Rejects negative values in the same way as MaxCurrentLimit.
        /// </summary>
        public float CurrentRateLimit
        {
            get { return currentRateLimit; }
            set
            {
                if (value < 0)
                    return;
                currentRateLimit = value;
                UpdateObjectDictionary("CurrentRateLimit", value);
                OnPropertyChanged("CurrentRateLimit");
            }
        }

        /// <summary>
        /// This setter and the other uint setters below store the value, forward it to
        /// UpdateObjectDictionary and notify, with no range check.
        /// </summary>
        public uint MinScapVoltage
        {
            get { return minScapVoltage; }
            set
            {
                minScapVoltage = value;
                UpdateObjectDictionary("MinScapVoltage", value);
                OnPropertyChanged("MinScapVoltage");
            }
        }

        public uint MaxScapVoltage
        {
            get { return maxScapVoltage; }
            set
            {
                maxScapVoltage = value;
                UpdateObjectDictionary("MaxScapVoltage", value);
                OnPropertyChanged("MaxScapVoltage");
            }
        }

        public uint VoltageReference
        {
            get { return voltageReference; }
            set
            {
                voltageReference = value;
                UpdateObjectDictionary("VoltageReference", value);
                OnPropertyChanged("VoltageReference");
            }
        }

        public uint VbusTh1
        {
            get { return vbusTh1; }
            set
            {
                vbusTh1 = value;
                UpdateObjectDictionary("VbusTh1", value);
                OnPropertyChanged("VbusTh1");
            }
        }

        public uint VbusTh2
        {
            get { return vbusTh2; }
            set
            {
                vbusTh2 = value;
                UpdateObjectDictionary("VbusTh2", value);
                OnPropertyChanged("VbusTh2");
            }
        }

        public uint VScapTh1
        {
            get { return vScapTh1; }
            set
            {
                vScapTh1 = value;
                UpdateObjectDictionary("VScapTh1", value);
                OnPropertyChanged("VScapTh1");
            }
        }

        public uint VScapTh2
        {
            get { return vScapTh2; }
            set
            {
                vScapTh2 = value;
                UpdateObjectDictionary("VScapTh2", value);
                OnPropertyChanged("VScapTh2");
            }
        }

        /// <summary>
        /// ConfigPowerPIGainsExecuted also writes PotKp and PotKi, so accepted tuning results reach
        /// the object dictionary through the same setter path.
        /// </summary>
        public float PotKp
        {
            get { return potKp; }
            set
            {
                potKp = value;
                UpdateObjectDictionary("PotKp", value);
                OnPropertyChanged("PotKp");
            }
        }

        public float PotKi
        {
            get { return potKi; }
            set
            {
                potKi = value;
                UpdateObjectDictionary("PotKi", value);
                OnPropertyChanged("PotKi");
            }
        }

        public uint RatedScapPower
        {
            get { return ratedScapPower; }
            set
            {
                if (value < 0)
                    return;
                ratedScapPower = value;
                UpdateObjectDictionary("RatedScapPower", value);
                OnPropertyChanged("RatedScapPower");
            }
        }
        #endregion

        #region COMMANDS

        private DelegateCommand<Control> configPowerPIGains;

        /// <summary>
        /// The command is created on first read and then cached; the filter commands below follow
        /// the same pattern.
        /// </summary>
        public ICommand ConfigPowerPIGains
        {
            get
            {
                if (configPowerPIGains == null)
                    configPowerPIGains = new DelegateCommand<Control>(ConfigPowerPIGainsExecuted);

                return configPowerPIGains;
            }
        }

        /// <summary>
        /// GetValueOrDefault treats a null dialog result as false, so the gains are copied only
        /// when the dialog returns true. Cancelling leaves PotKp and PotKi unchanged, and the
        /// tuning model keeps its values for the next opening.
        /// </summary>
        private void ConfigPowerPIGainsExecuted(Control parameter)
        {
            bool? viewResult = dialogService.ShowDialog<PowerLoopGainCalcView>(this, this.tuningViewModel, parameter);
            if (viewResult.GetValueOrDefault())
            {
                PotKp = this.tuningViewModel.Kp;
                PotKi = this.tuningViewModel.Ki;
            }
        }

        private DelegateCommand<Control> configFilter0Command;

        public ICommand ConfigFilter0Command
        {
            get
            {
                if (configFilter0Command == null)
                    configFilter0Command = new DelegateCommand<Control>(ConfigFilter0Executed);

                return configFilter0Command;
            }
        }
        
       
        private DelegateCommand<Control> configFilter4Command;
        public ICommand ConfigFilter4Command
        {
            get
            {
                if (configFilter4Command == null)
                    configFilter4Command = new DelegateCommand<Control>(ConfigFilter4Executed);

                return configFilter4Command;
            }
        }
        #endregion
    }
}
