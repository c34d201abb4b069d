/*
 * Backs the boat-mode velocity screen, where bound properties write drive parameters through
 * UpdateObjectDictionary as they are set. A change of RefSource or FunctionType re-runs
 * CallSelectedView on the dispatcher captured at construction. With an INTERNAL reference, the
 * function type picks one of three inner view models: profile, jog or function generator. Any
 * other reference shows an empty view. Inner view models are built once and reused, while a new
 * view control is created on every selection. The lifecycle overrides forward to the active inner
 * view model once one has been chosen.
 */
using Valrolor.DriveManager.ViewModel.Communication;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System;
using System.Linq;
using Valrolor.DriveManager.Model;
using System.Windows.Threading;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.FunctionGenerator;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel for Boat Mode Velocity
    /// </summary>
    class BoatVelocityViewModel : AbstractViewModel
    {
        #region Private variables

        // Dispatcher to call UI change from different thread
        private Dispatcher _dispatcher;

        /// <summary>
        /// Inner view model for FUNCTION_PROFILE when the reference source is INTERNAL.
        /// </summary>
        private ProfileViewModel profileViewModel;

        /// <summary>
        /// Inner view model for FUNCTION_JOG when the reference source is INTERNAL.
        /// </summary>
        private JogViewModel jogViewModel;

        /// <summary>
        /// Used for every other function type under an INTERNAL reference, including the default
        /// FUNCTION_ND.
        /// </summary>
        private FunctionGeneratorViewModel functionGeneratorViewModel;

        private EmptyViewModel emptyViewModel;

        /// <summary>
        /// Stays null until the first selection. RefreshContent, SetActive, SetInactive and
        /// ReloadViewSync all skip their inner step while it is null.
        /// </summary>
        private AbstractViewModel activeViewModel;

        /// <summary>
        /// View Active Item
        /// </summary>
        private System.Windows.Controls.Control activeItem;

        // CobIDs are uint to make UpdateObjectDictionary happy
        private uint cobIDRx;
        private uint cobIDTx1;
        private uint cobIDTx2;

        /// <summary>
        /// Communication Time
        /// </summary>
        private uint commTime;

        /// <summary>
        /// Local Boat Baud Rate
        /// </summary>
        private CANBaudRate boatBaud;

        /// <summary>
        /// View selection called from UI Dispatcher
        /// </summary>
        private SelectView selectView;

        #endregion

        #region Public properties

        /// <summary>
        /// ViewModel Active Item
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set
            {
                // No notification is raised here. Views bind to ActiveItem, which CallSelectedView
                // sets last.
                activeViewModel = value;
            }
        }

        /// <summary>
        /// View Active Item
        /// </summary>
        public System.Windows.Controls.Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                this.OnPropertyChanged("ActiveItem");
            }
        }

        /// <summary>
        /// Controller Reference Source
        /// </summary>
        private ReferenceTypeEnum refSource = ReferenceTypeEnum.CAN;
        /// <summary>
        /// The equality guard covers only view selection. UpdateObjectDictionary and both
        /// notifications run on every assignment.
        /// </summary>
        public ReferenceTypeEnum RefSource
        {
            get { return refSource; }
            set
            {
                if (refSource != value)
                {
                    refSource = value;

                    // dispatch UI
                    if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
                    {
                        // Synchronous hand-off to the dispatcher thread, which is needed because
                        // the views built there are WPF controls. This thread blocks until the new
                        // view is in place.
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }
                }

                // The key is derived from this accessor's name by reflection, so the property and
                // its AddProperty entry must keep matching names.
                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), refSource);
                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));

                // When RefSrc is changed FunctionGenerator should be activated/deactivated
                this.OnPropertyChanged("InternalReferenceIsEnabled");
            }
        }

        /// <summary>
        /// Function Generator Type Selection
        /// </summary>
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
        /// <summary>
        /// Under an INTERNAL reference the function type picks between profile, jog and generator,
        /// so a change has to rebuild the view. With any other reference it still re-runs selection
        /// and lands on a new empty view.
        /// </summary>
        public FunctionTypeEnum FunctionType
        {
            get { return functionType; }
            set
            {
                if (functionType != value)
                {
                    functionType = value;

                    // dispatch UI
                    if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }
                }

                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), functionType);
                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Boat Mode Cob-ID Rx
        /// </summary>
        public uint CobIDRx
        {
            get { return cobIDRx; }
            set
            {
                cobIDRx = value;

                // No change check: every assignment, even of the same CAN identifier, is written
                // to the drive parameter again.
                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), cobIDRx);
            }
        }

        /// <summary>
        /// Boat Mode Cob-ID Tx1
        /// </summary>
        public uint CobIDTx1
        {
            get { return cobIDTx1; }
            set
            {
                cobIDTx1 = value;

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), cobIDTx1);
            }
        }

        /// <summary>
        /// Boat Mode Cob-ID Tx2
        /// </summary>
        public uint CobIDTx2
        {
            get { return cobIDTx2; }
            set
            {
                cobIDTx2 = value;

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), cobIDTx2);
            }
        }

        /// <summary>
        /// Boat Mode Communication Time
        /// </summary>
        public uint CommTime
        {
            get { return commTime; }
            set
            {
                commTime = value;

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), commTime);
            }
        }

        /// <summary>
        /// Boat Mode Communication Baud Rate
        /// </summary>
        public CANBaudRate BoatBaud
        {
            get { return boatBaud; }
            set
            {
                boatBaud = value;

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), boatBaud);
            }
        }

        /// <summary>
        /// Flag if internal Reference functionality will be enabled.
        /// Internal Reference functionality while disabled, os off.
        /// </summary>
        public bool InternalReferenceIsEnabled
        {
            // Drives the enabled state of the internal reference controls. It has no setter, so
            // RefSource raises its notification.
            get { return RefSource == ReferenceTypeEnum.INTERNAL; }
        }

        #endregion

        #region Constructor and internal methods

        /// <summary>
        /// Constructor
        /// </summary>
        public BoatVelocityViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Boat Mode Velocity";

            // Prepare Dispaetcher to change UI in other thread
            this._dispatcher = Dispatcher.CurrentDispatcher;

            // All three inner view models are created up front, so their state survives switching
            // between function types.
            profileViewModel = new ProfileViewModel(this.Axis, false);
            jogViewModel = new JogViewModel(this.Axis);
            functionGeneratorViewModel = new FunctionGeneratorViewModel(this.Axis);

            emptyViewModel = new EmptyViewModel();

            // Created before anything can assign RefSource or FunctionType, since both setters
            // call it.
            selectView = new SelectView(CallSelectedView);

            // Select to Active View
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            // Maps each property to its drive parameter key. The first argument has to be the
            // exact property name.
            this.AddProperty("FunctionType", "fcntyp");
            this.AddProperty("CobIDRx", "rx_cob_id");
            this.AddProperty("CobIDTx1", "tx1_cob_id");
            this.AddProperty("CobIDTx2", "tx2_cob_id");
            this.AddProperty("CommTime", "commCycle");
            this.AddProperty("BoatBaud", "locbdr");
            this.AddProperty("RefSource", "referenceSource");

        }

        // It is delegated to UI thread because there are controls in member ProfileViewModel
        private void CallSelectedView()
        {
            // refSource is tested first, and functionType matters only when the source is
            // INTERNAL.
            if (Convert.ToString(refSource) == "INTERNAL")
            {
                // Switches on the enum names. For example, INTERNAL with FUNCTION_JOG gives
                // JogView bound to jogViewModel. With FUNCTION_ND, the default case gives
                // SpeedFunctionGenerator bound to functionGeneratorViewModel.
                switch (Convert.ToString(functionType))
                {
                    case "FUNCTION_PROFILE":
                        ProfileView profView = new ProfileView();
                        ActiveViewModel = profileViewModel;
                        profView.DataContext = ActiveViewModel;
                        // Refreshed before ActiveItem is raised, so the new profile view binds to
                        // current values.
                        ActiveViewModel.RefreshContent();
                        ActiveItem = profView;
                        break;
                    case "FUNCTION_JOG":
                        JogView jogView = new JogView();
                        ActiveViewModel = jogViewModel;
                        jogView.DataContext = ActiveViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = jogView;
                        break;
                    default:
                        SpeedFunctionGenerator view = new SpeedFunctionGenerator();
                        ActiveViewModel = functionGeneratorViewModel;
                        view.DataContext = ActiveViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = view;
                        break;
                }
            }
            else
            {
                // Any reference source other than INTERNAL shows the empty view, whatever the
                // function type.
                EmptyView view = new EmptyView();
                ActiveViewModel = emptyViewModel;
                view.DataContext = ActiveViewModel;
                ActiveViewModel.RefreshContent();
                ActiveItem = view;
            }

        }

        /// <summary>
        /// Necessary to call different code from UI Dispatcher
        /// </summary>
        private delegate void SelectView();

        /// <summary>
        /// Refreshes this view model's own parameters first, then the inner view model, if one is
        /// active.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();

            // Refresh Inner ViewModels
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }


        #endregion

        #region Internal commands

        /// <summary>
        /// Only the active inner view model is told. The base implementation is not called.
        /// </summary>
        public override void SetActive()
        {
            if (ActiveViewModel != null)
                ActiveViewModel.SetActive();
        }

        public override void SetInactive()
        {
            if (ActiveViewModel != null)
                ActiveViewModel.SetInactive();
        }

        /// <summary>
        /// Reloads this view model first, then its active inner view model.
        /// </summary>
        public override void ReloadViewSync()
        {
            // Base Implementation
            base.ReloadViewSync();

            // Inner Implementation
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

        }
        #endregion
    }
}
