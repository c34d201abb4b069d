/*
 * Scans every slave on the connected EtherCAT bus over SDO and builds a tree of communication
 * nodes, each with one or two axis entries. It then fills the firmware choice list with matching
 * package versions from the temp version folder and preselects the highest. The scan runs on the
 * UI thread inside AutoScanCommand, then starts bwInitialize: its DoWork filters the .zhm file
 * names and its completion publishes the list and the selection. Depending on mode flags read live
 * from step2ViewModel, the scan also checks the drives against a loaded .zcm configuration or
 * writes a new one. TryGoNext unpacks the package named by the chosen version, unless a file was
 * picked by hand.
 */
using BootLoaderEtherCAT.HexFile;
using BootLoaderEtherCAT.Model;
using BootLoaderEtherCAT.Resources;
using BootLoaderEtherCAT.View;
using Ionic.Zip;
using Ionic.Zlib;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.EtherCAT;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml;
using Xceed.Wpf.Toolkit;
using OFD = System.Windows.Forms.OpenFileDialog;
using VMessageBox = Xceed.Wpf.Toolkit.MessageBox;
using WApp = System.Windows.Application;

namespace BootLoaderEtherCAT.ViewModel
{
    /// <summary>
    /// Wizard step view model. It takes its connection and the shared boot loader view model from
    /// the step2ViewModel passed in, and reads that object's mode flags on every access instead of
    /// copying them.
    /// </summary>
    class step3ViewModel : WizardViewModelBase
    {
        /// <summary>
        /// Working folder for packages: the user-level TEMP variable plus a fixed subpath that
        /// already ends in a backslash. Scans look for .zhm files here, and UnZipFile extracts each
        /// archive into a subfolder named after it, so paths are built by plain concatenation.
        /// </summary>
        string TempDir = System.Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\";
        /// <summary>
        /// Folder beside the running executable; it is used only as the starting folder of the
        /// manual file dialog.
        /// </summary>
        string AppPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Version\";
        /// <summary>
        /// Values read from the slave scanned last. They are fields, so they keep the previous
        /// slave's values until overwritten.
        /// </summary>
        uint deviceType;
        ushort fpgaVer;
        /// <summary>
        /// Firmware name of the first axis of the slave scanned last. TryGoNext classifies the
        /// hardware from this single value, so with several slaves on the bus the last one scanned
        /// decides which package is unpacked.
        /// </summary>
        string FwAxis1 = string.Empty;
        /// <summary>
        /// Highest version found so far. It is reset at the start of each worker run.
        /// </summary>
        string LastestFw = string.Empty;
        BackgroundWorker bwInitialize = new BackgroundWorker();
        string selectFirmware = string.Empty;
        private step2ViewModel vm2;
        public BootLoaderEcatViewModel bootLoaderViewModel;
        public ConnectionManager connectionManager;
        string nodeName;
        string selectedNode;
        bool isKeepAlive;
        byte nodeID = 1;
        bool isTreeNotEmpty;
        bool isRed;
        bool isGreen;
        bool isAutoScanModeActive;
        bool isOnlyOneNodePresent;
        bool enableSpecialFeature;
        bool isManualSelectionFileEnabled;
        string selectionFilePath = string.Empty;
        List<CommunicationNode> tmpNodeList = new List<CommunicationNode>();
        /// <summary>
        /// Version strings gathered from package names. A DU or SP build keeps its suffix, e.g.
        /// "1.0.5_DU", so that TryGoNext can rebuild the exact file name. The list is cleared at
        /// the start of each worker run.
        /// </summary>
        List<string> tmpFirmwaresAvailable = new List<string>();
        /// <summary>
        /// Collection bound to the view. It is replaced as a whole in the worker's completion
        /// handler instead of being filled from the worker thread.
        /// </summary>
        ObservableCollection<string> firmwaresAvailable = new ObservableCollection<string>();
        string configurationFileName = String.Empty;
        /// <summary>
        /// Set during a scan when a slave's FPGA version falls in the tested ranges. It hides older
        /// versions, and for most drive families DU builds, from the list. Nothing here sets it
        /// back to false, so once true it stays true for this instance.
        /// </summary>
        bool exludeDUVersions;

