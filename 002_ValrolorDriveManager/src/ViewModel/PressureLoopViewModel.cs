/*
 * Edits the pressure control loop of a drive axis: PID gains, saturation limits, three filters
 * and, when the drive provides them, gain-scheduling lookup tables and a pressure reference limit.
 * The constructor registers each bound property against an object-dictionary name and decides from
 * the presence of PresLookupOut[0] and SAT_PRES which optional parts exist, setting the matching
 * presence flags. Property setters store the value, notify the view and pass it to
 * UpdateObjectDictionary. RefreshContent refreshes this view model and its child filter and lookup
 * view models together, while the Reload command runs a synchronous reload of this view model and
 * the three filters on a BackgroundWorker. Filter and lookup dialogs are opened through the dialog
 * service with the child view model as their data.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.SelectedFilter;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using Xceed.Wpf.Toolkit;

namespace Valrolor.DriveManager.ViewModel
{
    internal class PressureLoopViewModel : AbstractViewModel
    {
        #region Non-public properties

        /// <summary>
        /// Child filter view models are created once in the constructor with indices 1, 2 and 3 and
        /// are refreshed and reloaded together with this view model.
        /// </summary>
        private readonly FilterViewModel filterViewModel1;
        private readonly FilterNotchViewModel filterNotchViewModel2;
        private readonly FilterNotchViewModel filterNotchViewModel3;
        /// <summary>
        /// Both lookup view models stay null unless PresLookupOut[0] exists in the object
        /// dictionary; RefreshContent checks the same object before touching them.
        /// </summary>
        private LookupViewModel lookupGainVelocityViewModel;
        private LookupViewModel lookupGainPressureViewModel;
        private bool uploaderIsBusy = false;
        private DelegateCommand reloadCommand;
        private DelegateCommand<Control> configFilter1Command;
        private DelegateCommand<Control> configFilter2Command;
        private DelegateCommand<Control> configFilter3Command;
        /// <summary>
        /// True only on SP drives running one of the three hydraulic operating modes; recomputed on
        /// each RefreshContent.
        /// </summary>
        private bool checkOperatingModes4SP;
        private float pres_kp;
        private float pres_ki;
        private float pres_sat;
        /// <summary>
        /// The saturation and max-delta fields hold values truncated to whole numbers by their
        /// setters.
        /// </summary>
        private float pres_sat_neg; 
        private float presd_kd;
        private float presd_b1;
        private float presd_g0;
        private float pres_vel_sat;
        private float pres_vel_sat_neg;
        private float maxDeltaPref; //MaxDeltaPref
        private float maxDeltaPref_neg; //maxDeltaPref_neg
        private float satPres;
        /// <summary>
        /// Set in the constructor from the presence of PresLookupOut[0].
        /// </summary>
        private bool isGainSchedulingPresent;
        /// <summary>
        /// Set in the constructor from the presence of SAT_PRES.
        /// </summary>
        private bool isPressureReferenceLimitPresent;
        private LUTConfigurationEnum lutConfigurationSelected;
        private DelegateCommand<Control> gainSchedulingPressureCommand;
        private DelegateCommand<Control> gainSchedulingVelocityCommand;

        #endregion Non-public properties

        #region External properties

        /// <summary>
        /// Get access to the Factor Group
        /// </summary>
        public FactorGroup FactorGroup { get { return this.dataService.Axis.FactorGroup; } }

        #endregion External properties

        /// <summary>
        /// Reloads the views contents
        /// </summary>
        public override void RefreshContent()
        {
            // Base content is refreshed first, then the children, so child views are updated in
            // the same pass as this one.
            base.RefreshContent();
            filterViewModel1.RefreshContent();
            filterNotchViewModel2.RefreshContent();
            filterNotchViewModel3.RefreshContent();
            // Same presence test as in the constructor; without it the null lookup view models
            // would be dereferenced on axes without gain scheduling.
            if (Axis.OD.findObject("PresLookupOut[0]") != null)
            {
                lookupGainVelocityViewModel.RefreshContent();
                lookupGainPressureViewModel.RefreshContent();
            }

            // Example: an SP axis in HydraulicCtrlModeFieldBus gives true; a non-SP axis gives
            // false whatever its mode, because IsSPVersion is tested first.
            CheckOperatingModes4SP = Axis.IsSPVersion && ((this.Axis.OperatingMode == OperatingModeEnum.HydraulicCtrlModeAnalog)
                                                            || (this.Axis.OperatingMode == OperatingModeEnum.HydraulicCtrlModeFieldBus)
                                                            || (this.Axis.OperatingMode == OperatingModeEnum.HydraulicCtrlModeTest));
        }

        #region Command related

        /// <summary>
        /// Executes a re-upload of the view's configuration
        /// </summary>
        public override ICommand ReloadCommand
        {
            get
            {
                // The DoWork handler is attached only here, once, when the command is first
                // created; attaching it on every get would run uploader_DoWork several times per
                // reload. The worker therefore does nothing useful until this getter has been
                // read.
                if (reloadCommand == null)
                {
                    reloadCommand = new DelegateCommand(
                        ReloadExecuted,
                        ReloadCanExecute);
                    uploader.DoWork += new DoWorkEventHandler(uploader_DoWork);
                }
                return reloadCommand;
            }
        }
        /// <summary>
        /// Verifies if the ReloadCommand can be executed
        /// </summary>
        /// <returns>True if the reload can start, false otherwise</returns>
        private bool ReloadCanExecute()
        {
            // Disabled while the worker runs or a view refresh is in progress;
            // BackgroundWorker.RunWorkerAsync throws InvalidOperationException if called while
            // already busy.
            return !uploader.IsBusy && !refreshViewIsBusy;
        }

        /// <summary>
        /// Starts the upload in the background
        /// </summary>
        protected override void ReloadExecuted()
        {
            // Returns at once; the actual reload happens in uploader_DoWork on a thread-pool
            // thread.
            uploader.RunWorkerAsync();
        }

        /// <summary>
        /// Created with the view model and reused for every reload.
        /// </summary>
        private BackgroundWorker uploader = new BackgroundWorker();


        /// <summary>
        /// Called when thread (uploader) runs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread: this view model's own properties are reloaded first, then
            // each filter in index order; the lookup view models are not reloaded here but only
            // when their dialogs open.
            ReloadViewSync();
            filterViewModel1.ReloadViewSync();
            filterNotchViewModel2.ReloadViewSync();
            filterNotchViewModel3.ReloadViewSync();
        }

        /// <summary>
        /// Command responsible for starting the Filter dialog to edit StPrefilter
        /// </summary>
        public ICommand ConfigFilter1Command
        {
            get
            {
                if (configFilter1Command == null)
                {
                    configFilter1Command = new DelegateCommand<Control>(
                        ConfigFilter1Executed
                        );
                }
                return configFilter1Command;
            }
        }

        /// <summary>
        /// The Control passed by the view is forwarded to the dialog service along with filter 1's
        /// view model.
        /// </summary>
        private void ConfigFilter1Executed(Control parameter)
        {
            dialogService.ShowDialog<FilterView>(this, filterViewModel1, parameter);
        }
        /// <summary>
        /// Command responsible for starting the Notch Filter dialog to edit StPostfilter
        /// </summary>
        public ICommand ConfigFilter2Command
        {
            get
            {
                if (configFilter2Command == null)
                {
                    configFilter2Command = new DelegateCommand<Control>(
                        ConfigFilter2Executed
                        );
                }
                return configFilter2Command;
            }
        }

        /// <summary>
        /// Notch filter 2 shares the FilterNotchView dialog type with filter 3; only the view model
        /// passed differs.
        /// </summary>
        private void ConfigFilter2Executed(Control parameter)
        {
            dialogService.ShowDialog<FilterNotchView>(this, filterNotchViewModel2, parameter);
        }
        /// <summary>
        /// Command responsible for starting the Notch Filter dialog to edit StNotchFilter
        /// </summary>
        public ICommand ConfigFilter3Command
        {
            get
            {
                if (configFilter3Command == null)
                {
                    configFilter3Command = new DelegateCommand<Control>(
                        ConfigFilter3Executed
                        );
                }
                return configFilter3Command;
            }
        }

        private void ConfigFilter3Executed(Control parameter)
        {
            dialogService.ShowDialog<FilterNotchView>(this, filterNotchViewModel3, parameter);
        }
        #endregion Command related

        #region Bound variables

        public bool CheckOperatingModes4SP
        {
            get { return checkOperatingModes4SP; }
            set
            {
                checkOperatingModes4SP = value;
                this.OnPropertyChanged("CheckOperatingModes4SP");
            }
        }

        /// <summary>
        /// Each of these setters stores, notifies and then passes the value to
        /// UpdateObjectDictionary under the property name, which AddProperty in the constructor
        /// pairs with an object-dictionary name.
        /// </summary>
        public float Pres_kp
        {
            get { return pres_kp; }
            set
            {
                pres_kp = value;
                this.OnPropertyChanged("Pres_kp");
                UpdateObjectDictionary("Pres_kp", value);                
            }
        }
        public float Pres_ki
        {
            get { return pres_ki; }
            set
            {
                pres_ki = value;
                this.OnPropertyChanged("Pres_ki");
                UpdateObjectDictionary("Pres_ki", value);
            }
        }
        public float Pres_sat
        {
            get { return pres_sat; }
            set
            {
                // The cast truncates toward zero before storing, for example 12.7 is kept as 12
                // and -3.9 as -3.
                pres_sat = (int)value;
                this.OnPropertyChanged("Pres_sat");
                UpdateObjectDictionary("Pres_sat", value);
            }
        }
        public float Pres_sat_neg
        {
            get { return pres_sat_neg; }
            set
            {
                pres_sat_neg = (int)value;
                this.OnPropertyChanged("Pres_sat_neg");
                UpdateObjectDictionary("Pres_sat_neg", value);
            }
        }

        public float Presd_kd
        {
            get { return presd_kd; }
            set
            {
                presd_kd = value;
                this.OnPropertyChanged("Presd_kd");
                UpdateObjectDictionary("Presd_kd", value);
            }
        }
        public float Presd_b1
        {
            get { return presd_b1; }
            set
            {
                presd_b1 = value;
                this.OnPropertyChanged("Presd_b1");
                UpdateObjectDictionary("Presd_b1", value);
            }
        }
        public float Presd_g0
        {
            get { return presd_g0; }
            set
            {
                presd_g0 = value;
                this.OnPropertyChanged("Presd_g0");
                UpdateObjectDictionary("Presd_g0", value);
            }
        }

        public float Pres_vel_sat
        {
            get { return pres_vel_sat; }
            set
            {
                // The chained assignment stores the truncated value and also assigns it through
                // the Pres_sat property, so Pres_sat notifies and updates first. Example: 12.7
                // stores 12 in both fields, Pres_sat passes 12, then Pres_vel_sat passes 12.7.
                Pres_sat = pres_vel_sat = (int)value;
                this.OnPropertyChanged("Pres_vel_sat");
                UpdateObjectDictionary("Pres_vel_sat", value);
            }
        }
        public float Pres_vel_sat_neg
        {
            get { return pres_vel_sat_neg; }
            set
            {
                // The comparison uses the untruncated input, so -3.5 against a stored -3 still
                // counts as a change and is processed. A change here also assigns Pres_sat_neg
                // through its setter.
                if (pres_vel_sat_neg != value)
                {
                    Pres_sat_neg = pres_vel_sat_neg = (int)value;
                    this.OnPropertyChanged("Pres_vel_sat_neg");
                    UpdateObjectDictionary("Pres_vel_sat_neg", value);
                }
            }
        }
        public float MaxDeltaPref
        {
            get { return maxDeltaPref; }
            set
            {
                // Truncated like the saturation values; registered only when gain scheduling is
                // present.
                maxDeltaPref = (int)value;
                this.OnPropertyChanged("MaxDeltaPref");
                UpdateObjectDictionary("MaxDeltaPref", value);
            }
        }

        public float MaxDeltaPref_neg
        {
            get { return maxDeltaPref_neg; }
            set
            {
                // Skips notification and the dictionary update when the input equals the stored
                // value.
                if (maxDeltaPref_neg != value)
                {
                    maxDeltaPref_neg = (int)value;
                    this.OnPropertyChanged("MaxDeltaPref_neg");
                    UpdateObjectDictionary("MaxDeltaPref_neg", value);
                }
            }
        }
        public float SatPres
        {
            get { return satPres; }
            set
            {
                // Negative or unchanged input is dropped without notification, so the previous
                // value stays in place.
                if (satPres != value && value >= 0)
                {
                    satPres = value;
                    this.OnPropertyChanged("SatPres");
                    UpdateObjectDictionary("SatPres", value);
                }
            }
        }

        public bool IsGainSchedulingPresent
        {
            get
            {
                return isGainSchedulingPresent;
            }
            set
            {
                isGainSchedulingPresent = value;
                this.OnPropertyChanged("IsGainSchedulingPresent");
            }
            
        }

        public bool IsPressureReferenceLimitPresent
        {
            get
            {
                return isPressureReferenceLimitPresent;
            }
            set
            {
                isPressureReferenceLimitPresent = value;
                this.OnPropertyChanged("IsPressureReferenceLimitPresent");
            }

        }

        public LUTConfigurationEnum LUTConfigurationSelected
        {
            get { return lutConfigurationSelected; }
            set
            {
                lutConfigurationSelected = value;
                this.OnPropertyChanged("LUTConfigurationSelected");
                // The enum value itself is passed on; it is paired with the Input_LUT object in
                // the constructor.
                UpdateObjectDictionary("LUTConfigurationSelected", value);
            }
        }


        /// <summary>
        /// Command responsible for gain scheduling Pressure
        /// </summary>
        public ICommand GainSchedulingPressureCommand
        {
            get
            {
                if (gainSchedulingPressureCommand == null)
                {
                    gainSchedulingPressureCommand = new DelegateCommand<Control>(
                        GainSchedulingPressureCommandExecuted
                        );
                }
                return gainSchedulingPressureCommand;
            }
        }

        private void GainSchedulingPressureCommandExecuted(Control parameter)
        {
            // The factor group and then the lookup table are reloaded synchronously before the
            // dialog opens, so the dialog starts from values just read.
            this.dataService.Axis.FactorGroup.ReloadViewSync();
            lookupGainPressureViewModel.ReloadViewSync();
            dialogService.ShowDialog<LutSPView>(this, lookupGainPressureViewModel, parameter);
        }
        /// <summary>
        /// Command responsible for gain scheduling Velocity
        /// </summary>
        public ICommand GainSchedulingVelocityCommand
        {
            get
            {
                if (gainSchedulingVelocityCommand == null)
                {
                    gainSchedulingVelocityCommand = new DelegateCommand<Control>(
                        GainSchedulingVelocityCommandExecuted
                        );
                }
                return gainSchedulingVelocityCommand;
            }
        }

        private void GainSchedulingVelocityCommandExecuted(Control parameter)
        {
            // The velocity dialog uses the lookup view model built with LookUpType.GS_PRESSURE_2
            // and the same LutSPView dialog type as the pressure one.
            this.dataService.Axis.FactorGroup.ReloadViewSync();
            lookupGainVelocityViewModel.ReloadViewSync();
            dialogService.ShowDialog<LutSPView>(this, lookupGainVelocityViewModel, parameter);
        }


        #endregion Bound variables

        public PressureLoopViewModel(DriveAxis axis)
            : base(axis)
        {
            // Each AddProperty pairs a view-model property name with an object-dictionary name
            // whose spelling can differ, for example Pres_sat with pres_SAT.
            ViewModelName = UIStrings.viewNamePressureLoop;

            //Pressure Loop
            AddProperty("Pres_kp", "pres_kp");
            AddProperty("Pres_ki", "pres_ki");
            AddProperty("Pres_sat", "pres_SAT");
            AddProperty("Pres_sat_neg", "pres_SATNEG");
            AddProperty("Presd_kd", "presd_kd");
            AddProperty("Presd_b1", "presd_b1");
            AddProperty("Presd_g0", "presd_g0");
            AddProperty("Pres_vel_sat", "pres_VEL_SAT");
            AddProperty("Pres_vel_sat_neg", "pres_VEL_SATNEG");
            //Filters
            filterViewModel1 = new FilterViewModel(Axis, 1);
            filterNotchViewModel2 = new FilterNotchViewModel(Axis, 2);
            filterNotchViewModel3 = new FilterNotchViewModel(Axis, 3);

            //Gain Scheduling
            if (Axis.OD.findObject("PresLookupOut[0]") != null)
            {
                // Gain scheduling is built only when PresLookupOut[0] exists; the two max-delta
                // properties and the LUT input are registered only in this case too.
                lookupGainPressureViewModel = new LookupViewModel(Axis, LookUpType.GS_PRESSURE);
                lookupGainVelocityViewModel = new LookupViewModel(Axis, LookUpType.GS_PRESSURE_2);
                
                AddProperty("LUTConfigurationSelected", "Input_LUT");
                AddProperty("MaxDeltaPref", "maxDeltaPref");
                AddProperty("MaxDeltaPref_neg", "maxDeltaPref_neg");
                IsGainSchedulingPresent = true;
            }
            else
            {
                // The flag is set explicitly in both branches so the view is notified either way.
                IsGainSchedulingPresent = false;
            }
            //Pressure Reference Limit
            if (Axis.OD.findObject("SAT_PRES") != null)
            {
                // The pressure reference limit is registered only when SAT_PRES exists in the
                // object dictionary.
                AddProperty("SatPres", "SAT_PRES");
                IsPressureReferenceLimitPresent = true;
            }
            else
            {
                IsPressureReferenceLimitPresent = false;
            }
        }
    }
}
