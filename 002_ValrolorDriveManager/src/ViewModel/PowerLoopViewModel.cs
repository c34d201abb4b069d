/*
 * Presents the power-loop parameters of one drive axis for editing: phase current and current-rate
 * limits, supercapacitor voltage limits, nominal voltage and power, DC-bus and supercapacitor
 * interpolation thresholds, and the PI gains. Each setter stores the value, writes it to the
 * dictionary under the property's name and raises change notification. The constructor decides
 * which entries to register by probing the axis dictionary for optional objects. Gains can be
 * filled in from a gain-calculation dialog. Two filter dialogs are wired in only when the axis
 * software version passes a check, which the availability flags record and RefreshContent relies
 * on.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Abt.Controls.SciChart.Visuals.RenderableSeries;
using Valrolor.DriveManager.Model;
using Valrolor.IO;

namespace Valrolor.DriveManager.ViewModel
{    
    /// <summary>
    /// One instance serves one axis, and the child view models created in the constructor share
    /// that axis; RefreshContent refreshes them together with this one.
    /// </summary>
    class PowerLoopViewModel : AbstractViewModel
    {        
        /// <summary>
        /// Backs the gain-calculation dialog; its Kp and Ki are copied into PotKp and PotKi only
        /// when that dialog returns true.
        /// </summary>
        private readonly PowerLoopGainCalcViewModel tuningViewModel;
        /// <summary>
        /// The filter 0 and notch filter 4 view models are assigned only in the constructor's
        /// software-version branch, the same branch that sets both filter availability flags.
        /// </summary>
        private readonly FilterViewModel filterViewModel0;
        private readonly FilterNotchViewModel filterNotchViewModel4;
        
        #region Variables        
        /// <summary>
        /// Set in the constructor from dictionary probes and the version check; each setter raises
        /// change notification so bindings follow the flag.
        /// </summary>
        private bool isCurrentFilterAvailable;
        private bool isSuperCapFilterAvailable;
        private bool isMinCurrentAvailable;
        private bool isEnableInterpEnabled;
        private uint enableInterp;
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

        private DelegateCommand<Control> configPowerPIGains;
        
        private DelegateCommand<Control> configFilter0Command;
        private DelegateCommand<Control> configFilter4Command;
        #endregion

        #region Properties
        public bool IsCurrentFilterAvailable
        {
            get 
            { 
                return isCurrentFilterAvailable;
            }

            set 
            {
                isCurrentFilterAvailable = value;
                OnPropertyChanged("IsCurrentFilterAvailable");
            }
        }

        public bool IsSuperCapFilterAvailable
        {
            get
            {
                return isSuperCapFilterAvailable;
            }

            set
            {
                isSuperCapFilterAvailable = value;
                OnPropertyChanged("IsSuperCapFilterAvailable");
            }
        }
        
        public bool IsMinCurrentAvailable
        {
            get { return isMinCurrentAvailable; }

            set 
            { 
                isMinCurrentAvailable = value; 
                OnPropertyChanged("IsMinCurrentAvailable"); 
            }
        }

        public bool IsEnableInterpEnabled
        {
            get
            {
                return isEnableInterpEnabled;
            }

            set
            {
                isEnableInterpEnabled = value;
                OnPropertyChanged("IsEnableInterpEnabled");
            }
        }

        /// <summary>
        /// Derives IsEnableInterpEnabled from the raw value: any nonzero value, for example 2,
        /// counts as enabled, and 0 disables.
        /// </summary>
        public uint EnableInterp
        {
            get
            {
                return enableInterp;
            }

            set
            {
                enableInterp = value;
                if (value > 0)
                {
                    IsEnableInterpEnabled = true;
                } 
                else
                {
                    IsEnableInterpEnabled = false;
                }
                UpdateObjectDictionary("EnableInterp", value);
                OnPropertyChanged("EnableInterp");
                OnPropertyChanged("IsEnableInterpEnabled");
            }
        } 
        #endregion

        /// <summary>
        /// The base properties and the gain-calculation view model are refreshed every time. The
        /// filter view models are refreshed only when their flags are set, because the constructor
        /// sets those flags in the same branch that creates them; with the flags false the fields
        /// are null and must not be touched.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            tuningViewModel.RefreshContent();

            if (IsSuperCapFilterAvailable)
            {
                filterViewModel0.RefreshContent();
            }

            if (IsCurrentFilterAvailable)
            {
                filterNotchViewModel4.RefreshContent();
            }
        }

        #region Property get and set
        public float MaxCurrentLimit
        {
            get 
            { 
                return maxCurrentLimit;
            }
            set
            {
                // A negative limit is ignored: the setter returns early, leaving the field, the
                // dictionary and the bound value unchanged.
                if (value < 0)
                {
                    return;
                }
                maxCurrentLimit = value;

                UpdateObjectDictionary("MaxCurrentLimit", value);
                OnPropertyChanged("MaxCurrentLimit");
            }
        }

        /// <summary>
        /// Registered only when the dictionary has Phase_Min_Curr; unlike MaxCurrentLimit, there is
        /// no sign check, so every value is stored and written.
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

                UpdateObjectDictionary("MinCurrentLimit", value);
                OnPropertyChanged("MinCurrentLimit");                
            }
        }
        

        public float CurrentRateLimit
        {
            get
            {
                return currentRateLimit;
            }
            set
            {
                if (value < 0)
                {
                    return;
                }
                currentRateLimit = value;

                UpdateObjectDictionary("CurrentRateLimit", value);
                OnPropertyChanged("CurrentRateLimit");
            }
        }
        
        public uint MinScapVoltage
        {
            get
            {
                return minScapVoltage;
            }
            set
            {
                minScapVoltage = value;

                UpdateObjectDictionary("MinScapVoltage", value);
                OnPropertyChanged("MinScapVoltage");
            }
        }
        
        public uint MaxScapVoltage
        {
            get
            {
                return maxScapVoltage;
            }
            set
            {
                maxScapVoltage = value;

                UpdateObjectDictionary("MaxScapVoltage", value);
                OnPropertyChanged("MaxScapVoltage");
            }
        }
        
        public uint VoltageReference
        {
            get
            {
                return voltageReference;
            }
            set
            {
                voltageReference = value;

                UpdateObjectDictionary("VoltageReference", value);
                OnPropertyChanged("VoltageReference");
            }
        }
        
        public uint VbusTh1
        {
            get
            {
                return vbusTh1;
            }
            set
            {
                vbusTh1 = value;

                UpdateObjectDictionary("VbusTh1", value);
                OnPropertyChanged("VbusTh1");
            }
        }
        
        public uint VbusTh2
        {
            get
            {                 
                return vbusTh2;
            }
            set
            {
                vbusTh2 = value;

                UpdateObjectDictionary("VbusTh2", value);
                OnPropertyChanged("VbusTh2");
            }
        }

        public uint VScapTh1
        {
            get
            {
                return vScapTh1;
            }
            set
            {
                vScapTh1 = value;

                UpdateObjectDictionary("VScapTh1", value);
                OnPropertyChanged("VScapTh1");
            }
        }
        
        public uint VScapTh2
        {
            get
            {
                return vScapTh2;
            }
            set
            {
                vScapTh2 = value;

                UpdateObjectDictionary("VScapTh2", value);
                OnPropertyChanged("VScapTh2");
            }
        }
        
        public float PotKp
        {
            get
            {
                return potKp;
            }
            set
            {
                potKp = value;

                UpdateObjectDictionary("PotKp", value);
                OnPropertyChanged("PotKp");
            }
        }
        
        public float PotKi
        {
            get
            {  
                return potKi;
            }
            set
            {                
                potKi = value;

                UpdateObjectDictionary("PotKi", value);
                OnPropertyChanged("PotKi");
            }
        }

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

                UpdateObjectDictionary("RatedScapPower", value);
                OnPropertyChanged("RatedScapPower");
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Created on first access and cached in the field, so every binding receives the same
        /// command instance.
        /// </summary>
        public ICommand ConfigPowerPIGains
        {
            get
            {
                if (configPowerPIGains == null)
                {
                    configPowerPIGains = new DelegateCommand<Control>(ConfigPowerPIGainsExecuted);
                }
                return configPowerPIGains;
            }
        }

        /// <summary>
        /// Shows the gain-calculation dialog with the passed control. Only a true result copies the
        /// gains; false or null leaves PotKp and PotKi as they were. Copying through the properties
        /// rather than the fields sends each gain to the dictionary and notifies the view.
        /// </summary>
        private void ConfigPowerPIGainsExecuted(Control parameter)
        {
            bool? result = dialogService.ShowDialog<View.PowerLoopGainCalcView>(this, tuningViewModel, parameter);
            if (result == true)
            {
                PotKp = tuningViewModel.Kp;
                PotKi = tuningViewModel.Ki;
            }
        }

        public ICommand ConfigFilter0Command
        {
            get
            {
                if (configFilter0Command == null)
                {
                    configFilter0Command = new DelegateCommand<Control>(ConfigFilter0Executed);
                }
                return configFilter0Command;
            }
        }

        public ICommand ConfigFilter4Command
        {
            get
            {
                if (configFilter4Command == null)
                {
                    configFilter4Command = new DelegateCommand<Control>(ConfigFilter4Executed);
                }
                return configFilter4Command;
            }
        }

        /// <summary>
        /// ReloadViewSync runs before the dialog opens. The dialog result is ignored here, so
        /// nothing is copied back into this view model.
        /// </summary>
        private void ConfigFilter0Executed(Control parameter)
        {
            filterViewModel0.ReloadViewSync();

            dialogService.ShowDialog<View.SelectedFilter.FilterView>(this, filterViewModel0, parameter);
        }

        /// <summary>
        /// Same sequence for notch filter 4: reload, then show the dialog, with the result ignored.
        /// </summary>
        private void ConfigFilter4Executed(Control parameter)
        {
            filterNotchViewModel4.ReloadViewSync();

            dialogService.ShowDialog<View.SelectedFilter.FilterNotchView>(this, filterNotchViewModel4, parameter);
        }
        #endregion

        /// <summary>
        /// Each AddProperty call links a property of this class to the dictionary object named
        /// second. Optional objects are first checked with findObject, so only entries present on
        /// this axis are registered.
        /// </summary>
        public PowerLoopViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Power Control Loop";

            this.AddProperty("CurrentRateLimit", "Curr_Rate_Lim");
            this.AddProperty("MaxCurrentLimit", "Phase_Max_Curr");

            // Phase_Min_Curr is optional; whether it is present also sets IsMinCurrentAvailable
            // for the view to bind to.
            if (axis.OD.findObject("Phase_Min_Curr") != null)
            {
                this.AddProperty("MinCurrentLimit", "Phase_Min_Curr");
                IsMinCurrentAvailable = true;
            }
            else
            {
                IsMinCurrentAvailable = false;
            }

            // When enab_interp exists, IsEnableInterpEnabled follows EnableInterp; otherwise the
            // flag is forced to false.
            if (axis.OD.findObject("enab_interp") != null)
            {
                this.AddProperty("EnableInterp", "enab_interp");
            }
            else
            {
                IsEnableInterpEnabled = false;
            }

            this.AddProperty("MinScapVoltage", "u_scap_min");
            this.AddProperty("MaxScapVoltage", "u_scap_max");

            this.AddProperty("VoltageReference", "u_scap_nom");
            this.AddProperty("RatedScapPower", "p_scap_nom");

            // If potKp is present, potKi is assumed to be present too, so both gains are
            // registered or neither is.
            if (axis.OD.findObject("potKp") != null)
            {
                this.AddProperty("PotKp", "potKp");
                this.AddProperty("PotKi", "potKi");
            }            

            // Only u_dcBus_interp_low is probed. Its presence is taken to mean the other three
            // interpolation thresholds exist, so all four are registered together.
            if (axis.OD.findObject("u_dcBus_interp_low") != null)
            {
                //VBus
                this.AddProperty("VbusTh1", "u_dcBus_interp_low");
                this.AddProperty("VbusTh2", "u_dcBus_interp_high");

                //Vscap
                this.AddProperty("VScapTh1", "u_scap_interp_low");
                this.AddProperty("VScapTh2", "u_scap_interp_high");
            }

            // Created before the version check because the gain dialog is offered whatever the
            // software version.
            this.tuningViewModel = new PowerLoopGainCalcViewModel(this.Axis);
            
            //Temporary policy for supercap and active filter availability
            if (Axis.SWVersion >= new SoftwareVersion(1, 0, 5))
            {
                // Both filter flags and both filter view models are set together; RefreshContent
                // depends on this when it checks the flags before refreshing the filters.
                this.IsCurrentFilterAvailable = true;
                this.IsSuperCapFilterAvailable = true;
                this.filterViewModel0 = new FilterViewModel(Axis, 0);
                this.filterNotchViewModel4 = new FilterNotchViewModel(Axis, 4);
            }
        }
    }
}
