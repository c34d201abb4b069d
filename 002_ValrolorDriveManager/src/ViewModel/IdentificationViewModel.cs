/*
 * Sets up and runs a drive identification test, then downloads the data-logger recording to a .ucx
 * file; lists the fieldbus nodes with their firmware strings; and reads controller registers over
 * a range with descriptions. IdentificationViewModel writes the test parameters through the base
 * class's object-dictionary helpers. It sets Control to start the test, then a BackgroundWorker
 * refreshes the logger settings, works out which objects the enabled channels point at, and
 * downloads and saves the recording. NodeEtherCATViewModel reads standard and manufacturer entries
 * from each slave over SDO and fills the dialog's tree view directly. ESCRegisterViewModel writes
 * each address to one named variable, reads the result from another, and labels it from an XML
 * table loaded once per process.
 */
using Abt.Controls.SciChart;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Properties;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowse;
using Valrolor.DriveManager.ViewModel.Communication;
using Valrolor.DriveManager.ViewModel.Oscilloscope;
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.EtherCAT;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using Application = System.Windows.Application;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
using UIStrings = Valrolor.DriveManager.Resources.UIStrings;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Holds the identification parameters and the data-logger channel settings for one selected
    /// axis. It starts the test on the UI thread and finishes the download on a worker thread.
    /// </summary>
    public class IdentificationViewModel : AbstractViewModel
    {
        #region Members
        /// <summary>
        /// Output folder for the .ucx files. The constructor replaces this initial value with
        /// Settings.Default.IdToolFolder, and IdentificationExecute refuses to start while the
        /// folder is empty or does not exist.
        /// </summary>
        private string path = Settings.Default.OscilloScopeDialog;
        /// <summary>
        /// Its DoWork handler is attached only when the StartIdentification getter first creates
        /// the command, so the handler is attached exactly once.
        /// </summary>
        private BackgroundWorker idWorker = new BackgroundWorker();
        private DataLogger dataLogger;
        private OscilloscopeManager oscopeManager;
        /// <summary>
        /// Either the selected axis's own dictionary or, for the two through-master axis types, a
        /// shifted clone of it. It feeds the channel combo list, and ReloadChannels uses it for
        /// lookups on those axis types.
        /// </summary>
        private ObjectDictionary objDictionary;
        private ObservableCollection<ODComboEntry> objectList;
        /// <summary>
        /// Rebuilt by ReloadChannels on every download, in channel order 1 to 4, and passed to
        /// CreateUcxFile so that the file's channels match the recorded data.
        /// </summary>
        private List<ODEntry> selectedObjects = new List<ODEntry>();       
        private List<DriveAxis> axisList;
        private DriveAxis selectedAxis;
        private IdentificationType type;
        private ushort control;
        private uint duration;
        private float gain;
        private float offset;
        private float kp;
        private float ki;
        private uint preTrigger;
        private DelegateCommand<Command> startIdentification;
        private SamplingFrequencyEnum samplingFrequency;
        private uint recordingTime;
        private ushort dataLoggerMask;
        private byte dlProgress;
        /// <summary>
        /// Set by ReloadChannels to the combo entry that matches each channel pointer, or to the
        /// oscilloscope manager's EmptyItem when the mask disables that channel.
        /// </summary>
        private ODComboEntry channel1Object;
        private ODComboEntry channel2Object;
        private ODComboEntry channel3Object;
        private ODComboEntry channel4Object;
        private DelegateCommand browseCommand;
        private DelegateCommand<Command> stopIdentification;
        private DelegateCommand closedCommand;
        private DelegateCommand closingCommand;
        private DelegateCommand cancelClosingCommand;
        #endregion

        /// <summary>
        /// Combo entries of the four recorded channels, as ReloadChannels last set them.
        /// </summary>
        public ODComboEntry Channel1Object { get { return channel1Object; } }
        public ODComboEntry Channel2Object { get { return channel2Object; } }
        public ODComboEntry Channel3Object { get { return channel3Object; } }
        public ODComboEntry Channel4Object { get { return channel4Object; } }

        #region Properties
        /// <summary>
        /// Exposes ObjectList
        /// </summary>
        public ObservableCollection<ODComboEntry> ObjectList => objectList;

        /// <summary>
        /// Exposes AxisList
        /// </summary>
        public List<DriveAxis> AxisList => axisList;

        /// <summary>
        /// Exposes SelectedAxis
        /// </summary>
        public DriveAxis SelectedAxis
        {
            get
            {
                return selectedAxis;
            }

            set
            {
                if (selectedAxis != value)
                {
                    selectedAxis = value;
                    // Each axis change replaces the data logger, so a recording started on the
                    // previous axis is no longer reachable through this view model.
                    dataService.Axis = selectedAxis;
                    this.dataLogger = new DataLogger(SelectedAxis);
                    if (selectedAxis != null)
                    {
                        this.objDictionary = selectedAxis.OD;
                        if (selectedAxis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || selectedAxis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                        {
                            this.objDictionary = selectedAxis.OD.ShiftedClone();
                        }
                        this.oscopeManager = new OscilloscopeManager(objDictionary);
                        this.objectList = oscopeManager.GetObjectList();
                        OnPropertyChanged("ObjectList");
                    }
                    OnPropertyChanged("SelectedAxis");
                }
            }
        }
        /// <summary>
        /// Exposes Type
        /// </summary>
        public IdentificationType Type
        {
            get
            {
                return type;
            }

            set
            {
                if (type != value)
                {
                    type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Exposes Control
        /// </summary>
        public ushort Control
        {
            get
            {
                return control;
            }

            // Unlike most parameters, Control is written to the object dictionary as soon as it
            // changes. Because the setter does nothing when the value is unchanged, assigning the
            // current value writes nothing.
            set
            {
                if (control != value)
                {
                    control = value;

                    UpdateObjectDictionary(nameof(this.Control), control);
                    OnPropertyChanged("Control");
                }
            }
        }

        /// <summary>
        /// Exposes Duration
        /// </summary>
        public uint Duration
        {
            get
            {
                return duration;
            }

            // Duration, Gain, Offset, Kp, Ki, PreTrigger and Type only store the value here. They
            // reach the object dictionary when setParameters runs at the start of an
            // identification.
            set
            {
                if (duration != value)
                {
                    duration = value;
                    OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Exposes Gain
        /// </summary>
        public float Gain
        {
            get
            {
                return gain;
            }

            set
            {
                if (gain != value)
                {
                    gain = value;
                    OnPropertyChanged("Gain");
                }
            }
        }

        /// <summary>
        /// Exposes Offset
        /// </summary>
        public float Offset
        {
            get
            {
                return offset;
            }

            set
            {
                if (offset != value)
                {
                    offset = value;
                    OnPropertyChanged("Offset");
                }
            }
        }

        /// <summary>
        /// Exposes Kp
        /// </summary>
        public float Kp
        {
            get
            {
                return kp;
            }

            set
            {
                if (kp != value)
                {
                    kp = value;
                    OnPropertyChanged("Kp");
                }
            }
        }

        /// <summary>
        /// Exposes Ki
        /// </summary>
        public float Ki
        {
            get
            {
                return ki;
            }

            set
            {
                if (ki != value)
                {
                    ki = value;
                    OnPropertyChanged("Ki");
                }
            }
        }

        /// <summary>
        /// Exposes PreTrigger
        /// </summary>
        public uint PreTrigger
        {
            get
            {
                return preTrigger;
            }

            set
            {
                if (preTrigger != value)
                {
                    preTrigger = value;
                    OnPropertyChanged("PreTrigger");
                }
            }
        }

        /// <summary>
        /// Exposes Path
        /// </summary>
        public string Path
        {
            get
            {
                return path;
            }

            set
            {
                if (path != value)
                {
                    path = value;
                    OnPropertyChanged("Path");
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Everything here is built from the first axis in the list. With an empty list,
        /// SelectedAxis, the data logger, the dictionary, the oscilloscope manager and ObjectList
        /// all stay null.
        /// </summary>
        public IdentificationViewModel(List<DriveAxis> axisList)
        {
            this.axisList = axisList;
            
            if (axisList.Count > 0)
            {
                // Assigning the property also creates a DataLogger through the setter. The next
                // line then replaces it with a second one for the same axis.
                this.SelectedAxis = axisList[0];
                this.dataLogger = new DataLogger(SelectedAxis);
                this.objDictionary = SelectedAxis.OD;
                // Axes reached through a master use a shifted clone of the dictionary, so the
                // channel list and the later lookups see the shifted entries.
                if (SelectedAxis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || SelectedAxis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                {
                    objDictionary = SelectedAxis.OD.ShiftedClone();
                }
                this.oscopeManager = new OscilloscopeManager(objDictionary);
                this.objectList = oscopeManager.GetObjectList();
                
            }
            // Registers each property name with a drive object name. The later
            // UpdateObjectDictionary and UpdateSync calls pass only the property name, so these
            // pairs must exist before any of those calls.
            this.AddProperty(nameof(this.Control), "idctrl");
            this.AddProperty(nameof(this.Type), "idType");
            this.AddProperty(nameof(this.Duration), "injTime");
            this.AddProperty(nameof(this.Gain), "idGain");
            this.AddProperty(nameof(this.Offset), "idOffset");
            this.AddProperty(nameof(this.Kp), "idVelKp");
            this.AddProperty(nameof(this.Ki), "idVelKi");
            this.AddProperty(nameof(this.PreTrigger), "idPreRecTime");
            this.AddProperty(nameof(this.DataLoggerMask), "dlgmask");
            this.AddProperty(nameof(this.SamplingFrequency), "dlgdec");
            this.AddProperty(nameof(this.RecordingTime), "dlgrtim");            
            this.AddProperty(nameof(this.DataLoggerPtr1), "dlgptr[0]");
            this.AddProperty(nameof(this.DataLoggerPtr2), "dlgptr[1]");
            this.AddProperty(nameof(this.DataLoggerPtr3), "dlgptr[2]");
            this.AddProperty(nameof(this.DataLoggerPtr4), "dlgptr[3]");
            
            // Both branches leave path equal to the stored IdToolFolder value, which overrides the
            // OscilloScopeDialog value set in the field initializer.
            if (Settings.Default.IdToolFolder == string.Empty)
            {
                path = Settings.Default.IdToolFolder = string.Empty;
                Settings.Default.Save();
            }
            else
            {
                path = Settings.Default.IdToolFolder;
            }
        }
        #endregion

        #region Command
        public ICommand StartIdentification
        {
            get
            {
                if (startIdentification == null)
                {
                    startIdentification = new DelegateCommand<Command>(IdentificationExecute);
                    // The worker's DoWork handler is attached alongside the lazy command creation,
                    // which ties it to the first read of this property.
                    idWorker.DoWork += new DoWorkEventHandler(this.idWorker_DoWork);
                    idWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.idWorker_RunWorkerCompleted);
                }

                return startIdentification;
            }
        }
       
        /// <summary>
        /// Runs on the UI thread, and its two 10 ms sleeps block that thread. The order is: reset
        /// Control, stop the logger, write the parameters, set Control to 1, then hand off to the
        /// worker.
        /// </summary>
        private void IdentificationExecute(Command command)
        {
            if (idWorker.IsBusy)
            {
                return;
            }

            // Checked before anything is written to the drive, so a missing folder leaves the
            // drive untouched.
            if (this.path == string.Empty || !Directory.Exists(path))
            {
                MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowDirectoryNotFoundText, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Resetting to 0 first makes the later assignment of 1 a real change. Without it, a
            // second run with Control still at 1 would skip the write because of the setter's
            // equality check.
            this.Control = 0x0000;

            this.dataLogger.StopRecording();
            Thread.Sleep(10);

            // Parameters are written while Control is 0, and only then is the test started with 1.
            setParameters();
            this.Control = 0x0001; // run identification

            Thread.Sleep(10);

            // BackgroundWorker.RunWorkerAsync throws InvalidOperationException if the previous run
            // is still busy.
            idWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Exposes DataLogger Sampling Frequency
        /// </summary>
        public SamplingFrequencyEnum SamplingFrequency
        {
            get
            {
                return samplingFrequency;
            }

            // This setter, like those of RecordingTime and DataLoggerMask, has no equality check,
            // so every assignment raises PropertyChanged.
            set
            {
                samplingFrequency = value;
                OnPropertyChanged("SamplingFrequency");
            }
        }

        /// <summary>
        /// Exposes DataLogger Recording Time
        /// </summary>
        public uint RecordingTime
        {
            get
            {
                return recordingTime;
            }

            set
            {
                recordingTime = value;
                OnPropertyChanged("RecordingTime");
            }
        }

        /// <summary>
        /// Exposes DataLogger Mask
        /// </summary>
        public ushort DataLoggerMask
        {
            get
            {
                return dataLoggerMask;
            }

            set
            {
                dataLoggerMask = value;
                OnPropertyChanged("DataLoggerMask");
            }
        }

        public DataLogger DataLogger => this.dataLogger;

        /// <summary>
        /// Exposed DataLogger download progress value
        /// </summary>
        public byte DLProgress
        {
            get
            {
                return dlProgress;
            }

            set
            {
                // Values below 1 are raised to 1, and exactly 100 is shown as 0. For example, 0
                // becomes 1, 57 stays 57 and 100 becomes 0.
                dlProgress = Math.Max(value, (byte)0x01);
                if (dlProgress == 100)
                {
                    dlProgress = 0x00;
                }

                OnPropertyChanged("DLProgress");
            }
        }

        /// <summary>
        /// Each pointer encodes a channel source as index &lt;&lt; 16, plus subindex &lt;&lt; 8 for
        /// sub-entries, plus size() * 8. ReloadChannels matches these values against every entry in
        /// ObjectList.
        /// </summary>
        public uint DataLoggerPtr1 { get; set; }

        public uint DataLoggerPtr2 { get; set; }

        public uint DataLoggerPtr3 { get; set; }

        public uint DataLoggerPtr4 { get; set; }

        /// <summary>
        /// Runs on the worker thread. ReloadChannels reads dataLoggerMask, so the three UpdateSync
        /// calls come before it, with the mask last.
        /// </summary>
        private void idWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateSync(nameof(this.RecordingTime));
            UpdateSync(nameof(this.SamplingFrequency));
            UpdateSync(nameof(this.DataLoggerMask));
            // Must finish before CreateUcxFile, because it rebuilds the selectedObjects list that
            // the file header is written from.
            ReloadChannels();

            try
            {
                // Download file
                byte[] data = this.dataLogger.DownloadFile();
                // A null download writes no file, but the logger is still stopped below.
                if (data != null)
                {
                    // The file name comes from SaveFile() on the logger and is placed in the chosen
                    // folder with a .ucx extension.
                    string pathFile = this.path + "\\" + this.dataLogger.SaveFile() + ".ucx";
                    UcxParser ucxParser = new UcxParser();
                    // The recording size, the SamplingFrequency enum cast to ushort, and the mask are
                    // passed along with the per-channel objects, so the same mask that chose the
                    // channels also describes the data.
                    ucxParser.CreateUcxFile(data, this.dataLogger.RecordingSize, 0.0000625f, (ushort)this.SamplingFrequency, this.DataLoggerMask, this.selectedObjects, pathFile);
                }
            }
            finally
            {
                // Reached whether the download returned data, returned null or failed.
                this.dataLogger.StopRecording();
            }
        }

        private void idWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(Application.Current.MainWindow, e.Error.Message, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region Browse Command

        public ICommand BrowseCommand
        {
            get
            {
                if (browseCommand == null)
                {
                    browseCommand = new DelegateCommand(BrowseExecuted, BrowseCanExecute);
                }
                return browseCommand;
            }
        }

        private bool BrowseCanExecute()
        {
            return true;
        }

        private void BrowseExecuted()
        {
            IFolderBrowserDialog folderDialog = ServiceLocator.Resolve<IFolderBrowserDialog>();
            // The dialog opens at the current folder. Only an OK result changes Path and saves it
            // to IdToolFolder, so cancelling keeps the previous folder.
            folderDialog.SelectedPath = path;
            if (dialogService.ShowFolderBrowserDialog(this, folderDialog) == System.Windows.Forms.DialogResult.OK)
            {
                this.Path = folderDialog.SelectedPath;
                Settings.Default.IdToolFolder = this.Path;
                Settings.Default.Save();
            }
        }

        #endregion

        #region Stop Command
        public ICommand StopIdentification
        {
            get
            {
                if (this.stopIdentification == null)
                {
                    this.stopIdentification = new DelegateCommand<Command>(IdentificationStop);
                }

                return this.stopIdentification;
            }
        }

        private void IdentificationStop(Command command)
        {
        }
        #endregion

        #region Closed Command
        public ICommand ClosedCommand
        {
            get
            {
                if (closedCommand == null)
                {
                    closedCommand = new DelegateCommand(Closed);
                }
                return closedCommand;
            }
        }

        private void Closed()
        {
        }
        #endregion

        #region Closing Command

        public ICommand ClosingCommand
        {
            get
            {
                if (closingCommand == null)
                {
                    closingCommand = new DelegateCommand(ExecuteClosing, CanExecuteClosing);
                }
                return closingCommand;
            }
        }

        private void OnRequestClose()
        {
        }

        private void ExecuteClosing()
        {
            this.OnRequestClose();
        }

        /// <summary>
        /// Shows a Yes/No warning and allows closing only when the answer is Yes.
        /// </summary>
        private bool CanExecuteClosing()
        {
            MWResources res = new MWResources();
            if (MessageBox.Show(Application.Current.MainWindow, res.GetDlgShowIDSureToExitText, res.GetDlgShowIDSureToExitTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region CancelClosingCommand

        public ICommand CancelClosingCommand
        {
            get
            {
                if (cancelClosingCommand == null)
                {
                    cancelClosingCommand = new DelegateCommand(CancelClosing);
                }
                return cancelClosingCommand;
            }
        }

        private void CancelClosing()
        {
        }
        #endregion

        /// <summary>
        /// Writes the locally held parameters to the object dictionary by property name. It is
        /// called while Control is 0, and Type is written last.
        /// </summary>
        private void setParameters()
        {
            this.UpdateObjectDictionary(nameof(this.Gain), this.gain);
            this.UpdateObjectDictionary(nameof(this.Offset), this.offset);
            this.UpdateObjectDictionary(nameof(this.PreTrigger), this.preTrigger);
            this.UpdateObjectDictionary(nameof(this.Duration), this.duration);            
            this.UpdateObjectDictionary(nameof(this.Ki), this.ki);
            this.UpdateObjectDictionary(nameof(this.Kp), this.kp);
            this.UpdateObjectDictionary(nameof(this.Type), this.type);            
        }

        /// <summary>
        /// Maps each channel pointer back to the combo entry and dictionary object it encodes. Mask
        /// bits 0x0400, 0x0800, 0x1000 and 0x2000 enable channels 1 to 4. A disabled channel gets
        /// EmptyItem and adds nothing to selectedObjects.
        /// </summary>
        private void ReloadChannels()
        {
            // A new list on every call, so the objects from a previous download never carry over.
            this.selectedObjects = new List<ODEntry>();

            // channel 1
            if ((dataLoggerMask & 0x0400) != 0x00)
            {
                // Linear search over every combo entry. The first entry whose encoded pointer
                // matches wins, and the break stops the search.
                foreach (ODComboEntry comboEntry in objectList)
                {
                    if (comboEntry != oscopeManager.EmptyItem)
                    {
                        // For example, a sub-entry at index 0x2000, subindex 2, with size() 2
                        // gives 0x20000000 + 0x0200 + 0x10 = 0x20000210. A plain entry at 0x2000
                        // with size() 4 gives 0x20000020.
                        UInt32 ptr = (UInt32)(comboEntry.entry.getIndex() << 16);
                        if (comboEntry.entry is ODSubEntry)
                        {
                            ptr += (UInt32)(((ODSubEntry)comboEntry.entry).getSubindex() << 8);
                        }
                        ptr += (UInt32)(comboEntry.entry.size() * 8);

                        if (DataLoggerPtr1 == ptr)
                        {
                            channel1Object = comboEntry;
                            int idx = comboEntry.entry.getIndex();
                            short subidx = 0;
                            if (comboEntry.entry is ODSubEntry)
                            {
                                subidx = ((ODSubEntry)comboEntry.entry).getSubindex();
                            }

                            // The lookup uses the axis's own dictionary and switches to the
                            // shifted clone for through-master axes, the same clone the combo list
                            // was built from.
                            ODEntry od = this.SelectedAxis.OD.findObject(idx, subidx);
                            if (SelectedAxis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER ||
                                SelectedAxis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                            {
                                od = objDictionary.findObject(idx, subidx);
                            }

                            // The conversion factor is applied only when the lookup found an
                            // object. The lookup result is added to the list in either case.
                            if (od != null)
                                this.SelectedAxis.FactorGroup.SetConversionFactor(od);                            
                            selectedObjects.Add(od);
                            break;
                        }
                    }
                }
            }
            else
            {
                // A disabled channel shows the empty item, so its combo box displays no object.
                this.channel1Object = oscopeManager.EmptyItem;
            }

            // channel 2
            if ((dataLoggerMask & 0x0800) != 0x00)
            {
                // Same matching as channel 1, against DataLoggerPtr2.
                foreach (ODComboEntry comboEntry in objectList)
                {
                    if (comboEntry != oscopeManager.EmptyItem)
                    {
                        UInt32 ptr = (UInt32)(comboEntry.entry.getIndex() << 16);
                        if (comboEntry.entry is ODSubEntry)
                        {
                            ptr += (UInt32)(((ODSubEntry)comboEntry.entry).getSubindex() << 8);
                        }
                        ptr += (UInt32)(comboEntry.entry.size() * 8);

                        if (DataLoggerPtr2 == ptr)
                        {
                            channel2Object = comboEntry;
                            int idx = comboEntry.entry.getIndex();
                            short subidx = 0;
                            if (comboEntry.entry is ODSubEntry)
                            {
                                subidx = ((ODSubEntry)comboEntry.entry).getSubindex();
                            }

                            ODEntry od = this.SelectedAxis.OD.findObject(idx, subidx);
                            if (SelectedAxis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER ||
                                SelectedAxis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                            {
                                od = objDictionary.findObject(idx, subidx);
                            }

                            if (od != null)
                                this.SelectedAxis.FactorGroup.SetConversionFactor(od);     
                            selectedObjects.Add(od);
                            break;
                        }
                    }
                }
            }
            else
            {
                this.channel2Object = oscopeManager.EmptyItem;
            }


            // channel 3
            if ((dataLoggerMask & 0x1000) != 0x00)
            {
                // Same matching as channel 1, against DataLoggerPtr3.
                foreach (ODComboEntry comboEntry in objectList)
                {
                    if (comboEntry != oscopeManager.EmptyItem)
                    {
                        UInt32 ptr = (UInt32)(comboEntry.entry.getIndex() << 16);
                        if (comboEntry.entry is ODSubEntry)
                        {
                            ptr += (UInt32)(((ODSubEntry)comboEntry.entry).getSubindex() << 8);
                        }
                        ptr += (UInt32)(comboEntry.entry.size() * 8);

                        if (DataLoggerPtr3 == ptr)
                        {
                            channel3Object = comboEntry;
                            int idx = comboEntry.entry.getIndex();
                            short subidx = 0;
                            if (comboEntry.entry is ODSubEntry)
                            {
                                subidx = ((ODSubEntry)comboEntry.entry).getSubindex();
                            }

                            ODEntry od = this.SelectedAxis.OD.findObject(idx, subidx);
                            if (SelectedAxis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER ||
                                SelectedAxis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                            {
                                od = objDictionary.findObject(idx, subidx);
                            }

                            if (od != null)
                                this.SelectedAxis.FactorGroup.SetConversionFactor(od);
                            selectedObjects.Add(od);                            
                            break;
                        }
                    }
                }
            }
            else
            {
                this.channel3Object = oscopeManager.EmptyItem;
            }


            // channel 4
            if ((dataLoggerMask & 0x2000) != 0x00)
            {
                // Same matching as channel 1, against DataLoggerPtr4.
                foreach (ODComboEntry comboEntry in objectList)
                {
                    if (comboEntry != oscopeManager.EmptyItem)
                    {
                        UInt32 ptr = (UInt32)(comboEntry.entry.getIndex() << 16);
                        if (comboEntry.entry is ODSubEntry)
                        {
                            ptr += (UInt32)(((ODSubEntry)comboEntry.entry).getSubindex() << 8);
                        }
                        ptr += (UInt32)(comboEntry.entry.size() * 8);

                        if (DataLoggerPtr4 == ptr)
                        {
                            channel4Object = comboEntry;
                            int idx = comboEntry.entry.getIndex();
                            short subidx = 0;
                            if (comboEntry.entry is ODSubEntry)
                            {
                                subidx = ((ODSubEntry)comboEntry.entry).getSubindex();
                            }

                            ODEntry od = this.SelectedAxis.OD.findObject(idx, subidx);
                            if (SelectedAxis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER ||
                                SelectedAxis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                            {
                                od = objDictionary.findObject(idx, subidx);
                            }

                            if (od != null)
                                this.SelectedAxis.FactorGroup.SetConversionFactor(od);
                            selectedObjects.Add(od);
                            break;
                        }
                    }
                }
            }
            else
            {
                this.channel4Object = oscopeManager.EmptyItem;
            }

            // The channel fields were set directly, so change notifications for all four are
            // raised at the end, even for unchanged channels.
            this.OnPropertyChanged(nameof(this.Channel1Object));
            this.OnPropertyChanged(nameof(this.Channel2Object));
            this.OnPropertyChanged(nameof(this.Channel3Object));
            this.OnPropertyChanged(nameof(this.Channel4Object));
        }
    }

    /// <summary>
    /// Scans the connected slaves, one SDO gateway per node, and shows the accepted ones in the
    /// dialog's tree view with their firmware strings.
    /// </summary>
    public class NodeEtherCATViewModel : AbstractViewModel
    {
        #region Properties

        #region TmpNodeList
        public List<CommunicationNode> TmpNodeList => tmpNodeList;
        #endregion

        #region NodeName
        public string NodeName
        {
            get
            {
                return nodeName;
            }

            set
            {
                nodeName = value;
                OnPropertyChanged("NodeName");
            }
        }
        #endregion

        #region SelectedNode
        public string SelectedNode
        {
            get
            {
                return selectedNode;
            }

            set
            {
                selectedNode = value;
                OnPropertyChanged("SelectedNode");
            }
        }
        #endregion

        #region NodeID
        public byte NodeID
        {
            get
            {
                return nodeID;
            }

            set
            {
                nodeID = value;
                OnPropertyChanged("NodeID");
            }
        }
        #endregion

        #region IsCanConnection
        public bool IsCanConnection
        {
            get
            {
                return connectionManager.Type == InterfaceType.IXXAT_Interface;
            }
        }
        #endregion

        #region IsTreeNotEmpty
        public bool IsTreeNotEmpty
        {
            get
            {
                return isTreeNotEmpty;
            }

            set
            {
                isTreeNotEmpty = value;
                OnPropertyChanged("IsTreeNotEmpty");
            }
        }
        #endregion
        #endregion

        #region MemberVariables
        //------------------------------------------------------------
        private uint deviceType;        
        private string nodeName;
        private string selectedNode;        
        private bool isTreeNotEmpty;        
        

        /// <summary>
        /// Overwritten for each scanned node, so after a scan they hold the values of the last node
        /// that reached the firmware reads.
        /// </summary>
        private string FwAxis1 = string.Empty;
        private string FwAxis2 = string.Empty;
        /// <summary>
        /// Gets one CommunicationNode for every slave index, including nodes rejected for device
        /// type or SDO errors.
        /// </summary>
        private List<CommunicationNode> tmpNodeList = new List<CommunicationNode>();
        private byte nodeID = 1;

        private DelegateCommand autoScanCommand;

        //------------------------------------------------------------
        #endregion

        #region constructors
        public NodeEtherCATViewModel(int nodesCount)
        {
            // The dialog name combines "Node" with the count passed in, for example 3 gives
            // "Node3".
            NodeName = "Node" + nodesCount.ToString();
        }
        #endregion

        #region commands
        #region A_AA_AutoScanCommand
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
        /// Scanning is enabled only while the connection manager reports a connection.
        /// </summary>
        private bool AutoScanCommandCanExecute()
        {
            return connectionManager.IsConnected;
        }

        /// <summary>
        /// Fills the tree view of the dialog directly, not through bindings. Any exception in the
        /// scan is shown in a message box and ends the scan at that node.
        /// </summary>
        private void AutoScanCommandExecuted()
        {
            ApplicationSettingsManager appSettingsManager = new ApplicationSettingsManager();

            try
            {
                string language = appSettingsManager.GetLanguage();

                // Reaches into the view for the tree control, so this command needs the dialog to
                // be open.
                System.Windows.Controls.TreeView treeView = View.NodeEtherCATDialog.AATreeView;

                // The list and the tree are cleared only when the list already holds nodes, so a
                // rescan replaces the previous results.
                if (tmpNodeList.Count > 0)
                {
                    tmpNodeList.Clear();
                    treeView.Items.Clear();
                }

                // Slave positions are 1-based, from 1 to SlaveCount. A count of 0 adds nothing and
                // leaves IsTreeNotEmpty unchanged.
                for (int nodeIndex = 1; nodeIndex <= connectionManager.Connection.SlaveCount; nodeIndex++)
                {
                    // New entries for each node, so values uploaded for one node never appear
                    // under another.
                    ODEntry entryDT = new ODEntry(0x1000, 0x07, 1); // Standard
                    ODEntry entryFW1 = new ODEntry(0x100A, 0x09, 64); // Standard
                    ODEntry entryFW2 = new ODEntry(0x4002, 0x09, 64); // Manufacturer

                    // The gateway is bound to this node's position and shares the connection
                    // manager's connection.
                    SDOhandler sdoHandler = new EcatSDOGateway(nodeIndex);
                    sdoHandler.Connection = connectionManager.Connection;

                    //reads the value of the node register that specifies the device type 
                    if (sdoHandler.SDOUpload(entryDT) != 0)
                    {
                        // A failed device-type upload is retried once, and the warning is shown
                        // only when the retry also fails.
                        if (sdoHandler.SDOUpload(entryDT) != 0)
                        {
                            MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowSDOText, UIStrings.DlgShowSDOTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            sdoHandler.Dispose(this.NodeID);
                        }
                    }

                    deviceType = (uint)entryDT.getValue();

                    // Only the two accepted device-type values go on to the firmware reads. Any
                    // other value shows an error and adds nothing to the tree.
                    if ((deviceType != 0x00020282) && (deviceType != 0x00001638))
                    {
                        MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowInvalidDeviceTypeText, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (sdoHandler.SDOUpload(entryFW1) != 0)
                    {
                        MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowSDOText, UIStrings.DlgShowSDOTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        sdoHandler.Dispose(nodeID);
                    }
                    else
                    {
                        // The first firmware entry is uploaded as a 64-sized entry and read back
                        // as a string for the Axis 1 label.
                        FwAxis1 = (string)entryFW1.getValue();

                        System.Windows.Controls.TreeViewItem item_node;
                        System.Windows.Controls.TreeViewItem item_axis1;

                        // Headers are in English only when the language setting is exactly "en".
                        // Every other setting gets the Italian labels.
                        if (language == "en")
                        {
                            item_node = new System.Windows.Controls.TreeViewItem() { Header = "Node " + nodeIndex.ToString() };
                            item_axis1 = new System.Windows.Controls.TreeViewItem() { Header = "Axis 1 - Fw: " + this.FwAxis1 };
                        }
                        else
                        {
                            item_node = new System.Windows.Controls.TreeViewItem() { Header = "Nodo " + nodeIndex.ToString() };
                            item_axis1 = new System.Windows.Controls.TreeViewItem() { Header = "Asse 1 - Fw: " + this.FwAxis1 };
                        }

                        item_node.IsExpanded = true;
                        item_node.Items.Add(item_axis1);

                        // Only firmware strings that contain "dam" lead to reading the
                        // manufacturer entry. A failed read there skips the Axis 2 item without a
                        // warning.
                        if (this.FwAxis1.Contains("dam"))
                        {
                            if (sdoHandler.SDOUpload(entryFW2) == 0)
                            {
                                FwAxis2 = (string)entryFW2.getValue();

                                System.Windows.Controls.TreeViewItem item_axis2;

                                if (language == "en")
                                {
                                    item_axis2 = new System.Windows.Controls.TreeViewItem() { Header = "Axis 2 - Fw: " + this.FwAxis2 };
                                }
                                else
                                {
                                    item_axis2 = new System.Windows.Controls.TreeViewItem() { Header = "Asse 2 - Fw: " + this.FwAxis2 };
                                }
                                item_node.Items.Add(item_axis2);
                            }
                        }
                        treeView.Items.Add(item_node);
                    }

                    // Node names here always use "Nodo", whatever the language setting.
                    CommunicationNode node = new CommunicationNode((byte)nodeIndex);
                    node.NodeName = "Nodo " + nodeIndex.ToString();
                    tmpNodeList.Add(node);
                }

                // This method only ever sets the flag to true. An empty result leaves any earlier
                // value in place.
                if (treeView.HasItems)
                {
                    this.IsTreeNotEmpty = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message);
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Reads controller registers over an address range and pairs each 16-bit value with a
    /// description from ESCDatabase.xml.
    /// </summary>
    internal class ESCRegisterViewModel : AbstractViewModel
    {
        private List<AddressInfo> addressList;
        private uint startAddress;
        private uint stopAddress;
        private DelegateCommand updateCommand;

        public List<AddressInfo> AddressList => addressList;

        public uint StartAddress
        {
            get
            {
                return startAddress;
            }

            set
            {
                startAddress = value;
                OnPropertyChanged("StartAddress");
            }
        }

        public uint StopAddress
        {
            get
            {
                return stopAddress;
            }

            set
            {
                stopAddress = value;
                OnPropertyChanged("StopAddress");
            }
        }

        //-------------Command------------//
        public ICommand UpdateCommand
        {
            get
            {
                if (updateCommand == null)
                {
                    updateCommand = new DelegateCommand(UpdateExecuted);
                }
                return updateCommand;
            }
        }

        /// <summary>
        /// Builds a new list on each run and raises AddressList afterwards, so bindings pick up the
        /// replaced instance.
        /// </summary>
        private void UpdateExecuted()
        {
            addressList = new List<AddressInfo>();
            // Steps in twos, from StartAddress up to and including StopAddress.
            for (uint i = startAddress; i <= stopAddress; i += 2)
            {
                // An odd address is aligned down before use. For example, a start of 0x0101 with a
                // stop of 0x0105 reads 0x0100, 0x0102 and 0x0104. The next step, 0x0106, passes
                // the stop and ends the loop.
                if (i % 2 != 0)
                {
                    i--;
                }

                // The address must be written before the data is read, because the read returns
                // the register at the last written address.
                this.dataService.Write("esc_address", i);

                // A null result leaves that address out of the list, so the list can have gaps.
                object escData = this.dataService.ReadUpdated("esc_data");

                if (escData != null)
                {
                    // Unboxing with (UInt16) requires the object returned to be a boxed UInt16.
                    // Any other boxed type throws InvalidCastException.
                    AddressInfo info = new AddressInfo(i, (UInt16)escData);

                    addressList.Add(info);
                }
            }

            OnPropertyChanged("AddressList");
        }

        /// <summary>
        /// Takes the axis through the base constructor, which the reads in UpdateExecuted depend
        /// on.
        /// </summary>
        public ESCRegisterViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "ESC Registers";
        }

        /// <summary>
        /// One row of the register list. The description is filled in only for addresses found in
        /// the shared table.
        /// </summary>
        public class AddressInfo
        {
            /// <summary>
            /// Filled once by the static constructor and shared by every instance. The keys are the
            /// hex Id values from the XML file.
            /// </summary>
            private static readonly Dictionary<UInt32, string> ESCDictionary;

            public uint EscAddress { get; set; }

            public uint EscValue { get; set; }

            public string DescriptionItem { get; set; }

            public AddressInfo(UInt32 escAddress, UInt16 escValue)
            {
                this.EscAddress = escAddress;
                this.EscValue = escValue;

                // An address that is not in the table leaves DescriptionItem null.
                if (ESCDictionary.ContainsKey(escAddress))
                {
                    this.DescriptionItem = ESCDictionary[escAddress];
                }
            }

            /// <summary>
            /// Runs once, before the first AddressInfo is created. It loads the
            /// Version\ESCDatabase.xml file from the folder of the executing assembly.
            /// </summary>
            static AddressInfo()
            {
                ESCDictionary = new Dictionary<uint, string>();

                var assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Version";
                var xmlPath = @"\ESCDatabase.xml";
                var versionFile = assemblyPath + xmlPath;

                var xDoc = new System.Xml.XmlDocument();

                try
                {
                    xDoc.Load(versionFile);

                    // Only Item elements under DescriptionList count. Each one gives an Id
                    // attribute, read as hexadecimal, and a Description attribute.
                    var nodeList = xDoc.SelectNodes(@"//DescriptionList/Item");

                    foreach (System.Xml.XmlElement node in nodeList)
                    {
                        var key = UInt16.Parse(node.GetAttribute("Id"), System.Globalization.NumberStyles.HexNumber);
                        var escDescCell = @node.GetAttribute("Description");
                        // Dictionary.Add throws ArgumentException on a duplicate Id. The handler
                        // below then shows an error, and the entries added before it stay in the
                        // table.
                        ESCDictionary.Add(key, escDescCell);
                    }
                }
                catch (IOException ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, "Source: " + ex.Source + "\n Message: " + ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (FormatException ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, "Source: " + ex.Source + "\n Message: " + ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (System.Xml.XmlException ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, "Source: " + ex.Source + "\n Message: " + ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (ArgumentException ex)
                {
                    // Covers the duplicate-key case from Dictionary.Add. Loading stops at that
                    // item, and the table keeps only the items before it.
                    MessageBox.Show(Application.Current.MainWindow, "Source: " + ex.Source + "\n Message: " + ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
