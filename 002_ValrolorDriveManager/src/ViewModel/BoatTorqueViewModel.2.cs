/*
 * Exposes the boat-mode torque parameters of a drive axis for binding, and swaps the embedded
 * sub-view according to the reference source. Each parameter setter stores its value, raises a
 * change notification and passes the value to UpdateObjectDictionary under the same name the
 * constructor lists with AddProperty. When RefSource or FunctionType really changes,
 * CallSelectedView runs on the dispatcher captured in the constructor. It builds a new control
 * bound to the function-generator or the empty view model and publishes it through ActiveItem.
 * Refresh, reload and activation calls are then forwarded to whichever child view model is active.
 */
using Valrolor.DriveManager.ViewModel.Communication;
using System;
using System.Threading;
using System.Windows.Threading;
using Valrolor.DriveManager.Model;
namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Modello per la visualizzazione BOAT torque
    /// </summary>
    class BoatTorqueViewModel : AbstractViewModel
    {
        // Dispatcher
        private Dispatcher _dispatcher;
        // Riferimento al ViewModel per il Function Generator
        private FunctionGenerator.FunctionGeneratorViewModel functionGeneratorViewModel;
        // ViewModel vuoto utilizzato in caso di reference source diverso da internal
        private EmptyViewModel emptyViewModel;
        // ViewModel da visualizzare attualmente
        private AbstractViewModel activeViewModel;
        /// <summary>
        /// ViewModel da visualizzare nell'interfaccia
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            // The setter raises no notification; the UI follows ActiveItem, which CallSelectedView
            // always assigns right after this property.
            get { return activeViewModel; }
            set { activeViewModel = value; }
        }
        // Controllo da visualizzare nell'interfaccia
        private System.Windows.Controls.Control activeItem;
        /// <summary>
        /// Controllo da visualizzare nell'interfaccia
        /// </summary>
        public System.Windows.Controls.Control ActiveItem
        {
            get { return activeItem; }
            set
            {
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }
        /// <summary>
        /// Delegato per la view
        /// </summary>
        private delegate void SelectView();
        /// <summary>
        /// Assigned in the constructor to a lambda calling CallSelectedView; the RefSource and
        /// FunctionType setters invoke it directly or through the dispatcher.
        /// </summary>
        private SelectView selectView;

        //CobID Ricezione Velocità (CoboIdRx)
        private uint cobIDRx;
        /// <summary>
        /// The string passed to OnPropertyChanged and UpdateObjectDictionary must match the name
        /// listed with AddProperty in the constructor, here and in every parameter setter below.
        /// </summary>
        public uint CobIDRx
        {
            get { return cobIDRx; }
            set
            {
                cobIDRx = value;
                OnPropertyChanged("CobIDRx");
                UpdateObjectDictionary("CobIDRx", cobIDRx);
            }
        }

        // CobID Trasmissione Velocità (CoboIdTx1)
        private uint cobIDTx1;
        public uint CobIDTx1
        {
            get { return cobIDTx1; }
            set
            {
                cobIDTx1 = value;
                OnPropertyChanged("CobIDTx1");
                UpdateObjectDictionary("CobIDTx1", cobIDTx1);
            }
        }

        // CobID Trasmissione Posizione (CobIdTx2)
        private uint cobIDTx2;
        public uint CobIDTx2
        {
            get { return cobIDTx2; }
            set
            {
                cobIDTx2 = value;
                OnPropertyChanged("CobIDTx2");
                UpdateObjectDictionary("CobIDTx2", cobIDTx2);
            }
        }

        // Comm Time
        private uint commTime;
        public uint CommTime
        {
            get { return commTime; }
            set
            {
                commTime = value;
                OnPropertyChanged("CommTime");
                UpdateObjectDictionary("CommTime", commTime);
            }
        }

        // Boat baud-rate
        private CANBaudRate _boatBaud;
        public CANBaudRate BoatBaud
        {
            get { return _boatBaud; }
            set
            {
                _boatBaud = value;
                OnPropertyChanged("BoatBaud");
                // The enum value itself is handed to UpdateObjectDictionary, not a numeric
                // conversion of it.
                UpdateObjectDictionary("BoatBaud", _boatBaud);
            }
        }

        // Sorgente del riferimento utilizzato dall'asse
        private ReferenceTypeEnum refSource = ReferenceTypeEnum.CAN;
        public ReferenceTypeEnum RefSource
        {
            get { return refSource; }
            set
            {
                // Only a real change rebuilds the sub-view; assigning the same value again still
                // reaches UpdateObjectDictionary and both notifications below.
                if (refSource != value)
                {
                    refSource = value;
                    // CallSelectedView creates a WPF control, which must happen on the
                    // dispatcher's thread, so a call from another thread is marshalled with a
                    // blocking Invoke at DataBind priority.
                    if (_dispatcher.Thread != Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, (Delegate)selectView);
                    }
                    else
                    {
                        selectView();
                    }
                }
                UpdateObjectDictionary("RefSource", refSource);
                OnPropertyChanged("RefSource");
                // InternalReferenceIsEnabled is derived from RefSource, so it gets its own
                // notification every time RefSource is set.
                OnPropertyChanged("InternalReferenceIsEnabled");
            }
        }

        /// <summary>
        /// Indica se è selezionabile la modalità di funzionamento interna (Enable & Lock Internal)
        /// </summary>
        public bool InternalReferenceIsEnabled
        {
            get
            {
                return (RefSource == ReferenceTypeEnum.INTERNAL);
            }
        }

        // Tipiologia di Funzione
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
        public FunctionTypeEnum FunctionType
        {
            get { return functionType; }
            set
            {
                // Same change check and view rebuild as RefSource, although the torque view chosen
                // in CallSelectedView depends only on refSource.
                if (functionType != value)
                {
                    functionType = value;
                    if (_dispatcher.Thread != Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, (Delegate)selectView);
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
        /// ViewModel per la gestione dei parametri boat mode torque
        /// </summary>
        public BoatTorqueViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Boat Mode Torque";
            // Captures the dispatcher of the constructing thread, so this object must be built on
            // the UI thread for the marshalling in the setters to reach it.
            _dispatcher = Dispatcher.CurrentDispatcher;
            functionGeneratorViewModel = new FunctionGenerator.FunctionGeneratorViewModel(Axis);
            emptyViewModel = new EmptyViewModel();
            // selectView must be set before any RefSource or FunctionType change, because both
            // setters call it without a null check.
            selectView = () => { CallSelectedView(); };
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }


            // Each call lists a property name next to a dictionary key, for example FunctionType
            // with fcntyp; the first argument must equal the name the matching setter uses.
            AddProperty("FunctionType", "fcntyp");

            // Attribuiamo gli indici degli id di ricezione/trasmissione
            AddProperty("CobIDRx", "rx_cob_id");
            AddProperty("CobIDTx1", "tx1_cob_id");
            AddProperty("CobIDTx2", "tx2_cob_id");

            AddProperty("CommTime", "commCycle");

            // Boat baud-rate
            AddProperty("BoatBaud", "locbdr");

            AddProperty("RefSource", "referenceSource");
        }

        /// <summary>
        /// Metodo per visualizzare la view associata alla funzione della modalità di funzionamento
        /// </summary>
        private void CallSelectedView()
        {

            // The enum member is compared by its name as text, so renaming
            // ReferenceTypeEnum.INTERNAL would send every case to the empty view.
            if (Convert.ToString(refSource) == "INTERNAL")
            {

                View.CurrentFunctionGenerator view;
                view = new View.CurrentFunctionGenerator();
                // A new control is built on each switch, while the view model is the single
                // instance created in the constructor, so its state survives switching away and
                // back.
                ActiveViewModel = functionGeneratorViewModel;
                view.DataContext = ActiveViewModel;
                // The child is refreshed before ActiveItem is published, so the control appears
                // with current content.
                ActiveViewModel.RefreshContent();
                ActiveItem = view;

            }
            else
            {
                // Any reference source other than INTERNAL, including the default CAN, shows the
                // empty view.
                View.EmptyView view = new View.EmptyView();
                ActiveViewModel = emptyViewModel;
                view.DataContext = ActiveViewModel;
                ActiveViewModel.RefreshContent();
                ActiveItem = view;

            }
        }


        public override void RefreshContent()
        {
            // The base refresh runs first, then the active child is refreshed; before the first
            // view switch there is no child and only the base runs.
            base.RefreshContent();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }


        public override void SetActive()
        {
            // Activation is only forwarded to the child; this method calls no base implementation
            // and does nothing while ActiveViewModel is null.
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetActive();
            }
        }

        public override void SetInactive()
        {
            if (ActiveViewModel != null)
            {
                ActiveViewModel.SetInactive();
            }
        }

    }
}