        /// <summary>
        /// Both references are copied once here, so step 2 must already hold its connection manager
        /// and boot loader view model. The worker handlers are wired once, so every scan reuses the
        /// same BackgroundWorker.
        /// </summary>
        public step3ViewModel(step2ViewModel vm2)
        {
            this.vm2 = vm2;
            bootLoaderViewModel = vm2.bootLoaderViewModel;
            connectionManager = vm2.connectionManager;
            bwInitialize.DoWork += new DoWorkEventHandler(bwInitialize_DoWork);
            bwInitialize.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwInitialize_RunWorkerCompleted);
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that called RunWorkerAsync, which is the UI
        /// thread in the scan command. The new collection and the second SelectFirmware assignment
        /// therefore reach the bindings from there.
        /// </summary>
        void bwInitialize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                VMessageBox.Show(WApp.Current.MainWindow, e.Error.Message);
                tmpFirmwaresAvailable.Clear();
                LastestFw = string.Empty;
            }
            firmwaresAvailable = new ObservableCollection<string>();
            foreach (string fw in tmpFirmwaresAvailable)
            {
                firmwaresAvailable.Add(fw);
            }
            this.OnPropertyChanged("FirmwaresAvailable");
            this.SelectFirmware = LastestFw;
        }

        /// <summary>
        /// Worker body. It filters packages for the nodes in TmpNodeList and flags the case of a
        /// single node; IsOnlyOneNodePresent is only ever set to true here.
        /// </summary>
        void bwInitialize_DoWork(object sender, DoWorkEventArgs e)
        {
            PopulateFirmWareList();
            if (TmpNodeList.Count == 1)
                IsOnlyOneNodePresent = true;
        }

        /// <summary>
        /// Builds tmpFirmwaresAvailable from the package names in TempDir that match each scanned
        /// node's Fw tag, then picks the highest. Names split on underscores:
        /// "dw2020_gen_dam_&lt;ver&gt;_ecat" gives five fields with the version in field 3, while
        /// "dw2020_gen_&lt;ver&gt;_ecat" gives four fields with the version in field 2.
        /// </summary>
        private void PopulateFirmWareList()
        {
            tmpFirmwaresAvailable.Clear();
            LastestFw = string.Empty;
            foreach (CommunicationNode node in TmpNodeList)
            {
                //se dw2020 controllo versione
                if (node.Fw.Contains("dw2020"))
                {
                    // When the tag contains "dam" or "das", the first three fields must equal the
                    // tag, so "dw2020_gen_dam" matches "dw2020_gen_dam_<ver>_ecat.zhm". Other tags
                    // compare the first two fields of four-field names only, so "dw2020_gen" does
                    // not match the five-field dam and das files.
                    foreach (string zhmFile in Directory.GetFiles(TempDir, @"dw2020*.zhm"))
                    {
                        bool isAvailable = false;
                        string[] tmpField = Path.GetFileNameWithoutExtension(zhmFile).Split('_');
                        if (node.Fw.Contains("dam") || node.Fw.Contains("das"))
                        {
                            if (String.Compare(node.Fw, tmpField[0] + "_" + tmpField[1] + "_" + tmpField[2]) == 0) { isAvailable = true; } else { isAvailable = false; }
                        }
                        else
                        {
                            if (tmpField.Length == 4 && String.Compare(node.Fw, tmpField[0] + "_" + tmpField[1]) == 0) { isAvailable = true; } else { isAvailable = false; }
                        }
                        if (isAvailable == true)
                        {
                            bool checkList = false;
                            // Skips a version already in the list. The field holding the version
                            // depends on whether the name had four or five parts.
                            foreach (string version in tmpFirmwaresAvailable)
                            {
                                if (tmpField.Length == 4)
                                {
                                    if (String.Compare(version, tmpField[2]) == 0)
                                        checkList = true;
                                }
                                else if (tmpField.Length == 5)
                                {
                                    if (String.Compare(version, tmpField[3]) == 0)
                                        checkList = true;
                                }
                            }
                            if (checkList == false)
                            {
                                SoftwareVersion version1 = null;
                                SoftwareVersion version2 = null;

                                if (tmpField.Length == 4)
                                    version1 = new SoftwareVersion(tmpField[2]);
                                else if (tmpField.Length ==5)
                                    version1 = new SoftwareVersion(tmpField[3]);

                                // In this branch the cutoff is 1.0.8 when exclusion is on. A file
                                // whose version compares lower is left out, and no DU check is
                                // made here.
                                version2 = new SoftwareVersion(1, 0, 8);

                                if (exludeDUVersions == false || version1 >= version2)
                                {
                                    if (tmpField.Length == 4)
                                        tmpFirmwaresAvailable.Add(tmpField[2]);
                                    else if (tmpField.Length == 5)
                                        tmpFirmwaresAvailable.Add(tmpField[3]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For other drives only names ending in "ecat.zhm" are considered, and the
                    // first two fields must equal the node tag. Example: tag "ds2020_sa" matches
                    // "ds2020_sa_1.0.5_ecat.zhm"; field 2 is the version and field 3 is either
                    // "ecat" or a build suffix such as DU or SP.
                    foreach (string zhmFile in Directory.GetFiles(TempDir, @"*ecat.zhm"))
                    {
                        string[] tmpField = Path.GetFileNameWithoutExtension(zhmFile).Split('_');
                        if (String.Compare(node.Fw, tmpField[0] + "_" + tmpField[1]) == 0)
                        {
                            bool checkList = false;
                            // The duplicate test compares only the bare version in field 2, but DU
                            // and SP entries are stored with their suffix. As a result, a plain
                            // build and its DU or SP build of the same version can both appear.
                            foreach (string version in tmpFirmwaresAvailable)
                            {
                                if (String.Compare(version, tmpField[2]) == 0)
                                    checkList = true;
                            }
                            if (checkList == false)
                            {
                                SoftwareVersion version1 = null;
                                SoftwareVersion version2 = null;
                                version1 = new SoftwareVersion(tmpField[2]);
                                // Cutoffs per drive family when exclusion is on: 1.0.4 for ds2020,
                                // 1.0.0 for dr2020 and di2020, and 2.0.1 for all others. Example:
                                // with exclusion on, a dm2020_sa file of version 2.0.0 is skipped
                                // and one of 2.0.1 is kept.
                                if (node.Fw.Contains("ds2020"))
                                    version2 = new SoftwareVersion(1, 0, 4);
                                else if (node.Fw.Contains("dr2020"))
                                    version2 = new SoftwareVersion(1, 0, 0);
                                else if (node.Fw.Contains("di2020"))
                                    version2 = new SoftwareVersion(1, 0, 0);
                                else
                                    version2 = new SoftwareVersion(2, 0, 1);

                                // With exclusion off, every matching file is listed. With it on,
                                // the version must reach the cutoff and field 3 must not be
                                // exactly "DU"; this test is case-sensitive.
                                if (exludeDUVersions == false || 
                                    (version1 >= version2 && String.Compare("DU", tmpField[3]) != 0))
                                {
                                   // A DU or SP suffix in any letter case is kept in the entry,
                                   // e.g. "1.0.5_DU". Any other field 3, such as "ecat", adds only
                                   // the bare version.
                                   if (String.Compare("du", tmpField[3].ToLower()) == 0)
                                    {
                                        tmpFirmwaresAvailable.Add(tmpField[2] + "_" + tmpField[3]);
                                    }
                                    else if (String.Compare("sp", tmpField[3].ToLower()) == 0)
                                    {
                                        tmpFirmwaresAvailable.Add(tmpField[2] + "_" + tmpField[3]);
                                    }
                                    else
                                        tmpFirmwaresAvailable.Add(tmpField[2]);
                                }
                            }
                        }
                    }
                }
            }

            // Running maximum over the gathered list. The first entry seeds LastestFw, and each
            // later entry replaces it only if SoftwareVersion compares it greater. An exception
            // from the comparison is swallowed and keeps the current value; the constructors sit
            // outside the try, so their exceptions are not caught here.
            foreach (string fw in tmpFirmwaresAvailable)
            {
                if (LastestFw == String.Empty)
                {
                    LastestFw = fw;
                }
                else
                {
                    SoftwareVersion first = null;
                    SoftwareVersion second = null;
                    first = new SoftwareVersion(fw);
                    second = new SoftwareVersion(LastestFw);
                    try
                    {
                        if (first > second) { LastestFw = fw; }
                    }
                    catch
                    {
                    }
                }
            }
            // Set here on the worker thread, which also pushes the value into bootLoaderViewModel;
            // the completion handler sets it again on the UI thread.
            SelectFirmware = LastestFw;

        }

        /// <summary>
        /// Returns the live list, not a copy; the tree view is bound to this same instance.
        /// </summary>
        public List<CommunicationNode> TmpNodeList
        {
            get
            {
                return tmpNodeList;
            }
        }

        #region DelegateCommand AutoScanCommand

        ICommand autoScanCommand;

        public ICommand AutoScanCommand
        {
            get
            {
                // Created on first use and cached, so bindings always see one command instance.
                if (autoScanCommand == null) autoScanCommand = new DelegateCommand(AutoScanCommandExecuted, AutoScanCommandCanExecute);
                return autoScanCommand;
            }
        }

        private bool AutoScanCommandCanExecute()
        {
            // Scanning is allowed only while the connection manager reports a connection.
            return connectionManager.IsConnected;
        }

        /// <summary>
        /// Rebuilds TmpNodeList from the bus and binds it to the tree. It then runs the load or
        /// save configuration step for the active mode and restarts the firmware list worker. Any
        /// exception stops the scan at that point and is shown in a message box; nodes found before
        /// it stay in the list.
        /// </summary>
        private void AutoScanCommandExecuted()
        {
            try
            { 
                if (connectionManager.IsConnected)
                {
                    // The worker reads TmpNodeList, so a scan does not start while it runs.
                    if (bwInitialize.IsBusy)
                        return;

                    // Takes the tree control straight from the step3 view, so this must run on the
                    // UI thread.
                    System.Windows.Controls.TreeView tree = step3.AATreeView;

                    // The same list instance is cleared and refilled rather than replaced.
                    if (TmpNodeList.Count != 0)
                        TmpNodeList.Clear();

                    // Slave positions run from 1 to SlaveCount, and each slave gets its own SDO
                    // gateway by position. The same i becomes the NodeID and the "Nodo i" name.
                    for (int i = 1; i <= (connectionManager.Connection.SlaveCount); i++)
                    {
                        // Entries are created fresh for each slave, because the FPGA entry may be
                        // swapped for another index below depending on the firmware name.
                        ODEntry objectDict1000 = new ODEntry(0x1000, ODEntry.DATA_TYPE_U32, 0x01);
                        ODEntry objectDictFwName = new ODEntry(0x100A, ODEntry.DATA_TYPE_CHR, 0x40);
                        ODEntry objectDictFwName1 = new ODEntry(0x400A, ODEntry.DATA_TYPE_CHR, 0x40);
                        ODEntry objectDictFPGAver = new ODEntry(0x6025, ODEntry.DATA_TYPE_U16, 0x01);

                        SDOhandler devSdoHandler = new EcatSDOGateway(i);

                        // All SDO traffic for one slave happens under a lock on the shared
                        // connection object. Other code that locks the same object cannot
                        // interleave its requests.
                        lock (connectionManager.Connection)
                        {
                            devSdoHandler.Connection = connectionManager.Connection;

                            // The device type read is tried twice. The value is taken from the
                            // entry afterwards whether or not a read succeeded.
                            if (devSdoHandler.SDOUpload(objectDict1000) != SDOhandler.SDO_CONFIRMED)
                            {
                                if (devSdoHandler.SDOUpload(objectDict1000) != SDOhandler.SDO_CONFIRMED)
                                {
                                    devSdoHandler.Dispose(NodeID);
                                }
                            }

                            this.deviceType = (uint)objectDict1000.getValue();

                            // Only these two device type values are scanned further. Any other
                            // slave is left out of the node list without a message.
                            if (deviceType == 131474 || deviceType == 5688)
                            {
                                if (devSdoHandler.SDOUpload(objectDictFwName) != SDOhandler.SDO_CONFIRMED)
                                {
                                    devSdoHandler.Dispose(NodeID);
                                }
                                else if (objectDictFwName.getValue() != null)
                                {
                                    // FwAxis1 is a field, so if the name read fails it keeps the
                                    // previous slave's name, and every later step for this slave
                                    // uses that name.
                                    FwAxis1 = (string)objectDictFwName.getValue();

                                    // read fw name from another place
                                    if (FwAxis1.Contains("dw2020")) // per la nuova testa 0x20002020
                                    {
                                        // For dw2020 firmware names that carry one of these
                                        // version strings, the FPGA version is read from index
                                        // 0x6027 instead of 0x6025.
                                        if (FwAxis1.Contains("1.00.00") ||
                                            FwAxis1.Contains("1.00.02") ||
                                            FwAxis1.Contains("1.00.03") ||
                                            FwAxis1.Contains("1.00.04") ||
                                            FwAxis1.Contains("1.00.05") ||
                                            FwAxis1.Contains("1.00.06") ||
                                            FwAxis1.Contains("1.00.06") ||
                                            FwAxis1.Contains("1.00.07"))
                                            objectDictFPGAver = new ODEntry(0x6027, ODEntry.DATA_TYPE_U16, 0x01);
                                    }
                                }

                                // If the FPGA version cannot be read, the slave is skipped with
                                // continue and gets no node.
                                if (devSdoHandler.SDOUpload(objectDictFPGAver) != SDOhandler.SDO_CONFIRMED)
                                {
                                    devSdoHandler.Dispose(NodeID);
                                    continue;
                                }

                                if (objectDictFPGAver.getValue() != null)
                                {
                                    fpgaVer = (ushort)objectDictFPGAver.getValue();

                                    // Worked example: 0x2005 has bit 0x2000 set and low byte 0x05,
                                    // inside 0x02 to 0x31, so exclusion turns on. 0x0005 lacks the
                                    // bit, and 0x05 is below 0x08, so it does not. Only the low
                                    // byte is compared against the range.
                                    if ((fpgaVer & 0x2000) == 0x2000) // se sto controllando una testa dw2020
                                    {
                                        if ((fpgaVer & 0xFF) >= 0x02 && (fpgaVer & 0xFF) < 0x32)
                                            exludeDUVersions = true;
                                    }
                                    else // se sto controllando le teste di base ecat o le nuove con cian dw2020 0x20001020
                                    {
                                        if ((fpgaVer & 0xFF) >= 0x08 && (fpgaVer & 0xFF) < 0x32)
                                            exludeDUVersions = true;
                                    }
                                }

                                // Inizza la creazione del nodo
                                CommunicationNode generatedNode = null;
                                // A name containing "dam" yields a double-axis node; any other
                                // name yields a single-axis node. Both need "<FwAxis1>.zhm" in
                                // TempDir, which UnZipFile unpacks into a folder of the same name
                                // that must hold "<FwAxis1>.xml".
                                if (FwAxis1.Contains("dam"))
                                {
                                    XmlParser objXmlParser = new XmlParser();
                                    LinkedList<ObjectDictionary> objectDictList = new LinkedList<ObjectDictionary>();
                                    string zhmFileName = TempDir + FwAxis1 + ".zhm";
                                    string xmlFileName = TempDir + FwAxis1 + "\\" + FwAxis1 + ".xml";

                                    //se il file zhm esiste lo decomprimo e acquisisco la lista di oggetti del file xml
                                    if (File.Exists(zhmFileName))
                                    {
                                        UnZipFile(zhmFileName);

                                        objXmlParser.parseOD(xmlFileName);

                                        // The first object dictionary from the XML serves axis 1
                                        // and the last serves axis 2; with a single entry, both
                                        // axes share it.
                                        objectDictList = objXmlParser.getObjectDictionary();

                                        //se il file xml contiene asse1 e asse2 procede
                                        if (objectDictList.Count > 0)
                                        {
                                            // Creazione della scheda di comunicazione con il client
                                            generatedNode = new CommunicationNode((byte)i)
                                            {
                                                NodeName = "Nodo " + i,
                                                Fw = "dm2020_dam",
                                                IsDoubleAxis = true
                                            };
                                            // The tag defaults to "dm2020_dam" and is replaced for
                                            // the new head. PopulateFirmWareList matches package
                                            // file names against this tag.
                                            if (FwAxis1.Contains("dw2020_gen_dam")) // in case of new head
                                                generatedNode.Fw = "dw2020_gen_dam";

                                            // Creazione del canale asse 1
                                            AxisNode axisNode1 = new AxisNode();
                                            axisNode1.Name = FwAxis1;
                                            axisNode1.SelectedPath = string.Empty;
                                            axisNode1.ODAxis = objectDictList.First.Value;
                                            axisNode1.Fw = new SoftwareVersion(FwAxis1);
                                            axisNode1.SdoHandler = devSdoHandler;
                                            axisNode1.BOList = objXmlParser.getBasicObjectList();
                                            axisNode1.Node = generatedNode;

                                            // Creazione del canale asse 2
                                            AxisNode axisNode2 = new AxisNode();
                                            // The second axis takes its name from index 0x400A; if
                                            // that read fails, this code assigns no name.
                                            if (devSdoHandler.SDOUpload(objectDictFwName1) == SDOhandler.SDO_CONFIRMED)
                                                axisNode2.Name = (string)objectDictFwName1.getValue();
                                            axisNode2.SelectedPath = string.Empty;
                                            axisNode2.ODAxis = objectDictList.Last.Value;
                                            // Both axes get the version parsed from the first axis
                                            // name.
                                            axisNode2.Fw = new SoftwareVersion(FwAxis1);
                                            axisNode2.SdoHandler = devSdoHandler;
                                            axisNode2.BOList = objXmlParser.getBasicObjectList();
                                            axisNode2.Node = generatedNode;
                                            
                                            //creazione lista di canali
                                            List<AxisNode> axisList = new List<AxisNode>();
                                            axisList.Add(axisNode1);
                                            axisList.Add(axisNode2);

                                            // Aggiunta lista canali nella scheda di comunicazione con il client
                                            generatedNode.AxisList = axisList;

                                            // These checks run in order and the last match wins.
                                            // When ParametersManagement is false, single parameter
                                            // loading always ends disabled. It ends enabled only
                                            // when ManualConfigurationMode and
                                            // ParametersManagement are both true.
                                            if (this.LoadConfigurationMode == true)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = false;
                                                axisNode2.SingleLoadParameterEnabled = false;
                                            }
                                            if (this.ParametersManagement == true)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = false;
                                                axisNode2.SingleLoadParameterEnabled = false;
                                            }
                                            if (this.SaveConfigurationMode == true)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = false;
                                                axisNode2.SingleLoadParameterEnabled = false;
                                            }
                                            if (this.ManualConfigurationMode == true)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = true;
                                                axisNode2.SingleLoadParameterEnabled = true;
                                            }
                                            if (this.ParametersManagement == false)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = false;
                                                axisNode2.SingleLoadParameterEnabled = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without the package the scan stops here. Nodes found so
                                        // far stay in the list, but the tree, the configuration
                                        // steps and the firmware worker are not run.
                                        VMessageBox.Show(WApp.Current.MainWindow, UIStrings.dlgShowDetectVersion + " " + FwAxis1 + " " + UIStrings.dlgShowZhmFileNotFound);
                                        return;
                                    }
                                }
                                else
                                {
                                    XmlParser objXmlParser = new XmlParser();
                                    LinkedList<ObjectDictionary> objectDictList = new LinkedList<ObjectDictionary>();
                                    string zhmFileName = TempDir + FwAxis1 + ".zhm";
                                    string xmlFileName = TempDir + FwAxis1 + "\\" + FwAxis1 + ".xml";

                                    //se il file zhm esiste lo decomprimo e acquisisco la lista di oggetti del file xml
                                    if (File.Exists(zhmFileName))
                                    {
                                        UnZipFile(zhmFileName);

                                        objXmlParser.parseOD(xmlFileName);

                                        objectDictList = objXmlParser.getObjectDictionary();

                                        //se il file xml contiene un unico asse procede
                                        if (objectDictList.Count > 0)
                                        {
                                            // Creazione della scheda di comunicazione con il client
                                            generatedNode = new CommunicationNode((byte)i)
                                            {
                                                NodeName = "Nodo " + i,
                                                Fw = "dm2020_sa"
                                            };
                                            // Later matches override earlier ones, so the last
                                            // matching substring sets the tag; a name that matches
                                            // none keeps "dm2020_sa".
                                            if (FwAxis1.Contains("ds2020_sa"))
                                                generatedNode.Fw = "ds2020_sa";
                                            if (FwAxis1.Contains("dr2020_sa"))
                                                generatedNode.Fw = "dr2020_sa";
                                            if (FwAxis1.Contains("di2020_sa"))
                                                generatedNode.Fw = "di2020_sa";
                                            if (FwAxis1.Contains("di2020_small"))
                                                generatedNode.Fw = "di2020_small";
                                            if (FwAxis1.Contains("dw2020_gen")) // in case of new head
                                                generatedNode.Fw = "dw2020_gen";

                                            // Creazione del canale di comunicazione
                                            AxisNode axisNode1 = new AxisNode();
                                            axisNode1.Name = FwAxis1;
                                            axisNode1.SelectedPath = string.Empty;
                                            axisNode1.ODAxis = objectDictList.First.Value;
                                            axisNode1.Fw = new SoftwareVersion(FwAxis1);
                                            axisNode1.SdoHandler = devSdoHandler;
                                            axisNode1.BOList = objXmlParser.getBasicObjectList();
                                            axisNode1.Node = generatedNode;

                                            //creazione lista di canali
                                            List<AxisNode> axisList = new List<AxisNode>();
                                            axisList.Add(axisNode1);

                                            // Aggiunta lista canali nella scheda di comunicazione con il client
                                            generatedNode.AxisList = axisList;

                                            // Same ordering as for double-axis nodes: the flag
                                            // ends enabled only with ManualConfigurationMode and
                                            // ParametersManagement both true.
                                            if (this.LoadConfigurationMode == true)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = false;
                                            }
                                            if (this.ParametersManagement == true)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = false;
                                            }
                                            if (this.SaveConfigurationMode == true)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = false;
                                            }
                                            if (this.ManualConfigurationMode == true)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = true;
                                            }
                                            if (this.ParametersManagement == false)
                                            {
                                                axisNode1.SingleLoadParameterEnabled = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Unlike the double-axis branch, a missing package here
                                        // still refreshes the firmware list from the nodes found
                                        // before this slave, once any running worker has finished.
                                        // The tree and the configuration steps are still skipped.
                                        VMessageBox.Show(WApp.Current.MainWindow, UIStrings.dlgShowDetectVersion + " " + FwAxis1 + " " + UIStrings.dlgShowZhmFileNotFound);
                                        do
                                        {
                                        }
                                        while (bwInitialize.IsBusy == true);

                                        bwInitialize.RunWorkerAsync();
                                        return;
                                    }
                                }
                                // Termina la creazione del nodo

                                // Aggiungi il nodo alla lista di rivelazione
                                tmpNodeList.Add(generatedNode);
                            }
                        }
                    }

                    // This is only ever set to true here, so a later empty scan leaves the earlier
                    // value.
                    if (tmpNodeList.Count != 0)
                    {
                        IsTreeNotEmpty = true;
                    }
                    tree.ItemsSource = tmpNodeList;

                    // Checks the drives against the loaded .zcm archive. It is unpacked into a
                    // folder under TempDir named with a timestamp down to the millisecond. Its
                    // DrivesConfiguration.xml holds one Node element per drive, with one child per
                    // axis.
                    if (this.LoadConfigurationMode == true)
                    {
                        string timestamp = DateTime.Now.Year.ToString("00") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Day.ToString("00") + "_"
                         + DateTime.Now.Hour.ToString("00") + "." + DateTime.Now.Minute.ToString("00") + "." + DateTime.Now.Second.ToString("00") + "." + DateTime.Now.Millisecond.ToString("000");

                        ZipFile zip = new ZipFile();
                        zip = ZipFile.Read(LoadConfigurationFileName);
                        zip.ExtractAll(TempDir + timestamp + "\\", ExtractExistingFileAction.OverwriteSilently);
                        zip.Dispose();

                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(TempDir + timestamp + @"\DrivesConfiguration.xml");

                        XmlNodeList nodeList = xmlDoc.SelectNodes("//Configuration/Node");

                        // This local shadows the field of the same name; the result reaches the
                        // view only through IsRed or IsGreen below. Example: two scanned nodes
                        // against three Node elements gives red. With equal counts, a node is red
                        // if its ID at the same position or its axis count differs.
                        bool isRed = false;
                        if (TmpNodeList.Count != nodeList.Count)
                            isRed = true;
                        else
                        {
                            for (int i = 0; i < nodeList.Count; i++)
                            {
                                if (TmpNodeList[i].NodeID != Convert.ToByte((nodeList[i].Attributes["ID"]).Value) || TmpNodeList[i].AxisList.Count != nodeList[i].ChildNodes.Count)
                                    isRed = true;
                            }
                        }

                        IsRed = isRed;
                        IsGreen = !isRed;

                        // Only a matching configuration gives each axis a ConfigurationHandler.
                        // The extracted folder is deleted afterwards in either case.
                        if (isRed == false)
                        {
                            foreach (CommunicationNode tmpNode in TmpNodeList)
                            {
                                foreach (AxisNode tmpAxis in tmpNode.AxisList)
                                {
                                    ConfigurationHandler objConfigurationHandler = new ConfigurationHandler(tmpAxis);
                                    tmpAxis.CHAxis = objConfigurationHandler;
                                }
                            }
                        }
                        System.IO.Directory.Delete(TempDir + timestamp, true);
                    }

                    // Saving needs at least one scanned node and writes the archive into the
                    // folder chosen in step 2.
                    if (TmpNodeList.Count > 0 && this.SaveConfigurationMode == true)
                    {
                        SavingDrivesConfiguration(SaveConfigurationFileName);
                    }

                    // RunWorkerAsync throws while the worker is still busy, so this waits for a
                    // previous run to end before starting the next.
                    do
                    {
                    }
                    while (bwInitialize.IsBusy == true);

                    bwInitialize.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                VMessageBox.Show(WApp.Current.MainWindow, ex.Message);
            }
        }

        #endregion

        public ObservableCollection<string> FirmwaresAvailable
        {
            get { return firmwaresAvailable; }
            set
            {
                firmwaresAvailable = value;
                this.OnPropertyChanged("FirmwaresAvailable");
            }
        }

        public string ConfigurationFileName
        {
            get { return configurationFileName; }
            set
            {
                configurationFileName = value;
                this.OnPropertyChanged("ConfigurationFileName");
            }
        }

        #region Properties

        public string NodeName
        {
            get { return nodeName; }
            set
            {
                this.nodeName = value;
                this.OnPropertyChanged("NodeName");
            }
        }
        /// <summary>
        /// Setting this also pushes the value into bootLoaderViewModel, which TryGoNext reads to
        /// build the package path.
        /// </summary>
        public string SelectFirmware
        {
            get { return this.selectFirmware; }
            set
            {
                this.selectFirmware = value;
                this.bootLoaderViewModel.SelectFirmware = value;
                this.OnPropertyChanged("SelectFirmware");
            }
        }
        public string SelectedNode
        {
            get { return this.selectedNode; }
            set
            {
                this.selectedNode = value;
                this.OnPropertyChanged("SelectedNode");
            }
        }
        public bool IsKeepAlive
        {
            get { return this.isKeepAlive; }
            set
            {
                this.isKeepAlive = value;
                this.OnPropertyChanged("IsKeepAlive");
            }
        }
        public byte NodeID
        {
            get { return this.nodeID; }
            set
            {
                this.nodeID = value;
                this.OnPropertyChanged("NodeID");
            }
        }
        public bool IsTreeNotEmpty
        {
            get { return this.isTreeNotEmpty; }
            set
            {
                this.isTreeNotEmpty = value;
                this.OnPropertyChanged("IsTreeNotEmpty");
            }
        }

        public bool IsRed
        {
            get { return this.isRed; }
            set
            {
                this.isRed = value;
                this.OnPropertyChanged("IsRed");
            }
        }

        public bool IsGreen
        {
            get { return this.isGreen; }
            set
            {
                this.isGreen = value;
                this.OnPropertyChanged("IsGreen");
            }
        }

        public bool IsAutoScanModeActive
        {
            get { return this.isAutoScanModeActive; }
            set
            {
                this.isAutoScanModeActive = value;
                this.OnPropertyChanged("IsAutoScanModeActive");
            }
        }

        public bool IsOnlyOneNodePresent
        {
            get { return this.isOnlyOneNodePresent; }
            set
            {
                this.isOnlyOneNodePresent = value;
                this.OnPropertyChanged("IsOnlyOneNodePresent");
            }
        }

        /// <summary>
        /// Computed from the boot loader view model; no change notification is raised here when the
        /// key state changes.
        /// </summary>
        public bool NotSpecialKeyBoardCombination
        {
            get { return !bootLoaderViewModel.IsKeyDownCombination; }
        }

        public bool SpecialKeyBoardCombination
        {
            get { return bootLoaderViewModel.IsKeyDownCombination; }
        }

        public bool EnableSpecialFeature
        {
            get { return this.enableSpecialFeature; }
            set
            {
                this.enableSpecialFeature = value;
                this.OnPropertyChanged("EnableSpecialFeature");
            }
        }

        public bool IsManualSelectionFileEnabled
        {
            get { return isManualSelectionFileEnabled; }
            set
            {
                isManualSelectionFileEnabled = value;
                this.OnPropertyChanged("IsManualSelectionFileEnabled");
            }
        }

        public string SelectionFilePath
        {
            get { return selectionFilePath; }
            set
            {
                selectionFilePath = value;
                this.OnPropertyChanged("SelectionFilePath");
            }
        }

        #endregion

        /// <summary>
        /// The step is valid with at least one scanned node and no red configuration check. When
        /// manual file selection is on, that result is replaced, and only a non-empty
        /// SelectionFilePath counts. Example: manual mode with a chosen file is valid even if the
        /// scan found nothing.
        /// </summary>
        internal override bool IsValid()
        {
            bool toReturn = false;

            if (tmpNodeList.Count > 0 && IsRed == false)
                toReturn = true;
            else
                toReturn = false;

            if (IsManualSelectionFileEnabled)
            {
                if (SelectionFilePath != string.Empty)
                    toReturn = true;
                else
                    toReturn = false;
            }

            return toReturn;
        }

        /// <summary>
        /// In manual mode nothing is unpacked. Otherwise the path comes from the hardware kind of
        /// FwAxis1 and the selected version: ds2020_sa with "1.0.5_DU" gives TempDir +
        /// "ds2020_sa_1.0.5_DU_ecat.zhm". Double-axis kinds also need the matching "das" package,
        /// and every package must unpack to return OK.
        /// </summary>
        internal override TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            if (IsManualSelectionFileEnabled)
                return TryGoNextEnum.OK;

            //ASR
            PhisicalVersion asrVersion = RecognizeMasterSlaveAloneBoard(FwAxis1);
            string pathAsr = string.Empty;
            string pathAsrAxis2 = string.Empty;

            if (asrVersion == PhisicalVersion.dm2020_dam)
            {
                pathAsr = TempDir + "dm2020_dam_" + bootLoaderViewModel.SelectFirmware + "_ecat.zhm";
                pathAsrAxis2 = TempDir + "dm2020_das_" + bootLoaderViewModel.SelectFirmware + "_ecat.zhm";
            }
            else if (asrVersion == PhisicalVersion.dm2020_sa)
                pathAsr = TempDir + "dm2020_sa_" + bootLoaderViewModel.SelectFirmware + "_ecat.zhm";
            else if (asrVersion == PhisicalVersion.ds2020_sa)
                pathAsr = TempDir + "ds2020_sa_" + bootLoaderViewModel.SelectFirmware + "_ecat.zhm";
            else if (asrVersion == PhisicalVersion.dr2020_sa)
                pathAsr = TempDir + "dr2020_sa_" + bootLoaderViewModel.SelectFirmware + "_ecat.zhm";
            else if (asrVersion == PhisicalVersion.di2020_sa)
                pathAsr = TempDir + "di2020_sa_" + bootLoaderViewModel.SelectFirmware + "_ecat.zhm";
            else if (asrVersion == PhisicalVersion.dw2020_gen_dam)
            {
                pathAsr = TempDir + "dw2020_gen_dam_" + bootLoaderViewModel.SelectFirmware + "_ecat.zhm";
                pathAsrAxis2 = TempDir + "dw2020_gen_das_" + bootLoaderViewModel.SelectFirmware + "_ecat.zhm";
            }
            else if (asrVersion == PhisicalVersion.dw2020_gen)
                pathAsr = TempDir + "dw2020_gen_" + bootLoaderViewModel.SelectFirmware + "_ecat.zhm";

            if (UnZipFile(pathAsr) == true)
            {
                if (pathAsrAxis2 != string.Empty)
                {
                    if (UnZipFile(pathAsrAxis2) == true)
                        return TryGoNextEnum.OK;
                    else
                        return TryGoNextEnum.ERROR;
                }
                else
                    return TryGoNextEnum.OK;
            }
            else
                return TryGoNextEnum.ERROR;
        }

        /// <summary>
        /// Classifies a firmware name by substring, stopping at the first hit, so the order
        /// matters. "dw2020_gen_dam" and "dw2020_gen_das" are tested before plain "dam" and "das",
        /// which they also contain. A name that matches nothing is treated as dm2020_sa.
        /// </summary>
        private PhisicalVersion RecognizeMasterSlaveAloneBoard(string ItemName)
        {
            if (ItemName.Contains("dw2020_gen_dam"))
                return PhisicalVersion.dw2020_gen_dam;
            if (ItemName.Contains("dw2020_gen_das"))
                return PhisicalVersion.dw2020_gen_das;
            if (ItemName.Contains("dam"))
                return PhisicalVersion.dm2020_dam;
            if (ItemName.Contains("das"))
                return PhisicalVersion.dm2020_das;
            if (ItemName.Contains("ds2020"))
                return PhisicalVersion.ds2020_sa;
            if (ItemName.Contains("dr2020"))
                return PhisicalVersion.dr2020_sa;
            if (ItemName.Contains("di2020"))
                return PhisicalVersion.di2020_sa;
            if (ItemName.Contains("dw2020_gen"))
                return PhisicalVersion.dw2020_gen;
            return PhisicalVersion.dm2020_sa;//old
        }

        /// <summary>
        /// Mode flags and file names are read from step 2 on every access, so changes made there
        /// apply to the next scan.
        /// </summary>
        public bool ParametersManagement
        {
            get { return this.vm2.ParametersManagement; }
        }
        public string LoadConfigurationFileName
        {
            get { return vm2.LoadConfigurationFileName; }
        }
        public bool LoadConfigurationMode
        {
            get { return vm2.LoadConfigurationMode; }
        }
        public bool SaveConfigurationMode
        {
            get { return vm2.SaveConfigurationMode; }
        }
        public string SaveConfigurationFileName
        {
            get { return vm2.SaveConfigurationFileName; }
        }
        public bool ManualConfigurationMode
        {
            get { return vm2.ManualConfigurationMode; }
        }

        #region DelegateCommand BrowseCommand

        ICommand browseCommand;

        public ICommand BrowseCommand
        {
            get
            {
                if (browseCommand == null) browseCommand = new DelegateCommand(BrowseCommandExecuted);
                return browseCommand;
            }
        }

        /// <summary>
        /// Lets the user choose a .hex or .zhm file by hand. A .zhm goes through
        /// HexFileManager.HashZipManager, whose return value becomes SelectionFilePath only if
        /// IsFwEqual confirms its hash (else the corrupted-file message shows), while a
        /// .hex path is used as chosen. The extension test is case-sensitive, so any other ending
        /// leaves SelectionFilePath unchanged.
        /// </summary>
        private void BrowseCommandExecuted()
        {
            OFD ofd = new OFD();

            ofd.Filter = "Programming Files (*.hex;*.zhm)|*.hex;*.zhm";
            ofd.InitialDirectory = AppPath;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                if (ofd.SafeFileName.EndsWith(".zhm"))
                {
                    // Cleared first, so the bound path shows empty until HashZipManager returns.
                    SelectionFilePath = string.Empty;
                    HexFileManager hashFile = new HexFileManager();
                    string zhmPath = hashFile.HashZipManager(ofd.FileName, ofd.SafeFileName);
                    if (hashFile.IsFwEqual(zhmPath))
                        SelectionFilePath = zhmPath;
                    else
                        VMessageBox.Show(WApp.Current.MainWindow, UIStrings.DlgShowBootFileIsCorruptedText, UIStrings.DlgShowBootFileIsCorruptedTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    IsValid();
                }
                else if (ofd.SafeFileName.EndsWith(".hex"))
                {
                    if (ofd.SafeFileName != string.Empty)
                        SelectionFilePath = ofd.FileName;

                }
            }
        }

        #endregion

        /// <summary>
        /// Writes the scanned layout to SelectedPath\&lt;timestamp&gt;.zcm. The archive holds a
        /// DrivesConfiguration.xml with one Node element per drive, carrying its ID, and one Axis
        /// child per axis, plus one XML file per axis from ConfigurationHandler. Everything is
        /// staged in a TempDir folder, zipped flat and then deleted; each axis keeps its new
        /// handler in CHAxis.
        /// </summary>
        private void SavingDrivesConfiguration(string SelectedPath)
        {
            // Year, month and day, then hour, minute, second and millisecond, separated by dots
            // with an underscore between date and time. The stamp names both the staging folder
            // and the archive.
            string timestamp = DateTime.Now.Year.ToString("00") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Day.ToString("00") + "_"
                + DateTime.Now.Hour.ToString("00") + "." + DateTime.Now.Minute.ToString("00") + "." + DateTime.Now.Second.ToString("00") + "." + DateTime.Now.Millisecond.ToString("000");

            // A leftover folder with the same stamp is emptied by deleting and recreating it.
            if (Directory.Exists(TempDir + timestamp))
            {
                Directory.Delete(TempDir + timestamp, true);
                Directory.CreateDirectory(TempDir + timestamp);
            }
            else
            {
                Directory.CreateDirectory(TempDir + timestamp);
            }

            XmlDocument xmlDoc;
            XmlNode docNode;
            XmlElement rootNode;

            xmlDoc = new XmlDocument();
            // Create the XML Declaration, and append it to XML document
            docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(docNode);

            // Create the root element
            rootNode = xmlDoc.CreateElement("Configuration");
            xmlDoc.AppendChild(rootNode);

            // Saved once with only the root, then again after each node, so the file on disk
            // always matches the nodes appended so far.
            xmlDoc.Save(TempDir + timestamp + @"\DrivesConfiguration.xml");



            foreach (CommunicationNode tmpNode in TmpNodeList)
            {
                XmlElement elem;
                XmlAttribute attr;

                elem = xmlDoc.CreateElement("Node");
                attr = xmlDoc.CreateAttribute("ID");
                attr.Value = Convert.ToString(tmpNode.NodeID);
                elem.Attributes.Append(attr);
                xmlDoc.SelectSingleNode("//Configuration").AppendChild(elem);

                foreach (AxisNode tmpAxisNode in tmpNode.AxisList)
                {
                    XmlElement axis;
                    XmlAttribute cfg;
                    string fileXmlName = String.Empty;
                    axis = xmlDoc.CreateElement("Axis");
                    cfg = xmlDoc.CreateAttribute("CfgFileName");
                    // Later tests override earlier ones, so a name containing "das" gives
                    // "<ID>_das.xml" whatever else it contains. Example: the axis of node 3 whose
                    // name contains "dam" writes "3_dam.xml".
                    if (tmpAxisNode.Name.Contains("sa") || tmpNode.AxisList.Count == 1)
                        fileXmlName = tmpNode.NodeID.ToString() + "_sa.xml";
                    if (tmpAxisNode.Name.Contains("dam"))
                        fileXmlName = tmpNode.NodeID.ToString() + "_dam.xml";
                    if (tmpAxisNode.Name.Contains("das"))
                        fileXmlName = tmpNode.NodeID.ToString() + "_das.xml";
                    // Records SelectedPath, the stamp and the file name. The load check in the
                    // scan reads only Node IDs and Axis counts, not this attribute.
                    cfg.Value = SelectedPath + @"\" + timestamp + @"\" + fileXmlName;
                    axis.Attributes.Append(cfg);
                    elem.AppendChild(axis);
                    ConfigurationHandler tmpCH = new ConfigurationHandler(tmpAxisNode);
                    tmpCH.SaveConfiguration().Save(TempDir + timestamp + @"\" + fileXmlName);
                    tmpAxisNode.CHAxis = tmpCH;
                }
                xmlDoc.Save(TempDir + timestamp + @"\DrivesConfiguration.xml");
            }

            DirectoryInfo directory = new DirectoryInfo(TempDir + timestamp);
            FileInfo[] files = directory.GetFiles();

            Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile();
            zip.CompressionLevel = CompressionLevel.BestCompression;
            zip.CompressionMethod = CompressionMethod.Deflate;
            // Each file is added with an empty archive directory, so the .zcm holds them flat.
            // ConfigurationFileName then reports the new archive path.
            using (ZipFile z = new ZipFile())
            {
                foreach (FileInfo file in files)
                {
                    z.AddFile(file.FullName, "");
                }
                z.Save(SelectedPath + @"\" + timestamp + ".zcm");
                System.IO.Directory.Delete(TempDir + timestamp, true);
                ConfigurationFileName = SelectedPath + @"\" + timestamp + ".zcm";
            }

            zip.Dispose();
        }

        /// <summary>
        /// Null and DateTime are not numeric; the listed numeric types and bool are, without
        /// parsing. Anything else counts if its string form parses with Double.Parse in the current
        /// culture. Example: a byte 7 becomes "7" and is numeric, while "abc" throws and returns
        /// false.
        /// </summary>
        public bool IsNumeric(object Expression)
        {
            if (Expression == null || Expression is DateTime)
                return false;

            if (Expression is short || Expression is int || Expression is long || Expression is decimal ||
                Expression is float || Expression is double || Expression is bool)
                return true;

            try
            {
                if (Expression is string)
                {
                    Double.Parse(Expression as string);
                    return true;
                }
                Double.Parse(Expression.ToString());
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Extracts an archive into TempDir under a folder named after the file minus its last four
        /// characters, overwriting existing files. Example: "...\ds2020_sa_1.0.5_ecat.zhm" goes to
        /// TempDir + "ds2020_sa_1.0.5_ecat\". Any exception returns false; TryGoNext relies on the
        /// result, while the scan ignores it.
        /// </summary>
        private bool UnZipFile(string fileNameWithPath)
        {
            Ionic.Zip.ZipFile zip;
            string[] field;
            string fileName = string.Empty;

            try
            {
                //uncompress zhm file
                zip = ZipFile.Read(fileNameWithPath);
                field = fileNameWithPath.Split('\\');
                // Splits on backslashes only, so the path must use them. Dropping four characters
                // assumes an extension such as ".zhm".
                fileName = field[field.Count() - 1].Substring(0, field[field.Count() - 1].Length - 4);
                zip.ExtractAll(TempDir + fileName + @"\", ExtractExistingFileAction.OverwriteSilently);
                zip.Dispose();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
