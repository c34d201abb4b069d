/*
 * Backs the homing screen: properties are bound to drive parameters, and SendCommand starts a
 * BackgroundWorker. The worker sets bit 4 of controlLocal and then polls statusWord and
 * parkingPosition every 10 ms. Each new status word is decoded from bits 10, 12 and 13 into a
 * HomingStatusEnum, and polling stops on HOMING_COMPLETED or ERROR. Progress reports raise the
 * status and parking-position notifications on the thread that started the worker. Completion
 * clears bit 4, refreshes, and re-queries commands. WorkingMode and Locmod share one byte, with
 * the mode in the low four bits and bit 4 kept.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using System;
using System.ComponentModel;
using System.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View Model used for Homing
    /// </summary>
    class HomingViewModel : AbstractViewModel
    {
        #region Private variables

        private AbstractViewModel activeViewModel;

        /// <summary>
        /// One worker per view model. SendCanExecute disables the command while it is busy, as
        /// RunWorkerAsync cannot be called again until it finishes.
        /// </summary>
        private BackgroundWorker bwHoming = new BackgroundWorker();

        /// <summary>
        /// View Active Item
        /// </summary>
        private System.Windows.Controls.Control activeItem;

        /// <summary>
        /// Zero counts as no method selected, and SendCanExecute stays false until it is non-zero.
        /// </summary>
        private HomingMethodEnum homingMethod;

        /// <summary>
        /// Raw status word as last read. Its decoded form lives in homingStatus.
        /// </summary>
        private UInt16 _homingStatus;

        private HomingStatusEnum homingStatus;

        private UInt16 controlLocal;

        // Home Preset Value
        private String strParkingPosition;

        /// <summary>
        /// Numeric parking position. -1 is shown as text rather than as a number.
        /// </summary>
        private int parkingPosition;

        /// <summary>
        /// The low four bits of locmod carry the working mode.
        /// </summary>
        private const int LOCMOD_MASK = 0xF;
        /// <summary>
        /// Bit 4, kept in locmod when the mode changes and toggled in controlLocal around a homing
        /// run.
        /// </summary>
        private const int VOLTAGE_ENABLE_MASK = 0x10;

        private WorkingModeEnum workingMode;
        private sbyte locmod;
        #endregion


        #region Public Properties

        /// <summary>
        /// ViewModel Active Item
        /// </summary>
        public AbstractViewModel ActiveViewModel
        {
            get { return activeViewModel; }
            set
            {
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
        /// Requested Method
        /// </summary>
        public HomingMethodEnum HomingMethod
        {
            get { return homingMethod; }
            set
            {
                // Unlike most setters here, an unchanged value is neither written nor notified.
                if (homingMethod != value)
                {
                    homingMethod = value;

                    // Update Dictionary
                    this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value);

                    this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        /// <summary>
        /// Actual Status of Homing
        /// </summary>
        public UInt16 _HomingStatus
        {
            get
            {
                return _homingStatus;
            }
            set
            {
                _homingStatus = value;

                // Decoding uses bits 10, 12 and 13. With bit 10 set: HOMING_COMPLETED when only
                // bit 12 is also set, ERROR when only bit 13 is, DISABLED when neither is, and
                // UNKNOWN when both are.
                // With bit 10 clear: UNKNOWN when bit 12 is set, ERROR when only bit 13 is,
                // and START_HOMING when neither is. For example, 0x1400 gives HOMING_COMPLETED,
                // 0x2000 gives ERROR, and 0x0000 gives START_HOMING.
                if (((_homingStatus >> 10) & 0x1) == 1) /* Homing Status Register 0x0400 */
                {
                    if (((_homingStatus >> 12) & 0x1) == 1) /* Homing Status Register 0x1000 */
                    {
                        // HOMING_COMPLETED
                        if (((_homingStatus >> 13) & 0x1) == 1) /* Homing Status Register 0x2000 */
                        {
                            HomingStatus = HomingStatusEnum.UNKNOWN;
                        }
                        else
                        {
                            HomingStatus = HomingStatusEnum.HOMING_COMPLETED;
                        }
                    }
                    else
                    {
                        if (((_homingStatus >> 13) & 0x1) == 1) /* Homing Status Register 0x2000 */
                        {
                            HomingStatus = HomingStatusEnum.ERROR;
                        }
                        else
                        {
                            // DISABLED
                            HomingStatus = HomingStatusEnum.DISABLED;
                        }

                    }

                }
                else
                {
                    if (((_homingStatus >> 12) & 0x1) == 1) /* Homing Status Register 0x1000 */
                    {
                        // HOMING_ON_GOING
                        HomingStatus = HomingStatusEnum.UNKNOWN;
                    }
                    else
                    {

                        if (((_homingStatus >> 13) & 0x1) == 1) /* Homing Status Register 0x2000 */
                        {
                            HomingStatus = HomingStatusEnum.ERROR;
                        }
                        else
                        {
                            // START_HOMING
                            HomingStatus = HomingStatusEnum.START_HOMING;
                        }

                    }
                }

                // Only the raw word is notified here. HomingStatus raises its own notification
                // when assigned through the property.
                this.OnPropertyChanged("_HomingStatus");
            }
        }

        public HomingStatusEnum HomingStatus
        {
            get
            {
                return homingStatus;
            }
            set
            {
                homingStatus = value;
                this.OnPropertyChanged("HomingStatus");
            }
        }


        public UInt16 ControlLocal
        {
            get { return controlLocal; }
            set
            {
                controlLocal = value;
                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), controlLocal);
                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        public String StrParkingPosition
        {
            get { return strParkingPosition; }
            set
            {
                strParkingPosition = value;
                this.OnPropertyChanged("StrParkingPosition");
            }
        }

        public int ParkingPosition
        {
            get { return parkingPosition; }
            set
            {
                parkingPosition = value;
                if (parkingPosition == -1)
                {
                    // Compares the UI culture's language code with en, so any English culture,
                    // including a regional one, gives None. Every other language gives the other text.
                    if (String.Compare(System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "en") == 0)
                    {//ENGLISH
                        StrParkingPosition = "None";
                    }
                    else
                    {//ITALY
                        StrParkingPosition = "Nessuna";
                    }
                }
                else
                {
                    // Any other value is shown as its decimal number.
                    StrParkingPosition = Convert.ToString(parkingPosition);
                }

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));


            }
        }

        /// <summary>
        /// Axis Working Mode
        /// </summary>
        public WorkingModeEnum WorkingMode
        {
            get { return workingMode; }
            set
            {
                workingMode = value;

                // The combined byte is sent only when writes are enabled. Otherwise the mode is
                // just stored and shown.
                if (this.writeEnabled == true)
                {
                    // Keeps bit 4 of the current locmod and replaces the mode bits with the new
                    // mode's value.
                    this.Locmod = (sbyte)((this.locmod & VOLTAGE_ENABLE_MASK) + (int)workingMode);
                }

                this.OnPropertyChanged(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Axis Working Mode in protocol format (NO SET FORCE MODE CAN BE SET)
        /// </summary>
        public sbyte Locmod
        {
            get { return locmod; }
            set
            {
                locmod = value;

                this.UpdateObjectDictionary(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value);

                // The mode is taken from the low four bits of whatever was written. Setting the
                // field directly keeps the WorkingMode setter from writing back.
                workingMode = (WorkingModeEnum)(this.locmod & LOCMOD_MASK);
                this.OnPropertyChanged("WorkingMode");
            }
        }

        private System.Windows.Input.ICommand sendCommand;

        public System.Windows.Input.ICommand SendCommand
        {
            get
            {
                if (sendCommand == null)
                {
                    sendCommand = new DelegateCommand(SendExecuted,
                                                           SendCanExecute);
                }
                return sendCommand;
            }
        }

        private Boolean SendCanExecute()
        {
            // Homing can start only in Local or Local_SC mode, with no run in progress and a
            // non-zero method.
            return (workingMode.Equals(WorkingModeEnum.Local) || workingMode.Equals(WorkingModeEnum.Local_SC)) && !bwHoming.IsBusy && (uint)HomingMethod != 0;

        }

        private void SendExecuted()
        {
            // Returns at once. The polling runs on a thread-pool thread in bwHoming_DoWork. The
            // status of an earlier run is cleared first, so the loop waits for this run's result.
            _homingStatus = 0;
            HomingStatus = HomingStatusEnum.UNKNOWN;
            bwHoming.RunWorkerAsync();
        }
        #endregion

        #region Constructor and internal methods

        public HomingViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Homing";

            this.AddProperty("_HomingStatus", "statusWord");
            this.AddProperty("ControlLocal", "controlLocal");
            this.AddProperty("Locmod", "locmod");
            this.AddProperty("HomingMethod", "homingMethod");
            this.AddProperty("ParkingPosition", "parkingPosition");

            // Needed for ReportProgress in the polling loop, which throws when reporting is not
            // enabled.
            bwHoming.WorkerReportsProgress = true;
            bwHoming.DoWork += new DoWorkEventHandler(bwHoming_DoWork);
            bwHoming.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwHoming_RunWorkerCompleted);
            bwHoming.ProgressChanged += new ProgressChangedEventHandler(bwHoming_ProgressChanged);
        }

        private void bwHoming_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the thread that started the worker, so bindings pick up the values the loop
            // stored.
            this.OnPropertyChanged("HomingStatus");
            this.OnPropertyChanged("ParkingPosition");


        }
        private void bwHoming_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clears bit 4 (0xFFEF keeps every other bit) and writes controlLocal when polling
            // ends. This also runs if DoWork threw.
            this.ControlLocal &= 0xFFEF;


            RefreshContent();
            if (e.Error != null)
            {
                System.Windows.MessageBox.Show(e.Error.Message);
            }
            // Makes WPF re-query SendCanExecute, which can turn true again now that the worker is
            // no longer busy.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }


        private void bwHoming_DoWork(object sender, DoWorkEventArgs e)
        {
            // Written from the worker thread through the ControlLocal setter before the first
            // read.
            this.ControlLocal |= VOLTAGE_ENABLE_MASK;

            // Loops until the decoded status becomes HOMING_COMPLETED or ERROR.
            while (HomingStatus != HomingStatusEnum.HOMING_COMPLETED && HomingStatus != HomingStatusEnum.ERROR)

            {

                // Read statusWord
                UInt16 tempStatusWord = (UInt16)this.dataService.ReadUpdated("statusWord");

                // Read Parking Position
                int tempParkingPosition = (int)this.dataService.ReadUpdated("parkingPosition");

                // Assigns only on change, so decoding and its notifications run once per new
                // status word.
                if (tempStatusWord != this._HomingStatus)
                {
                    _HomingStatus = tempStatusWord;
                }
                if (tempParkingPosition != parkingPosition)
                {
                    ParkingPosition = tempParkingPosition;
                }


                // The percentage argument is ignored by bwHoming_ProgressChanged. The call only
                // triggers the notifications on the starting thread.
                bwHoming.ReportProgress(1);
                // Waits 10 ms between reads of the two parameters.
                Thread.Sleep(10);
            }

        }

    
        #endregion

        #region Commands
        

        public override void RefreshContent()
        {
            base.RefreshContent();

            // Refresh Inner ViewModels
            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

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
