/*
 * Exposes the position-loop tuning parameters of one drive axis to its view. Each bound float
 * property stores its value, writes it to the object dictionary through UpdateObjectDictionary
 * under the name paired with it in the constructor, and then raises PropertyChanged. This view
 * model owns three FilterViewModel instances and, when the dictionary holds a position lookup
 * table, a LookupViewModel. RefreshContent and the background reload run first for this view and
 * then for those children. The sensor selection word is split into a position byte and a velocity
 * byte, and both feedback setters write back through SelectionCode so the two bytes stay
 * consistent.
 */
using System;
using System.Linq;

using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using Application = System.Windows.Application;
using System.Windows.Controls;
using CsvHelper;
using Valrolor.DriveManager.View;
using Abt.Controls.SciChart.Model.DataSeries;

using Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.ViewModel
{
    class PositionLoopViewModel : AbstractViewModel
    {
        /// <summary>
        /// Filter view models for filter indices 1, 2 and 3. Each has its own dialog command below.
        /// </summary>
        private readonly FilterViewModel filterViewModel1;
        private readonly FilterViewModel filterViewModel2;
        private readonly FilterViewModel filterViewModel3;
        /// <summary>
        /// Stays null unless the dictionary has PosLookupIn[0]. Every use of it is guarded by
        /// IsGainSchedulingPresent or IsFreqFilterVelPos, and only that branch of the constructor
        /// can make either of them true.
        /// </summary>
        private LookupViewModel lookupGainViewModel;
        private MainWindowViewModel mainWindowViewModel;
        private bool checkOperatingModes4SP;
        private string kpUnitsString = "[Hz]";
        private bool uploaderIsBusy;
        private DelegateCommand reloadCommand;

        // BackGround worker for Filter configuration recover
        private BackgroundWorker uploader = new BackgroundWorker();

        /// <summary>
        /// Read straight from the data service's axis on each access.
        /// </summary>
        public FactorGroup FactorGroup 
        {
            get 
            {
                return dataService.Axis.FactorGroup;
            }
        }

        /// <summary>
        /// Each AddProperty call pairs a property name of this class with an object-dictionary
        /// name. The setters later pass the same first argument to UpdateObjectDictionary, so a
        /// property added without a pairing here has no dictionary entry to update.
        /// </summary>
        public PositionLoopViewModel(Model.DriveAxis axis, MainWindowViewModel mainWindowViewModel)
            : base(axis)
        {
            this.ViewModelName = Valrolor.DriveManager.Resources.UIStrings.viewNamePositionLoop;
            this.mainWindowViewModel = mainWindowViewModel;
            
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

            // Gain scheduling and the velocity/position frequency filter both need the lookup
            // table, and at most one of them is switched on. If freqFilterVelPos exists, only
            // IsFreqFilterVelPos becomes true. If it does not, IsGainSchedulingPresent becomes
            // true.
            if (Axis.OD.findObject("PosLookupIn[0]") != null)
            {
                this.lookupGainViewModel = new LookupViewModel(this.Axis, LookUpType.GS_POSITION);
                if (Axis.OD.findObject("freqFilterVelPos") != null)
                {
                    AddProperty("FreqFilterVelPos", "freqFilterVelPos");
                    // Sets the field directly, so no PropertyChanged is raised during
                    // construction.
                    isFreqFilterVelPos = true;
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

        #region Properties
        //=============================================================
        //         BOUND PROPERTIES
        //=============================================================

        // For Auxiliary Feedback
        public string KpUnitsString {
            get {
                // With auxiliary position feedback the gain is shown in a different unit. The
                // SelectionCode and PositionFeedback setters raise KpUnitsString so the label
                // follows the feedback choice.
                if (this.PositionFeedback == PositionVelocityFeedbackEnum.AUX_Input) {
                    return "[0.268*rad/s/V]";
                }
                return "[Hz]";
            }
        }

        /// <summary>
        /// Computed in RefreshContent from the axis version and operating mode. The setter only
        /// stores the value and notifies the view.
        /// </summary>
        public bool CheckOperatingModes4SP {
            get {
                return this.checkOperatingModes4SP;
            }
            set {
                this.checkOperatingModes4SP = value;
                OnPropertyChanged("CheckOperatingModes4SP");
            }
        }

        private float gearRatio;

        public float GearRatio
        {
            get
            {
                return gearRatio;
            }
            set
            {
                gearRatio = value;
                // Same pattern in every float setter here: store the field, write the value to the
                // dictionary, then notify. Note that ConfrontoPositionVelocity can reset gearRatio
                // to 1 without going through this setter, so that reset never reaches the
                // dictionary.
                UpdateObjectDictionary("GearRatio", value);
                OnPropertyChanged("GearRatio");
            }
        }

        private float positionPGain;

        public float PositionPGain
        {
            get
            {
                return positionPGain;
            }
            set
            {
                positionPGain = value;
                UpdateObjectDictionary("PositionPGain", value);
                OnPropertyChanged("PositionPGain");
            }
        }

        private float maxOutputLimit;
        public float MaxOutputLimit
        {
            get
            {
                return maxOutputLimit;
            }
            set
            {
                maxOutputLimit = value;
                UpdateObjectDictionary("MaxOutputLimit", value);
                OnPropertyChanged("MaxOutputLimit");

            }
        }

        private float minOutputLimit;
        public float MinOutputLimit
        {
            get
            {
                return minOutputLimit;
            }
            set
            {
                minOutputLimit = value;
                UpdateObjectDictionary("MinOutputLimit", value);
                OnPropertyChanged("MinOutputLimit");
            }
        }

        private float timeConstant;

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

        private float derivativeFrequency;

        public float DerivativeFrequency
        {
            get
            {
                return derivativeFrequency;
            }
            set
            {
                derivativeFrequency = value;
                UpdateObjectDictionary("DerivativeFrequency", value);
                OnPropertyChanged("DerivativeFrequency");
                
            }
        }

        private float derivativeGain;

        public float DerivativeGain
        {
            get
            {
                return derivativeGain;
            }
            set
            {
                derivativeGain = value;
                UpdateObjectDictionary("DerivativeGain", value);
                OnPropertyChanged("DerivativeGain");
                
            }
        }

        private float positionDelay;

        public float PositionDelay
        {
            get
            {
                return positionDelay;
            }
            set
            {
                positionDelay = value;
                UpdateObjectDictionary("PositionDelay", value);
                OnPropertyChanged("PositionDelay");
            }
        }

        private float outputLimit;

        public float OutputLimit
        {
            get
            {
                return outputLimit;
            }
            set
            {
                outputLimit = value;
                UpdateObjectDictionary("OutputLimit", value);
                OnPropertyChanged("OutputLimit");
            }
        }

        private float timeConstantIntegral;

        public float TimeConstantIntegral
        {
            get
            {
                return timeConstantIntegral;
            }
            set
            {
                timeConstantIntegral = value;
                UpdateObjectDictionary("TimeConstantIntegral", value);
                OnPropertyChanged("TimeConstantIntegral");
            }
        }

        private float velocityLimit;

        public float VelocityLimit
        {
            get
            {
                return velocityLimit;
            }
            set
            {
                velocityLimit = value;
                UpdateObjectDictionary("VelocityLimit", value);
                OnPropertyChanged("VelocityLimit");
            }
        }

        private float positionLimit;

        public float PositionLimit
        {
            get
            {
                return positionLimit;
            }
            set
            {
                positionLimit = value;
                UpdateObjectDictionary("PositionLimit", value);
                OnPropertyChanged("PositionLimit");
            }
        }
        private ushort freqFilterVelPos;
        public ushort FreqFilterVelPos
        {
            get
            {
                return freqFilterVelPos;
            }
            set
            {
                freqFilterVelPos = value;
                // Any non-zero frequency marks the filter as enabled, and 0 disables it. For
                // example, 50 gives true and 0 gives false.
                if (value != 0)
                {
                    IsFilterEnabled = true;
                }
                else
                {
                    IsFilterEnabled = false;
                }
                UpdateObjectDictionary("FreqFilterVelPos", value);
                OnPropertyChanged("FreqFilterVelPos");
            }


        }
        /// <summary>
        /// A public field, not a property, so changes to it raise no notification and a binding
        /// cannot follow them.
        /// </summary>
        public Boolean IsFilterEnabled =false;

        private bool isFreqFilterVelPos = false;
        public bool IsFreqFilterVelPos
        {
            get
            {
                return isFreqFilterVelPos;
            }
            set
            {
                isFreqFilterVelPos = value;                
                OnPropertyChanged("IsFreqFilterVelPos");
            }
        }

        /// <summary>
        /// Refreshes the base content first, then the three filters. The lookup view model is
        /// refreshed only when it exists, because it is null in all other cases.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();

            this.filterViewModel1.RefreshContent();
            this.filterViewModel2.RefreshContent();
            this.filterViewModel3.RefreshContent();

            if (this.IsGainSchedulingPresent || this.IsFreqFilterVelPos)
            {
                this.lookupGainViewModel.RefreshContent();
            }
            // The && operators bind tighter than ||. The result is true for any axis that is not
            // an SP version, and for an SP axis only when its mode is none of the three hydraulic
            // modes.
            this.CheckOperatingModes4SP = 
                !Axis.IsSPVersion || 
                Axis.OperatingMode != OperatingModeEnum.HydraulicCtrlModeAnalog && 
                Axis.OperatingMode != OperatingModeEnum.HydraulicCtrlModeFieldBus && 
                Axis.OperatingMode != OperatingModeEnum.HydraulicCtrlModeTest;
        }

        #endregion
        /// <summary>
        /// Gets the command for asyncronous reload
        /// </summary>
        public override ICommand ReloadCommand
        {
            get
            {
                if (reloadCommand == null)
                {
                    // The DoWork handler is attached in the same step that creates the command.
                    // Because the command is created only once, the handler is attached only once.
                    this.reloadCommand = new DelegateCommand(new Action(this.ReloadExecuted), new Func<bool>(this.ReloadCanExecute));
                    this.uploader.DoWork += new System.ComponentModel.DoWorkEventHandler(uploader_DoWork);
                }
                return this.reloadCommand;
            }
        }

        /// <summary>
        /// Reload Command can be used if no background worker is running
        /// </summary>
        /// <returns>true if no background worker is running; false otherwise</returns>
        private bool ReloadCanExecute()
        {
            // Blocks a reload while this worker runs or while the shared refresh flag in
            // AbstractViewModel is set. BackgroundWorker throws if RunWorkerAsync is called while
            // it is busy.
            return !this.uploader.IsBusy && !AbstractViewModel.refreshViewIsBusy;
        }

        /// <summary>
        /// Recover all parameter in the view from the dictionary object by calling the reload helper function
        /// </summary>
        protected override void ReloadExecuted()
        {
            // Returns at once. The reload itself runs in uploader_DoWork on a worker thread.
            this.uploader.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. It reloads this view first, then filters 1 to 3, and then the
        /// lookup table only when one of the two lookup features exists.
        /// </summary>
        void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            ReloadViewSync();

            this.filterViewModel1.ReloadViewSync();
            this.filterViewModel2.ReloadViewSync();
            this.filterViewModel3.ReloadViewSync();

            if (IsGainSchedulingPresent || IsFreqFilterVelPos)
            {
                lookupGainViewModel.ReloadViewSync();
            }
        }
        //GAIN SCHEDULING
        public bool IsGainSchedulingPresent
        {
            get
            {
                return this.isGainSchedulingPresent;
            }
            set
            {
                this.isGainSchedulingPresent = value;
                OnPropertyChanged("IsGainSchedulingPresent");
            }
        }

        private DelegateCommand<Control> gainSchedulingCommand;
        public ICommand GainSchedulingCommand
        {
            get
            {
                if (gainSchedulingCommand == null)
                    gainSchedulingCommand = new DelegateCommand<Control>(new Action<Control>(this.GainSchedulingCommandExecuted));
                return gainSchedulingCommand;
            }
        }

        private void GainSchedulingCommandExecuted(Control parameter)
        {
            // Reloads the factor group and the lookup table before showing the dialog, so the
            // dialog opens on current values. Without either feature nothing happens.
            if (IsGainSchedulingPresent || IsFreqFilterVelPos)
            {
                this.dataService.Axis.FactorGroup.ReloadViewSync();
                this.lookupGainViewModel.ReloadViewSync();
                dialogService.ShowDialog<View.LUTView>(this, lookupGainViewModel, parameter);
            }
        }

        //FILTER
        private DelegateCommand<Control> configFilter1Command;
        public ICommand ConfigFilter1Command
        {
            get
            {
                if (configFilter1Command == null)
                    configFilter1Command = new DelegateCommand<Control>(new Action<Control>(this.ConfigFilter1Executed));
                return configFilter1Command;
            }
        }


        private void ConfigFilter1Executed(Control parameter)
        {
            // Reloads the filter before the dialog opens. A true dialog result raises FilterType
            // so bound controls re-read it.
            this.filterViewModel1.ReloadViewSync();
            if (dialogService.ShowDialog<View.SelectedFilter.FilterView>(this, this.filterViewModel1, parameter) == true)
            {
                OnPropertyChanged("FilterType");
            }
        }

        private DelegateCommand<Control> configFilter2Command;
        public ICommand ConfigFilter2Command
        {
            get
            {
                if (configFilter2Command == null)
                    configFilter2Command = new DelegateCommand<Control>(new Action<Control>(this.ConfigFilter2Executed));
                return configFilter2Command;
            }
        }


        private void ConfigFilter2Executed(Control parameter)
        {
            // Same steps as ConfigFilter1Executed, but for filter 2.
            this.filterViewModel2.ReloadViewSync();
            if (dialogService.ShowDialog<View.SelectedFilter.FilterView>(this, this.filterViewModel2, parameter) == true)
            {
                OnPropertyChanged("FilterType");
            }
        }

        private DelegateCommand<Control> configFilter3Command;
        public ICommand ConfigFilter3Command
        {
            get
            {
                if (configFilter3Command == null)
                    configFilter3Command = new DelegateCommand<Control>(new Action<Control>(this.ConfigFilter3Executed));
                return configFilter3Command;
            }
        }


        private void ConfigFilter3Executed(Control parameter)
        {
            // Same steps as ConfigFilter1Executed, but for filter 3.
            this.filterViewModel3.ReloadViewSync();
            if (dialogService.ShowDialog<View.SelectedFilter.FilterView>(this, this.filterViewModel3, parameter) == true)
            {
                OnPropertyChanged("FilterType");
            }
        }
        private bool isGainSchedulingPresent;

        private DelegateCommand<Control> configVKI_VKPCommand;
        public ICommand ConfigVKI_VKPCommand
        {
            get
            {
                if (configVKI_VKPCommand == null)
                    configVKI_VKPCommand = new DelegateCommand<Control>(new Action<Control>(this.ConfigVKI_VKPExecuted));
                return configVKI_VKPCommand;
            }
        }

        /// <summary>
        /// Opens the same dialog on filterViewModel1 as ConfigFilter1Executed, but without
        /// reloading that filter first.
        /// </summary>
        private void ConfigVKI_VKPExecuted(Control parameter)
        {
            if (dialogService.ShowDialog<View.SelectedFilter.FilterView>(this, this.filterViewModel1, parameter) == true)
            {
                OnPropertyChanged("FilterType");
            }
        }

        private ushort selectionCode;
        public ushort SelectionCode
        {
            get
            {
                return this.selectionCode;
            }
            set
            {
                this.selectionCode = value;

                // The low byte selects the position feedback and the high byte the velocity
                // feedback. For example, 0x0302 gives position 2 and velocity 3. The fields are
                // set directly so the feedback setters, which call back into this setter, are not
                // re-entered.
                this.positionFeedback = (PositionVelocityFeedbackEnum)(this.SelectionCode & 0x00FF);
                this.velocityFeedback = (PositionVelocityFeedbackEnum)((this.SelectionCode & 0xFF00) >> 8);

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

        PositionVelocityFeedbackEnum positionFeedback;
        public PositionVelocityFeedbackEnum PositionFeedback
        {
            get
            {
                return this.positionFeedback;
            }
            set
            {
                this.positionFeedback = value;

                // Keeps the velocity byte and replaces the position byte. For example, a code of
                // 0x0302 with position 5 gives 0x0300 | 5 = 0x0305. That new value goes through
                // the SelectionCode setter, which writes it to the dictionary and raises the
                // dependent properties.
                ushort tmp = (ushort)(this.SelectionCode & 0xFF00);
                tmp |= (ushort)(this.PositionFeedback);

                this.SelectionCode = tmp;

                this.OnPropertyChanged("ConfrontoPositionVelocity");
                this.OnPropertyChanged("ConfrontoPositionInput");
                this.OnPropertyChanged("PosFbIsAvailabelAndIsAux");
                this.OnPropertyChanged("PosFbIsAvailabelAndIsNotAux");
                this.OnPropertyChanged("KpUnitsString");
            }
        }

        PositionVelocityFeedbackEnum velocityFeedback;
        public PositionVelocityFeedbackEnum VelocityFeedback
        {
            get
            {
                return this.velocityFeedback;
            }
            set
            {
                this.velocityFeedback = value;

                // Moves the velocity value into the high byte and keeps the position byte. For
                // example, 0x0305 with velocity 1 gives 0x0105. Because the shifted value is cast
                // back to ushort, any enum value above 0xFF loses its upper bits.
                ushort tmp = (ushort)((ushort)this.VelocityFeedback << 8);
                tmp |= (ushort)(this.SelectionCode & 0x00FF);

                this.SelectionCode = tmp;

                this.OnPropertyChanged("ConfrontoPositionVelocity");
            }
        }

        public bool ConfrontoPositionVelocity
        {
            get
            {
                // True only when the two feedbacks differ, a position feedback is selected, and
                // the velocity feedback is not the auxiliary input.
                if ((this.VelocityFeedback != this.PositionFeedback) && (this.PositionFeedback != PositionVelocityFeedbackEnum.NotSelect) && (this.VelocityFeedback != PositionVelocityFeedbackEnum.AUX_Input))
                {
                    return true;
                }
                else
                {
                    // Reading this property has a side effect: in the false case it resets the
                    // gear ratio field to 1 and notifies the view. It does not call
                    // UpdateObjectDictionary, so the dictionary keeps its old gear ratio.
                    this.gearRatio = 1;
                    this.OnPropertyChanged("GearRatio");
                    return false;
                }
            }
        }

    }
}
