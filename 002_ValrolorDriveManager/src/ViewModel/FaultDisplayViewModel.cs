/*
 * Builds a list of the drive's fault codes from the fault description blocks of the axis object
 * list, and keeps the active faults and the stored fault history current while the view is shown.
 * The constructor reads FAULT_CODES_MAX to decide whether the status bits sit in one word or in an
 * array of 32-bit words, then creates one Fault per code. uploader_DoWork reads the status words
 * and the history slots and replaces the bound lists. It runs from the reload command on a
 * BackgroundWorker, and from a monitor loop that SetActive starts and SetInactive cancels.
 * Separate commands open the configuration and description dialogs on a fresh instance and clear
 * the stored history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolor.DriveManager.Model;
using Valrolor.Parser;
using System.ComponentModel;
using Valrolor.IO.CANopen;
using System.Windows;
using System.Threading;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// The Fault View Model is the interface between models and views for view fault to work. 
    /// It retrieves the information wanted and transfers it to the view.
    /// </summary>
    internal partial class FaultDisplayViewModel : AbstractViewModel
    {
        private uint workingTime;
        public uint WorkingTime
        {
            get { return workingTime; }
            set { workingTime = value; OnPropertyChanged("WorkingTime"); }
        }

        private string swRelease;
        public string SwRelease
        {
            get { return swRelease; }
            set { swRelease = value; OnPropertyChanged("SwRelease"); }
        }
        private string deviceName;
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; OnPropertyChanged("DeviceName"); }
        }

        private uint serialNumber;
        public uint SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; OnPropertyChanged("SerialNumber"); }
        }
        private uint serialNumber_Slave;
        public uint SerialNumber_Slave
        {
            get { return serialNumber_Slave; }
            set { serialNumber_Slave = value; OnPropertyChanged("SerialNumber_Slave"); }
        }
        /// <summary>
        /// Highest fault code, taken from the FAULT_CODES_MAX entry; below 32 the status bits fit
        /// in the single fausts word.
        /// </summary>
        private int maxFaultNumber;

        /// <summary>
        /// Filled once in the constructor, one entry per non-zero code, in the order the codes
        /// appear in the description blocks; the history code indexes it by code minus one.
        /// </summary>
        private List<Fault> faults;
        public List<Fault> FaultList
        {
            get { return faults; }
        }

        /// <summary>
        /// Rebuilt as a new list on every upload, so the view only sees it after the ActiveFaults
        /// change notice.
        /// </summary>
        private List<FaultLog> activeFaults;
        public List<FaultLog> ActiveFaults
        {
            get { return activeFaults; }
        }

        private List<FaultLog> faultsHistory;
        public List<FaultLog> FaultHistory
        {
            get { return faultsHistory; }
        }

        private bool isParkingCapable;
        public bool IsFaultViewForParking
        {
            get { return isParkingCapable; }
            set { isParkingCapable = value; OnPropertyChanged("IsFaultViewForParking"); }
        }
        public bool IsFaultViewStandard
        {
            // Standard layout applies only when the drive is neither parking capable nor one of
            // the two Pecos kinds.
            get { return (!isParkingCapable && !IsGenPecos && !IsGridPecos); }
        }
        public bool IsFaultViewGenPecos
        {
            get { return IsGenPecos; }
        }
        public bool IsFaultViewGridPecos
        {
            get { return IsGridPecos; }
        }

        private bool isSlaveAxis;
        public bool IsSlaveAxis
        {
            get { return isSlaveAxis; }
            set { isSlaveAxis = value; OnPropertyChanged("IsSlaveAxis"); }
        }

        /// <summary>
        /// Reads the serial number of the slave axis from the device.
        /// </summary>
        private void SetSlaveField()
        {
            // Read straight from the node's object dictionary over SDO rather than through
            // AddProperty, and stored only when the upload returns 0, so a failed read keeps the
            // last value.
            ODEntry ideObj_4 = node[ID].OD.findObject("ideobj[3]");
            if (ideObj_4 != null && node.Handler.SDOUpload(ideObj_4) == 0)
            {
                SerialNumber_Slave = (uint)ideObj_4.getValue();
            }
        }


        /// <summary>
        /// Starts true and is cleared in the constructor when FAULT_CODES_MAX is below 32; it then
        /// picks between fausts[n] and plain fausts for every status read.
        /// </summary>
        private bool isFaustsArray = true;

        /// <summary>
        /// Initializes an instance of FaultDisplayViewModel.
        /// </summary>
        /// <param name="axis">The DriveAxis.</param>
        /// <param name="node">The Node.</param>
        /// <param name="ID">The device ID.</param>
        public FaultDisplayViewModel(DriveAxis axis, CommunicationNode node, int ID) : base(axis)
        {
            this.node = node;
            this.ID = ID;
            this.ViewModelName = Resources.UIStrings.viewNameFaultDisplay;
            faults = new List<Fault>();
            faultsHistory = new List<FaultLog>();

            // These names link each view property to a drive object; the serial number is linked
            // only for axes that are not slaves.
            AddProperty("WorkingTime", "oprtim[0]"); //Represents the total amount of time that the TPD has been up and running
            AddProperty("SwRelease", "mansfwver"); //Represents Software Release Version
            AddProperty("DeviceName", "mandevnam"); //Represents Device Name
            // These configurations count as slave axes: their serial number comes from
            // SetSlaveField at creation and on every RefreshContent, not from a linked property.
            if (axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE || axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE
                || axis.SWVersion.Configuration == SoftwareConfiguration.GEN_DAS || axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE)
            {
                SetSlaveField();
                IsSlaveAxis = true;
            }
            else
            {
                AddProperty("SerialNumber", "ideobj[3]"); //Represents device Serial Number
                IsSlaveAxis = false;
            }

            // The monitor is only created here; SetActive starts it and SetInactive asks it to
            // stop. A loop that ends after SetActive has run again is started anew.
            internalMonitor = new BackgroundWorker();
            internalMonitor.DoWork += new DoWorkEventHandler(internalMonitor_DoWork);
            internalMonitor.WorkerSupportsCancellation = true;
            internalMonitor.RunWorkerCompleted += (s, args) => { if (args.Error == null && monitorActive && !internalMonitor.IsBusy) internalMonitor.RunWorkerAsync(); };

            //If Axis has object implemented, it means the device is Parking Capable
            if (axis.OD.findObject("parkingPosition") != null)
            {
                isParkingCapable = true;
            }

            int activeFaultCounter = 0;

            // First pass only finds FAULT_CODES_MAX, so the array decision is made before any
            // Fault is created; when the entry lists several values, the last one parsed wins.
            foreach (BasicObject basicObject in axis.BasicOL)
            {
                byte maxFault = 0;

                if (basicObject.getBlock().Equals("DM2020_FaultDescription"))
                {
                    var values = basicObject.getDefaultValue().Split(new char[] { ',' });
                    foreach (var value in values)
                    {                        
                        // A value that fails to parse leaves maxFault at 0, which makes the limit
                        // below 32.
                        byte.TryParse(value, out maxFault);
                        ////The MAX_FAULT_CODES Key, is saved as a local variable. Tells the maximum fault number.
                        if (basicObject.Name.Equals("FAULT_CODES_MAX"))
                        {
                            maxFaultNumber = maxFault;
                        }
                    }
                }
            }
            
            //Decides if faults are stored in arrays in the Axis software (ie.: fausts) or not. 
            if (maxFaultNumber < 32)
            {
                isFaustsArray = false;
            }
            
            // Second pass: every comma separated value in a fault description block is a fault
            // code; zero codes and the FAULT_CODES_MAX entry itself are skipped.
            foreach (BasicObject basicObject in axis.BasicOL)
            {
                byte fault = 0;
                if (basicObject.getBlock().Equals("DM2020_FaultDescription"))
                {
                    var values = basicObject.getDefaultValue().Split(new char[] { ',' });

                    for (int i = 0; i < values.Length; i++)
                    {
                        byte.TryParse(values[i], out fault); //FAULT CODE

                        ////The MAX_FAULT_CODES Key, is saved as a local variable. Tells the maximum fault number.
                        if (basicObject.Name.Equals("FAULT_CODES_MAX"))
                        {
                            maxFaultNumber = fault;
                        }
                        else if (fault != 0)
                        {
                            ODEntry faultValues = null;
                            ODEntry intFaultValues = null;                            
                            faultValues = axis.OD.findObject("faurea[" + fault + "]");
                            // A code maps to a 32-bit status word and a bit in it: code 37 gives
                            // word index 1 and offset 5, code 5 gives index 0 and offset 5.
                            uint faultsIndex = (uint)(fault / 32);
                            int faultsOffset = fault % 32;
                            if (isFaustsArray)
                            {
                                intFaultValues = axis.OD.findObject("fausts[" + faultsIndex + "]");
                                axis.OD.findObject("faustsret[" + faultsIndex + "]");
                            }
                            else
                            {
                                intFaultValues = axis.OD.findObject("fausts");
                                axis.OD.findObject("faustsret");
                            }
                            // The block description is also split on commas and the piece at the
                            // same position is used; when it has fewer pieces, the whole
                            // description is kept.
                            String faultDescription = basicObject.getDescription();
                            if (basicObject.getDescription().Split(new char[] { ',' }).Count() > i)
                            {
                                faultDescription = basicObject.getDescription().Split(new char[] { ',' })[i];
                            }
                            if (faultDescription.StartsWith(" "))
                            {
                                faultDescription = faultDescription.Remove(0, 1);
                            }
                            // A "%d" placeholder is replaced by the code's position in the block,
                            // not by the code; a piece "Overcurrent %d" in second place becomes
                            // "Overcurrent 1".
                            if (faultDescription.Contains("%d"))
                            {
                                faultDescription = faultDescription.Replace("%d", i.ToString());
                            }

                            int faultState = (sbyte)faultValues.getValue(); //0 - No Fault 1 - Pending 2 - Fault //Represents the fault current state

                            uint faustsValue = (uint)intFaultValues.getValue();
                            uint faustsReset = (uint)intFaultValues.getValue();

                            //Attributing data obtained to variables
                            var auxFault = new Fault(axis, fault, isFaustsArray)
                                {
                                    FaultDescription = faultDescription,
                                }; //Sets Fault Object with the respective variables

                            // Labels F1, F2 and so on count across all blocks in creation order,
                            // so adding a code earlier in the list shifts later labels.
                            auxFault.AnalogicFault = "F" + (++activeFaultCounter);


                            faults.Add(auxFault);
                        }
                    }
                }        
            }

            
        }

	
	#region IRefresh Members

        /// <summary>
        /// Refreshes the content of this viewmodel.
        /// </summary>
        public override void RefreshContent()
        {
            // Each Fault refreshes itself before the list change is raised, and the slave serial
            // number is read again over SDO each time.
            base.RefreshContent();
            foreach (Fault fault in FaultList)
                fault.RefreshContent();
            OnPropertyChanged("FaultList");
            SetSlaveField();
        }

        /// <summary>
        /// Force a synchronous refresh of the viewmodel properties
        /// </summary>
        public override void ReloadViewSync()
        {
            //Allows to ReloadView()
            base.ReloadViewSync();
           // Same order as RefreshContent, but synchronous and without reading the slave serial
           // number again.
           foreach (Fault fault in FaultList)
                fault.ReloadViewSync();
            OnPropertyChanged("FaultList");
        }

        /// <summary>
        /// Gets a command for reloading the viewmodel.
        /// </summary>
        public override System.Windows.Input.ICommand ReloadCommand
        {
            get
            {
                // The uploader handlers are attached only when the command is first created, so
                // they are never added twice however often the view asks for the command.
                if (reloadCommand == null)
                {

                    uploader.WorkerReportsProgress = true;
                    uploader.DoWork += (s, args) => { lock (uploadLock) uploader_DoWork(s, args); };
                    uploader.ProgressChanged += new ProgressChangedEventHandler(uploader_ProgressChanged);
                    uploader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(uploader_RunWorkerCompleted);

                    reloadCommand = new DelegateCommand(
                        ReloadExecuted,
                        ReloadCanExecute);

                }
                return reloadCommand;
            }
        }

        void uploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Tells the view to query ReloadCanExecute again, since it returns false while the
            // uploader is busy.
            reloadCommand.RaiseCanExecuteChanged();
        }

        ///<summary>
        ///This BackgroundWorker makes it possible to load in a async manner the fault codes and the fault code descriptions while refreshing the View
        ///such as to not disable the GUI from load, when Axis it's offline.
        ///</summary>
        void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            // Skipped entirely when an existing connection is offline, which leaves the current
            // lists untouched.
            if (connectionManager.Connection != null && connectionManager.Connection.IsOffLine)
                return;

            base.ReloadViewSync();

            // A new list is built and then announced, so the view never sees a half filled list.
            List<FaultLog> newActiveFaults = new List<FaultLog>();

            // Progress is (n + 1) / 85 * 100 for the nth fault, and at least 1: the first fault
            // gives 2, the tenth gives 12.
            float auxProgressBar = 1.0f;
            uint faultsValue;
            long faultsValueIndex = 0;

            // The first word is read before the loop, so faults in word 0 use fausts[0] or the
            // single fausts word.
            if (isFaustsArray)
            {

                faultsValue = (uint)dataService.ReadUpdated("fausts[0]");
            }
            else
            {
                faultsValue = (uint)dataService.ReadUpdated("fausts");
            }
            foreach (Fault fault in FaultList)
            {
                int currentProgress = Math.Max(1, (int)((++auxProgressBar / 85.0) * 100));
                // e is null when the monitor loop calls this method directly; progress is reported
                // only when it runs on the uploader.
                if (e != null)
                {
                    uploader.ReportProgress(currentProgress);
                }
                // A new status word is read only when a fault's word index differs from the last
                // word read; every other fault reuses the last word read.
                if (fault.fausts_index != faultsValueIndex)
                {
                    faultsValueIndex = fault.fausts_index;
// read the correct faults value 
                    if (isFaustsArray)
                    {
                        faultsValue = (uint)dataService.ReadUpdated("fausts[" + fault.fausts_index + "]");
                    }
                    else
                    {
                        faultsValue = (uint)dataService.ReadUpdated("fausts");
                    }
                }
                // Fault derives its State from the word it is given; only faults reporting
                // FaultState.FAULT are listed as active.
                fault.Fausts = faultsValue;
                if (fault.State == FaultState.FAULT)
                {
                    if (fault.FaultDescription == String.Empty)
                    {
                        // A fault with no description looks for a history slot whose fauval equals
                        // its code, selects that slot through fauhis and uses the faudsc text
                        // after "min "; every match overwrites the last one.
                        for (int index = 0; index < 8; index++)
                        {
                            if ((byte)dataService.ReadUpdated("fauval[" + index + "]") == fault.fausts_index * 32 + fault.fausts_offset)
                            {
                                dataService.SilentWrite("fauhis", (byte)index);
                                string slotText = (String)dataService.ReadUpdated("faudsc");
                                int i = slotText.IndexOf("min ");
                                fault.FaultDescription = slotText.Substring(i + 4);
                            }
                        }
                    }
                    newActiveFaults.Add(new FaultLog { Fault = fault.FaultDescription });
                }
            }
            activeFaults = newActiveFaults;
            OnPropertyChanged("ActiveFaults");

            faultsHistory = new List<FaultLog>();

            // With fauval and fautim present, history comes from eight value and time slots;
            // otherwise it is parsed from the faudsc text of each slot.
            if (Axis.OD.findObject("fauval[0]") != null && Axis.OD.findObject("fautim[0]") != null)// create Error history from fauval
            {
                for (int index = 0; index < 8; index++)
                {
                    byte fausts = (byte)dataService.ReadUpdated("fauval[" + index + "]");
                    // A zero slot value marks an empty slot and is left out of the history.
                    if (fausts != 0)
                    {
                        uint faultTime = (uint)dataService.ReadUpdated("fautim[" + index + "]");
                        string faultName = "Unknown Fault";
                        // Slot value n names FaultList[n - 1]; a value beyond the list keeps
                        // "Unknown Fault".
                        if (fausts <= FaultList.Count)
                        {
                            if (FaultList[fausts - 1].FaultDescription != String.Empty)
                            {
                                faultName = FaultList[fausts - 1].FaultDescription;
                            }
                            else
                            {
                                // Writing the slot index to fauhis selects which entry faudsc
                                // returns on the following read.
                                dataService.SilentWrite("fauhis", (byte)index);
                                string slotText = (String)dataService.ReadUpdated("faudsc");
                                int i = slotText.IndexOf("min ");
                                faultName = slotText.Substring(i + 4);

                            }
                        }
                        // Numbered by slot position, so the third slot gives "3/8".
                        string faultNumber = (index + 1).ToString() + "/8"; ;

                        faultsHistory.Add(new FaultLog { Fault = faultName, FaultNumber = faultNumber, TimeStamp = faultTime });
                    }
                }
            }
            else // create Errror history from faudsc
            {

                // Each of the eight slots is selected through fauhis before its faudsc text is
                // read, so the write has to come before the read.
                for (byte stage = 0; stage < 8; stage++)
                {
                    dataService.SilentWrite("fauhis", stage);
                    string fullFauDsc = (string)dataService.ReadUpdated("faudsc");

                    string faultNumber = String.Empty;
                    string faultNameShort = String.Empty;
                    uint faultTime = 0;
                    // For text like "1/8@ 42min overtemp", the first three characters give "1/8",
                    // characters from index 5 up to "min" give 42, and the text after "min" plus
                    // one character gives "overtemp"; text without '@' and "min" is used whole
                    // with time 0.
                    if (fullFauDsc.Contains('@') && fullFauDsc.Contains("min"))
                    {
                        faultNumber = fullFauDsc.Substring(0, 3);
                        int i = fullFauDsc.IndexOf("min");
                        uint.TryParse(fullFauDsc.Substring(5, i - 5), out faultTime);
                        faultNameShort = fullFauDsc.Substring(i + 4);
                    }
                    else
                    {
                        faultNameShort = fullFauDsc;
                    }

                    // Slots whose text starts with "no_fault" are empty and are skipped.
                    if (!faultNameShort.StartsWith("no_fault"))
                    {

                        // The short device text is replaced by the first configured description
                        // that starts with it, so the history shows the full name when one exists.
                        foreach (Fault fault in FaultList)
                        {
                            if (fault.FaultDescription.StartsWith(faultNameShort))
                            {
                                faultNameShort = fault.FaultDescription;
                                break;
                            }
                        }
                        faultsHistory.Add(new FaultLog { Fault = faultNameShort, FaultNumber = faultNumber, TimeStamp = faultTime });
                    }
                }
            }
            if (e != null)
            {
                // Reporting 100 at the end hides the progress bar, since IsFaultProgressVisible
                // requires a value below 100.
                uploader.ReportProgress(100);
            }
            // FaultList is announced too, because the loop above changes the Fault objects and may
            // fill in their descriptions.
            OnPropertyChanged("FaultHistory");
            OnPropertyChanged("FaultList");
        }
        /// <summary>
        /// This method makes possible that the background worker can report the progress
        /// </summary>
        void uploader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress is shown only on the RS232_PNET interface; on every other interface it is
            // forced to 0, which keeps the bar hidden.
            if (connectionManager.Type == Valrolor.IO.InterfaceType.RS232_Interface)
            {
                FaultProgress = e.ProgressPercentage;
            }
            else
            {
                FaultProgress = 0;
            }
        }
        public bool IsFaultProgressVisible
        {
            get
            {
                // Visible only strictly between 0 and 100, so both the reset to 0 and the final
                // 100 hide it.
                return (FaultProgress > 0 && FaultProgress < 100);
            }
        }
        private int faultProgress;
        public int FaultProgress
        {
            get
            {
                return faultProgress;
            }
            set
            {
                faultProgress = value;
                OnPropertyChanged("FaultProgress");
                // The visibility flag depends on this value, so both changes are raised together.
                OnPropertyChanged("IsFaultProgressVisible");
            }
        }

        bool ReloadCanExecute()
        {
            // Also used by the monitor loop, so a manual reload and a background refresh never run
            // at the same time.
            return !uploader.IsBusy;
        }
        /// <summary>
        /// Reloads the values of the controller from the command.
        /// </summary>
        protected override void ReloadExecuted()
        {
            // Relies on the handlers that the ReloadCommand getter attaches when it is first read.
            uploader.RunWorkerAsync();

        }



        #endregion


        private DelegateCommand reloadCommand;
        private BackgroundWorker uploader = new BackgroundWorker();
        private readonly object uploadLock = new object();

        #region Show Fault Dialog

        private DelegateCommand showFaultDialog;
        public System.Windows.Input.ICommand ShowFaultDialog
        {
            get
            {
                if (showFaultDialog == null)
                {
                    // No CanExecute is given, so the dialog can always be opened.
                    showFaultDialog = new DelegateCommand(ShowFaultDialogExecuted);
                }
                return showFaultDialog;
            }
        }
        private void ShowFaultDialogExecuted()
        {
            // The dialog gets a new instance for the same axis, node and ID, filled synchronously
            // before it is shown, so it does not share lists or workers with this view.
            FaultDisplayViewModel vm = new FaultDisplayViewModel(Axis, node, ID);
            vm.ReloadViewSync();
            dialogService.ShowDialog<View.FaultConfig.FaultConfigView>(this, vm);
        }

        #endregion

        #region Show Fault Description Dialog

        private DelegateCommand showFaultDescriptionDialog;
        public System.Windows.Input.ICommand ShowFaultDescriptionDialog
        {
            get
            {
                if (showFaultDescriptionDialog == null)
                {
                    showFaultDescriptionDialog = new DelegateCommand(ShowFaultDescriptionDialogExecuted);
                }
                return showFaultDescriptionDialog;
            }
        }
        private void ShowFaultDescriptionDialogExecuted()
        {
            // Same pattern as the fault dialog: a fresh instance, reloaded synchronously, with
            // this view as the dialog owner.
            FaultDisplayViewModel vm = new FaultDisplayViewModel(Axis, node, ID);
            vm.ReloadViewSync();
            dialogService.ShowDialog<View.FaultConfig.FaultDescriptionView>(this, vm);
        }
        #endregion
        #region Empty Fault History
        private DelegateCommand emptyFaultHistory;

        public System.Windows.Input.ICommand EmptyFaultHistory
        {
            get
            {
                if(emptyFaultHistory == null)
                {
                    emptyFaultHistory = new DelegateCommand(EmptyFaultHistoryExecuted, EmptyFaultHistoryCanExecute);
                }
                return emptyFaultHistory;
            }

        }

        private void EmptyFaultHistoryExecuted()
        {
            MessageBoxResult choice = Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Resources.UIStrings.dlgShowTextContinueToExecute, Resources.UIStrings.dlgShowConfirmTitle, MessageBoxButton.YesNo,MessageBoxImage.Question);
            // The handler timeout is 2500 around the write and is then set to 1500, whether or not
            // the user confirmed.
            AxisDataService.Axis.Handler.Timeout = 2500;
            if(choice == MessageBoxResult.Yes)
            {
                // The value 253 is written to fauhis only after the user answers Yes.
                dataService.SilentWrite("fauhis", (byte)253);
            }
            AxisDataService.Axis.Handler.Timeout = 1500; 
        }

        private bool EmptyFaultHistoryCanExecute()
        {
            // Needs a live connection and a drive configuration or version that supports clearing
            // the history.
            return connectionManager.IsConnected && isEmptyFaultHistorySupported();
        }

        /// <summary>
        /// Checks if the software version supports the empty fault history
        /// </summary>
        /// <returns> true if supported</returns>
        private bool isEmptyFaultHistorySupported()
        {
            // These configurations and both Pecos kinds always support clearing, before any
            // version check.
            if ((Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020) || (Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020) ||
                 (Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020) ||(Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS) ||
                 (Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020) || IsGenPecos || IsGridPecos)
                return true;

            // Wind grid and wind generator drives never support it, whatever their version.
            if (Axis.DriveVersion == DriveVersionEnum.WIND_GRID || Axis.DriveVersion == DriveVersionEnum.WIND_GEN)
                return false;

            SoftwareVersion now = new SoftwareVersion(Axis.SWVersion.MajorVersion, Axis.SWVersion.MinorVersion, Axis.SWVersion.Revision);
            SoftwareVersion support = new SoftwareVersion(1, 0, 5);
            // Every other drive needs software version 1.0.5 or later, as compared by
            // SoftwareVersion.
            return  now >= support;
        }
        
        #endregion


        /// <summary>
        /// Background worker to refresh the fault lists
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void internalMonitor_DoWork(object sender, DoWorkEventArgs e)
        {
            int cycle = 0;
            // Counts 100 ms sleeps between refreshes: the loop below sleeps 99 times, about 9.9 s,
            // or 199 times, about 19.9 s, on RS232_PNET.
            int REFRESH_RATE = 100;
            if(connectionManager.Type == Valrolor.IO.InterfaceType.RS232_Interface) // increases the loop for serial to reduce rate of updates
            {
                REFRESH_RATE = 200;
            }
            while(true)
            {
                // Refreshes only when no manual reload is running, the connection is up and
                // neither bootloader is active; otherwise it just waits for the next cycle.
                if (ReloadCanExecute() && connectionManager.IsConnected && !MainWindowViewModel.BootloaderRS232IsActive && !MainWindowViewModel.BootloaderEtherCATIsActive)
                {
                    // Called with null arguments so it runs on this worker's thread without
                    // reporting progress.
                    lock (uploadLock) this.uploader_DoWork(null, null);
                }

                while (++cycle < REFRESH_RATE)
                {
                    // Cancellation is checked before every 100 ms sleep, so SetInactive stops the
                    // loop within about one sleep.
                    if (internalMonitor.CancellationPending)
                        return;
                    Thread.Sleep(100);
                }


                // The counter is reset so that the next wait again lasts the full number of
                // cycles.
                cycle = 0;
            }

        }

        public override void SetActive()
        {
            // Nothing happens while an upload is in progress, so the monitor does not start then.
            if (!MainWindowViewModel.UploadInProgress)
            {
                base.SetActive();
                monitorActive = true;
                // The IsBusy check prevents a second start, since RunWorkerAsync on a running
                // worker throws an InvalidOperationException.
                if (!internalMonitor.IsBusy)
                    internalMonitor.RunWorkerAsync();
            }
        }

        public override void SetInactive()
        {
            // Only asks the loop to stop; a refresh already running finishes before the
            // cancellation is seen.
            monitorActive = false;
            if (internalMonitor.IsBusy)
                internalMonitor.CancelAsync();
        }

        private CommunicationNode node;    //Represents the axis CANOpen Node.
        private int ID;            //Represents the axis device ID.
        /// <summary>
        /// Runs the endless refresh loop of internalMonitor_DoWork; it is created in the
        /// constructor and supports cancellation.
        /// </summary>
        private BackgroundWorker internalMonitor;  // Monitors all the fault related parameters in the view in background
        private volatile bool monitorActive;


    }
}
