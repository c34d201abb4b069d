/*
 * Drives the firmware-flashing page of the wizard. When the page becomes current, it moves the
 * EtherCAT connection through INIT to BOOT and sends one hex image per upload over FoE on a
 * background worker, and the worker's completion handler chains each following upload. A
 * user-chosen file (plain hex or a .zhm package) is sent once per TmpNodeList entry, always to
 * node 1. With no file chosen, each node in step 3's TmpNodeList gets an image picked from its
 * firmware string, and a double-axis node may also get a slave image. After the last upload,
 * FinalStep returns the bus to INIT, reconnects, can restore saved drive parameters from a
 * configuration zip, disconnects and marks the page finished. The completion handler updates
 * ConnectionOk, SlaveDone, tmpNodeListIndex and ActualNodeID before each restart, and these fields
 * are shared with the worker thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Valrolor.IO.EtherCAT;
using Valrolor.IO;
using BootLoaderEtherCAT.Model;
using BootLoaderEtherCAT.UploadBootFile;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit;
using System.Runtime.InteropServices;
using Ionic.Zip;
using System.Xml;
using BootLoaderEtherCAT.Resources;
using BootLoaderEtherCAT.Properties;




namespace BootLoaderEtherCAT.ViewModel
{
    class step4ViewModel : WizardViewModelBase
    {
        #region Variables

        /// <summary>
        /// Previous wizard page; the file selection, node list and configuration settings below are
        /// read live through it rather than copied.
        /// </summary>
        private step3ViewModel vm3;
        private UploadBF upBF;
        /// <summary>
        /// Root under the user's TEMP folder where packages are unpacked and per-board hex images
        /// are looked up; FinalStep also extracts configuration archives into timestamped
        /// subfolders here.
        /// </summary>
        private string TempDir = System.Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\";

        public BootLoaderEcatViewModel bootLoaderViewModel;
        public ConnectionManager connectionManager;

        BackgroundWorker bwKeepAliveEtherCAT = new BackgroundWorker();
        BackgroundWorker bwUploadFirmWare = new BackgroundWorker();
        BackgroundWorker bwProgressBar = new BackgroundWorker();

        /// <summary>
        /// Set only at the end of FinalStep; IsValid returns it, so the page counts as complete
        /// only after the whole sequence has run.
        /// </summary>
        private bool FinishedJob = false;


        /// <summary>
        /// Node address passed to FoEDownload: 1 whenever the user chose a file, otherwise the
        /// NodeID of the current TmpNodeList entry.
        /// </summary>
        private byte ActualNodeID = new byte();
        private PhisicalVersion ActualPhisicalVer = PhisicalVersion.None;

        /// <summary>
        /// Cleared when an upload throws or the transferred size differs from the file size.
        /// Nothing in this class sets it back to true, so every later DoWork returns at its first
        /// check and FinalStep skips the INIT, reset and parameter restore.
        /// </summary>
        private bool ConnectionOk = true;
        /// <summary>
        /// True once the slave image of the current double-axis node has been started; the
        /// completion handler then moves on instead of sending it again, and the flag is cleared
        /// for each new node.
        /// </summary>
        private bool SlaveDone = false;
        /// <summary>
        /// Position of the node being flashed in TmpNodeList; reset to 0 on page entry and advanced
        /// only by the completion handler.
        /// </summary>
        private ushort tmpNodeListIndex = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the connection manager and boot loader view model from step 3, so this page works
        /// on the same EtherCAT connection object that step holds.
        /// </summary>
        public step4ViewModel(step3ViewModel vm3)
        {
            this.vm3 = vm3;
            this.bootLoaderViewModel = vm3.bootLoaderViewModel;
            this.connectionManager = vm3.connectionManager;

            // Progress reporting must be on because DoWork calls ReportProgress, which throws
            // otherwise; only this worker gets handlers here.
            bwUploadFirmWare.WorkerSupportsCancellation = true;
            bwUploadFirmWare.WorkerReportsProgress = true;
            bwUploadFirmWare.DoWork += new DoWorkEventHandler(bwUploadFirmWare_DoWork);
            bwUploadFirmWare.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwUploadFirmWare_RunWorkerCompleted);
            bwUploadFirmWare.ProgressChanged += new ProgressChangedEventHandler(bwUploadFirmWare_ProgressChanged);
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs on the thread that started the worker after each upload and decides the next one,
        /// so this handler is the loop of the sequence. Restarting bwUploadFirmWare from here works
        /// because BackgroundWorker clears IsBusy before raising RunWorkerCompleted.
        /// </summary>
        private void bwUploadFirmWare_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception from DoWork, for example from FoEDownload, ends the sequence at once
            // with the error label.
            if (e.Error != null)
            {
                ConnectionOk = false;
                LblInfo = UIStrings.labelProgrammingError;
                FinalStep();
                return;
            }

            // No user file: images are chosen per board, and a double-axis node needs a second,
            // slave image before the index moves on.
            if (SelectionFilePath == string.Empty)
            {
                // Sends the slave image to the same ActualNodeID; SendHexFileSlave sets SlaveDone,
                // so the next completion for this node falls through to the advance branch below.
                if (selectedNode.IsDoubleAxis && !SlaveDone && SelectionFilePath == string.Empty) //Slave firmware on Master
                {
                    SendHexFileSlave();
                }
                else
                {
                    // With three nodes the index goes 0, 1, 2, and at 2 the test 2 < 2 fails, so
                    // FinalStep runs; with an empty list Count - 1 is -1 and the sequence finishes
                    // at once.
                    if (tmpNodeListIndex < TmpNodeList.Count - 1)
                    {
                        tmpNodeListIndex++;

                        Thread.Sleep(500);
                        SlaveDone = false;

                        if (SelectionFilePath != string.Empty)
                            ActualNodeID = 1;
                        else
                        {
                            // The board type comes from the node's firmware string and must be in
                            // PhisicalVer before SendHexFileMS, which picks the hex path from it;
                            // selectedNode is assigned through its field, so no SelectedNode
                            // notification is raised.
                            PhisicalVer = RecognizeMasterSlaveAloneBoard(TmpNodeList[tmpNodeListIndex].Fw);
                            selectedNode = TmpNodeList[tmpNodeListIndex];
                            ActualNodeID = TmpNodeList[tmpNodeListIndex].NodeID;
                            ActualPhisicalVer = PhisicalVer;
                        }

                        SendHexFileMS();
                    }
                    else
                    {
                        // Only the two finish branches set ProgressBarValue, straight to 100.
                        ProgressBarValue = 100;

                        FinalStep();
                    }
                }
            }
            else
            {
                // A user-chosen file is sent once per TmpNodeList entry, always to node ID 1, and
                // this branch has no slave step.
                if (tmpNodeListIndex < TmpNodeList.Count - 1)
                {
                    tmpNodeListIndex++;

                    Thread.Sleep(500);
                    SlaveDone = false;

                    if (SelectionFilePath != string.Empty)
                        ActualNodeID = 1;
                    else
                    {
                        PhisicalVer = RecognizeMasterSlaveAloneBoard(TmpNodeList[tmpNodeListIndex].Fw);
                        selectedNode = TmpNodeList[tmpNodeListIndex];
                        ActualNodeID = TmpNodeList[tmpNodeListIndex].NodeID;
                        ActualPhisicalVer = PhisicalVer;
                    }

                    SendHexFileMS();
                }
                else
                {
                    ProgressBarValue = 100;

                    FinalStep();
                }

            }
        }

        /// <summary>
        /// Runs on a pool thread with the hex path as e.Argument. Status texts go out through
        /// ReportProgress with percentage 0, while 1 and 100 switch the bar's indeterminate mode in
        /// ProgressChanged.
        /// </summary>
        private void bwUploadFirmWare_DoWork(object sender, DoWorkEventArgs e)
        {
            // Returns without any report when an earlier node failed, so the completion handler
            // moves on with no new text.
            if (!ConnectionOk)//Check connection with device
                return;

            bwUploadFirmWare.ReportProgress(1);

            // Applies the application culture to this pool thread before any UIStrings text is
            // read here, so the messages match the language of the rest of the UI.
            if (Thread.CurrentThread.CurrentUICulture != Settings.Default.ApplicationCulture)
                Thread.CurrentThread.CurrentUICulture = Settings.Default.ApplicationCulture;

            bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextErasingFlash);
            System.Threading.Thread.Sleep(250);

            bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextFlashErased);
            System.Threading.Thread.Sleep(500);

            // The label names the chosen file in single-file mode. Otherwise it shows the node ID
            // plus master, slave or single-axis wording, or the DS, DR or DI product label,
            // depending on PhisicalVer; a value matching no branch adds no text.
            if (SelectionFilePath != string.Empty)
            { //updoad hex file single axis (application board)
                bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + Path.GetFileName(SelectionFilePath) + " ]");
            }
            else
            {
                if (PhisicalVer == PhisicalVersion.dm2020_dam)
                {
                    bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + UIStrings.labelNode + " " + Convert.ToString(selectedNode.NodeID) + " ] - " + UIStrings.labelMasterAxis);
                }

                else if (PhisicalVer == PhisicalVersion.dw2020_gen_dam)
                {
                    bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + UIStrings.labelNode + " " + Convert.ToString(selectedNode.NodeID) + " ] - " + UIStrings.labelMasterAxis);
                }

                else if (PhisicalVer == PhisicalVersion.dm2020_das)
                {
                    bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + UIStrings.labelNode + " " + Convert.ToString(selectedNode.NodeID) + " ] - " + UIStrings.labelSlaveAxis);
                }

                else if (PhisicalVer == PhisicalVersion.dw2020_gen_das)
                {
                    bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + UIStrings.labelNode + " " + Convert.ToString(selectedNode.NodeID) + " ] - " + UIStrings.labelSlaveAxis);
                }

                else if (PhisicalVer == PhisicalVersion.dm2020_sa)
                {
                    bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + UIStrings.labelNode + " " + Convert.ToString(selectedNode.NodeID) + " ] - " + UIStrings.labelSingleAxis);
                }

                else if (PhisicalVer == PhisicalVersion.dw2020_gen)
                {
                    bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + UIStrings.labelNode + " " + Convert.ToString(selectedNode.NodeID) + " ] - " + UIStrings.labelSingleAxis);
                }

                else if (PhisicalVer == PhisicalVersion.ds2020_sa)
                {
                    bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + UIStrings.labelNode + " " + Convert.ToString(selectedNode.NodeID) + " ] - " + UIStrings.labelDS2020);
                }

                else if (PhisicalVer == PhisicalVersion.dr2020_sa)
                {
                    bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + UIStrings.labelNode + " " + Convert.ToString(selectedNode.NodeID) + " ] - " + UIStrings.labelDR2020);
                }

                else if (PhisicalVer == PhisicalVersion.di2020_sa)
                {
                    bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextUploadingHexFile + " [ " + UIStrings.labelNode + " " + Convert.ToString(selectedNode.NodeID) + " ] - " + UIStrings.labelDI2020);
                }
            }

            // Second connection check before the transfer; ReportProgress(100) clears the
            // indeterminate mode on the way out.
            if (!ConnectionOk)//Check connection with device
            {
                bwUploadFirmWare.ReportProgress(100);
                return;
            }

            /*****************************************/
            /*uploading of firmware program           /
            /*****************************************/
            int result;
            string TempFileName;
            TempFileName = (string)e.Argument;
            // FoE transfer of the image to ActualNodeID. The returned count is compared with the
            // file's byte length below, and only equality counts as a complete upload. The cast
            // throws InvalidCastException if the manager holds another connection type.
            result = (((EtherCATConnection) connectionManager.Connection).FoEDownload((ushort)ActualNodeID, TempFileName));

            // A mismatch returns normally, so e.Error stays null. The completion handler then
            // still advances through the remaining nodes, whose uploads stop at the ConnectionOk
            // check.
            if (CalculateSizeFile((string)e.Argument) != result)
            {
                bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextSizeFileNotEqual);
                ConnectionOk = false;
                return;
            }
            else
                bwUploadFirmWare.ReportProgress(0, UIStrings.ProgressBarTextHexFileLoaded);


            if (!ConnectionOk)//Check connection with device
                bwUploadFirmWare.ReportProgress(100);
            else
                bwUploadFirmWare.ReportProgress(100);
        }

        /// <summary>
        /// Raised on the thread that called RunWorkerAsync, so properties bound in the view can be
        /// set here.
        /// </summary>
        private void bwUploadFirmWare_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
                LblInfo = (string)e.UserState;

            // Percentage 1 starts and 100 stops the indeterminate animation; 0 only changes the
            // label.
            if (e.ProgressPercentage == 1)
                IsIndeterminate = true;
            if (e.ProgressPercentage == 100)
                IsIndeterminate = false;

            // Makes WPF re-query CanExecute on its commands so their enabled state follows the
            // progress.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion
        #region Properties

        /// <summary>
        /// Empty means no user file; SendHexFileMS and the completion handler then fall back to
        /// per-board images for each TmpNodeList entry.
        /// </summary>
        public string SelectionFilePath
        {
            get { return vm3.SelectionFilePath; }
        }


        private bool isKeepAlive;
        public bool IsKeepAlive
        {
            get { return isKeepAlive; }
            set
            {
                isKeepAlive = value;
                OnPropertyChanged("IsKeepAlive");
            }
        }

        public long MaximumValue { get { return maximumValue; } set { maximumValue = value; OnPropertyChanged("MaximumValue"); } }

        private CommunicationNode selectedNode;
        public CommunicationNode SelectedNode { get { return selectedNode; } set { selectedNode = value; OnPropertyChanged("SelectedNode"); } }

        private PhisicalVersion phisicalVer;
        public PhisicalVersion PhisicalVer { get { return phisicalVer; } set { phisicalVer = value; OnPropertyChanged("PhisicalVer"); } }

        /// <summary>
        /// Only entering the page (IsCurrentPage becoming true) starts the sequence, and leaving
        /// the page does nothing. BOOT is requested only after INIT is confirmed, and on success
        /// the first upload is launched from here.
        /// </summary>
        internal override void OnCurrentPageChanged()
        {
            ushort Status = 1;

            if (IsCurrentPage)
            {
                bootLoaderViewModel = vm3.bootLoaderViewModel;

                // Holds the connection object's lock across both state changes, so other code
                // locking the same object cannot use the bus between them.
                lock (connectionManager.Connection)
                {
                    // SetState returns the state actually reached; if BOOT is not reached the
                    // block below is skipped and no upload starts.
                    Status = ((EtherCATConnection)connectionManager.Connection).SetState(EtherCATConnection.ECAT_INIT, 0);
                    if (Status == EtherCATConnection.ECAT_INIT)
                        Status = ((EtherCATConnection)connectionManager.Connection).SetState(EtherCATConnection.ECAT_BOOT, 0);
                }

                if (Status == EtherCATConnection.ECAT_BOOT)
                {
                    
                    bootLoaderViewModel.CloseProgram = true;    //variabile usata per chiudere le interfacce grafiche delle versioni 10, 13, 16 e 17

                    System.Threading.Thread.Sleep(1000);

                    // Starts from the first list entry and a fresh slave flag, the same
                    // preparation the completion handler does before each later node.
                    tmpNodeListIndex = 0;

                    System.Threading.Thread.Sleep(500);
                    SlaveDone = false;

                    if (SelectionFilePath != string.Empty)
                        ActualNodeID = 1;
                    else
                    {
                        PhisicalVer = RecognizeMasterSlaveAloneBoard(TmpNodeList[tmpNodeListIndex].Fw);
                        selectedNode = TmpNodeList[tmpNodeListIndex];
                        ActualNodeID = TmpNodeList[tmpNodeListIndex].NodeID;
                        ActualPhisicalVer = PhisicalVer;
                    }

                    SendHexFileMS();
                    
                }

            }

        }

        /// <summary>
        /// Called from the completion handler after the last upload or on an upload exception. If
        /// ConnectionOk still holds, it returns the bus to INIT, drops and re-establishes the
        /// connection, and can reload drive parameters. Unless something throws, it ends
        /// disconnected with FinishedJob set.
        /// </summary>
        private void FinalStep()
        {
            IsIndeterminate = false;

            if (ConnectionOk)
            {
                ushort Status = 3;
                try
                {


                    // One retry after 150 ms if the first request does not reach INIT. If the
                    // first call throws IOException, Status keeps its starting value; if the retry
                    // throws, it keeps the first result.
                    Status = ((EtherCATConnection)connectionManager.Connection).SetState(EtherCATConnection.ECAT_INIT, 0); // stato necessario

                    if (Status != EtherCATConnection.ECAT_INIT)
                    {
                        System.Threading.Thread.Sleep(150);
                        Status = ((EtherCATConnection)connectionManager.Connection).SetState(EtherCATConnection.ECAT_INIT, 0);
                        System.Threading.Thread.Sleep(150);
                    }
                }
                catch (IOException)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.labelWrongStateImpossibleToInitDevice, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {

                    // Runs after success or a caught IOException alike; only a confirmed INIT goes
                    // on to the reset and reconnect.
                    if (Status == EtherCATConnection.ECAT_INIT)
                    {
                        System.Threading.Thread.Sleep(500);

                        // Disconnect, wait, reconnect: the loop below gives 4 rounds of three 300
                        // ms steps, 3.6 s of animated resetting text, all on this thread.
                        connectionManager.FastDisconnect();

                        int count = 4;

                        while (count-- > 0)
                        {
                            LblInfo = UIStrings.labelResetting1;
                            System.Threading.Thread.Sleep(300);
                            LblInfo = UIStrings.labelResetting2;
                            System.Threading.Thread.Sleep(300);
                            LblInfo = UIStrings.labelResetting3;
                            System.Threading.Thread.Sleep(300);
                        }

                        System.Threading.Thread.Sleep(10);

                        connectionManager.Connect();

                        // Status still holds the INIT result here; only a successful reconnect
                        // goes on to report completion and restore parameters.
                        if (connectionManager.IsConnected && Status == EtherCATConnection.ECAT_INIT)
                        {
                            DateTime date = DateTime.Now;

                            string tmpFolderName = string.Empty;

                            LblInfo = UIStrings.DlgShowOperationCompletedText;
                            // lettura e caricamento file .zip
                            bool configExtracted = false;

                            // Configuration restore happens only in save or load mode; the archive
                            // is the load file in load mode, otherwise the save file.
                            if (SaveConfigurationMode || LoadConfigurationMode)
                            {
                                // Unique extraction folder named
                                // year.month.day_hour.minute.second.millisecond, each part
                                // zero-padded to two digits and milliseconds to three; for
                                // example, minute 5 becomes 05 and millisecond 42 becomes 042.
                                tmpFolderName = date.Year.ToString("00") + "." + date.Month.ToString("00") + "." + date.Day.ToString("00") + "_" + date.Hour.ToString("00") + "." + date.Minute.ToString("00") + "." + date.Second.ToString("00") + "." + date.Millisecond.ToString("000");

                                ZipFile tmpZipFile = new ZipFile();

                                try
                                {
                                    if (LoadConfigurationMode)
                                        tmpZipFile = ZipFile.Read(LoadConfigurationFileName);
                                    else
                                        tmpZipFile = ZipFile.Read(ConfigurationFileName);

                                    // configExtracted is set only after all entries are written,
                                    // so a read or extract failure skips the restore and removes
                                    // any partial folder.
                                    tmpZipFile.ExtractAll(TempDir + tmpFolderName + "\\", ExtractExistingFileAction.OverwriteSilently);
                                    configExtracted = true;
                                }
                                catch (Exception)
                                {
                                    if (Directory.Exists(TempDir + tmpFolderName))
                                        Directory.Delete(TempDir + tmpFolderName, true);
                                    LblInfo = UIStrings.labelProgrammingError;
                                }
                                finally
                                {
                                    tmpZipFile.Dispose();
                                }
                            }

                            if (configExtracted)
                            {
                                // carico in memoria il file di configurazione
                                XmlDocument docConfiguration = new XmlDocument();
                                // Expects DrivesConfiguration.xml in the archive root;
                                // Configuration/Node elements are matched to TmpNodeList by
                                // position, not by looking up IDs.
                                docConfiguration.Load(TempDir + tmpFolderName + "\\" + "DrivesConfiguration.xml");

                                XmlNodeList nodesLoad = docConfiguration.SelectNodes("//Configuration/Node");

                                // Stops at the shorter list: 3 XML nodes and 2 list entries pair
                                // only indices 0 and 1, and a pair is used only when its ID
                                // attribute equals the entry's NodeID.
                                for (int i = 0; i < nodesLoad.Count && i < TmpNodeList.Count; i++)
                                {
                                    if (TmpNodeList[i].NodeID == Convert.ToByte(nodesLoad[i].Attributes["ID"].Value))
                                    {
                                        // Child elements map to axes by position as well, each
                                        // CfgFileName becoming that axis's SelectedPath.
                                        for (int j = 0; j < nodesLoad[i].ChildNodes.Count && j < TmpNodeList[i].AxisList.Count(); j++)
                                        {
                                            TmpNodeList[i].AxisList[j].SelectedPath = nodesLoad[i].ChildNodes[j].Attributes["CfgFileName"].Value;
                                        }
                                    }
                                }


                                // Parameters are written with the bus in PREOP; if that state is
                                // not reached only a message is set, and the extracted folder is
                                // still deleted.
                                Status = ((EtherCATConnection)connectionManager.Connection).SetState(EtherCATConnection.ECAT_PREOP, 0);

                                if (Status == EtherCATConnection.ECAT_PREOP)
                                {
                                    // Accumulates over all axes, so after one LoadParameters or
                                    // StoreParams failure every later message shows the error,
                                    // even for axes that succeed; &= does not short-circuit, so
                                    // both methods still run.
                                    bool allLoaded = true;
                                    foreach (var node in TmpNodeList)
                                    {
                                        foreach (var axis in node.AxisList)
                                        {
                                            // Only axes whose SDO handler addresses this same node
                                            // and that have a CHAxis are handled.
                                            if (axis.SdoHandler.NodeID == node.NodeID && axis.CHAxis != null)
                                            {
                                                if (SaveConfigurationMode || LoadConfigurationMode)
                                                {
                                                    // Only the file name of SelectedPath is kept and
                                                    // joined to the extraction folder, so the archive
                                                    // must hold that file at its root.
                                                    string fileDrives = Path.GetFileName(axis.SelectedPath); //Apertura del file contenente i parametri intero (XPR)
                                                    axis.CHAxis.FilePath = TempDir + tmpFolderName + "\\" + fileDrives;
                                                }

                                                if (axis.CHAxis.FilePath != string.Empty)
                                                {
                                                    LblInfo = UIStrings.DlgShowLoadingParameters;
                                                    allLoaded &= axis.CHAxis.LoadParameters();
                                                    allLoaded &= axis.CHAxis.StoreParams();
                                                    LblInfo = allLoaded ? UIStrings.DlgShowParametersLoadedSuccessfully : UIStrings.labelProgrammingError;
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    LblInfo = UIStrings.labelImpossibleSetPREOPMode;
                                }

                                // Deletes the whole extraction folder recursively once parameters
                                // are written or PREOP was refused.
                                Directory.Delete(TempDir + tmpFolderName, true); // elimino cartella file di configurazione
                            }

                        }
                        else
                        {
                            LblInfo = UIStrings.labelWrongStateImpossibleToInitDevice;
                        }
                    }
                    else
                    {
                        // No INIT after the attempts: the connection is dropped and the user is
                        // told the device could not be initialised.
                        connectionManager.Disconnect();
                        LblInfo = UIStrings.labelWrongStateImpossibleToInitDevice;
                    }
                }

            }
            // Also reached when ConnectionOk is false, so the page ends disconnected, and from
            // then on IsValid returns true.
            if (connectionManager.IsConnected)
                connectionManager.Disconnect();

            FinishedJob = true;
        }

        /// <summary>
        /// Resolves the hex image for the current node and starts the upload worker with it, or
        /// sets the error label when the file does not exist. A user file comes first and is
        /// unpacked when its path contains .zhm; otherwise the path is built under TempDir from
        /// PhisicalVer and bootLoaderViewModel.SelectFirmware.
        /// </summary>
        private void SendHexFileMS()
        {
            bool checkUnzip = true;
            bool unzip = false;
            string TempFileName = string.Empty;
            string tempFolderName = string.Empty;

            if (SelectionFilePath != string.Empty)
            {
                if (SelectionFilePath.Contains(".zhm"))
                {
                    unzip = true;
                    tempFolderName = SelectionFilePath;
                }
                else
                {
                    unzip = false;
                    TempFileName = SelectionFilePath;
                }
            }


            else
                if (PhisicalVer == PhisicalVersion.dm2020_dam)
            {
                // Each path is TempDir, then a folder of board prefix, SelectFirmware and _ecat,
                // then ECATFW__ plus a board suffix, SelectFirmware and _ecat.hex; the dw2020
                // boards use _wind instead. The das values and None get no path, so File.Exists
                // fails below.
                TempFileName = TempDir + "dm2020_dam_" + bootLoaderViewModel.SelectFirmware + "_ecat" + "\\ECATFW__dam_" + bootLoaderViewModel.SelectFirmware + "_ecat.hex";
            }
            else
                    if (PhisicalVer == PhisicalVersion.dm2020_sa)
            {
                TempFileName = TempDir + "dm2020_sa_" + bootLoaderViewModel.SelectFirmware + "_ecat" + "\\ECATFW__sa_" + bootLoaderViewModel.SelectFirmware + "_ecat.hex";
            }
            else
                        if (PhisicalVer == PhisicalVersion.ds2020_sa)
            {
                TempFileName = TempDir + "ds2020_sa_" + bootLoaderViewModel.SelectFirmware + "_ecat" + "\\ECATFW__ds2020_" + bootLoaderViewModel.SelectFirmware + "_ecat.hex";
            }
            else
                            if (PhisicalVer == PhisicalVersion.dr2020_sa)
            {
                TempFileName = TempDir + "dr2020_sa_" + bootLoaderViewModel.SelectFirmware + "_ecat" + "\\ECATFW__dr2020_" + bootLoaderViewModel.SelectFirmware + "_ecat.hex";
            }
            else
                                if (PhisicalVer == PhisicalVersion.di2020_sa)
            {
                TempFileName = TempDir + "di2020_sa_" + bootLoaderViewModel.SelectFirmware + "_ecat" + "\\ECATFW__di2020_" + bootLoaderViewModel.SelectFirmware + "_ecat.hex";
            }
            else
                                    if (PhisicalVer == PhisicalVersion.dw2020_gen_dam)
            {
                TempFileName = TempDir + "dw2020_gen_dam_" + bootLoaderViewModel.SelectFirmware + "_wind" + "\\ECATFW__gen_dam_" + bootLoaderViewModel.SelectFirmware + "_wind.hex";
            }
            else
                                        if (PhisicalVer == PhisicalVersion.dw2020_gen)
            {
                TempFileName = TempDir + "dw2020_gen_" + bootLoaderViewModel.SelectFirmware + "_wind" + "\\ECATFW__gen_" + bootLoaderViewModel.SelectFirmware + "_wind.hex";
            }


            // A failed unzip leaves checkUnzip false and TempFileName empty; FirstOrDefault gives
            // null when no *.hex exists, and ?? turns that into an empty name.
            if (unzip)
            {
                //unzip file .zip 
                checkUnzip = UnZipFile(tempFolderName);
                // the package unpacks into a folder of its own name; its hex image is the one to send
                if (checkUnzip)
                    TempFileName = Directory.GetFiles(TempDir + Path.GetFileNameWithoutExtension(tempFolderName), "*.hex").FirstOrDefault() ?? string.Empty;
            }


            // The non-short-circuit & evaluates both operands; a file that does not exist or a
            // failed unzip ends in the error label with no worker started.
            if ((File.Exists(TempFileName)) & checkUnzip)
            {

                // Backslashes become forward slashes before the path reaches FoEDownload as
                // e.Argument.
                TempFileName = TempFileName.Replace("\\", "/");

                int sizeFile = (int)CalculateSizeFile(TempFileName);

                bwProgressBar.RunWorkerAsync(sizeFile);
                bwUploadFirmWare.RunWorkerAsync(TempFileName);
            }

            else
                LblInfo = @UIStrings.labelProgrammingError;
        }

        /// <summary>
        /// Extracts a package into TempDir under its file name minus the last four characters. It
        /// returns false after disposing the archive on any exception, such as an unreadable
        /// archive, a name shorter than four characters or a write error.
        /// </summary>
        private bool UnZipFile(string fileNameWithPath)
        {
            ZipFile tmpZipFile = null;

            string[] tmpSplitChar;
            string tmpFolderName = string.Empty;
            string tmpDir = System.Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\";

            try
            {
                tmpZipFile = ZipFile.Read(fileNameWithPath);

                // The path is split on backslashes only; C:\fw\pack.zhm yields pack.zhm, then pack
                // after the four-character cut.
                tmpSplitChar = fileNameWithPath.Split('\\');

                tmpFolderName = tmpSplitChar[tmpSplitChar.Count() - 1].Substring(0, tmpSplitChar[tmpSplitChar.Count() - 1].Length - 4);

                tmpZipFile.ExtractAll(tmpDir + tmpFolderName + "\\", ExtractExistingFileAction.OverwriteSilently);
                tmpZipFile.Dispose();

            }
            catch (Exception)
            {
                if (tmpZipFile != null)
                    tmpZipFile.Dispose();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the slave image path for the two double-axis master boards and starts the upload
        /// to the same ActualNodeID. Switching PhisicalVer to dm2020_das makes DoWork label the
        /// transfer as the slave axis. SlaveDone is set right after the start, so the next
        /// completion advances to the next node.
        /// </summary>
        private void SendHexFileSlave()
        {

            string TempFileName = string.Empty;

            if (PhisicalVer == PhisicalVersion.dm2020_dam)
            {
                TempFileName = TempDir + "dm2020_das_" + bootLoaderViewModel.SelectFirmware + "_ecat" + "\\ESLVFW__das_" + bootLoaderViewModel.SelectFirmware + "_ecat.hex";
            }

            if (PhisicalVer == PhisicalVersion.dw2020_gen_dam)
            {
                TempFileName = TempDir + "dw2020_gen_das_" + bootLoaderViewModel.SelectFirmware + "_wind" + "\\ESLVFW__gen_das_" + bootLoaderViewModel.SelectFirmware + "_wind.hex";
            }

            if (File.Exists(TempFileName))
            {

                TempFileName = TempFileName.Replace("\\", "/");
                PhisicalVer = PhisicalVersion.dm2020_das;

                int sizeFile = (int)CalculateSizeFile(TempFileName);

                bwProgressBar.RunWorkerAsync(sizeFile);
                bwUploadFirmWare.RunWorkerAsync(TempFileName);
                SlaveDone = true;
            }
            else
                LblInfo = @UIStrings.labelProgrammingError;
        }

        /// <summary>
        /// Byte length through FileInfo, which throws if the file does not exist; it feeds both the
        /// progress worker argument and the check of FoEDownload's returned count.
        /// </summary>
        private long CalculateSizeFile(string Path)
        {
            FileInfo fileInfo = new FileInfo(Path);
            return fileInfo.Length;
        }

        /// <summary>
        /// Case-sensitive substring checks in a fixed order. The dw2020_gen_dam and dw2020_gen_das
        /// tests must come before the plain dam and das tests, because such names also contain dam
        /// or das. For example, a name containing dw2020_gen_das maps to dw2020_gen_das, one with
        /// only das maps to dm2020_das, and one matching nothing falls back to dm2020_sa.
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
            else
                return PhisicalVersion.dm2020_sa;
        }
        //==========================================================================================
        //==========================================================================================

        public List<CommunicationNode> TmpNodeList { get { return vm3.TmpNodeList; } }

        private string nodeName;
        public string NodeName { get { return nodeName; } set { nodeName = value; OnPropertyChanged("NodeName"); } }

        private byte nodeID = 1;
        public byte NodeID { get { return nodeID; } set { nodeID = value; OnPropertyChanged("NodeID"); } }
        /// <summary>
        /// These pass-throughs read step 3's current values on every access.
        /// </summary>
        public string ConfigurationFileName { get { return vm3.ConfigurationFileName; } }

        public string LoadConfigurationFileName { get { return vm3.LoadConfigurationFileName; } }

        public bool ManualConfigurationMode { get { return vm3.ManualConfigurationMode; } }

        public bool SaveConfigurationMode { get { return vm3.SaveConfigurationMode; } }
        public string SaveConfigurationFileName { get { return vm3.SaveConfigurationFileName; } }

        public bool LoadConfigurationMode { get { return vm3.LoadConfigurationMode; } }

        private string lblInfo;
        /// <summary>
        /// Single status line; worker texts arrive through ProgressChanged, and FinalStep writes it
        /// directly.
        /// </summary>
        public string LblInfo { get { return lblInfo; } set { lblInfo = value; OnPropertyChanged("LblInfo"); } }

        long maximumValue = 100;

        private int progressBarValue;
        public int ProgressBarValue
        {
            get
            {
                return progressBarValue;
            }
            set
            {
                progressBarValue = value;
                OnPropertyChanged("ProgressBarValue");
            }
        }

        /// <summary>
        /// Turned on and off by report percentages 1 and 100, and cleared at the start of
        /// FinalStep.
        /// </summary>
        private bool isIndeterminate;
        public bool IsIndeterminate
        {
            get { return isIndeterminate; }
            set
            {
                isIndeterminate = value;
                OnPropertyChanged("IsIndeterminate");
            }
        }

        #endregion

        #region Wizard View Model Base
        /// <summary>
        /// Also makes WPF re-query command states; the page reports valid only after FinalStep has
        /// finished.
        /// </summary>
        internal override bool IsValid()
        {
            CommandManager.InvalidateRequerySuggested();
            return FinishedJob;
        }

        #endregion
    }
}
