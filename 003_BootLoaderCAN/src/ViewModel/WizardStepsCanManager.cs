/*
 * Drives the CAN firmware-download pages of a wizard and the transfer itself. step2ViewModel finds
 * an IXXAT interface and fills the port and baud lists. When going next, it reads two object
 * dictionary entries from the chosen node over SDO, rejects device types other than 0x20192 and 0,
 * and keeps the version text. step3ViewModel collects the firmware file path and options, and
 * step4ViewModel, when it becomes the current page, builds a CanManager from the values chained
 * back through step3 and step2. CanManager puts the target in boot mode, then on its worker thread
 * erases sectors, sends the start handshake, streams the file line by line in 8-byte frames and
 * resets the target, reporting each stage through ReportProgress, which step4 turns into label
 * text, a progress bar value and its finished flag.
 */
using System;
using BootLoaderCAN.Resources;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using System.Windows.Input;
using System.Windows.Forms;
using BootLoaderCAN.HexFile;
using System.ComponentModel;
using System.Threading;
using System.IO;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.IO.Ports;

namespace BootLoaderCAN.ViewModel
{
    /// <summary>
    /// Wizard page for interface detection and device identification. It shares the
    /// ConnectionManager and BootLoaderViewModel taken from step1ViewModel, so the interface type
    /// and baud rate set here are the ones the later pages connect with.
    /// </summary>
    internal class step2ViewModel : WizardViewModelBase
    {
        private step1ViewModel vm1;
        public ConnectionManager connectionManager;
        public BootLoaderViewModel bootLoaderViewModel;
        private BackgroundWorker _backgroundWorker;

        /// <summary>
        /// Set only when DetectInterface succeeds in OnCurrentPageChanged; IsValid returns it, so
        /// the wizard stays on this page until detection has worked.
        /// </summary>
        private bool isInterfaceSettedCorrectly;

        private BindingList<int> _baudRateCollection = new BindingList<int>();

        private string[] baudList;
        private string selectedBaud;
        private string[] portList;
        private bool bootloadingInProgress;
        private string selectedPort;
        private string errorMessage;
        /// <summary>
        /// Node addressed by every SDO read here and, through step3 and step4, by CanManager; it is
        /// 127 until the view assigns another value.
        /// </summary>
        private byte nodeID = 127;
        private string version;

        /// <summary>
        /// Local variable for the GoNextDelegate to use in the background thread
        /// </summary>
        private bool _goNextResult;

        /// <summary>
        /// Copy of the GoNextDelegate to use on the background task
        /// </summary>
        private GoNextDelegate _goNextDelegate;

        /// <summary>
        /// Copies the shared connection manager and main view model from the previous step so all
        /// pages act on the same connection. Setting PortList to null raises no change
        /// notification, because the field is already null.
        /// </summary>
        public step2ViewModel(step1ViewModel vm1)
        {
            this.vm1 = vm1;
            connectionManager = vm1.connectionManager;
            bootLoaderViewModel = vm1.bootLoaderViewModel;

            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += this._backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += this._backgroundWorker_RunWorkerCompleted;

            PortList = null;
        }

        /// <summary>
        /// Read by step3ViewModel and step4ViewModel on each access, so a change here reaches the
        /// CanManager built later.
        /// </summary>
        public byte NodeID
        {
            get { return nodeID; }
            set
            {
                nodeID = value;
                OnPropertyChanged("NodeID");
            }
        }

        /// <summary>
        /// True only while the shared manager is set to the IXXAT type, which OnCurrentPageChanged
        /// forces each time this page becomes current.
        /// </summary>
        public bool IsCanConnection
        {
            get { return connectionManager.Type == InterfaceType.IXXAT_Interface; }
        }

        /// <summary>
        /// This function is called after the page changed and
        /// is the ViewModel the currentPage.
        /// Here is should be checked for which interfaces are available
        /// and if the interfaces are already correctly configured.
        /// </summary>
        internal override void OnCurrentPageChanged()
        {
            // The base class calls this on every change of IsCurrentPage, including when the page
            // is left; scanning is done only when the page becomes current.
            if (!IsCurrentPage)
            {
                return;
            }

            // The shared manager is switched to the IXXAT type before the ports are scanned for
            // that same type.
            connectionManager.Type = InterfaceType.IXXAT_Interface;
            PortList = connectionManager.ScanPorts(InterfaceType.IXXAT_Interface);

            // With no port found, no port, baud rate or error message is set and the detection
            // flag keeps its previous value, so IsValid keeps blocking the page unless an earlier
            // visit already detected an interface.
            if ((PortList is null) || (PortList.Length == 0))
            {
                return;
            }

            // The first scanned port becomes the default, and its baud rates are then queried.
            SelectedPort = PortList[0];
            BaudList = connectionManager.GetAvailableBaudRates(InterfaceType.IXXAT_Interface, SelectedPort);

            if ((BaudList != null) && (BaudList.Length > 0))
            {
                // The second entry of the list becomes the default baud rate, and the SelectedBaud
                // setter also writes it into the shared connection manager.
                SelectedBaud = BaudList[1];
            }

            // Detection uses the field, which holds PortList[0] unless that entry was null or
            // equal to the previous selection, in which case the setter kept the earlier port.
            if (!connectionManager.DetectInterface(InterfaceType.IXXAT_Interface, selectedPort))
            {
                // No Interface has been detected
                ErrorMessage = UIStrings.labelDeviceNotFound;
            }

            else
            {
                // The interface has been correctly detected
                this.isInterfaceSettedCorrectly = true;

            }

            // Raised after detection so that a binding on SelectedPortDisplay rereads its value
            // once the port and the result are known.
            OnPropertyChanged("SelectedPortDisplay");

        }

