/*
 * Backs the operating-mode screen of one drive axis. It writes the chosen mode of operation, the
 * local mode byte and the control word to the drive, and it reads back the status word. The
 * constructor builds a view and view model pair for each mode the connected drive offers, chosen
 * by drive version, software version and which object-dictionary entries exist. CallSelectedView
 * later swaps the matching pair into ActiveItem and ActiveViewModel when OperatingMode changes.
 * State-machine commands go through commandMap to ControlLocal, once from SendCommand or QuickStop
 * or repeatedly from a ManyEnable background loop. A monitor worker started by SetActive and
 * cancelled by SetInactive polls DriveState once a second, plus extra values for a few modes.
 */
using Valrolor.DriveManager.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Valrolor.IO.CANopen;
using Valrolor.IO;
using System.Windows.Controls;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using System.Xml.Serialization;
using System.Threading;
using Valrolor.DriveManager.View.OperationModes;
using Valrolor.DriveManager.ViewModel.OperationModes;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel to the Drive's Mode of Operation.
    /// </summary>
    internal partial class MotionTaskViewModel : AbstractViewModel
    {
        /// <summary>
        /// Keeps status-word bits 0 to 3, 5 and 6 and drops bit 4, bit 7 and all bits from 8 up, so
        /// DriveState can be compared directly with a Cia402State value; for example, a status word
        /// of 0x0237 masks to 0x0027.
        /// </summary>
        const UInt16 FSM_MASK = 0x006F;

        /// <summary>
        /// Maps each state-machine command to the control-word value written to ControlLocal; it is
        /// filled once in the constructor and read by SendExecuted, QuickStopExecuted and the
        /// ManyEnable loop.
        /// </summary>
        Dictionary<Cia402Command, UInt16> commandMap;
        Dispatcher _dispatcher; // object to return control to viewThread

        ////////////////////////////////////// View/View Models /////////////////////////////////////
        ///
        BackgroundWorker internalMonitor;

        /// <summary>
        /// Each view field below is paired with its view model and stays null unless the
        /// constructor's drive checks create it; CallSelectedView then picks one pair by operating
        /// mode.
        /// </summary>
        SensorlessMode         sensorlessView;
        SensorlessModeViewModel sensorlessViewModel;

        /// <summary>
        /// Uses the same view type as the sensorless page but is bound to a torque view model;
        /// CallSelectedView shows it for WindGenMode on GANTRY drives.
        /// </summary>
        SensorlessMode                  sensorlessTorqueView;
        SensorlessTorqueViewModel       sensorlessTorqueViewModel;

        InternalVelocityView    internalVelocityView;
        InternalVelocityViewModel    internalVelocityViewModel;

        InternalTorqueView       internalTorqueView;
        InternalTorqueViewModel  internalTorqueViewModel;

        /// <summary>
        /// The constructor can assign this pair on the GANTRY, WIND_GRID, WIND_GEN and DS2020
        /// paths, and the last assignment made wins.
        /// </summary>
        InternalTorqueView       idReferenceView; // for IdReferenceMode
        InternalTorqueViewModel  idReferenceViewModel; // same

        CurrentTuningModeView currentTuningView;
        CurrentTuningModeViewModel currentTuningViewModel;

        GantryModeView         gantryModeView;
        GantryModeViewModel    gantryModeViewModel;

        /// <summary>
        /// Typed as UserControl and AbstractViewModel because the constructor fills it with either
        /// the Pecos pair or the plain bus-control pair.
        /// </summary>
        UserControl             busControlView;
        AbstractViewModel       busControlViewModel;

        WindGenModeView         windGenModeView;
        WindGenModeViewModel    windGenModeViewModel;
        WindGenMode1View        windGenMode1View;
        WindGenMode1ViewModel   windGenMode1ViewModel;
        WindGenMode2View        windGenMode2View;
        WindGenMode2ViewModel   windGenMode2ViewModel;

        ValvotoVelocityView     valvotoVelocityView;
        ValvotoVelocityViewModel valvotoVelocityViewModel;
        ValvotoTorqueView       valvotoTorqueView;
        ValvotoTorqueViewModel  valvotoTorqueViewModel;

        ProfilePosition         profilePositionView;
        BoatVelocityView        boatVelocityView;
        BoatTorqueView          boatTorqueView;
        ElectroMagnetModeView   electroMagnetModeView;
        ProfilePositionViewModel profilePositionViewModel;
        BoatVelocityViewModel   boatVelocityViewModel;
        BoatTorqueViewModel     boatTorqueViewModel;
        ElectroMagnetModeViewModel electroMagnetModeViewModel;

        HomingView              homingView;
        PowerLoopView           powerLoopView;

        EnergyModeView          energyModeView;
        EnergyModeViewModel     energyModeViewModel;

        HomingViewDs402         homingViewDs402;
        HomingViewModelDs402    homingViewModelDs402;

        HomingViewModel         homingViewModel;
        HomingLinearViewModel   homingLinearViewModel;
        HomingLinearView        homingLinearView;
        /// <summary>
        /// One PumpViewModel backs both pumpView and pumpAnalogView, so the test, fieldbus and
        /// analog hydraulic modes share one model's state.
        /// </summary>
        PumpViewModel           pumpViewModel;
        PumpView                pumpView;
        PumpAnalogView          pumpAnalogView;
        AnalogAngularModeViewModel analogAngularModeViewModel;
        AnalogAngularModeView   analogAngularModeView;
        ProfiDrivePositionModeViewModel profiDrivePositionModeViewModel;
        ProfiDrivePositionModeView profiDrivePositionModeView;


        /// <summary>
        /// Page currently displayed for the selected mode; within this class only CallSelectedView
        /// sets it, and the setter's change notification lets the bound content area swap pages.
        /// </summary>
        Control activeItem;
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
        /// Backing flag for DisplayAllWorkingModes; the OperatingMode setter sets it after each
        /// successful mode write, and both getters ignore it on wind drive versions.
        /// </summary>
        bool displayAllWorkingModes;

        /// <summary>
        /// True only for WIND_GRID drives; it is read live from Axis, so no change notification is
        /// raised for it.
        /// </summary>
        public bool DisplayWindGridWorkingModes
        {
            get
            {
                return Axis.DriveVersion == DriveVersionEnum.WIND_GRID;
            }
        }
        public bool DisplayWindGenWorkingModes
        {
            get
            {
                return Axis.DriveVersion == DriveVersionEnum.WIND_GEN;
            }
        }


        // NOTE: Display working modes
        //    Gantry DM and WIND_GENERATOR
        //    WindGrid WIND_GRID
        // DisplayBaseWorkingModes = false -> display all 
        //                           true -> hide some
        public bool DisplayBaseWorkingModes
        {
            get
            {
                // On a wind drive both lists are hidden; otherwise this getter returns the inverse
                // of the flag. For example, a flag of false on a GANTRY drive gives base true and
                // all false.
                if (DisplayWindGenWorkingModes || DisplayWindGridWorkingModes) 
                { 
                    return false;
                }
                return !displayAllWorkingModes;
            }
        }
        public bool DisplayAllWorkingModes
        {
            get
            {
                if (DisplayWindGenWorkingModes || DisplayWindGridWorkingModes)
                {
                    return false;
                }
                return displayAllWorkingModes;
            }
            set
            {
                // Both names are raised because DisplayBaseWorkingModes is derived from the same
                // flag and has no setter of its own.
                displayAllWorkingModes = value;
                OnPropertyChanged("DisplayAllWorkingModes");
                OnPropertyChanged("DisplayBaseWorkingModes");
            }
        }

        OperatingModeEnum operatingMode;

        /// <summary>
        /// Setting a new mode swaps the page first and then writes modesOfOperation to the drive;
        /// an equal value does nothing, so reselecting the current mode sends no request.
        /// </summary>
        public OperatingModeEnum OperatingMode
        {
            get
            {
                return operatingMode;
            }
            set
            {
                OperatingModeEnum previousMode;
                if (operatingMode != value)
                {
                    previousMode = operatingMode;
                    operatingMode = value;

                    // prepare particular view before sending request
                    if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
                    {
                        _dispatcher.Invoke(DispatcherPriority.DataBind, new SelectView(selectView));
                    }
                    else
                    {
                        selectView();
                    }

                    // On a failed write the backing field already holds the new value. The restore
                    // is therefore queued with BeginInvoke and runs later on the UI thread: it
                    // puts back previousMode, reselects that page and notifies, so a bound
                    // selector snaps back. The return skips the success steps below.
                    if (!UpdateObjectDictionary("OperatingMode", value))
                    {
                        // failed send request; reset to old mode 
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            operatingMode = previousMode;
                            selectView();
                            OnPropertyChanged("OperatingMode");
                        }), DispatcherPriority.DataBind, null);

                        return;
                    }

                    //command successful


                    // if value is Gantry Mode or Wind generator 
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

                    // Change notification goes out only after the drive has accepted the value,
                    // and Axis.OperatingMode is updated last.
                    OnPropertyChanged("OperatingMode");

                    Axis.OperatingMode = value;
                }
              
            }
        }

        WorkingModeEnum workingMode;
        /// <summary>
        /// Holds the low nibble of Locmod; reading returns the cached value, and writing rebuilds
        /// and sends Locmod only while continueRefresh is set.
        /// </summary>
        public WorkingModeEnum WorkingMode
        {
            get
            {

                return workingMode;
            }
            set
            {
                workingMode = value;

                //this shouldn't be here, however it cares about being
                //in voltage enabled mode. It doesn't work for remote mode
                if (writeEnabled)
                {
                    // Keeps the existing bit 4 of locmod and places the working mode in the low
                    // bits, then writes through the Locmod setter, which sends the value and
                    // re-derives workingMode; for example, locmod 0x13 with workingMode 2 gives
                    // 0x10 + 2 = 0x12.
                    Locmod = (sbyte)((((byte)locmod) & 0x10) + (byte)workingMode);
                    // A failing refresh of the active page, including a null ActiveViewModel, is
                    // swallowed so that the WorkingMode notification below still goes out.
                    try
                    {
                        ActiveViewModel.RefreshContent();
                    }
                    catch
                    {
                    }
                }                 
                
                OnPropertyChanged("WorkingMode");
            }
        }

        /// <summary>
        /// LOCMOD_MASK selects the working-mode nibble of locmod and VOLTAGE_ENABLE_MASK is bit 4;
        /// the WorkingMode setter uses the literal 0x10 for that same bit.
        /// </summary>
        const int LOCMOD_MASK = 0x0f;
        const int VOLTAGE_ENABLE_MASK = 0x10;
        /// <summary>
        /// Raw local-mode byte, paired with the drive object locmod in the constructor.
        /// </summary>
        sbyte locmod;
        public sbyte Locmod
        {
            get
            {
                return locmod;
            }
            set
            {
                locmod = value;

                //always send Locmod
                UpdateObjectDictionary("Locmod", value);

                // workingMode is updated from the low nibble directly rather than through the
                // WorkingMode setter, so setting Locmod does not loop back into another Locmod
                // write; for example, 0x12 & 0x0F gives working mode 2.
                workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);
                OnPropertyChanged("WorkingMode");
            }
        }

        /// <summary>
        /// Model of the page shown in ActiveItem; CallSelectedView sets it, and RefreshContent, the
        /// reload worker and the monitor loop use it. Its setter raises no change notification.
        /// </summary>
        AbstractViewModel activeViewModel;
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

        ICommand sendCommand;
        /// <summary>
        /// Created on first read, and its availability comes from SendCanExecute.
        /// </summary>
        public ICommand SendCommand
        {
            get
            {
                if (sendCommand == null)
                {
                    sendCommand = new DelegateCommand(SendExecuted, SendCanExecute);
                }

                return sendCommand;
            }
        }

        ICommand manyEnable;
        /// <summary>
        /// Has no can-execute check, so it stays available even when disconnected or in a remote
        /// working mode.
        /// </summary>
        public ICommand ManyEnable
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
        /// <summary>
        /// Each execution starts a fresh BackgroundWorker running manyEnableBG_DoWork, so the
        /// polling loop below does not hold the UI thread.
        /// </summary>
        void ManyEnableExecuted()
        {
            BackgroundWorker manyEnableBG;
            manyEnableBG = new BackgroundWorker();
            manyEnableBG.DoWork += new DoWorkEventHandler(this.manyEnableBG_DoWork);
            manyEnableBG.RunWorkerAsync();

        }

        /// <summary>
        /// Cycles the drive between shutdown and enable operation up to 1001 times, as i counts
        /// from 1000 down to 0, and stops before the next cycle once DriveState reads FAULT.
        /// </summary>
        void manyEnableBG_DoWork(Object sender, DoWorkEventArgs e)
        {
            // slaveState is looked up once; every SDOUpload call below is given this same entry
            // before getValue reads it.
            ODEntry slaveState = this.Axis.OD.findObject("slaveState");
            
            for (int i = 1000; i>=0 && DriveState != Cia402State.FAULT ;i--)
            {
                int j = 0;

                // Writes the shutdown control word 0x06, then polls until slaveState reads 2 and
                // DriveState is READY_TO_SWITCH_ON.
                ControlLocal = commandMap[Cia402Command.SHUTDOWN_COMMAND];

                Axis.Handler.SDOUpload(slaveState);
                UpdateSync("DriveState");
                // j++ < 100 caps each wait at 100 polls, about 200 ms of sleep plus transfer time;
                // on timeout the cycle moves on to the next write anyway.
                while( ((UInt16)slaveState.getValue() != 2 || DriveState != Cia402State.READY_TO_SWITCH_ON) && j++ < 100)
                {
                    Axis.Handler.SDOUpload(slaveState);
                    UpdateSync("DriveState");
                    Thread.Sleep(2);
                }

                // Second half of the cycle: writes enable operation 0x0F, then runs the same
                // bounded wait for slaveState 4 and OPERATION_ENABLE.
                ControlLocal = commandMap[Cia402Command.ENABLE_OPERATION_COMMAND];

                Axis.Handler.SDOUpload(slaveState);
                UpdateSync("DriveState");
                j = 0;
                while (((UInt16)slaveState.getValue() != 4 || DriveState != Cia402State.OPERATION_ENABLE) && j++ < 100)
                {
                    Axis.Handler.SDOUpload(slaveState);
                    UpdateSync("DriveState");
                    Thread.Sleep(2);
                }
            }

        }

        ICommand quickStop;
        public ICommand QuickStop
        {
            get
            {
                if (quickStop == null)
                {
                    // QuickStop shares SendCanExecute, so it is likewise disabled outside the
                    // Local and Local_SC working modes.
                    quickStop = new DelegateCommand(QuickStopExecuted, SendCanExecute);
                }

                return quickStop;
            }
        }
        /// <summary>
        /// Commands that write the control word are allowed only while connected and in the Local
        /// or Local_SC working mode.
        /// </summary>
        bool SendCanExecute()
        {
            return connectionManager.IsConnected && (workingMode.Equals(WorkingModeEnum.Local) || workingMode.Equals(WorkingModeEnum.Local_SC)) ;
        }

        /// <summary>
        /// Sends the selected command's control word, waits 100 ms and reads the status word back,
        /// so DriveState reflects the drive's answer.
        /// </summary>
        void SendExecuted()
        {

            // In CiA 402, fault reset acts on a rising edge of bit 7. If the control word read
            // back already has 0x80 set, writing 0x80 again would give no edge, so 0x00 is sent
            // first and the reset below produces a fresh 0-to-1 change. The 100 ms wait is taken
            // on every fault reset, whether or not the clearing write was needed.
            if (selectedCommand == Cia402Command.FAULT_RESET_COMMAND)
            {
                //need to read current value
                UpdateSync("ControlLocal");
                if ((controlLocal & 0x80) != 0)
                {
                    //disable_voltage must first be sent (cia402 device control state = switch_on_disabled)
                    ControlLocal = commandMap[Cia402Command.DISABLE_VOLTAGE_COMMAND];
                }

                //clear fault
                Thread.Sleep(100);
            }


            // commandMap holds every command the constructor adds; a SelectedCommand outside those
            // keys would make the indexer throw KeyNotFoundException.
            ControlLocal = commandMap[selectedCommand];
            Thread.Sleep(100);
            UpdateSync("DriveState");
        }

        /// <summary>
        /// Writes 0x02 directly, whatever SelectedCommand holds, then reads the state back the same
        /// way SendExecuted does.
        /// </summary>
        void QuickStopExecuted()
        {
            ControlLocal = commandMap[Cia402Command.QUICK_STOP_COMMAND];
            Thread.Sleep(100);
            UpdateSync("DriveState");
        }


        /// <summary>
        /// Command picked in the UI; SendExecuted reads it at the moment it runs.
        /// </summary>
        Cia402Command selectedCommand;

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

        UInt16 controlLocal;
        /// <summary>
        /// Writing sends the value to the drive object controlLocal even when it equals the cached
        /// value, so repeating a command really re-sends it.
        /// </summary>
        public UInt16 ControlLocal
        {
            get
            {
                return controlLocal;
            }
            set
            {
                controlLocal = value;

                //always send ControlLocal
                UpdateObjectDictionary("ControlLocal", controlLocal);
                OnPropertyChanged("ControlLocal");
            }
        }

        Cia402State driveState;
        /// <summary>
        /// Bitmask access may be used for this property
        /// since we don't need to ever know about the sub-states.
        /// </summary>
        public Cia402State DriveState
        {
            get
            {
                //currently we don't need sub-state within drivestate bits
                //start_state bit may just mean bad initialiaztion
                // we defintiely don't need ready to operate bit
                return driveState;
            }
            set
            {
                // Masking happens on every write, so the stored state never carries bit 4, bit 7
                // or any bit from 8 up; for example, writing 0x0231 stores 0x0021.
                driveState = value & (Cia402State)FSM_MASK;
                OnPropertyChanged("DriveState");
            }
        }

        /// <summary>
        /// Passes through the axis's unit conversion factors for bindings on this screen.
        /// </summary>
        public UnitConversion.FactorGroup FactorGroup
        {
            get
            {
                return Axis.FactorGroup;
            }
        }

        /// <summary>
        /// Created lazily by ReloadCommand, which also attaches the uploader's handlers at that
        /// moment.
        /// </summary>
        DelegateCommand reloadCommand;

        /// <summary>
        /// A single worker is reused for every reload; it has no handlers until ReloadCommand is
        /// first read.
        /// </summary>
        BackgroundWorker uploader = new BackgroundWorker();

        public MotionTaskViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = UIStrings.viewNameMotionTask;

            // Captures the dispatcher of the constructing thread; the OperatingMode setter
            // compares against its thread to decide whether view selection must be marshalled.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // The monitor must allow progress reports and cancellation, since its loop calls
            // ReportProgress and SetInactive calls CancelAsync; either call throws
            // InvalidOperationException when the matching flag is false.
            internalMonitor = new BackgroundWorker();
            internalMonitor.WorkerReportsProgress = true;
            internalMonitor.DoWork += new DoWorkEventHandler(internalMonitor_DoWork);
            internalMonitor.ProgressChanged += new ProgressChangedEventHandler(internalMonitor_ProgressChanged);
            internalMonitor.WorkerSupportsCancellation = true;

            // Must be assigned before OperatingMode is first set, because the setter calls it.
            selectView = new SelectView(() =>
            {
                CallSelectedView();
            });

            #region Command definitions

            // Control-word values follow CiA 402. SWITCH_ON and DISABLE_OPERATION both map to
            // 0x07, which Dictionary allows because only keys must be unique.
            commandMap = new Dictionary<Cia402Command, UInt16>();

            //this doesn't need anything, we just need to set the locmod task so there
            //is no conflict or collision
            commandMap.Add(Cia402Command.DISABLE_VOLTAGE_COMMAND, 0x00); //shm , dc
            commandMap.Add(Cia402Command.QUICK_STOP_COMMAND, 0x02); //shm, dc
            commandMap.Add(Cia402Command.SHUTDOWN_COMMAND, 0x06); //shm, dc
            commandMap.Add(Cia402Command.SWITCH_ON_COMMAND, 0x07); //not shm, not dc
            commandMap.Add(Cia402Command.DISABLE_OPERATION_COMMAND, 0x07); //shm, dc
            commandMap.Add(Cia402Command.ENABLE_OPERATION_COMMAND, 0x0F); //shm, dc
            commandMap.Add(Cia402Command.FAULT_RESET_COMMAND, 0x0080); //shm, dc

            #endregion

            #region Property initializations
            // Pairs each property name with a drive object name; UpdateSync and
            // UpdateObjectDictionary calls in this class pass the left-hand names, so for example
            // DriveState is paired with statusWord.
            AddProperty("ControlLocal", "controlLocal");
            AddProperty("DriveState", "statusWord");
            AddProperty("Locmod", "locmod");
            AddProperty("OperatingMode", "modesOfOperation");

            #endregion

            #region View Intialization
            // The sensorless, sensorless torque and internal velocity pairs are built for every
            // drive, while the rest depend on the checks below; each view gets its DataContext
            // here once.
            sensorlessView = new SensorlessMode();
            sensorlessViewModel = new SensorlessModeViewModel(Axis);
            sensorlessView.DataContext = sensorlessViewModel;

            sensorlessTorqueView = new SensorlessMode();
            sensorlessTorqueViewModel = new SensorlessTorqueViewModel(Axis);
            sensorlessTorqueView.DataContext = sensorlessTorqueViewModel;


            internalVelocityView = new InternalVelocityView();
            internalVelocityViewModel = new InternalVelocityViewModel(Axis);
            internalVelocityView.DataContext = internalVelocityViewModel;

            // NOTE: This is only supported by DriveMinder2020
            if (Axis.OD.findObject("lm_homing_status") != null)
            {
                homingLinearView = new HomingLinearView();
                homingLinearViewModel = new HomingLinearViewModel(Axis);
                homingLinearView.DataContext = homingLinearViewModel;
            }


            // Most optional pages exist only on GANTRY drives, and within this branch each one is
            // gated by software version or by whether a specific object is present in the object
            // dictionary.
            if (Axis.DriveVersion == DriveVersionEnum.GANTRY)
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

                // The boat modes need software 2.0.2 or later and also the referenceSource object.
                if (Axis.SWVersion >= new SoftwareVersion((UInt16)2, (UInt16)0, (UInt16)2))
                {
                    if (Axis.OD.findObject("referenceSource") != null)
                    {
                        boatVelocityView = new BoatVelocityView();
                        boatVelocityViewModel = new BoatVelocityViewModel(Axis);
                        boatVelocityView.DataContext = boatVelocityViewModel;

                        boatTorqueView = new BoatTorqueView();
                        boatTorqueViewModel = new BoatTorqueViewModel(Axis);
                        boatTorqueView.DataContext = boatTorqueViewModel;
                    }
                }

                if ((Axis.IsDM2020) && (Axis.SWVersion >= new SoftwareVersion((UInt16)2, (UInt16)1, (UInt16)4))) //RC24

                {

                   // The Id reference page is skipped only for version 3.0.0 whose full name
                   // contains rc_ but not dw2020; in that case all three tests are false. Any
                   // other version at or above 2.1.4 on an IsDM2020 axis gets the page.
                   if ( (Axis.SWVersion != new SoftwareVersion((UInt16)3, (UInt16)0, (UInt16)0)) ||
                        (!Axis.SWVersion.CompleteSoftwareName.Contains("rc_")) || //pre-release versions where considered 3.0 and are missing this mode?
                        (Axis.SWVersion.CompleteSoftwareName.Contains("dw2020"))) //issue with reverting branch
                    {
                        idReferenceView = new InternalTorqueView();
                        idReferenceViewModel = new InternalTorqueViewModel(Axis, OperatingModeEnum.IdReferenceMode);
                        idReferenceView.DataContext = idReferenceViewModel;
                    }
                }
                // The energy mode page is built only when Axis.IsDE2020 is true.
                if (Axis.IsDE2020)
                {
                    energyModeView = new EnergyModeView();
                    energyModeViewModel = new EnergyModeViewModel(Axis);
                    energyModeView.DataContext = energyModeViewModel;
                }

                if (Axis.OD.findObject("amp_kp") != null) //if it doesn't have this? capability, it doesn't have Electro magnet either
                {
                    electroMagnetModeView = new ElectroMagnetModeView();
                    electroMagnetModeViewModel = new ElectroMagnetModeViewModel(Axis);
                    electroMagnetModeView.DataContext = electroMagnetModeViewModel;
                }


                // parkingPosition is checked first, so at most one homing pair is built even if
                // both objects exist.
                if (Axis.OD.findObject("parkingPosition") != null)  // DM or DMR
                {
                    homingView = new HomingView();
                    homingViewModel = new HomingViewModel(Axis);
                    homingView.DataContext = homingViewModel;
                }
                else if (Axis.OD.findObject("homingSpeedZero") != null) // DS or AM version
                {
                    homingViewDs402 = new HomingViewDs402();
                    homingViewModelDs402 = new HomingViewModelDs402(Axis);
                    homingViewDs402.DataContext = homingViewModelDs402;
                }

                // Pump pages are built only for these four software configurations.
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


            // WIND_GRID drives get a bus-control page chosen by IsGridPecos, plus Id reference and
            // internal torque pages.
            if (Axis.DriveVersion == DriveVersionEnum.WIND_GRID)
            {
                if (IsGridPecos)
                {
                    busControlView = new BusControlPecosView();
                    busControlViewModel = new BusControlPecosViewModel(Axis);
                    busControlView.DataContext = busControlViewModel;
                } 
                else
                { 
                    busControlView = new BusControlView();
                    busControlViewModel = new BusControlViewModel(Axis);
                    busControlView.DataContext = busControlViewModel;
                }
                idReferenceView = new InternalTorqueView();
                idReferenceViewModel = new InternalTorqueViewModel(Axis, OperatingModeEnum.IdReferenceMode);
                idReferenceView.DataContext = idReferenceViewModel;

                internalTorqueView = new InternalTorqueView();
                internalTorqueViewModel = new InternalTorqueViewModel(Axis, OperatingModeEnum.InternalTorque);
                internalTorqueView.DataContext = internalTorqueViewModel;
            }


            // WIND_GEN drives get the wind generator and Valvoto pages, plus internal torque and
            // Id reference pages.
            if (Axis.DriveVersion == DriveVersionEnum.WIND_GEN)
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

                idReferenceView = new InternalTorqueView();
                idReferenceViewModel = new InternalTorqueViewModel(Axis, OperatingModeEnum.IdReferenceMode);
                idReferenceView.DataContext = idReferenceViewModel;

            }


            //analog angular mode only exists in some versions of DS2020 sw 1.1.1 and higher
            if (Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020)
            {
                if (Axis.SWVersion >= new SoftwareVersion((UInt16)1, (UInt16)1, (UInt16)1))
                {
                    analogAngularModeView = new AnalogAngularModeView();
                    analogAngularModeViewModel = new AnalogAngularModeViewModel(Axis);
                    analogAngularModeView.DataContext = analogAngularModeViewModel;
                }

                // From 3.0.0 on, a DS2020 configuration also gets an Id reference pair, which
                // replaces any pair built earlier in this constructor.
                if (Axis.SWVersion >= new SoftwareVersion((UInt16)3, (UInt16)0, (UInt16)0))
                {
                    idReferenceView = new InternalTorqueView();
                    idReferenceViewModel = new InternalTorqueViewModel(Axis, OperatingModeEnum.IdReferenceMode);
                    idReferenceView.DataContext = idReferenceViewModel;
                }
            }


            // Workaround for Profi/Drive
            // Profi/Drive is not defined in the XDD file
            // But there are unique mappings in DM2020/DM RYYY Versions
            // Not available in DMC/DMR

            var SWConfig = Axis.SWVersion.Configuration;
            // Built whenever profiDriveJogVelocity1 exists, independent of drive version.
            if (Axis.OD.findObject("profiDriveJogVelocity1") != null)
            {
                profiDrivePositionModeView = new ProfiDrivePositionModeView();
                profiDrivePositionModeViewModel = new ProfiDrivePositionModeViewModel(Axis);
                profiDrivePositionModeView.DataContext = profiDrivePositionModeViewModel;
            }

            // The current tuning page depends only on the presence of the bestKp object.
            if (Axis.OD.findObject("bestKp") != null)
            {
                currentTuningView = new CurrentTuningModeView();
                currentTuningViewModel = new CurrentTuningModeViewModel(Axis, OperatingModeEnum.IdReferenceMode);
                currentTuningView.DataContext = currentTuningViewModel;
            }

            #endregion

        }


        /// <summary>
        /// Refreshes this view model's own properties through the base, then only the active mode's
        /// page; hidden pages are left untouched.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            if (ActiveViewModel != null)
            {
                //update current mode only
                ActiveViewModel.RefreshContent();
            }
        }


        /// <summary>
        /// Handlers are attached the first time the getter runs, guarded by reloadCommand being
        /// null, so they are added only once; ReloadExecuted relies on this getter having been read
        /// first.
        /// </summary>
        public override ICommand ReloadCommand
        {
            get
            {
                if (reloadCommand == null)
                {
                    uploader.DoWork += BGupdate;  //monogamous initialization
                    uploader.RunWorkerCompleted += BGupdateAfterRun;

                    reloadCommand = new DelegateCommand(ReloadExecuted, ReloadCanExecute);
                }

                return reloadCommand;
            }
        }

        /// <summary>
        /// Keeps RunWorkerAsync from being called on a busy worker, which would throw
        /// InvalidOperationException.
        /// </summary>
        bool ReloadCanExecute()
        {
            return !uploader.IsBusy;
        }


        protected override void ReloadExecuted()
        {
            uploader.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread and reloads this view model's values first, then the active
        /// page's values.
        /// </summary>
        void BGupdate(Object sender, DoWorkEventArgs e)
        {
            ReloadViewSync();
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }

        /// <summary>
        /// Re-evaluates ReloadCanExecute after the worker finishes, so the reload action becomes
        /// available again.
        /// </summary>
        void BGupdateAfterRun(Object sender, RunWorkerCompletedEventArgs e)
        {
            reloadCommand.RaiseCanExecuteChanged();
        }




        /// <summary>
        /// Parameterless delegate type, so view selection can be passed to Dispatcher.Invoke as a
        /// Delegate.
        /// </summary>
        delegate void SelectView();

        SelectView selectView;


        /// <summary>
        /// Maps operatingMode to its view and view model: it assigns ActiveViewModel, refreshes it,
        /// then assigns ActiveItem. A mode with no case here, or BusControlMode on a drive that is
        /// neither WIND_GRID nor DE2020, leaves the current page in place.
        /// </summary>
        void CallSelectedView()
        {
            try
            {
                // If the chosen view model was not built by the constructor, RefreshContent throws
                // and the catch below swallows it; ActiveViewModel is then left null and
                // ActiveItem keeps the old page.
                switch (operatingMode)
                {
                    case OperatingModeEnum.EnergyMode:
                        {
                            ActiveViewModel = energyModeViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = energyModeView;

                        }
                        break;
                    case OperatingModeEnum.CurrentTuningMode:
                        {
                            ActiveViewModel = currentTuningViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = currentTuningView;
                        }
                        break;
                    case OperatingModeEnum.MagnetMode:
                    case OperatingModeEnum.AnalogVelocity:
                    case OperatingModeEnum.AnalogTorque:
                    case OperatingModeEnum.ProfileVelocity:
                    case OperatingModeEnum.CyclicSyncPosition:
                    case OperatingModeEnum.CyclicSyncVelocity:
                    case OperatingModeEnum.CyclicSyncTorque:
                    case OperatingModeEnum.SmartMotor:
                        {
                            // These modes show an empty page; a new view and view model are
                            // created on each selection rather than cached.
                            EmptyView emptyView = new EmptyView();

                            ActiveViewModel = new EmptyViewModel();

                            emptyView.DataContext = ActiveViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = emptyView;
                        }
                        break;
                    case OperatingModeEnum.SensorlessMode:
                        {
                            ActiveViewModel = sensorlessViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = sensorlessView;
                        }
                        break;
                    case OperatingModeEnum.InternalVelocity:
                        {
                            ActiveViewModel = internalVelocityViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = internalVelocityView;
                        }
                        break;
                    case OperatingModeEnum.InternalTorque:
                        {
                            ActiveViewModel = internalTorqueViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = internalTorqueView;
                        }
                        break;
                    case OperatingModeEnum.IdReferenceMode:
                        {
                            ActiveViewModel = idReferenceViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = idReferenceView;
                        }
                        break;
                    case OperatingModeEnum.GantryMode:
                        {
                            ActiveViewModel = gantryModeViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = gantryModeView;
                        }
                        break;
                    case OperatingModeEnum.BusControlMode:
                        if (Axis.DriveVersion == DriveVersionEnum.WIND_GRID)
                        {
                            ActiveViewModel = busControlViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = busControlView;
                        }
                        else if (Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
                        {
                            EmptyView emptyView = new EmptyView();
                            ActiveViewModel = new EmptyViewModel();
                            emptyView.DataContext = ActiveViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = emptyView;
                        }
                        break;
                    case OperatingModeEnum.WindGenMode:
                        // On GANTRY drives, WindGenMode shows the sensorless torque pair; other
                        // drives use the wind generator pair built for WIND_GEN.
                        if (Axis.DriveVersion == DriveVersionEnum.GANTRY)
                        {
                            //silly but it seems to work for both
                            ActiveViewModel = sensorlessTorqueViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = sensorlessTorqueView;
                        }
                        else
                        {
                            ActiveViewModel = windGenModeViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = windGenModeView;
                        }
                        break;
                    case OperatingModeEnum.WindGenMode2:
                        {
                            ActiveViewModel = windGenMode2ViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = windGenMode2View;
                        }
                        break;
                    case OperatingModeEnum.ValvotoVelocityMode:
                        {
                            ActiveViewModel = valvotoVelocityViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = valvotoVelocityView;
                        }
                        break;
                    case OperatingModeEnum.ValvotoTorqueMode:
                        {
                            ActiveViewModel = valvotoTorqueViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = valvotoTorqueView;
                        }
                        break;
                    case OperatingModeEnum.ProfilePosition:
                        {
                            ActiveViewModel = profilePositionViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = profilePositionView;
                        }
                        break;
                    case OperatingModeEnum.Homing:
                        {
                            // Uses the pair the constructor built: the DS402 one only without parkingPosition.
                            if (homingViewModelDs402 != null) // DS or AM
                            {
                                ActiveViewModel = homingViewModelDs402;
                                ActiveViewModel.RefreshContent();
                                ActiveItem = homingViewDs402;
                            }
                            else // DM or DMR
                            {
                                ActiveViewModel = homingViewModel;
                                ActiveViewModel.RefreshContent();
                                ActiveItem = homingView;
                            }
                        }
                        break;
                    case OperatingModeEnum.BoatVelocityMode:
                        {
                            ActiveViewModel = boatVelocityViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = boatVelocityView;
                        }
                        break;
                    case OperatingModeEnum.BoatTorqueMode:
                        {
                            ActiveViewModel = boatTorqueViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = boatTorqueView;
                        }
                        break;
                    case OperatingModeEnum.HomingLinearMode:
                        {
                            ActiveViewModel = homingLinearViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = homingLinearView;
                        }
                        break;
                    // The hydraulic test and fieldbus modes both use pumpView; the analog mode
                    // below uses pumpAnalogView with the same model.
                    case OperatingModeEnum.HydraulicCtrlModeTest:
                    case OperatingModeEnum.HydraulicCtrlModeFieldBus:
                        {
                            ActiveViewModel = pumpViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = pumpView;
                        }
                        break;
                    case OperatingModeEnum.HydraulicCtrlModeAnalog:
                        {
                            ActiveViewModel = pumpViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = pumpAnalogView;
                        }
                        break;
                    case OperatingModeEnum.ElectroMagnetMode:
                        {
                            ActiveViewModel = electroMagnetModeViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = electroMagnetModeView;
                        }
                        break;
                    case OperatingModeEnum.AnalogAngularMode:
                        {
                            ActiveViewModel = analogAngularModeViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = analogAngularModeView;
                        }
                        break;
                    case OperatingModeEnum.ProfiDrivePositionMode:
                        {
                            ActiveViewModel = profiDrivePositionModeViewModel;
                            ActiveViewModel.RefreshContent();
                            ActiveItem = profiDrivePositionModeView;
                        }
                        break;
                }
            } catch
            {/* if a screen in tab gets open before it has been refresced for the first time 
              * e.g. axis1.screen1 gets open, switch to axis2, switch back to axis1: crash here 
              * because viewmodel not ready */ }
        }



        #region thread updaters


        /// <summary>
        /// Loops until SetInactive requests cancellation, sleeping 1 s per pass, so stopping can
        /// take up to about a second. Polling is skipped while disconnected or while either
        /// bootloader flag is set.
        /// </summary>
        void internalMonitor_DoWork(Object sender, DoWorkEventArgs e)
        {
            while (!internalMonitor.CancellationPending)
            {
                if (connectionManager.IsConnected && !MainWindowViewModel.BootloaderRS232IsActive && !MainWindowViewModel.BootloaderEtherCATIsActive)
                {
                    UpdateSync("DriveState");

                    // In these modes the active page's status is polled as well, and
                    // ReportProgress(0) then passes control to the UI thread to requery command
                    // states.
                    if (operatingMode == OperatingModeEnum.SensorlessMode ||
                        operatingMode == OperatingModeEnum.WindGenMode)
                    {
                        ActiveViewModel.UpdateSync("DriveStatus");
                        internalMonitor.ReportProgress(0);
                    }
                    else if (operatingMode == OperatingModeEnum.HomingLinearMode)
                    {
                        // Necessary because of a drivemanager limitation which stopps reading the points at a constant position
                        ActiveViewModel.UpdateSync("HomingStatus");
                        ActiveViewModel.UpdateSync("StrokeLength");
                        ActiveViewModel.UpdateSync("LeftLimitCiA402");
                        ActiveViewModel.UpdateSync("RightLimitCiA402");
                        internalMonitor.ReportProgress(0);
                    }
                    else if (operatingMode == OperatingModeEnum.CurrentTuningMode)
                    {
                        // Current tuning polls the tuning state, the best gains and the status
                        // word on each pass.
                        ActiveViewModel.UpdateSync("AtmState");
                        ActiveViewModel.UpdateSync("BestKp");
                        ActiveViewModel.UpdateSync("BestKi");
                        ActiveViewModel.UpdateSync("StatusWord");
                        internalMonitor.ReportProgress(0);
                    }
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// When SetActive runs on the UI thread, this handler runs there too;
        /// InvalidateRequerySuggested makes WPF re-query CanExecute, so command buttons follow the
        /// latest polled state.
        /// </summary>
        void internalMonitor_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        /// <summary>
        /// Starts the monitor only if the worker is not already running, so repeated activation
        /// does not start a second loop.
        /// </summary>
        public override void SetActive()
        {
            base.SetActive();
            if (!internalMonitor.IsBusy)
            {
                internalMonitor.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Only requests cancellation; the loop ends at its next check, after the current sleep.
        /// </summary>
        public override void SetInactive()
        {
            if (internalMonitor.IsBusy)
            {
                internalMonitor.CancelAsync();
            }
        }

    }
}
