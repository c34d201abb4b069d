/*
 * Backs the boat-mode torque screen by binding each setting to a drive parameter key with
 * AddProperty, and each setter raises a change notification and pushes the new value through
 * UpdateObjectDictionary. When RefSource or FunctionType takes a different value, CallSelectedView
 * runs on the dispatcher captured in the constructor, swaps the inner view model and builds a
 * fresh control for ActiveItem. RefreshContent, SetActive, SetInactive and ReloadViewSync forward
 * to whichever inner view model is active. Until a selection has run, RefreshContent and
 * ReloadViewSync do only the base work, and SetActive and SetInactive do nothing.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.Communication;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;
using System.Linq;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel for Boat Mode Torque
    /// </summary>
    class BoatTorqueViewModel : AbstractViewModel
    {
        #region Private variables

        // Dispatcher to call UI change from different thread
        private Dispatcher _dispatcher;

        /// <summary>
        /// Inner view model shown when the reference source is INTERNAL. It is created once in the
        /// constructor and reused by every later selection.
        /// </summary>
        private FunctionGeneratorViewModel functionGeneratorViewModel;

        /// <summary>
        /// Inner view model paired with EmptyView for every reference source other than INTERNAL.
        /// </summary>
        private EmptyViewModel emptyViewModel;

        /// <summary>
        /// Null until CallSelectedView first runs, which is why every forwarding override below
        /// checks it before use.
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
                // Raises no change notification. Views follow ActiveItem instead, which
                // CallSelectedView assigns after this property.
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
        /// Only an actual change of value re-selects the inner view. The dictionary write and both
        /// notifications below run on every assignment, even one that repeats the current value.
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
                        // Invoke is synchronous, so the calling thread waits until the view has
                        // been rebuilt. CallSelectedView creates WPF controls, which have to
                        // belong to the dispatcher's thread to be shown there.
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }
                }

                // The key comes from this accessor's name by reflection, so the property name and
                // its AddProperty entry in the constructor must stay in step.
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
        /// A change re-runs view selection even though CallSelectedView in this class looks only at
        /// refSource. The result is the same view model with a newly created view, refreshed again.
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

                // Here the notification comes before the dictionary write, the reverse of
                // RefSource. There is no unchanged-value check, so every assignment is written.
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
            // Derived from RefSource and has no setter, so the RefSource setter raises this
            // property's notification by name.
            get { return RefSource == ReferenceTypeEnum.INTERNAL; }
        }

        #endregion

        #region Constructor and internal methods

        /// <summary>
        /// Constructor
        /// </summary>
        public BoatTorqueViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Boat Mode Torque";

            // Prepare Dispaetcher to change UI in other thread
            this._dispatcher = Dispatcher.CurrentDispatcher;

            // Built once, before any selection, so switching the reference source back and forth
            // keeps the same generator state.
            functionGeneratorViewModel = new FunctionGeneratorViewModel(this.Axis);

            emptyViewModel = new EmptyViewModel();

            // Has to exist before any RefSource or FunctionType assignment, because both setters
            // call through it.
            selectView = new SelectView(CallSelectedView);
            
            // Select to Active View
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            // Each pair binds a property of this class to the drive parameter key it reads and
            // writes. The first argument must equal the property name exactly.
            this.AddProperty("FunctionType", "fcntyp");
            this.AddProperty("CobIDRx", "rx_cob_id");
            this.AddProperty("CobIDTx1", "tx1_cob_id");
            this.AddProperty("CobIDTx2", "tx2_cob_id");
            this.AddProperty("CommTime", "commCycle");
            this.AddProperty("BoatBaud", "locbdr");
            this.AddProperty("RefSource", "referenceSource");

        }

        // It is delegated to UI thread because it creates controls
        private void CallSelectedView()
        {
            // Compares the enum's name with INTERNAL. Any other source, CAN included, falls
            // through to the empty view.
            if(Convert.ToString(refSource) == "INTERNAL")
            {
                CurrentFunctionGenerator view = new CurrentFunctionGenerator();
                // The view model is assigned, bound and refreshed before ActiveItem is set. As a
                // result, the control announced by the ActiveItem notification already shows
                // current values.
                ActiveViewModel = functionGeneratorViewModel;
                view.DataContext = ActiveViewModel;
                ActiveViewModel.RefreshContent();
                ActiveItem = view;
            }
            else
            {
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
        /// Refreshes this view model's own parameters first, then the active inner one if a
        /// selection has run.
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
        /// Forwards only to the inner view model. The base SetActive is not called.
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
        /// Reloads this view model's own parameters, then the active inner view model's.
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
