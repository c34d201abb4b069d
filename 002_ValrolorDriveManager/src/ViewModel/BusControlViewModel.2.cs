/*
 * Hosts the bus-control page of a drive axis. It registers its bound properties against named
 * drive objects through AddProperty and pushes each change back with UpdateObjectDictionary. The
 * FunctionType setter swaps the embedded sub-view (empty, profile, jog or function generator) on
 * the dispatcher captured at construction. Pairs of properties are kept consistent: bus reference
 * with its enum display, a per-mille maximum current with amps, and a per-mille grid power limit
 * with absolute power.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    class BusControlViewModel: AbstractViewModel
    {
        private Dispatcher _dispatcher;
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
        private ProfileViewModel profileViewModel;
        private JogViewModel jogViewModel;
        private FunctionGeneratorViewModel functionGeneratorViewModel;
        private AbstractViewModel activeViewModel = null;
        private Control activeItem = null;
        private SelectView selectView;

        /// <summary>
        /// Setting this raises no change notification; the view only reacts through ActiveItem,
        /// which is assigned last in CallSelectedView.
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }

        public Control ActiveItem
        {
            get
            {
                return activeItem;
            }
            // Raises the notification that lets a bound content host replace the displayed
            // sub-view with the new control.
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        public FunctionTypeEnum FunctionType
        {
            get
            {
                return functionType;
            }
            // The view is rebuilt only on a real change, but the drive write and the notification
            // happen on every assignment, including a repeat of the current value. Off the
            // dispatcher thread, Invoke blocks until the view switch has run on the captured
            // thread at DataBind priority.
            set
            {
                if (functionType != value)
                {
                    functionType = value;
                    if(_dispatcher.Thread != Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }
                }
                UpdateObjectDictionary("FunctionType", functionType);
                OnPropertyChanged("FunctionType");
            }
        }

        /// <summary>
        /// Matches on the enum's name. Every value other than the three named cases falls to the
        /// function generator. Each call builds a new view control. The off case also creates a new
        /// EmptyViewModel, while the other cases reuse the view models made in the constructor.
        /// Content is refreshed before ActiveItem is set, so the view appears with current data.
        /// </summary>
        private void CallSelectedView()
        {
            switch (System.Convert.ToString(functionType))
            {
                case "FUNCTION_OFF":
                    EmptyView t_viewEmpty = new EmptyView();
                    ActiveViewModel = new EmptyViewModel();
                    t_viewEmpty.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = t_viewEmpty;
                    break;

                case "FUNCTION_PROFILE":
                    ProfileView t_viewProfile = new ProfileView();
                    ActiveViewModel = profileViewModel;
                    t_viewProfile.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = t_viewProfile;
                    break;
                case "FUNCTION_JOG":
                    JogView t_viewJog = new JogView();
                    ActiveViewModel = jogViewModel;
                    t_viewJog.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = t_viewJog;
                    break;
                default:
                    CurrentFunctionGenerator t_viewFunction = new CurrentFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    t_viewFunction.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = t_viewFunction;
                    break;
            }
        }

        private float kP;
        public float KP
        {
            get
            {
                return kP;
            }
            set
            {
                kP = value;
                OnPropertyChanged("KP");
                UpdateObjectDictionary("KP", value);
            }
        }

        private float kI;
        public float KI
        {
            get
            {
                return kI;
            }
            // Notifies the UI before writing the new gain to the drive object.
            set
            {
                kI = value;
                OnPropertyChanged("KI");
                UpdateObjectDictionary("KI", value);
            }
        }

        private BusReferenceEnum busReferenceDisplay;
        public BusReferenceEnum BusReferenceDisplay
        {
            get { return busReferenceDisplay; }
            // Multiplies the enum's numeric value by 1000 to get BusReference. The inequality
            // check stops the two setters from reassigning each other once they agree.
            set
            {
                busReferenceDisplay = value;
                OnPropertyChanged("BusReferenceDisplay");
                if (BusReference != (uint)busReferenceDisplay * 1000)
                {
                    BusReference = (uint)busReferenceDisplay * 1000;
                }
            }
        }

        private float busReference = 0;
        public float BusReference
        {
            get { return busReference; }
            // Only exactly 680000 maps to BR_680_VDC; any other value, including 0, shows
            // BR_730_VDC.
            set
            {
                busReference = value;
                OnPropertyChanged("BusReference");

                if(busReference == 680000)
                {
                    BusReferenceDisplay = BusReferenceEnum.BR_680_VDC;
                }
                else
                {
                    BusReferenceDisplay = BusReferenceEnum.BR_730_VDC;
                }
                UpdateObjectDictionary("BusReference", value);
            }
        }

        private uint ratedCurrent;
        public uint RatedCurrent
        {
            get
            {
                return ratedCurrent;
            }
            // With writes enabled, the per-mille limit is rescaled so the limit in amps stays the
            // same. For example, 15 A at a new rated value of 10000 gives 15 / 10 * 1000 = 1500.
            set
            {
                ratedCurrent = value;
                if (writeEnabled)
                {
                    MaximumCurrentCiA402 = (UInt16)((MaximumCurrent / ((float)value / 1000)) * 1000);
                }
                UpdateObjectDictionary("RatedCurrent", value);
                OnPropertyChanged("MaximumCurrent");
            }
        }

        private ushort maximumCurrentCiA402 = 0;
        public ushort MaximumCurrentCiA402
        {
            get
            {
                return maximumCurrentCiA402;
            }
            // Derives amps as rated/1000 times value/1000, rounded to two decimals. For example,
            // rated 10000 and 1500 give 10 * 1.5 = 15.0.
            set
            {
                maximumCurrentCiA402 = value;
                maximumCurrent = (double)((float)RatedCurrent / 1000) * (value / 1000.0f);
                maximumCurrent = Math.Round(maximumCurrent, 2);
                UpdateObjectDictionary("MaximumCurrentCiA402", value);
                OnPropertyChanged("MaximumCurrent");
            }
        }

        private double maximumCurrent = 0;
        public double MaximumCurrent
        {
            get
            {
                return maximumCurrent;
            }
            // Never stores the value directly. It converts amps to per mille, truncating on the
            // cast to ushort, and goes through MaximumCurrentCiA402. For example, 15.004 A at 10 A
            // rated gives 1500, which reads back as 15.0. When writes are disabled the assignment
            // is ignored.
            set
            {
                if (writeEnabled)
                {
                    MaximumCurrentCiA402 = (ushort)(value / ((float)RatedCurrent / 1000) * 1000);
                }
            }
        }

        private float maxGridPower;
        public float MaxGridPower
        {
            get
            {
                return maxGridPower;
            }
            // Treats the value as per mille of RatedGridPower. For example, 800 with a rating of
            // 50 gives MaximumPower 40.
            set
            {
                maxGridPower = value;
                maximumPower = (value / 1000) * RatedGridPower;
                UpdateObjectDictionary("MaxGridPower", value);
                OnPropertyChanged("MaximumPower");
            }
        }

        private float ratedGridPower;
        public float RatedGridPower
        {
            get
            {
                return ratedGridPower;
            }
            // With writes enabled, the per-mille limit is recomputed so the absolute power is
            // kept. For example, 40 * 1000 / 50 = 800.
            set
            {
                ratedGridPower = value;
                if (writeEnabled)
                {
                    MaxGridPower = (MaximumPower * 1000) / value;
                }
                UpdateObjectDictionary("RatedGridPower", value);
                OnPropertyChanged("RatedGridPower");
                OnPropertyChanged("MaximumPower");
            }
        }

        private float maximumPower;
        public float MaximumPower
        {
            get
            {
                return maximumPower;
            }
            // Like MaximumCurrent, this is applied only through MaxGridPower, which recomputes and
            // stores the absolute power.
            set
            {
                if (writeEnabled)
                {
                    MaxGridPower = (value * 1000) / RatedGridPower;
                }

            }
        }
        public BusControlViewModel(DriveAxis axis) : base(axis)
        {
            ViewModelName = UIStrings.ViewModelBusControl;
            // Captures the dispatcher of the constructing thread. FunctionType changes from other
            // threads are marshalled back to it, so the object must be created on the UI thread.
            this._dispatcher = Dispatcher.CurrentDispatcher;
            profileViewModel = new ProfileViewModel(Axis, false);
            jogViewModel = new JogViewModel(Axis);
            this.functionGeneratorViewModel = new FunctionGeneratorViewModel(Axis);
            // Wraps the view switch in a SelectView delegate so the same call can be passed to
            // Dispatcher.Invoke or run directly.
            selectView = () => { CallSelectedView(); };
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            AddProperty("FunctionType", "fcntyp");
            AddProperty("KP", "Vdc_Kp");
            AddProperty("KI", "Vdc_Ki");
            AddProperty("BusReference", "Vdc_ref");
            // Rated current is bound to the grid object for wind-grid builds at revision 5 or
            // later, or when that object exists. Otherwise it is bound to the motor object.
            if (IsWindGridVersion && (axis.SWVersion.Revision >= 5 || ObjectExists("gridRatedCurrent")))
            {
                AddProperty("RatedCurrent", "gridRatedCurrent");
            }
            else
            {
                AddProperty("RatedCurrent", "motorRatedCurrent");
            }
            AddProperty("MaximumCurrentCiA402", "maxCurrent");
        }

        /// <summary>
        /// Refreshes this page's own values first, then forwards the refresh to whichever sub-view
        /// model is active.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        /// <summary>
        /// Same order as RefreshContent: this page is reloaded first, then the active sub-view
        /// model.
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
        /// Parameterless delegate type used to queue CallSelectedView on the dispatcher.
        /// </summary>
        private delegate void SelectView();
    }
}
