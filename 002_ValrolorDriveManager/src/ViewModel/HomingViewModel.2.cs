/*
 * Drives a homing run for an axis and shows its progress. The raw status word in _HomingStatus is
 * decoded from bits 10, 12 and 13 into a HomingStatus value, and a parking position of -1 becomes
 * a localized "none" text. SendCommand, allowed in Local or Local_SC mode with a homing method
 * chosen, resets the status and starts a BackgroundWorker. The worker sets bit 4 of ControlLocal
 * and polls statusWord and parkingPosition every 10 ms until the state is HOMING_COMPLETED or
 * ERROR. Its completion clears bit 4, refreshes the content and asks WPF to query command state
 * again.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Timers;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Modello della visualizzazione Homing
    /// </summary>
    class HomingViewModel : AbstractViewModel
    {
        // ViewModel da visualizzare attualmente
        private AbstractViewModel activeViewModel;
        /// <summary>
        /// ViewModel da visualizzare nell'interfaccia
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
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
            set { 
                activeItem = value;
                OnPropertyChanged("ActiveItem");
            }
        }

        // metodo homing
        private HomingMethodEnum homingMethod;
        public HomingMethodEnum HomingMethod
        {
            get {return homingMethod;}
            set {
                // Only a real change is passed to UpdateObjectDictionary and notified; assigning
                // the same method again is ignored.
                if (homingMethod != value)
                {
                    homingMethod = value;
                    UpdateObjectDictionary("HomingMethod", value);
                    OnPropertyChanged("HomingMethod");
                }
            }
        }

        // stato word
        private ushort _homingStatus;
        public ushort _HomingStatus
        {
            get { return _homingStatus; }
            set
            {
                _homingStatus = value;
                // Decoding table: with bit 10 set, bits 12 and 13 give COMPLETED for 12 only,
                // ERROR for 13 only, UNKNOWN for both and DISABLED for neither. With bit 10 clear,
                // bit 12 gives UNKNOWN, else bit 13 gives ERROR, else START_HOMING. For example
                // 0x1400 has bits 10 and 12 set and gives HOMING_COMPLETED.
                if (((_homingStatus >> 10) & 0x01) == 1)
                {
                    if (((_homingStatus >> 12) & 0x01) == 1)
                    {
                        if (((_homingStatus >> 13) & 0x01) == 1)
                            HomingStatus = HomingStatusEnum.UNKNOWN;
                        else
                            HomingStatus = HomingStatusEnum.HOMING_COMPLETED;
                    }
                    else
                    {
                        if (((_homingStatus >> 13) & 0x01) == 1)
                            HomingStatus = HomingStatusEnum.ERROR;
                        else
                            HomingStatus = HomingStatusEnum.DISABLED;
                    }
                }
                else
                {
                    if (((_homingStatus >> 12) & 0x01) == 1)
                    {
                        HomingStatus = HomingStatusEnum.UNKNOWN;
                    }
                    else
                    {
                        if (((_homingStatus >> 13) & 0x01) == 1)
                            HomingStatus = HomingStatusEnum.ERROR;
                        else
                            HomingStatus = HomingStatusEnum.START_HOMING;
                    }
                }
                OnPropertyChanged("_HomingStatus");
            }
        }
        // homingStatus 
        private HomingStatusEnum homingStatus;
        public HomingStatusEnum HomingStatus
        {
            get { return homingStatus; }
            set
            {
                // Stored and notified with no change check, so every decoded status word raises a
                // notification.
                homingStatus = value;
                OnPropertyChanged("HomingStatus");
            }
        }

        // controlLocal          word 
        private ushort controlLocal;
        public ushort ControlLocal
        {
            get { return controlLocal; }
            set
            {
                controlLocal = value;
                UpdateObjectDictionary("ControlLocal", controlLocal);
                OnPropertyChanged("ControlLocal");
            }
        }
        // parkingPosition int 
        private string strParkingPosition;
        public string StrParkingPosition
        {
            get { return strParkingPosition; }
            set
            {
                strParkingPosition = value;
                OnPropertyChanged("StrParkingPosition");
            }
        }
        private int parkingPosition;
        public int ParkingPosition
        {
            get { return parkingPosition; }
            set
            {
                parkingPosition = value;
                // -1 shows a text instead of a number. Only a UI culture whose name is exactly
                // "en" gives "None"; any other name, "en-US" included, gives "Nessuna".
                if (parkingPosition == -1)
                {
                    if (String.Compare(Thread.CurrentThread.CurrentUICulture.ToString(), "en") == 0)
                    {
                        StrParkingPosition = "None";
                    }
                    else
                    {
                        StrParkingPosition = "Nessuna";
                    }
                }
                else
                {
                    StrParkingPosition = Convert.ToString(parkingPosition);
                }
                OnPropertyChanged("ParkingPosition");
            }
        }

        /// <summary>
        /// ViewModel per la gestione del parametri di Homing
        /// </summary>
        public HomingViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Homing";

            // Stato di homing
            AddProperty("_HomingStatus", "statusWord");
            AddProperty("ControlLocal", "controlLocal");
            AddProperty("Locmod", "locmod");

            AddProperty("HomingMethod", "homingMethod");

            AddProperty("ParkingPosition", "parkingPosition");

            // bwHoming is created by its field initializer, which runs before this constructor
            // body, so the handlers can be attached here.
            bwHoming.WorkerReportsProgress = true;
            bwHoming.DoWork += new DoWorkEventHandler(bwHoming_DoWork);
            bwHoming.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwHoming_RunWorkerCompleted);
            bwHoming.ProgressChanged += new ProgressChangedEventHandler(bwHoming_ProgressChanged);

        }
        private BackgroundWorker bwHoming = new BackgroundWorker();

        private void bwHoming_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressChanged is raised through the worker's synchronization context, so when the
            // run starts from the UI thread these notifications reach it there.
            OnPropertyChanged("HomingStatus");
            OnPropertyChanged("ParkingPosition");
        }

        private void bwHoming_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after the loop ends or after DoWork throws, so bit 4 of ControlLocal is cleared
            // in both cases before the refresh.
            ControlLocal &= unchecked((ushort)~(0x01 << 4));
            RefreshContent();
            // Makes SendCommand's CanExecute run again now that IsBusy is false.
            CommandManager.InvalidateRequerySuggested();
        }

        private void bwHoming_DoWork(object sender, DoWorkEventArgs e)
        {
            // mi assicuro che la tensione sia abilitata
            ControlLocal |= (0x01 << 4);
            // Exits only on HOMING_COMPLETED or ERROR; SendExecuted sets UNKNOWN first so that a
            // result left from an earlier run does not end the loop at once.
            while (HomingStatus != HomingStatusEnum.HOMING_COMPLETED && HomingStatus != HomingStatusEnum.ERROR)
            {
                // Each pass rereads both values through dataService.ReadUpdated and assigns them
                // only when they differ, so the decoding and text updates run only on change.
                ushort tempHomingStatus=(ushort)dataService.ReadUpdated("statusWord");
                int tempParkPos = (int)dataService.ReadUpdated("parkingPosition");
                if (tempHomingStatus!=_HomingStatus)
                    _HomingStatus = tempHomingStatus;
                if(tempParkPos!=ParkingPosition)
                    ParkingPosition = tempParkPos;
                bwHoming.ReportProgress(1);
                // Sets the polling period to 10 ms for the status and parking-position reads.
                Thread.Sleep(10);
            }
        }

        private ICommand sendCommand;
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

        private Boolean SendCanExecute()
        {
            // All three must hold: Local or Local_SC mode, no run in progress, and a homing method
            // other than NONE. The IsBusy check also stops RunWorkerAsync from being called twice.
            if(workingMode.Equals(WorkingModeEnum.Local) || workingMode.Equals(WorkingModeEnum.Local_SC))
                if (!bwHoming.IsBusy)
                    if (HomingMethod != HomingMethodEnum.NONE)
                        return true;
            return false;
        }
        private WorkingModeEnum workingMode;
        public WorkingModeEnum WorkingMode
        {
            get { return workingMode; }
            set
            {
                workingMode = value;
                if (writeEnabled)
                {
                    // Keeps bit 4 of locmod and puts the mode in the low nibble. For example
                    // locmod 0x13 with mode 2 gives 0x12, so the mode must stay within 0 to 15.
                    Locmod = (SByte)((locmod & VOLTAGE_ENABLE_MASK) + (Int32)workingMode);
                }
                OnPropertyChanged("WorkingMode");
            }
        }
        private const Int32 LOCMOD_MASK = 0x0F;
        private const Int32 VOLTAGE_ENABLE_MASK = 0x10;
        private SByte locmod;
        public SByte Locmod
        {
            get { return locmod; }
            set
            {
                locmod = value;
                UpdateObjectDictionary("Locmod", locmod);
                // Sets workingMode from the low nibble directly, without running the WorkingMode
                // setter, so a locmod read never triggers a write back.
                workingMode = (WorkingModeEnum)(locmod & LOCMOD_MASK);
                OnPropertyChanged("WorkingMode");
            }
        }

        private void SendExecuted()
        {
            // The backing field is cleared without running the decoder, and HomingStatus is set to
            // UNKNOWN so the worker loop does not stop at once on an old final state.
            _homingStatus = 0;
            HomingStatus = HomingStatusEnum.UNKNOWN;
            bwHoming.RunWorkerAsync();
        }


        public override void RefreshContent()
        {
            // Base content refreshes first, then a child if one is set.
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
    }
}
