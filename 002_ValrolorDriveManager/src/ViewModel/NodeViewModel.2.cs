/*
 * Lets the user pick a node ID from a list of 1 to 127 or find IDs by scanning the bus, and
 * carries a node's name and ID into a plain view model. NodeSelectViewModel keeps a display string
 * and a byte ID in step. Selecting the "Auto Scan..." entry enables the scan command. That command
 * starts a BackgroundWorker: DoWork hands the scan to the connection manager, progress reports
 * drive a progress bar and a found/total label, and completion shows the found IDs in a message
 * box. IsAutoScanInProgress stays true from the start of a scan until the completion handler ends.
 * NodeViewModel only copies a node's name, ID and, when built from a CommunicationNode, its EthIp.
 */
using System;
using System.Collections.Generic;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    using System.Collections.Generic;
    using Valrolor.DriveManager.Service;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using Xceed.Wpf.Toolkit;
    using Valrolor.DriveManager.View;

    public class NodeSelectViewModel : AbstractViewModel
    {
        /// <summary>
        /// Name of the node
        /// </summary>
        private string nodeName;

        /// <summary>
        /// True from the moment AutoScanCommandExecuted runs until findNodes_RunWorkerCompleted
        /// ends; set only through the property so that both it and its negation are notified.
        /// </summary>
        private bool isAutoScanInProgress = false;

        private ICommand autoScanCommand;
        private ICommand cancelAutoScan;

        /// <summary>
        /// Null until the first scan, which CancelAutoScanExecuted checks; created once and then
        /// reused, so its three handlers are attached exactly once.
        /// </summary>
        public BackgroundWorker findNodes;

        private short barProgress = 0;
        private string lblInfo;

        public NodeSelectViewModel(int nodesCount)
        {
            // The default name is "Node" followed by the count passed in, e.g. 3 gives "Node3".
            this.NodeName = "Node" + nodesCount.ToString();

            // Index 0 is the "Auto Scan..." entry, followed by "1" through "127"; the byte loop
            // starts at 1 and stops after 127, so 0 is never offered.
            IdNumberList = new List<string>();
            IdNumberList.Add("Auto Scan...");
            for (byte i = 1; i < 128; i++)
                IdNumberList.Add(i.ToString());
        }

        /// <summary>
        /// Both start at 127 and must agree; the NodeIDDisplay setter keeps them in step when the
        /// user picks from IdNumberList.
        /// </summary>
        private byte nodeID = 127;
        private string nodeIDDisplay = "127";

        public List<string> IdNumberList { get; set; }

        /// <summary>
        /// Gets/Sets the Node name
        /// </summary>
        public string NodeName
        {
            get
            {
                return this.nodeName;
            }
            set
            {
                this.nodeName = value;
                OnPropertyChanged("NodeName");
            }
        }

        public byte NodeID
        {
            get
            {
                return this.nodeID;
            }
            set
            {
                this.nodeID = value;
                OnPropertyChanged("NodeID");
            }
        }

        /// <summary>
        /// Gets/Sets the displayed Node ID
        /// </summary>
        public string NodeIDDisplay
        {
            get
            {
                return this.nodeIDDisplay;
            }
            set
            {
                this.nodeIDDisplay = value;
                // This text must match the first IdNumberList entry and the test in
                // IsAutoScanSelected; choosing it leaves nodeID at its previous value.
                if (value != "Auto Scan...")
                {
                    // Writes the field directly, bypassing the NodeID setter, so NodeID is raised
                    // by hand; byte.TryParse leaves 0 in nodeID for text that is not a number from
                    // 0 to 255.
                    byte.TryParse(value, out this.nodeID);
                    OnPropertyChanged("NodeID");
                }
                OnPropertyChanged("NodeIDDisplay");
                // Raised on every change because the scan command's CanExecute reads
                // IsAutoScanSelected.
                OnPropertyChanged("IsAutoScanSelected");
            }
        }

        public bool IsCanConnection
        {
            get
            {
                // True for both the CAN and CAT interface types of the connection manager
                // inherited from the base view model.
                return (this.connectionManager.Type == IO.InterfaceType.CAN) || (this.connectionManager.Type == IO.InterfaceType.CAT);
            }
        }

        public bool IsAutoScanSelected
        {
            get
            {
                if (this.nodeIDDisplay == "Auto Scan...")
                    return true;
                else return false;
            }
        }

        public bool IsAutoScanInProgress
        {
            get
            {
                return this.isAutoScanInProgress;
            }
            set
            {
                this.isAutoScanInProgress = value;
                // IsNotAutoScanInProgress is derived from this flag, so it is notified alongside.
                OnPropertyChanged("IsAutoScanInProgress");
                OnPropertyChanged("IsNotAutoScanInProgress");
            }
        }

        public bool IsNotAutoScanInProgress
        {
            get
            {
                return !IsAutoScanInProgress; 
            }
        }

        public ICommand AutoScanCommand
        {
            get
            {
                if (autoScanCommand == null)
                {
                    autoScanCommand = new DelegateCommand(AutoScanCommandExecuted, AutoScanCommandCanExecute);
                }
                return autoScanCommand;
            }
        }
        /// <summary>
        /// Scanning is offered only while the "Auto Scan..." entry is selected; whether a scan is
        /// already running is not checked here.
        /// </summary>
        private bool AutoScanCommandCanExecute()
        {
            return IsAutoScanSelected;
        }

        public ICommand CancelAutoScan
        {
            get
            {
                if (cancelAutoScan == null)
                {
                    cancelAutoScan = new DelegateCommand(CancelAutoScanExecuted, CancelAutoScanCanExecute);
                }
                return cancelAutoScan;
            }
        }
        private bool CancelAutoScanCanExecute()
        {
            return true;
        }

        /// <summary>
        /// CancelAsync only sets the worker's cancellation flag; stopping is up to the code running
        /// in DoWork, and RunWorkerCompleted still fires afterwards. Exceptions here are ignored.
        /// </summary>
        private void CancelAutoScanExecuted()
        {
            try
            {
                if (findNodes != null)
                    if (findNodes.IsBusy)
                        findNodes.CancelAsync();
            }
            catch
            {}
        }

        private void AutoScanCommandExecuted()
        {
            // Set before the worker starts so the UI shows the scan at once; only
            // findNodes_RunWorkerCompleted clears it.
            this.IsAutoScanInProgress = true;

            if (this.findNodes == null)
            {
                this.findNodes = new BackgroundWorker();
                this.findNodes.WorkerReportsProgress = true;
                this.findNodes.WorkerSupportsCancellation = true;

                this.findNodes.DoWork += findNodes_DoWork;
                this.findNodes.ProgressChanged += findNodes_ProgressChanged;
                this.findNodes.RunWorkerCompleted += findNodes_RunWorkerCompleted;
            }
            // RunWorkerAsync throws while the worker is still busy, so a new scan must wait until
            // the previous one has completed.
            this.findNodes.RunWorkerAsync();
        }

        public short BarProgress
        {
            get
            {
                return this.barProgress;
            }
            set
            {
                this.barProgress = value;
                OnPropertyChanged("BarProgress");
            }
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


        private void findNodes_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // Runs on a thread-pool thread; the worker is passed in so the scan can report
            // progress and see cancellation. Its return value becomes e.Result, and the completion
            // handler casts it to LinkedList<uint>.
            e.Result = connectionManager.ScanNodes(worker);                 
        }

        private void findNodes_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Valrolor.DriveManager.Service.ApplicationSettingsManager appsettings = new ApplicationSettingsManager();
            int totalNds = 0;
            int nds = 0;

            try
            {
                // Raised on the thread that started the worker. The bar is updated before
                // UserState is cast to int, so a UserState of another type still moves the bar but
                // leaves the label unchanged.
                this.BarProgress = (short)e.ProgressPercentage;
                nds = (int)e.UserState;
                // The total is the percentage divided by the constant; adding 0.499999 before the
                // int cast rounds to nearest, with exact halves going down. For example, 50% gives
                // 63.5 + 0.499999 = 63.999999, which casts to 63.
                totalNds  = (int) ((float)e.ProgressPercentage/0.7874015748031497 + 0.499999);
                // The label is in English when the stored language is "en" and in Italian
                // otherwise.
                if (appsettings.GetLanguage() == "en")
                    LblInfo = "Found Nodes: " + nds.ToString() + " / " + totalNds.ToString();
                else
                    LblInfo = "Nodi Trovati: " + nds.ToString() + " / " + totalNds.ToString();
            }
            catch
            {

            }

        }

        void findNodes_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Valrolor.DriveManager.Service.ApplicationSettingsManager appsettings = new ApplicationSettingsManager();
            string nodesFounded = "";
            uint nds = 0;
            string message;
            LinkedList<uint> nodeList = new LinkedList<uint>();

            // The no-nodes message is prepared first because it is shown both for an empty result
            // and for any failure in the block below.
            if (appsettings.GetLanguage() == "en")
                message = "No Nodes Founded.\n\nTry to change Baudrate.";
            else
                message = "Nessun Nodo trovato.\n\nProvare a cambiare Baudrate.";

            try
            {
                // Reading e.Result throws when DoWork failed or the scan was cancelled; that lands
                // in the catch, which shows the no-nodes message.
                nodeList = (LinkedList<uint>)e.Result;

                if (nodeList.Count == 0)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, message,
                            "CANOpen Node List", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    foreach (uint ndid in nodeList)
                    {
                        // nds counts the IDs while the list is built; the post-increment puts a
                        // separator before every ID but the first, e.g. IDs 3 and 5 give "3, 5"
                        // with nds = 2.
                        if (nds++ != 0)
                            nodesFounded += ", ";
                        nodesFounded += ndid.ToString();
                    }

                    string txt;

                    // Plural wording is used for more than one node; with IDs 3 and 5 the English
                    // text becomes "2 Nodes Founded (ID:3, 5)".
                    if (nds > 1)
                    {
                        if (appsettings.GetLanguage() == "en")
                            txt = nds.ToString() + " Nodes Founded (ID:";
                        else
                            txt = "Trovati " + nds.ToString() + " Nodi (ID: ";
                    }
                    else
                    {
                        if (appsettings.GetLanguage() == "en")
                            txt = nds.ToString() + " Node Founded (ID:";
                        else
                            txt = "Trovato " + nds.ToString() + " Nodo (ID: ";
                    }
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, txt + nodesFounded + ")",
                        "CANOpen Node List", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, message,
                        "CANOpen Node List", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            // Cleared after every outcome handled above: nodes found, none found, or a failure.
            this.IsAutoScanInProgress = false;
        }
    }

    public class NodeViewModel : AbstractViewModel
    {
        /// <summary>
        /// Only the name and ID are set; IP is not assigned by this constructor.
        /// </summary>
        public NodeViewModel(string nodeName, byte nodeID)
        {
            ViewModelName = nodeName;
            NodeID = nodeID;
        }

        /// <summary>
        /// Copies NodeName, NodeID and EthIp from the communication node.
        /// </summary>
        public NodeViewModel(CommunicationNode node)
        {
            ViewModelName = node.NodeName;
            NodeID = node.NodeID;
            IP = node.EthIp;
        }
    }
}
