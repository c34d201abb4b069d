/*
 * Exposes the electromagnet-mode settings of one DriveAxis as bindable properties. Each setter
 * stores the value, passes it to UpdateObjectDictionary under the property name that the
 * constructor paired with a key through AddProperty, and raises OnPropertyChanged. Setting Sat or
 * SatNeg also copies the value into AwuSat or AwuSatNeg. A LookupViewModel of type
 * LU_ELECTROMAGNET is created once and shown in a LutEMView dialog by ConfigLookupTableCommand.
 * Refresh and reload calls go to the base, then to the optional ActiveViewModel, then to that
 * lookup model; activation calls go only to ActiveViewModel.
 */
using Valrolor.DriveManager.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Valrolor.DriveManager.Resources;
using System.Xml.Serialization;
using Valrolor.DriveManager.View;

namespace Valrolor.DriveManager.ViewModel
{
    class ElectroMagnetModeViewModel : AbstractViewModel
    {
        #region Private Members

        /// <summary>
        /// Set in the constructor from Dispatcher.CurrentDispatcher, so it is the dispatcher of the
        /// thread that built this view model, not necessarily the UI thread.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Created once in the constructor and reused for every dialog opening, refresh and reload,
        /// so its state carries over from one dialog to the next.
        /// </summary>
        private readonly LookupViewModel lookupViewModel;
        /// <summary>
        /// Optional child view model; every method that forwards to it checks for null first.
        /// </summary>
        private AbstractViewModel activeViewModel;
        private Control activeItem;

        private float kp;
        private float ki;
        private float sat; 
        private float satNeg;
        private float awuSat;
        private float awuSatNeg;
        private float freqFilter; 
        private float ibrake;
        private float freq; 
        private uint brakeDelay;
        private float amplitudeThreshold;
        private float ampMaxSensor;
        private float ampMinSensor;
        private float vmax;

        private DelegateCommand<Control> configLookupTableCommand;
        #endregion

        #region Public Members

