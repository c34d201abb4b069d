/*
 * Drives the current or torque tuning screen: it swaps an embedded function sub-view to match the
 * drive's function type, and holds a Kp/Ki search range whose size sets an estimated run time.
 * FunctionType is the switch point. A change runs CallSelectedView on the dispatcher thread, which
 * creates a fresh view control, binds it to one of three sub-view-models built in the constructor
 * and publishes it through ActiveItem. RefreshContent, ReloadViewSync, SetActive and SetInactive
 * forward to whichever sub-view-model was chosen last. Each setter of the search range recomputes
 * EstimatedTime from the grid size and the generator frequency, then writes the value to the
 * drive.
 */
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System;
using System.ComponentModel;
using System.Management;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel
{

    /// <summary>
    /// ViewModel for Current/Torque Tuning View
    /// </summary>
     class CurrentTuningModeViewModel : AbstractViewModel
    {
        /// <summary>
        /// Captured in the constructor so the FunctionType setter can tell whether it runs on the
        /// thread that built this object, and marshal view creation there if not.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Starts at FUNCTION_ND, so the first differing value set on FunctionType causes the first
        /// sub-view selection.
        /// </summary>
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;    
        /// <summary>
        /// The three sub-view-models are built once and reused; only the view controls are
        /// recreated on each switch.
        /// </summary>
        private FunctionGeneratorViewModel functionGeneratorViewModel;
        private OffViewModel offViewModel;
        private ProfileViewModel profileViewModel;
        private AbstractViewModel activeViewModel;
        private Control activeItem;
        /// <summary>
        /// Cached delegate to CallSelectedView, in a delegate type that Dispatcher.Invoke accepts.
        /// </summary>
        private SelectView selectView;
        private string profileNameString;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="axis"> Axis on which the operation is applied  </param>
        public CurrentTuningModeViewModel(Valrolor.DriveManager.Model.DriveAxis axis,OperatingModeEnum operating)
            : base(axis)
        {
            ViewModelName = "Cuurent Tuning Mode";
            // Id reference mode gets its own name and profile group title; every other operating
            // mode is treated as torque.
            if (operating == OperatingModeEnum.IdReferenceMode)
            {
                ViewModelName = "Internal Id Current";
                ProfileNameString = Resources.UIStrings.groupBoxIdProfile;
            }
            else
            {
                ViewModelName = "Internal Torque";
                ProfileNameString = Resources.UIStrings.groupBoxTorqueProfile;
           }
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so this object must be
            // built on the UI thread for later view switches to land there.
            _dispatcher = Dispatcher.CurrentDispatcher;
            functionGeneratorViewModel = new FunctionGeneratorViewModel(this.Axis);
            profileViewModel = new ProfileViewModel(this.Axis, true);
            offViewModel = new OffViewModel(this.Axis);
            selectView = new SelectView(() => CallSelectedView());

            // Update Current fuction view
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            // Each AddProperty pairs a property name with a drive parameter name;
            // UpdateObjectDictionary and UpdateSync below look the pair up by the property name
            // string, which must match exactly.
            AddProperty("FunctionType", "fcntyp");
            AddProperty("MinKp", "KP_MIN");
            AddProperty("MinKi", "KI_MIN");
            AddProperty("MaxKp", "KP_MAX");
            AddProperty("MaxKi", "KI_MAX");
            AddProperty("StepKp", "KP_STEP");
            AddProperty("StepKi", "KI_STEP");
            AddProperty("AtmState", "atmState");
            AddProperty("StatusWord", "statusWord");
            AddProperty("BestKp", "bestKp");
            AddProperty("BestKi", "bestKi");


        }

        /// <summary>
        /// Current ViewModel
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            // Raises no change notification; the bound control is published through ActiveItem
            // instead.
            set { activeViewModel = value; }
        }

        /// <summary>
        /// Active Element on Current View
        /// </summary>
        public Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                // Raising the change lets a bound content host pick up the newly created view.
                activeItem = value; OnPropertyChanged("ActiveItem");
            }
        }


        /// <summary>
        /// Current FunctionType property
        /// </summary>
        public FunctionTypeEnum FunctionType
        {
            get
            {
                return this.functionType;
            }

            set
            {
                // The view switch runs only when the value changes, but the drive write and
                // notification below run on every set, including a repeated value.
                if (functionType != value)
                {
                    functionType = value;
                    // WPF controls can only be created and used on their dispatcher's thread, so a
                    // set from a worker thread is marshalled. Invoke blocks until the switch is
                    // done, so the drive write below happens after the new view is in place.
                    if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }
                }
                this.UpdateObjectDictionary("FunctionType", functionType);
                this.OnPropertyChanged("FunctionType");
            }
        }

        /// <summary>
        /// Title of the profile group box
        /// </summary>
        public string ProfileNameString
        {
            get { return profileNameString; }
            set
            {
                profileNameString = value; OnPropertyChanged("ProfileNameString");
            }
        }
      
        /// <summary>
        /// Delegate Function for SelectView 
        /// </summary>
        private delegate void SelectView();

        /// <summary>
        /// Call a selected Current ViewModel
        /// </summary>
        private void CallSelectedView()
        {
            // Case order does not affect matching in C#: FUNCTION_ND and FUNCTION_OFF share the
            // off view, FUNCTION_PROFILE gets the profile view even though it comes after default,
            // and every other value, including FUNCTION_GENERATOR, gets the function generator
            // view.
            switch (FunctionType)
            {
                case FunctionTypeEnum.FUNCTION_ND:
                case FunctionTypeEnum.FUNCTION_OFF:

                    // Each branch creates a new control, binds it to the sub-view-model and
                    // refreshes that sub-view-model before publishing the control through
                    // ActiveItem, so the control is bound before it is shown.
                    Valrolor.DriveManager.View.OffTorqueView offView = new Valrolor.DriveManager.View.OffTorqueView();
                    ActiveViewModel = offViewModel;
                    offView.DataContext = ActiveViewModel;
                    this.ActiveViewModel.RefreshContent();
                    this.ActiveItem = offView;
                    return;

                case FunctionTypeEnum.FUNCTION_GENERATOR:
                default:

                    Valrolor.DriveManager.View.CurrentFunctionGenerator functionView = new Valrolor.DriveManager.View.CurrentFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    functionView.DataContext = ActiveViewModel;
                    this.ActiveViewModel.RefreshContent();
                    this.ActiveItem = functionView;
                    return;
                case FunctionTypeEnum.FUNCTION_PROFILE:

                    Valrolor.DriveManager.View.FunctionGenerator.ProfileView profileView = new Valrolor.DriveManager.View.FunctionGenerator.ProfileView();
                    ActiveViewModel = profileViewModel;
                    profileView.DataContext = ActiveViewModel;
                    this.ActiveViewModel.RefreshContent();
                    this.ActiveItem = profileView;
                    return;
            }
        }

        /// <summary>
        /// Refresh current viell properties
        /// </summary>
        public override void RefreshContent()
        {
            // This view-model's own properties are refreshed first, then the active
            // sub-view-model's; before any switch there is no sub-view-model, and only the first
            // step runs.
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        /// <summary>
        /// Reload current view
        /// </summary>
        public override void ReloadViewSync()
        {
            // Same order as RefreshContent: own properties first, then the selected sub-view-model
            // if there is one.
            base.ReloadViewSync();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }


        /// <summary>
        ///  SetActive function of the first ViewModel on the Function Type setted
        /// </summary>
        public override void SetActive()
        {
            // Forwards to the sub-view-model chosen by the last CallSelectedView; this view-model
            // keeps no activity state of its own.
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetActive();
            }
        }

        /// <summary>
        ///  SetInctive function of the first ViewModel on the Function Type setted
        /// </summary>
        public override void SetInactive()
        {
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetInactive();
            }
        }

        /// <summary>
        /// Lower end of the Kp search range. Like the other five range setters, it first derives
        /// the frequency as the function generator's Frequency times 10 to the power
        /// FrequencyScale. It then sets EstimatedTime to the number of Kp points times the number
        /// of Ki points divided by that frequency, and only then writes the value to the drive.
        /// </summary>
        private float minKp;        
        public float MinKp
        {
            get
            {
                return this.minKp;
            }

            set
            {
                this.minKp = value;
                this.frequency = this.functionGeneratorViewModel.Frequency * Math.Pow(10, (short)this.functionGeneratorViewModel.FrequencyScale);
                // Example: Kp 1 to 5 in steps of 1 gives 5 points and Ki 0 to 10 in steps of 5
                // gives 3 points, so 15 runs; at Frequency 5 with scale 0 this is 15 / 5 = 3 s.
                // The float division is not rounded, so Kp 1 to 5 in steps of 1.5 counts as 3.67
                // points.
                this.EstimatedTime = (((this.maxKp - this.minKp) / this.stepKp) + 1) * (((this.maxKi - this.minKi) / this.stepKi) + 1) / this.frequency;
                this.UpdateObjectDictionary("MinKp", value);
                this.OnPropertyChanged("MinKp");
            }
        }

        private float minKi;
        public float MinKi
        {
            get
            {
                return this.minKi;
            }

            set
            {
                this.minKi = value;
                this.frequency = this.functionGeneratorViewModel.Frequency * Math.Pow(10, (short)this.functionGeneratorViewModel.FrequencyScale);
                this.EstimatedTime = (((this.maxKp - this.minKp) / this.stepKp) + 1) * (((this.maxKi - this.minKi) / this.stepKi) + 1) / this.frequency;
                this.UpdateObjectDictionary("MinKi", value);
                this.OnPropertyChanged("MinKi");
            }
        }

        private float maxKp;
        public float MaxKp
        {
            get
            {
                return this.maxKp;
            }

            set
            {
                this.maxKp = value;
                this.frequency = this.functionGeneratorViewModel.Frequency * Math.Pow(10, (short)this.functionGeneratorViewModel.FrequencyScale);
                this.EstimatedTime = (((this.maxKp - this.minKp) / this.stepKp) + 1) * (((this.maxKi - this.minKi) / this.stepKi) + 1) / this.frequency;
                this.UpdateObjectDictionary("MaxKp", value);
                this.OnPropertyChanged("MaxKp");
            }
        }

        private float maxKi;
        public float MaxKi
        {
            get
            {
                return this.maxKi;
            }

            set
            {
                this.maxKi = value;
                this.frequency = this.functionGeneratorViewModel.Frequency * Math.Pow(10, (short)this.functionGeneratorViewModel.FrequencyScale);
                this.EstimatedTime = (((this.maxKp - this.minKp) / this.stepKp) + 1) * (((this.maxKi - this.minKi) / this.stepKi) + 1) / this.frequency;
                this.UpdateObjectDictionary("MaxKi", value);
                this.OnPropertyChanged("MaxKi");
            }
        }

        /// <summary>
        /// Result of the gain search as read from the drive; unlike the range setters, these leave
        /// EstimatedTime alone.
        /// </summary>
        private float bestKp;
        public float BestKp
        {
            get
            {
                return this.bestKp;
            }

            set
            {
                this.bestKp = value;
                this.UpdateObjectDictionary("BestKp", value);
                this.OnPropertyChanged("BestKp");
            }
        }

        private float bestKi;
        public float BestKi
        {
            get
            {
                return this.bestKi;
            }

            set
            {
                this.bestKi = value;
                this.UpdateObjectDictionary("BestKi", value);
                this.OnPropertyChanged("BestKi");
            }
        }

        /// <summary>
        /// A step of zero makes the point count infinite, or NaN when the range is also zero;
        /// EstimatedTime then shows "NaN".
        /// </summary>
        private float stepKp;
        public float StepKp
        {
            get
            {
                return this.stepKp;
            }

            set
            {
                this.stepKp = value;
                this.frequency = this.functionGeneratorViewModel.Frequency * Math.Pow(10, (short)this.functionGeneratorViewModel.FrequencyScale);
                this.EstimatedTime = (((this.maxKp - this.minKp) / this.stepKp) + 1) * (((this.maxKi - this.minKi) / this.stepKi) + 1) / this.frequency;
                this.UpdateObjectDictionary("StepKp", value);
                this.OnPropertyChanged("StepKp");
            }
        }

        private float stepKi;
        public float StepKi
        {
            get
            {
                return this.stepKi;
            }

            set
            {
                this.stepKi = value;
                this.frequency = this.functionGeneratorViewModel.Frequency * Math.Pow(10, (short)this.functionGeneratorViewModel.FrequencyScale);
                this.EstimatedTime = (((this.maxKp - this.minKp) / this.stepKp) + 1) * (((this.maxKi - this.minKi) / this.stepKi) + 1) / this.frequency;
                this.UpdateObjectDictionary("StepKi", value);
                this.OnPropertyChanged("StepKi");
            }
        }

        private double estimatedTime;
        public double EstimatedTime
        {
            get
            {
                return this.estimatedTime;
            }
            set
            {
                this.estimatedTime = value;
                try
                {
                    // TimeSpan.FromSeconds throws for NaN, infinite or out-of-range seconds, which
                    // happens when a step or the frequency is zero; the catch turns all of these
                    // into the text "NaN".
                    TimeSpan estimatedTimeSpan = TimeSpan.FromSeconds(this.estimatedTime);
                    // Whole days are folded into the hours part: 90000 s shows as "25h, 00m, 00s".
                    estimatedTime_string = string.Format("{0:D2}h, {1:D2}m, {2:D2}s", (int)estimatedTimeSpan.TotalHours, estimatedTimeSpan.Minutes, estimatedTimeSpan.Seconds);
                }
                catch (Exception)
                {
                    estimatedTime_string = "NaN";
                }
                // Both names are raised because the text is stored through the field, not through
                // EstimatedTime_string's setter.
                this.OnPropertyChanged("EstimatedTime");
                this.OnPropertyChanged("EstimatedTime_string");
            }
        }

        private string estimatedTime_string;
        public string EstimatedTime_string
        {
            get
            {
                return this.estimatedTime_string;
            }
            set
            {
                this.estimatedTime_string = value;
                this.OnPropertyChanged("EstimatedTime_string");
            }
        }

        /// <summary>
        /// Search state read from the drive; the worker sets TuningDone only when this equals 3.
        /// </summary>
        private ushort atmState;
        public ushort AtmState
        {
            get
            {
                return this.atmState;
            }

            set
            {
                this.atmState = value;
                this.OnPropertyChanged("AtmState");
            }
        }

        private ushort statusWord;
        public ushort StatusWord
        {
            get
            {
                return this.statusWord;
            }

            set
            {
                this.statusWord = value;
                this.OnPropertyChanged("StatusWord");
            }
        }

        private bool tuningDone;
        public bool TuningDone
        {
            get
            {
                return this.tuningDone;
            }

            set
            {
                this.tuningDone = value;
                this.OnPropertyChanged("TuningDone");
            }
        }

        private bool tuningInProgress;
        public bool TuningInProgress
        {
            get
            {
                return this.tuningInProgress;
            }

            set
            {
                this.tuningInProgress = value;
                this.OnPropertyChanged("TuningInProgress");
            }
        }

        private BackgroundWorker uploader = new BackgroundWorker();

        private double frequency;
        /// <summary>
        /// Bits kept from the status word before it is compared with FSM_OPENABLE; every masked bit
        /// must match, not just the bits set in FSM_OPENABLE.
        /// </summary>
        private const int FSM_MASK = 0b01101111;     /* 16#6F */
        private const int FSM_OPENABLE = 0b00100111; /*   Ready_SwOn + Op_En */
        /// <summary>
        /// Polling step for the BackgroundWorker. It reads the status word and recomputes
        /// EstimatedTime. Only when the masked state equals FSM_OPENABLE does it read the search
        /// state and best gains, derive TuningDone and TuningInProgress from AtmState, and pause
        /// for a second. Otherwise it returns at once and leaves the tuning flags as they were.
        /// </summary>
        private void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            this.UpdateSync("StatusWord");
            bool driveInOpenable = ((StatusWord & FSM_MASK) == FSM_OPENABLE);

            this.frequency = this.functionGeneratorViewModel.Frequency * Math.Pow(10, (short)this.functionGeneratorViewModel.FrequencyScale);
            this.EstimatedTime = (((this.maxKp - this.minKp) / this.stepKp) + 1) * (((this.maxKi - this.minKi) / this.stepKi) + 1) / this.frequency;
            this.OnPropertyChanged("EstimatedTime");

            if (driveInOpenable)
            {
                this.UpdateSync("AtmState");
                this.UpdateSync("BestKp");
                this.UpdateSync("BestKi");

                if (AtmState == 3)
                {
                    this.TuningDone = true; this.OnPropertyChanged("TuningDone");
                }
                else
                {
                    this.TuningDone = false; this.OnPropertyChanged("TuningDone");
                }

                // driveInOpenable is already true inside this block, so the test reduces to
                // AtmState != 3, which makes TuningInProgress the inverse of TuningDone.
                if ((AtmState != 3) && (driveInOpenable))
                {
                    this.TuningInProgress = true; this.OnPropertyChanged("TuningInProgress");
                }
                else
                {
                    this.TuningInProgress = false; this.OnPropertyChanged("TuningInProgress");
                }
                // The one-second pause blocks the worker thread, not the UI, and follows only a
                // read made in the openable state.
                System.Threading.Thread.Sleep(1000);
            }
        }

        private void uploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

    }

}
