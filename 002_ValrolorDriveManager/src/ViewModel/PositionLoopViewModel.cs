/*
 * Presents the position-loop tuning parameters of one drive axis as bindable properties and keeps
 * them in step with the axis object dictionary. The constructor pairs each property name with an
 * object-dictionary entry through AddProperty. Each setter stores the value, passes it to
 * UpdateObjectDictionary under that same name and raises a change. Three FilterViewModel children
 * and an optional LookupViewModel are refreshed and reloaded with this view model, and each can
 * open as a modal dialog through dialogService. Reload runs on a BackgroundWorker, while the
 * filter and lookup commands reload synchronously before showing their dialogs. The sensor
 * selection code packs position feedback in its low byte and velocity feedback in its high byte,
 * and three properties keep those views consistent.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System.Windows.Threading;
using Valrolor.DriveManager.View;

namespace Valrolor.DriveManager.ViewModel
{
    class PositionLoopViewModel : AbstractViewModel
    {
        /// <summary>
        /// These hold filters 1 to 3 of this axis. Each is created once in the constructor and is
        /// refreshed, reloaded and shown alongside this view model.
        /// </summary>
        private readonly FilterViewModel filterViewModel1;
        private readonly FilterViewModel filterViewModel2;
        private readonly FilterViewModel filterViewModel3;
        /// <summary>
        /// This stays null unless the object dictionary has PosLookupIn[0]. Every use is guarded by
        /// IsGainSchedulingPresent or IsFreqFilterVelPos, and either flag can only become true in
        /// the constructor branch that creates this object.
        /// </summary>
        private LookupViewModel lookupGainViewModel;

        private MainWindowViewModel mainWindowViewModel;

        /// <summary>
        /// The worker runs Reload off the UI thread. Its DoWork handler is attached when
        /// ReloadCommand is first read, and ReloadCanExecute checks IsBusy because RunWorkerAsync
        /// throws if the worker is already running.
        /// </summary>
        private BackgroundWorker uploader = new BackgroundWorker();

        private String kpUnitsString = "[Hz]";
        /// <summary>
        /// The value is computed from PositionFeedback on each read: AUX_Input gives the AUX gain
        /// unit and anything else gives Hz. The SelectionCode and PositionFeedback setters raise
        /// its change so the label follows.
        /// </summary>
        public string KpUnitsString
        {
            get
            {
                if (PositionFeedback == PositionVelocityFeedbackEnum.AUX_Input)
                {
                    return "[0.268*rad/s/V]";
                }
                else
                {
                    return "[Hz]";
                }             
            }
        }

        #region Properties
        /// <summary>
        /// The getter reads the data service's axis each time, so it returns whatever FactorGroup
        /// that axis currently holds.
        /// </summary>
        public FactorGroup FactorGroup
        {
            get
            {
                return this.dataService.Axis.FactorGroup;
            }
        }

        private bool checkOperatingModes4SP;
        /// <summary>
        /// This is set by RefreshContent, and the setter raises a change so dependent bindings
        /// update.
        /// </summary>
        public bool CheckOperatingModes4SP
        {
            get { return checkOperatingModes4SP; }
            set
            {
                checkOperatingModes4SP = value;
                this.OnPropertyChanged("CheckOperatingModes4SP");
            }
        }

        private float gearRatio;
        /// <summary>
        /// Each tuning property follows this pattern: store the value, pass it to
        /// UpdateObjectDictionary under the name registered with AddProperty in the constructor,
        /// then raise a change. The string must match that registration exactly.
        /// </summary>
        public float GearRatio
        {
            get { return gearRatio; }
            set
            {
                gearRatio = value;
                UpdateObjectDictionary("GearRatio", value);
                this.OnPropertyChanged("GearRatio");
            }
        }
        
        private float positionPGain;
        public float PositionPGain
        {
            get { return positionPGain; }
            set
            {
                positionPGain = value;
                UpdateObjectDictionary("PositionPGain", value);
                this.OnPropertyChanged("PositionPGain");
            }
        }

        private float maxOutputLimit;
        public float MaxOutputLimit
        {
            get { return maxOutputLimit; }
            set
            {
                maxOutputLimit = value;
                UpdateObjectDictionary("MaxOutputLimit", value);
                this.OnPropertyChanged("MaxOutputLimit");
            }
        }

        private float minOutputLimit;
        public float MinOutputLimit
        {
            get { return minOutputLimit; }
            set
            {
                minOutputLimit = value;
                UpdateObjectDictionary("MinOutputLimit", value);
                this.OnPropertyChanged("MinOutputLimit");
            }
        }

        private float timeConstant;
        public float TimeConstant
        {
            get { return timeConstant; }
            set
            {
                timeConstant = value;
                UpdateObjectDictionary("TimeConstant", value);
                this.OnPropertyChanged("TimeConstant");
            }
        }

        private float derivativeFrequency;
        public float DerivativeFrequency
        {
            get { return derivativeFrequency; }
            set
            {
                derivativeFrequency = value;
                UpdateObjectDictionary("DerivativeFrequency", value);
                this.OnPropertyChanged("DerivativeFrequency");
            }
        }

        private float derivativeGain;
        public float DerivativeGain
        {
            get { return derivativeGain; }
            set
            {
                derivativeGain = value;
                UpdateObjectDictionary("DerivativeGain", value);
                this.OnPropertyChanged("DerivativeGain");
            }
        }

        private float positionDelay;
        public float PositionDelay
        {
            get { return positionDelay; }
            set
            {
                positionDelay = value;
                UpdateObjectDictionary("PositionDelay", value);
                this.OnPropertyChanged("PositionDelay");
            }
        }

        private float outputLimit;
        public float OutputLimit
        {
            get { return outputLimit; }
            set
            {
                outputLimit = value;
                UpdateObjectDictionary("OutputLimit", value);
                this.OnPropertyChanged("OutputLimit");
            }
        }

        private float timeConstantIntegral;
        public float TimeConstantIntegral
        {
            get { return timeConstantIntegral; }
            set
            {
                timeConstantIntegral = value;
                UpdateObjectDictionary("TimeConstantIntegral", value);
                this.OnPropertyChanged("TimeConstantIntegral");
            }
        }

        private float velocityLimit;
        public float VelocityLimit
        {
            get { return velocityLimit; }
            set
            {
                velocityLimit = value;
                UpdateObjectDictionary("VelocityLimit", value);
                this.OnPropertyChanged("VelocityLimit");
            }
        }

        private float positionLimit;
        public float PositionLimit
        {
            get { return positionLimit; }
            set
            {
                positionLimit = value;
                UpdateObjectDictionary("PositionLimit", value);
                this.OnPropertyChanged("PositionLimit");
            }
        }


        private ushort freqFilterVelPos;
        public ushort FreqFilterVelPos
        {
            get { return freqFilterVelPos; }
            set
            {
                freqFilterVelPos = value;

                // Any nonzero frequency marks the filter enabled and zero disables it, so 50 gives
                // true and 0 gives false. IsFilterEnabled is a plain field, so no change is raised
                // for it.
                if(value != 0)
                {
                    IsFilterEnabled = true;
                }
                else
                {
                    IsFilterEnabled = false;
                }

                UpdateObjectDictionary("FreqFilterVelPos", value);
                this.OnPropertyChanged("FreqFilterVelPos");
            }
        }
        public bool IsFilterEnabled;
        private bool isFreqFilterVelPos;
        /// <summary>
        /// This becomes true only when the constructor finds both PosLookupIn[0] and
        /// freqFilterVelPos. It is set there through the field, so no change is raised at
        /// construction.
        /// </summary>
        public bool IsFreqFilterVelPos
        {
            get { return isFreqFilterVelPos; }
            set
            {
                isFreqFilterVelPos = value;
                this.OnPropertyChanged("IsFreqFilterVelPos");
            }
        }
        #endregion


        #region Constructor
        public PositionLoopViewModel(DriveAxis axis, MainWindowViewModel mainWindowViewModel) : base(axis)
        {

            this.ViewModelName = UIStrings.viewNamePositionLoop;

            this.mainWindowViewModel = mainWindowViewModel;

            // Each AddProperty call pairs a property name of this class with an object-dictionary
            // entry name. The setters pass the same property names to UpdateObjectDictionary.
            AddProperty("DerivativeFrequency", "pos_deriv_freq");
            AddProperty("DerivativeGain", "pos_deriv_gain");
            AddProperty("PositionPGain", "pos_kp");
            AddProperty("TimeConstant", "pos_ki");
            AddProperty("PositionDelay", "pos_delay");
            AddProperty("OutputLimit", "SI_outputLimit");
            AddProperty("TimeConstantIntegral", "SI_timeConstant");
            AddProperty("VelocityLimit", "SI_VelLimit");
            AddProperty("PositionLimit", "SI_PosLimit");
            AddProperty("MaxOutputLimit", "maxOutputLimit");
            AddProperty("MinOutputLimit", "minOutputLimit");
            AddProperty("GearRatio", "gear_ratio");
            AddProperty("SelectionCode", "sensorSelectionCode");

            this.filterViewModel1 = new FilterViewModel(this.Axis, 1);
            this.filterViewModel2 = new FilterViewModel(this.Axis, 2);
            this.filterViewModel3 = new FilterViewModel(this.Axis, 3);

            // The lookup view model is built only when PosLookupIn[0] exists; otherwise
            // lookupGainViewModel stays null.
            if (Axis.OD.findObject("PosLookupIn[0]") != null)
            {
                this.lookupGainViewModel = new LookupViewModel(this.Axis, LookUpType.GS_POSITION);

                // When freqFilterVelPos also exists, that property is registered and
                // IsFreqFilterVelPos is set, leaving IsGainSchedulingPresent at its default of
                // false. Otherwise gain scheduling is flagged as present. Either flag lets the
                // guarded calls use the lookup.
                if (Axis.OD.findObject("freqFilterVelPos") != null)
                {
                    AddProperty("FreqFilterVelPos", "freqFilterVelPos");
                    this.isFreqFilterVelPos = true;
                }
                else
                {
                    this.IsGainSchedulingPresent = true;
                }
            }
            else
            {
                this.IsGainSchedulingPresent = false;
            }
            

            
        }
        #endregion


        /// <summary>
        /// The base properties are refreshed first, then the three filters and, when a lookup
        /// exists, the lookup, before CheckOperatingModes4SP is recomputed.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();

            filterViewModel1.RefreshContent();
            filterViewModel2.RefreshContent();
            filterViewModel3.RefreshContent();
            // This pair of flags is true only when the constructor created lookupGainViewModel, so
            // this call never sees it null.
            if (this.IsGainSchedulingPresent ||
                IsFreqFilterVelPos)
                lookupGainViewModel.RefreshContent();

            // Verifica se l'Operating Mode è compatibile con il prodotto attivo.
            // Nel caso di Product Id non compatibile non abilita il tasto For Analog Operating Modes.
            this.CheckOperatingModes4SP = !(this.Axis.IsSPVersion && (this.Axis.OperatingMode == OperatingModeEnum.HydraulicCtrlModeAnalog ||
                                            this.Axis.OperatingMode == OperatingModeEnum.HydraulicCtrlModeFieldBus || 
                                            this.Axis.OperatingMode == OperatingModeEnum.HydraulicCtrlModeTest));
        }

        #region Commands and event handlers
        #region Reload

        private DelegateCommand reloadCommand;
        /// <summary>
        /// The command is created on first read, and uploader_DoWork is attached in the same block,
        /// so the handler is added only once however often the getter is read.
        /// </summary>
        public override ICommand ReloadCommand
        {
            get
            {
                if (reloadCommand == null)
                {
                    reloadCommand = new DelegateCommand(ReloadExecuted, ReloadCanExecute);
                    uploader.DoWork += new DoWorkEventHandler(uploader_DoWork);
                }
                return reloadCommand;
            }
        }

        private bool ReloadCanExecute()
        {
            // The command is disabled while the worker runs or while refreshViewIsBusy is set,
            // which keeps RunWorkerAsync from being called on a busy worker.
            return !(uploader.IsBusy) && !refreshViewIsBusy;
        }

        protected override void ReloadExecuted()
        {
            uploader.RunWorkerAsync();
        }

        /// <summary>
        /// This runs on a worker thread and reloads this view model and then its children in turn.
        /// It skips the lookup when neither flag is set, so a null lookupGainViewModel is never
        /// touched.
        /// </summary>
        private void uploader_DoWork(object sender, DoWorkEventArgs e)
        {        
            ReloadViewSync();

            filterViewModel1.ReloadViewSync();
            filterViewModel2.ReloadViewSync();
            filterViewModel3.ReloadViewSync();
            if (this.IsGainSchedulingPresent ||
                IsFreqFilterVelPos)
                lookupGainViewModel.ReloadViewSync();
        }

        #endregion

        #region Gain Scheduling
        private DelegateCommand<Control> gainSchedulingCommand;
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

        /// <summary>
        /// Nothing happens when the axis has no lookup table. Otherwise FactorGroup and the lookup
        /// are reloaded first, so the modal LUTView opens with current values.
        /// </summary>
        private void GainSchedulingCommandExecuted(Control parameter)
        {
            if (this.IsGainSchedulingPresent ||
                IsFreqFilterVelPos)
            {
                this.dataService.Axis.FactorGroup.ReloadViewSync();
                lookupGainViewModel.ReloadViewSync();
                dialogService.ShowDialog<LUTView>(this, lookupGainViewModel, parameter);
            }
        }
        #endregion

        #region ConfigFilter1
        private DelegateCommand<Control> configFilter1Command;
        public ICommand ConfigFilter1Command
        {
            get
            {
                if (configFilter1Command == null)
                {
                    configFilter1Command = new DelegateCommand<Control>(ConfigFilter1Executed);
                }
                return configFilter1Command;
            }
        }

        /// <summary>
        /// Filter 1 is reloaded before the modal dialog so the dialog shows current drive values. A
        /// true result raises FilterType so bound views re-read it.
        /// </summary>
        private void ConfigFilter1Executed(Control parameter)
        {
            this.filterViewModel1.ReloadViewSync();
            bool? dialogResult = dialogService.ShowDialog<View.SelectedFilter.FilterView>(this, filterViewModel1, parameter);
            if (dialogResult == true)
                this.OnPropertyChanged("FilterType");
        }
        #endregion

        #region ConfigFilter2
        private DelegateCommand<Control> configFilter2Command;
        public ICommand ConfigFilter2Command
        {
            get
            {
                if (configFilter2Command == null)
                {
                    configFilter2Command = new DelegateCommand<Control>(ConfigFilter2Executed);
                }
                return configFilter2Command;
            }
        }

        /// <summary>
        /// This follows the same flow as ConfigFilter1Executed, for filter 2.
        /// </summary>
        private void ConfigFilter2Executed(Control parameter)
        {
            this.filterViewModel2.ReloadViewSync();
            bool? dialogResult = dialogService.ShowDialog<View.SelectedFilter.FilterView>(this, filterViewModel2, parameter);
            if (dialogResult == true)
                this.OnPropertyChanged("FilterType");
        }
        #endregion

        #region ConfigFilter3
        private DelegateCommand<Control> configFilter3Command;
        public ICommand ConfigFilter3Command
        {
            get
            {
                if (configFilter3Command == null)
                {
                    configFilter3Command = new DelegateCommand<Control>(ConfigFilter3Executed);
                }
                return configFilter3Command;
            }
        }

        private void ConfigFilter3Executed(Control parameter)
        {
            this.filterViewModel3.ReloadViewSync();
            bool? dialogResult = dialogService.ShowDialog<View.SelectedFilter.FilterView>(this, filterViewModel3, parameter);
            if (dialogResult == true)
                this.OnPropertyChanged("FilterType");
        }
        #endregion

        #endregion

        #region Filter property

        private bool isGainSchedulingPresent;
        public bool IsGainSchedulingPresent
        {
            get { return isGainSchedulingPresent; }
            set
            {
                isGainSchedulingPresent = value;
                this.OnPropertyChanged("IsGainSchedulingPresent");
            }
        }

        #endregion


        #region ConfigVKI_VKPCommand
        private DelegateCommand<Control> configVKI_VKPCommand;
        public ICommand ConfigVKI_VKPCommand
        {
            get
            {
                if (configVKI_VKPCommand == null)
                {
                    configVKI_VKPCommand = new DelegateCommand<Control>(ConfigVKI_VKPExecuted);
                }
                return configVKI_VKPCommand;
            }
        }

        /// <summary>
        /// This opens the filter 1 dialog like ConfigFilter1Executed but without reloading it
        /// first, so the dialog shows whatever values filterViewModel1 last held.
        /// </summary>
        private void ConfigVKI_VKPExecuted(Control parameter)
        {
            bool? dialogResult = dialogService.ShowDialog<View.SelectedFilter.FilterView>(this, filterViewModel1, parameter);
            if (dialogResult == true)
                this.OnPropertyChanged("FilterType");
        }
        #endregion

        #region SelectionCode
        private UInt16 selectionCode;
        /// <summary>
        /// The code packs both feedback choices, with position in the low byte and velocity in the
        /// high byte. For example, 0x0302 gives a position feedback value of 2 and a velocity
        /// feedback value of 3.
        /// </summary>
        public UInt16 SelectionCode
        {
            get { return selectionCode; }
            set
            {
                selectionCode = value;
                // The backing fields are written directly, not the properties, because those
                // setters assign SelectionCode again and would recurse without end.
                positionFeedback = (PositionVelocityFeedbackEnum)(SelectionCode & 0x00FF);
                velocityFeedback = (PositionVelocityFeedbackEnum)((SelectionCode & 0xFF00) >> 8);

                // Only the packed code is written to the object dictionary; the two feedback
                // properties have no entries of their own.
                this.UpdateObjectDictionary("SelectionCode", value);

                this.OnPropertyChanged("PositionFeedback");
                this.OnPropertyChanged("VelocityFeedback");
                this.OnPropertyChanged("ConfrontoPositionVelocity");
                this.OnPropertyChanged("ConfrontoPositionInput");
                this.OnPropertyChanged("PosFbIsAvailabelAndIsAux");
                this.OnPropertyChanged("PosFbIsAvailabelAndIsNotAux");
                this.OnPropertyChanged("KpUnitsString");
            }
        }
        #endregion

        #region PositionFeedback
        private PositionVelocityFeedbackEnum positionFeedback;
        public PositionVelocityFeedbackEnum PositionFeedback
        {
            get { return positionFeedback; }
            set
            {
                positionFeedback = value;
                // The velocity byte is kept and the low byte replaced: with SelectionCode 0x0302
                // and a new position value of 1, the result is 0x0301. Enum values must fit in one
                // byte, since a larger one would spill into the velocity byte.
                UInt16 velocity = (UInt16)(SelectionCode & 0xFF00);
                UInt16 enumerated_value = (UInt16)PositionFeedback;
                // Assigning SelectionCode writes the object dictionary and re-derives both
                // feedback fields from the new code.
                SelectionCode = (UInt16)(velocity | enumerated_value);

                this.OnPropertyChanged("ConfrontoPositionVelocity");
                this.OnPropertyChanged("ConfrontoPositionInput");
                this.OnPropertyChanged("PosFbIsAvailabelAndIsAux");
                this.OnPropertyChanged("PosFbIsAvailabelAndIsNotAux");
                this.OnPropertyChanged("KpUnitsString");
            }
        }
        #endregion

        #region VelocityFeedback
        private PositionVelocityFeedbackEnum velocityFeedback;
        public PositionVelocityFeedbackEnum VelocityFeedback
        {
            get { return velocityFeedback; }
            set
            {
                velocityFeedback = value;
                // The velocity value is shifted into the high byte and the position byte is kept,
                // so velocity 3 with code 0x0102 gives 0x0302.
                UInt16 position = (UInt16)(((UInt16)VelocityFeedback) << 8);
                UInt16 enumerated_value = (UInt16)(SelectionCode & 0x00FF);
                SelectionCode = (UInt16)(position | enumerated_value);
                // Only this notification is raised here, because the SelectionCode setter has
                // already raised the rest.
                this.OnPropertyChanged("ConfrontoPositionVelocity");
            }
        }
        #endregion

        #region Checks on velocity and position feedback
        /// <summary>
        /// The getter returns true when position and velocity feedback differ, position is not None
        /// and velocity is not AUX_Input. In every other case, reading it resets GearRatio to 1,
        /// which also writes gear_ratio to the object dictionary. A binding that re-reads this
        /// property after a feedback change can therefore alter the drive value.
        /// </summary>
        public bool ConfrontoPositionVelocity
        {
            get
            {
                if (VelocityFeedback != PositionFeedback && PositionFeedback != PositionVelocityFeedbackEnum.None && VelocityFeedback != PositionVelocityFeedbackEnum.AUX_Input)
                {
                    return true;
                }
                else
                {
                    this.GearRatio = 1;
                    this.OnPropertyChanged("GearRatio");
                    return false;
                }
            }
        }
        #endregion
    }
}
