/*
 * Lets the user pick a fieldbus node ID from a list, or choose the "Auto Scan..." entry and scan
 * the bus for nodes in the background. AutoScanCommand runs connectionManager.ScanNodes on a
 * BackgroundWorker and hands it the worker itself. Progress events update BarProgress and a
 * found-nodes label. When the scan ends, a message box lists the IDs found, or says none were
 * found, and then IsAutoScanInProgress is cleared. The "Auto Scan..." string is both the first
 * list entry and the test for IsAutoScanSelected, so the two must stay identical.
 */
using Valrolor.DriveManager.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager.ViewModel
{
    public class NodeSelectViewModel : AbstractViewModel
    {
        private string nodeName;
        /// <summary>
        /// Starts at 127, the last ID in IdNumberList. nodeIDDisplay below starts at the matching
        /// text.
        /// </summary>
        private byte nodeID = 127;
        private string nodeIDDisplay = "127";
        private bool isAutoScanInProgress = false;
        private ICommand autoScanCommand;
        private ICommand cancelAutoScan;
        /// <summary>
        /// Created on the first scan and reused for every later one, so its three handlers are
        /// attached only once.
        /// </summary>
        public BackgroundWorker findNodes;

        private short barProgress;
        public NodeSelectViewModel(int nodesCount)
            : base()
        {
            // nodesCount only builds the default name, e.g. 2 gives "Node2".
            this.NodeName = "Node" + nodesCount.ToString();
            IdNumberList = new List<string>();
            IdNumberList.Add("Auto Scan...");
            // The loop stops at 127, before a byte could wrap, so the list holds the scan entry
            // plus "1" to "127": 128 strings in all.
            for (byte i = 1; i < 128; i++)
            {
                IdNumberList.Add(i.ToString());
            }
        }

        public List<string> IdNumberList { get; set; }

        public string NodeName
        {
            get { return this.nodeName; }
            set
            {
                this.nodeName = value;
                OnPropertyChanged("NodeName");
            }
        }

        public byte NodeID
        {
            get { return nodeID; }
            set
            {
                nodeID = value;
                OnPropertyChanged("NodeID");
            }
        }

        public string NodeIDDisplay
        {
            get { return nodeIDDisplay; }
            set
            {
                this.nodeIDDisplay = value;
                // The scan entry has no number, so NodeID keeps its last value while it is
                // selected.
                if (value != "Auto Scan...")
                {
                    // This writes the backing field directly, which skips the NodeID setter, so
                    // NodeID is notified by hand on the next line. Byte.TryParse sets the value to
                    // 0 when the text is not a number from 0 to 255.
                    Byte.TryParse(value, out nodeID);
                    OnPropertyChanged("NodeID");
                }
                OnPropertyChanged("NodeIDDisplay");
                // IsAutoScanSelected is derived from this property and has no setter of its own,
                // so its change is raised here.
                OnPropertyChanged("IsAutoScanSelected");
            }
        }

        public bool IsCanConnection
        {
            get
            {
                // True for both the plain CAN interface type and the Ixxat type.
                return (connectionManager.Type == Valrolor.IO.InterfaceType.IXXAT_Interface);
            }
        }


        public bool IsAutoScanSelected
        {
            get { return (this.NodeIDDisplay == "Auto Scan..."); }
        }


        public bool IsAutoScanInProgress
        {
            get { return this.isAutoScanInProgress; }
            set
            {
                isAutoScanInProgress = value;
                OnPropertyChanged("IsAutoScanInProgress");
                // The inverse property is computed, so it must be notified together with this one.
                OnPropertyChanged("IsNotAutoScanInProgress");
            }
        }

        public bool IsNotAutoScanInProgress
        {
            get { return !IsAutoScanInProgress; }
        }

        public ICommand AutoScanCommand
        {
            get
            {
                if (this.autoScanCommand == null)
                    this.autoScanCommand = new DelegateCommand(AutoScanCommandExecuted, AutoScanCommandCanExecute);
                return this.autoScanCommand;
            }
        }

        bool AutoScanCommandCanExecute()
        {
            // Only the "Auto Scan..." entry enables scanning. A numeric ID disables the command.
            return (IsAutoScanSelected);
        }

        public ICommand CancelAutoScan
        {
            get
            {
                if (this.cancelAutoScan == null)
                    this.cancelAutoScan = new DelegateCommand(CancelAutoScanExecuted, CancelAutoScanCanExecute);
                return this.cancelAutoScan;
            }
        }

        bool CancelAutoScanCanExecute()
        {
            return true;
        }

        void CancelAutoScanExecuted()
        {
            try
            {

                // CancelAsync only sets the worker's CancellationPending flag. The scan ends, and
                // RunWorkerCompleted runs, only when ScanNodes returns.
                if (findNodes != null && findNodes.IsBusy)
                {
                    findNodes.CancelAsync();
                }

            }
            catch
            {
            }
        }
        
        void AutoScanCommandExecuted()
        {
            // Set before the worker starts, so the UI shows the scan in progress from its very
            // first progress event.
            this.IsAutoScanInProgress = true;

            if (this.findNodes == null)
            {
                this.findNodes = new BackgroundWorker();
                this.findNodes.WorkerReportsProgress = true;
                this.findNodes.WorkerSupportsCancellation = true;
                this.findNodes.DoWork +=
                    new DoWorkEventHandler(findNodes_DoWork);
                this.findNodes.ProgressChanged +=
                    new ProgressChangedEventHandler(findNodes_ProgressChanged);
                this.findNodes.RunWorkerCompleted +=
                    new RunWorkerCompletedEventHandler(findNodes_RunWorkerCompleted);
            }
            this.findNodes.RunWorkerAsync();
        }

        public short BarProgress
        {
            get { return barProgress; }
            set
            {
                barProgress = value;
                OnPropertyChanged("BarProgress");
            }
        }

        private string lblInfo;
        public string LblInfo
        {
            get { return lblInfo; }
            set
            {
                lblInfo = value;
                OnPropertyChanged("LblInfo");
            }
        }


        private void findNodes_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread. Whatever ScanNodes returns becomes e.Result, which
            // RunWorkerCompleted casts to LinkedList<uint>.
            e.Result = connectionManager.ScanNodes(findNodes);

        }

        private void findNodes_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ApplicationSettingsManager settings = new ApplicationSettingsManager();
            int idFound = 0;
            int count = 0;
            try
            {
                // The bar is set before the casts below, so if UserState is not a boxed int, the
                // bar still moves and only the label stays stale.
                this.BarProgress = (short)e.ProgressPercentage;
                count = (int)e.UserState;
                // Maps the percentage back onto IDs 1 to 127. Adding 0.499999 before the
                // truncating cast rounds to the nearest ID; for example, 100% gives 127 +
                // 0.499999, which becomes 127. The label then reads as "found count / ID reached".
                idFound = (int)((float)e.ProgressPercentage / (100.0 / 127.0) + 0.499999);

                if (settings.GetLanguage() == "en")
                    this.LblInfo = "Found Nodes: " + count.ToString() + " / " + idFound.ToString();
                else
                    this.LblInfo = "Nodi Trovati: " + count.ToString() + " / " + idFound.ToString();
            }
            catch { }
        }
        private void findNodes_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ApplicationSettingsManager settings = new ApplicationSettingsManager();
            String nodes = "";
            LinkedList<uint> nodeIdList = new LinkedList<uint>();

            string str;
            // Built first because it is shown both for an empty result and from the catch block.
            if (settings.GetLanguage() == "en")
                str = "No Nodes Founded.\n\nTry to change Baudrate.";
            else
                str = "Nessun Nodo trovato.\n\nProvare a cambiare Baudrate.";

            try
            {
                // Reading e.Result throws when the worker was cancelled or DoWork threw, and a
                // null result fails on Count. Either way the catch shows the "no nodes" message.
                nodeIdList = (LinkedList<uint>)e.Result;

                if (nodeIdList.Count == 0)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                        str,
                        "CANOpen Node List",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    uint nodeListCount = 0;
                    String results;
                    foreach (uint i in nodeIdList)
                    {
                        // The post-increment skips the separator only before the first ID. For
                        // example, {3, 5, 10} gives "3, 5, 10" and a count of 3.
                        if (nodeListCount++ != 0)
                            nodes += ", ";
                        nodes += i.ToString();
                    }

                    // Picks the plural wording for more than one node.
                    if (nodeListCount > 1)
                    {
                        if (settings.GetLanguage() == "en")
                            results = nodeListCount.ToString() + " Nodes Founded (ID:";
                        else
                            results = "Trovati " + nodeListCount.ToString() + " Nodi (ID: ";
                    }
                    else
                    {
                        if (settings.GetLanguage() == "en")
                            results = nodeListCount.ToString() + " Node Founded (ID:";
                        else
                            results = "Trovato " + nodeListCount.ToString() + " Nodo (ID: ";
                    }

                    MessageBox.Show(Application.Current.MainWindow,
                        results + nodes + ")",
                        "CANOpen Node List",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch
            {
                MessageBox.Show(Application.Current.MainWindow,
                    str,
                    "CANOpen Node List",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // MessageBox.Show is modal, so the in-progress flag clears only after the user closes
            // the dialog.
            this.IsAutoScanInProgress = false;


        }
    }
}
