/*
 * View-model for the drive's oscilloscope screen. It turns up to four chosen object-dictionary
 * entries and the trigger settings into the drive's data-logger parameters, starts and stops
 * recordings, and turns the returned raw bytes into chart series. Channel and trigger choices go
 * through RecalculateMask and the TriggerObject setter, which build encoded pointers and a channel
 * bit mask. ReloadChannels and ReloadTrigger run the same encoding in reverse after values are
 * read back. When a recording finishes, onRecordingDone may write a .ucx or CSV file to
 * localFolder, parses the data against the shared selectedObjects list, and rebuilds ChartData
 * through DrawChartSurface. Data source 4 in advanced mode switches to the A2D scope, and while
 * the view is active a background loop makes WPF re-check command availability every 120 ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Threading;
using System.IO;
using System.Threading;
using System.Collections.ObjectModel;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.Utilities;
using Abt.Controls.SciChart;
using System.Windows.Input;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowse;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
using Valrolor.IO.CANopen;
using Xceed.Wpf.Toolkit;
using CsvHelper;
using System.Windows.Media;
using CsvHelper.Configuration;
using System.Windows;
using log4net;

namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    /// <summary>
    /// Oscilloscope ViewModel class
    /// </summary>
    internal class OScopeViewModel : AbstractViewModel
    {
        #region declarations
        // Used for accessing the dispatcher of the UI context.  This is used to update
        // UI bound objects on a background thread.
        private Dispatcher _dispatcher;

        /// <summary>
        /// Recomputes the traces in oscopeManager and rebuilds the chart surface. It is handed to
        /// OscilloscopeManager at construction and is also run through DrawChart, which moves the
        /// call onto the dispatcher thread when needed.
        /// </summary>
        private DrawChartDelegate updateChart;
        /// <summary>
        /// Callback handed to dataLogger.StartRecording. It receives the raw recording bytes and,
        /// in order, saves a file, parses the data, redraws the chart and restarts a continuous
        /// recording.
        /// </summary>
        private OnRecordingDone onRecordingDone;
        /// <summary>
        /// Loop that runs while the view is active. Its only job is to make WPF re-query the
        /// CanExecute state of the commands.
        /// </summary>
        private BackgroundWorker internalMonitor;
        private OscilloscopeManager oscopeManager;
        private DataLogger dataLogger;

        /// <summary>
        /// Series for the recorded channels. DrawChartSurface replaces the whole set each time and
        /// never updates it in place.
        /// </summary>
        private IDataSeriesSet<double, double> _chartDataSet = null;
        /// <summary>
        /// Single-series set for the A2D view, replaced on every drawChannel callback.
        /// </summary>
        private IDataSeriesSet<double, double> _a2dDataSet = null;
        private A2DScopeViewModel a2dScope;

        private bool _isDigitalLine = false;

        private bool isA2DMode = false;

        /// <summary>
        /// Index of the chosen data source. The value 4 selects the A2D scope, and A2D is only
        /// started when advanced mode is also on.
        /// </summary>
        private short selectDataSource = 0;

        private ModifierType _chartModifier = ModifierType.Null;

        /// <summary>
        /// Y-axis names bound per channel. IsFitForScreenSelected switches all four together
        /// between a per-channel name and the shared CommonAxis.
        /// </summary>
        private string yAxisChannel1 = "CommonAxis";
        private string yAxisChannel2 = "CommonAxis";
        private string yAxisChannel3 = "CommonAxis";
        private string yAxisChannel4 = "CommonAxis";

        /// <summary>
        /// ODEntry for each active channel, in channel order, with no gap left for inactive
        /// channels. ReloadChannels and RecalculateMask rebuild it; it is passed to UcxParser
        /// whenever a recording is saved or parsed, and it is guarded by selectedObjectsLock.
        /// </summary>
        private List<ODEntry> selectedObjects = new List<ODEntry>();
        private readonly object selectedObjectsLock = new object();

        private bool isFitForScreenSelected = false;

        /// <summary>
        /// Each getter builds a fresh ActionCommand. The five modifier commands only set
        /// ChartModifier, and SetDigitalLineCommand flips IsDigitalLine.
        /// </summary>
        public ActionCommand SetRolloverModifierCommand
        {
            get { return new ActionCommand(() => SetModifier(ModifierType.Rollover)); }
        }

        public ActionCommand SetCursorModifierCommand
        {
            get { return new ActionCommand(() => SetModifier(ModifierType.CrosshairsCursor)); }
        }

        public ActionCommand SetRubberBandZoomModifierCommand
        {
            get { return new ActionCommand(() => SetModifier(ModifierType.RubberBandZoom)); }
        }

        public ActionCommand SetZoomPanModifierCommand
        {
            get { return new ActionCommand(() => SetModifier(ModifierType.ZoomPan)); }
        }

        public ActionCommand SetNullModifierCommand
        {
            get { return new ActionCommand(() => SetModifier(ModifierType.Null)); }
        }

        public ActionCommand SetDigitalLineCommand
        {
            get { return new ActionCommand(() => IsDigitalLine = !IsDigitalLine); }
        }

        private const int Size = 1000;
        /// <summary>
        /// Either Axis.OD or a shifted clone of it, chosen in the constructor from the axis type.
        /// For slave-through-master and grid-through-master axes, channel lookups use this
        /// dictionary instead of Axis.OD.
        /// </summary>
        private Valrolor.IO.CANopen.ObjectDictionary objDictionary;

        private string _LegendTitle = null;
        private SamplingFrequencyEnum samplingFrequency;
        /// <summary>
        /// Bit field of active channels: 0x0400, 0x0800, 0x1000 and 0x2000 mark channels 1 to 4.
        /// Only these four bits are ever set or cleared here, so all other bits pass through
        /// unchanged.
        /// </summary>
        private ushort dataLoggerMask;
        /// <summary>
        /// Encoded channel pointers: object index in bits 16 and up, subindex in bits 8 to 15, and
        /// the entry size in bits (bytes × 8) in the low byte. For example, index 0x2000, subindex
        /// 3 and a 2-byte entry give 0x20000310.
        /// </summary>
        private uint dataLoggerPtr1;
        private uint dataLoggerPtr2;
        private uint dataLoggerPtr3;
        private uint dataLoggerPtr4;
        private ObservableCollection<ODComboEntry> objectList;
        private ODComboEntry channel1Object;
        private ODComboEntry channel2Object;
        private ODComboEntry channel3Object;
        private ODComboEntry channel4Object;
        /// <summary>
        /// Raw trigger type written to the drive. The TriggerType setter only ever writes 0 or 2
        /// here, and the TriggerTypeObj setter maps raw values back onto TriggerType.
        /// </summary>
        private byte triggerTypeObj;
        private TriggerTypeEnum triggerType;
        private bool isTriggerTypeSingle;
        private TriggerSlopeEnum triggerSlope;
        /// <summary>
        /// triggerLevelDisplay is in display units and triggerLevel in drive units. The two are
        /// linked through the conversion factor of the selected trigger object.
        /// </summary>
        private int triggerLevelDisplay;
        private int triggerLevel;
        private ushort preTriggerData;
        private bool preTrigger;
        /// <summary>
        /// Trigger source, encoded the same way as the channel pointers and decoded by
        /// ReloadTrigger.
        /// </summary>
        private uint dataLoggerTrigger;
        private ODComboEntry triggerObject;

        private DelegateCommand openUcxCommand;
        private DelegateCommand reloadCommand;
        private string localFolder;
        private DelegateCommand selectFolderCommand;

        /// <summary>
        /// Volatile, so the flag set by StopRecordingExecuted is seen by onRecordingDone even when
        /// the callback runs on another thread. It is checked before a continuous recording is
        /// restarted.
        /// </summary>
        private volatile bool stopRec = false;
        private DelegateCommand startRecording;
        private DelegateCommand stopRecording;

        private bool exportingData;

        #endregion

        #region properties

        public A2DScopeViewModel A2DScope
        {
            get { return a2dScope; }
        }

        /// <summary>
        /// Optional hook called at the end of every DrawChartSurface run. When it is null, nothing
        /// is called.
        /// </summary>
        public RefreshUI refreshUI { get; set; }

        //readonly data logger

        /// <summary>
        /// Get the related data logger
        /// </summary>
        public DataLogger DataLogger
        {
            get { return dataLogger; }
        }

        public OscilloscopeManager OscopeManager
        {
            get { return oscopeManager; }
        }

        //Data binded into chart
        public IDataSeriesSet<double, double> A2DData
        {
            get { return _a2dDataSet; }
            set 
            { 
                _a2dDataSet = value;
                OnPropertyChanged("A2DData");
            }
        }

        //Data binded into chart
        public IDataSeriesSet<double, double> ChartData
        {
            get { return _chartDataSet; }
            set 
            { 
                _chartDataSet = value;
                OnPropertyChanged("ChartData");
            }
        }

        public override bool IsReadOnlydMode
        {
            get { return false; }
        }

        //True to display digital wave form, otherwise false (scope false as default)
        public bool IsDigitalLine
        {
            get { return _isDigitalLine; }

            set
            {
                if (_isDigitalLine == value)
                    return;

                _isDigitalLine = value;
                OnPropertyChanged("IsDigitalLine");
            }
        }

        /// <summary>
        /// Fetches the object list again and re-matches the four channels and the trigger against
        /// it. When advanced mode is off, the data source is moved off 4 (A2D) to 0, which goes
        /// through the SelectDataSource setter and stops the A2D scope.
        /// </summary>
        protected override void ChangeAccessLevel()
        {
            objectList = oscopeManager.GetObjectList();
            ReloadChannels();
            OnPropertyChanged("ObjectList");
            if (!IsAdvancedMode && SelectDataSource == 4)
                SelectDataSource = 0;
            OnPropertyChanged("IsAdvancedMode");
        }

        /// <summary>
        /// Is A2D mode enabled?
        /// </summary>
        public bool IsA2DMode
        {
            get { return isA2DMode; }
            set
            {
                isA2DMode = value;
                OnPropertyChanged("IsA2DMode");
            }
        }

        /// <summary>
        /// Entering 4 with advanced mode on starts the A2D scope, with drawChannel as its refresh
        /// callback. Leaving 4 stops it and redraws the recorded traces. Setting 4 without advanced
        /// mode only stores the value, but a later switch away still runs the stop branch.
        /// </summary>
        public short SelectDataSource
        {
            get { return selectDataSource; }
            set
            {
                if (selectDataSource != value)
                {
                    short old_value = selectDataSource;
                    selectDataSource = value;
                    if (selectDataSource == 4 && IsAdvancedMode)//A2D selected
                    {
                        IsA2DMode = true;
                        A2DScope.Start(new RefreshOscilloscope(this.drawChannel));
                    }
                    else if (old_value == 4)
                    {
                        IsA2DMode = false;
                        A2DScope.Stop();
                        DrawChart(oscopeManager.VisibleTC);
                    }
                    OnPropertyChanged("SelectDataSource");
                }
            }
        }

        /// <summary>
        /// A2D refresh callback: replaces the A2D set with one series built from the given trace,
        /// colours it yellow through Channel1Color and clears the chart modifier. The field is
        /// assigned directly and A2DData is raised once afterwards, so bindings only see the
        /// finished set.
        /// </summary>
        private void drawChannel(OTrace displayChannel)
        {
            _a2dDataSet = new DataSeriesSet<double, double>();
            Channel1Color = Colors.Yellow;
            var xyDataSeries = _a2dDataSet.AddSeries();
            xyDataSeries.SeriesName = displayChannel.Name;
            xyDataSeries.Append(displayChannel.Time, displayChannel.Values);
            OnPropertyChanged("Channel1Color");
            OnPropertyChanged("A2DData");

            this.SetModifier(ModifierType.Null);
        }

        /// <summary>
        /// Type of chart modifier
        /// </summary>
        public ModifierType ChartModifier
        {
            get { return _chartModifier; }
            set
            {
                _chartModifier = value;
                OnPropertyChanged("ChartModifier");
                // IsRolloverModifier has no setter and is computed from ChartModifier, so its
                // change has to be raised here.
                OnPropertyChanged("IsRolloverModifier");
            }
        }

        public string YAxisChannel1
        {
            get { return yAxisChannel1; }
            set
            {
                yAxisChannel1 = value;
                OnPropertyChanged("YAxisChannel1");
            }
        }

        public string YAxisChannel2
        {
            get { return yAxisChannel2; }
            set
            {
                yAxisChannel2 = value;
                OnPropertyChanged("YAxisChannel2");
            }
        }

        public string YAxisChannel3
        {
            get { return yAxisChannel3; }
            set
            {
                yAxisChannel3 = value;
                OnPropertyChanged("YAxisChannel3");
            }
        }

        public string YAxisChannel4
        {
            get { return yAxisChannel4; }
            set
            {
                yAxisChannel4 = value;
                OnPropertyChanged("YAxisChannel4");
            }
        }

        /// <summary>
        /// Switches all four channels at once between per-channel axis names and the shared axis,
        /// then rebuilds the chart so the series are re-created against the new names.
        /// </summary>
        public bool IsFitForScreenSelected
        {
            get { return isFitForScreenSelected; }
            set
            {
                if (isFitForScreenSelected != value)
                {
                    isFitForScreenSelected = value;
                    if (value)
                    {
                        this.YAxisChannel1 = "AxisForCh1";
                        this.YAxisChannel2 = "AxisForCh2";
                        this.YAxisChannel3 = "AxisForCh3";
                        this.YAxisChannel4 = "AxisForCh4";
                    }
                    else
                    {
                        this.YAxisChannel1 = "CommonAxis";
                        this.YAxisChannel2 = "CommonAxis";
                        this.YAxisChannel3 = "CommonAxis";
                        this.YAxisChannel4 = "CommonAxis";
                    }
                    DrawChartSurface();
                }
                // Raised even when the value did not change.
                OnPropertyChanged("IsFitForScreenSelected");
            }
        }

        public System.Windows.Media.Color Channel1Color { get; set; }

        public System.Windows.Media.Color Channel2Color { get; set; }

        public System.Windows.Media.Color Channel3Color { get; set; }

        public System.Windows.Media.Color Channel4Color { get; set; }

        /// <summary>
        /// Rebuilds ChartData from the four VisibleTC slots. Colours belong to the source slot
        /// (yellow, cyan, lime, magenta for slots 0 to 3), but they are stored in ChannelNColor by
        /// the series' position in the new set. For example, if only slots 1 and 3 are added,
        /// Channel1Color becomes cyan and Channel2Color magenta, and colours for unused positions
        /// keep their old values.
        /// </summary>
        private void DrawChartSurface()
        {

            // A new set is built every time and ChartData is raised once at the end, so the chart
            // swaps its series wholesale instead of appending to them.
            _chartDataSet = new DataSeriesSet<double, double>();
            if (oscopeManager.VisibleTC[0].Values.Count > 0)
            {
                var xyDataSeries = _chartDataSet.AddSeries();
                xyDataSeries.Append(oscopeManager.VisibleTC[0].Time, oscopeManager.VisibleTC[0].Values);
                // The series name is the trace name, a space and the unit from Get_Unit(string). A
                // name with no known unit keeps the trailing space, for example "dcLinkVoltage
                // [mV]" versus "someVar ".
                xyDataSeries.SeriesName = oscopeManager.VisibleTC[0].Name + " " + Get_Unit(oscopeManager.VisibleTC[0].Name);
                
                Channel1Color = Colors.Yellow;
                OnPropertyChanged("Channel1Color");
            }

            if (oscopeManager.VisibleTC[1].Values.Count > 0)
            {
                var xyDataSeries = _chartDataSet.AddSeries();
                xyDataSeries.Append(oscopeManager.VisibleTC[1].Time, oscopeManager.VisibleTC[1].Values);
                xyDataSeries.SeriesName = oscopeManager.VisibleTC[1].Name + " " + Get_Unit(oscopeManager.VisibleTC[1].Name);
                // Count is the position this series just took: 1 means no earlier slot was added,
                // so cyan goes to Channel1Color.
                if (_chartDataSet.Count == 1)
                {
                    Channel1Color = Colors.Cyan;
                    OnPropertyChanged("Channel1Color");
                }
                else
                {
                    Channel2Color = Colors.Cyan;
                    OnPropertyChanged("Channel2Color");
                }
            }

            if (oscopeManager.VisibleTC[2].Values.Count > 0)
            {
                var xyDataSeries = _chartDataSet.AddSeries();
                xyDataSeries.Append(oscopeManager.VisibleTC[2].Time, oscopeManager.VisibleTC[2].Values);
                xyDataSeries.SeriesName = oscopeManager.VisibleTC[2].Name + " " + Get_Unit(oscopeManager.VisibleTC[2].Name);
                if (_chartDataSet.Count == 1)
                {
                    Channel1Color = Colors.Lime;
                    OnPropertyChanged("Channel1Color");
                }
                else if (_chartDataSet.Count == 2)
                {
                    Channel2Color = Colors.Lime;
                    OnPropertyChanged("Channel2Color");
                }
                else
                {
                    Channel3Color = Colors.Lime;
                    OnPropertyChanged("Channel3Color");
                }
            }

            if (oscopeManager.VisibleTC[3].Values.Count > 0)
            {
                var xyDataSeries = _chartDataSet.AddSeries();
                xyDataSeries.Append(oscopeManager.VisibleTC[3].Time, oscopeManager.VisibleTC[3].Values);
                xyDataSeries.SeriesName = oscopeManager.VisibleTC[3].Name + " " + Get_Unit(oscopeManager.VisibleTC[3].Name);
                if (_chartDataSet.Count == 1)
                {
                    Channel1Color = Colors.Magenta;
                    OnPropertyChanged("Channel1Color");
                }
                else if (_chartDataSet.Count == 2)
                {
                    Channel2Color = Colors.Magenta;
                    OnPropertyChanged("Channel2Color");
                }
                else if (_chartDataSet.Count == 3)
                {
                    Channel3Color = Colors.Magenta;
                    OnPropertyChanged("Channel3Color");
                }
                else
                {
                    Channel4Color = Colors.Magenta;
                    OnPropertyChanged("Channel4Color");
                }
            }

            OnPropertyChanged("ChartData");

            // Every redraw resets the modifier to Null, so an active zoom, pan or cursor tool is
            // switched off.
            SetModifier(ModifierType.Null);

            // Runs last, after ChartData and the colours have been raised.
            if (this.refreshUI != null)
                this.refreshUI();
        }

        /// <summary>
        /// All modifier changes go through the ChartModifier property, so IsRolloverModifier is
        /// raised with them.
        /// </summary>
        private void SetModifier(ModifierType modifierType)
        {
            this.ChartModifier = modifierType;
        }

        public bool IsRolloverModifier
        {
            get { return ChartModifier == ModifierType.Rollover; }
        }
        #endregion


        private readonly IList<System.Windows.Media.Color> _colors = new Color[]
        {
            Colors.White,
            Colors.Yellow,
            Color.FromArgb(255, 0, 128, 128),
            Color.FromArgb(255, 176, 196, 222),
            Color.FromArgb(255, 255, 182, 193),
            Colors.Purple,
            Color.FromArgb(255, 245, 222, 179),
            Color.FromArgb(255, 173, 216, 230),
            Color.FromArgb(255, 250, 128, 114),
            Color.FromArgb(255, 144, 238, 144),
            Colors.Orange,
            Color.FromArgb(255, 192, 192, 192),
            Color.FromArgb(255, 255, 99, 71),
            Color.FromArgb(255, 205, 133, 63),
            Color.FromArgb(255, 64, 224, 208),
            Color.FromArgb(255, 244, 164, 96)
        };

        private System.ComponentModel.BackgroundWorker uploader = new BackgroundWorker();
        public OScopeViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = UIStrings.viewNameDigitalOscilloscope;

            // _dispatcher captures the thread that runs the constructor. DrawChart compares
            // against it to decide whether to marshal updateChart.
            a2dScope = new A2DScopeViewModel(axis);
            _dispatcher = Dispatcher.CurrentDispatcher;

            dataLogger = new DataLogger(axis);
            // The logger starts in UPLOAD_TO_GUI mode. onRecordingDone checks OutputMode to decide
            // whether to return early or to write a .ucx or CSV file.
            dataLogger.OutputMode = OutputModeEnum.UPLOAD_TO_GUI;

            // Used when redrawing from oscopeManager's current state; the recording callback calls
            // CalculateTrace(tc) and DrawChartSurface directly instead.
            updateChart = new DrawChartDelegate(delegate(TraceCollection tc)
            {
                oscopeManager.CalculateTrace();
                DrawChartSurface();
            });
            // Axes reached through a master get a shifted clone of the dictionary. The clone is
            // passed to OscilloscopeManager and also used in the channel lookups.
            objDictionary = Axis.OD;
            if (Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER)
            {
                objDictionary = Axis.OD.ShiftedClone();
            }
            else if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                objDictionary = Axis.OD.ShiftedCloneGrid();
            }
            // The WIND_GRID drive version is checked first. Otherwise the four pump configurations
            // share one file, DE2020 has its own, and every other setup uses the default list.
            string recordableXMLFile = "//RecordableObjects.xml"; 
            if (Axis.DriveVersion == DriveVersionEnum.WIND_GRID)
            {
                recordableXMLFile = "//RecordableObjectsGrid.xml";
            }
            else if (Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER ||
                        Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE ||
                        Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE ||
                        Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
            {
                recordableXMLFile = "//RecordableObjectsPump.xml";
            }
            else if (Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
            {
                recordableXMLFile = "//RecordableObjectsDE2020.xml";
            }
            // The manager receives the possibly shifted dictionary, the list file and updateChart.
            // The object list and EmptyItem come from it, and all four channels and the trigger
            // start as EmptyItem.
            oscopeManager = new OscilloscopeManager(objDictionary, recordableXMLFile, updateChart);
            objectList = oscopeManager.GetObjectList();
            channel1Object = channel2Object = channel3Object = channel4Object = triggerObject = oscopeManager.EmptyItem;

            // Pairs each view-model property with a drive-side name string. UpdateObjectDictionary
            // and UpdateSync are later called with these same view-model property names.
            AddProperty("DataLoggerMask", "dlgmask");
            AddProperty("DataLoggerPtr1", "dlgptr[0]");
            AddProperty("DataLoggerPtr2", "dlgptr[1]");
            AddProperty("DataLoggerPtr3", "dlgptr[2]");
            AddProperty("DataLoggerPtr4", "dlgptr[3]");
            AddProperty("TriggerTypeObj", "trgtyp");
            AddProperty("DataLoggerTrigger", "trgpar");
            AddProperty("TriggerSlope", "trgslp");
            AddProperty("TriggerLevel", "trglvl");
            AddProperty("PreTriggerData", "trgpre");
            AddProperty("SamplingFrequency", "dlgdec");
            AddProperty("RecordingTime", "dlgrtim");

            //Set local path of .ucx files
            string oscDir = System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + "\\Dx2020\\Gui\\Rec\\";
            // Creates the three nested folder levels under the user TEMP directory before they may
            // be chosen as the default save folder.
            CheckValrolorTempDir();
            // A folder saved in settings is used even if it no longer exists; the recording
            // callback checks that before writing. With no saved value, the TEMP-based Rec folder
            // is created and stored as the new setting.
            if (Valrolor.DriveManager.Properties.Settings.Default.OscilloScopeDialog != string.Empty)
            {
                localFolder = Valrolor.DriveManager.Properties.Settings.Default.OscilloScopeDialog;
            }
            else
            {
                localFolder = Valrolor.DriveManager.Properties.Settings.Default.OscilloScopeDialog = oscDir;
                if (!Directory.Exists(oscDir))
                {
                    Directory.CreateDirectory(oscDir);
                }
                Valrolor.DriveManager.Properties.Settings.Default.Save();
            }

            // Reports progress and supports cancellation: ProgressChanged does the command
            // re-query, and SetInactive cancels the loop through CancelAsync.
            internalMonitor = new BackgroundWorker();
            internalMonitor.DoWork += new DoWorkEventHandler(internalMonitor_DoWork);
            internalMonitor.WorkerReportsProgress = true;
            internalMonitor.ProgressChanged += new ProgressChangedEventHandler(internalMonitor_ProgressChanged);
            internalMonitor.WorkerSupportsCancellation = true;
            
            // Runs when a recording's data has been uploaded. The parse, save and redraw steps
            // happen under selectedObjectsLock; the continuous restart happens after the
            // lock is released.
            onRecordingDone = new OnRecordingDone(delegate(Byte[] rawData)
            {
                // In SAVE_ON_SD mode the callback returns at once: nothing is saved, parsed or
                // drawn, and the continuous restart below is skipped too.
                if (dataLogger.OutputMode == OutputModeEnum.SAVE_ON_SD)
                    return;

                lock (selectedObjectsLock)
                {
                    // Called for the three properties read below, before samplingTime, the UCX
                    // header and the parse mask are taken from them.
                    UpdateSync("RecordingTime");
                    UpdateSync("SamplingFrequency");
                    UpdateSync("DataLoggerMask");
                    // each sample is 62.5us. Add one because 0 is considered a sample too
                    float samplingTime = 6.25E-5F * ((ushort)SamplingFrequency + 1);
                    // For a SamplingFrequency value of 3, samplingTime is 6.25E-5 × 4 = 2.5E-4 s
                    // per sample. The UCX file gets the base period and the raw value separately
                    // instead of this product.
                    if (dataLogger.OutputMode == OutputModeEnum.SAVE_LOCAL_UCX)
                    {

                        // Returning here leaves the lock and skips parsing, drawing and the
                        // continuous restart, so a continuous recording stops after this message.
                        if (localFolder == string.Empty || !Directory.Exists(localFolder))
                        {
                            //Directory does not exist, show error to user
                            Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                UIStrings.DlgShowDirectoryNotFoundText,
                                UIStrings.DlgShowErrorTitle,
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                            return;
                        }

                        // The file is named by dataLogger.SaveFile() plus .ucx, inside
                        // localFolder. It is written before parsing, from the raw bytes.
                        string localSaveFile = localFolder + "\\" + dataLogger.SaveFile() + ".ucx";

                        UcxParser upw = new UcxParser();
                        upw.CreateUcxFile(rawData, dataLogger.RecordingSize, 6.25E-5F, (ushort)SamplingFrequency, DataLoggerMask, selectedObjects, localSaveFile);
                    }

                    // The static mask is assigned before ParseRawData runs, so it matches this
                    // recording's channels.
                    UcxParser.objectMask = DataLoggerMask;
                    TraceCollection tc = UcxParser.ParseRawData(rawData, dataLogger.RecordingSize, selectedObjects, samplingTime);

                    // CSV export comes after parsing because it writes the parsed TraceCollection,
                    // not the raw bytes.
                    if (dataLogger.OutputMode == OutputModeEnum.SAVE_LOCAL_CSV)
                    {
                        if (localFolder == string.Empty || !Directory.Exists(localFolder))
                        {
                            //Directory does not exist, show error to user
                            Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                UIStrings.DlgShowDirectoryNotFoundText,
                                UIStrings.DlgShowErrorTitle,
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                            return;
                        }

                        string localSaveFile = localFolder + "\\" + dataLogger.SaveFile() + ".csv";
                        SaveOnCSVFile(tc, localSaveFile);
                    }
                   
                    // ResetDisplayChannels gets the active-channel mask before CalculateTrace
                    // takes the new traces. DrawChartSurface then rebuilds the chart from
                    // VisibleTC.
                    oscopeManager.ResetDisplayChannels(dataLoggerMask);
                    oscopeManager.CalculateTrace(tc);
                    DrawChartSurface();
                }
                // In continuous trigger mode a new recording starts after 250 ms unless Stop was
                // pressed. This repeats until stopRec is set or a save step returns early.
                if (TriggerType == TriggerTypeEnum.TRIGGER_CONTINUOS && !stopRec)
                {
                    Thread.Sleep(250);
                    if (!stopRec)
                        dataLogger.StartRecording(onRecordingDone);
                }
            });

            LegendTitle = "";
        }

        public string LegendTitle
        {
            get { return _LegendTitle; }
            set 
            { 
                _LegendTitle = value;
                this.OnPropertyChanged("LegendTitle");
            }
        }

        #region Data recording properties

        /// <summary>
        /// Sampling frequency
        /// </summary>
        public SamplingFrequencyEnum SamplingFrequency
        {
            get { return this.samplingFrequency; }
            // Every data-recording setter follows the same steps: store the value, pass it to
            // UpdateObjectDictionary under the property name, and raise the change.
            set
            {
                this.samplingFrequency = value;
                UpdateObjectDictionary("SamplingFrequency", samplingFrequency);
                OnPropertyChanged("SamplingFrequency");
            }
        }

        /// <summary>
        /// Recording time (ms)
        /// </summary>
        public uint RecordingTime
        {
            // The value lives in oscopeManager, not in this class. ZoomEndPoint is set to the same
            // value, so the chart's end point follows the recording length.
            get { return oscopeManager.RecordingTime; }
            set
            {
                oscopeManager.RecordingTime = value;
                oscopeManager.ZoomEndPoint = value;

                UpdateObjectDictionary("RecordingTime", oscopeManager.RecordingTime);
                OnPropertyChanged("RecordingTime");
            }
        }

        /// <summary>
        /// Data logger mask
        /// </summary>
        public ushort DataLoggerMask
        {
            get { return dataLoggerMask; }
            set
            {
                this.dataLoggerMask = value;
                UpdateObjectDictionary("DataLoggerMask", dataLoggerMask);
                OnPropertyChanged("DataLoggerMask");
            }
        }

        /// <summary>
        /// Data Logger pointer 1
        /// </summary>
        public uint DataLoggerPtr1
        {
            get { return dataLoggerPtr1; }
            // The pointer setters write through UpdateObjectDictionary but raise no change
            // notification. RecalculateMask is what calls them.
            set
            {
                this.dataLoggerPtr1 = value;
                UpdateObjectDictionary("DataLoggerPtr1", dataLoggerPtr1);
            }
        }

        /// <summary>
        /// Data Logger pointer 2
        /// </summary>
        public uint DataLoggerPtr2
        {
            get { return dataLoggerPtr2; }
            set
            {
                this.dataLoggerPtr2 = value;
                UpdateObjectDictionary("DataLoggerPtr2", dataLoggerPtr2);
            }
        }

        /// <summary>
        /// Data Logger pointer 3
        /// </summary>
        public uint DataLoggerPtr3
        {
            get { return dataLoggerPtr3; }
            set
            {
                this.dataLoggerPtr3 = value;
                UpdateObjectDictionary("DataLoggerPtr3", dataLoggerPtr3);
            }
        }

        /// <summary>
        /// Data Loggwer pointer 4
        /// </summary>
        public uint DataLoggerPtr4
        {
            get { return dataLoggerPtr4; }
            set
            {
                this.dataLoggerPtr4 = value;
                UpdateObjectDictionary("DataLoggerPtr4", dataLoggerPtr4);
            }
        }
        #endregion

        #region Trigger and channels properties

        /// <summary>
        /// List of objects combobox
        /// </summary>
        public ObservableCollection<ODComboEntry> ObjectList
        {
            // ChangeAccessLevel replaces this collection with a new one and raises ObjectList
            // itself.
            get { return objectList; }
        }

        /// <summary>
        /// Channel 1 selected object
        /// </summary>
        public ODComboEntry Channel1Object
        {
            get { return channel1Object; }
            // Each channel setter stores the value and notifies, then rebuilds all pointers and
            // the mask through RecalculateMask, but only when writeEnabled is true. With writeEnabled false, only the
            // selection changes.
            set
            {
                channel1Object = value;
                OnPropertyChanged("Channel1Object");

                if (writeEnabled)
                    RecalculateMask();
            }
        }

        /// <summary>
        /// Channel 2 selected object
        /// </summary>
        public ODComboEntry Channel2Object
        {
            get { return channel2Object; }
            set
            {
                channel2Object = value;
                OnPropertyChanged("Channel2Object");

                if (writeEnabled)
                    RecalculateMask();
            }
        }

        /// <summary>
        /// Channel 3 selected object
        /// </summary>
        public ODComboEntry Channel3Object
        {
            get { return channel3Object; }
            set
            {
                channel3Object = value;
                OnPropertyChanged("Channel3Object");

                if (writeEnabled)
                    RecalculateMask();
            }
        }

        /// <summary>
        /// Channel 4 selected object
        /// </summary>
        public ODComboEntry Channel4Object
        {
            get { return channel4Object; }
            set
            {
                channel4Object = value;
                OnPropertyChanged("Channel4Object");

                if (writeEnabled)
                    RecalculateMask();
            }
        }

        /// <summary>
        /// Trigger type object
        /// </summary>
        public byte TriggerTypeObj
        {
            get { return triggerTypeObj; }
            // Keeps TriggerType consistent with the raw value. The backing field triggerType is
            // written directly, because the TriggerType setter would write TriggerTypeObj again.
            // For example, raw 2 while Free switches to Single, and raw 0 while not Free switches
            // to Free. Any other non-zero raw value only sets IsTriggerTypeSingle when the type is
            // already Single.
            set
            {
                triggerTypeObj = value;
                UpdateObjectDictionary("TriggerTypeObj", triggerTypeObj);
                
                //Only for GUI, otherwise we get wrong visual effect
                if (TriggerType == TriggerTypeEnum.TRIGGER_FREE && triggerTypeObj != 0)
                {
                    IsTriggerTypeSingle = true;
                    triggerType = TriggerTypeEnum.TRIGGER_SINGLE;
                    OnPropertyChanged("TriggerType");
                }
                else if (TriggerType != TriggerTypeEnum.TRIGGER_FREE && triggerTypeObj == 0)
                {
                    IsTriggerTypeSingle = false;
                    triggerType = TriggerTypeEnum.TRIGGER_FREE;
                    OnPropertyChanged("TriggerType");
                }
                else if (TriggerType == TriggerTypeEnum.TRIGGER_SINGLE)
                {
                    IsTriggerTypeSingle = true;
                }
            }
        }

        /// <summary>
        /// Trigger type: (Default: Free)
        /// </summary>
        public TriggerTypeEnum TriggerType
        {
            get { return triggerType; }
            // Every enum value ordered above TRIGGER_FREE is written as raw 2, and Free as raw 0,
            // so the drive only sees those two. With writeEnabled false, only the GUI flags change. Setting
            // TriggerTypeObj re-enters its setter, which then finds the pair already consistent.
            set
            {
                triggerType = value;
                if (triggerType > TriggerTypeEnum.TRIGGER_FREE)
                {
                    IsTriggerTypeSingle = true;
                    if (writeEnabled)
                    {
                        //Only for GUI, in binary we set the correct value to trigger type (the only two enough are free and single)
                        TriggerTypeObj = 2;
                    }
                }
                else
                {
                    IsTriggerTypeSingle = false;
                    if (writeEnabled)
                    {
                        TriggerTypeObj = 0;
                    }
                }
                OnPropertyChanged("TriggerType");
            }
        }

        public bool IsTriggerTypeSingle
        {
            get { return isTriggerTypeSingle; }
            set
            {
                isTriggerTypeSingle = value;
                OnPropertyChanged("IsTriggerTypeSingle");
            }
        }

        /// <summary>
        /// Trigger Slope
        /// </summary>
        public TriggerSlopeEnum TriggerSlope
        {
            get { return triggerSlope; }
            set
            {
                this.triggerSlope = value;
                UpdateObjectDictionary("TriggerSlope", triggerSlope);
                OnPropertyChanged("TriggerSlope");
            }
        }

        /// <summary>
        /// Converts a display value into drive units through the trigger object's conversion
        /// factor. The TriggerLevel setter then rounds the result back and overwrites the display
        /// value.
        /// </summary>
        public int TriggerLevelDisplay
        {
            get { return triggerLevelDisplay; }
            set
            {
                triggerLevelDisplay = value;

                // With no trigger object, the display value is stored but the drive level is not
                // touched and no change is raised.
                if (triggerObject.entry != null)
                {
                    ODEntry odEntry;
                    // Sub-entries are looked up with their own subindex, plain entries with
                    // subindex 0.
                    if (triggerObject.entry is ODSubEntry)
                        odEntry = Axis.OD.findObject(this.TriggerObject.entry.getIndex(), ((ODSubEntry)this.TriggerObject.entry).getSubindex());
                    else
                        odEntry = Axis.OD.findObject(this.TriggerObject.entry.getIndex(), 0);

                    // Truncating division. With factor 3, entering 100 gives a drive level of
                    // (int)33.3 = 33, and TriggerLevel then sets the display to round(33 × 3) =
                    // 99, which is what the view shows.
                    TriggerLevel = (int)((double)value / (double)Axis.FactorGroup.GetConversionFactor(odEntry));
                    OnPropertyChanged("TriggerLevelDisplay");
                }
            }
        }

        /// <summary>
        /// Trigger level over field of selected object trigger
        /// </summary>
        public int TriggerLevel
        {
            get { return triggerLevel; }
            set
            {
                // The value is ignored entirely when no trigger object is selected.
                if (triggerObject.entry != null)
                {
                    ODEntry odEntry;
                    if (triggerObject.entry is ODSubEntry)
                        odEntry = Axis.OD.findObject(this.TriggerObject.entry.getIndex(), ((ODSubEntry)this.TriggerObject.entry).getSubindex());
                    else
                        odEntry = Axis.OD.findObject(this.TriggerObject.entry.getIndex(), 0);

                    // Display = round(raw × factor). For example, raw 202 with factor 0.5 shows
                    // 101. triggerLevelDisplay is written to the field, so the display setter and
                    // its reverse conversion are not run again.
                    triggerLevelDisplay = (int)Math.Round((double)value * Axis.FactorGroup.GetConversionFactor(odEntry));
                    this.triggerLevel = value;
                    UpdateObjectDictionary("TriggerLevel", this.triggerLevel);
                    OnPropertyChanged("TriggerLevelDisplay");
                }
            }
        }

        /// <summary>
        /// Pre trigger data
        /// </summary>
        public ushort PreTriggerData
        {
            get { return preTriggerData; }
            set
            {
                this.preTriggerData = value;
                UpdateObjectDictionary("PreTriggerData", preTriggerData);
                // Any non-zero amount turns PreTrigger on. The PreTrigger setter can only write 1
                // or 0 back, so unchecking it sets the amount to 0 and checking it sets 1.
                this.preTrigger = (preTriggerData != 0) ? true : false;
                OnPropertyChanged("PreTrigger");
            }
        }

        /// <summary>
        /// Pre trigger data
        /// </summary>
        public bool PreTrigger
        {
            get { return preTrigger; }
            set
            {
                this.preTrigger = value;
                this.PreTriggerData = (ushort)((preTrigger == true) ? 1 : 0);
            }
        }

        /// <summary>
        /// Data Logger trigger
        /// </summary>
        public uint DataLoggerTrigger
        {
            get { return dataLoggerTrigger; }
            set
            {
                this.dataLoggerTrigger = value;
                UpdateObjectDictionary("DataLoggerTrigger", dataLoggerTrigger);
            }
        }

        /// <summary>
        /// Trigger object
        /// </summary>
        public ODComboEntry TriggerObject
        {
            get { return triggerObject; }
            set
            {
                // The value is stored first. With writeEnabled false, even null is kept as-is and
                // DataLoggerTrigger is not touched.
                triggerObject = value;
                
                if(writeEnabled)
                {
                    if (triggerObject == null)
                        triggerObject = oscopeManager.EmptyItem;
                    
                    // Choosing EmptyItem leaves DataLoggerTrigger at its previous value.
                    if (triggerObject != oscopeManager.EmptyItem)
                    {
                        ODEntry odEntry = triggerObject.entry;

                        // Same encoding as the channel pointers. For example, index 0x2000,
                        // subindex 3 and a 2-byte entry give 0x20000310.
                        uint trigger = (uint)(odEntry.getIndex() << 16);

                        if (odEntry is ODSubEntry)
                        {
                            short subindex = ((ODSubEntry)odEntry).getSubindex();
                            trigger += (uint)(((ODSubEntry)odEntry).getSubindex() << 8);
                        }
                        trigger += (uint)(odEntry.size() * 8);

                        DataLoggerTrigger = trigger;
                    }
                }

                OnPropertyChanged("TriggerObject");
            }
        }
        #endregion

        #region commands
        /// <summary>
        /// Importing a .ucx file
        /// </summary>
        public ICommand OpenUcxCommand
        {
            get
            {
                if (this.openUcxCommand == null)
                    this.openUcxCommand = new DelegateCommand(OpenUcxExecuted, OpenUcxCanExecute);
                return this.openUcxCommand;
            }
        }

        private bool OpenUcxCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Loads a saved file into the chart. The channel mask is taken from the static
        /// UcxParser.objectMask, read only after ReadUcxFile returns. recordTime is multiplied by
        /// 1000, so 0.5 becomes a RecordingTime of 500. RecordingTime is set on oscopeManager
        /// directly, not through the property, so no drive parameter is written. Cancelling the
        /// dialog changes nothing.
        /// </summary>
        private void OpenUcxExecuted()
        {
            IOpenFileDialog ofd = ServiceLocator.Resolve<IOpenFileDialog>();
            ofd.InitialDirectory = localFolder;
            DialogResult result = dialogService.ShowOpenFileDialog(this, ofd);

            if (result == DialogResult.OK)
            {
                TraceCollection collectionTc = UcxParser.ReadUcxFile(ofd.FileName);
                oscopeManager.ResetDisplayChannels((ushort)UcxParser.objectMask);
                oscopeManager.RecordingTime = (uint)(collectionTc.recordTime * 1000);
                oscopeManager.ZoomEndPoint = (uint)(collectionTc.recordTime * 1000);
                oscopeManager.CalculateTrace(collectionTc);
                DrawChartSurface();
            }
        }
        #endregion


        /// <summary>
        /// Re-matches the channels after the base refresh, then refreshes the A2D scope. Without
        /// advanced mode, source 4 is moved to 1 here, while ChangeAccessLevel moves it to 0.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();
            this.ReloadChannels();
            A2DScope.RefreshContent();
            if (!IsAdvancedMode && selectDataSource == 4)
                SelectDataSource = 1;
        }

        /// <summary>
        /// The worker's handlers are attached the first time this getter runs, together with
        /// creating the command, so they are attached only once.
        /// </summary>
        public override ICommand ReloadCommand
        {
            get
            {
                if (reloadCommand == null)
                {
                    this.uploader.DoWork += new DoWorkEventHandler(uploader_DoWork);
                    this.uploader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(uploader_RunWorkerCompleted);
                    reloadCommand = new DelegateCommand(ReloadExecuted, ReloadCanExecute);
                }
                return reloadCommand;
            }
        }

        /// <summary>
        /// Re-raises CanExecute so the reload button is enabled again once IsBusy is false.
        /// </summary>
        void uploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            reloadCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Runs on the worker thread. The base values and A2D values are reloaded first, so
        /// ReloadChannels matches against the freshly read pointers and mask.
        /// </summary>
        void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            base.ReloadViewSync();
            A2DScope.ReloadViewSync();
            this.ReloadChannels();
        }

        private bool ReloadCanExecute()
        {
            // Disabled while the worker runs, which keeps a second RunWorkerAsync call, which
            // BackgroundWorker would reject, from happening.
            return !uploader.IsBusy;
        }

        protected override void ReloadExecuted()
        {
            uploader.RunWorkerAsync();
        }

        #region property local folder path .ucx and .csv
        /// <summary>
        /// Local folder path .ucx and .csv files
        /// </summary>
        public string LocalFolder
        {
            get { return localFolder; }
            // The setter neither notifies nor saves. SelectFolderExecuted does both after
            // assigning.
            set { localFolder = value; }
        }
        #endregion

        #region commands (select folder at startup)
        public ICommand SelectFolderCommand
        {
            get
            {
                if (this.selectFolderCommand == null)
                    this.selectFolderCommand = new DelegateCommand(SelectFolderExecuted);
                return this.selectFolderCommand;
            }
        }

        /// <summary>
        /// The dialog opens at the current folder. On OK, the path is raised and saved to user
        /// settings, so later constructions start from it.
        /// </summary>
        private void SelectFolderExecuted()
        {
            IFolderBrowserDialog dialog = ServiceLocator.Resolve<IFolderBrowserDialog>();
            dialog.SelectedPath = localFolder;
            DialogResult result = dialogService.ShowFolderBrowserDialog(this, dialog);
            if (result == DialogResult.OK)
            {
                LocalFolder = dialog.SelectedPath;
                OnPropertyChanged("LocalFolder");
                Valrolor.DriveManager.Properties.Settings.Default.OscilloScopeDialog = LocalFolder;
                Valrolor.DriveManager.Properties.Settings.Default.Save();
            }
        }
        #endregion

        #region CommandButtons
        public ICommand StartRecording
        {
            get
            {
                if (startRecording == null)
                {
                    startRecording = new DelegateCommand(
                                      StartRecordingExecuted,
                                      StartRecordingCanExecute);
                }
                return startRecording;
            }
        }

        private Boolean StartRecordingCanExecute()
        {
            // Start is only allowed while the logger is in the Configuration state.
            return (dataLogger.DLControl == DataLoggerControl.Configuration);
        }

        private void StartRecordingExecuted()
        {
            // Cleared before starting, so an earlier Stop does not block continuous repeats of
            // this run. The continuous branch of onRecordingDone restarts the logger directly.
            stopRec = false;
            dataLogger.StartRecording(onRecordingDone);
        }

        public ICommand StopRecording
        {
            get
            {
                if (stopRecording == null)
                {
                    stopRecording = new DelegateCommand(
                                      StopRecordingExecuted,
                                      StopRecordingCanExecute);
                }
                return stopRecording;
            }
        }

        private Boolean StopRecordingCanExecute()
        {
            // Stop is allowed in every logger state except Configuration and Waiting.
            return (dataLogger.DLControl != DataLoggerControl.Configuration && dataLogger.DLControl != DataLoggerControl.Waiting);
        }

        private void StopRecordingExecuted()
        {
            // Set before the logger is told to stop, so a recording that finishes in the meantime
            // is not restarted by the continuous branch.
            stopRec = true;
            dataLogger.StopRecording();
        }
        #endregion

        #region private method (recalculate mask)

        /// <summary>
        /// Reverse lookup of dataLoggerTrigger: each list item is encoded and the first exact match
        /// becomes the trigger object. With no match, triggerObject keeps its previous value. The
        /// field is set directly, so DataLoggerTrigger is not written back.
        /// </summary>
        private void ReloadTrigger()
        {

            foreach (ODComboEntry item in objectList)
            {
                if (item != oscopeManager.EmptyItem)
                {
                    uint trigger = (uint)(item.entry.getIndex() << 16);
                    if (item.entry is ODSubEntry)
                    {
                        trigger += (uint)(((ODSubEntry)(item.entry)).getSubindex() << 8);
                    }
                    trigger += (uint)(item.entry.size() * 8);

                    if (dataLoggerTrigger == trigger)
                    {
                        triggerObject = item;
                        OnPropertyChanged("TriggerObject");
                        break;
                    }
                }
            }           
        }

        /// <summary>
        /// Rebuilds the channel selections from the pointers and mask as last read. For each
        /// channel whose mask bit is set, it finds the list item whose encoding equals that
        /// channel's pointer, registers its conversion factor and appends it to selectedObjects.
        /// Backing fields are assigned directly, so the channel setters do not trigger
        /// RecalculateMask while matching.
        /// </summary>
        private void ReloadChannels()
        {
            lock (selectedObjectsLock)
            {
            selectedObjects = new List<ODEntry>();
            // Bit 0x0400 marks channel 1. When it is clear, the pointer is not looked at.
            if ((dataLoggerMask & 0x0400) == 0)
            {
                channel1Object = oscopeManager.EmptyItem;
            }
            else
            {
                bool found = false;
                foreach (ODComboEntry item in objectList)
                {
                    if (item != oscopeManager.EmptyItem)
                    {
                        uint mask = (uint)(item.entry.getIndex() << 16);
                        if (item.entry is ODSubEntry)
                        {
                            mask += (uint)(((ODSubEntry)(item.entry)).getSubindex() << 8);
                        }
                        mask += (uint)(item.entry.size() * 8);

                        // The first list item whose encoding equals the drive's pointer wins, and
                        // the search stops there.
                        if (dataLoggerPtr1 == mask)
                        {
                            channel1Object = item;
                            ODEntry result = null;
                            int index = item.entry.getIndex();
                            
                            short subindex = 0;
                            if (item.entry is ODSubEntry)
                                subindex = ((ODSubEntry)(item.entry)).getSubindex();

                            result = Axis.OD.findObject(index, subindex);
                            
                            
                            // For axes reached through a master, the entry is taken from the
                            // shifted dictionary instead of Axis.OD.
                            if (Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                                result = objDictionary.findObject(index, subindex);

                            if (result != null)
                                Axis.FactorGroup.SetConversionFactor(result);

                            // The entry is appended in channel order, so selectedObjects[0] is the
                            // first active channel, not necessarily channel 1.
                            selectedObjects.Add(result);
                            found = true;
                            break;

                        }
                    }
                }
                if (found == false)
                {
                    channel1Object = oscopeManager.EmptyItem;
                    // No list item matches the drive's pointer, so the channel is dropped: its bit
                    // is cleared through the property, which also passes the new mask to
                    // UpdateObjectDictionary.
                    DataLoggerMask &= 0xFBFF;
                }
            }

            // Channel 2 repeats the same steps with bit 0x0800, cleared with 0xF7FF.
            if ((dataLoggerMask & 0x0800) == 0)
            {
                channel2Object = oscopeManager.EmptyItem;
            }
            else
            {
                bool found = false;
                foreach (ODComboEntry item in objectList)
                {
                    if (item != oscopeManager.EmptyItem)
                    {
                        uint mask = (uint)(item.entry.getIndex() << 16);
                        if (item.entry is ODSubEntry)
                        {
                            mask += (uint)(((ODSubEntry)(item.entry)).getSubindex() << 8);
                        }
                        mask += (uint)(item.entry.size() * 8);

                        if (dataLoggerPtr2 == mask)
                        {
                            channel2Object = item;
                            ODEntry result = null;
                            int index = item.entry.getIndex();
                            
                            short subindex = 0;
                            if (item.entry is ODSubEntry)
                                subindex = ((ODSubEntry)(item.entry)).getSubindex();

                            result = Axis.OD.findObject(index, subindex);
                            
                            
                            if (Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                                result = objDictionary.findObject(index, subindex);

                            if (result != null)
                                Axis.FactorGroup.SetConversionFactor(result);

                            selectedObjects.Add(result);
                            found = true;
                            break;

                        }
                    }
                }
                if (found == false)
                {
                    channel2Object = oscopeManager.EmptyItem;
                    DataLoggerMask &= 0xF7FF;
                }
            }

            // Channel 3 repeats the same steps with bit 0x1000, cleared with 0xEFFF.
            if ((dataLoggerMask & 0x1000) == 0)
            {
                channel3Object = oscopeManager.EmptyItem;
            }
            else
            {
                bool found = false;
                foreach (ODComboEntry item in objectList)
                {
                    if (item != oscopeManager.EmptyItem)
                    {
                        uint mask = (uint)(item.entry.getIndex() << 16);
                        if (item.entry is ODSubEntry)
                        {
                            mask += (uint)(((ODSubEntry)(item.entry)).getSubindex() << 8);
                        }
                        mask += (uint)(item.entry.size() * 8);

                        if (dataLoggerPtr3 == mask)
                        {
                            channel3Object = item;
                            ODEntry result = null;
                            int index = item.entry.getIndex();

                            short subindex = 0;
                            if (item.entry is ODSubEntry)
                                subindex = ((ODSubEntry)(item.entry)).getSubindex();

                            result = Axis.OD.findObject(index, subindex);

                            if (Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                                result = objDictionary.findObject(index, subindex);

                            if (result != null)
                                Axis.FactorGroup.SetConversionFactor(result);

                            selectedObjects.Add(result);
                            found = true;
                            break;

                        }
                    }
                }

                if (found == false)
                {
                    channel3Object = oscopeManager.EmptyItem;
                    DataLoggerMask &= 0xEFFF;
                }
            }

            // Channel 4 repeats the same steps with bit 0x2000, cleared with 0xDFFF.
            if ((dataLoggerMask & 0x2000) == 0)
            {
                channel4Object = oscopeManager.EmptyItem;
            }
            else
            {
                bool found = false;
                foreach (ODComboEntry item in objectList)
                {
                    if (item != oscopeManager.EmptyItem)
                    {
                        uint mask = (uint)(item.entry.getIndex() << 16);
                        if (item.entry is ODSubEntry)
                        {
                            mask += (uint)(((ODSubEntry)(item.entry)).getSubindex() << 8);
                        }
                        mask += (uint)(item.entry.size() * 8);

                        if (dataLoggerPtr4 == mask)
                        {
                            channel4Object = item;
                            ODEntry result = null;
                            int index = item.entry.getIndex();

                            short subindex = 0;
                            if (item.entry is ODSubEntry)
                                subindex = ((ODSubEntry)(item.entry)).getSubindex();

                            result = Axis.OD.findObject(index, subindex);

                            if (Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                                result = objDictionary.findObject(index, subindex);

                            if (result != null)
                                Axis.FactorGroup.SetConversionFactor(result);

                            selectedObjects.Add(result);
                            found = true;
                            break;

                        }
                    }
                }
                if (found == false)
                {
                    channel4Object = oscopeManager.EmptyItem;
                    DataLoggerMask &= 0xDFFF;
                }
            }

            // Raised only after all four channels are matched, because the fields were assigned
            // without their setters.
            OnPropertyChanged("Channel1Object");
            OnPropertyChanged("Channel2Object");
            OnPropertyChanged("Channel3Object");
            OnPropertyChanged("Channel4Object");

            // The trigger is matched last, against the same objectList.
            ReloadTrigger();
            }

        }

        /// <summary>
        /// Builds pointers and mask from the four current selections and rebuilds selectedObjects
        /// in channel order. Each selected channel has its pointer written through the property and
        /// its bit set; each empty channel has its bit cleared while its old pointer is left in
        /// place. The mask is written once at the end.
        /// </summary>
        private void RecalculateMask()
        {
            lock (selectedObjectsLock)
            {
            selectedObjects = new List<ODEntry>();

            // A null selection from the combo box is treated as EmptyItem.
            if (channel1Object == null)
                channel1Object = oscopeManager.EmptyItem;

            if (channel2Object == null)
                channel2Object = oscopeManager.EmptyItem;

            if (channel3Object == null)
                channel3Object = oscopeManager.EmptyItem;

            if (channel4Object == null)
                channel4Object = oscopeManager.EmptyItem;

            if (channel1Object != oscopeManager.EmptyItem)
            {
                ODEntry odEntry = channel1Object.entry;
                int index = odEntry.getIndex();
                short subindex = 0;
                uint ptr1 = (uint)(index << 16);

                if (odEntry is ODSubEntry)
                {
                    subindex = ((ODSubEntry)odEntry).getSubindex();
                    ptr1 += (uint)(((ODSubEntry)odEntry).getSubindex() << 8);
                }
                ptr1 += (uint)(odEntry.size() * 8);
                
                // The pointer goes through its property, so it is passed to UpdateObjectDictionary
                // at once. The mask bit is only set on the field here.
                DataLoggerPtr1 = ptr1;
                dataLoggerMask |= 0x0400;

                ODEntry result = Axis.OD.findObject(index, subindex);
                if (Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                    result = objDictionary.findObject(index, subindex);

                if (result != null)
                    Axis.FactorGroup.SetConversionFactor(result);

                selectedObjects.Add(result);
            }
            else
            {
                // Clears the bit for an empty channel; it is only touched when it is set.
                if ((dataLoggerMask & 0x0400) != 0)
                {
                    dataLoggerMask &= 0xFBFF;
                }
            }

            if (channel2Object != oscopeManager.EmptyItem)
            {
                ODEntry odEntry = channel2Object.entry;
                int index = odEntry.getIndex();
                short subindex = 0;
                uint ptr2 = (uint)(index << 16);

                if (odEntry is ODSubEntry)
                {
                    subindex = ((ODSubEntry)odEntry).getSubindex();
                    ptr2 += (uint)(((ODSubEntry)odEntry).getSubindex() << 8);
                }
                ptr2 += (uint)(odEntry.size() * 8);

                DataLoggerPtr2 = ptr2;
                dataLoggerMask |= 0x0800;

                ODEntry result = Axis.OD.findObject(index, subindex);
                if (Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                    result = objDictionary.findObject(index, subindex);

                if (result != null)
                    Axis.FactorGroup.SetConversionFactor(result);

                selectedObjects.Add(result);
            }
            else
            {
                if ((dataLoggerMask & 0x0800) != 0)
                {
                    dataLoggerMask &= 0xF7FF;
                }
            }

            if (channel3Object != oscopeManager.EmptyItem)
            {
                ODEntry odEntry = channel3Object.entry;
                int index = odEntry.getIndex();
                short subindex = 0;
                uint ptr3 = (uint)(index << 16);

                if (odEntry is ODSubEntry)
                {
                    subindex = ((ODSubEntry)odEntry).getSubindex();
                    ptr3 += (uint)(((ODSubEntry)odEntry).getSubindex() << 8);
                }
                ptr3 += (uint)(odEntry.size() * 8);

                DataLoggerPtr3 = ptr3;
                dataLoggerMask |= 0x1000;

                ODEntry result = Axis.OD.findObject(index, subindex);
                if (Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                    result = objDictionary.findObject(index, subindex);

                if (result != null)
                    Axis.FactorGroup.SetConversionFactor(result);

                selectedObjects.Add(result);
            }
            else
            {
                if ((dataLoggerMask & 0x1000) != 0)
                {
                    dataLoggerMask &= 0xEFFF;
                }
            }

            if (channel4Object != oscopeManager.EmptyItem)
            {
                ODEntry odEntry = channel4Object.entry;
                int index = odEntry.getIndex();
                short subindex = 0;
                uint ptr4 = (uint)(index << 16);

                if (odEntry is ODSubEntry)
                {
                    subindex = ((ODSubEntry)odEntry).getSubindex();
                    ptr4 += (uint)(((ODSubEntry)odEntry).getSubindex() << 8);
                }
                ptr4 += (uint)(odEntry.size() * 8);

                DataLoggerPtr4 = ptr4;
                dataLoggerMask |= 0x2000;

                ODEntry result = Axis.OD.findObject(index, subindex);
                if (Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                    result = objDictionary.findObject(index, subindex);

                if (result != null)
                    Axis.FactorGroup.SetConversionFactor(result);

                selectedObjects.Add(result);
            }
            else
            {
                if ((dataLoggerMask & 0x2000) != 0)
                {
                    dataLoggerMask &= 0xDFFF;
                }
            }

            // Single write of the combined mask. For example, with channels 1 and 3 selected and a
            // previous mask of 0x2800, the result is 0x1400.
            DataLoggerMask = dataLoggerMask;
            }

        }

        /// <summary>
        /// Creates the three nested folder levels under the user TEMP directory one by one,
        /// skipping any level that already exists.
        /// </summary>
        void CheckValrolorTempDir()
        {
            if (!Directory.Exists(System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + "\\Dx2020\\"))
            {
                Directory.CreateDirectory(System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + "\\Dx2020\\");
            }
            if (!Directory.Exists(System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + "\\Dx2020\\Gui\\"))
            {
                Directory.CreateDirectory(System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + "\\Dx2020\\Gui\\");
            }
            if (!Directory.Exists(System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + "\\Dx2020\\Gui\\Rec\\"))
            {
                Directory.CreateDirectory(System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + "\\Dx2020\\Gui\\Rec\\");
            }
        }

        /// <summary>
        /// Row shape for the CSV body. Channel 1 is a plain double; channels 2 to 4 are nullable,
        /// so rows for fewer channels leave them unset.
        /// </summary>
        public class RecChannells
        {
            public double Time { get; set; }
            public double Value_ch1 { get; set; }
            public double? Value_ch2 { get; set; }
            public double? Value_ch3 { get; set; }
            public double? Value_ch4 { get; set; }
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(MainWindow));

        /// <summary>
        /// Writes a parsed recording as a '|'-separated CSV file: a separator line, four header
        /// rows (column labels, variable names, conversion factors, units) and then one row per
        /// sample. An IOException, including the no-data case, is logged and shown to the user,
        /// and no file is produced.
        /// </summary>
        private void SaveOnCSVFile(TraceCollection _tc, string fileName)
        {
            int visibleCh = 0;
            try
            {
                // Counts the traces that hold values. The rows below then read traces 0 to
                // visibleCh−1, taking the first visibleCh slots.
                for (int i = 0; i < _tc.Count; i++)
                {
                    if (_tc[i].Values.Count > 0)
                        visibleCh++;
                }

                List<RecChannells> records = new List<RecChannells>();

                if (visibleCh == 4)
                {
                    // The row count comes from trace 0, and every other channel is read at the
                    // same index i.
                    for (int i = 0; i < _tc[0].Values.Count; i++)
                        records.Add(new RecChannells
                        {
                            Time = _tc[0].Time[i],
                            Value_ch1 = _tc[0].Values[i],
                            Value_ch2 = _tc[1].Values[i],
                            Value_ch3 = _tc[2].Values[i],
                            Value_ch4 = _tc[3].Values[i]
                        });
                }
                else if (visibleCh == 3)
                {
                    for (int i = 0; i < _tc[0].Values.Count; i++)
                        records.Add(new RecChannells
                        {
                            Time = _tc[0].Time[i],
                            Value_ch1 = _tc[0].Values[i],
                            Value_ch2 = _tc[1].Values[i],
                            Value_ch3 = _tc[2].Values[i]
                        });
                }
                else if (visibleCh == 2)
                {
                    for (int i = 0; i < _tc[0].Values.Count; i++)
                        records.Add(new RecChannells
                        {
                            Time = _tc[0].Time[i],
                            Value_ch1 = _tc[0].Values[i],
                            Value_ch2 = _tc[1].Values[i]
                        });
                }
                else if (visibleCh == 1)
                {
                    for (int i = 0; i < _tc[0].Values.Count; i++)
                        records.Add(new RecChannells
                        {
                            Time = _tc[0].Time[i],
                            Value_ch1 = _tc[0].Values[i]
                        });
                }
                else
                    throw new IOException("No data available!");

                // The current thread's culture controls number formatting. The '|' delimiter keeps
                // a comma decimal separator from being read as a column break.
                var csvConfig = new CsvConfiguration(Thread.CurrentThread.CurrentCulture) { Delimiter = "|", Encoding = Encoding.UTF8 };
                using (StreamWriter sw = new StreamWriter(@fileName))
                using (CsvWriter writer = new CsvWriter(sw, csvConfig))
                {
                    // A "sep=|" first line that some spreadsheet programs read as the column
                    // separator.
                    writer.WriteField("sep=" + csvConfig.Delimiter, false);
                    writer.NextRecord();

                    // Every header row leaves the first column for its label, then has the time
                    // column and one column per channel.
                    writer.WriteField("");
                    writer.WriteField("Time");
                    for (int i = 1; i <= visibleCh; i++)
                        writer.WriteField("Chn " + i.ToString());
                    writer.NextRecord();

                    writer.WriteField("Variable Name:");
                    writer.WriteField("");
                    for (int i = 1; i <= visibleCh; i++)
                        writer.WriteField(_tc[i - 1].entry.ID);
                    writer.NextRecord();

                    writer.WriteField("Conversion factor:");
                    writer.WriteField("");
                    for (int i = 1; i <= visibleCh; i++)
                        writer.WriteField<Double>(Axis.FactorGroup.GetConversionFactor(_tc[i-1].entry));
                    writer.NextRecord();

                    writer.WriteField("Unit:");
                    // Time values are labelled as milliseconds, and the channel units come from
                    // Get_Unit.
                    writer.WriteField("[ms]");
                    for (int i = 1; i <= visibleCh; i++)
                        writer.WriteField(Get_Unit(_tc[i-1].entry));
                    writer.NextRecord();

                    foreach (RecChannells record in records)
                    {
                        writer.WriteField("");
                        // WriteRecord writes every RecChannells property, so in rows for fewer
                        // than four channels the unused columns stay empty after the leading blank
                        // field.
                        writer.WriteRecord<RecChannells>(record);
                        writer.NextRecord();
                    }
                }
            }
            catch (IOException ex)
            {
                // Only IOException is caught here. Other exceptions reach the caller, which is the
                // recording callback.
                Log.Error(ex.Message);
                Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow,
                    ex.Message,
                    UIStrings.DlgShowErrorTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
        }

        private bool IsPositionOrVelocityRecorded(ODEntry entry)
        {
            switch (entry.ID)
            {
                case "velSensorActualValue":
                case "velocityDemandValue":
                case "velocityActualValue":
                case "positionDemandValue":
                case "positionActualValue":
                case "controlEffort":
                case "targetVelocity":
                case "targetPosition":
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Maps an entry ID to a unit label. Velocity and position IDs take their labels from
        /// Axis.FactorGroup and use the position-feedback labels only when both flags below are
        /// true. Unknown IDs return an empty string.
        /// </summary>
        private string Get_Unit(ODEntry entry)
        {
            string retUnit = string.Empty;

            try
            {
                switch (entry.ID)
                {
                    case "current_Iq":
                    case "current_Id":
                    case "Iq_reference":
                    case "Id_reference":
                        {
                            retUnit = "[Apk]";
                            break;
                        }
                    case "currentPhaseU":
                    case "currentPhaseV":
                        {
                            retUnit = "[A]";
                            break;
                        }
                    case "currentActualValue":
                    case "torqueActualValue":
                        {
                            retUnit = "[thousands of rated current]";
                            break;
                        }
                    case "dcLinkVoltage":
                        {
                            retUnit = "[mV]";
                            break;
                        }
                    case "controlEffort":
                    case "velSensorActualValue":
                    case "velocityDemandValue":
                    case "targetVelocity":
                        {
                            retUnit = Axis.FactorGroup.VelocityUnitsLabel_trdVel;
                            break;
                        }
                    case "velocityActualValue":
                    case "profileAcceleration":
                    case "profileDeceleration":
                    case "profileVelocity":
                        {
                            // Position-feedback labels are used only when the feedbacks differ and
                            // position-feedback units exist; otherwise the velocity-feedback label
                            // is used.
                            if (this.Axis.FactorGroup.IsVelocityAndPositionFeedbackDifferent && this.Axis.FactorGroup.UnitsForPositionFbAvailable)
                                retUnit = Axis.FactorGroup.VelocityUnitsLabel_trdPos;
                            else
                                retUnit = Axis.FactorGroup.VelocityUnitsLabel_trdVel;
                            break;
                        }
                    case "positionDemandValue":
                    case "positionActualValue":
                    case "targetPosition":
                        {
                            if (this.Axis.FactorGroup.IsVelocityAndPositionFeedbackDifferent && this.Axis.FactorGroup.UnitsForPositionFbAvailable)
                                retUnit = Axis.FactorGroup.PositionUnitsLabel_trdPos;
                            else
                                retUnit = Axis.FactorGroup.PositionUnitsLabel_trdVel;
                            break;
                        }
                    default:
                        {
                            retUnit = string.Empty;
                            break;
                        }
                }
                return retUnit;
            }
            catch (NullReferenceException)
            {
                // A null entry throws on entry.ID and ends up here, returning the empty string.
                return retUnit;
            }
        }

        /// <summary>
        /// Looks up the entry by name in Axis.OD. An unknown name or a NullReferenceException gives
        /// an empty unit, so the series name just keeps a trailing space.
        /// </summary>
        private string Get_Unit(string name)
        {
            string retUnit = string.Empty;

            try
            {
                ODEntry entry = this.Axis.OD.findObject(name);
                if (entry != null)
                    return Get_Unit(entry);
                else
                    return retUnit;
            }
            catch (NullReferenceException)
            {
                return retUnit;
            }
        }

        /// <summary>
        /// Off the dispatcher thread, updateChart is queued at DataBind priority and this method
        /// returns before the chart is redrawn. On the dispatcher thread it runs at once.
        /// </summary>
        private void DrawChart(TraceCollection tc)
        {
            if (this._dispatcher.Thread != Thread.CurrentThread)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.DataBind, this.updateChart, tc);
            }
            else
            {
                this.updateChart(tc);
            }
        }

        public bool ExportingData
        {
            get { return exportingData; }
            set
            {
                this.exportingData = value;
                OnPropertyChanged("ExportingData");
            }
        }

        #region internal monitor
        /// <summary>
        /// Set  Active
        /// </summary>
        public override void SetActive()
        {
            // A2D restarts when the stored source is 4, which SetInactive leaves in place. The
            // monitor is only started when it isn't already running.
            base.SetActive();
            if (selectDataSource == 4)
            {
                this.IsA2DMode = true;
                A2DScope.Start(new RefreshOscilloscope(this.drawChannel));
            }
            if (!internalMonitor.IsBusy)
                internalMonitor.RunWorkerAsync();
        }

        /// <summary>
        /// Set Inactive
        /// </summary>
        public override void SetInactive()
        {
            // Stops A2D and clears the flag whatever the source is, but keeps selectDataSource, so
            // SetActive can resume it. CancelAsync only requests a stop.
            base.SetInactive();
            this.IsA2DMode = false;
            A2DScope.Stop();
            if (internalMonitor.IsBusy)
                internalMonitor.CancelAsync();
        }

        void internalMonitor_DoWork(object sender, DoWorkEventArgs e)
        {
            // Exits after the current 120 ms sleep once cancellation is requested.
            while (!internalMonitor.CancellationPending)
            {
                internalMonitor.ReportProgress(0);
                Thread.Sleep(120);
            }
        }

        void internalMonitor_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressChanged is raised through the context captured when RunWorkerAsync was
            // called. This asks WPF's CommandManager to raise RequerySuggested, so commands hooked
            // to it re-check CanExecute. That matters for Start and Stop Recording, whose results
            // depend on dataLogger.DLControl changing without any property notification.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #endregion
    }
}
