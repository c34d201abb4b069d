/*
 * View model of the main window, written from what MainWindow, TreeViewManager, ConnectionChecker,
 * MonitorThread and the axis view models use of it. It keeps the connected nodes (NodeList), every
 * axis of them (TotalAxisList), the axes shown in a monitor window (MonitoredAxisList) and their
 * view models (ActiveMonitors). SelectNode/DetectRS232Node read the firmware name (0x100A) of the
 * nodes on the open link and give, per node ID, the path of its parameter package
 * (Version/<firmware>.zhm beside the program, the folder File->Open also uses), or an empty string
 * where no node answers. bwUploadAll/bwUploadSingleNode read every object of the nodes' axes from
 * the drive while UploadInProgress holds the view models still, then refresh them. The connection
 * checker and the monitor refresh thread start when a drive is connected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Properties;
using Valrolor.DriveManager.Service;
using Valrolor.IO;
using Valrolor.IO.CANopen;

namespace Valrolor.DriveManager.ViewModel
{
    public class MainWindowViewModel : INotifyPropertyChanged, IDisposable
    {
        public delegate void RefreshTV(bool reconnect);
        public delegate void AutoDetectDelegate();

        /// <summary>True while bwUploadAll/bwUploadSingleNode read the drives: view models neither refresh nor write.</summary>
        public static bool UploadInProgress { get; set; }
        public static bool BootloaderRS232IsActive { get; set; }
        public static bool BootloaderEtherCATIsActive { get; set; }

        private readonly ConnectionManager connectionManager = ConnectionManager.getInstance();
        internal List<CommunicationNode> nodeList = new List<CommunicationNode>();
        private ConnectionChecker connectionChecker;
        private MonitorThread monitorThread;
        private string selectedNode = string.Empty;
        private bool deviceConnected;
        private bool isDriveConnected;
        private bool offLineMode;
        private string specialModeLabel = string.Empty;

        public AutoDetectDelegate autoDetectDelegate;
        public AutoDetectDelegate autoDetectDelegate2;
        public readonly BackgroundWorker bwUploadAll = new BackgroundWorker();
        public readonly BackgroundWorker bwUploadSingleNode = new BackgroundWorker();

        public MainWindowViewModel()
        {
            // The view models' messages: a save, reset, reload, phasing or transducer setup holds the
            // background workers until its "done" message; Refresh reloads an axis's view models.
            IMessageBroker broker = ServiceLocator.Resolve<IMessageBroker>();
            foreach (string message in new[] { "SavingParams", "ResettingDevice", "ReloadingConfiguration", "Phasing", "ConfiguringTransducer" })
                broker.Register(message, new Action(StopBackgoundWorker), null);
            foreach (string message in new[] { "SaveDone", "ResetDone", "ConfigurationReloaded", "PhasingDone", "ConfigurationDone" })
                broker.Register(message, new Action(RestartBackgoundWorker), null);
            broker.Register("Refresh", new Action<DriveAxis>(axis =>
            {
                foreach (AbstractViewModel vm in axis.RelatedVMList.ToArray())
                    vm.RefreshContent();
            }), null);
            broker.Register(MessageEnum.RefreshTreeView.ToString(), new RefreshTV(RefreshTreeView), null);

            TotalAxisList = new List<DriveAxis>();
            MonitoredAxisList = new ObservableCollection<DriveAxis>();
            ActiveMonitors = new List<AbstractViewModel>();
            EthIpList = new List<string>();
            EthNodeList = new List<CommunicationNode>();
            bwUploadAll.DoWork += (s, e) => Upload(nodeList.ToArray());
            bwUploadAll.RunWorkerCompleted += UploadCompleted;
            bwUploadSingleNode.DoWork += (s, e) => Upload(new[] { (CommunicationNode)e.Argument });
            bwUploadSingleNode.RunWorkerCompleted += UploadCompleted;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Nodes and axes

        /// <summary>TreeViewManager puts a new empty list here when the last node is gone.</summary>
        public List<CommunicationNode> NodeList
        {
            get { return nodeList; }
            set { nodeList = value; OnPropertyChanged("NodeCount"); }
        }

        public int NodeCount
        {
            get { return nodeList.Count; }
        }

        public List<DriveAxis> TotalAxisList { get; private set; }
        public ObservableCollection<DriveAxis> MonitoredAxisList { get; private set; }
        public List<AbstractViewModel> ActiveMonitors { get; private set; }
        public List<string> EthIpList { get; private set; }
        public List<CommunicationNode> EthNodeList { get; private set; }

        /// <summary>Name the next node gets ("Node n"); TreeViewManager names the node after it.</summary>
        public string SelectedNode
        {
            get { return selectedNode; }
            set { selectedNode = value; OnPropertyChanged("SelectedNode"); }
        }

        public byte NodeID { get; set; }

        public InterfaceType SelectedInterface
        {
            get { return connectionManager.Type; }
        }

        public bool IsEnglishSelected
        {
            get { return Settings.Default.ApplicationCulture == null || Settings.Default.ApplicationCulture.TwoLetterISOLanguageName == "en"; }
        }

        public void AddNode(CommunicationNode node)
        {
            lock (nodeList)
            {
                nodeList.Add(node);
                if (SelectedInterface == InterfaceType.Ethernet_Interface)
                    EthNodeList.Add(node);
            }
            lock (TotalAxisList)
            {
                foreach (DriveAxis axis in node)
                    TotalAxisList.Add(axis);
            }
            OnPropertyChanged("NodeCount");
        }

        public void RemoveNode(CommunicationNode node)
        {
            lock (TotalAxisList)
            {
                foreach (DriveAxis axis in node)
                {
                    TotalAxisList.Remove(axis);
                    MonitoredAxisList.Remove(axis);
                }
            }
            lock (nodeList)
            {
                nodeList.Remove(node);
                EthNodeList.Remove(node);
            }
            OnPropertyChanged("NodeCount");
        }

        #endregion Nodes and axes

        #region Node detection

        /// <summary>
        /// On EtherCAT every slave, on the other links the node that the node dialog picks, is asked
        /// for its firmware name; names[id - 1] is the package of node id, string.Empty for the IDs
        /// below it that aren't asked or don't answer. error is set when no node answers.
        /// On Ethernet each address of the range that the Ethernet node dialog gives is asked; each
        /// one that answers is added to EthIpList and to names, in that order: TreeViewManager
        /// builds the next node (NodeID = EthNodeList.Count) at EthIpList[NodeID].
        /// </summary>
        public void SelectNode(ref List<string> names, ref List<bool> isDM2020, ref bool error)
        {
            List<byte> ids = new List<byte>();
            if (SelectedInterface == InterfaceType.EtherCAT_Interface)
            {
                for (int id = 1; id <= connectionManager.Connection.SlaveCount; id++)
                    ids.Add((byte)id);
            }
            else if (SelectedInterface == InterfaceType.Ethernet_Interface)
            {
                foreach (string ip in PickEthAddressesByDialog())
                {
                    string firmware = ReadFirmwareName(new CommunicationNode(ip, (byte)EthIpList.Count));
                    if (firmware != null)
                    {
                        EthIpList.Add(ip);
                        names.Add(PackagePath(firmware));
                        isDM2020.Add(firmware.Contains("dm2020"));
                    }
                }
            }
            else
            {
                PickNodeByDialog(ids);
            }
            for (int id = 1; id <= (ids.Count == 0 ? 0 : ids.Max()); id++)
            {
                string firmware = ids.Contains((byte)id) ? ReadFirmwareName(new CommunicationNode((byte)id)) : null;
                names.Add(firmware == null ? string.Empty : PackagePath(firmware));
                isDM2020.Add(firmware != null && firmware.Contains("dm2020"));
            }
            error = names.All(n => n == string.Empty);
        }

        private void PickNodeByDialog(List<byte> ids)
        {
            NodeSelectViewModel nodeSelect = new NodeSelectViewModel(NodeCount + 1);
            if (ServiceLocator.Resolve<IDialogService>().ShowDialog<View.NodeSelectDialog>(this, nodeSelect) == true)
            {
                NodeID = nodeSelect.NodeID;
                ids.Add(nodeSelect.NodeID);
            }
        }

        /// <summary>The addresses from the first to the last one typed in the Ethernet node dialog; none when it is cancelled.</summary>
        private List<string> PickEthAddressesByDialog()
        {
            NodeEthSelectViewModel range = new NodeEthSelectViewModel();
            if (ServiceLocator.Resolve<IDialogService>().ShowDialog<View.NodeEthSelectDialog>(this, range) == true)
                return range.Addresses;
            return new List<string>();
        }

        /// <summary>A serial link reaches one drive: node 1. isDx2020RS tells a DM2020 firmware.</summary>
        public void DetectRS232Node(ref List<string> names, ref bool isDx2020RS)
        {
            string firmware = ReadFirmwareName(new CommunicationNode(1));
            names.Add(firmware == null ? string.Empty : PackagePath(firmware));
            isDx2020RS = firmware != null && firmware.Contains("dm2020");
        }

        private string ReadFirmwareName(CommunicationNode node)
        {
            // The node's own handler for the open link (EtherCAT, Ethernet or CANopen SDO).
            SDOhandler handler = node.Handler;
            ODEntry name = new ODEntry(0x100A, 0x09, 0x40);
            lock (connectionManager.Connection)
            {
                int result = handler.SDOUpload(name);
                // An Ethernet gateway joins the link's gateway list when it is made: this one only
                // asks, so it leaves the list (TreeViewManager's node makes its own).
                if (handler is Valrolor.IO.Ethernet.EoESDOGateway)
                    handler.Dispose(node.NodeID);
                if (result != 0)
                    return null;
            }
            return ((string)name.getValue()).TrimEnd('\0', ' ');
        }

        private static string PackagePath(string firmware)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Version", firmware + ".zhm");
        }

        #endregion Node detection

        #region Connect and disconnect

        private DelegateCommand connectCommand;
        private DelegateCommand disconnectCommand;

        /// <summary>
        /// Toolbar Connect: the connection dialog picks the interface, port and baud rate (its OK
        /// stores them on the connection manager), then the link is opened; once it is up, the
        /// connection checker and the monitor thread run. The tree's connect item then finds the
        /// drives on it.
        /// </summary>
        public System.Windows.Input.ICommand ConnectCommand
        {
            get
            {
                if (connectCommand == null)
                    connectCommand = new DelegateCommand(ConnectExecuted, () => !connectionManager.IsConnected);
                return connectCommand;
            }
        }

        private void ConnectExecuted()
        {
            if (ServiceLocator.Resolve<IDialogService>().ShowDialog<View.ConnectionDialog>(this, new ConnectionDialogViewModel()) == true
                && connectionManager.Connect())
            {
                OnPropertyChanged("SelectedInterface");
                // As MainWindow's AutoDetect: the checker and monitor start, or resume after a Disconnect.
                IsDriveConnected = true;
            }
        }

        /// <summary>Toolbar Disconnect: the link is closed as on Exit.</summary>
        public System.Windows.Input.ICommand DisconnectCommand
        {
            get
            {
                if (disconnectCommand == null)
                    disconnectCommand = new DelegateCommand(DisconnectExecuted, () => connectionManager.IsConnected);
                return disconnectCommand;
            }
        }

        private void DisconnectExecuted()
        {
            ActivateSMICommunication();
            IsDriveConnected = false;
        }

        #endregion Connect and disconnect

        #region Upload

        private void Upload(CommunicationNode[] nodes)
        {
            UploadInProgress = true;
            foreach (CommunicationNode node in nodes)
            {
                foreach (DriveAxis axis in node)
                {
                    foreach (ODEntry entry in axis.OD.GetObjectList())
                    {
                        lock (connectionManager.Connection)
                        {
                            axis.Handler.SDOUpload(entry);
                        }
                    }
                }
            }
        }

        private void UploadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UploadInProgress = false;
            foreach (DriveAxis axis in TotalAxisList.ToArray())
            {
                foreach (AbstractViewModel vm in axis.RelatedVMList.ToArray())
                    vm.RefreshContent();
            }
        }

        #endregion Upload

        #region Connection state and background threads

        public bool DeviceConnected
        {
            get { return deviceConnected; }
            set { deviceConnected = value; OnPropertyChanged("DeviceConnected"); }
        }

        /// <summary>Set once the nodes are in the tree: the connection checker and the monitor thread start (or resume after a later connect).</summary>
        public bool IsDriveConnected
        {
            get { return isDriveConnected; }
            set
            {
                isDriveConnected = value;
                DeviceConnected = value;
                if (value && connectionChecker == null)
                {
                    connectionChecker = new ConnectionChecker(this);
                    monitorThread = new MonitorThread(this);
                    connectionChecker.Start();
                    connectionChecker.suspendChecker.Set();
                    monitorThread.Start();
                }
                else if (value)
                    RestartBackgoundWorker();
                OnPropertyChanged("IsDriveConnected");
            }
        }

        public void StopBackgoundWorker()
        {
            connectionChecker?.Suspend();
            monitorThread?.Suspend();
        }

        public void RestartBackgoundWorker()
        {
            connectionChecker?.Resume();
            monitorThread?.Resume();
        }

        public bool OffLineMode
        {
            get { return offLineMode; }
            set { offLineMode = value; OnPropertyChanged("OffLineMode"); }
        }

        /// <summary>File->Open without a drive: the program goes into (or back out of) offline mode.</summary>
        public void SwitchModeExecuted()
        {
            connectionManager.IsOffLineMode = !OffLineMode;
            OffLineMode = connectionManager.IsOffLineMode;
            App.IsOffline = OffLineMode;
        }

        /// <summary>When the program closes: the drives' link is let go, so their serial port is free again.</summary>
        public void ActivateSMICommunication()
        {
            StopBackgoundWorker();
            if (connectionManager.IsConnected)
                connectionManager.Disconnect();
        }

        /// <summary>
        /// After an axis is enabled or disabled, or a node goes away (false) or comes back (true):
        /// the tree's items show their axis's state again.
        /// </summary>
        public void RefreshTreeView(bool reconnect)
        {
            foreach (DriveAxis axis in TotalAxisList.ToArray())
            {
                foreach (AbstractViewModel vm in axis.RelatedVMList.ToArray())
                    vm.IsActiveRefresh();
            }
            if (reconnect && ActiveVM != null)
                ActiveVM.RefreshContent();
        }

        public void NotifyAccessLevelChanged()
        {
            ServiceLocator.Resolve<IMessageBroker>().NotifyColleagues("AccessLevelChanged");
        }

        public void Dispose()
        {
            connectionChecker?.TerminateAndWait();
            monitorThread?.TerminateAndWait();
            bwUploadAll.Dispose();
            bwUploadSingleNode.Dispose();
        }

        #endregion Connection state and background threads

        #region Monitors

        public void AddMonitor(AbstractViewModel viewModel)
        {
            lock (ActiveMonitors)
            {
                ActiveMonitors.Add(viewModel);
            }
        }

        public void RemoveMonitor(AbstractViewModel viewModel)
        {
            lock (ActiveMonitors)
            {
                ActiveMonitors.Remove(viewModel);
            }
        }

        #endregion Monitors

        #region Shown items

        /// <summary>The tree's connect item (a TreeViewItem).</summary>
        public object ConnectItem { get; set; }

        /// <summary>The screen picked in the tree (its title and view); the main window shows it.</summary>
        public ShellContent ActiveItem
        {
            get { return activeItem; }
            set { activeItem = value; OnPropertyChanged("ActiveItem"); OnPropertyChanged("ActiveView"); }
        }
        private ShellContent activeItem;

        /// <summary>The view of the picked screen; its DataContext is the screen's view model.</summary>
        public System.Windows.Controls.Control ActiveView
        {
            get { return activeItem?.View; }
        }

        public AbstractViewModel ActiveVM { get; set; }

        public bool TerminalIsOpen { get; set; }

        public bool IsKeyDownSpecialCombination { get; set; }

        public string SpecialModeLabel
        {
            get { return specialModeLabel; }
            set { specialModeLabel = value; OnPropertyChanged("SpecialModeLabel"); }
        }

        #endregion Shown items
    }
}
