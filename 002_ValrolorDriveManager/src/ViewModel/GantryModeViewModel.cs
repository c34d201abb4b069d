/*
 * Presents the gantry coupling settings of one drive axis and keeps each of them in step with the
 * drive's object dictionary. Every property setter stores its value, raises a change notification
 * and hands the value to UpdateObjectDictionary under a name that the constructor pairs with a
 * drive key through AddProperty. The function type also decides which test signal view is
 * embedded: a new control is built and wired to one of three sub view models owned here. Refresh
 * and reload requests go on to the sub view model being shown and to the gantry lookup table view
 * model, which a command also opens as a dialog. The master flags share one packed value,
 * IsMaster, whose two lowest bits are split into IsGantryMaster and IsSyncMaster and rebuilt from
 * them.
 */
using System;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Input;
using System.Windows.Controls;
using Valrolor.DriveManager.View.FunctionGenerator;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// This viewmodel allows to configure the gantry mode settings as well as the look uptable
    /// so eg. 2 axes can be configured as gantry axes and one of them as master and the other one as slave
    /// </summary>
    internal class GantryModeViewModel : AbstractViewModel
    {
        /// <summary>
        /// Dispatcher of the thread that built this view model; FunctionType uses it to create view
        /// controls on that thread even when a value arrives from another thread.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;
        /// <summary>
        /// Gantry lookup table editor. One instance lives as long as this view model, so edits made
        /// in one dialog session are still there the next time the dialog opens.
        /// </summary>
        private readonly LookupViewModel lookupViewModel;

        /// <summary>
        /// Sub view models are created once in the constructor and reused; switching the function
        /// type only swaps which one backs the shown control.
        /// </summary>
        private ProfileViewModel profileViewModel;
        private JogViewModel jogViewModel;
        private FunctionGeneratorViewModel functionGeneratorViewModel;

        /// <summary>
        /// Set only by CallSelectedView, so it stays null until the function type is first set;
        /// the null checks in RefreshContent and ReloadViewSync cover that period.
        /// </summary>
        private AbstractViewModel activeViewModel;
        /// <summary>
        /// This is pointer to the active ViewModel
        /// </summary>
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

        /// <summary>
        /// A freshly built control each time the function type changes; raising ActiveItem is what
        /// makes the bound view swap in the new control.
        /// </summary>
        private System.Windows.Controls.Control activeItem;
        /// <summary>
        /// The control of the View that is selected by the ViewModel to fit to the selected FunctionType.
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
        /// Holds the enum's default value until the first assignment; the setter compares against
        /// it to decide whether the view must be rebuilt.
        /// </summary>
        private FunctionTypeEnum functionType;

        /// <summary>
        /// Wraps CallSelectedView in a delegate so it can be passed to Dispatcher.Invoke.
        /// </summary>
        private delegate void SelectView();

        private SelectView selectView;

        /// <summary>
        /// Function Type of the drive as FunctionTypeEnum
        /// </summary>
        public FunctionTypeEnum FunctionType
        {
            get
            {
                return functionType;
            }
            set
            {
                // The embedded view is rebuilt only on a real change or while none exists yet, so a
                // repeated value from the drive keeps the current control and skips the sub view
                // model refresh inside CallSelectedView.
                if (functionType != value || ActiveItem == null)
                {
                    functionType = value;

                    // Controls have to be created on the dispatcher's thread. Invoke runs
                    // CallSelectedView there synchronously at DataBind priority, so the new view
                    // is in place before the setter continues.
                    if (_dispatcher.Thread != Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    }
                    else
                    {
                        selectView();
                    }


                }

                // Written and announced even when unchanged, so the drive and the bindings both
                // see every assignment.
                UpdateObjectDictionary("FunctionType", functionType);
                OnPropertyChanged("FunctionType");
            }
        }

        /// <summary>
        /// Calls the selected view basd on the actual FunctionType
        /// </summary>
        private void CallSelectedView()
        {
            // Matches on the enum member's name as text. FUNCTION_PROFILE and FUNCTION_JOG get
            // their own views, and every other value falls to the speed function generator.
            switch (Convert.ToString(functionType))
            {
                // Each branch keeps the same order: new control, pick the sub view model, set it
                // as DataContext, refresh it, and only then publish the control through
                // ActiveItem, so the view receives it already bound and filled.
                case "FUNCTION_PROFILE":
                    ProfileView speedProfileView = new ProfileView();
                    ActiveViewModel = profileViewModel;
                    speedProfileView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = speedProfileView;
                    break;

                case "FUNCTION_JOG":
                    JogView speedJogView = new JogView();
                    ActiveViewModel = jogViewModel;
                    speedJogView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = speedJogView;
                    break;


                default:
                    SpeedFunctionGenerator speedFunctionGeneratorView = new SpeedFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    speedFunctionGeneratorView.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = speedFunctionGeneratorView;
                    break;
            }
        }



        /// <summary>
        /// Chooses which error limit TmpMonitoringPosition shows and edits. The setter raises both
        /// notifications so the shared field rereads the right limit as soon as the choice changes.
        /// </summary>
        private MonitoringPositionEnum monitoringPosition;
        /// <summary>
        /// Monitoring Position of the drive as MonitoringPositionEnum
        /// </summary>
        public MonitoringPositionEnum MonitoringPosition
        {
            get { return monitoringPosition; }
            set
            {
                monitoringPosition = value;
                OnPropertyChanged("TmpMonitoringPosition");
                OnPropertyChanged("MonitoringPosition");
            }

        }

        /// <summary>
        /// Each error limit setter also raises TmpMonitoringPosition, because that proxy may be
        /// showing this value.
        /// </summary>
        private float gantryMaxSpeedError;
        /// <summary>
        /// Gantry Max Speed Error of the drive as float
        /// </summary>
        public float GantryMaxSpeedError
        {
            get { return gantryMaxSpeedError; }
            set
            {
                gantryMaxSpeedError = value;
                UpdateObjectDictionary("GantryMaxSpeedError", value);
                OnPropertyChanged("GantryMaxSpeedError");
                OnPropertyChanged("TmpMonitoringPosition");
            }
        }
        private float gantryMaxPositionError;
        /// <summary>
        /// Gantry Max Position Error of the drive as float
        /// </summary>
        public float GantryMaxPositionError
        {
            get { return gantryMaxPositionError; }
            set
            {
                gantryMaxPositionError = value;
                UpdateObjectDictionary("GantryMaxPositionError", value);
                OnPropertyChanged("GantryMaxPositionError");
                OnPropertyChanged("TmpMonitoringPosition");
            }
        }

        private float tmpMonitoringPosition;
        /// <summary>
        /// Temporary variable to show in GUI the value that corresponds to MonitoringPosition position
        /// </summary>
        public float TmpMonitoringPosition
        {
            // Proxy for a single input field. With MonitoringPosition set to PositionIs it reads
            // gantryMaxPositionError, and otherwise gantryMaxSpeedError; for example, a position
            // error of 0.5 and a speed error of 20 give 0.5 in PositionIs and 20 for any other
            // choice.
            get
            {
                if (MonitoringPosition == MonitoringPositionEnum.GANTRY_MAX_POSITION_ERROR)
                {
                    tmpMonitoringPosition = gantryMaxPositionError;
                }
                else
                {
                    tmpMonitoringPosition = gantryMaxSpeedError;
                }
                return tmpMonitoringPosition;
            }
            set
            {
                // Goes through the matching public setter so the chosen limit is also written to
                // the drive.
                if (MonitoringPosition == MonitoringPositionEnum.GANTRY_MAX_POSITION_ERROR)
                {
                    GantryMaxPositionError = value;
                }
                else
                {
                    GantryMaxSpeedError = value;
                }
                tmpMonitoringPosition = value;

                OnPropertyChanged("TmpMonitoringPosition");
            }
        }

        /// <summary>
        /// Gantry Mode Flag Position of the drive as Bit
        /// </summary>
        private bool isGantryMaster;
        /// <summary>
        /// Bit 0 of isMaster. When the update channel is available, the setter keeps bit 1, sets or
        /// clears bit 0 and writes the packed value back; for example, isMaster 2 (sync master
        /// only) with true gives 2 &amp; 2 = 2, then 2 | 1 = 3.
        /// </summary>
        public bool IsGantryMaster
        {
            get { return isGantryMaster; }
            set
            {
                isGantryMaster = value;
                if (writeEnabled)
                {
                    byte isMasterValue = (byte)isMaster;
                    isMasterValue &= (byte)0b0010;
                    if (isGantryMaster)
                    {
                        isMasterValue |= (byte)0b0001;
                    }
                    isMaster = (sbyte)isMasterValue;
                    UpdateObjectDictionary("IsMaster", isMaster);
                }
                OnPropertyChanged("IsGantryMaster");
                // The sync label follows the gantry role: a master shows the generate text and a
                // slave the receive text.
                if (isGantryMaster)
                {
                    SendReceiveSync = UIStrings.labelGenerateSync;
                }
                else
                {
                    SendReceiveSync = UIStrings.labelReceiveSync;
                }
            }
        }

        /// <summary>
        /// Label text telling whether the sync is generated or received
        /// </summary>
        private string sendReceiveSync;
        public string SendReceiveSync
        {
            get { return sendReceiveSync; }
            set
            {
                sendReceiveSync = value;
                OnPropertyChanged("SendReceiveSync");
            }
        }

        /// <summary>
        /// Sync Mode Flag Position of the drive as Bit
        /// </summary>
        private bool isSyncMaster;
        /// <summary>
        /// Bit 1 of isMaster, handled like IsGantryMaster but keeping bit 0. For example, isMaster
        /// 1 with true gives 1 &amp; 1 = 1, then 1 | 2 = 3, and with false it stays 1.
        /// </summary>
        public bool IsSyncMaster
        {
            get { return isSyncMaster; }
            set
            {
                isSyncMaster = value;
                if (writeEnabled)
                {
                    byte isMasterValue = (byte)isMaster;
                    isMasterValue &= (byte)0b0001;
                    if (isSyncMaster)
                    {
                        isMasterValue |= (byte)0b0010;
                    }
                    isMaster = (sbyte)isMasterValue;
                    UpdateObjectDictionary("IsMaster", isMaster);
                }
                OnPropertyChanged("IsSyncMaster");
            }
        }

        /// <summary>
        /// Gantry Is Master Bits (first bit) and Sync Is Master (second bit) as Bits
        /// </summary>
        private sbyte isMaster;
        /// <summary>
        /// Packed drive value: bit 0 is gantry master, bit 1 is sync master, and -1 marks an
        /// invalid reading.
        /// </summary>
        public sbyte IsMaster
        {
            get { return isMaster; }
            set
            {
                isMaster = value;
                UpdateObjectDictionary("IsMaster", value);

                // When the update channel is available, the two flag setters called below re-pack
                // isMaster, so the stored value can change again here. -1 clears both flags
                // through their fields and is kept as it is.
                if (isMaster == -1)
                {
                    // if value for IsMaster is not valid, set gantry and sync to false 
                    isGantryMaster = false;
                    isSyncMaster = false;
                    OnPropertyChanged("IsGantryMaster");
                    OnPropertyChanged("IsSyncMaster");
                    SendReceiveSync = UIStrings.labelReceiveSync;
                }
                else
                {
                    // For a valid value each flag reads its own bit: 3 sets both, 1 only gantry
                    // and 2 only sync. If the update channel is available, the flags' re-packing
                    // drops higher bits, so 5 ends up stored as 1.
                    IsGantryMaster = (isMaster & (byte)0b0001) != 0;
                    IsSyncMaster = (isMaster & (byte)0b0010) != 0;
                }
            }
        }

        /// <summary>
        /// Gantry Position Factor as float
        /// </summary>
        private float gantryPositionFactor;
        /// <summary>
        /// The gantry coupling gains and limits below all follow one pattern: store, notify, and
        /// write to the drive key paired in the constructor.
        /// </summary>
        public float GantryPositionFactor
        {
            get { return gantryPositionFactor; }
            set
            {
                gantryPositionFactor = value;
                OnPropertyChanged("GantryPositionFactor");
                UpdateObjectDictionary("GantryPositionFactor", value);
            }
        }

        /// <summary>
        /// Gantry KP as float
        /// </summary>
        private float gantry_KP;
        public float Gantry_KP
        {
            get { return gantry_KP; }
            set
            {
                gantry_KP = value;
                OnPropertyChanged("Gantry_KP");
                UpdateObjectDictionary("Gantry_KP", value);

            }
        }

        /// <summary>
        /// Gantry TI as float
        /// </summary>
        private float gantry_TI;
        public float Gantry_TI
        {
            get { return gantry_TI; }
            set
            {
                gantry_TI = value;
                OnPropertyChanged("Gantry_TI");
                UpdateObjectDictionary("Gantry_TI", value);

            }
        }

        /// <summary>
        /// Gantry KR as float
        /// </summary>
        private float gantry_KR;
        public float Gantry_KR
        {
            get { return gantry_KR; }
            set
            {
                gantry_KR = value;
                OnPropertyChanged("Gantry_KR");
                UpdateObjectDictionary("Gantry_KR", value);

            }
        }

        /// <summary>
        /// Gantry KV as float
        /// </summary>
        private float gantry_KV;
        public float Gantry_KV
        {
            get { return gantry_KV; }
            set
            {
                gantry_KV = value;
                OnPropertyChanged("Gantry_KV");
                UpdateObjectDictionary("Gantry_KV", value);

            }
        }

        /// <summary>
        /// Gantry T Max 1 as float
        /// </summary>
        private float gantry_TMax_1;
        public float Gantry_TMax_1
        {
            get { return gantry_TMax_1; }
            set
            {
                gantry_TMax_1 = value;
                OnPropertyChanged("Gantry_TMax_1");
                UpdateObjectDictionary("Gantry_TMax_1", value);

            }
        }

        /// <summary>
        /// Gantry T Max 2 as float
        /// </summary>
        private float gantry_TMax_2;
        public float Gantry_TMax_2
        {
            get { return gantry_TMax_2; }
            set
            {
                gantry_TMax_2 = value;
                UpdateObjectDictionary("Gantry_TMax_2", value);
                OnPropertyChanged("Gantry_TMax_2");
            }
        }


        /// <summary>
        /// Initializes an instance of the ViewModel and the function generator ViewModels as well as the properties
        /// and by this the bindings to the view.
        /// </summary>
        /// <param name="axis">Closed Loop Axis</param>
        public GantryModeViewModel(DriveAxis axis) : base(axis)
        {

            ViewModelName = UIStrings.groupBoxGantryMode;

            // Captured here so that FunctionType can later tell whether it is being set from this
            // thread.
            _dispatcher = Dispatcher.CurrentDispatcher;

            profileViewModel = new ProfileViewModel(Axis, false);
            jogViewModel = new JogViewModel(Axis);
            functionGeneratorViewModel = new FunctionGeneratorViewModel(Axis);

            // Bound once so every rebuild, direct or through the dispatcher, runs the same
            // CallSelectedView.
            selectView = () => { CallSelectedView(); };


            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }

            // Pairs each property name passed to UpdateObjectDictionary with its drive key.
            // IsMaster is the only master flag registered, so both bit flags reach the drive
            // through it.
            AddProperty("FunctionType", "fcntyp");
            AddProperty("IsMaster", "isGantryMaster");
            AddProperty("GantryPositionFactor", "gantryPositionFactor");
            AddProperty("Gantry_KP", "gantry_kp");
            AddProperty("Gantry_TI", "gantry_Ti");
            AddProperty("Gantry_KR", "gantry_Kr");
            AddProperty("Gantry_KV", "gantry_Kv");
            AddProperty("Gantry_TMax_1", "gantry_T1_limit");
            AddProperty("Gantry_TMax_2", "gantry_T2_limit");
            AddProperty("GantryMaxPositionError", "gantryMaxPositionError");
            AddProperty("GantryMaxSpeedError", "gantryMaxSpeedError");
            // Built with the gantry table type, so its entries use the gantry lookup keys.
            lookupViewModel = new LookupViewModel(axis, LookUpType.LU_GANTRY);

        }

        /// <summary>
        /// Refreshes this view model first, then the shown sub view model if one has been chosen,
        /// then the lookup table.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
            lookupViewModel.RefreshContent();
        }

        /// <summary>
        /// Same order for reloading: own properties, then the shown sub view model if any, then the
        /// lookup table.
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
            lookupViewModel.ReloadViewSync();
        }

        ICommand configLookupTableCommand;
        /// <summary>
        /// Created on first read and cached, so bindings always get the same command instance.
        /// </summary>
        public ICommand ConfigLookupTableCommand
        {
            get
            {
                if (configLookupTableCommand == null)
                {
                    configLookupTableCommand = new DelegateCommand<Control>(ConfigLookupTableExecuted);
                }
                return configLookupTableCommand;
            }
        }

        /// <summary>
        /// Opens the lookup table dialog on the shared lookupViewModel and passes the control given
        /// as command parameter along to the dialog service.
        /// </summary>
        void ConfigLookupTableExecuted(Control parameter)
        {
            dialogService.ShowDialog<LUTView>(this, lookupViewModel, parameter);
        }
    }
}