        public AbstractViewModel ActiveViewModel
        {
            get { return this.activeViewModel; }
            set{this.activeViewModel = value;}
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


        #region Public Properties

        /// <summary>
        /// There is no change guard here, so assigning the value it already holds still writes to
        /// the dictionary and raises a notification; the dictionary write happens before the
        /// notification.
        /// </summary>
        public float Kp
        {
            get { return kp; }
            set
            {
                 kp = value;
                 UpdateObjectDictionary("Kp", value);
                 OnPropertyChanged("Kp");   
            }
        }

        public float Ki
        {
            get { return ki; }
            set
            {
                ki = value;
                UpdateObjectDictionary("Ki", value);
                OnPropertyChanged("Ki");          
            }
        }

        public float Sat
        {
            get { return sat; }
            set
            {
                
                // This guard matters because of the mirroring below: re-sending an equal Sat does
                // nothing, so it won't overwrite an AwuSat that was set on its own.
                if (this.sat != value )
                {
                    sat = value;

                    // The mirror goes through the AwuSat setter, so "AwuSat" is written and
                    // notified before "Sat". For example, setting Sat to 5 makes AwuSat 5. Setting
                    // AwuSat later on its own leaves Sat unchanged.
                    AwuSat = sat;
                    UpdateObjectDictionary("Sat", value);
                    OnPropertyChanged("Sat");
                }
            }
        }

        public float SatNeg
        {
            get { return satNeg; }
            set
            {

                if (this.satNeg != value)
                {
                    this.satNeg = value;

                    // Same rule for the negative limit: a changed SatNeg overwrites AwuSatNeg
                    // first, then writes SatNeg itself.
                    this.AwuSatNeg = this.satNeg;
                    UpdateObjectDictionary("SatNeg", value);
                    OnPropertyChanged("SatNeg");
                }
            }
        }
        
        public float AwuSat
        {
            get { return awuSat; }
            set
            {
                awuSat = value;
                UpdateObjectDictionary("AwuSat", value);
                OnPropertyChanged("AwuSat");                                 
            }
        }

        public float AwuSatNeg
        {
            get { return awuSatNeg; }
            set
            {
                awuSatNeg = value;
                UpdateObjectDictionary("AwuSatNeg", value);
                OnPropertyChanged("AwuSatNeg");              
            }
        }

        public float FreqFilter
        {
            get { return freqFilter; }
            set
            {
                freqFilter = value;
                UpdateObjectDictionary("FreqFilter", value);
                OnPropertyChanged("FreqFilter");                                           
            }
        }

        public float Ibrake
        {
            get { return ibrake; }
            set
            {
                ibrake = value;
                UpdateObjectDictionary("Ibrake", value);
                OnPropertyChanged("Ibrake");                                              
            }
        }

        public float Freq
        {
            get { return freq; }
            set
            {
                freq = value;
                UpdateObjectDictionary("Freq", value);
                OnPropertyChanged("Freq");                                             
            }
        }

        public uint BrakeDelay
        {
            get { return brakeDelay; }
            set
            {
                brakeDelay = value;
                UpdateObjectDictionary("BrakeDelay", value);
                OnPropertyChanged("BrakeDelay");                                             
            }
        }

        public float AmplitudeThreshold
        {
            get { return amplitudeThreshold; }
            set
            {
                amplitudeThreshold = value;
                UpdateObjectDictionary("AmplitudeThreshold", value);
                OnPropertyChanged("AmplitudeThreshold");                                             
            }
        }

        public float AmpMaxSensor
        {
            get { return ampMaxSensor; }
            set
            {
                ampMaxSensor = value;
                UpdateObjectDictionary("AmpMaxSensor", value);
                OnPropertyChanged("AmpMaxSensor");                                             
            }
        }

        public float AmpMinSensor
        {
            get { return ampMinSensor; }
            set
            {
                ampMinSensor = value;
                UpdateObjectDictionary("AmpMinSensor", value);
                OnPropertyChanged("AmpMinSensor");              
            }
        }

        public float Vmax
        {
            get { return vmax; }
            set
            {
                vmax = value;
                UpdateObjectDictionary("Vmax", value);
                OnPropertyChanged("Vmax");                
            }
        }

        #endregion



        #region ICommand

        /// <summary>
        /// The command is created on the first read and the same instance is returned after that,
        /// so bindings that read it again see one command.
        /// </summary>
        public ICommand ConfigLookupTableCommand
        {
            get
            {  
                if(this.configLookupTableCommand == null)
                {
                    this.configLookupTableCommand = new DelegateCommand<Control>(ConfigLookupTableExecuted);
                }
                return this.configLookupTableCommand;
            }

        }
        #endregion

        #region ICommand Execute

        /// <summary>
        /// Passes this view model, the shared lookupViewModel and the control given as the command
        /// parameter to ShowDialog, which opens a LutEMView.
        /// </summary>
        private void ConfigLookupTableExecuted(Control parameter)
        {
            dialogService.ShowDialog<LutEMView>(this, lookupViewModel, parameter);
        }

        #endregion

        #region Constructors

        public ElectroMagnetModeViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "ElectroMagnet Mode";
            _dispatcher = Dispatcher.CurrentDispatcher;

            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();

            
            // Each first string must match exactly the name the matching setter passes to
            // UpdateObjectDictionary, for example "Kp" with key "amp_kp". A misspelt pair would
            // break the link between that property and its key.
            AddProperty("Kp", "amp_kp");
            AddProperty("Ki", "amp_ki");
            AddProperty("Sat", "amp_SAT");
            AddProperty("SatNeg", "amp_SATNEG");
            AddProperty("AwuSat", "amp_AWU_SAT");
            AddProperty("AwuSatNeg", "amp_AWU_SATNEG");

            AddProperty("FreqFilter", "amp_filtro");
            AddProperty("Ibrake", "I_frenata");
            AddProperty("Freq", "frequenza");
            AddProperty("BrakeDelay", "tempo_frenata");
            AddProperty("AmplitudeThreshold", "soglia_ampiezza");
            AddProperty("AmpMaxSensor", "Amp_max_sensore");
            AddProperty("AmpMinSensor", "Amp_min_sensore");
            AddProperty("Vmax", "Vmax");

            // Created after the property registrations. RefreshContent and ReloadViewSync call it
            // without a null check, so it has to exist by the end of the constructor.
            lookupViewModel = new LookupViewModel(axis, LookUpType.LU_ELECTROMAGNET);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The order is the base refresh, then the optional child, then the lookup table model.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
                ActiveViewModel.RefreshContent();

            lookupViewModel.RefreshContent();
        }

        /// <summary>
        /// Uses the same order as RefreshContent: base, then the optional child, then the lookup
        /// model.
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();

            lookupViewModel.ReloadViewSync();
        }

        /// <summary>
        /// Only the child is activated; there is no base call. The property is read once into temp,
        /// so the null check and the call use the same instance.
        /// </summary>
        public override void SetActive()
        {
            var temp = ActiveViewModel;
            if (temp != null)
                temp.SetActive();
        }

        /// <summary>
        /// Mirrors SetActive: the child only, read once, and skipped when it is null.
        /// </summary>
        public override void SetInactive()
        {
            var temp = ActiveViewModel;
            if (temp != null)
                temp.SetInactive();
        }

        #endregion

    }
}
