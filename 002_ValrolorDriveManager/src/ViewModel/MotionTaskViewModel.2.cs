using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Util;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.OperationModes;
using Valrolor.DriveManager.ViewModel.OperationModes;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using Valrolor.DriveManager.Resources;
using Valrolor.IO.CANopen;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Control = System.Windows.Controls.Control;
using System.Windows.Input;
using System.Windows.Threading;
using Valrolor.DriveManager.View.Dialog;


namespace Valrolor.DriveManager.ViewModel
{
    class MotionTaskViewModel : AbstractViewModel
    {
        private const ushort FSM_MASK = 0x00000000 + 0x1 + 0x2 + 0x4 + 0x8 + 0x20 + 0x40; // MASK do STATUSWORD para dar CiA402State

        //Map que contém os comandos para enviar para o XC
        private Dictionary<Cia402Command, ushort> commandMap;

        private Dispatcher _dispatcher;

        private BackgroundWorker internalMonitor;

        private DelegateCommand reloadCommand;

        private System.Windows.Controls.Control activeItem;
        public System.Windows.Controls.Control ActiveItem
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

        private SensorlessMode sensorlessView;
        private SensorlessModeViewModel sensorlessViewModel;
        private SensorlessMode sensorlessTorqueView;
        private SensorlessTorqueViewModel sensorlessTorqueViewModel;
        private InternalVelocityView internalVelocityView;
        private InternalVelocityViewModel internalVelocityViewModel;
        private InternalTorqueView internalTorqueView;
        private InternalTorqueViewModel internalTorqueViewModel;
        private InternalTorqueView idReferenceView;
        private InternalTorqueViewModel idReferenceViewModel;
        private CurrentTuningModeView currentTuningView;
        private CurrentTuningModeViewModel currentTuningViewModel;
        private GantryModeView gantryModeView;
        private GantryModeViewModel gantryModeViewModel;
        private BusControlView busControlView;
        private BusControlViewModel busControlViewModel;
        private WindGenModeView windGenModeView;
        private WindGenMode1View windGenMode1View;
        private WindGenMode2View windGenMode2View;
        private ValvotoVelocityView valvotoVelocityView;
        private ValvotoTorqueView valvotoTorqueView;
        private WindGenModeViewModel windGenModeViewModel;
        private WindGenMode1ViewModel windGenMode1ViewModel;
        private WindGenMode2ViewModel windGenMode2ViewModel;
        private ValvotoVelocityViewModel valvotoVelocityViewModel;
        private ValvotoTorqueViewModel valvotoTorqueViewModel;
        private ProfilePosition profilePositionView;
        private BoatVelocityView boatVelocityView;
        private BoatTorqueView boatTorqueView;
        private ElectroMagnetModeView electroMagnetModeView;
        private ProfilePositionViewModel profilePositionViewModel;
        private HomingView homingView;
        private PowerLoopView powerLoopView;
        private EnergyModeView energyModeView;
        private EnergyModeViewModel energyModeViewModel;
        private HomingViewDs402 homingViewDs402;
        private HomingViewModelDs402 homingViewModelDs402;
        private HomingViewModel homingViewModel;
        private BoatVelocityViewModel boatVelocityViewModel;
        private BoatTorqueViewModel boatTorqueViewModel;
        private HomingLinearViewModel homingLinearViewModel;
        private HomingLinearView homingLinearView;
        private PumpViewModel pumpViewModel;
        private PumpView pumpView;
        private PumpAnalogView pumpAnalogView;
        private ElectroMagnetModeViewModel electroMagnetModeViewModel;
        private AnalogAngularModeViewModel analogAngularModeViewModel;
        private AnalogAngularModeView analogAngularModeView;
        private ProfiDrivePositionModeViewModel profiDrivePositionModeViewModel;
        private ProfiDrivePositionModeView profiDrivePositionModeView;

        public bool DisplayWindWorkingModes
        {
            get
            {
                return ((Axis.DriveVersion == DriveVersionEnum.WIND_GEN) ||
                        (Axis.DriveVersion == DriveVersionEnum.WIND_GRID));
            }
        }