        /// <summary>
        /// Set the list of available baud rates, only if
        /// the list is not null and if new list is different
        /// from the previous
        /// </summary>
        public string[] BaudList
        {
            get
            {
                return this.baudList;
            }
            set
            {
                // The comparison is by reference, so a new array with the same contents still
                // replaces the old one and raises a notification; null is ignored and keeps the
                // previous list.
                if ((value != null) && (value != this.baudList))
                {
                    this.baudList = value;
                    OnPropertyChanged("BaudList");
                }
            }
        }

        /// <summary>
        /// Set the selected baud rate, and update interface with new value
        /// if selected interface is part of connectionManager
        /// </summary>
        public string SelectedBaud
        {
            get
            {
                return this.selectedBaud;
            }
            set
            {
                // Every assignment, including null or the current value, is written into the
                // shared connection manager and notified, with no comparison.
                this.selectedBaud = value;

                //If selected interface is a connectionManager, set new baud rate
                connectionManager.BaudRate = value;

                OnPropertyChanged("SelectedBaud");
            }
        }

        /// <summary>
        /// Set the updated port list, only if the new list is different from the previous.
        /// </summary>
        public string[] PortList
        {
            get
            {
                return portList;
            }
            set
            {
                // Reference comparison as in BaudList, but null is accepted here, so a null scan
                // result clears the list for the view.
                if (value != portList)
                {
                    portList = value;
                    OnPropertyChanged("PortList");
                }
            }
        }

        /// <summary>
        /// Reflects if bootloading is currently in progress
        /// </summary>
        public bool BootloadingInProgress
        {
            get
            {
                return this.bootloadingInProgress;
            }
            set
            {
                this.bootloadingInProgress = value;
                OnPropertyChanged("BootloadingInProgress");
            }
        }

        /// <summary>
        /// Set the selected interface
        /// </summary>
        public string SelectedPort
        {
            get
            {
                return this.selectedPort;
            }
            set
            {
                // Null and the current value are ignored, so a port stays selected once chosen
                // even if a later scan returns no ports.
                if ((value != null) && (value != this.selectedPort))
                {
                    this.selectedPort = value;
                    OnPropertyChanged("SelectedPort");
                }
            }
        }

        /// <summary>
        /// Set the updated error message for not available interfaces.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
            set
            {
                this.errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public BindingList<int> BaudRateCollection
        {
            get { return this._baudRateCollection; }
            set
            {
                this._baudRateCollection = value;
                this.OnPropertyChanged("BaudRateCollection");
            }
        }

        internal override bool IsValid()
        {
            // The interface has been successfully detected
            return (this.isInterfaceSettedCorrectly);
        }

        /// <summary>
        /// Filled by TryGoNext with the version text after NUL characters are removed; step3 and
        /// step4 read it through their own Version properties.
        /// </summary>
        public string Version
        {
            set
            {
                this.version = value;
                OnPropertyChanged("Version");
            }
            get
            {
                return this.version;
            }
        }
        /// <summary>
        /// Opens a fresh connection, identifies the node with two SDO reads and stores the version
        /// text for the later pages. The disconnect before connecting drops any connection left
        /// from an earlier attempt, and the final disconnect frees the interface before step4
        /// connects again. Every failure path returns ERROR, which keeps the wizard on this page;
        /// only a full pass returns OK.
        /// </summary>
        internal override TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            connectionManager.Disconnect();
            if (connectionManager.Connect())
            {
                // Both entries are read from the node given by NodeID; the first supplies the
                // device type checked below and the second the text stored in Version.
                ODEntry odEntry = new ODEntry(0x1000, 0x07, 0x01);
                ODEntry odManufacturerHwVersion = new ODEntry(0x100A, 0x09, 64);

                SDOhandler sdoOnSDO = new SDOhandler(NodeID);
                // Each upload may wait up to this many milliseconds, so one failed read with its
                // retry and pause takes about 5 + 2 + 5 = 12 seconds before the error dialog
                // appears.
                sdoOnSDO.Timeout = 5000;
                sdoOnSDO.Connection = connectionManager.Connection;

                if (sdoOnSDO.SDOUpload(odEntry) != 0)//has error
                {
                    Thread.Sleep(2000);//sleep and retry once
                    if (sdoOnSDO.SDOUpload(odEntry) != 0)
                    {
                        // The dialog is modal over the main window, so TryGoNext returns only
                        // after the user closes it.
                        Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow,UIStrings.DlgShowSDOText,UIStrings.DlgShowErrorTitle,MessageBoxButton.OK, MessageBoxImage.Warning);
                        sdoOnSDO.Dispose(NodeID);
                        return TryGoNextEnum.ERROR;
                    }
                }
                // A device type of 0x20192 or 0 is accepted; any other value, for example 0x20191,
                // shows the invalid-device dialog and closes the connection.
                uint deviceType = (uint)odEntry.getValue();
                if (deviceType != 0x20192 && deviceType != 0x0)//different device type
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowInvalidDeviceTypeText, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    sdoOnSDO.Dispose(NodeID);
                    connectionManager.Disconnect();
                    return TryGoNextEnum.ERROR;
                }

