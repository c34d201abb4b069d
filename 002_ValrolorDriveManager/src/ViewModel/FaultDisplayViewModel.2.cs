/*
 * Presents the fault state of one drive axis, read through the axis object dictionary and a
 * communication node. The constructor builds the fixed list of possible faults from
 * fault-description entries in the axis's basic object list, and registers the simple properties
 * with object names. Each upload pass reads the fault status words to rebuild the active faults,
 * then reads one of two fault-history layouts. A pass runs either through the uploader worker,
 * from the reload command, or directly from the internalMonitor polling loop, which runs between
 * SetActive and SetInactive. Both paths replace the activeFaults and faultsHistory lists and raise
 * change notifications for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using System.ComponentModel;
using System.Windows;
using Valrolor.IO.CANopen;
using Valrolor.DriveManager.View.FaultConfig;
using Xceed.Wpf.Toolkit;
using Valrolor.IO;

namespace Valrolor.DriveManager.ViewModel
{
    internal class FaultDisplayViewModel : AbstractViewModel
    {
        /// <summary>
        /// Used only to upload the slave serial number from the entry selected by ID.
        /// </summary>
        private CommunicationNode node;
        private int ID;
        /// <summary>
        /// Polling worker started by SetActive and cancelled by SetInactive; it checks cancellation
        /// only while sleeping between passes.
        /// </summary>
        private BackgroundWorker internalMonitor;

        #region Model
        private UInt32 workingTime;
        private string swRelease;
        private string deviceName;
        private UInt32 serialNumber;
        private UInt32 serialNumber_Slave;
        /// <summary>
        /// Set from the FAULT_CODES_MAX entry while parsing; if several codes are listed there, the
        /// last parsed value wins.
        /// </summary>
        private int maxFaultNumber;
       
        /// <summary>
        /// Filled once in the constructor and never rebuilt; its order is the order in which codes
        /// were parsed, which the numeric history lookup relies on.
        /// </summary>
        private List<Fault> faults;
        /// <summary>
        /// Not created in the constructor, so ActiveFaults returns null until the first upload pass
        /// has run.
        /// </summary>
        private List<FaultLog> activeFaults;
        private List<FaultLog> faultsHistory;
        #endregion

        public UInt32 WorkingTime
        {
            get
            {
                return workingTime;
            }
            set
            {
                workingTime = value;
                OnPropertyChanged("WorkingTime");
            }
        }

        public string SwRelease
        {
            get
            {
                return swRelease;
            }
            set
            {
                swRelease = value;
                OnPropertyChanged("SwRelease");
            }
        }

        public string DeviceName
        {
            get
            {
                return deviceName;
            }
            set
            {
                deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        public UInt32 SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }

        public UInt32 SerialNumber_Slave
        {
            get
            {
                return serialNumber_Slave;
            }
            set
            {
                serialNumber_Slave = value;
                OnPropertyChanged("SerialNumber_Slave");
            }
        }

        /// <summary>
        /// Retrieves a list of faults that could occur on the actual axis.
        /// </summary>
        public List<Fault> FaultList
        {
            get
            {
                return this.faults;
            }
        }

        /// <summary>
        /// Retrieves a list of faultlogs for all faults activated.
        /// </summary>
        public List<FaultLog> ActiveFaults
        {
            get
            {
                return this.activeFaults;
            }
        }

        /// <summary>
        /// Retrieves a list of faultlogs for the fault history of the drive.
        /// </summary>
        public List<FaultLog> FaultHistory
        {
            get
            {
                return this.faultsHistory;
            }
        }


        private bool isParkingCapable;
        /// <summary>
        /// True, if the current axis supports parking capable faults. False otherwise.
        /// </summary>
        public bool IsParkingCapable
        {
            get
            {
                return isParkingCapable;
            }
            set
            {
                isParkingCapable = value;
                OnPropertyChanged("IsParkingCapable");
            }
        }

        private bool isSlaveAxis;
        /// <summary>
        /// True, if the current axis is a slave axis. False otherwise.
        /// </summary>
        public bool IsSlaveAxis
        {
            get
            {
                return isSlaveAxis;
            }
            set
            {
                isSlaveAxis = value;
                OnPropertyChanged("IsSlaveAxis");
            }
        }
        /// <summary>
        /// Uploads "ideobj[3]" from the entry at node[ID]; only a handler result of 0 counts as
        /// success, and a missing object or a failed upload leaves SerialNumber_Slave unchanged.
        /// </summary>
        private void SetSlaveField()
        {
            ODEntry odObj = node[ID].OD.findObject("ideobj[3]");
            if (odObj != null && node.Handler.SDOUpload(odObj) == 0)
            {
                SerialNumber_Slave = (UInt32)odObj.getValue();

            }
        }

        #region Commands

        private DelegateCommand reloadCommand;
        private BackgroundWorker uploader = new BackgroundWorker();
        /// <summary>
        /// Percentage shown by the progress bar; written from the ProgressChanged handler.
        /// </summary>
        private int faultProgress = 0;
        #endregion

        /// <summary>
        /// Builds one Fault per nonzero code found in the fault-description block, and prepares the
        /// polling worker without starting it.
        /// </summary>
        public FaultDisplayViewModel(DriveAxis axis, CommunicationNode node, int ID) : base(axis)
        {
            this.node = node;
            this.ID = ID;
            ViewModelName = UIStrings.viewNameFaultDisplay;
            faults = new List<Fault>();
            faultsHistory = new List<FaultLog>();

            
            // Registers each property with an object name for the base class's reload and refresh
            // handling.
            AddProperty("WorkingTime", "oprtim[0]");
            AddProperty("SwRelease", "mansfwver");
            AddProperty("DeviceName", "mandevnam");

            // On these configurations the serial number is uploaded from node[ID] into
            // SerialNumber_Slave; on the others SerialNumber is registered like the properties
            // above.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE ||
                axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE ||
                axis.SWVersion.Configuration == SoftwareConfiguration.GEN_DAS || 
                axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE)
            {
                SetSlaveField();
                IsSlaveAxis = true;
            }
            else
            {
                AddProperty("SerialNumber", "ideobj[3]");
                IsSlaveAxis = false;
            }

            // Created here but started only in SetActive, so constructing a view model for a
            // dialog does not start polling.
            internalMonitor = new BackgroundWorker();
            internalMonitor.DoWork += new DoWorkEventHandler(internalMonitor_DoWork);
            internalMonitor.WorkerSupportsCancellation = true;

            // Only ever set to true here; when the object is missing the flag keeps its default of
            // false.
            if (axis.OD.findObject("parkingPosition") != null)
            {
                IsParkingCapable = true;
            }

            // Running label number shared by all codes. It is incremented only when a Fault is
            // added, so the labels stay consecutive (F1, F2, ...) even when zero codes are
            // skipped.
            int count = 0;
            foreach (Parser.BasicObject o in axis.BasicOL)
            {
                if (o.getBlock().Equals("DM2020_FaultDescription"))
                {
                    // The default value holds a comma-separated list of codes; for example "4,5,6"
                    // produces three faults from this one entry.
                    string[] indizes = o.getDefaultValue().Split(',');
                    byte faultCode = 0;
                    for (int n = 0; n < indizes.Length; n++)
                    {
                        // A failed parse, including any value above 255, leaves faultCode at 0.
                        // Such a code is skipped below, except under FAULT_CODES_MAX, where 0 is
                        // stored.
                        Byte.TryParse(indizes[n], out faultCode);
                        if (o.Name.Equals("FAULT_CODES_MAX"))
                        {
                            maxFaultNumber = faultCode;
                        }
                        else
                        {
                            if (faultCode == 0)
                                continue;

                            #region the ODEntries
                            ODEntry areaAccessEntry = null;
                            ODEntry faultSourceEntry = null;
                            ODEntry resetEntry = null;

                            areaAccessEntry = axis.OD.findObject("faurea[" + faultCode + "]");

                            // Codes are packed 32 per status word: for example, code 37 gives
                            // dIndex 1 and dOffset 5, so bit 5 of "fausts[1]" and "faustsret[1]".
                            uint dIndex = faultCode / 32u;
                            int dOffset = faultCode % 32;

                            faultSourceEntry = axis.OD.findObject("fausts[" + dIndex + "]");

                            resetEntry = axis.OD.findObject("faustsret[" + dIndex + "]");
                            #endregion

                            string faultdescription = o.getDescription();

                            //DM2020 doesn't have Fault_Description for each Fault-Code, a group with 3 fault codes has one description, so split it.
                            if (o.getDescription().Split(',').Count() > n)
                            {
                                // The description is split the same way as the codes, so the nth
                                // piece belongs to the nth code. With codes "4,5,6" and
                                // description "A, B, C", code 5 gets " B". If there are fewer
                                // pieces than codes, the whole description is kept.
                                faultdescription = o.getDescription().Split(',')[n];
                            }

                            // Removes a single leading space only, which is the space left after a
                            // comma in the split above.
                            if (faultdescription.StartsWith(" "))
                                faultdescription = faultdescription.Remove(0, 1);

                            //DM2020 is also has a special case, Fault_Text for CANC_OVERLD has %d included in fault text.
                            if (faultdescription.Contains("%d"))
                                faultdescription = faultdescription.Replace("%d", n.ToString());
                                

                            sbyte faultvalue = (sbyte)areaAccessEntry.getValue();
                            uint faustsvalue = (uint)faultSourceEntry.getValue();
                            uint faustsretvalue = (uint)faultSourceEntry.getValue();

                            // The Fault receives only the axis and the code; its status index and
                            // offset, used in the upload pass, come from the Fault itself.
                            Fault f = new Fault(axis, faultCode);
                            f.FaultDescription = faultdescription;
                            f.AnalogicFault = "F" + (++count).ToString();
                            this.faults.Add(f);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Refreshes every fault, then uploads the slave serial number again. This upload runs on
        /// non-slave axes too and changes the value only when the upload succeeds.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();

            foreach (Fault f in this.FaultList)
            {
                f.RefreshContent();
            }
            OnPropertyChanged("FaultList");
            SetSlaveField();
        }

        /// <summary>
        /// Synchronous reload of the registered properties and of every fault; the dialog commands
        /// call this on a new instance before showing it.
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();

            foreach (Fault f in this.FaultList)
            {
                f.ReloadViewSync();
            }
            OnPropertyChanged("FaultList");
        }

        /// <summary>
        /// The worker handlers are attached inside the null check, so they are attached only once,
        /// on the first access of this property.
        /// </summary>
        public override ICommand ReloadCommand
        {
            get
            {
                if (this.reloadCommand == null)
                {
                    uploader.WorkerReportsProgress = true;
                    uploader.DoWork += new DoWorkEventHandler(uploader_DoWork);
                    uploader.ProgressChanged += new ProgressChangedEventHandler(
                        uploader_ProgressChanged);
                    uploader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                        uploader_RunWorkerCompleted);

                    this.reloadCommand = new DelegateCommand(this.ReloadExecuted, this.ReloadCanExecute);
                }
                return this.reloadCommand;
            }
        }

        private void uploader_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            // Runs after the worker finishes, when IsBusy is false again, so the command
            // re-enables.
            reloadCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Runs either on the uploader thread or on the polling thread with both arguments null; a
        /// null e suppresses progress reports. When the connection is offline it returns at once
        /// and leaves the previous lists in place.
        /// </summary>
        private void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            if (connectionManager.Connection != null && connectionManager.Connection.IsOffLine)
                return;

            base.ReloadViewSync();
           
            // A new list is assigned on every pass rather than clearing the old one, so a reader
            // holding the previous reference keeps its contents.
            this.activeFaults = new List<FaultLog>();

            float progress = 1.0f;
            // Word 0 is read before the loop. Later, the status word is read again only when a
            // fault sits at offset 0, the start of a new word, and the faults that follow reuse
            // it, giving one read per 32-bit word.
            UInt32 fausts = (UInt32)bo.ReadUpdated("fausts[0]");
            foreach (Fault f in this.FaultList)
            {

                // progress starts at 1 and is incremented before use, so the first fault reports
                // floor(2/85*100) = 2 and the second reports floor(3/85*100) = 3; Max keeps the
                // value at least 1.
                int percent = (int)Math.Max(1, Math.Floor(++progress / 85.0 * 100.0));
                if (e != null)
                    uploader.ReportProgress(percent);

                if (f.fausts_offset == 0)
                {
                    fausts = (UInt32)bo.ReadUpdated("fausts[" + f.fausts_index + "]");
                }
                f.Fausts = fausts;

                // Fault.State is evaluated after Fausts has been assigned; only faults in the
                // FAULT state are listed as active.
                if (f.State == FaultState.FAULT)
                {
                    this.activeFaults.Add(new FaultLog
                    {
                        Fault = f.FaultDescription
                    });
                }
            }
            OnPropertyChanged("ActiveFaults");

            // Fault History
            this.faultsHistory = new List<FaultLog>();

            // Two history layouts are supported. Indexed value and time objects are used when both
            // exist; otherwise each slot is selected by writing "fauhis" and its text is read from
            // "faudsc".
            if (Axis.OD.findObject("fauval[0]") != null && Axis.OD.findObject("fautim[0]") != null)
            {
                // Eight slots are read; a value of 0 marks an empty slot, which is skipped.
                for (int i = 0; i < 8; i++)
                {
                    byte faultValue = (byte)bo.ReadUpdated("fauval[" + i + "]");
                    if (faultValue != 0)
                    {
                        UInt32 faultDateTime = (UInt32)bo.ReadUpdated("fautim[" + i + "]");
                        string faultName = "Unknown Fault";
                        // The stored value is a 1-based position in FaultList: 3 maps to
                        // FaultList[2]. Values beyond the list length keep the "Unknown Fault"
                        // text.
                        if (faultValue <= FaultList.Count)
                            faultName = FaultList[faultValue - 1].FaultDescription;
                        string faultNumber = (i + 1).ToString() + "/8";

                        this.faultsHistory.Add(new FaultLog
                        {
                            Fault = faultName,
                            FaultNumber = faultNumber,
                            TimeStamp = faultDateTime
                        });
                    }
                }
            }
            else
            {
                for (byte i = 0; i < 8; i++)
                {
                    // The slot index must be written before "faudsc" is read, because the text
                    // returned belongs to the slot last selected.
                    bo.SilentWrite("fauhis", i);
                    string faudsc = (string)bo.ReadUpdated("faudsc");

                    string faultNumber = string.Empty;
                    string faultName = string.Empty;
                    UInt32 faultDateTime = 0;

                    // Parsed by fixed positions: the first three characters are the number, the
                    // time runs from index 5 up to "min", and the name starts four characters
                    // after "min". For "1/8 @42 min X" this gives "1/8", 42 and "X"; a failed time
                    // parse leaves 0.
                    if (faudsc.Contains<char>('@') && faudsc.Contains("min"))
                    {
                        faultNumber = faudsc.Substring(0, 3);
                        int indx = faudsc.IndexOf("min");
                        UInt32.TryParse(faudsc.Substring(5, indx - 5), out faultDateTime);
                        faultName = faudsc.Substring(indx + 4);
                    }
                    else
                    {
                        faultName = faudsc;
                    }

                    // Empty history slots are reported with this text and are left out.
                    if (faultName.StartsWith("no_fault"))
                        continue;


                    // The device text may be only the start of a description, so it is replaced by
                    // the first fault description that begins with it.
                    foreach (Fault f in FaultList)
                    {
                        if (f.FaultDescription.StartsWith(faultName))
                        {
                            faultName = f.FaultDescription;
                            break;
                        }
                    }

                    this.faultsHistory.Add(new FaultLog
                    {
                        Fault = faultName,
                        FaultNumber = faultNumber,
                        TimeStamp = faultDateTime
                    });
                }
            }

            // Only the worker path reports completion; the polling path passes a null e.
            if (e != null)
                uploader.ReportProgress(100);

            OnPropertyChanged("FaultHistory");

            OnPropertyChanged("FaultList");
        }

        /// <summary>
        /// Runs on the thread that started the worker. For other interface types the value is
        /// forced to 0, which hides the bar through IsFaultProgressVisible.
        /// </summary>
        private void uploader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (connectionManager.Type == InterfaceType.xCAN)//Feature is only available for CAN and only behind the xCAN handler
            {
                FaultProgress = e.ProgressPercentage;
            }
            else
            {
                FaultProgress = 0;//Hide Progress bar, Because CAN_EEPROM_ACCESS_TIMEOUT causes a false 100% progressbar value.
            }
        }

        /// <summary>
        /// Visible only strictly between 0 and 100, so the final report of 100 hides the bar again.
        /// </summary>
        public bool IsFaultProgressVisible
        {
            get
            {
                return (FaultProgress > 0) && (FaultProgress < 100);
            }
        }

        /// <summary>
        /// The setter also notifies IsFaultProgressVisible, because that property is derived from
        /// this one.
        /// </summary>
        public int FaultProgress
        {
            get
            {
                return this.faultProgress;
            }
            set
            {
                this.faultProgress = value;
                OnPropertyChanged("FaultProgress");
                OnPropertyChanged("IsFaultProgressVisible");
            }
        }

        /// <summary>
        /// The polling loop checks this too and skips its pass while the worker is busy.
        /// </summary>
        private bool ReloadCanExecute()
        {
            return (!uploader.IsBusy);
        }

        /// <summary>
        /// Runs the upload pass on the uploader worker; CanExecute keeps it from starting while a
        /// pass is already running.
        /// </summary>
        protected override void ReloadExecuted()
        {
            
            uploader.RunWorkerAsync();
        }


        #region ShowFaultDialog

        private DelegateCommand showFaultDialog;

        public ICommand ShowFaultDialog
        {
            get
            {
                if (this.showFaultDialog == null)
                {
                    this.showFaultDialog = new DelegateCommand(this.ShowFaultDialogExecuted);
                }
                return this.showFaultDialog;
            }
        }

        /// <summary>
        /// The dialog gets a separate, synchronously loaded instance for the same axis; its polling
        /// worker does not run unless SetActive is called on it.
        /// </summary>
        private void ShowFaultDialogExecuted()
        {
            FaultDisplayViewModel vm = new FaultDisplayViewModel(Axis, node, ID);
            vm.ReloadViewSync();
            dialogService.ShowDialog<FaultConfigView>(this, vm);
        }

        #endregion ShowFaultDialog

        #region ShowFaultDescDialog

        private DelegateCommand showFaultDescriptionDialog;

        public ICommand ShowFaultDescriptionDialog
        {
            get
            {
                if (this.showFaultDescriptionDialog == null)
                {
                    this.showFaultDescriptionDialog = new DelegateCommand(this.ShowFaultDescriptionDialogExecuted);
                }
                return this.showFaultDescriptionDialog;
            }
        }

        private void ShowFaultDescriptionDialogExecuted()
        {
            FaultDisplayViewModel vm = new FaultDisplayViewModel(Axis, node, ID);
            vm.ReloadViewSync();
            dialogService.ShowDialog<FaultDescriptionView>(this, vm);
        }

        #endregion 

        #region EmptyFaultHistoryCommand

        private DelegateCommand emptyFaultHistory;


        public ICommand EmptyFaultHistory
        {
            get
            {
                if (this.emptyFaultHistory == null)
                {
                    this.emptyFaultHistory = new DelegateCommand(this.EmptyFaultHistoryExecuted,
                        this.EmptyFaultHistoryCanExecute);
                }
                return this.emptyFaultHistory;
            }
        }

        /// <summary>
        /// The handler timeout is raised before the write and then set to 1500 whatever was
        /// answered, not back to its earlier value. The write happens only on Yes.
        /// </summary>
        private void EmptyFaultHistoryExecuted()
        {
            MessageBoxResult res = Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow,
            UIStrings.dlgShowTextContinueToExecute, UIStrings.dlgShowConfirmTitle,
            MessageBoxButton.YesNo, MessageBoxImage.Question);

            AxisDataService.Axis.Handler.Timeout = 2500;

            if (res == MessageBoxResult.Yes)
                bo.SilentWrite("fauhis", (byte)253);

            AxisDataService.Axis.Handler.Timeout = 1500;
        }

        /// <summary>
        /// Reevaluated only when the command's CanExecute is requeried; it also needs a live
        /// connection.
        /// </summary>
        private bool EmptyFaultHistoryCanExecute()
        {
            return connectionManager.IsConnected && isEmptyFaultHistorySupported();
        }

        /// <summary>
        /// The listed configurations are always supported and wind drives never are; every other
        /// axis needs software version 1.0.5 or later, compared on major, minor and revision.
        /// </summary>
        private bool isEmptyFaultHistorySupported()
        {
            var swVersionCond = Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020 ||
                   Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 ||
                   Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020 ||
                   Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS ||
                   Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020;

            if (swVersionCond)
                return true;

            var isWindDrive = Axis.DriveVersion == DriveVersionEnum.WIND_GRID ||
                              Axis.DriveVersion == DriveVersionEnum.WIND_GEN;

            if (isWindDrive)
                return false;

            var axisSwVersion = new SoftwareVersion(Axis.SWVersion.MajorVersion, Axis.SWVersion.MinorVersion,
                Axis.SWVersion.Revision);
            var requiredSwVersion = new SoftwareVersion(1, 0, 5);

            return axisSwVersion >= requiredSwVersion;
        }
        #endregion

        /// <summary>
        /// Each cycle runs one upload pass unless the uploader is busy, the connection is down or a
        /// bootloader is active. It then sleeps in 100 ms steps while ++cycle &lt; maxCycle, which
        /// is 99 steps (about 9.9 s) by default or 199 steps (about 19.9 s) on xCAN.
        /// </summary>
        private void internalMonitor_DoWork(object sender, DoWorkEventArgs e)
        {

            int cycle = 0;
            int maxCycle = 100;
            if (connectionManager.Type == InterfaceType.xCAN)//Because of etherCAN / CAN, Software has to handle it different.
            {
                maxCycle = 200;//read all 20s to decrease communication delays on small xCAN eeprom size
            }

            while (true)
            {
                if (this.ReloadCanExecute() && connectionManager.IsConnected)
                    if (!MainWindowViewModel.BootloaderRS232IsActive && !MainWindowViewModel.BootloaderEtherCATIsActive)
                        uploader_DoWork(null, null);

                while (++cycle < maxCycle)
                {
                    // This is the only place cancellation is checked, so a pass already running
                    // completes before the loop ends.
                    if (internalMonitor.CancellationPending)
                        return;

                    Thread.Sleep(100);
                }
                cycle = 0;
            }
        }

        /// <summary>
        /// Does nothing while an upload is in progress elsewhere. The IsBusy check is needed
        /// because BackgroundWorker.RunWorkerAsync throws when the worker is already running.
        /// </summary>
        public override void SetActive()
        {
            if (!ViewModel.MainWindowViewModel.UploadInProgress)
            {
                base.SetActive();
                if (!internalMonitor.IsBusy)
                    internalMonitor.RunWorkerAsync();
            }
            
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending; the loop exits at its next 100 ms check.
        /// </summary>
        public override void SetInactive()
        {
            if (internalMonitor.IsBusy)
                internalMonitor.CancelAsync();
        }
    }
}