        public bool DisplayBaseWorkingModes
        {
            get
            {
                if (DisplayWindWorkingModes) return false;
                return !displayAllWorkingModes;
            }
        }

        private bool displayAllWorkingModes;
        public bool DisplayAllWorkingModes
        {
            get
            {
                if (DisplayWindWorkingModes) return false;
                return displayAllWorkingModes;
            }
            set
            {
                displayAllWorkingModes = value;
                OnPropertyChanged("DisplayAllWorkingModes");
                OnPropertyChanged("DisplayBaseWorkingModes");
            }
        }

        private OperatingModeEnum operatingMode;

        public OperatingModeEnum OperatingMode
        {
            get
            {
                return operatingMode;
            }
            set
            {
                if (operatingMode != value)
                {
                    OperatingModeEnum previousMode = operatingMode;

                    operatingMode = value;

                    if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new SelectView(CallSelectedView));
                    }
                    else
                    {
                        CallSelectedView();
                    }

                    if (!UpdateObjectDictionary("OperatingMode", value))
                    {

                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            operatingMode = previousMode;
                            CallSelectedView();
                            OnPropertyChanged("OperatingMode");
                        }), DispatcherPriority.DataBind);
                    }
                    else
                    {

                        if (operatingMode == OperatingModeEnum.GantryMode ||
                            Axis.DriveVersion == DriveVersionEnum.WIND_GEN ||
                            Axis.DriveVersion == DriveVersionEnum.WIND_GRID)
                        {
                            DisplayAllWorkingModes = true;
                        }
                        else
                        {
                            DisplayAllWorkingModes = false;
                        }

                        OnPropertyChanged("OperatingMode");
                        Axis.OperatingMode = value;
                    }
                }
            }
        }

        private WorkingModeEnum workingMode;

        public WorkingModeEnum WorkingMode
        {
            get
            {
                return workingMode;
            }
            set
            {
                workingMode = value;
                if (executed)
                {
                    Locmod = (sbyte) ((locmod&0x10) + (sbyte) (workingMode)); // Apenas atualiza os 4 bits menos significativos do Locmod
                    try
                    {
                        ActiveViewModel.RefreshContent();
                    }
                    catch { }
                }
                OnPropertyChanged("WorkingMode");
            }
        }

        private const int LOCMOD_MASK = 0xf;
        private const int VOLTAGE_ENABLE_MASK = 0x10;

        private sbyte locmod;
        public sbyte Locmod
        {
            get
            {
                return locmod;
            }
            set
            {
                locmod = value;
                UpdateObjectDictionary("Locmod", value);                
                workingMode = (WorkingModeEnum)(locmod & (int)LOCMOD_MASK);
                OnPropertyChanged("WorkingMode");
            }
        }

        private System.Windows.Input.ICommand sendCommand;
        private System.Windows.Input.ICommand manyEnable;
        private System.Windows.Input.ICommand quickStop;

        private Cia402Command selectedCommand;
        private ushort controlLocal;
        private Cia402State driveState;

        private AbstractViewModel activeViewModel;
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

        public System.Windows.Input.ICommand SendCommand
        {
            get
            {
                if (sendCommand == null)
                {
                    sendCommand = new DelegateCommand(SendExecuted,SendCanExecute);
                }
                return sendCommand;
            }
        }
		
		public System.Windows.Input.ICommand ManyEnable
        {
            get
            {
                if (manyEnable == null)
                {
                    manyEnable = new DelegateCommand(ManyEnableExecuted);
                }
                return manyEnable;
            }
        }

        private void ManyEnableExecuted()
        {
            BackgroundWorker manyEnableBG = new BackgroundWorker();
            manyEnableBG.DoWork += new DoWorkEventHandler(manyEnableBG_DoWork);
            manyEnableBG.RunWorkerAsync();
        }

        void manyEnableBG_DoWork(object sender, DoWorkEventArgs e)
        {
            ODEntry slaveState = Axis.OD.findObject("slaveState");
            int loops = 1000;

            while (loops-- >= 0			                    // Repete ate 1000 vezes
                    && DriveState != Cia402State.FAULT)			// Se ocorrer uma falha, desliga o Motor
            {
                int timeout = 0;
                ControlLocal = commandMap[Cia402Command.SHUTDOWN_COMMAND];	// Envia o comando Shutdown
                Axis.Handler.SDOUpload(slaveState);				// Atualiza o STATE na origem
                UpdateSync("DriveState");						// UPDATE do FSM XC

                while (((ushort)(slaveState.getValue())!=2			// Enquanto o XC nao tiver no estado READY_TO_SWITCH_ON (DO not requb neste!!)
                    || DriveState != Cia402State.READY_TO_SWITCH_ON) && timeout++ < 100)	// Enqunto nao atingir o TIMEOUT
                {
                    Axis.Handler.SDOUpload(slaveState);			// Atualiza o STATE do XC
                    UpdateSync("DriveState");					// UPDATE Drive XC
                    Thread.Sleep(2);
                }

                ControlLocal = commandMap[Cia402Command.ENABLE_OPERATION_COMMAND];	// Envia o comando Enable Operation
                Axis.Handler.SDOUpload(slaveState);					// Atualiza o STATE na origem
                UpdateSync("DriveState");							// UPDATE do FSM XC
                timeout = 0;
                while (((ushort)(slaveState.getValue())!=4		    // Enquanto o XC nao tiver no estado OERATION ENABLE (DO not requb neste!!)
                    || DriveState != Cia402State.OPERATION_ENABLE) && timeout++ < 100)	// Enqunto nao atingir o TIMEOUT
                {
                    Axis.Handler.SDOUpload(slaveState);			// Atualiza o STATE do XC
                    UpdateSync("DriveState");					// UPDATE Drive XC
                    Thread.Sleep(2);
                }                  
            }
        }

        public System.Windows.Input.ICommand QuickStop
        {
            get
            {
                if (quickStop == null)
                {
                    quickStop = new DelegateCommand(QuickStopExecuted,SendCanExecute);
                }
                return quickStop;
            }
        }

        private bool SendCanExecute()
        {
            return ((connectionManager.IsConnected)
                && ((workingMode.Equals(WorkingModeEnum.Local))
                || (workingMode.Equals(WorkingModeEnum.Local_SC))));
        }

        private void SendExecuted()
        {
            if (selectedCommand == Cia402Command.FAULT_RESET_COMMAND)
            {
                UpdateSync("ControlLocal");
                if ((controlLocal & 0x80) != 0)
                {
                    ControlLocal = commandMap[Cia402Command.DISABLE_VOLTAGE_COMMAND];
                }
                Thread.Sleep(100);
            }
            ControlLocal = commandMap[selectedCommand];
            Thread.Sleep(100);
            UpdateSync("DriveState");
        }

        private void QuickStopExecuted()
        {
            ControlLocal = commandMap[Cia402Command.QUICK_STOP_COMMAND];
            Thread.Sleep(100);
            UpdateSync("DriveState");
        }

        public Cia402Command SelectedCommand
        {
            get
            {
                return selectedCommand;
            }
            set
            {
                selectedCommand = value;
                OnPropertyChanged("SelectedCommand");
            }
        }

        public ushort ControlLocal
        {
            get
            {
                return controlLocal;
            }
            set
            {
                controlLocal = value;
                UpdateObjectDictionary("ControlLocal", controlLocal);
                OnPropertyChanged("ControlLocal");
            }
        }

        public Cia402State DriveState
        {
            get
            {
                return driveState;
            }
            set
            {
                driveState = (Cia402State)((ushort)value & FSM_MASK);
                OnPropertyChanged("DriveState");
            }
        }

        public FactorGroup FactorGroup
        {
            get
            {
                return this.Axis.FactorGroup;
            }
        }

        BackgroundWorker uploader = new BackgroundWorker();
        private delegate void SelectView();

        public MotionTaskViewModel(DriveAxis axis) : base(axis)
        {
            ViewModelName = UIStrings.viewNameMotionTask;

            _dispatcher = Dispatcher.CurrentDispatcher;

            internalMonitor = new BackgroundWorker();
            internalMonitor.WorkerReportsProgress = true;
            internalMonitor.DoWork += new DoWorkEventHandler(internalMonitor_DoWork);
            internalMonitor.ProgressChanged += new ProgressChangedEventHandler(internalMonitor_ProgressChanged);
            internalMonitor.WorkerSupportsCancellation = true;

            commandMap = new Dictionary<Cia402Command, ushort>();
            commandMap.Add(Cia402Command.DISABLE_VOLTAGE_COMMAND, 0x0);
            commandMap.Add(Cia402Command.QUICK_STOP_COMMAND, 0x2);
            commandMap.Add(Cia402Command.SHUTDOWN_COMMAND, 0x6);
            commandMap.Add(Cia402Command.SWITCH_ON_COMMAND, 0x7);
            commandMap.Add(Cia402Command.DISABLE_OPERATION_COMMAND, 0x7);
            commandMap.Add(Cia402Command.ENABLE_OPERATION_COMMAND, 0xf);
            commandMap.Add(Cia402Command.FAULT_RESET_COMMAND, 0x80);

            //Registo de propriedades para invocar o OnPropertyChanged do AbstractViewModel

            AddProperty("ControlLocal", "controlLocal");
            AddProperty("DriveState", "statusWord");
            AddProperty("Locmod", "locmod");
            AddProperty("OperatingMode", "modesOfOperation");

            sensorlessView = new SensorlessMode();
            sensorlessViewModel = new SensorlessModeViewModel(Axis);
            sensorlessView.DataContext = sensorlessViewModel;

            sensorlessTorqueView = new SensorlessMode();
            sensorlessTorqueViewModel = new SensorlessTorqueViewModel(Axis);
            sensorlessTorqueView.DataContext = sensorlessTorqueViewModel;

            internalVelocityView = new InternalVelocityView();
            internalVelocityViewModel = new InternalVelocityViewModel(Axis);
            internalVelocityView.DataContext = internalVelocityViewModel;

            if (Axis.OD.findObject("lm_homing_status") != null)
            {
                homingLinearView = new HomingLinearView();
                homingLinearViewModel = new HomingLinearViewModel(Axis);
                homingLinearView.DataContext = homingLinearViewModel;
            }

            if(Axis.DriveVersion == DriveVersionEnum.WIND_GRID) 
            {
                busControlView = new BusControlView();
                busControlViewModel = new BusControlViewModel(Axis);
                busControlView.DataContext = busControlViewModel;
            } 
            else if(Axis.DriveVersion == DriveVersionEnum.WIND_GEN)
            {
                windGenModeView = new WindGenModeView();
                windGenMode1View = new WindGenMode1View();
                windGenMode2View = new WindGenMode2View();
                valvotoVelocityView = new ValvotoVelocityView();
                valvotoTorqueView = new ValvotoTorqueView();

                windGenModeViewModel = new WindGenModeViewModel(Axis);
                windGenMode1ViewModel = new WindGenMode1ViewModel(Axis);
                windGenMode2ViewModel = new WindGenMode2ViewModel(Axis);
                valvotoVelocityViewModel = new ValvotoVelocityViewModel(Axis);
                valvotoTorqueViewModel = new ValvotoTorqueViewModel(Axis);

                windGenModeView.DataContext = windGenModeViewModel;
                windGenMode1View.DataContext = windGenMode1ViewModel;
                windGenMode2View.DataContext = windGenMode2ViewModel;
                valvotoVelocityView.DataContext = valvotoVelocityViewModel;
                valvotoTorqueView.DataContext = valvotoTorqueViewModel;

                internalTorqueView = new InternalTorqueView();
                internalTorqueViewModel = new InternalTorqueViewModel(Axis, OperatingModeEnum.InternalTorque);
                internalTorqueView.DataContext = internalTorqueViewModel;
            } 
            else if(Axis.DriveVersion == DriveVersionEnum.BASE)
            {
                if (Axis.OD.findObject("gantryControlParamSet") != null)
                {
                    gantryModeView = new GantryModeView();
                    gantryModeViewModel = new GantryModeViewModel(Axis);
                    gantryModeView.DataContext = gantryModeViewModel;
                }
                internalTorqueView = new InternalTorqueView();
                internalTorqueViewModel = new InternalTorqueViewModel(Axis, OperatingModeEnum.InternalTorque);
                internalTorqueView.DataContext = internalTorqueViewModel;

                profilePositionView = new ProfilePosition();
                profilePositionViewModel = new ProfilePositionViewModel(Axis);
                profilePositionView.DataContext = profilePositionViewModel;

                //HACK apenas para o boat testing
                if (((Axis.SWVersion >= new SoftwareVersion(2, 0, 2)) && (Axis.OD.findObject("referenceSource") != null)))
                {
                    boatVelocityView = new BoatVelocityView();
                    boatVelocityViewModel = new BoatVelocityViewModel(Axis);
                    boatVelocityView.DataContext = boatVelocityViewModel;

                    boatTorqueView = new BoatTorqueView();
                    boatTorqueViewModel = new BoatTorqueViewModel(Axis);
                    boatTorqueView.DataContext = boatTorqueViewModel;
                }

                if(Axis.IsDM2020 && (Axis.SWVersion >= new SoftwareVersion(2, 1, 4)))
                {
                    if ((Axis.SWVersion != new SoftwareVersion(3, 0, 0)) || (!Axis.SWVersion.CompleteSoftwareName.Contains("rc_")))
                    {
                        idReferenceView = new InternalTorqueView();
                        idReferenceViewModel = new InternalTorqueViewModel(Axis, OperatingModeEnum.IdReferenceMode);
                        idReferenceView.DataContext = idReferenceViewModel;
                    }
                    
                }


                if (Axis.IsDE2020)
                {
                    energyModeView = new EnergyModeView();
                    energyModeViewModel = new EnergyModeViewModel(Axis);
                    energyModeView.DataContext = energyModeViewModel;
                }

                if(Axis.OD.findObject("amp_kp") != null)
                {
                    electroMagnetModeView = new ElectroMagnetModeView();
                    electroMagnetModeViewModel = new ElectroMagnetModeViewModel(Axis);
                    electroMagnetModeView.DataContext = electroMagnetModeViewModel;
                }

                if (Axis.OD.findObject("parkingPosition") != null)
                {
                    homingView = new HomingView();
                    homingViewModel = new HomingViewModel(Axis);
                    homingView.DataContext = homingViewModel;
                }
                else if (Axis.OD.findObject("homingSpeedZero") != null)
                {
                    homingViewDs402 = new HomingViewDs402();
                    homingViewModelDs402 = new HomingViewModelDs402(Axis);
                    homingViewDs402.DataContext = homingViewModelDs402;
                }

                if (Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS ||
                    Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE ||
                    Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                    Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE)
                {
                    pumpView = new PumpView();
                    pumpAnalogView = new PumpAnalogView();
                    pumpViewModel = new PumpViewModel(axis);

                    pumpView.DataContext = pumpViewModel;
                    pumpAnalogView.DataContext = pumpViewModel;
                }



            }

            if ((Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020) && Axis.SWVersion >= new SoftwareVersion(1,1,1))
            {
                analogAngularModeView = new AnalogAngularModeView();
                analogAngularModeViewModel = new AnalogAngularModeViewModel(Axis);
                analogAngularModeView.DataContext = analogAngularModeViewModel;
            }

            if (Axis.OD.findObject("profiDriveJogVelocity1") != null)
            {
                profiDrivePositionModeView = new ProfiDrivePositionModeView();
                profiDrivePositionModeViewModel = new ProfiDrivePositionModeViewModel(Axis);
                profiDrivePositionModeView.DataContext = profiDrivePositionModeViewModel;
            }

            if(Axis.OD.findObject("bestKp") != null)
            {
                currentTuningView = new CurrentTuningModeView();
                currentTuningViewModel = new CurrentTuningModeViewModel(Axis, OperatingModeEnum.IdReferenceMode);
                currentTuningView.DataContext = currentTuningViewModel;
            }

        }

        public override void RefreshContent()
        {
            base.RefreshContent();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        public override ICommand ReloadCommand
        {
            get
            {
                if (reloadCommand == null)
                {
                    uploader.DoWork += new DoWorkEventHandler(uploader_DoWork);
                    uploader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(uploader_RunWorkerCompleted);

                    reloadCommand = new DelegateCommand(ReloadExecuted, ReloadCanExecute);
                }
                return reloadCommand;
            }
        }

        bool ReloadCanExecute()
        {
            return !uploader.IsBusy;
        }

        protected override void ReloadExecuted()
        { 
            uploader.RunWorkerAsync();           
        }

        void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            base.ReloadViewSync();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }

        void uploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            reloadCommand.RaiseCanExecuteChanged();
        }

        // Seleciona a ViewModel de acordo com o modo de funcionamento
        private void CallSelectedView()
        {   
            try 
            {
                switch (operatingMode)
                {
                    case OperatingModeEnum.SensorlessMode:
                        ActiveViewModel = sensorlessViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = sensorlessView;
                        break;
                    case OperatingModeEnum.InternalVelocity:
                        ActiveViewModel = internalVelocityViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = internalVelocityView;
                        break;
                    case OperatingModeEnum.InternalTorque:
                        ActiveViewModel = internalTorqueViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = internalTorqueView;
                        break;
                    case OperatingModeEnum.IdReferenceMode:
                        ActiveViewModel = idReferenceViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = idReferenceView;
                        break;
                    case OperatingModeEnum.CurrentTuningMode:
                        ActiveViewModel = currentTuningViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = currentTuningView;
                        break;
                    case OperatingModeEnum.GantryMode:
                        ActiveViewModel = gantryModeViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = gantryModeView;
                        break;
                    case OperatingModeEnum.BusControlMode:
                        if (Axis.DriveVersion == DriveVersionEnum.WIND_GRID)
                        {
                            ActiveViewModel = busControlViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = busControlView;
                        }
                        else if(Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
                        {
                            EmptyView emptyView = new EmptyView();
                            ActiveViewModel = new EmptyViewModel();
                            emptyView.DataContext = ActiveViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = emptyView;
                        }
                        break;
                    case OperatingModeEnum.WindGenMode:
                        if (Axis.DriveVersion == DriveVersionEnum.BASE)
                        {
                            ActiveViewModel = sensorlessTorqueViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = sensorlessTorqueView;
                            break;
                        }
                        ActiveViewModel = windGenModeViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = windGenModeView;
                        break;
                    case OperatingModeEnum.WindGenMode2:
                        ActiveViewModel = windGenModeViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = windGenMode2View;
                        break;
                    case OperatingModeEnum.ValvotoVelocityMode:
                        ActiveViewModel = valvotoVelocityViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = valvotoVelocityView;
                        break;
                    case OperatingModeEnum.ValvotoTorqueMode:
                        ActiveViewModel = valvotoTorqueViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = valvotoTorqueView;
                        break;
                    case OperatingModeEnum.ProfilePosition:
                        ActiveViewModel = profilePositionViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = profilePositionView;
                        break;
                    case OperatingModeEnum.Homing:
                        if (Axis.OD.findObject("homingSpeedZero") != null)
                        {
                            ActiveViewModel = homingViewModelDs402;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = homingViewDs402;
                        }
                        else
                        {
                            ActiveViewModel = homingViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = homingView;
                        }
                        break;
                    case OperatingModeEnum.BoatVelocityMode:
                        ActiveViewModel = boatVelocityViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = boatVelocityView;
                        break;
                    case OperatingModeEnum.BoatTorqueMode:
                        ActiveViewModel = boatTorqueViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = boatTorqueView;
                        break;
                    case OperatingModeEnum.HomingLinearMode:
                        ActiveViewModel = homingLinearViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = homingLinearView;
                        break;
                    case OperatingModeEnum.HydraulicCtrlModeTest:
                    case OperatingModeEnum.HydraulicCtrlModeFieldBus:
                        ActiveViewModel = pumpViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = pumpView;
                        break;
                    case OperatingModeEnum.HydraulicCtrlModeAnalog:
                        ActiveViewModel = pumpViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = pumpAnalogView;
                        break;
                    case OperatingModeEnum.ElectroMagnetMode:
                        ActiveViewModel = electroMagnetModeViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = electroMagnetModeView;
                        break;
                    case OperatingModeEnum.AnalogAngularMode:
                        ActiveViewModel = analogAngularModeViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = analogAngularModeView;
                        break;
                    case OperatingModeEnum.ProfiDrivePositionMode:
                        ActiveViewModel = profiDrivePositionModeViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = profiDrivePositionModeView;
                        break;
                    case OperatingModeEnum.EnergyMode:
                        ActiveViewModel = energyModeViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = energyModeView;
                        break;
                    case OperatingModeEnum.MagnetMode:
                    case OperatingModeEnum.AnalogVelocity:
                    case OperatingModeEnum.AnalogTorque:
                    case OperatingModeEnum.ProfileVelocity:
                    case OperatingModeEnum.SmartMotor:
                    case OperatingModeEnum.CyclicSyncPosition:
                    case OperatingModeEnum.CyclicSyncVelocity:
                    case OperatingModeEnum.CyclicSyncTorque:
                        EmptyView view = new EmptyView();
                        ActiveViewModel = new EmptyViewModel();
                        view.DataContext = ActiveViewModel;
                        ActiveViewModel.RefreshContent();
                        ActiveItem = view;
                        break;
                }
            }
            catch { }
        }

        public override void SetActive()
        {
            base.SetActive();

            if (!internalMonitor.IsBusy)
            {
                internalMonitor.RunWorkerAsync();
            }
        }

        public override void SetInactive()
        {
            if (internalMonitor.IsBusy)
            {
                internalMonitor.CancelAsync();
            }
        }

        void internalMonitor_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!internalMonitor.CancellationPending)
            {
                if (connectionManager.IsConnected && !MainWindowViewModel.BootloaderRS232IsActive && !MainWindowViewModel.BootloaderEtherCATIsActive)
                {
                    UpdateSync("DriveState");
                    if ((operatingMode == OperatingModeEnum.SensorlessMode) ||
                        (operatingMode == OperatingModeEnum.WindGenMode) )
                    {
                        ActiveViewModel.UpdateSync("DriveStatus");

                        internalMonitor.ReportProgress(0);
                    }
                    else if(operatingMode == OperatingModeEnum.HomingLinearMode)
                    {
                        ActiveViewModel.UpdateSync("HomingStatus");
                        ActiveViewModel.UpdateSync("StrokeLength");
                        ActiveViewModel.UpdateSync("LeftLimitCiA402");
                        ActiveViewModel.UpdateSync("RightLimitCiA402");
                        internalMonitor.ReportProgress(0);
                    }
                    else if (operatingMode == OperatingModeEnum.CurrentTuningMode)
                    {
                        ActiveViewModel.UpdateSync("AtmState");
                        ActiveViewModel.UpdateSync("BestKp");
                        ActiveViewModel.UpdateSync("BestKi");
                        ActiveViewModel.UpdateSync("StatusWord");

                        internalMonitor.ReportProgress(0);
                    }
                }
                Thread.Sleep(1000);
            }
        }

        void internalMonitor_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
