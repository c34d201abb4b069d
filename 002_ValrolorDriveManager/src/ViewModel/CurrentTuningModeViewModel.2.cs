/*
 * Hosts the current-tuning screen for one drive axis: depending on the function type it shows a
 * profile, off or function-generator child view and forwards refresh, reload and activation calls
 * to whichever child view model is active. Function type changes rebuild the child view on the
 * dispatcher captured at construction, so the switch runs on that thread even when the value is
 * set from another thread. The auto-tuning gain limits and steps write through to the drive, and
 * each change recomputes an estimated tuning time from the Kp/Ki grid size and the function
 * generator frequency. A worker routine polls the status word and, when the masked state matches,
 * reads back the tuning state and best gains.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using log4net;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Current Tuning Mode view model
    /// </summary>
    /// <seealso cref="Valrolor.DriveManager.ViewModel.AbstractViewModel" />
    internal class CurrentTuningModeViewModel : AbstractViewModel
    {
        #region Fields

        /// <summary>
        /// Dispatcher of the thread that ran the constructor; FunctionType compares against its
        /// thread to decide whether the view switch must be marshaled.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private FunctionGeneratorViewModel functionGeneratorViewModel;
        private OffViewModel offViewModel;
        /// <summary>
        /// Starts at FUNCTION_ND, and the setter switches views only when the value changes, so
        /// assigning FUNCTION_ND first leaves ActiveItem null until some other function type is
        /// set.
        /// </summary>
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
        private ProfileViewModel profileViewModel;
        /// <summary>
        /// Child view model currently shown; null until CallSelectedView runs, which is why every
        /// forwarding method checks it.
        /// </summary>
        private AbstractViewModel activeViewModel;
        private Control activeItem;
        private string profileNameString;
        private BackgroundWorker uploader = new BackgroundWorker();
        /// <summary>
        /// Wraps CallSelectedView in a delegate type so it can be handed to Dispatcher.Invoke.
        /// </summary>
        private readonly SelectView selectView;
        private float minKp;
        private float minKi;
        private float maxKp;
        private float maxKi;
        private float bestKp;
        private float bestKi;
        private float stepKp;
        private float stepKi;
        /// <summary>
        /// Estimated tuning duration in seconds, from the grid-size formula used in the gain
        /// setters and in uploader_DoWork.
        /// </summary>
        private double estimatedTime;
        private string estimatedTime_string;
        private ushort atmState;
        private ushort statusWord;
        private bool tuningDone;
        private bool tuningInProgress;
        private double frequency;
        private delegate void SelectView();
        /// <summary>
        /// StatusWord is ANDed with FSM_MASK and compared with FSM_OPENABLE; only that exact masked
        /// value lets uploader_DoWork read the tuning results.
        /// </summary>
        const int FSM_MASK = 111;
        const int FSM_OPENABLE = 39;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Gets or sets the active view model.
        /// </summary>
        /// <value>
        /// The active view model.
        /// </value>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }

        /// <summary>
        /// Gets or sets the active item.
        /// </summary>
        /// <value>
        /// The active item.
        /// </value>
        public Control ActiveItem
        {
            get
            {
                return activeItem;
            }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        /// <summary>
        /// Gets or sets the type of the function.
        /// </summary>
        /// <value>
        /// The type of the function.
        /// </value>
        public FunctionTypeEnum FunctionType
        {
            get
            {
                return functionType;
            }
            set
            {

                // The view is rebuilt only on a real change, but the drive write and notification
                // below run on every assignment, even the same value.
                if (functionType != value)
                {
                    functionType = value;
                    // Invoke is synchronous, so a caller on another thread waits at DataBind
                    // priority until the new view is built before the value is written to the
                    // drive.
                    if (_dispatcher.Thread != Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }
                }

                // Uses the property name registered with AddProperty in the constructor.
                UpdateObjectDictionary("FunctionType", functionType);
                OnPropertyChanged("FunctionType");
            }
        }

        /// <summary>
        /// Gets or sets the name of the profile string.
        /// </summary>
        /// <value>
        /// The name of the profile string.
        /// </value>
        public string ProfileNameString
        {
            get
            {
                return profileNameString;
            }
            set
            {
                profileNameString = value;
                OnPropertyChanged("ProfileNameString");
            }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentTuningModeViewModel" /> class.
        /// </summary>
        /// <param name="axis">The drive axis.</param>
        /// <param name="operating">The operating mode.</param>
        public CurrentTuningModeViewModel(DriveAxis axis, OperatingModeEnum operating) : base(axis)
        {

            ViewModelName = "Cuurent Tuning Mode";

            // Chooses the display name and the profile group-box caption; any mode other than
            // IdReferenceMode gets the torque texts.
            if (operating == OperatingModeEnum.IdReferenceMode)
            {
                ViewModelName = "Internal Id Current";
                ProfileNameString = UIStrings.groupBoxIdProfile;
            }
            else
            {
                ViewModelName = "Internal Torque";
                ProfileNameString = UIStrings.groupBoxTorqueProfile;
            }

            // Dispatcher.CurrentDispatcher belongs to the calling thread, so this instance must be
            // built on the UI thread for the marshaling in FunctionType to reach it.
            _dispatcher = Dispatcher.CurrentDispatcher;
            // All three child view models exist from the start; switching function type only
            // changes which one is active and creates a new view control for it.
            functionGeneratorViewModel = new FunctionGeneratorViewModel(axis);
            profileViewModel = new ProfileViewModel(axis, true);
            offViewModel = new OffViewModel(axis);
            selectView = new SelectView(() => CallSelectedView());

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            // Registers each property name paired with a key string; these names are what
            // UpdateObjectDictionary and UpdateSync receive later in this class.
            AddProperty("FunctionType", "fcntyp");

            AddProperty("MinKp", "KP_MIN");
            AddProperty("MinKi", "KI_MIN");
            AddProperty("MaxKp", "KP_MAX");
            AddProperty("MaxKi", "KI_MAX");
            AddProperty("StepKp", "KP_STEP");
            AddProperty("StepKi", "KI_STEP");
            // AtmState, StatusWord, BestKp and BestKi are registered so UpdateSync can read them;
            // of these, only the BestKp and BestKi setters also write back.
            AddProperty("AtmState", "atmState");
            AddProperty("StatusWord", "statusWord");
            AddProperty("BestKp", "bestKp");
            AddProperty("BestKi", "bestKi");
        }
        #endregion Constructors

        #region IViewModel Methods
        /// <summary>
        /// Refreshes the content by fetching updated values from the drive.
        /// </summary>
        public override void RefreshContent()
        {
            // Base values refresh first, then the active child, so the parent and the visible
            // child are refreshed together.
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        /// <summary>
        /// Reloads the view.
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }

        /// <summary>
        /// Calls the selected view.
        /// </summary>
        private void CallSelectedView()
        {
            // Each branch sets ActiveViewModel before building the view, so the new control is
            // bound to and refreshed from the matching view model before ActiveItem raises its
            // change notification.
            switch (functionType)
            {
                case FunctionTypeEnum.FUNCTION_PROFILE:
                    ActiveViewModel = profileViewModel;
                    ProfileView profileView = new ProfileView();
                    profileView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = profileView;
                    break;
                // FUNCTION_ND and FUNCTION_OFF share the off view.
                case FunctionTypeEnum.FUNCTION_ND:
                case FunctionTypeEnum.FUNCTION_OFF:
                    ActiveViewModel = offViewModel;
                    OffTorqueView offView = new OffTorqueView();
                    offView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = offView;
                    break;
                // Any value not named above, including every generator waveform, falls through to
                // the function generator view.
                default:
                    ActiveViewModel = functionGeneratorViewModel;
                    CurrentFunctionGenerator currentFunctionGenerator = new CurrentFunctionGenerator();
                    currentFunctionGenerator.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = currentFunctionGenerator;
                    break;
            }
        }

        /// <summary>
        /// Sets the active.
        /// </summary>
        public override void SetActive()
        {
            // Only the active child is activated; the base implementation is not called here.
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetActive();
            }
        }

        /// <summary>
        /// Sets the inactive.
        /// </summary>
        public override void SetInactive()
        {
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetInactive();
            }
        }
        #endregion IViewModel Methods

        #region Auto Tuning

        public float MinKp
        {
            get { return minKp; }
            set
            {
                minKp = value;
                // Frequency scaled by a power of ten: Frequency 50 with FrequencyScale -1 gives 50
                // × 10⁻¹ = 5.
                frequency = functionGeneratorViewModel.Frequency * Math.Pow(10, (short)functionGeneratorViewModel.FrequencyScale);
                // Grid points per axis are (max − min) / step + 1. Example: Kp 0 to 1 step 0.25
                // gives 5 points, Ki 0 to 10 step 5 gives 3, so 15 runs at 5 runs per second give
                // 3 s. A zero step or zero frequency produces an infinite or NaN time, which
                // EstimatedTime displays as "NaN".
                EstimatedTime = ((maxKp - minKp) / stepKp + 1) * ((maxKi - minKi) / stepKi + 1) / frequency;
                UpdateObjectDictionary("MinKp", value);
                OnPropertyChanged("MinKp");
            }
        }

        public float MinKi
        {
            get { return minKi; }
            set
            {
                minKi = value;
                frequency = functionGeneratorViewModel.Frequency * Math.Pow(10, (short)functionGeneratorViewModel.FrequencyScale);
                EstimatedTime = ((maxKp - minKp) / stepKp + 1) * ((maxKi - minKi) / stepKi + 1) / frequency;
                UpdateObjectDictionary("MinKi", value);
                OnPropertyChanged("MinKi");
            }
        }

        public float MaxKp
        {
            get { return maxKp; }
            set
            {
                maxKp = value;
                frequency = functionGeneratorViewModel.Frequency * Math.Pow(10, (short)functionGeneratorViewModel.FrequencyScale);
                EstimatedTime = ((maxKp - minKp) / stepKp + 1) * ((maxKi - minKi) / stepKi + 1) / frequency;
                UpdateObjectDictionary("MaxKp", value);
                OnPropertyChanged("MaxKp");
            }
        }
        public float MaxKi
        {
            get { return maxKi; }
            set
            {
                maxKi = value;
                frequency = functionGeneratorViewModel.Frequency * Math.Pow(10, (short)functionGeneratorViewModel.FrequencyScale);
                EstimatedTime = ((maxKp - minKp) / stepKp + 1) * ((maxKi - minKi) / stepKi + 1) / frequency;
                UpdateObjectDictionary("MaxKi", value);
                OnPropertyChanged("MaxKi");
            }
        }

        public float BestKp
        {
            get { return bestKp; }
            set
            {
                bestKp = value;
                UpdateObjectDictionary("BestKp", value);
                OnPropertyChanged("BestKp");
            }
        }
        public float BestKi
        {
            get { return bestKi; }
            set
            {
                bestKi = value;
                UpdateObjectDictionary("BestKi", value);
                OnPropertyChanged("BestKi");
            }
        }

        public float StepKp
        {
            get { return stepKp; }
            set
            {
                stepKp = value;
                frequency = functionGeneratorViewModel.Frequency * Math.Pow(10, (short)functionGeneratorViewModel.FrequencyScale);
                EstimatedTime = ((maxKp - minKp) / stepKp + 1) * ((maxKi - minKi) / stepKi + 1) / frequency;
                UpdateObjectDictionary("StepKp", value);
                OnPropertyChanged("StepKp");
            }
        }
        public float StepKi
        {
            get { return stepKi; }
            set
            {
                stepKi = value;
                frequency = functionGeneratorViewModel.Frequency * Math.Pow(10, (short)functionGeneratorViewModel.FrequencyScale);
                EstimatedTime = ((maxKp - minKp) / stepKp + 1) * ((maxKi - minKi) / stepKi + 1) / frequency;
                UpdateObjectDictionary("StepKi", value);
                OnPropertyChanged("StepKi");
            }
        }

        public double EstimatedTime
        {
            get { return estimatedTime; }
            set
            {
                estimatedTime = value;
                try
                {
                    // TimeSpan.FromSeconds throws for NaN, infinity or values beyond TimeSpan's
                    // range; the catch below turns those into "NaN".
                    TimeSpan t = TimeSpan.FromSeconds(estimatedTime);
                    // Hours come from TotalHours, so they are not wrapped at 24: 90061 s shows as
                    // "25h, 01m, 01s".
                    estimatedTime_string = string.Format("{0:D2}h, {1:D2}m, {2:D2}s", (int)t.TotalHours, t.Minutes, t.Seconds);
                }
                catch (Exception)
                {
                    estimatedTime_string = "NaN";
                }
                OnPropertyChanged("EstimatedTime");
                OnPropertyChanged("EstimatedTime_string");
            }
        }
        public string EstimatedTime_string
        {
            get { return estimatedTime_string; }
            set
            {
                estimatedTime_string = value;
                OnPropertyChanged("EstimatedTime_string");
            }
        }

        /// <summary>
        /// Set only from drive reads; the setter notifies the UI but does not write back.
        /// </summary>
        public ushort AtmState
        {
            get { return atmState; }
            set
            {
                atmState = value;
                OnPropertyChanged("AtmState");
            }
        }

        public ushort StatusWord
        {
            get { return statusWord; }
            set
            {
                statusWord = value;
                OnPropertyChanged("StatusWord");
            }
        }
        public bool TuningDone
        {
            get { return tuningDone; }
            set
            {
                tuningDone = value;
                OnPropertyChanged("TuningDone");
            }
        }

        public bool TuningInProgress
        {
            get { return tuningInProgress; }
            set
            {
                tuningInProgress = value;
                OnPropertyChanged("TuningInProgress");
            }
        }

        private void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reads StatusWord from the drive synchronously before testing it, so the decision
            // uses a fresh value rather than the cached field.
            UpdateSync("StatusWord");
            bool openable = ((StatusWord & FSM_MASK) == FSM_OPENABLE) ? true : false;

            // Recomputes the estimate on every poll so a change of generator frequency is
            // reflected even when no gain setting changed.
            frequency = functionGeneratorViewModel.Frequency * Math.Pow(10, (short)functionGeneratorViewModel.FrequencyScale);
            EstimatedTime = ((maxKp - minKp) / stepKp + 1) * ((maxKi - minKi) / stepKi + 1) / frequency;
            OnPropertyChanged("EstimatedTime");

            // When the state does not match, the tuning flags keep their previous values and the
            // loop body does not sleep.
            if (openable)
            {
                UpdateSync("AtmState");
                UpdateSync("BestKp");
                UpdateSync("BestKi");

                // TuningDone is true only when AtmState equals 3; otherwise it is cleared.
                if (AtmState == 3)
                {
                    TuningDone = true;
                    OnPropertyChanged("TuningDone");
                }
                else
                {
                    TuningDone = false;
                    OnPropertyChanged("TuningDone");
                }

                // Within this branch openable is always true, so TuningInProgress is simply the
                // inverse of TuningDone.
                if (AtmState != 3 && openable == true)
                {
                    TuningInProgress = true;
                    OnPropertyChanged("TuningInProgress");
                }
                else
                {
                    TuningInProgress = false;
                    OnPropertyChanged("TuningInProgress");
                }
                // Blocks the worker thread for one second after each read; BackgroundWorker runs
                // DoWork off the UI thread, so the UI is not frozen.
                Thread.Sleep(1000);
            }
        }

        private void uploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        #endregion Auto Tuning
    }
}
