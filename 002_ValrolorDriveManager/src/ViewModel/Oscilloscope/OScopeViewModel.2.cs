/*
 * Runs the digital oscilloscope screen for one drive axis. It keeps four recording channels, a
 * trigger and the sampling settings in step with the drive's object dictionary, starts and stops
 * recordings through a DataLogger, and draws the returned traces on a chart. Choosing a channel or
 * trigger object builds a 32-bit pointer from its index, subindex and size and writes it together
 * with a channel bit mask; reloading runs the reverse lookup to pick the matching list items. When
 * a recording ends, the onRecordingDone callback takes a lock on selectedObjects, which
 * ReloadChannels and RecalculateMask also take, can save a .ucx or .csv file, parses the raw bytes
 * into traces and redraws. Data source 4 switches the chart to the A2DScopeViewModel feed in
 * advanced mode, and a background worker keeps command enabled states refreshed while the view is
 * active.
 */
namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    using Valrolor.DriveManager.Model;
    using Valrolor.DriveManager.Resources;
    using Valrolor.DriveManager.ViewModel.Utilities;
    using Valrolor.IO.CANopen;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Threading;
    using System.Windows.Input;
    using System.Windows.Media;
    using log4net;
    using System.Windows;
    using System.IO;
    using Valrolor.DriveManager.Service;
    using System.Windows.Forms;
    using CsvHelper;
    using CsvHelper.Configuration;
    using CsvHelper.TypeConversion;
    using System.Text;
    using Xceed.Wpf.Toolkit;
    using System.Collections.ObjectModel;
    using Abt.Controls.SciChart;
    using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
    using Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowse;

    internal class OScopeViewModel : AbstractViewModel
    {
        #region Constants


        /// <summary>
        /// Size of the data array
        /// </summary>
        private const int Size = 1000;
       
        #endregion
        #region Fields
       

        /// <summary>
        /// Each modifier command builds a new ActionCommand on every get. Running one only sets
        /// ChartModifier through SetModifier, and that setter also raises IsRolloverModifier, so
        /// bindings to either property update together.
        /// </summary>
        public ActionCommand SetRolloverModifierCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    SetModifier(ModifierType.Rollover);
                });
            }
        }

        public ActionCommand SetCursorModifierCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    SetModifier(ModifierType.CrosshairsCursor);
                });
            }
        }

        public ActionCommand SetRubberBandZoomModifierCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    SetModifier(ModifierType.RubberBandZoom);
                });
            }
        }

        public ActionCommand SetZoomPanModifierCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    SetModifier(ModifierType.ZoomPan);
                });
            }
        }

        public ActionCommand SetNullModifierCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    SetModifier(ModifierType.Null);
                });
            }
        }
        /// <summary>
        /// Flips IsDigitalLine. The setter ignores a write of the same value, so each run of this
        /// command raises exactly one change notification.
        /// </summary>
        public ActionCommand SetDigitalLineCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    IsDigitalLine = !IsDigitalLine;
                });
            }
        }
        /// <summary>
        /// Dispatcher of the thread that built this view model. DrawChart compares its Thread with
        /// the calling thread to decide whether the chart update must be marshalled.
        /// </summary>
        Dispatcher _dispatcher;
        /// <summary>
        /// Delegate that represent the function refreshing the Chart
        /// </summary>
        DrawChartDelegate updateChart;
        public A2DScopeViewModel A2DScope
        {
            get
            {
                return a2dScope;
            }
        }


        /// <summary>
        /// On Recording Done Delegate
        /// </summary>
        OnRecordingDone onRecordingDone;
        /// <summary>
        /// Optional callback run at the end of DrawChartSurface after the series and colours are
        /// published. A null value is skipped.
        /// </summary>
        public RefreshUI refreshUI { get; set; }

        /// <summary>
        /// Internal Monitor
        /// </summary>
        BackgroundWorker internalMonitor;

        /// <summary>
        /// Oscilloscope manager
        /// </summary>
        OscilloscopeManager oscopeManager;

        /// <summary>
        /// Data Logger
        /// </summary>
        DataLogger dataLogger;
        public DataLogger DataLogger
        {
            get { return dataLogger; }
        }

        public OscilloscopeManager OscopeManager
        {
            get
            {
                return oscopeManager;
            }
        }

        /// <summary>
        /// The dataseries that will be used to draw one of the Chart's lines.
        /// </summary>
        IDataSeriesSet<double, double> _chartDataSet;
        /// <summary>
        /// Backing field for A2DData. drawChannel replaces it with a new one-series set on each A2D
        /// callback instead of appending to it.
        /// </summary>
        IDataSeriesSet<double, double> _a2dDataSet;

        /// <summary>
        /// Created once in the constructor for the same axis. It is started and stopped by the
        /// SelectDataSource setter, SetActive and SetInactive, and is refreshed or reloaded
        /// alongside this view.
        /// </summary>
        A2DScopeViewModel a2dScope;
        /// <summary>
        /// The dataseries that will be used to draw one of the Chart's lines.
        /// </summary>
        public IDataSeriesSet<double, double> A2DData
        {
            get
            {
                return _a2dDataSet;
            }

            set
            {
                _a2dDataSet = value;
                OnPropertyChanged("A2DData");
            }
        }


        /// <summary>
        /// The dataseries that will be used to draw one of the Chart's lines.
        /// </summary>
        public IDataSeriesSet<double, double> ChartData
        {
            get { return _chartDataSet; }
            set
            {
                _chartDataSet = value;
                OnPropertyChanged("ChartData");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read onlyd mode.
        /// This parameter is used to enable/disable controls on the view
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is read onlyd mode; otherwise, <c>false</c>.
        /// </value>
        public override bool IsReadOnlydMode
        {
            // This view model reports false unconditionally, so the controls bound to this
            // property are never put into read-only mode from here.
            get
            {
                return false;
            }
        }
        bool _isDigitalLine;
        public bool IsDigitalLine
        {
            get
            {
                return _isDigitalLine;

            }
            set
            {
                // A write of the current value returns early, so toggling or re-binding raises no
                // redundant notification.
                if (_isDigitalLine == value)
                    return;

                _isDigitalLine = value;

                OnPropertyChanged("IsDigitalLine");
            }
        }
        /// <summary>
        /// Rebuilds the object list for the new access level and re-resolves the channels against
        /// it. If advanced mode is gone while source 4 (the A2D feed) is selected, the source falls
        /// back to 0; the SelectDataSource setter then stops A2DScope and redraws the recorded
        /// traces.
        /// </summary>
        protected override void ChangeAccessLevel()
        {

            // objectList is assigned through its field, so the ObjectList notification raised
            // below is what tells bindings that a new collection exists.
            objectList = oscopeManager.GetObjectList();
            // Must run after the list is replaced, because it matches the stored pointer values
            // against the new items and picks channel objects from them.
            ReloadChannels();
            OnPropertyChanged("ObjectList");
            if (!IsAdvancedMode)
            {
                if (SelectDataSource == 4)
                    SelectDataSource = 0;
            }

            OnPropertyChanged("IsAdvancedMode");
        }

        bool isA2DMode;
        public bool IsA2DMode
        {
            get
            {
                return isA2DMode;
            }
            set
            {
                isA2DMode = value;
                OnPropertyChanged("IsA2DMode"); ;
            }
        }
        short selectDataSource;
        /// <summary>
        /// Only a real change does any work. Entering 4 with IsAdvancedMode set turns on A2D mode
        /// and starts A2DScope with drawChannel as its per-update callback; entering 4 without
        /// advanced mode only stores the value. Leaving 4 for any other value stops A2DScope and
        /// redraws the digital chart. Example: 4 → 1 takes the second branch, while 1 → 2 touches
        /// neither branch.
        /// </summary>
        public short SelectDataSource
        {
            get
            {
                return selectDataSource;
            }
            set
            {
                if (selectDataSource != value)
                {
                    // Keeps the previous value so the branch below can tell that the source being
                    // left was the A2D one.
                    var lastSelection = selectDataSource;

                    selectDataSource = value;
                    if (selectDataSource == 4 && IsAdvancedMode)
                    {
                        IsA2DMode = true;
                        A2DScope.Start(drawChannel);
                    }

                    else if (lastSelection == 4)
                    {
                        IsA2DMode = false;
                        A2DScope.Stop();
                        // DrawChart marshals to the UI thread if needed. The traces passed here
                        // are not used by updateChart, which recalculates from oscopeManager
                        // itself before rebuilding the series.
                        DrawChart(oscopeManager.VisibleTC);
                    }
                    OnPropertyChanged("SelectDataSource");
                }
            }

        }
        /// <summary>
        /// Draws the given A2D channel as a new data series on the chart.
        /// </summary>
        void drawChannel(OTrace displayChannel)
        {
            // Builds a fresh series set instead of appending, so each call shows only the latest
            // A2D channel. The field is set directly, so the A2DData notification below is what
            // publishes the new set.
            _a2dDataSet = new DataSeriesSet<double, double>();

            // Channel1Color is an auto-property with no notification, hence the explicit
            // OnPropertyChanged once the series is built.
            Channel1Color = Colors.Yellow;
            var series = _a2dDataSet.AddSeries();
            series.SeriesName = displayChannel.Name;
            series.Append(displayChannel.Time, displayChannel.Values);

            OnPropertyChanged("Channel1Color");
            OnPropertyChanged("A2DData");
            // Every A2D redraw drops back to no chart modifier, so an active zoom, cursor or
            // rollover mode has to be chosen again by the user.
            SetModifier(ModifierType.Null);

        }



        /// <summary>
        /// Track chart Moidifier state
        /// </summary>
        private ModifierType _chartModifier;

        /// <summary>
        /// Modifier
        /// </summary>
        public ModifierType ChartModifier
        {
            get { return _chartModifier; }
            // IsRolloverModifier is computed from this value, so it is announced here as well as
            // ChartModifier.
            set
            {
                _chartModifier = value;
                OnPropertyChanged("ChartModifier");
                OnPropertyChanged("IsRolloverModifier");
            }
        }




        #region Recording

        /// <summary>
        /// The color palette that is used to set line colors
        /// </summary>
        readonly IList<Color> _colors = new[]
        {
        Colors.White, 
        Colors.Yellow, 
        Color.FromArgb(255, 0x00, 0x80, 0x80), 
        Color.FromArgb(255, 176, 196, 222),
        Color.FromArgb(255, 255, 182, 193), //Light Pink
        Colors.Purple,
        Color.FromArgb(255, 245, 222, 179), //Wheat
        Color.FromArgb(255, 173, 216, 230), //Light Blue
        Color.FromArgb(255, 250, 128, 114), //Saldmon
        Color.FromArgb(255, 144, 238, 144), //Light Green
        Colors.Orange,
        Color.FromArgb(255, 192, 192, 192), //Silver
        Color.FromArgb(255, 255, 99, 71), 
        Color.FromArgb(255, 205, 133, 63), 
        Color.FromArgb(255, 64, 224, 208), 
        Color.FromArgb(255, 244, 164, 96), 
            };

        /// <summary>
        /// Axis id strings for the four series. All start on CommonAxis, and IsFitForScreenSelected
        /// switches them between that shared id and one id per channel.
        /// </summary>
        private String yAxisChannel1 = "CommonAxis";
        public string YAxisChannel1
        {
            get
            {
                return yAxisChannel1;
            }
            set
            {
                yAxisChannel1 = value;
                OnPropertyChanged("YAxisChannel1");
            }
        }

        private String yAxisChannel2 = "CommonAxis";
        public string YAxisChannel2
        {
            get
            {
                return yAxisChannel2;
            }
            set
            {
                yAxisChannel2 = value;
                OnPropertyChanged("YAxisChannel2");
            }
        }

        private String yAxisChannel3 = "CommonAxis";
        public string YAxisChannel3
        {
            get
            {
                return yAxisChannel3;
            }
            set
            {
                yAxisChannel3 = value;
                OnPropertyChanged("YAxisChannel3");
            }
        }
        private String yAxisChannel4 = "CommonAxis";
        public string YAxisChannel4
        {
            get
            {
                return yAxisChannel4;
            }
            set
            {
                yAxisChannel4 = value;
                OnPropertyChanged("YAxisChannel4");
            }
        }
        bool isFitForScreenSelected;
        public bool IsFitForScreenSelected
        {
            get
            {
                return isFitForScreenSelected;
            }
            // On a real change, each channel is bound to its own axis id (true) or all to
            // CommonAxis (false), and DrawChartSurface then rebuilds the series. The
            // IsFitForScreenSelected notification is raised even when the value did not change.
            set
            {
                if (isFitForScreenSelected != value)
                {
                    isFitForScreenSelected = value;
                    if (value)
                    {
                        YAxisChannel1 = "AxisForCh1";
                        YAxisChannel2 = "AxisForCh2";
                        YAxisChannel3 = "AxisForCh3";
                        YAxisChannel4 = "AxisForCh4";
                    }
                    else
                    {
                        YAxisChannel1 = "CommonAxis";
                        YAxisChannel2 = "CommonAxis";
                        YAxisChannel3 = "CommonAxis";
                        YAxisChannel4 = "CommonAxis";
                    }

                    DrawChartSurface();
                }
                OnPropertyChanged("IsFitForScreenSelected");
            }
        }

        /// <summary>
        /// The four channel colours are plain auto-properties that raise no notification;
        /// DrawChartSurface and drawChannel raise it themselves after assigning them.
        /// </summary>
        public Color Channel1Color
        {
            get;
            set;
        }

        public Color Channel2Color
        {
            get;
            set;
        }

        public Color Channel3Color
        {
            get;
            set;
        }

        public Color Channel4Color
        {
            get;
            set;
        }

        //  settings asegnment of different Axis for channels
        private void DrawChartSurface()
        {
            // Rebuilds ChartData from the four entries of oscopeManager.VisibleTC. Each trace
            // keeps a fixed colour (yellow, cyan, lime and magenta for entries 0 to 3) but takes
            // the first free Channel*Color slot, chosen from how many series the set holds after
            // it is added. Example: if only entries 1 and 3 qualify, Channel1Color becomes cyan
            // and Channel2Color magenta. Series names are the trace name, a space and its unit
            // label, which is empty for names with no known unit.
            _chartDataSet = new DataSeriesSet<double, double>();


            // Entry 0 is drawn when it has any value. Entries 1, 2 and 3 below are drawn only when
            // they hold more values than their position in VisibleTC (more than 1, 2 and 3 values
            // respectively).
            if (oscopeManager.VisibleTC[0].Values.Count > 0)
            {
                var series = _chartDataSet.AddSeries();
                series.Append(oscopeManager.VisibleTC[0].Time, oscopeManager.VisibleTC[0].Values);
                series.SeriesName = oscopeManager.VisibleTC[0].Name + " " + Get_Unit(oscopeManager.VisibleTC[0].Name);

                Channel1Color = Colors.Yellow;
                OnPropertyChanged("Channel1Color");
            }
            if (oscopeManager.VisibleTC[1].Values.Count > 1)
            {
                var series = _chartDataSet.AddSeries();
                series.Append(oscopeManager.VisibleTC[1].Time, oscopeManager.VisibleTC[1].Values);
                series.SeriesName = oscopeManager.VisibleTC[1].Name + " " + Get_Unit(oscopeManager.VisibleTC[1].Name);
                // _chartDataSet.Count already includes the series just added, so a count of 1
                // means this is the only series so far and it takes the first colour slot.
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
            if (oscopeManager.VisibleTC[2].Values.Count > 2)
            {
                var series = _chartDataSet.AddSeries();
                series.Append(oscopeManager.VisibleTC[2].Time, oscopeManager.VisibleTC[2].Values);
                series.SeriesName = oscopeManager.VisibleTC[2].Name + " " + Get_Unit(oscopeManager.VisibleTC[2].Name);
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
            if (oscopeManager.VisibleTC[3].Values.Count > 3)
            {
                var series = _chartDataSet.AddSeries();
                series.Append(oscopeManager.VisibleTC[3].Time, oscopeManager.VisibleTC[3].Values);
                series.SeriesName = oscopeManager.VisibleTC[3].Name + " " + Get_Unit(oscopeManager.VisibleTC[3].Name);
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

            // _chartDataSet was replaced through its field, so this notification is what makes the
            // chart bind to the new set.
            OnPropertyChanged("ChartData");

            // The modifier is reset after every redraw, as drawChannel does for the A2D view.
            SetModifier(ModifierType.Null);
            if (refreshUI != null)
                refreshUI();

        }

        /// <summary>
        /// Routes every modifier change through the ChartModifier setter so that both dependent
        /// notifications fire.
        /// </summary>
        private void SetModifier(ModifierType modifierType)
        {
            ChartModifier = modifierType;
        }

        public bool IsRolloverModifier
        {
            get
            {
                return ChartModifier == ModifierType.Rollover;
            }
        }

  

        #endregion

        /// <summary>
        /// List that contains all the objects from OD and Actual
        /// </summary>
        List<ODEntry> selectedObjects = new List<ODEntry>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OScopeViewModel"/> class
        /// </summary>
        /// <param name="axis">the axis Model to use</param>
        public OScopeViewModel(DriveAxis axis)
            : base(axis)
        {
            this.ViewModelName = UIStrings.viewNameDigitalOscilloscope;
            // The A2D scope uses the same axis and stays idle until SelectDataSource or SetActive
            // starts it.
            a2dScope = new A2DScopeViewModel(axis);
            // Captures the constructing thread's dispatcher. DrawChart marshals chart updates to
            // this thread, so the view model is expected to be built on the UI thread.
            _dispatcher = Dispatcher.CurrentDispatcher;

            this.dataLogger = new DataLogger(axis);
            // Recordings are uploaded to the GUI by default. onRecordingDone reads OutputMode to
            // decide whether to save a file and whether to do anything at all.
            dataLogger.OutputMode = OutputModeEnum.UPLOAD_TO_GUI;
            // updateChart ignores its TraceCollection argument: it asks oscopeManager to
            // recalculate its own traces and then rebuilds the chart series. Because it touches
            // chart objects it has to run on the dispatcher thread, which DrawChart ensures.
            this.updateChart = new DrawChartDelegate((TraceCollection tc) =>
                        {

                            this.oscopeManager.CalculateTrace();

                            DrawChartSurface();
                        });
            // Axes reached through a master use a shifted clone of the dictionary, and Axis.OD
            // itself is left as it is. The channel methods below switch their conversion-factor
            // lookups to this clone for those two axis types.
            this.objDictionary = this.Axis.OD;
            if (this.Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER)
            {
                this.objDictionary = this.Axis.OD.ShiftedClone();
            }
            else if (this.Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                this.objDictionary = this.Axis.OD.ShiftedCloneGrid();
            }

            // Chooses the recordable-object list that oscopeManager loads: the grid list for
            // WIND_GRID drives, the pump list for any of the four pump configurations, the DE2020
            // list for that configuration, and the default list otherwise. The drive-version test
            // comes first, so a WIND_GRID drive uses the grid list whatever its software
            // configuration.
            string objectXml = "//RecordableObjects.xml";
            if (this.Axis.DriveVersion == DriveVersionEnum.WIND_GRID)
                objectXml = "//RecordableObjectsGrid.xml";
            else if ((this.Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER) ||
                     (this.Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE) ||
                     (this.Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE) ||
                     (this.Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS))
                objectXml = "//RecordableObjectsPump.xml";
            else if (this.Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
                objectXml = "//RecordableObjectsDE2020.xml";

            // The manager receives the chosen dictionary, the list file name and updateChart.
            // GetObjectList and EmptyItem below come from it, so it must exist before the channel
            // fields are set.
            this.oscopeManager = new OscilloscopeManager(this.objDictionary, objectXml, this.updateChart);
            // ObjectList
            this.objectList = this.oscopeManager.GetObjectList();
            // Objects
            this.channel1Object = this.channel2Object = this.channel3Object = this.channel4Object = this.triggerObject = this.oscopeManager.EmptyItem;
            // Define properties
            this.AddProperty("DataLoggerMask", "dlgmask");
            // Registers each property name with a short identifier string, starting with the mask
            // above. These names are the ones later passed to UpdateObjectDictionary and
            // UpdateSync, so renaming a property means changing its string here and at every such
            // call.
            this.AddProperty("DataLoggerPtr1", "dlgptr[0]");
            this.AddProperty("DataLoggerPtr2", "dlgptr[1]");
            this.AddProperty("DataLoggerPtr3", "dlgptr[2]");
            this.AddProperty("DataLoggerPtr4", "dlgptr[3]");
            this.AddProperty("TriggerTypeObj", "trgtyp");
            this.AddProperty("DataLoggerTrigger", "trgpar");
            this.AddProperty("TriggerSlope", "trgslp");
            this.AddProperty("TriggerLevel", "trglvl");
            this.AddProperty("PreTriggerData", "trgpre");
            this.AddProperty("SamplingFrequency", "dlgdec");
            this.AddProperty("RecordingTime", "dlgrtim");
            // recording options

            string downloadsFolder = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Rec\";
            // Makes sure the Dx2020\Gui\Rec folder tree exists under the user's TEMP directory
            // before that path can become the default recording folder.
            CheckValrolorTempDir();
            // A saved folder setting wins. Otherwise the TEMP-based default is stored in the
            // settings and saved, so later runs take the first branch. The saved folder is not
            // checked for existence here; onRecordingDone checks it before writing a file.
            if (Properties.Settings.Default.OscilloScopeDialog != string.Empty)
            {
                localFolder = Properties.Settings.Default.OscilloScopeDialog;
            }
            else
            {
                localFolder = Properties.Settings.Default.OscilloScopeDialog = downloadsFolder;
                if (!Directory.Exists(downloadsFolder))
                    Directory.CreateDirectory(downloadsFolder);
                Properties.Settings.Default.Save();
            }

            // Started in SetActive and cancelled in SetInactive. Cancellation support is enabled
            // because its loop polls CancellationPending, and progress reporting because each
            // report triggers the command refresh.
            this.internalMonitor = new BackgroundWorker();
            this.internalMonitor.DoWork += new DoWorkEventHandler(internalMonitor_DoWork);
            this.internalMonitor.WorkerReportsProgress = true;
            this.internalMonitor.ProgressChanged += new ProgressChangedEventHandler(internalMonitor_ProgressChanged);
            this.internalMonitor.WorkerSupportsCancellation = true;
            // Runs when the DataLogger finishes a recording and hands over the raw bytes.
            // SAVE_ON_SD returns at once, which also skips the continuous restart at the end.
            // Otherwise it holds the selectedObjects lock so the channel list cannot change
            // mid-parse, syncs three settings from the drive, may write a .ucx file, parses the
            // bytes into traces, may write a .csv file, and redraws.
            this.onRecordingDone = new OnRecordingDone((byte[] rawData) =>
            {
                if (dataLogger.OutputMode == OutputModeEnum.SAVE_ON_SD)
                    return;
                lock (selectedObjects)
                {
                    //Sync Recording time if changed by background Recording
                    UpdateSync("RecordingTime");
                    // Sync sampling Freq. if changed by background Recording
                    UpdateSync("SamplingFrequency");
                    //Sync sampling mask  if changed by background Recording

                    UpdateSync("DataLoggerMask");

                    // The UCX file is written from the unparsed bytes together with the mask and
                    // the selected objects. A missing or empty folder shows a warning and returns,
                    // which also skips the redraw and any continuous restart.
                    if (dataLogger.OutputMode == OutputModeEnum.SAVE_LOCAL_UCX)
                    {
                        if (localFolder == string.Empty || !Directory.Exists(localFolder))
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowDirectoryNotFoundText, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // The name comes from dataLogger.SaveFile() and is joined to localFolder
                        // with a backslash, then given the .ucx extension.
                        string fileName = localFolder + @"\" + dataLogger.SaveFile() + ".ucx";

                        UcxParser ucxParser = new UcxParser();
                        ucxParser.CreateUcxFile(rawData, dataLogger.RecordingSize, 0.0000625f, (ushort)this.SamplingFrequency, this.DataLoggerMask, selectedObjects, fileName);
                    }

                    // Sample step handed to the parser: the constant times SamplingFrequency plus
                    // one. Example: a SamplingFrequency of 3 gives 0.0000625 × 4 = 0.00025. The
                    // UCX writer above gets the bare constant and the SamplingFrequency value as
                    // separate arguments instead.
                    float FS = 0.0000625f * (((ushort)this.SamplingFrequency) + 1);
                    // UcxParser.objectMask is static and is set here just before parsing;
                    // OpenUcxExecuted reads the same static after ReadUcxFile.
                    UcxParser.objectMask = this.DataLoggerMask;
                    // selectedObjects supplies the channel objects in channel order, as built by
                    // ReloadChannels or RecalculateMask under the same lock.
                    var _tc = UcxParser.ParseRawData(rawData, dataLogger.RecordingSize, selectedObjects, FS);
                    // The CSV is written from the parsed traces, so it has to come after parsing.
                    // The same folder check and early return as in the UCX branch apply.
                    if (dataLogger.OutputMode == OutputModeEnum.SAVE_LOCAL_CSV)
                    {
                        if (localFolder == string.Empty || !Directory.Exists(localFolder))
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowDirectoryNotFoundText, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        string fileName = localFolder + @"\" + dataLogger.SaveFile() + ".csv";
                        SaveOnCSVFile(_tc, fileName);
                    }

                    // Display channels are reset from the current mask before the parsed traces
                    // are loaded, and the chart is then rebuilt from VisibleTC.
                    this.oscopeManager.ResetDisplayChannels(this.DataLoggerMask);
                    this.oscopeManager.CalculateTrace(_tc);
                    this.DrawChartSurface();
                }
                //start if in Continuos mode
                if (this.TriggerType == TriggerTypeEnum.TRIGGER_CONTINUOS && !stopRec)
                {
                    // In continuous trigger mode a new recording starts after a 250 ms pause
                    // unless StopRecordingExecuted has set stopRec. This runs after the lock is
                    // released, and the pause blocks whichever thread called the callback.
                    System.Threading.Thread.Sleep(250);
                    StartRecordingExecuted();
                }
            });
            // Goes through the setter so the initial empty legend is announced to bindings.
            LegendTitle = "";
        }

        #endregion

        #region Properties

        public String LegendTitle
        {
            get { return _LegendTitle; }
            set
            {
                _LegendTitle = value;
                OnPropertyChanged("LegendTitle");
            }
        }

        #region Data Logger Recording

        #region Fields

        /// <summary>
        /// Sampling Freq
        /// </summary>
        SamplingFrequencyEnum samplingFrequency;

        /// <summary>
        /// Object of recordable objects
        /// </summary>
        Valrolor.IO.CANopen.ObjectDictionary objDictionary;

        /// <summary>
        /// String field for the legend
        /// </summary>
        private string _LegendTitle;

        /// <summary>
        /// Data Logger Mask
        /// </summary>
        ushort dataLoggerMask;

        /// <summary>
        /// Data Logger Pointer1
        /// </summary>
        UInt32 dataLoggerPtr1;

        /// <summary>
        /// Data Logger Pointer2
        /// </summary>
        UInt32 dataLoggerPtr2;

        /// <summary>
        /// Data Logger Pointer3
        /// </summary>
        UInt32 dataLoggerPtr3;

        /// <summary>
        /// Data Logger Pointer4
        /// </summary>
        UInt32 dataLoggerPtr4;

        /// <summary>
        /// Data Logger Entries that can be observed
        /// </summary>
        ObservableCollection<ODComboEntry> objectList;

        /// <summary>
        /// Selected Channel 1 ODEntry
        /// </summary>
        ODComboEntry channel1Object;

        /// <summary>
        /// Selected Channel 2 ODEntry
        /// </summary>
        ODComboEntry channel2Object;

        /// <summary>
        /// Selected Channel 3 ODEntry
        /// </summary>
        ODComboEntry channel3Object;

        /// <summary>
        /// Selected Channel 4 ODEntry
        /// </summary>
        ODComboEntry channel4Object;

        /// <summary>
        /// Trigger Type
        /// </summary>
        byte triggerTypeObj;

        /// <summary>
        /// Trigger Type
        /// </summary>
        TriggerTypeEnum triggerType;

        /// <summary>
        /// Trigger Type
        /// </summary>
        bool isTriggerTypeSingle;

        /// <summary>
        /// Trigger Slope
        /// </summary>
        TriggerSlopeEnum triggerSlope;

        /// <summary>
        /// Trigger Level
        /// </summary>
        Int32 triggerLevelDisplay;

        /// <summary>
        /// Trigger Level
        /// </summary>
        Int32 triggerLevel;

        /// <summary>
        /// Pre Trigger Data
        /// </summary>
        ushort preTriggerData;

        /// <summary>
        /// Pre Trigger Data
        /// </summary>
        bool preTrigger;

        /// <summary>
        /// Trigger ODEntry
        /// </summary>
        UInt32 dataLoggerTrigger;

        /// <summary>
        /// Trigger ODEntry
        /// </summary>
        ODComboEntry triggerObject;

        #endregion

        #region Acces Methods
        /// <summary>
        /// Getter/Setter for Sample Frequency from/to DataLogger
        /// 
        /// </summary>
        public SamplingFrequencyEnum SamplingFrequency
        {
            get
            {
                return this.samplingFrequency;
            }
            // Each assignment is forwarded to UpdateObjectDictionary under the name registered in
            // the constructor before the change is announced.
            set
            {
                this.samplingFrequency = value;
                this.UpdateObjectDictionary("SamplingFrequency", this.samplingFrequency);
                this.OnPropertyChanged("SamplingFrequency");
            }
        }

        /// <summary>
        /// Getter/Setter for recording Time property from/to DataLogger
        /// 
        /// </summary>
        public UInt32 RecordingTime
        {
            get
            {
                return this.oscopeManager.RecordingTime;
            }
            // The value lives in oscopeManager, not in a field here. ZoomEndPoint is moved to the
            // same value so the zoom end follows the recording length.
            set
            {
                this.oscopeManager.RecordingTime = value;
                this.oscopeManager.ZoomEndPoint = value;
                this.UpdateObjectDictionary("RecordingTime", this.oscopeManager.RecordingTime);
                this.OnPropertyChanged("RecordingTime");

            }
        }

        /// <summary>
        /// Getter/Setter for DataLoggerMask property from/to DataLogger
        /// </summary>
        public ushort DataLoggerMask
        {
            get
            {
                return this.dataLoggerMask;
            }
            // Bits 0x0400, 0x0800, 0x1000 and 0x2000 are the enable bits that ReloadChannels and
            // RecalculateMask use for channels 1 to 4. Code that edits bits in the field must
            // assign this property afterwards to push the result, as RecalculateMask does at its
            // end.
            set
            {
                this.dataLoggerMask = value;
                this.UpdateObjectDictionary("DataLoggerMask", this.dataLoggerMask);
                this.OnPropertyChanged("DataLoggerMask");

            }
        }

        public UInt32 DataLoggerPtr1
        {
            get
            {
                return this.dataLoggerPtr1;
            }
            // The pointer setters write to the dictionary without a change notification. Each
            // pointer holds the index, subindex and size word that RecalculateMask builds for its
            // channel.
            set
            {
                this.dataLoggerPtr1 = value;
                this.UpdateObjectDictionary("DataLoggerPtr1", this.dataLoggerPtr1);
            }
        }

        public UInt32 DataLoggerPtr2
        {
            get
            {
                return this.dataLoggerPtr2;
            }
            set
            {
                this.dataLoggerPtr2 = value;
                this.UpdateObjectDictionary("DataLoggerPtr2", this.dataLoggerPtr2);
            }
        }

        public UInt32 DataLoggerPtr3
        {
            get
            {
                return this.dataLoggerPtr3;
            }
            set
            {
                this.dataLoggerPtr3 = value;
                this.UpdateObjectDictionary("DataLoggerPtr3", this.dataLoggerPtr3);
            }
        }


        public UInt32 DataLoggerPtr4
        {
            get
            {
                return this.dataLoggerPtr4;
            }
            set
            {
                this.dataLoggerPtr4 = value;
                this.UpdateObjectDictionary("DataLoggerPtr4", this.dataLoggerPtr4);
            }
        }

        /// <summary>
        /// Getter/Setter for DL property from/to DataLogger
        /// 
        /// </summary>
        public ObservableCollection<ODComboEntry> ObjectList
        {
            get
            {
                return this.objectList;
            }
        }

        /// <summary>
        /// Getter/Setter for DL property from/to DataLogger
        /// 
        /// </summary>
        public ODComboEntry Channel1Object
        {
            get
            {
                return this.channel1Object;
            }
            // Announces the new selection first. Pointers and mask are recalculated only when
            // writeEnabled is set; otherwise the drive-side values stay as they were. A null
            // selection is turned into EmptyItem by RecalculateMask.
            set
            {
                this.channel1Object = value;

                this.OnPropertyChanged("Channel1Object");
                if (this.writeEnabled)
                    this.RecalculateMask();

            }
        }

        /// <summary>
        /// Getter/Setter for DL property from/to DataLogger
        /// 
        /// </summary>
        public ODComboEntry Channel2Object
        {
            get
            {
                return this.channel2Object;
            }
            // Same pattern as Channel1Object. RecalculateMask always recomputes all four channels,
            // not just the one that changed.
            set
            {
                this.channel2Object = value;
                this.OnPropertyChanged("Channel2Object");
                if (this.writeEnabled)
                    this.RecalculateMask();

            }
        }

        /// <summary>
        /// Getter/Setter for DL property from/to DataLogger
        /// 
        /// </summary>
        public ODComboEntry Channel3Object
        {
            get
            {
                return this.channel3Object;
            }
            set
            {
                this.channel3Object = value;
                this.OnPropertyChanged("Channel3Object");
                if (this.writeEnabled)
                    this.RecalculateMask();

            }
        }

        /// <summary>
        /// Getter/Setter for DL property from/to DataLogger
        /// 
        /// </summary>
        public ODComboEntry Channel4Object
        {
            get
            {
                return this.channel4Object;
            }
            set
            {
                this.channel4Object = value;
                this.OnPropertyChanged("Channel4Object");

                if (this.writeEnabled)
                    this.RecalculateMask();
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// 
        /// </summary>
        public byte TriggerTypeObj
        {
            get
            {
                return this.triggerTypeObj;
            }
            // Writes the raw trigger type to the dictionary, then keeps TriggerType consistent by
            // setting its field directly: a non-zero value while TRIGGER_FREE switches to
            // TRIGGER_SINGLE, and zero while not free switches to TRIGGER_FREE. Example: 0x02 read
            // from the drive while free selects single mode. Setting TriggerType to single instead
            // writes 0x02 with the field already single, so only the last check runs.
            set
            {
                this.triggerTypeObj = value;
                this.UpdateObjectDictionary("TriggerTypeObj", this.triggerTypeObj);

                //update the other enum values according to the type value
                if ((this.TriggerType == TriggerTypeEnum.TRIGGER_FREE) && (this.triggerTypeObj != 0x00))
                {
                    this.IsTriggerTypeSingle = true;
                    this.triggerType = TriggerTypeEnum.TRIGGER_SINGLE;
                    this.OnPropertyChanged("TriggerType");
                    return;
                }

                if ((this.TriggerType != TriggerTypeEnum.TRIGGER_FREE) && (this.triggerTypeObj == 0x00))
                {
                    this.IsTriggerTypeSingle = false;
                    this.triggerType = TriggerTypeEnum.TRIGGER_FREE;
                    this.OnPropertyChanged("TriggerType");
                    return;
                }
                // Covers a non-zero value that arrives while already in single mode, keeping
                // IsTriggerTypeSingle set.
                if (TriggerType == TriggerTypeEnum.TRIGGER_SINGLE)
                    this.IsTriggerTypeSingle = true;
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// 
        /// </summary>
        public TriggerTypeEnum TriggerType
        {
            get
            {
                return this.triggerType;
            }
            // Any member ordered at or above TRIGGER_SINGLE counts as single-shot for
            // IsTriggerTypeSingle and, with writeEnabled, writes raw type 0x02; lower members
            // write 0x00. The field is updated before TriggerTypeObj is set, which stops the
            // checks in that setter from flipping it back.
            set
            {
                this.triggerType = value;

                if (this.triggerType >= TriggerTypeEnum.TRIGGER_SINGLE)
                {
                    this.IsTriggerTypeSingle = true;
                    if (this.writeEnabled)
                        this.TriggerTypeObj = 0x02;
                }
                else
                {
                    this.IsTriggerTypeSingle = false;
                    if (this.writeEnabled)
                        this.TriggerTypeObj = 0x00;
                }
                this.OnPropertyChanged("TriggerType");
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// 
        /// </summary>
        public bool IsTriggerTypeSingle
        {
            get
            {
                return this.isTriggerTypeSingle;
            }
            set
            {
                this.isTriggerTypeSingle = value;

                this.OnPropertyChanged("IsTriggerTypeSingle");
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// 
        /// </summary>
        public TriggerSlopeEnum TriggerSlope
        {
            get
            {
                return this.triggerSlope;
            }
            set
            {
                this.triggerSlope = value;
                this.UpdateObjectDictionary("TriggerSlope", this.triggerSlope);
                this.OnPropertyChanged("TriggerSlope");
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// 
        /// </summary>
        public Int32 TriggerLevelDisplay
        {
            get
            {
                return this.triggerLevelDisplay;
            }
            // Turns the displayed level into the raw drive value by dividing by the trigger
            // object's conversion factor and truncating toward zero; the TriggerLevel setter then
            // recomputes the display value from the raw one. Example: with a factor of 3, entering
            // 10 gives raw 3 and the display snaps to 9. Without a trigger entry only the display
            // field changes and nothing is written.
            set
            {
                this.triggerLevelDisplay = value;
                if (this.triggerObject.entry != null)
                {
                    ODEntry entry;
                    // A sub-entry is looked up in Axis.OD by index and subindex, and a plain entry
                    // by index with subindex 0.
                    if (this.triggerObject.entry is ODSubEntry)
                        entry = this.Axis.OD.findObject(this.TriggerObject.entry.getIndex(), ((ODSubEntry)this.TriggerObject.entry).getSubindex());
                    else
                        entry = this.Axis.OD.findObject(this.TriggerObject.entry.getIndex(), 0);
                    this.TriggerLevel = (int)(value / this.Axis.FactorGroup.GetConversionFactor(entry));
                    this.OnPropertyChanged("TriggerLevelDisplay");
                }
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// </summary>
        public Int32 TriggerLevel
        {
            get
            {
                return this.triggerLevel;
            }
            // The value is ignored entirely when no trigger entry is selected. Otherwise the raw
            // level is stored and written, and the display value becomes raw × factor rounded to
            // the nearest integer; only TriggerLevelDisplay is announced.
            set
            {
                if (this.triggerObject.entry != null)
                {
                    ODEntry entry;
                    if (this.triggerObject.entry is ODSubEntry)
                        entry = this.Axis.OD.findObject(this.TriggerObject.entry.getIndex(), ((ODSubEntry)this.TriggerObject.entry).getSubindex());
                    else
                        entry = this.Axis.OD.findObject(this.TriggerObject.entry.getIndex(), 0);
                    this.triggerLevelDisplay = (int)Math.Round(value * this.Axis.FactorGroup.GetConversionFactor(entry), 0);
                    this.triggerLevel = value;
                    this.UpdateObjectDictionary("TriggerLevel", this.triggerLevel);
                    this.OnPropertyChanged("TriggerLevelDisplay");
                }
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// 
        /// </summary>
        public ushort PreTriggerData
        {
            get
            {
                return this.preTriggerData;
            }
            // Any non-zero value means pre-trigger is on. The notification raised is PreTrigger,
            // the bool that the view binds to.
            set
            {
                this.preTriggerData = value;
                this.UpdateObjectDictionary("PreTriggerData", this.preTriggerData);
                this.preTrigger = (this.preTriggerData != 0x00);
                this.OnPropertyChanged("PreTrigger");
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// 
        /// </summary>
        public Boolean PreTrigger
        {
            get
            {
                return this.preTrigger;
            }
            // Maps true to 1 and false to 0 and goes through PreTriggerData, which writes the
            // dictionary, derives this field again and raises the notification.
            set
            {
                this.preTrigger = value;
                if (this.preTrigger == true)
                    this.PreTriggerData = 0x01;
                else
                    this.PreTriggerData = 0x00;
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// 
        /// </summary>
        public UInt32 DataLoggerTrigger
        {
            get
            {
                return this.dataLoggerTrigger;
            }
            set
            {
                this.dataLoggerTrigger = value;
                this.UpdateObjectDictionary("DataLoggerTrigger", this.dataLoggerTrigger);
            }
        }

        /// <summary>
        /// Getter/Setter for ODEntry property from/to DataLogger
        /// 
        /// </summary>
        public ODComboEntry TriggerObject
        {
            get
            {
                return this.triggerObject;
            }
            // With writeEnabled, null becomes EmptyItem and any real object is encoded into
            // DataLoggerTrigger as index << 16, plus subindex << 8 for sub-entries, plus size() ×
            // 8. Example: index 0x2000, subindex 1 and size() 2 give 0x20000000 + 0x100 + 16 =
            // 0x20000110. Choosing EmptyItem leaves DataLoggerTrigger unchanged. Without
            // writeEnabled the value is stored as given, null included.
            set
            {
                this.triggerObject = value;
                if (writeEnabled)
                {
                    if (this.triggerObject == null)
                        this.triggerObject = this.oscopeManager.EmptyItem;
                    if (this.triggerObject != this.oscopeManager.EmptyItem)
                    {
                        ODEntry entry = this.triggerObject.entry;
                        UInt32 mask = (UInt32)(entry.getIndex() << 16);
                        if (entry is ODSubEntry)
                        {
                            mask += (UInt32)(((ODSubEntry)entry).getSubindex() << 8);
                        }
                        mask += (UInt32)(entry.size() * 8);
                        this.DataLoggerTrigger = mask;
                    }
                }
                this.OnPropertyChanged("TriggerObject");
            }
        }


        #endregion

        #endregion

        #region LocalFolder OIL

        #region Fields
        /// <summary>
        /// Local folder to be used for a the file
        /// </summary>
        private string localFolder;

        #endregion
        #region Acces Methods
        #endregion
        #endregion

        #region  OPEN UCX

        #region Fields

        /// <summary>
        /// Open ucx file to display in Osci
        /// </summary>
        DelegateCommand openUcxCommand;

        #endregion
        #region access methods
        /// <summary>
        /// Gets the open UCX command.
        /// </summary>
        public ICommand OpenUcxCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned after
                // that.
                if (this.openUcxCommand == null)
                {
                    this.openUcxCommand = new DelegateCommand(
                        this.OpenUcxExecuted, this.OpenUcxCanExecute);
                }
                return this.openUcxCommand;
            }
        }

        #endregion
        #region Controller Methods

        /// <summary>
        /// The can execute predicate for the open UCX ICommand
        /// </summary>
        /// <returns>
        /// Can always return true
        /// </returns>
        private bool OpenUcxCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Opens the UCX file
        /// </summary>
        private void OpenUcxExecuted()
        {
            // Loads a .ucx file picked by the user, starting in the recording folder; cancelling
            // the dialog does nothing. After ReadUcxFile the static UcxParser.objectMask resets
            // the display channels, and recording time and zoom end are set to recordTime × 1000
            // (0.5 becomes 500) before the traces are loaded and drawn.
            IOpenFileDialog ofd = ServiceLocator.Resolve<IOpenFileDialog>();
            ofd.InitialDirectory = localFolder;
            if (dialogService.ShowOpenFileDialog(this, ofd) == DialogResult.OK)
            {
                TraceCollection _tc = UcxParser.ReadUcxFile(ofd.FileName);
                this.oscopeManager.ResetDisplayChannels((ushort)UcxParser.objectMask);
                this.oscopeManager.RecordingTime = (uint)(_tc.recordTime * 1000);
                this.oscopeManager.ZoomEndPoint = (uint)(_tc.recordTime * 1000);
                this.oscopeManager.CalculateTrace(_tc);
                this.DrawChartSurface();
            }
        }

        #endregion
        #endregion

        #region Re-Load Button Work
        /// <summary>
        /// Refreshes the UI content.
        /// </summary>
        public override void RefreshContent()
        {
            // Refreshes the base content, re-resolves the channels and refreshes the A2D view.
            // Outside advanced mode a selected source 4 moves to 1, which stops A2DScope through
            // the SelectDataSource setter; ChangeAccessLevel uses 0 for the same case.
            base.RefreshContent();
            this.ReloadChannels();
            A2DScope.RefreshContent();
            if (!IsAdvancedMode)
            {
                if (this.selectDataSource == 4)
                    this.SelectDataSource = 1;
            }
        }

        #region Fields

        DelegateCommand reloadCommand;

        #endregion
        #region Access Methods

        /// <summary>
        /// Gets the reload command.
        /// </summary>
        public override ICommand ReloadCommand
        {
            get
            {

                // The uploader handlers are attached only on the first get, inside the null check,
                // so they are not added twice. The uploader itself comes from the base class.
                if (this.reloadCommand == null)
                {
                    this.uploader.DoWork += new DoWorkEventHandler(uploader_DoWork);
                    this.uploader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(uploader_RunWorkerCompleted);
                    this.reloadCommand = new DelegateCommand(
                        this.ReloadExecuted, this.ReloadCanExecute);
                }
                return this.reloadCommand;
            }
        }

        /// <summary>
        /// Re-evaluates the reload command once the background upload ends, because
        /// ReloadCanExecute depends on uploader.IsBusy.
        /// </summary>
        void uploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.reloadCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Runs on the uploader's worker thread. The base and A2D views reload synchronously, then
        /// ReloadChannels re-matches the channels, taking the selectedObjects lock shared with
        /// onRecordingDone.
        /// </summary>
        void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            base.ReloadViewSync();
            A2DScope.ReloadViewSync();
            this.ReloadChannels();
        }

        #endregion
        #region Controller Methods

        /// <summary>
        /// Determines whether this command can execute
        /// </summary>
        /// <returns><c>true</c> if this command can execute, otherwise <c>false</c></returns>
        private bool ReloadCanExecute()
        {
            return !this.uploader.IsBusy;
        }

        /// <summary>
        /// Executes this command
        /// </summary>
        protected override void ReloadExecuted()
        {
            // RunWorkerAsync throws if the uploader is already busy; ReloadCanExecute disables the
            // command in that state.
            this.uploader.RunWorkerAsync();
        }

        #endregion
        #endregion

        #region SELECT FOLDER COMMAND
        /// <summary>
        /// Gets the local folder.
        /// </summary>
        public string LocalFolder
        {
            get { return localFolder; }
            // The setter neither notifies nor saves; SelectFolderExecuted does both after
            // assigning it.
            set { localFolder = value; }
        }


        DelegateCommand selectFolderCommand;

        #region Access Methods

        /// <summary>
        /// Gets the select folder command.
        /// </summary>
        public ICommand SelectFolderCommand
        {
            get
            {
                if (this.selectFolderCommand == null)
                {
                    this.selectFolderCommand = new DelegateCommand(this.SelectFolderExecuted);
                }
                return this.selectFolderCommand;
            }
        }
        #endregion

        /// <summary>
        /// Selects the local folder for the recording file
        /// </summary>
        private void SelectFolderExecuted()
        {
            // The chosen folder becomes the recording folder and is saved to the same setting the
            // constructor reads, so it is kept across restarts. Cancelling leaves everything
            // unchanged.
            IFolderBrowserDialog ofd = ServiceLocator.Resolve<IFolderBrowserDialog>();
            ofd.SelectedPath = localFolder;
            if (dialogService.ShowFolderBrowserDialog(this, ofd) == DialogResult.OK)
            {
                this.LocalFolder = ofd.SelectedPath;
                this.OnPropertyChanged("LocalFolder");
                Properties.Settings.Default.OscilloScopeDialog = this.LocalFolder;
                Properties.Settings.Default.Save();
            }
        }
        #endregion

        #region START RECORDING

        /// <summary>
        /// Start Recording
        /// </summary>
        DelegateCommand startRecording;

        #region Access Methods

        /// <summary>
        /// Gets the start recording command.
        /// </summary>
        public ICommand StartRecording
        {
            get
            {

                if (this.startRecording == null)
                {
                    this.startRecording = new DelegateCommand(
                        this.StartRecordingExecuted, this.StartRecordingCanExecute);
                }
                return this.startRecording;
            }
        }

        #endregion
        #region Controller Methods

        /// <summary>
        /// Determines whether this command can execute
        /// </summary>
        /// <returns><c>true</c> if this command can execute, otherwise <c>false</c></returns>
        private bool StartRecordingCanExecute()
        {
            // Recording can start only while the logger is in its Configuration state. The
            // internal monitor makes WPF re-query this periodically while the view is active.
            return (this.dataLogger.DLControl == DataLoggerControl.Configuration);
        }

        /// <summary>
        /// Executes this command
        /// </summary>
        private void StartRecordingExecuted()
        {
            // stopRec is cleared first so the continuous-mode restart in onRecordingDone stays
            // enabled until StopRecordingExecuted sets it again.
            stopRec = false;
            this.dataLogger.StartRecording(this.onRecordingDone);
        }

        #endregion
        #endregion

        #region STOP RECORDING

        /// <summary>
        /// Stop Recording
        /// </summary>
        DelegateCommand stopRecording;

        #region Access Methods

        /// <summary>
        /// Gets the stop recording command.
        /// </summary>
        public ICommand StopRecording
        {
            get
            {

                if (this.stopRecording == null)
                {
                    this.stopRecording = new DelegateCommand(
                        this.StopRecordingExecuted, this.StopRecordingCanExecute);
                }
                return this.stopRecording;
            }
        }

        #endregion
        #region Controller Methods

        /// <summary>
        /// Determines whether this command can execute
        /// </summary>
        /// <returns><c>true</c> if this command can execute, otherwise <c>false</c></returns>
        private bool StopRecordingCanExecute()
        {
            // Stop is offered in every logger state other than Configuration and Waiting.
            return ((this.dataLogger.DLControl != DataLoggerControl.Configuration) &&
                (this.dataLogger.DLControl != DataLoggerControl.Waiting));
        }

        /// <summary>
        /// Set by StopRecordingExecuted and cleared by StartRecordingExecuted. onRecordingDone
        /// reads it to decide whether to restart in continuous mode.
        /// </summary>
        bool stopRec;

        /// <summary>
        /// Executes this command
        /// </summary>
        private void StopRecordingExecuted()
        {
            // The flag is set before the logger is told to stop, so a recording that still
            // completes afterwards does not start another one.
            stopRec = true;
            this.dataLogger.StopRecording();
        }

        #endregion
        #endregion

        #region Reload Methods
        /// <summary>
        /// Selects the trigger object matching the trigger parameter read from the drive
        /// </summary>
        //used during reload
        private void ReloadTrigger()
        {
            // Reverse of the TriggerObject encoding. Each non-empty item is encoded the same way,
            // and the first one equal to dataLoggerTrigger is set on the field so nothing is
            // written back. If none matches, the trigger object keeps its previous value.
            foreach (ODComboEntry item in this.objectList)
            {
                if (item != this.oscopeManager.EmptyItem)
                {
                    UInt32 mask = (UInt32)(item.entry.getIndex() << 16);
                    if (item.entry is ODSubEntry)
                    {
                        mask += (UInt32)(((ODSubEntry)item.entry).getSubindex() << 8);
                    }
                    mask += (UInt32)(item.entry.size() * 8);
                    if (this.dataLoggerTrigger == mask)
                    {
                        this.triggerObject = item;
                        this.OnPropertyChanged("TriggerObject");
                        return;
                    }

                }
            }
        }
        /// <summary>
        /// Rebuilds channel selections from the mask and pointers read from the drive. Channels 1
        /// to 4 use mask bits 0x0400, 0x0800, 0x1000 and 0x2000: a clear bit selects EmptyItem, and
        /// a set bit selects the first item whose encoded pointer equals DataLoggerPtrN. A set bit
        /// with no matching item is cleared through DataLoggerMask, which writes the new mask.
        /// Channel fields are set directly, bypassing RecalculateMask.
        /// </summary>
        private void ReloadChannels()
        {
            // Held for the whole rebuild so onRecordingDone does not parse with a half-built
            // selectedObjects list; this method can run on the uploader thread.
            lock (selectedObjects)
            {
            //List used to create the report Info
            selectedObjects.Clear();

            if ((this.dataLoggerMask & 0x0400) == 0x00)
                this.channel1Object = this.oscopeManager.EmptyItem;
            else
            {
                bool selected = false;
                foreach (ODComboEntry item in this.objectList)
                {
                    if (item != this.oscopeManager.EmptyItem)
                    {
                        // Same encoding as TriggerObject: index << 16, plus subindex << 8 for
                        // sub-entries, plus size() × 8.
                        UInt32 mask = (UInt32)(item.entry.getIndex() << 16);
                        if (item.entry is ODSubEntry)
                        {
                            mask += (UInt32)(((ODSubEntry)item.entry).getSubindex() << 8);
                        }
                        mask += (UInt32)(item.entry.size() * 8);

                        if (this.dataLoggerPtr1 == mask)
                        {
                            this.channel1Object = item;
                            int index = item.entry.getIndex();
                            short subIndex = 0;
                            if (item.entry is ODSubEntry)
                                subIndex = ((ODSubEntry)item.entry).getSubindex();
                            // The conversion factor entry comes from the axis's own dictionary,
                            // or, for axes reached through a master, from the shifted clone built
                            // in the constructor.
                            ODEntry entry = this.Axis.OD.findObject(index, subIndex);

                            //conversion factors for slav trough master
                            if (this.Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || this.Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                            {
                                entry = this.objDictionary.findObject(index, subIndex);
                            }


                            if (entry != null)
                            {
                                this.Axis.FactorGroup.SetConversionFactor(entry);
                            }

                            // The looked-up entry is added even when it is null, so
                            // selectedObjects holds one item per matched channel in channel order.
                            selectedObjects.Add(entry);


                            selected = true;
                            break;
                        }
                    }
                }
                if (!selected)
                {
                    this.channel1Object = this.oscopeManager.EmptyItem;
                    // Clearing the bit through the property pushes the corrected mask to the
                    // dictionary at once, and the later channel checks read the updated field.
                    this.DataLoggerMask = (UInt16)(this.dataLoggerMask & (~0x0400));
                }
            }
            // Channel 2 uses bit 0x0800 and DataLoggerPtr2; otherwise it follows the same steps as
            // channel 1.
            if ((this.dataLoggerMask & 0x0800) == 0x00)
                this.channel2Object = this.oscopeManager.EmptyItem;
            else
            {

                bool selected = false;
                foreach (ODComboEntry item in this.objectList)
                {
                    if (item != this.oscopeManager.EmptyItem)
                    {
                        UInt32 mask = (UInt32)(item.entry.getIndex() << 16);
                        if (item.entry is ODSubEntry)
                        {
                            mask += (UInt32)(((ODSubEntry)item.entry).getSubindex() << 8);
                        }
                        mask += (UInt32)(item.entry.size() * 8);
                        if (this.dataLoggerPtr2 == mask)
                        {
                            this.channel2Object = item;

                            int index = item.entry.getIndex();
                            short subIndex = 0;
                            if (item.entry is ODSubEntry)
                                subIndex = ((ODSubEntry)item.entry).getSubindex();
                            ODEntry entry = this.Axis.OD.findObject(index, subIndex);

                            //conversion factors for slav trough master
                            if (this.Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || this.Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                            {
                                entry = this.objDictionary.findObject(index, subIndex);
                            }

                            if (entry != null)
                            {
                                this.Axis.FactorGroup.SetConversionFactor(entry);
                            }

                            selectedObjects.Add(entry);

                            selected = true;
                            break;
                        }
                    }
                }
                if (!selected)
                {
                    this.channel2Object = this.oscopeManager.EmptyItem;
                    this.DataLoggerMask = (UInt16)(this.dataLoggerMask & (~0x0800));
                }
            }
            // Channel 3 uses bit 0x1000 and DataLoggerPtr3, with the same steps as channel 1.
            if ((this.dataLoggerMask & 0x1000) == 0x00)
                this.channel3Object = this.oscopeManager.EmptyItem;
            else
            {

                bool selected = false;
                foreach (ODComboEntry item in this.objectList)
                {
                    if (item != this.oscopeManager.EmptyItem)
                    {

                        UInt32 mask = (UInt32)(item.entry.getIndex() << 16);
                        if (item.entry is ODSubEntry)
                        {
                            mask += (UInt32)(((ODSubEntry)item.entry).getSubindex() << 8);
                        }
                        mask += (UInt32)(item.entry.size() * 8);
                        if (this.dataLoggerPtr3 == mask)
                        {
                            this.channel3Object = item;

                            int index = item.entry.getIndex();
                            short subIndex = 0;
                            if (item.entry is ODSubEntry)
                                subIndex = ((ODSubEntry)item.entry).getSubindex();
                            ODEntry entry = this.Axis.OD.findObject(index, subIndex);

                            //conversion factors for slav trough master
                            if (this.Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || this.Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                            {
                                entry = this.objDictionary.findObject(index, subIndex);
                            }

                            if (entry != null)
                            {
                                this.Axis.FactorGroup.SetConversionFactor(entry);
                            }

                            selectedObjects.Add(entry);

                            selected = true;
                            break;
                        }
                    }
                }
                if (!selected)
                {
                    this.channel3Object = this.oscopeManager.EmptyItem;
                    this.DataLoggerMask = (UInt16)(this.dataLoggerMask & (~0x1000));
                }
            }
            // Channel 4 uses bit 0x2000 and DataLoggerPtr4, with the same steps as channel 1.
            if ((this.dataLoggerMask & 0x2000) == 0x00)
                this.channel4Object = this.oscopeManager.EmptyItem;
            else
            {
                bool selected = false;
                foreach (ODComboEntry item in this.objectList)
                {
                    if (item != this.oscopeManager.EmptyItem)
                    {

                        UInt32 mask = (UInt32)(item.entry.getIndex() << 16);
                        if (item.entry is ODSubEntry)
                        {
                            mask += (UInt32)(((ODSubEntry)item.entry).getSubindex() << 8);
                        }
                        mask += (UInt32)(item.entry.size() * 8);
                        if (this.dataLoggerPtr4 == mask)
                        {
                            this.channel4Object = item;

                            int index = item.entry.getIndex();
                            short subIndex = 0;
                            if (item.entry is ODSubEntry)
                                subIndex = ((ODSubEntry)item.entry).getSubindex();
                            ODEntry entry = this.Axis.OD.findObject(index, subIndex);

                            //conversion factors for slav trough master
                            if (this.Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || this.Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                            {
                                entry = this.objDictionary.findObject(index, subIndex);
                            }

                            if (entry != null)
                            {
                                this.Axis.FactorGroup.SetConversionFactor(entry);
                            }

                            selectedObjects.Add(entry);

                            selected = true;
                            break;
                        }
                    }
                }
                if (!selected)
                {
                    this.channel4Object = this.oscopeManager.EmptyItem;
                    this.DataLoggerMask = (UInt16)(this.dataLoggerMask & (~0x2000));
                }
            }

            // Notifications are raised once at the end because the channel fields were set
            // directly above.
            this.OnPropertyChanged("Channel1Object");
            this.OnPropertyChanged("Channel2Object");
            this.OnPropertyChanged("Channel3Object");
            this.OnPropertyChanged("Channel4Object");
            // Runs last, still inside the lock, against the same object list.
            this.ReloadTrigger();
            }
        }
        #endregion

        #region RecalculateMask
        //used when DL properties changed
        private void RecalculateMask()
        {
            // Recomputes pointers, mask bits and selectedObjects from the current four channel
            // selections, under the same lock as ReloadChannels and onRecordingDone.
            lock (selectedObjects)
            {
            //List used to create the report Info
            selectedObjects.Clear();


            // Null selections are normalised to EmptyItem so the comparisons below never
            // dereference a null channel.
            if (this.channel1Object == null)
                this.channel1Object = this.oscopeManager.EmptyItem;
            if (this.channel2Object == null)
                this.channel2Object = this.oscopeManager.EmptyItem;
            if (this.channel3Object == null)
                this.channel3Object = this.oscopeManager.EmptyItem;
            if (this.channel4Object == null)
                this.channel4Object = this.oscopeManager.EmptyItem;



            // A real selection writes its encoded pointer through DataLoggerPtr1 at once but only
            // sets bit 0x0400 on the field; the mask is pushed once at the end. Example: index
            // 0x2000, subindex 1 and size() 4 give 0x20000120.
            if (this.channel1Object != this.oscopeManager.EmptyItem)
            {
                ODEntry entry = this.channel1Object.entry;
                int index = entry.getIndex();
                short subIndex = 0;
                UInt32 mask = (UInt32)(entry.getIndex() << 16);
                if (entry is ODSubEntry)
                {
                    subIndex = ((ODSubEntry)entry).getSubindex();
                    mask += (UInt32)(((ODSubEntry)entry).getSubindex() << 8);
                }
                mask += (UInt32)(entry.size() * 8);
                this.DataLoggerPtr1 = mask;
                this.dataLoggerMask |= 0x0400;

                //conversion factors
                ODEntry entry1 = this.Axis.OD.findObject(index, subIndex);

                //conversion factors for slav trough master
                if (this.Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || this.Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                {
                    entry1 = this.objDictionary.findObject(index, subIndex);
                }
                if (entry1 != null)
                {
                    this.Axis.FactorGroup.SetConversionFactor(entry1);
                }

                selectedObjects.Add(entry1);
            }
            else
            {
                // An empty channel only clears its bit; DataLoggerPtr1 keeps its previous value.
                if ((this.dataLoggerMask & 0x0400) != 0x00)
                    this.dataLoggerMask = (UInt16)(this.dataLoggerMask & (~0x0400));
            }
            // Channel 2 follows the same steps with DataLoggerPtr2 and bit 0x0800.
            if (this.channel2Object != this.oscopeManager.EmptyItem)
            {
                ODEntry entry = this.channel2Object.entry;
                int index = entry.getIndex();
                short subIndex = 0;
                UInt32 mask = (UInt32)(entry.getIndex() << 16);

                if (entry is ODSubEntry)
                {
                    subIndex = ((ODSubEntry)entry).getSubindex();
                    mask += (UInt32)(((ODSubEntry)entry).getSubindex() << 8);
                }

                mask += (UInt32)(entry.size() * 8);
                this.DataLoggerPtr2 = mask;
                this.dataLoggerMask |= 0x0800;


                //conversion factors
                ODEntry entry2 = this.Axis.OD.findObject(index, subIndex);


                //conversion factors for slav trough master
                if (this.Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || this.Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                {
                    entry2 =
                        this.objDictionary.findObject(index, subIndex);
                }
                if (entry2 != null)
                {
                    this.Axis.FactorGroup.SetConversionFactor(entry2);
                }

                selectedObjects.Add(entry2);
            }
            else
            {
                if ((this.dataLoggerMask & 0x0800) != 0x00)
                    this.dataLoggerMask = (UInt16)(this.dataLoggerMask & (~0x0800));
            }
            // Channel 3 follows the same steps with DataLoggerPtr3 and bit 0x1000.
            if (this.channel3Object != this.oscopeManager.EmptyItem)
            {
                ODEntry entry = this.channel3Object.entry;
                int index = entry.getIndex();
                short subIndex = 0;
                UInt32 mask = (UInt32)(entry.getIndex() << 16);
                if (entry is ODSubEntry)
                {
                    subIndex = ((ODSubEntry)entry).getSubindex();
                    mask += (UInt32)(((ODSubEntry)entry).getSubindex() << 8);
                }
                mask += (UInt32)(entry.size() * 8);
                this.DataLoggerPtr3 = mask;
                this.dataLoggerMask |= 0x1000;

                //conversion factors
                ODEntry entry3 = this.Axis.OD.findObject(index, subIndex);


                //conversion factors for slav trough master
                if (this.Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || this.Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                {
                    entry3 =
                        this.objDictionary.findObject(index, subIndex);
                }
                if (entry3 != null)
                {
                    this.Axis.FactorGroup.SetConversionFactor(entry3);
                }

                selectedObjects.Add(entry3);
            }
            else
            {
                if ((this.dataLoggerMask & 0x1000) != 0x00)
                    this.dataLoggerMask = (UInt16)(this.dataLoggerMask & (~0x1000));
            }
            // Channel 4 follows the same steps with DataLoggerPtr4 and bit 0x2000.
            if (this.channel4Object != this.oscopeManager.EmptyItem)
            {
                ODEntry entry = this.channel4Object.entry;
                int index = entry.getIndex();
                short subIndex = 0;
                UInt32 mask = (UInt32)(entry.getIndex() << 16);
                if (entry is ODSubEntry)
                {
                    subIndex = ((ODSubEntry)entry).getSubindex();
                    mask += (UInt32)(((ODSubEntry)entry).getSubindex() << 8);
                }
                mask += (UInt32)(entry.size() * 8);
                this.DataLoggerPtr4 = mask;
                this.dataLoggerMask |= 0x2000;

                //conversion factors
                ODEntry entry4 = this.Axis.OD.findObject(index, subIndex);

                //conversion factors for slav trough master
                if (this.Axis.Type == DriveAxis.AxisType.SLAVE_TROUGH_MASTER || this.Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                {
                    entry4 =
                        this.objDictionary.findObject(index, subIndex);
                }
                if (entry4 != null)
                {
                    this.Axis.FactorGroup.SetConversionFactor(entry4);
                }

                selectedObjects.Add(entry4);
            }
            else
            {
                if ((this.dataLoggerMask & 0x2000) != 0x00)
                    this.dataLoggerMask = (UInt16)(this.dataLoggerMask & (~0x2000));
            }

            // Assigning the field to its own property writes the final mask to the dictionary and
            // raises DataLoggerMask once for all four channels.
            this.DataLoggerMask = this.dataLoggerMask;
            }
        }



        #endregion

        #region SAVE CSV FILE

        /// <summary>
        /// One row of the recording CSV file
        /// </summary>
        public class RecChannells
        {
            /// <summary>
            /// Channel 1 is always filled. Channels 2 to 4 are nullable, so rows from a recording
            /// with fewer channels leave those columns empty.
            /// </summary>
            public double Time { get; set; }
            public double Value_ch1 { get; set; }
            public double? Value_ch2 { get; set; }
            public double? Value_ch3 { get; set; }
            public double? Value_ch4 { get; set; }
        }
        /// <summary>
        /// Creates the Dx2020, Dx2020\Gui and Dx2020\Gui\Rec folders under the user-level TEMP
        /// variable, one level at a time, skipping any that already exist.
        /// </summary>
        private void CheckValrolorTempDir()
        {
            if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\");
            }
            if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\");
            }
            if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Rec\"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Rec\");
            }
         }
        /// <summary>
        /// Writes parsed traces as a pipe-delimited file. The channel count is the number of traces
        /// with values, and rows come from the first countChannel traces using trace 0's times and
        /// sample count. Example: two traces of 1000 samples give 1000 rows with Value_ch3 and
        /// Value_ch4 null. No trace with values raises an IOException, which like any IO failure
        /// here is logged and shown as a warning; other exceptions are not caught.
        /// </summary>
        private void SaveOnCSVFile(TraceCollection _tc, string fileName)
        {
            int countChannel = 0;
            
            try
            {
                for (int i = 0; i < _tc.Count; i++)
				{
                    if (_tc[i].Values.Count > 0)
                    {
                        countChannel++;
                    }
				}

                List<RecChannells> recoredChanells = new List<RecChannells>();

                if (countChannel == 4)
                {
                    // Every branch indexes the other traces by trace 0's sample index, so they
                    // must hold at least as many values as trace 0.
                    for (int i = 0; i < _tc[0].Values.Count; i++)
                    {
                        recoredChanells.Add(new RecChannells
                        {
                            Time = _tc[0].Time[i],
                            Value_ch1 = _tc[0].Values[i],
                            Value_ch2 = _tc[1].Values[i],
                            Value_ch3 = _tc[2].Values[i],
                            Value_ch4 = _tc[3].Values[i],
                        });
                    }
                }
                else if( countChannel == 3)
                {
                    for (int i = 0; i < _tc[0].Values.Count; i++)
                    {
                        recoredChanells.Add(new RecChannells
                        {
                            Time = _tc[0].Time[i],
                            Value_ch1 = _tc[0].Values[i],
                            Value_ch2 = _tc[1].Values[i],
                            Value_ch3 = _tc[2].Values[i],
                        });
                    }
                }
                else if (countChannel == 2)
                {
                    for (int i = 0; i < _tc[0].Values.Count; i++)
                    {
                        recoredChanells.Add(new RecChannells
                        {
                            Time = _tc[0].Time[i],
                            Value_ch1 = _tc[0].Values[i],
                            Value_ch2 = _tc[1].Values[i],
                        });
                    }
                }
                else if (countChannel == 1)        
                {
                    for (int i = 0; i < _tc[0].Values.Count; i++)
                    {
                        recoredChanells.Add(new RecChannells
                        {
                            Time = _tc[0].Time[i],
                            Value_ch1 = _tc[0].Values[i],
                        });
                    }
                }


                else
                {
                    throw new IOException("No data available!");
                }

                // Numbers are formatted in the current thread's culture. With the pipe delimiter,
                // a decimal comma in that culture does not clash with the field separator.
                CsvConfiguration configuration = new CsvConfiguration(System.Threading.Thread.CurrentThread.CurrentCulture)
                {
                    Delimiter = "|",
                    Encoding = Encoding.UTF8
                };

                using (var sw = new StreamWriter(fileName))
                {
                    using (var cs = new CsvWriter(sw, configuration))
                    {
                        // The first line is sep=| so spreadsheet programs that honour this hint
                        // split on the pipe; the false argument writes it unquoted.
                        cs.WriteField("sep=" + configuration.Delimiter, false);
                        cs.NextRecord();
                        // Every header row starts with a label column, then the time column, then
                        // one column per channel: channel names, variable IDs, conversion factors,
                        // and units, with [ms] for time.
                        cs.WriteField("");
                        cs.WriteField("Time");
                        for (int i = 1; i <= countChannel; i++)
                        {
                            cs.WriteField("Chn " + i.ToString());
                        }
                        cs.NextRecord();

                        cs.WriteField("Variable Name:");
                        cs.WriteField("");
                        for (int i = 1; i <= countChannel; i++)
                        {
                            // Header column i maps to trace i - 1, and these rows use each trace's
                            // entry.
                            cs.WriteField(_tc[i - 1].entry.ID);
                        }
                        cs.NextRecord();

                        cs.WriteField("Conversion factor:");
                        cs.WriteField("");
                        for (int i = 1; i <= countChannel; i++)
                        {
                            cs.WriteField<double>(this.Axis.FactorGroup.GetConversionFactor(_tc[i - 1].entry));
                        }
                        cs.NextRecord();

                        cs.WriteField("Unit:");
                        cs.WriteField("[ms]");
                        for (int i = 1; i <= countChannel; i++)
                        {
                            cs.WriteField(Get_Unit(_tc[i - 1].entry));
                        }
                        cs.NextRecord();

                        foreach (RecChannells t in recoredChanells)
                        {
                            // Each data row starts with an empty field so its values line up under
                            // the header columns that follow the label column.
                            cs.WriteField("");
                            cs.WriteRecord(t);
                            cs.NextRecord();
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                Log.Error(ex.Message);
                Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.Message, UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion

        #region Get Unit
        /// <summary>
        /// Returns true for the eight position and velocity IDs listed and false for any other ID.
        /// </summary>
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
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps a dictionary ID to a unit label. Current, voltage and torque IDs get fixed labels,
        /// and velocity and position IDs take theirs from the axis FactorGroup. Unknown IDs give an
        /// empty string, and a NullReferenceException, for example from a null entry, is caught and
        /// the label found so far is returned.
        /// </summary>
        private string Get_Unit(ODEntry entry)
        {
            string unit = String.Empty;
            try
            {
                switch (entry.ID)
                {

                    case "current_Iq":
                    case "current_Id":
                    case "Iq_reference":
                    case "Id_reference":
                        unit = "[Apk]";
                        break;
                    case "currentPhaseU":
                    case "currentPhaseV":
                        unit = "[A]";
                        break;
                    case "currentActualValue":
                    case "torqueActualValue":
                        unit = "[thousands of rated current]";
                        break;
                    case "dcLinkVoltage":
                        unit = "[mV]";
                        break;


                    case "controlEffort":
                    case "velSensorActualValue":
                    case "velocityDemandValue":
                    case "targetVelocity":
                        unit = Axis.FactorGroup.VelocityUnitsLabel_trdVel;
                        break;


                    // These IDs use the position-feedback label only when feedbacks differ and
                    // position-feedback units are available; controlEffort, targetVelocity and the
                    // other IDs in the previous group always use the velocity-feedback label.
                    case "velocityActualValue":
                    case "profileAcceleration":
                    case "profileDeceleration":
                    case "profileVelocity":
                        if (Axis.FactorGroup.IsVelocityAndPositionFeedbackDifferent && Axis.FactorGroup.UnitsForPositionFbAvailable)
                            unit = Axis.FactorGroup.VelocityUnitsLabel_trdPos;
                        else
                            unit = Axis.FactorGroup.VelocityUnitsLabel_trdVel;
                        break;


                    case "positionDemandValue":
                    case "positionActualValue":
                    case "targetPosition":
                        if (Axis.FactorGroup.IsVelocityAndPositionFeedbackDifferent && Axis.FactorGroup.UnitsForPositionFbAvailable)
                            unit = Axis.FactorGroup.PositionUnitsLabel_trdPos;
                        else
                            unit = Axis.FactorGroup.PositionUnitsLabel_trdVel;
                        break;
                    default:
                        unit = string.Empty;
                        break;
                }
            }
            catch (NullReferenceException)
            {
                return unit;
            }
            return unit;
        }

        /// <summary>
        /// Looks the name up in Axis.OD. An unknown name or a null reference on the way gives an
        /// empty string, which DrawChartSurface appends after a space.
        /// </summary>
        private string Get_Unit(string name)
        {
            string unit = String.Empty;
            try
            {
                ODEntry entry = Axis.OD.findObject(name);
                if (entry != null)
                    return Get_Unit(entry);
                return unit;
            }
            catch (NullReferenceException)
            {
                return unit;
            }
        }
        #endregion Get Unit
        #region Invoke Chart UpdateMethod

        /// <summary>
        /// DrawChart
        /// </summary>
        /// <param name="tc"></param>
        private void DrawChart(TraceCollection tc)
        {
            // Check if the current Thread is the same as the Dispatcher thread.
            // DataVisualization assemblies are not multi-threaded. All DataVisualization
            // objects need to be accessed on the UI Thread. To get around this, we must
            // marshal all calls onto the UI Thread
            if (_dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                // BeginInvoke is asynchronous
                _dispatcher.BeginInvoke(DispatcherPriority.DataBind, updateChart, tc);
                // The asynchronous path returns at once, so the chart can be redrawn after the
                // caller has moved on.
                return;
            }

            // NO MARSHAL NEEDED
            updateChart(tc);
        }



        #endregion

        bool exportingData; 
        public bool ExportingData
        {
            get { return exportingData; }
            set { exportingData = value; OnPropertyChanged("ExportingData"); }
        }

        /// <summary>
        /// Sets "_active" to true, thereby reflecting that this ApplicationViewModel derived object
        /// instance is active in the application, and does any tasks it needs to specific to becoming
        /// active, including starting the monitor that refreshes the command states.
        /// </summary>
        public override void SetActive()
        {
            // On activation the A2D feed restarts if source 4 is selected, and the internal
            // monitor starts unless it still reports busy.
            base.SetActive();
            if (selectDataSource == 4)
            {
                IsA2DMode = true;
                A2DScope.Start( drawChannel);
            }
            if (!this.internalMonitor.IsBusy)
                this.internalMonitor.RunWorkerAsync();

        }

        /// <summary>
        /// Sets "active" to false, thereby reflecting that this ApplicationViewModel derived object instance
        /// is not active in the application, and does any tasks it needs to specific to being deactivated.
        /// </summary>
        public override void SetInactive()
        {
            base.SetInactive();

            // A2D mode is switched off unconditionally. The monitor is only asked to stop, and its
            // loop exits at its next check, within about 120 ms.
            IsA2DMode = false;
            A2DScope.Stop();
            if (this.internalMonitor.IsBusy)
                this.internalMonitor.CancelAsync();
        }

        void internalMonitor_DoWork(object sender, DoWorkEventArgs e)
        {

            // Reports progress every 120 ms until cancelled. BackgroundWorker raises
            // ProgressChanged on the synchronization context captured when the worker was started,
            // where the command refresh runs.
            while (!this.internalMonitor.CancellationPending)
            {
                this.internalMonitor.ReportProgress(0);
                System.Threading.Thread.Sleep(120);
            }
        }


        void internalMonitor_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Forces WPF to re-query every CanExecute, which is how the start, stop and reload
            // buttons follow logger and uploader state.
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Logger named after the MainWindow type and shared by all instances.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(MainWindow));
        #endregion
    }
}
