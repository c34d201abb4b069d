/*
 * Backs the velocity loop screen of one drive axis. Each editable value is a property registered
 * against a drive object name with AddProperty, and its setter stores the value, raises change
 * notification and passes the value to UpdateObjectDictionary. The constructor probes the axis
 * object dictionary and the software configuration to decide which extra values, child dialogs and
 * screen variant apply. Reload runs on a BackgroundWorker that reads this screen and then every
 * child view model. RefreshContent refreshes the children and sets at most one of three layout
 * flags, while each dialog command reloads its child view model on the calling thread and then
 * shows it through dialogService.
 */
#region using

using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.SelectedFilter;
using Valrolor.DriveManager.ViewModel.Communication;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Valrolor.DriveManager.View.VelocityLoop;

#endregion

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Owns its own filter, tuning, lookup and guard view models and forwards refresh and reload to
    /// them; the lookup and guard ones exist only when the constructor found their drive objects.
    /// </summary>
    class VelocityLoopViewModel : AbstractViewModel
    {
        #region field
        /// <summary>
        /// Runs the reload off the UI thread. Its DoWork and RunWorkerCompleted handlers are
        /// attached in the ReloadCommand getter, not here, so they are in place only after that
        /// getter has run once.
        /// </summary>
        private BackgroundWorker uploader = new BackgroundWorker();
        private readonly FilterViewModel filterViewModel0;
        private readonly FilterNotchViewModel filterNotchViewModel4;
        private readonly FilterViewModel filterViewModel5;
        private readonly FilterViewModel filterViewModel6;
        private readonly TuningViewModel tuningViewModel;
        /// <summary>
        /// Stays null unless the object dictionary has VelLookupIn[0]; every use of it is guarded
        /// by IsGainSchedulingPresent.
        /// </summary>
        private LookupViewModel lookupGainViewModel;
        /// <summary>
        /// Created only on the PVGuard branch of the constructor, so it is null whenever
        /// IsPVGuardAvailable is false, including for the servo-pump configuration, which returns
        /// before that branch.
        /// </summary>
        private PVGuardViewModel pVGuardViewModel;

        private MainWindowViewModel mainWindowViewModel;
        /// <summary>
        /// Rated current as read from the drive; the conversions below divide it by 1000 to get the
        /// unit that MaximumCurrent is expressed in.
        /// </summary>
        private UInt32 ratedCurrent;
        /// <summary>
        /// Maximum current as thousandths of rated current, so 1000 means equal to rated current.
        /// </summary>
        private UInt16 maximumCurrentCiA402;
        /// <summary>
        /// Absolute maximum current derived from the two fields above and rounded to two decimals;
        /// it has no drive object of its own.
        /// </summary>
        private double maximumCurrent;
        private float velocityPGain;
        private float maximumAcceleration;
        private float timeConstant;
        private float velocityDelay;
        private float velocityFeedForward;
        private float accelerationFeedForward;
        private float jerkFeedForward;
        private DelegateCommand<Control> openTuningDialog;
        private DelegateCommand<Control> gainSchedulingCommand;
        private DelegateCommand<Control> openPVGuardConfig;
        private DelegateCommand<Control> configFilter0Command;
        private DelegateCommand<Control> configFilter4Command;
        private DelegateCommand<Control> configFilterVelocityCommand;
        private DelegateCommand<Control> configFilterPressureCommand;
        private bool uploaderIsBusy = false;
        private DelegateCommand reloadCommand;
        private DelegateCommand<Control> configFilter5Command;
        private DelegateCommand<Control> configFilter6Command;
        private bool checkOperatingModes4SP;
        private bool isGainSchedulingPresent;
        /// <summary>
        /// The Is*SW flags record what the constructor found on the drive and are set only there;
        /// the *Display flags are recomputed in RefreshContent and decide which layout is shown.
        /// </summary>
        private bool isNewerSW = false;
        private bool isOlderSW = false;
        private bool isNewerSwDisplay = false;
        private bool isOlderSwDisplay = false;
        private bool isPVGuardAvailable;
        private bool isServoPump = false;
        private bool isServoPumpDisplay = false;
        private float maximumVelocity;
        private float minimumVelocity;
        /// <summary>
        /// Hold the same drive values as maximumVelocity and minimumVelocity, because both pairs
        /// are registered to the same objects, but their setters never write back to the drive.
        /// </summary>
        private float maximumVelocityDisplay;
        private float minimumVelocityDisplay;
        private float vc_filt_b1;
        private float pres_filt_b1;
        private float maxDeltaWref_ext;
        private float maxDeltaWref_ext_neg;
        private UInt16 flag_flow_fix;
        /// <summary>
        /// Boolean twin of flag_flow_fix for a check box; the two setters keep them in step.
        /// </summary>
        private bool flag_flow_fix_display;
        private float qref;
        #endregion field

        #region constructors

        /// <summary>
        /// Probing stops at the first configuration that matches, through the early returns, so the
        /// order of the checks below decides which flags and extra properties an axis gets.
        /// </summary>
        public VelocityLoopViewModel(Valrolor.DriveManager.Model.DriveAxis axis, MainWindowViewModel mainWindowViewModel)
            : base(axis)
        {
            ViewModelName = UIStrings.viewNameVelocityLoop;
            this.mainWindowViewModel = mainWindowViewModel;

            //Register properties
            AddProperty("VelocityPGain", "vel_kp");
            // vel_ki is bound to TimeConstant; the tuning dialog fills it from its Ti value.
            AddProperty("TimeConstant", "vel_ki");
            AddProperty("VelocityDelay", "vel_delay");
            AddProperty("VelocityFeedForward", "velocityFeedForward");
            AddProperty("AccelerationFeedForward", "accelerationFeedForward");
            AddProperty("JerkFeedForward", "jerkFeedForward");
            // RatedCurrent and MaximumCurrentCiA402 are both registered so MaximumCurrent can be
            // derived from them.
            AddProperty("RatedCurrent", "motorRatedCurrent");
            AddProperty("MaximumCurrentCiA402", "maxCurrent");
            AddProperty("MaximumAcceleration", "maximumAcceleration");

            //Init filtersViewModels
            filterViewModel0 = new FilterViewModel(Axis, 0);
            filterNotchViewModel4 = new FilterNotchViewModel(Axis, 4);
            filterViewModel5 = new FilterViewModel(Axis, 5);
            filterViewModel6 = new FilterViewModel(Axis, 6);

            //Init tuningViewModel
            tuningViewModel = new TuningViewModel(Axis);

            //Init gain scheduling
            if (Axis.OD.findObject("VelLookupIn[0]") != null)
            {
                // Gain scheduling is offered only when the lookup input table exists on the drive.
                lookupGainViewModel = new LookupViewModel(Axis, LookUpType.GS_VELOCITY);
                IsGainSchedulingPresent = true;
            }
            else
            {
                IsGainSchedulingPresent = false;
            }

            //if Versions
            if (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS ||
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE ||
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE)
            {
                // A pump configuration counts as servo pump only if vc_filt_b1 also exists;
                // otherwise probing continues as for any other configuration.
                if (Axis.OD.findObject("vc_filt_b1") != null)
                {
                    //Register properties
                    AddProperty("MaximumVelocity", "maximumVelocity");
                    AddProperty("MinimumVelocity", "minimumVelocity");
                    // The Display properties share drive objects with MaximumVelocity and
                    // MinimumVelocity, so one read fills both pairs.
                    AddProperty("MaximumVelocityDisplay", "maximumVelocity");
                    AddProperty("MinimumVelocityDisplay", "minimumVelocity");
                    AddProperty("Vc_filt_b1", "vc_filt_b1");
                    AddProperty("Pres_filt_b1", "pres_filt_b1");
                    AddProperty("MaxDeltaWref_ext", "maxDeltaWref_ext");
                    AddProperty("MaxDeltaWref_ext_neg", "maxDeltaWref_ext_neg");
                    AddProperty("Flag_flow_fix", "flag_flow_fix");
                    AddProperty("Qref", "Qref");
                    IsServoPump = true;
                    IsNewerSW = true;
                    // Returning here skips the PVGuard probe, so a servo-pump axis never gets a
                    // PVGuardViewModel and never sets IsOlderSW.
                    return;
                }
            }

            //if PVGuard
            if (Axis.OD.findObject("endDumpingEnable")!= null)
            {
                // PVGuard is detected by endDumpingEnable; the velocity limits are then added only
                // if the drive also has maximumVelocity.
                IsPVGuardAvailable = true;
                pVGuardViewModel = new PVGuardViewModel(axis);
                if (Axis.OD.findObject("maximumVelocity") != null)
                {
                    AddProperty("MaximumVelocity", "maximumVelocity");
                    AddProperty("MinimumVelocity", "minimumVelocity");
                    IsNewerSW = true;
                }
            }
            else if (Axis.OD.findObject("maximumVelocity") != null)
            {
                // Without PVGuard, the presence of maximumVelocity is what selects the newer
                // software layout.
                AddProperty("MaximumVelocity", "maximumVelocity");
                AddProperty("MinimumVelocity", "minimumVelocity");
                IsNewerSW = true;
                return;
            }
            else
            {
                // Reached only when no servo-pump objects, no endDumpingEnable and no
                // maximumVelocity were found.
                IsOlderSW = true;
            }
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Exposes the axis factor group to the bindings of this screen.
        /// </summary>
        public Valrolor.DriveManager.ViewModel.UnitConversion.FactorGroup FactorGroup
        {
            get
            {
                return Axis.FactorGroup;
            }
        }

        public UInt32 RatedCurrent
        {
            get
            {
                return ratedCurrent;
            }
            set
            {
                ratedCurrent = value;

                // Only once view data is valid, the maximum is re-expressed against the new rated
                // current so the absolute value in MaximumCurrent stays put. Example:
                // MaximumCurrent 10 with a new RatedCurrent of 4000 gives 10 / 4 * 1000 = 2500.
                // ratedCurrent is assigned first because the MaximumCurrentCiA402 setter reads
                // RatedCurrent.
                if (writeEnabled)
                {
                    MaximumCurrentCiA402 = (ushort)(MaximumCurrent / ((float)value / 1000f) * 1000);
                }
                UpdateObjectDictionary("RatedCurrent", value);
                // Notifies MaximumCurrent rather than RatedCurrent, because the derived value is
                // what the screen shows.
                OnPropertyChanged("MaximumCurrent");
            }
        }

        public UInt16 MaximumCurrentCiA402
        {
            get
            {
                return maximumCurrentCiA402;
            }
            set
            {
                maximumCurrentCiA402 = value;
                // Example: RatedCurrent 5000 and value 2000 give 5 * 2 = 10.0 for MaximumCurrent.
                maximumCurrent = (double)((float)RatedCurrent / 1000f) * (value /1000f);
                maximumCurrent = Math.Round(maximumCurrent, 2);
                UpdateObjectDictionary("MaximumCurrentCiA402", value);
                OnPropertyChanged("MaximumCurrent");
            }
        }

        public double MaximumCurrent
        {
            set
            {
                if (writeEnabled)
                {
                    // This is the only path that changes MaximumCurrent, and before view data is
                    // valid the setter does nothing. The cast to ushort truncates, so input snaps
                    // to a thousandth of rated current: 7.5039 with RatedCurrent 5000 gives
                    // 1500.78, stored as 1500, which the MaximumCurrentCiA402 setter turns back
                    // into 7.5.
                    MaximumCurrentCiA402 = (ushort)(value / ((float)RatedCurrent / 1000f) * 1000);
                }
            }
            get
            {
                return maximumCurrent;
            }
        }

        /// <summary>
        /// Like the other gain and feed-forward properties below, the setter writes to the drive on
        /// every assignment, with no comparison against the current value.
        /// </summary>
        public float VelocityPGain
        {
            get
            {
                return velocityPGain;
            }
            set
            {
                velocityPGain = value;
                UpdateObjectDictionary("VelocityPGain", value);
                OnPropertyChanged("VelocityPGain");
            }
        }

        public float MaximumAcceleration
        {
            get
            {
                return maximumAcceleration;
            }
            set
            {
                maximumAcceleration = value;
                UpdateObjectDictionary("MaximumAcceleration", value);
                OnPropertyChanged("MaximumAcceleration");
            }
        }

        public float TimeConstant
        {
            get
            {
                return timeConstant;
            }
            set
            {
                timeConstant = value;
                UpdateObjectDictionary("TimeConstant", value);
                OnPropertyChanged("TimeConstant");
            }
        }

        public float VelocityDelay
        {
            get
            {
                return velocityDelay;
            }
            set
            {
                velocityDelay = value;
                UpdateObjectDictionary("VelocityDelay", value);
                OnPropertyChanged("VelocityDelay");
            }
        }

        /// <summary>
        /// The feed-forward terms follow the same store, write and notify order as the gains above
        /// and do not depend on each other.
        /// </summary>
        public float VelocityFeedForward //Task_1200022
        {
            get
            {
                return velocityFeedForward;
            }
            set
            {
                velocityFeedForward = value;
                UpdateObjectDictionary("VelocityFeedForward", value);
                OnPropertyChanged("VelocityFeedForward");
            }
        }

        public float AccelerationFeedForward //Task_1200022
        {
            get
            {
                return accelerationFeedForward;
            }
            set
            {
                accelerationFeedForward = value;
                UpdateObjectDictionary("AccelerationFeedForward", value);
                OnPropertyChanged("AccelerationFeedForward");
            }
        }

        public float JerkFeedForward //Task_1200022
        {
            get
            {
                return jerkFeedForward;
            }
            set
            {
                jerkFeedForward = value;
                UpdateObjectDictionary("JerkFeedForward", value);
                OnPropertyChanged("JerkFeedForward");
            }
        }

        #endregion properties

        #region commands

        /// <summary>
        /// Commands in this region are created on first get and the same instance is returned
        /// afterwards.
        /// </summary>
        public ICommand OpenTuningDialog
        {
            get
            {
                if (openTuningDialog == null)
                {
                    openTuningDialog = new DelegateCommand<Control>(OpenTuningDialogExecuted);
                }
                return openTuningDialog;
            }
        }

        private void OpenTuningDialogExecuted(Control parameter)
        {
            // ShowDialog is compared with true, so a cancelled or closed dialog leaves the gains
            // untouched. On confirm, both values go through their setters and are written to the
            // drive.
            if (dialogService.ShowDialog<TuningView>(this, tuningViewModel, parameter) == true)
            {
                VelocityPGain = tuningViewModel.Kp;
                TimeConstant = tuningViewModel.Ti;
            }
        }

        public ICommand GainSchedulingCommand
        {
            get
            {
                if (gainSchedulingCommand == null)
                {
                    gainSchedulingCommand = new DelegateCommand<Control>(GainSchedulingCommandExecuted);
                }
                return gainSchedulingCommand;
            }
        }

        private void GainSchedulingCommandExecuted(Control parameter)
        {
            // Does nothing when no lookup table was found, because lookupGainViewModel is then
            // null.
            if (IsGainSchedulingPresent == true)
            {
                // Reads the axis factor group and then the table synchronously before the dialog
                // opens, so the dialog shows values just read.
                Axis.FactorGroup.ReloadViewSync();
                lookupGainViewModel.ReloadViewSync();
                dialogService.ShowDialog<LUTView>(this, lookupGainViewModel, parameter);
            }
        }

        public ICommand OpenPVGuardConfig
        {
            get
            {
                if (openPVGuardConfig == null)
                {
                    openPVGuardConfig = new DelegateCommand<Control>(OpenPVGuardConfigExecuted);
                }
                return openPVGuardConfig;
            }
        }

        private void OpenPVGuardConfigExecuted(Control parameter)
        {
            //Task_1200080
            Axis.FactorGroup.ReloadViewSync();
            // Requires pVGuardViewModel to exist, which the constructor ensures only when
            // IsPVGuardAvailable is true.
            pVGuardViewModel.ReloadViewSync();
            dialogService.ShowDialog<PVGuardView>(this, pVGuardViewModel, parameter);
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
        /// The velocity and pressure filter commands open the same notch filter view model as
        /// ConfigFilter4Command.
        /// </summary>
        public ICommand ConfigFilterVelocityCommand// Valrolor IECSWIIIPS-136 11.08.2021
        {
            get
            {
                if (configFilterVelocityCommand == null)
                {
                    configFilterVelocityCommand = new DelegateCommand<Control>(ConfigFilterVelocityExecuted);
                }
                return configFilterVelocityCommand;
            }
        }

        public ICommand ConfigFilterPressureCommand//VALROLOR IECSWIIIPS-148
        {
            get
            {
                if (configFilterPressureCommand == null)
                {
                    configFilterPressureCommand = new DelegateCommand<Control>(ConfigFilterPressureExecuted);
                }
                return configFilterPressureCommand;
            }
        }

        public override void RefreshContent()
        {
            // The base refresh runs first, then each child; the lookup and guard children are
            // refreshed only when they were created.
            base.RefreshContent();
            filterViewModel0.RefreshContent();
            filterNotchViewModel4.RefreshContent();
            filterViewModel5.RefreshContent();
            filterViewModel6.RefreshContent();
            tuningViewModel.RefreshContent();
            if (IsPVGuardAvailable)
            {
                pVGuardViewModel.RefreshContent();
            }            
            if (IsGainSchedulingPresent)
            {
                lookupGainViewModel.RefreshContent();
            }
            //check operating mode
            //check operating modes for SP and EHA
            CheckOperatingModes4SP = (Axis.IsSPVersion == true) &&
                                     (Axis.OperatingMode == OperatingModeEnum.HydraulicCtrlModeAnalog || Axis.OperatingMode == OperatingModeEnum.HydraulicCtrlModeFieldBus || Axis.OperatingMode == OperatingModeEnum.HydraulicCtrlModeTest);
            // Display flags are chosen by priority: servo-pump operating mode first, then PVGuard,
            // then newer software, else older software. Each branch sets all three flags, so at
            // most one is true, and with PVGuard all three are false.
            if (CheckOperatingModes4SP == true)
            {
                // IsServoPumpDisplay follows the SP version and the current operating mode, not
                // IsServoPump, so it can change on every refresh.
                IsServoPumpDisplay = true;
                IsNewerSwDisplay = false;
                IsOlderSwDisplay = false;
                return;
            }

            if (IsPVGuardAvailable == true)
            {
                IsServoPumpDisplay = false;
                IsNewerSwDisplay = false;
                IsOlderSwDisplay = false;
                return;
            }
            if (IsNewerSW == true)
            {
                IsServoPumpDisplay = false;
                IsNewerSwDisplay = true;
                IsOlderSwDisplay = false;
                return;
            }
            IsServoPumpDisplay = false;
            IsNewerSwDisplay = false;
            IsOlderSwDisplay = true;
        }

        public override ICommand ReloadCommand
        {
            get
            {
                if (reloadCommand == null)
                {
                    reloadCommand = new DelegateCommand(ReloadExecuted, ReloadCanExecute);
                    // The handlers are attached inside the null check so they are added once;
                    // ReloadExecuted relies on this getter having been read first.
                    uploader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(uploader_RunWorkerCompleted);
                    uploader.DoWork += new DoWorkEventHandler(uploader_DoWork);
                }
                return reloadCommand;
            }
        }

        private void uploader_RunWorkerCompleted(
            object sender, RunWorkerCompletedEventArgs e)
        {
            // Re-enables the reload command once the background read has finished.
            reloadCommand.RaiseCanExecuteChanged();
        }

        private bool ReloadCanExecute()
        {
            // Blocks reload while the worker runs or while refreshViewIsBusy is set.
            return !uploader.IsBusy && !refreshViewIsBusy;
        }

        protected override void ReloadExecuted()
        {
            // BackgroundWorker throws InvalidOperationException if started while busy;
            // ReloadCanExecute keeps the command disabled in that case.
            uploader.RunWorkerAsync();
        }

        // Dieser EventHandler wird ausgelöst, wenn Sie RunWorkerAsync aufrufen.
        //
        private void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. This screen is read first, then each child in sequence,
            // with lookup and PVGuard read only when they exist.
            ReloadViewSync();
            //Filter
            filterViewModel0.ReloadViewSync();
            filterNotchViewModel4.ReloadViewSync();

            //Filter user
            filterViewModel5.ReloadViewSync();
            filterViewModel6.ReloadViewSync();

            //Tuning
            tuningViewModel.ReloadViewSync();

            //PVGuard
            if (IsPVGuardAvailable)
            {
                pVGuardViewModel.ReloadViewSync();
            }

            //Lookup gain
            if (IsGainSchedulingPresent)
            {
                lookupGainViewModel.ReloadViewSync();// gain
            }
        }

        private void ConfigFilter0Executed(Control parameter)
        {
            // Each filter command reloads its view model synchronously before showing the dialog,
            // so the dialog opens with freshly read values.
            filterViewModel0.ReloadViewSync(); //Task 1200124
            dialogService.ShowDialog<FilterView>(this, filterViewModel0, parameter);
        }

        private void ConfigFilter4Executed(Control parameter)
        {
            filterNotchViewModel4.ReloadViewSync();
            dialogService.ShowDialog<FilterNotchView>(this, filterNotchViewModel4, parameter);
        }

        //Task_1200044
        public ICommand ConfigFilter5Command
        {
            get
            {
                if (configFilter5Command == null)
                {
                    configFilter5Command = new DelegateCommand<Control>(ConfigFilter5Executed);
                }
                return configFilter5Command;
            }
        }

        private void ConfigFilter5Executed(Control parameter)
        {
            filterViewModel5.ReloadViewSync(); //Task 1200124
            dialogService.ShowDialog<FilterView>(this, filterViewModel5, parameter);
        }
        //Task_1200044
        public ICommand ConfigFilter6Command
        {
            get
            {
                if (configFilter6Command == null)
                {
                    configFilter6Command = new DelegateCommand<Control>(ConfigFilter6Executed);
                }
                return configFilter6Command;
            }
        }

        private void ConfigFilter6Executed(Control parameter)
        {
            filterViewModel6.ReloadViewSync(); //Task 1200124
            dialogService.ShowDialog<FilterView>(this, filterViewModel6, parameter);
        }

        private void ConfigFilterVelocityExecuted(Control parameter)//Valrolor IECSWIIIPS-136 11.08.2021
        {
            // Shares filterNotchViewModel4 with ConfigFilter4Executed and the pressure command, so
            // edits in any of these dialogs act on the same filter.
            filterNotchViewModel4.ReloadViewSync();
            dialogService.ShowDialog<FilterNotchView>(this, filterNotchViewModel4, parameter);
        }

        private void ConfigFilterPressureExecuted(Control parameter)//VALROLOR IECSWIIIPS-148
        {
            filterNotchViewModel4.ReloadViewSync();
            dialogService.ShowDialog<FilterNotchView>(this, filterNotchViewModel4, parameter);
        }

        /// <summary>
        /// Set by RefreshContent; true only for an SP version axis in one of the three hydraulic
        /// control modes.
        /// </summary>
        public bool CheckOperatingModes4SP
        {
            get
            {
                return checkOperatingModes4SP;
            }
            set
            {
                checkOperatingModes4SP = value;
                OnPropertyChanged("CheckOperatingModes4SP");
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
                OnPropertyChanged("IsGainSchedulingPresent");
            }
        }

        public bool IsNewerSW
        {
            get
            {
                return isNewerSW;
            }
            set
            {
                isNewerSW = value;
                OnPropertyChanged("IsNewerSW");
            }
        }

        public bool IsOlderSW
        {
            get
            {
                return isOlderSW;
            }
            set
            {
                isOlderSW = value;
                OnPropertyChanged("IsOlderSW");
            }
        }

        public bool IsNewerSwDisplay
        {
            get
            {
                return isNewerSwDisplay;
            }
            set
            {
                isNewerSwDisplay = value;
                OnPropertyChanged("IsNewerSwDisplay");
            }
        }

        public bool IsOlderSwDisplay
        {
            get
            {
                return isOlderSwDisplay;
            }
            set
            {
                isOlderSwDisplay = value;
                OnPropertyChanged("IsOlderSwDisplay");
            }
        }

        public bool IsPVGuardAvailable
        {
            get
            {
                return isPVGuardAvailable;
            }
            set
            {
                isPVGuardAvailable = value;
                OnPropertyChanged("IsPVGuardAvailable");
            }
        }

        /// <summary>
        /// Set by the constructor for servo-pump configurations; the layout choice in
        /// RefreshContent does not read it.
        /// </summary>
        public bool IsServoPump
        {
            get
            {
                return isServoPump;
            }
            set
            {
                isServoPump = value;
                OnPropertyChanged("IsServoPump");
            }
        }

        public bool IsServoPumpDisplay
        {
            get
            {
                return isServoPumpDisplay;
            }
            set
            {
                isServoPumpDisplay = value;
                OnPropertyChanged("IsServoPumpDisplay");
            }
        }

        /// <summary>
        /// The velocity limits notify before they write to the drive, the reverse of the gain
        /// properties.
        /// </summary>
        public float MaximumVelocity
        {
            get
            {
                return maximumVelocity;
            }
            set
            {
                maximumVelocity = value;
                OnPropertyChanged("MaximumVelocity");
                UpdateObjectDictionary("MaximumVelocity",value);
            }
        }

        public float MinimumVelocity
        {
            get
            {
                return minimumVelocity;
            }
            set
            {
                minimumVelocity = value;
                OnPropertyChanged("MinimumVelocity");
                UpdateObjectDictionary("MinimumVelocity", value);
            }
        }

        public float MaximumVelocityDisplay
        {
            get
            {
                // Multiplies by 60 and divides by 2π, turning a radians-per-second value into
                // revolutions per minute; a stored 10π becomes 300.
                return maximumVelocityDisplay * 60 / ((float)Math.PI * 2);
            }
            set
            {
                // Takes the raw value as loaded through the shared drive object; the getter
                // applies the conversion, so the value set and the value read differ.
                maximumVelocityDisplay = value;
                OnPropertyChanged("MaximumVelocityDisplay");
            }
        }

        public float MinimumVelocityDisplay
        {
            get
            {
                return minimumVelocityDisplay * 60 / ((float)Math.PI * 2);
            }
            set
            {
                minimumVelocityDisplay = value;
                OnPropertyChanged("MinimumVelocityDisplay");
            }
        }

        /// <summary>
        /// This property and the servo-pump properties after it are registered only on the
        /// servo-pump branch of the constructor.
        /// </summary>
        public float Vc_filt_b1
        {
            get
            {
                return vc_filt_b1;
            }
            set
            {
                vc_filt_b1 = value;
                OnPropertyChanged("Vc_filt_b1");
                UpdateObjectDictionary("Vc_filt_b1", value);
            }
        }

        public float Pres_filt_b1
        {
            get
            {
                return pres_filt_b1;
            }
            set
            {
                pres_filt_b1 = value;
                OnPropertyChanged("Pres_filt_b1");
                UpdateObjectDictionary("Pres_filt_b1", value);
            }
        }

        public float MaxDeltaWref_ext
        {
            get
            {
                return maxDeltaWref_ext;
            }
            set
            {
                maxDeltaWref_ext = value;
                OnPropertyChanged("MaxDeltaWref_ext");
                UpdateObjectDictionary("MaxDeltaWref_ext", value);
            }
        }

        public float MaxDeltaWref_ext_neg
        {
            get
            {
                return maxDeltaWref_ext_neg;
            }
            set
            {
                // Only the magnitude is kept, so -3 and 3 both read back as 3.
                maxDeltaWref_ext_neg = Math.Abs(value);
                OnPropertyChanged("MaxDeltaWref_ext_neg");
                UpdateObjectDictionary("MaxDeltaWref_ext_neg", value);
            }
        }

        public UInt16 Flag_flow_fix
        {
            get
            {
                return flag_flow_fix;
            }
            set
            {
                // The inequality check stops the mutual calls between this setter and
                // Flag_flow_fix_display.
                if (flag_flow_fix != value)
                {
                    flag_flow_fix = value;
                    // Any value other than 1, including 0 and 2, shows as unchecked.
                    if (flag_flow_fix == 1)
                    {
                        Flag_flow_fix_display = true;
                    }
                    else
                    {
                        Flag_flow_fix_display = false;
                    }
                    OnPropertyChanged("Flag_flow_fix");
                    UpdateObjectDictionary("Flag_flow_fix", value);
                }
            }
        }

        public bool Flag_flow_fix_display
        {
            get
            {
                return flag_flow_fix_display;
            }
            set
            {
                // Checking the box sets Flag_flow_fix to 1, whose setter sets this property to
                // true again; that value is then equal, so the call returns at once.
                if (flag_flow_fix_display != value)
                {
                    flag_flow_fix_display = value;
                    if (value)
                    {
                        // The drive write happens inside the Flag_flow_fix setter, so this
                        // property has no UpdateObjectDictionary call of its own.
                        Flag_flow_fix = 1;
                    }
                    else
                    {
                        Flag_flow_fix = 0;
                    }
                    OnPropertyChanged("Flag_flow_fix_display");
                }
            }
        }
        /// <summary>
        /// Written to the drive on every assignment, like the other servo-pump values.
        /// </summary>
        public float Qref
        {
            get
            {
                return qref;
            }
            set
            {
                qref = value;
                OnPropertyChanged("Qref");
                UpdateObjectDictionary("Qref", value);
            }
        }

        #endregion commands
    }
}
