/*
 * Shows the DC bus voltage control settings and copies each one into the drive's object
 * dictionary. It converts between the per-mille limit values the device stores and the amps and
 * power shown on screen. The setpoint, current and power setters update each other, some only when
 * writeEnabled is true, so an edit on one side recomputes the other. Changing FunctionType builds a new view
 * for the test-signal panel on the UI thread and binds it to one of the child view models created
 * in the constructor. RefreshContent and ReloadViewSync pass through to whichever child is active.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using Valrolor.DriveManager.View.FunctionGenerator;

namespace Valrolor.DriveManager.ViewModel
{

    /// <summary>
    /// Registers its settings with the base class through AddProperty, so each setter's
    /// UpdateObjectDictionary call can reach the matching device object.
    /// </summary>
    internal class BusControlViewModel : AbstractViewModel
    {
        /// <summary>
        /// Takes no parameters, so an instance can be handed straight to Dispatcher.Invoke when the
        /// view must be rebuilt from another thread.
        /// </summary>
        private delegate void SelectView();
        #region fields
        /// <summary>
        /// Dispatcher of the thread that built this view model; the views in CallSelectedView are
        /// created on it.
        /// </summary>
        private Dispatcher _dispatcher;
        private FunctionGenerator.ProfileViewModel profileViewModel;
        private FunctionGenerator.JogViewModel jogViewModel;
        private FunctionGenerator.FunctionGeneratorViewModel functionGeneratorViewModel;        
        /// <summary>
        /// Child view model that RefreshContent and ReloadViewSync forward to; it stays null until
        /// a function type other than the initial one is set.
        /// </summary>
        private AbstractViewModel activeViewModel;
        private Control activeItem;
        /// <summary>
        /// Wraps CallSelectedView and is set once in the constructor.
        /// </summary>
        private SelectView selectView;
        #endregion

        #region properties

        public AbstractViewModel ActiveViewModel
        {
            get
            {
                return activeViewModel;
            }
            set
            {
                activeViewModel = value;
            }
        }

        public Control ActiveItem
        {
            get
            {
                return activeItem;
            }
            set
            {
                activeItem = value;
                OnPropertyChanged( "ActiveItem" );
            }
        }

        /// <summary>
        /// Starts at FUNCTION_ND, so no panel view exists until a different value is assigned.
        /// </summary>
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
        public FunctionTypeEnum FunctionType
        {
            get
            {
                return functionType;
            }
            set
            {
                // The view is rebuilt only on a real change, but the dictionary update and
                // notification below run on every assignment.
                if( functionType != value )
                {
                    functionType = value;
                    // Invoke is synchronous, so the new view is in place before the setter goes
                    // on, even when the value arrives from a background thread.
                    if( _dispatcher.Thread != Thread.CurrentThread )
                        _dispatcher.Invoke( DispatcherPriority.DataBind, selectView );
                    else
                        selectView();
                }
                UpdateObjectDictionary( "FunctionType", functionType );
                OnPropertyChanged( "FunctionType" );
            }
        }

        private void CallSelectedView()
        {
            // Matches on the enum member's name; every value not listed, FUNCTION_ND included,
            // falls to the function generator view.
            switch( Convert.ToString( functionType ) )
            {
                case "FUNCTION_OFF":
                    EmptyView emptyView = new EmptyView();
                    // The off state gets a fresh EmptyViewModel each time, while profile, jog and
                    // generator reuse the instances from the constructor and keep their state.
                    ActiveViewModel = new EmptyViewModel();
                    emptyView.DataContext = ActiveViewModel;
                    // Refreshed before ActiveItem is assigned, so the bound view shows current
                    // values when the change notification goes out.
                    ActiveViewModel.RefreshContent();
                    ActiveItem = emptyView;
                    break;
                case "FUNCTION_PROFILE":
                    ProfileView profileView = new ProfileView();
                    ActiveViewModel = profileViewModel;
                    profileView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = profileView;
                    break;
                case "FUNCTION_JOG":
                    JogView jogView = new JogView();
                    ActiveViewModel = jogViewModel;
                    jogView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = jogView;
                    break;
                default:
                    CurrentFunctionGenerator view = new CurrentFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    view.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = view;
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
                OnPropertyChanged( "KP" );
                UpdateObjectDictionary( "KP", value );
            }
        }

        private float kI;
        public float KI
        {
            get
            {
                return kI;
            }
            set
            {
                kI = value;
                OnPropertyChanged( "KI" );
                UpdateObjectDictionary( "KI", value );
            }
        }

        private BusReferenceEnum busReferenceDisplay;
        public BusReferenceEnum BusReferenceDisplay
        {
            get
            {
                return busReferenceDisplay;
            }
            set
            {
                busReferenceDisplay = value;
                OnPropertyChanged( "BusReferenceDisplay" );
                // Display value times 1000 is the setpoint. The inequality check lets this setter
                // and BusReference stop calling each other once they agree.
                if( BusReference != (float)( (uint)busReferenceDisplay * 1000 ) )
                    BusReference = (float)( (uint)busReferenceDisplay * 1000 );
            }
        }

        private float busReference;
        public float BusReference
        {
            get
            {
                return busReference;
            }
            set
            {
                busReference = value;
                OnPropertyChanged( "BusReference" );
                // Only in combobox mode is the free value forced onto a preset. 680000 selects
                // BR_680_VDC and any other number selects BR_730_VDC, whose product then replaces
                // it if the two differ.
                if( IsBusReferenceCombobox )
                {
                    if( busReference == 680000f )
                        BusReferenceDisplay = BusReferenceEnum.BR_680_VDC;
                    else
                        BusReferenceDisplay = BusReferenceEnum.BR_730_VDC;
                }
                UpdateObjectDictionary( "BusReference", busReference );
            }
        }

        private float busReferenceRateLimit;
        public float BusReferenceRateLimit
        {
            get
            {
                return busReferenceRateLimit;
            }
            set
            {
                busReferenceRateLimit = value;
                OnPropertyChanged( "BusReferenceRateLimit" );
                UpdateObjectDictionary( "BusReferenceRateLimit", value );
            }
        }

        private uint ratedCurrent;
        public uint RatedCurrent
        {
            get
            {
                return ratedCurrent;
            }
            set
            {
                ratedCurrent = value;
                // Keeps the current limit in amps fixed while the rating changes. With
                // MaximumCurrent 15 and a new rating of 10000, the per-mille value is 15 / 10 *
                // 1000 = 1500.
                if( writeEnabled )
                    MaximumCurrentCiA402 = (ushort)(MaximumCurrent / ( (float)value / 1000 ) * 1000);
                UpdateObjectDictionary( "RatedCurrent", value );
                // Only MaximumCurrent is announced here, because the amps figure derives from this
                // rating.
                OnPropertyChanged( "MaximumCurrent" );
            }
        }

        private ushort maximumCurrentCiA402;
        public ushort MaximumCurrentCiA402
        {
            get
            {
                return maximumCurrentCiA402;
            }
            set
            {
                maximumCurrentCiA402 = value;
                // The per-mille value times the rating gives amps. With RatedCurrent 10000 and
                // value 1500: 10 * 1.5 = 15.00, rounded to two places.
                maximumCurrent = (double)( (float)RatedCurrent / 1000 ) * (double)( value / 1000f );
                maximumCurrent = Math.Round( maximumCurrent, 2 );
                UpdateObjectDictionary( "MaximumCurrentCiA402", value );
                OnPropertyChanged( "MaximumCurrent" );
            }
        }

        private double maximumCurrent;
        public double MaximumCurrent
        {
            get
            {
                return maximumCurrent;
            }
            set
            {
                // The amps value is not stored here. It is turned into per-mille of the rating,
                // truncated to ushort, and the CiA402 setter recomputes maximumCurrent from it.
                // When writeEnabled is false the assignment has no effect.
                if( writeEnabled )
                    MaximumCurrentCiA402 = (ushort)( value / ( (float)RatedCurrent / 1000 ) * 1000 );
            }
        }

        private float maxGridPower;
        public float MaxGridPower
        {
            get
            {
                return maxGridPower;
            }
            set
            {
                maxGridPower = value;
                // Per-mille of the rated power; 800 with a rating of 50 gives 0.8 * 50 = 40.
                maximumPower = ( value / 1000 ) * RatedGridPower;
                UpdateObjectDictionary( "MaxGridPower", value );
                OnPropertyChanged( "MaximumPower" );
            }
        }

        private float ratedGridPower;
        public float RatedGridPower
        {
            get
            {
                return ratedGridPower;
            }
            set
            {
                ratedGridPower = value;
                if( writeEnabled )
                    MaxGridPower = MaximumPower * 1000 / value;
                UpdateObjectDictionary( "RatedGridPower", value );
                OnPropertyChanged( "RatedGridPower" );
                OnPropertyChanged( "MaximumPower" );
            }
        }

        private float maximumPower;
        public float MaximumPower
        {
            get
            {
                return maximumPower;
            }
            set
            {
                if( writeEnabled )
                    MaxGridPower = value * 1000 / RatedGridPower;
            }
        }

        public bool IsBusReferenceCombobox
        {
            get
            {
                // Presets are offered unless the software is major version 6 and IsWindGridVersion
                // holds; in that case any setpoint is kept as entered.
                return Axis.SWVersion.MajorVersion != 6 || !IsWindGridVersion;
            }
        }

        public bool IsRateLimitVisible
        {
            get
            {
                // Visible only when the device's object dictionary has the rate-limit object.
                return Axis.OD.findObject( "Vdc_ref_rate_limit" ) != null ? true : false;
            }
        }
        #endregion

        #region constructor
        public BusControlViewModel( DriveAxis axis ) : base( axis )
        {
            ViewModelName = UIStrings.ViewModelBusControl;
            // Captures the constructing thread's dispatcher, so this view model must be built on
            // the UI thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            // Children are built once here and shared by every later view switch.
            profileViewModel = new ProfileViewModel( Axis, false );
            jogViewModel = new JogViewModel( Axis );
            functionGeneratorViewModel = new FunctionGeneratorViewModel( Axis );

            selectView = () =>
            {
                CallSelectedView();
            };

            if( ActiveViewModel != null )
                ActiveViewModel.ReloadViewSync();

            AddProperty( "FunctionType", "fcntyp" );
            AddProperty( "KP", "Vdc_Kp" );
            AddProperty( "KI", "Vdc_Ki" );
            AddProperty( "BusReference", "Vdc_ref" );
            // Wind-grid software from revision 5, or with the grid object in its dictionary, reads
            // the rated current from that object, and all other software from the motor object.
            if( IsWindGridVersion && (axis.SWVersion.Revision >= 5 || ObjectExists("gridRatedCurrent")) )
                AddProperty( "RatedCurrent", "gridRatedCurrent" );
            else
                AddProperty( "RatedCurrent", "motorRatedCurrent" );
            AddProperty( "MaximumCurrentCiA402", "maxCurrent" );
            AddProperty( "BusReferenceRateLimit", "Vdc_ref_rate_limit" );
        }
        #endregion

        #region methods
        public override void RefreshContent()
        {
            // The base refresh runs first, then the visible child panel refreshes its own content.
            base.RefreshContent();
            if( ActiveViewModel != null )
                ActiveViewModel.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            // Reloads this view model's values before passing the reload on to the active panel.
            base.ReloadViewSync();
            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();
        }
        #endregion

    }
}