                /* Read Device version*/
                if (sdoOnSDO.SDOUpload(odManufacturerHwVersion) != 0)//has error
                {
                    Thread.Sleep(1000);//sleep and retry once
                    if (sdoOnSDO.SDOUpload(odManufacturerHwVersion) != 0)
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowSDOText, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        sdoOnSDO.Dispose(NodeID);
                        return TryGoNextEnum.ERROR;
                    }
                }

                // Every NUL character in the entry's text is removed, so the Contains check for
                // "dm2020" in step4 sees only the remaining characters.
                Version = odManufacturerHwVersion.ToString().Replace("\0", string.Empty);

                sdoOnSDO.Dispose(NodeID);
                connectionManager.Disconnect();
                return TryGoNextEnum.OK;
            }
            else
            {
               // When Connect fails no dialog is shown here; the caller only receives ERROR.
               return TryGoNextEnum.ERROR;
            }
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _goNextResult = false;
        }

        /// <summary>
        /// Runs on the thread that started the worker. It passes the result set in DoWork to the
        /// stored delegate and then clears BootloadingInProgress for the view.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _goNextDelegate(_goNextResult);
            BootloadingInProgress = false;
        }
    }

    /// <summary>
    /// Wizard page that chooses the programming file and the erase and checksum options. Baud rate,
    /// version and node ID are read through from step2ViewModel on each access instead of being
    /// copied.
    /// </summary>
    internal class step3ViewModel : WizardViewModelBase
    {
        private step2ViewModel vm2;
        public ConnectionManager connectionManager;

        /// <summary>
        /// ViewModel instance provided by Main Window. Used to access Exit command.
        /// </summary>
        public BootLoaderViewModel bootLoaderViewModel;

        private string filePath;
        private bool eraseParameters;
        private bool calcChecksumOnly;

        /// <summary>
        /// Created on the first read of BrowseCommand and reused after that.
        /// </summary>
        private DelegateCommand browseCommand;

        public step3ViewModel(step2ViewModel vm2)
        {
            this.vm2 = vm2;
            connectionManager = vm2.connectionManager;
            bootLoaderViewModel = vm2.bootLoaderViewModel;
        }

        /// <summary>
        /// Read through from step2ViewModel on each access; no change notification is raised here
        /// when step2's value changes.
        /// </summary>
        public string SelectedBaud
        {
            get { return vm2.SelectedBaud; }
        }

        public string Version
        {
            get { return vm2.Version; }
        }

        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                this.filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        public byte NodeID
        {
            get
            {
                return vm2.NodeID;
            }
        }

        public bool EraseParameters
        {
            get
            {
                return eraseParameters;
            }
            set
            {
                eraseParameters = value;
                OnPropertyChanged("EraseParameters");
            }
        }

        public bool CalcChecksumOnly
        {
            get
            {
                return this.calcChecksumOnly;
            }
            set
            {
                this.calcChecksumOnly = value;
                OnPropertyChanged("CalcChecksumOnly");
            }
        }


        public ICommand BrowseCommand
        {
            get
            {
                if (null == this.browseCommand)
                {
                    this.browseCommand = new DelegateCommand(this.BrowseExecuted, this.BrowseCanExecute);
                }

                return this.browseCommand;
            }
        }

        /// <summary>
        /// Check if command can be executed
        /// </summary>
        /// <returns>always true</returns>
        private bool BrowseCanExecute()
        {
            return true;
        }

        /// <summary>
        /// This function executes the browsing
        /// </summary>
        private void BrowseExecuted()
        {
            string filePath = string.Empty;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The dialog starts in a Version folder next to the running executable.
            openFileDialog.InitialDirectory = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\Version";
            openFileDialog.Filter = "Programming Files (*.hex;*.zhm)|*.hex;*.zhm";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.FilePath = string.Empty;
                HexFileManager hexFileManager = new HexFileManager();

                filePath = openFileDialog.FileName;
                // Only names ending in lower-case .zhm go through HashZipManager, which returns
                // the path to use. Other names, .hex included, are used as picked; the suffix
                // check is case-sensitive.
                if (openFileDialog.SafeFileName.EndsWith(".zhm"))
                {
                    filePath = hexFileManager.HashZipManager(openFileDialog.FileName, openFileDialog.SafeFileName);
                    // If IsFwEqual rejects the extracted file, the error dialog is shown and
                    // FilePath becomes null, which makes IsValid false unless CalcChecksumOnly is
                    // set.
                    if (!hexFileManager.IsFwEqual(filePath))
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowBootFileIsCorruptedText, UIStrings.DlgShowBootFileIsCorruptedTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        filePath = null;
                    }
                }
                this.FilePath = filePath;
                IsValid();
            }
        }

        internal override bool IsValid()
        {
            // Valid when any non-null path is set (an empty string also passes, since only null is
            // rejected) or when only a checksum is to be calculated.
            if (this.filePath != null || this.CalcChecksumOnly)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Wizard page that runs the download. It connects, creates a CanManager from the values
    /// chained through step3 and step2, and turns the manager's progress reports into LblInfo,
    /// ProgressBarValue and FinishedJob.
    /// </summary>
    internal class step4ViewModel : WizardViewModelBase
    {
        private step3ViewModel vm3;

        public ConnectionManager connectionManager;

        /// <summary>
        /// ViewModel instance provided by Main Window. Used to access Exit command.
        /// </summary>
        public BootLoaderViewModel bootLoaderViewModel;

        /// <summary>
        /// Replaced by a new instance each time the page becomes current and Connect succeeds.
        /// </summary>
        public CanManager canManager;

        ///True if the bootloading has been finished successfully
        private bool FinishedJob = false;

        private string lblInfo;
        private int progressBarValue;
        private bool isProgressVisible;

    public step4ViewModel(step3ViewModel vm3)
    {
        this.vm3 = vm3;
        connectionManager = vm3.connectionManager;
        bootLoaderViewModel = vm3.bootLoaderViewModel;        
    }

    /// <summary>
    /// Read through step3ViewModel, which reads step2ViewModel, so this is the text TryGoNext
    /// stored.
    /// </summary>
    public string Version
    {
        get { return vm3.Version; }
    }

        /// <summary>
        /// This function is called after the page changed and
        /// is the currentPage.
        /// </summary>
        internal override void OnCurrentPageChanged()
        {
            // Runs only when the page becomes current; leaving the page does not stop a running
            // download.
            if (IsCurrentPage)
            {
                if (connectionManager.Connect())
                {
                    // The match is case-sensitive. With "dm2020" in the version, CanManager skips
                    // the 25-second wait and the software version check after the reset.
                    bool isDm2020 = Version.Contains("dm2020");
                    canManager = new CanManager(NodeID, connectionManager, FilePath, isDm2020, this.EraseParameters);
                    // Progress reporting must be enabled before SendBoot, because ReportProgress
                    // throws when WorkerReportsProgress is false and SendBoot reports before the
                    // worker starts.
                    canManager.WorkerReportsProgress = true;
                    canManager.WorkerSupportsCancellation = true;
                    canManager.ProgressChanged += new ProgressChangedEventHandler(this.CanManager_ProgressChanged);

                    // SendBoot blocks this UI thread for at least one second and up to about three
                    // while it sends BOOT twice and waits for the acknowledgement; the erase and
                    // flash sequence starts on the worker only after a matching reply.
                    if (canManager.SendBoot())
                    {
                        canManager.RunWorkerAsync();
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show( UIStrings.DlgShowImpossiblePutDriveBoot, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // Reached when Connect fails; the page then has no running transfer and
                    // FinishedJob stays false.
                    Xceed.Wpf.Toolkit.MessageBox.Show(UIStrings.DlgShowSDOTransmitErrorText, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// This function is callback of the backgroundWorker and fires per
        /// progress change
        /// </summary>
        private void CanManager_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Any negative value is an error: -1 comes from a failed protocol step and -2 carries
            // an exception message. Both show a modal dialog and leave the bar where it was.
            if (e.ProgressPercentage < 0)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show( e.UserState.ToString(), UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                LblInfo = e.UserState.ToString();
            }

            //If progress start then update from top
            if (e.ProgressPercentage == 0)
            {
                // A 0 report marks the start of a stage, such as flashing after the erase steps or
                // the wait after the reset, so the bar starts again from zero.
                ProgressBarValue = 0;
            }

            // Values from 1 to 99 move the bar; the label was already set above with the same
            // text.
            if (0 < e.ProgressPercentage && e.ProgressPercentage < 100)
            {
                ProgressBarValue = e.ProgressPercentage;
                LblInfo = e.UserState.ToString();
            }

            //Set percentage to 100 and mark the job as finished
            if (e.ProgressPercentage == 100)
            {
                // Only 100 sets FinishedJob. CanManager reports 100 both after a confirmed version
                // and with the reset-failure message, so the page becomes valid in either case.
                ProgressBarValue = 100;
                FinishedJob = true;
                IsValid();
            }

        }

        /// <summary>
        /// Read through step3ViewModel on each access; CanManager receives the value once, when it
        /// is constructed.
        /// </summary>
        public string FilePath
        {
            get { return vm3.FilePath; }
        }

        public bool EraseParameters
        {
            get { return vm3.EraseParameters; }
        }

        public bool CalcChecksumOnly
        {
            get { return vm3.CalcChecksumOnly; }
        }

        public string LblInfo
        {
            get
            {
                return this.lblInfo;
            }
            set
            {
                this.lblInfo = value;
                OnPropertyChanged("LblInfo");
            }
        }

        public int ProgressBarValue
        {
            get
            {
                return this.progressBarValue;
            }
            set
            {
                this.progressBarValue = value;
                OnPropertyChanged("ProgressBarValue");
            }
        }

        public bool IsProgressVisible
        {
            get
            {
                return this.isProgressVisible;
            }
            set
            {
                this.isProgressVisible = value;
                OnPropertyChanged("IsProgressVisible");
            }
        }

        /// <summary>
        /// Invalidating the requery makes WPF re-evaluate CanExecute, so commands bound to the
        /// wizard see the new FinishedJob value without waiting for other UI input.
        /// </summary>
        internal override bool IsValid()
        {
            CommandManager.InvalidateRequerySuggested();
            return FinishedJob;
        }

        public byte NodeID
        {
            get
            {
                return vm3.NodeID;
            }
        }
    }

    /// <summary>
    /// Runs the bootloader protocol for one node on two CAN channels. Each request clears the reply
    /// buffer, resets boot_wh, transmits and waits, while NotifyCANBootResponse on the receive
    /// callback stores the reply and sets boot_wh. Requests must not overlap, since they all share
    /// the buffer and the event.
    /// </summary>
    public class CanManager : BackgroundWorker
    {
        /// <summary>
        /// Holds the last reply. The receive callback replaces the array with the one it is given,
        /// so the zeroing before each request writes into whichever array was stored last.
        /// </summary>
        private byte[] boot_rxdata = new byte[8];
        private int boot_rxdataLength = 0;
        /// <summary>
        /// Signalled by each received frame; each request resets it just before transmitting, so a
        /// frame that arrived earlier is not taken as the reply.
        /// </summary>
        private EventWaitHandle boot_wh;
        private String hexFileName;

        protected IChannel rxBootloaderChannel;
        protected IChannel txBootloaderChannel;

        protected ConnectionManager connMan;
        protected bool isDm2020;
        protected byte nodeID;
        protected bool eraseParameters;
        /// <summary>
        /// Filled by prepareHexFile; each element is one line of the file, sent by sendHexFileLine.
        /// </summary>
        private string[] hexFileLines;

        public CanManager(byte _nodeID, ConnectionManager connectionManager, string _filePath, bool isDm2020, bool erasePar)
        {
            connMan = connectionManager;
            this.isDm2020 = isDm2020;
            nodeID = _nodeID;
            eraseParameters = erasePar;

            if (this.rxBootloaderChannel == null)
            {//receive sdo from valrolor client
                // Both channel identifiers are offset by the node ID: for node 127 this channel
                // receives on 0x77F and the transmit channel below sends on 0x7FF.
                this.rxBootloaderChannel = connMan.Connection.OpenChannel(0x700 + (uint)_nodeID, 0, IChannelDirection.Receive);
                this.rxBootloaderChannel.callback += this.NotifyCANBootResponse;
                // Created signalled; SendBoot replaces it with a new instance before its first
                // request.
                this.boot_wh = new ManualResetEvent(true);
            }
            if (this.txBootloaderChannel == null)
            {//send sdo to client on node ID
                this.txBootloaderChannel = connMan.Connection.OpenChannel(0x780 + (uint)_nodeID, 0, IChannelDirection.Transmit);
            }
            connMan.Connection.TimeoutRxThread = 0;

            hexFileName = _filePath;

            this.WorkerSupportsCancellation = true;
            this.DoWork += new DoWorkEventHandler(CanManager_DoWork);
            this.RunWorkerCompleted += this.CanManager_RunWorkerCompleted;
        }

        /// <summary>
        /// Asks the node to enter its bootloader and returns true only when a reply arrives whose
        /// first seven bytes spell ACKBOOT. It must run before RunWorkerAsync, since the worker
        /// starts directly with erasing.
        /// </summary>
        public bool SendBoot()
        {
            bool bret = true;
            byte[] canmsg = new byte[8];

            // The event is recreated here, and the callback signals this new instance from now on
            // because it reads the field.
            boot_wh = new ManualResetEvent(true);
            ReportProgress(0, UIStrings.DlgShowBootingDrive);
            canmsg[0] = (byte)'B';
            canmsg[1] = (byte)'O';
            canmsg[2] = (byte)'O';
            canmsg[3] = (byte)'T';
            boot_wh.Reset();
            // Only four of the eight bytes are sent. The event was reset before the first
            // transmission, so an acknowledgement of either copy satisfies the wait below.
            txBootloaderChannel.Transmit(canmsg, 4);
            Thread.Sleep(1000);
            txBootloaderChannel.Transmit(canmsg, 4);//resend for not ready targets
            // Waits one second after the second send; a reply that arrived during the sleep has
            // already set the event and passes at once.
            if (boot_wh.WaitOne(1000))
            {
                if (!((this.boot_rxdata[0] == (byte)'A')
                    && (this.boot_rxdata[1] == (byte)'C')
                    && (this.boot_rxdata[2] == (byte)'K')
                    && (this.boot_rxdata[3] == (byte)'B')
                    && (this.boot_rxdata[4] == (byte)'O')
                    && (this.boot_rxdata[5] == (byte)'O')
                    && (this.boot_rxdata[6] == (byte)'T')
                    ))
                {
                    bret = false;
                }
                else
                {
                    // On success another second of delay is added before returning true.
                    Thread.Sleep(1000);
                }
            }
            else
            {
                bret = false;
            }

            return bret;

        }

        /// <summary>
        /// Runs after DoWork returns, including after an early return or a caught exception, and
        /// makes WPF requery command states.
        /// </summary>
        private void CanManager_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Erases the flash sectors of the Valrolor Drive, then sends hex file
        /// line by line.
        /// </summary>
        private void CanManager_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                int hexLineCount = 0;
                EraseStatus status;

                /* First Try to erase sector A */
                status = eraseSector('A');
                // Sector A decides the rest. ERROR stops the run, FLASHED leads through B,
                // optionally D, then E, F, G and H, and TOSKIP skips every other erase and goes
                // straight to flashing.
                if (status == EraseStatus.ERROR)//communication error
                {//stop Bootloader
                    ReportProgress(-1, UIStrings.DlgSector_A_Error);
                    return;
                }
                else if (status == EraseStatus.FLASHED)
                {// sector A is erased
                    ReportProgress(16, UIStrings.DlgSector_A_Erased);
                    Thread.Sleep(1000);

                    // For the remaining sectors only ERROR stops the run; a SKIP reply counts as
                    // erased and the next sector follows.
                    if (eraseSector('B') == EraseStatus.ERROR)//communication error
                    {//stop Bootloader
                        ReportProgress(-1, UIStrings.DlgSector_B_Error);
                        return;
                    }
                    else
                    {
                        // The reported values rise through 16, 32, 40 (only when parameters are
                        // erased), 48, 64 and 82 to 99, each followed by a one-second pause except
                        // after D and H.
                        ReportProgress(32, UIStrings.DlgSector_B_Erased);
                        Thread.Sleep(1000);
                        /* Only Erase parameters if we desire */

                        if (eraseParameters)
                        {
                            if (eraseSector('D') == EraseStatus.ERROR)//communication error
                            {//stop Bootloader
                                ReportProgress(-1, UIStrings.DlgSector_D_Error);
                                return;
                            }
                            else
                            {
                                ReportProgress(40, UIStrings.DlgSector_D_Erased);
                            }
                        }

                        if (eraseSector('E') == EraseStatus.ERROR)//communication error
                        {//stop Bootloader
                            ReportProgress(-1, UIStrings.DlgSector_E_Error);
                            return;
                        }
                        else
                        {
                            ReportProgress(48, UIStrings.DlgSector_E_Erased);
                            Thread.Sleep(1000);
                            if (eraseSector('F') == EraseStatus.ERROR)//communication error
                            {//stop Bootloader
                                ReportProgress(-1, UIStrings.DlgSector_F_Error);
                                return;
                            }
                            else
                            {
                                ReportProgress(64, UIStrings.DlgSector_F_Erased);
                                Thread.Sleep(1000);

                                if (eraseSector('G') == EraseStatus.ERROR)//communication error
                                {//stop Bootloader
                                    ReportProgress(-1, UIStrings.DlgSector_G_Error);
                                    return;
                                }
                                else
                                {
                                    ReportProgress(82, UIStrings.DlgSector_G_Erased);
                                    Thread.Sleep(1000);
                                    if (eraseSector('H') == EraseStatus.ERROR)//communication error
                                    {//stop Bootloader
                                        ReportProgress(-1, UIStrings.DlgSector_H_Error);
                                        return;
                                    }
                                    else
                                    {
                                        ReportProgress(99, UIStrings.DlgSector_H_Erased);
                                    }
                                }
                            }
                        }
                    }
                }
                // Reporting 0 resets the page's progress bar for the flashing stage.
                Thread.Sleep(1000);
                ReportProgress(0, UIStrings.DlgStartFlashProgramming);
                
                // The start handshake must succeed before the file is read, so a target that
                // refuses it ends the run before the file is opened.
                if (!sendStartSequence())
                {
                    ReportProgress(-1, UIStrings.DlgShowUploadBootFileText);
                    return;
                }
                // A null file name fails here; a missing file makes ReadAllText throw, which the
                // catch below reports as -2.
                if (!prepareHexFile())
                {
                    ReportProgress(-1, UIStrings.DlgShowUploadBootFileText);
                    return;
                }
                hexLineCount = 0;
                Thread.Sleep(2000);
                ReportProgress(0, UIStrings.ProgressBarTextErasingFlash);
                // Each line waits for its own reply before the next one is sent. An empty file
                // gives no lines and goes straight to the reset.
                while (hexLineCount != hexFileLines.Length)
                {
                    // Progress is computed from the index before the line is sent: for 200 lines,
                    // index 50 gives 25, and the last index, 199, gives 99.5 truncated to 99, so
                    // this loop never reports 100.
                    int progress = (int)(((float)(hexLineCount)/(float)hexFileLines.Length)*100);
                    if (!sendHexFileLine(hexFileLines[hexLineCount]))
                    {
                        ReportProgress(-1, UIStrings.DlgShowUploadBootFileText);
                        return;
                    }
                    else
                    {
                        ReportProgress(progress, progress.ToString()+" "+UIStrings.DlgCompleted);
                    }
                    hexLineCount++;
                }
                Thread.Sleep(1000);
                // The reset command gets no reply; two more seconds pass before the next step.
                sendResetCmd();
                Thread.Sleep(2000);
                // Targets not marked dm2020 get a 25-second wait with the bar stepping through 0,
                // 4, ... 96, after which the node's software version is read and compared with the
                // file name.
                if (!isDm2020)
                {
                    for (int i = 0; i < 25; i++)
                    {
                        ReportProgress(4 * i, UIStrings.DlgDSPProgramming);
                        Thread.Sleep(1000);
                    }

                    // Both outcomes report 100 and differ only in the message text.
                    if (checkSoftwareVersion() == 0)
                    {
                        ReportProgress(100, UIStrings.DlgShowProgrammedDSPSuccesfullyText);
                    }
                    else
                    {
                        ReportProgress(100, UIStrings.DlgShowImpossibleToReset);
                    }
                }
                else
                {
                    ReportProgress(100, UIStrings.DlgShowProgrammedDSPSuccesfullyText);
                }

            }
            catch (Exception excp)
            {
                // Any exception, including a file read failure, becomes a -2 report carrying its
                // message, which the page shows in an error dialog.
                ReportProgress(-2,excp.Message);
            }
        }


        /// <summary>
        /// This function reads the software version of the target and
        /// checks that the hex file name contains it
        /// </summary>
        /// <returns>0 if the version matches, otherwise a non-zero value</returns>
        private int checkSoftwareVersion()
        {
            // Returns -1 when Connect fails, 1 when both reads fail or the version is not part of
            // the file name, and 0 on a match.
            int bRet = -1;
            SDOhandler sdoOnSdo;
            string softwareVersion = "";

            // The same entry that step2 stores as Version is read again from the node after the
            // reset.
            ODEntry odSoftwareVersion = new ODEntry(0x100A, 0x09, 64);
            sdoOnSdo = new SDOhandler(nodeID);
            if (!connMan.Connect())
            {
                return bRet;
            }

            sdoOnSdo.Connection = connMan.Connection;
            sdoOnSdo.Timeout = 5000;
            //Reading software version 
            bRet = sdoOnSdo.SDOUpload(odSoftwareVersion);
            
            if (bRet != 0)//has error
            {
                Thread.Sleep(1000);//sleep and retry once
                bRet = sdoOnSdo.SDOUpload(odSoftwareVersion);
            }
            if (bRet == 0)//no error
            {
                softwareVersion = (String)odSoftwareVersion.getValue();
                // The check is case-sensitive and looks for the version text anywhere in the full
                // path; for example, a version read as 1.23 matches a file named fw_1.23.hex.
                if (hexFileName.Contains(softwareVersion))
                {
                    bRet = 0;
                }
                else
                {
                    bRet = 1;
                }

            }
            else
            {
                bRet = 1;//Error reading values
            }
                       


            // The connection is closed on every path where Connect succeeded.
            connMan.Disconnect();
            return bRet;
        }

        /// <summary>
        /// This function erases the sector given
        /// </summary>
        /// <param name="sector">A if user program, filesystem B</param>
        /// <returns>FLASHED if erased, TOSKIP if the target skipped the sector, otherwise ERROR</returns>
        private EraseStatus eraseSector(char sector)
        {
            // Sends a two-byte frame with the sector letter twice, for example 'E','E', and allows
            // ten seconds for the reply.
            byte[] canmsg = new byte[8];
            // Clearing the buffer first keeps an earlier reply from being matched when no new
            // frame arrives.
            boot_rxdata[0] = 0x00;
            boot_rxdata[1] = 0x00;
            boot_rxdata[2] = 0x00;
            boot_rxdata[3] = 0x00;
            boot_rxdata[4] = 0x00;
            boot_rxdata[5] = 0x00;
            boot_rxdata[6] = 0x00;
            boot_rxdata[7] = 0x00;
            canmsg[0] = (byte)sector;
            canmsg[1] = (byte)sector;
            boot_wh.Reset();
            txBootloaderChannel.Transmit(canmsg, 2);
            // FLASHED needs both a reply within the wait and 0x11 in each of the first two bytes.
            if (boot_wh.WaitOne(10000)//for some more seconds
                && this.boot_rxdata[0] == (byte)0x11//flashed ok
                && this.boot_rxdata[1] == (byte)0x11
                )
            {
                return EraseStatus.FLASHED;
            }
            // This check also runs after a timeout; when no frame arrived, the buffer still holds
            // the zeros written above, so the result is ERROR.
            if (this.boot_rxdata[0] == (byte)'S'
              && this.boot_rxdata[1] == (byte)'K'
              && this.boot_rxdata[2] == (byte)'I'
              && this.boot_rxdata[3] == (byte)'P'
              )
            {
                return EraseStatus.TOSKIP;
            }
            return EraseStatus.ERROR;
        }

        /// <summary>
        /// This function sends the start sequence preparing client for flashing  
        /// </summary>
        /// <returns></returns>
        private bool sendStartSequence()
        {
            // Two-step handshake: 'U','W' must be echoed as 'U','W', then 'S','T','A','R','T' must
            // be answered with two double-quote characters. Any timeout or other reply returns
            // false.
            byte[] canmsg = new byte[8];
            boot_rxdata[0] = 0x00;
            boot_rxdata[1] = 0x00;
            boot_rxdata[2] = 0x00;
            boot_rxdata[3] = 0x00;
            boot_rxdata[4] = 0x00;
            boot_rxdata[5] = 0x00;
            boot_rxdata[6] = 0x00;
            boot_rxdata[7] = 0x00;
            canmsg[0] = (byte)'U';
            canmsg[1] = (byte)'W';
            boot_wh.Reset();
            txBootloaderChannel.Transmit(canmsg, 2);
            if (!boot_wh.WaitOne(10000))//for some more seconds
            {
                return false;
            }

            if (this.boot_rxdata[0] == (byte)'U'
                && this.boot_rxdata[1] == (byte)'W')
            {
                // The buffer is cleared again so the check of the second reply cannot see the
                // first.
                boot_rxdata[0] = 0x00;
                boot_rxdata[1] = 0x00;
                boot_rxdata[2] = 0x00;
                boot_rxdata[3] = 0x00;
                boot_rxdata[4] = 0x00;
                boot_rxdata[5] = 0x00;
                boot_rxdata[6] = 0x00;
                boot_rxdata[7] = 0x00;
                canmsg[0] = (byte)'S';
                canmsg[1] = (byte)'T';
                canmsg[2] = (byte)'A';
                canmsg[3] = (byte)'R';
                canmsg[4] = (byte)'T';
                boot_wh.Reset();
                txBootloaderChannel.Transmit(canmsg, 5);
                if (!boot_wh.WaitOne(10000))//for some more seconds
                {
                    return false;
                }

                if (this.boot_rxdata[0] == (byte)'\"'
                  && this.boot_rxdata[1] == (byte)'\"')
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// This function sends the command to restart the target 
        /// </summary>
        private void sendResetCmd()
        {
            // Sends RESET as five bytes and then pauses one second. The buffer is cleared, but no
            // reply is awaited or read and the event is not reset.
            byte[] canmsg = new byte[8];
            boot_rxdata[0] = 0x00;
            boot_rxdata[1] = 0x00;
            boot_rxdata[2] = 0x00;
            boot_rxdata[3] = 0x00;
            boot_rxdata[4] = 0x00;
            boot_rxdata[5] = 0x00;
            boot_rxdata[6] = 0x00;
            boot_rxdata[7] = 0x00;
            canmsg[0] = (byte)'R';
            canmsg[1] = (byte)'E';
            canmsg[2] = (byte)'S';
            canmsg[3] = (byte)'E';
            canmsg[4] = (byte)'T';
            txBootloaderChannel.Transmit(canmsg, 5);
            Thread.Sleep(1000);

        }

        /// <summary>
        /// This functions updates rx data received on bootloader channel 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifyCANBootResponse(object sender, EventArgs e)
        {
            // Called from the receive channel for each incoming frame; arguments of any other type
            // are ignored and do not signal the event.
            ReceiveEventArgs ee = e as ReceiveEventArgs;
            if (ee != null)
            {
                // The field now refers to the array the event carries, and boot_rxdataLength
                // records the length the event reports.
                boot_rxdata = ee.data;
                boot_rxdataLength = ee.dataLength;
                // The event is set last, so the data and length are stored before a waiting
                // request wakes.
                boot_wh.Set();
            }

        }

        /// <summary>
        /// This function casts a char to a int based on hexadecimal
        /// value
        /// </summary>
        /// <param name="h">the character to be converted to integer</param>
        /// <returns>integer value of the char, if error -1</returns>
        public static int HexToInt(char h)
        {
            // For example, 'c' and 'C' give 12 and '7' gives 7. Anything outside 0-9, a-f and A-F
            // gives -1, which sendHexFileLine casts to byte 255.
            if (h >= '0' && h <= '9')
            {
                return h - '0';
            }
            if (h >= 'a' && h <= 'f')
            {
                return h - 'a' + 10;
            }
            if (h >= 'A' && h <= 'F')
            {
                return h - 'A' + 10;
            }
            return -1;
        }

        /// <summary>
        /// This function reads the hex file and splits it into lines
        /// </summary>
        private bool prepareHexFile()
        {
            string fileText = "";
            if (this.hexFileName == null)
                return false;
            // ReadAllText throws rather than returning null, so a missing or unreadable file
            // reaches the catch in CanManager_DoWork.
            fileText = File.ReadAllText(this.hexFileName);
            if (fileText == null)
                return false;

            char[] splitchars = new char[] { '\n' };
            // Only '\n' splits lines, so Windows line endings leave a trailing '\r' that is sent
            // as part of each line. Empty entries, such as the one after a final newline, are
            // dropped.
            this.hexFileLines = fileText.Split(splitchars, StringSplitOptions.RemoveEmptyEntries);
            return true;
        }

        /// <summary>
        /// This function sends given line as CAN transmit
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private bool sendHexFileLine(string line)
        {
            boot_rxdata[0] = 0x00;
            boot_rxdata[1] = 0x00;
            boot_rxdata[2] = 0x00;
            boot_rxdata[3] = 0x00;
            boot_rxdata[4] = 0x00;
            boot_rxdata[5] = 0x00;
            boot_rxdata[6] = 0x00;
            boot_rxdata[7] = 0x00;
            boot_rxdataLength = 0;

            // ASCII characters encode to one UTF-8 byte each, so a 43-character line becomes 43
            // bytes sent in six frames.
            byte[] canmsg = StrToByteArray(line);
            boot_wh.Reset();
            SendBytesCAN(canmsg);
            if (!boot_wh.WaitOne(10000))//for some more seconds
            {
                return false;
            }
            // A one-byte reply carries a checksum, and replies of any other length are accepted
            // without checking. The reply minus 0x10 must equal the hex digit at byte index 8 of
            // the line: a reply of 0x1A gives 0x0A, which matches an 'A' or 'a' there.
            if (this.boot_rxdataLength == 1)
            {
                byte checksum = this.boot_rxdata[0];
                checksum -= 0x10;//outcrpytion obscures checksum
                if ((byte)HexToInt((char)canmsg[8]) != checksum)//compare checksum at line
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This function casts string to ascii byte
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private byte[] StrToByteArray(string str)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// This function sends incoming string on the CAN Bus
        /// </summary>
        /// <param name="data"></param>
        private void SendBytesCAN(byte[] data)
        {
            byte[] canmsg = new byte[8];
            // Splits the data into 8-byte frames, with a shorter last frame when needed. For 21
            // bytes, pages becomes 3 and returnDataLength 5, giving frames of 8, 8 and 5 bytes; 16
            // bytes give two full frames, and an empty array sends nothing.
            int pages = data.Length / 8;//max data length of can frame
            byte returnDataLength = 8;
            if (data.Length % 8 != 0)
            {
                pages++;
                returnDataLength = (byte)(data.Length % 8);
            }

            int i = 0;
            while (pages > 1)
            {
                // The same 8-byte buffer is reused for every frame, and every page before the last
                // goes out full.
                System.Array.Copy(data, i * 8, canmsg, 0, 8);
                txBootloaderChannel.Transmit(canmsg, 8);
                i++;
                pages--;
            }
            if (pages == 1)
            {
                System.Array.Copy(data, i * 8, canmsg, 0, returnDataLength);
                txBootloaderChannel.Transmit(canmsg, returnDataLength);
            }
        }

        /// <summary>
        /// Enum to differentiate between different cases of erasing sectors
        /// </summary>
        private enum EraseStatus
        {
            ERROR = -1,
            FLASHED = 0,
            /// <summary>
            /// Result of a SKIP reply; only for sector A does CanManager_DoWork act on it, by
            /// skipping every other erase.
            /// </summary>
            TOSKIP = 1
        }
    }
}
