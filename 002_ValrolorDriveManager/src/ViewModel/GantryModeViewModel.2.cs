/*
 * Backs a gantry mode panel. It holds gantry control parameters and master/sync role bits, and
 * writes them to the drive's object dictionary through UpdateObjectDictionary. It also swaps a
 * child view according to FunctionType. Setting FunctionType runs CallSelectedView on the
 * dispatcher captured in the constructor. That method builds a new profile, jog or speed function
 * generator view, binds it to the matching child view model, refreshes the child and publishes the
 * view as ActiveItem. RefreshContent and ReloadViewSync pass through to the active child and to an
 * LU_GANTRY lookup-table view model, which ConfigLookupTableCommand opens in a dialog.
 */
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.FunctionGenerator;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    internal class GantryModeViewModel : AbstractViewModel
    {
        /// <summary>
        /// Captured in the constructor as the creating thread's dispatcher. The FunctionType setter
        /// compares its thread with the caller's to decide whether to marshal the view switch.
        /// </summary>
        private Dispatcher _dispatcher;
        
        /// <summary>
        /// Created last in the constructor with the LU_GANTRY type. It is refreshed and reloaded
        /// together with this view model and handed to the lookup-table dialog.
        /// </summary>
        private readonly LookupViewModel lookupViewModel;

        /// <summary>
        /// Child view models created once in the constructor and reused. CallSelectedView only
        /// wraps one of them in a new view on each switch.
        /// </summary>
        private ProfileViewModel profileViewModel;
        private JogViewModel jogViewModel;
        private FunctionGeneratorViewModel functionGeneratorViewModel;

        private AbstractViewModel activeViewModel;
        /// <summary>
        /// Changed only by CallSelectedView. Its setter raises no PropertyChanged, so bindings
        /// follow ActiveItem instead.
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set
            {
                activeViewModel = value;
            }
        }

        private System.Windows.Controls.Control activeItem;
        /// <summary>
        /// The control bound into the panel. It stays null until the first FunctionType assignment,
        /// and the FunctionType setter relies on that null to force the first view build.
        /// </summary>
        public System.Windows.Controls.Control ActiveItem
        {
            get { return this.activeItem; }
            set
            {
                this.activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        private FunctionTypeEnum functionType;
        public FunctionTypeEnum FunctionType
        {
            get { return functionType; }
            set
            {
                // A view is built when the value changes or when none exists yet, so the first
                // assignment builds a view even if it equals the current value.
                if (functionType != value || activeItem == null)
                {
                    functionType = value;
                    // The view must be switched on the dispatcher this view model was created on.
                    if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
                        _dispatcher.Invoke(DispatcherPriority.DataBind, selectView);
                    else
                        selectView();
                }
                // Written to the object dictionary and announced on every assignment, unchanged
                // ones included. Dispatcher.Invoke is synchronous, so this runs only after the
                // view switch has finished.
                UpdateObjectDictionary("FunctionType", functionType);
                OnPropertyChanged("FunctionType");
            }
        }

        /// <summary>
        /// Points at CallSelectedView, assigned in the constructor, so the method can be handed to
        /// Dispatcher.Invoke.
        /// </summary>
        private SelectView selectView;

        /// <summary>
        /// Chooses the view by the enum value's name text. FUNCTION_PROFILE and FUNCTION_JOG get
        /// their own views, and every other value falls to the speed function generator. In each
        /// branch the child becomes ActiveViewModel and is refreshed before ActiveItem is set, so
        /// the view already holds current data when bindings are told it changed.
        /// </summary>
        private void CallSelectedView()
        {
            View.SpeedFunctionGenerator functionGenerator;
            string str = Convert.ToString(functionType);
            switch (str)
            {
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
                    functionGenerator = new View.SpeedFunctionGenerator();
                    ActiveViewModel = functionGeneratorViewModel;
                    functionGenerator.DataContext = ActiveViewModel;
                    ActiveViewModel.RefreshContent();
                    ActiveItem = functionGenerator;
                    break;
            }
        }
        private MonitoringPositionEnum monitoringPosition = MonitoringPositionEnum.MAXERROR_POSE;
        /// <summary>
        /// Chooses which limit TmpMonitoringPosition edits, starting at MAXERROR_POSE. It is not
        /// written to the object dictionary. Its setter re-announces TmpMonitoringPosition so the
        /// shared field re-reads the other limit.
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


        private float gantryMaxSpeedError;
        /// <summary>
        /// Both error limits also announce TmpMonitoringPosition, so a new value updates the shared
        /// field whenever it is showing that limit.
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

        private float tmpMonitoringPosition = 0;
        /// <summary>
        /// One editable value that stands for either limit. The getter returns the position limit
        /// under MAXERROR_POSE and the speed limit in any other mode. For example, setting 5 under
        /// MAXERROR_POSE goes through GantryMaxPositionError, which writes 5 to the object
        /// dictionary and leaves the speed limit untouched.
        /// </summary>
        public float TmpMonitoringPosition
        {
            get
            {
                if (MonitoringPosition == MonitoringPositionEnum.MAXERROR_POSE)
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
                if (MonitoringPosition == MonitoringPositionEnum.MAXERROR_POSE)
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

        private bool isGantryMaster;
        /// <summary>
        /// Bit 0 of IsMaster. When dataSetLoaded is true, the setter keeps bit 1, sets or clears
        /// bit 0, and writes the result. For example, IsMaster 2 with true gives 2 &amp; 0b10 = 2,
        /// then 2 | 0b01 = 3. Before that only the local flag changes.
        /// </summary>
        public bool IsGantryMaster
        {
            get { return isGantryMaster; }
            set
            {
                isGantryMaster = value;
                if (dataSetLoaded)
                {
                    byte mask = (byte)isMaster;
                    mask &= 0b10;
                    if (isGantryMaster)
                    {
                        mask |= 0b01;
                    }
                    isMaster = (sbyte)mask;
                    UpdateObjectDictionary("IsMaster", isMaster);
                }
                OnPropertyChanged("IsGantryMaster");

                // The sync label follows the gantry role: the generate-sync label for a gantry
                // master, the receive-sync label otherwise.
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

        private bool isSyncMaster;
        /// <summary>
        /// Bit 1 of IsMaster, encoded the same way with the bits swapped. For example, IsMaster 1
        /// with true gives 1 &amp; 0b01 = 1, then 1 | 0b10 = 3.
        /// </summary>
        public bool IsSyncMaster
        {
            get { return isSyncMaster; }
            set
            {
                isSyncMaster = value;
                if (dataSetLoaded)
                {
                    byte mask = (byte)isMaster;
                    mask &= 0b01;
                    if (isSyncMaster)
                    {
                        mask |= 0b10;
                    }
                    isMaster = (sbyte)mask;
                    UpdateObjectDictionary("IsMaster", isMaster);
                }
                OnPropertyChanged("IsSyncMaster");
            }
        }


        private sbyte isMaster;
        /// <summary>
        /// Raw role value as held in the object dictionary. The setter writes it back before
        /// decoding it into the two role flags.
        /// </summary>
        public sbyte IsMaster
        {
            get { return isMaster; }
            set
            {
                isMaster = value;
                UpdateObjectDictionary("IsMaster", value);


                // The value -1 clears both roles through their fields, so no re-encoding or second
                // write happens. The sync label falls back to receive.
                if (isMaster == -1)
                {
                    isGantryMaster = false;
                    isSyncMaster = false;
                    OnPropertyChanged("IsGantryMaster");
                    OnPropertyChanged("IsSyncMaster");
                    SendReceiveSync = UIStrings.labelReceiveSync;
                }
                else
                {
                    // Decoding goes through the role setters, which re-encode from isMaster and,
                    // once dataSetLoaded is true, write again. For 3, both setters rebuild 3, so
                    // the repeated writes carry the same value.
                    IsGantryMaster = (isMaster & (1 << 0)) != 0; // Bit 0
                    IsSyncMaster = (isMaster & (1 << 1)) != 0;   // Bit 1
                }
            }
        }


        /// <summary>
        /// This and the Gantry_ parameters below each store the value, announce it and write it
        /// under their own property name. The constructor maps that name to an object dictionary
        /// entry.
        /// </summary>
        private float gantryPositionFactor;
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


        public GantryModeViewModel(Model.DriveAxis axis) : base(axis)
        {
            // The dispatcher and child view models must exist before any FunctionType assignment,
            // because the setter uses _dispatcher and CallSelectedView reads the children.
            ViewModelName = UIStrings.groupBoxGantryMode;
            _dispatcher = Dispatcher.CurrentDispatcher;
            profileViewModel = new ProfileViewModel(Axis, false);
            jogViewModel = new JogViewModel(Axis);

            functionGeneratorViewModel = new FunctionGeneratorViewModel(Axis);
            selectView = CallSelectedView;

            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();

            // Each first argument is the name a setter passes to UpdateObjectDictionary, and the
            // second is the object dictionary entry it maps to. Only IsMaster is mapped for the
            // roles, so both role flags reach the drive through it.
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

            lookupViewModel = new LookupViewModel(axis, LookUpType.LU_GANTRY);
        }

        /// <summary>
        /// Own properties refresh first, then the current child, then the lookup table. Before any
        /// view has been selected, only the child step is skipped.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
                ActiveViewModel.RefreshContent();

            lookupViewModel.RefreshContent();
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
                ActiveViewModel.ReloadViewSync();

            lookupViewModel.ReloadViewSync();
        }
        private delegate void SelectView();

        private DelegateCommand<Control> configLookupTableCommand;

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public System.Windows.Input.ICommand ConfigLookupTableCommand
        {
            get
            {
                if (configLookupTableCommand == null)
                    configLookupTableCommand = new DelegateCommand<Control>(ConfigLookupTableExecuted);

                return configLookupTableCommand;
            }
        }

        /// <summary>
        /// Opens LUTView on the shared lookupViewModel, so the dialog edits the same table this
        /// view model refreshes. The control from the command binding is passed through to the
        /// dialog service.
        /// </summary>
        private void ConfigLookupTableExecuted(Control parameter)
        {
            dialogService.ShowDialog<LUTView>(this, lookupViewModel, parameter);
        }


    }
}
