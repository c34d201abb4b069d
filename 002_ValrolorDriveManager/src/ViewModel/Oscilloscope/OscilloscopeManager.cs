/*
 * Drives the oscilloscope screen by building the list of recordable drive objects, keeping four
 * channel traces and deriving from them the collection the chart draws. Recorded traces enter
 * through CalculateTrace(tc). It unpacks them into four fixed slots in BackupTC using the
 * CanBeDisplayed flags that ResetDisplayChannels sets from the recording mask, so
 * ResetDisplayChannels has to run first. CalculateTrace() then copies the displayed slots into
 * visibleTC. RecalculateTrace cuts those traces to the zoom window, scales them by the per-channel
 * multipliers and records per-channel and overall minima and maxima for HighValue and LowValue.
 * Property setters raise change notifications and pass VisibleTC to the updateChart delegate for
 * redrawing.
 */
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.IO.CANopen;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using Xceed.Wpf.Toolkit;

namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    /// <summary>
    /// Sub-Class of AbstractViewModel representing the Class handling all tasks relatd to the Oscilloscope View
    /// </summary>
    public class OscilloscopeManager : AbstractViewModel
    {
        /// <summary>
        /// Current selected Trace Collection
        /// </summary>
        private TraceCollection BackupTC;

        /// <summary>
        /// Represents the delegate method that will be called to pass a TraceCollection
        /// An OScopeSeries object containing the traces to be displayed will be created 
        /// in the delegated method.
        /// </summary>
        private DrawChartDelegate updateChart;

        /// <summary>
        /// Recalculated Trace Collection using the visible Channels logic to be paased to the quare
        /// </summary>
        private TraceCollection visibleTC;
        /// <summary>
        /// Represents the path to the O-Scope file used with the currently connected motor
        /// </summary>
        private string filePath;
        /// <summary>
        /// Represents the Object Dictionary of the currently connected motor
        /// </summary>
        private ObjectDictionary od;

        /// <summary>
        /// Represents whether or not chanel 1 can be displayed. It is displayed only if it has been 
        /// set up by the user
        /// </summary>
        private bool channel1CanBeDisplayed;
        /// <summary>
        /// Represents whether or not chanel 2 can be displayed. It is displayed only if it has been 
        /// set up by the user
        /// </summary>
        private bool channel2CanBeDisplayed;
        /// <summary>
        /// Represents whether or not chanel 3 can be displayed. It is displayed only if it has been 
        /// set up by the user
        /// </summary>
        private bool channel3CanBeDisplayed;
        /// <summary>
        /// Represents whether or not chanel 4 can be displayed. It is displayed only if it has been 
        /// set up by the user
        /// </summary>
        private bool channel4CanBeDisplayed;

        /// <summary>
        /// Represents whether or not chanel 1 should be displayed. 
        /// </summary>
        private bool channel1IsDisplayed;
        /// <summary>
        /// Represents whether or not chanel 2 should be displayed.
        /// </summary>
        private bool channel2IsDisplayed;
        /// <summary>
        /// Represents whether or not chanel 3 should be displayed.
        /// </summary>
        private bool channel3IsDisplayed;
        /// <summary>
        /// Represents whether or not chanel 4 should be displayed.
        /// </summary>
        private bool channel4IsDisplayed;

        /// <summary>
        /// Represents the start of the visible part of the chart. Used with the Zoom Out function
        /// </summary>
        private uint zoomStartPoint;
        /// <summary>
        /// Represents the end of the visible part of the chart. Used with the Zoom Out function
        /// </summary>
        private uint zoomEndPoint;
        /// <summary>
        /// Not implemented anymore
        /// </summary>
        private float zoomOffset;
        /// <summary>
        /// Represents wheter the setting to fit the curves to the screen has been chosen by the user
        /// </summary>
        private bool isFitToScreen;
        /// <summary>
        /// Represents the recording time, used as the upper limit of the zoom end point
        /// </summary>
        private uint recordingTime;

        /// <summary>
        /// Amplitude multiplier factors recorded when the fit to screen setting is activated
        /// </summary>
        private float[] AmplitudeScalesRec = new float[4];
        /// <summary>
        /// Maximum value of each channel within the zoom bounds
        /// </summary>
        private double[] MaxValueArray = new double[] { Double.MinValue, Double.MinValue, Double.MinValue, Double.MinValue };
        /// <summary>
        /// Minimum value of each channel within the zoom bounds
        /// </summary>
        private double[] MinValueArray = new double[] { Double.MaxValue, Double.MaxValue, Double.MaxValue, Double.MaxValue };
        /// <summary>
        /// Highest value of all channels within the zoom bounds
        /// </summary>
        private double HighestMaxValue = Double.MinValue;
        /// <summary>
        /// Lowest value of all channels within the zoom bounds
        /// </summary>
        private double LowestMinValue = Double.MaxValue;
        /// <summary>
        /// Trace used for channels that are not displayed
        /// </summary>
        private OTrace emptyTrace = new OTrace();
        /// <summary>
        /// First item of the recordable items list
        /// </summary>
        private ODComboEntry emptyItem = new ODComboEntry(null);

        /// <summary>
        /// Per-channel factor that RecalculateTrace multiplies into every sample of the trace in
        /// the matching slot, where 1 leaves recorded values unchanged. It is set directly or
        /// derived by the matching AmplitudeScale setter, and it is saved and restored around
        /// fit-to-screen.
        /// </summary>
        private float ch1AmplitudeMultiplierFactor = 1f;
        private float ch2AmplitudeMultiplierFactor = 1f;
        private float ch3AmplitudeMultiplierFactor = 1f;
        private float ch4AmplitudeMultiplierFactor = 1f;

        /// <summary>
        /// Per-channel scale selection whose setter turns the enum's numeric value into the
        /// matching multiplier factor by dividing it by 1000.
        /// </summary>
        private AmplitudeEnum ch1AmplitudeScale = AmplitudeEnum.A_1_V;
        private AmplitudeEnum ch2AmplitudeScale = AmplitudeEnum.A_1_V;
        private AmplitudeEnum ch3AmplitudeScale = AmplitudeEnum.A_1_V;
        private AmplitudeEnum ch4AmplitudeScale = AmplitudeEnum.A_1_V;

        /// <summary>
        /// Header text of the zoom group box, which IsFitToScreen switches between the manual and
        /// the automatic label.
        /// </summary>
        private string grpBoxManualZoomHeader = Valrolor.DriveManager.Resources.UIStrings.groupBoxManualZoom;
        /// <summary>
        /// IsFitToScreen sets this to the opposite of the fit flag, so manual zoom is enabled only
        /// while fitting is off.
        /// </summary>
        private bool grpBoxManualZoomIsEnabled = true;


        /// <summary>
        /// Used to return a value for the high limit of the chart's axis. 
        /// </summary>
        public double HighValue
        {
            get
            {
                // RecalculateTrace resets HighestMaxValue to Double.MinValue before scanning, so
                // that value remains when no sample of any channel falls inside the zoom window.
                // In that case 0 is reported, so the axis gets a usable limit.
                if (HighestMaxValue == Double.MinValue)
                {
                    return 0;
                }

                return HighestMaxValue;
            }
        }

        /// <summary>
        /// Used to return a value for the low limit of the chart's axis. 
        /// </summary>
        public double LowValue
        {
            get
            {
                // Same rule as HighValue: Double.MaxValue means no sample was in the window, and 0
                // is returned instead.
                if (LowestMinValue == Double.MaxValue)
                {
                    return 0;
                }

                return LowestMinValue;
            }
        }

        /// <summary>
        /// First item of the recordable items list
        /// </summary>
        public ODComboEntry EmptyItem
        {
            get
            {
                // The same instance is added to every list GetObjectList builds, and its display
                // text is rewritten on each call.
                return emptyItem;
            }
        }

        /// <summary>
        /// Trace Collection containing the traces to be displayed
        /// </summary>
        public TraceCollection VisibleTC
        {
            get
            {
                // Returns whatever was last stored in visibleTC, which is normally cut to the zoom
                // window and scaled. After GetObjectList it is the collection of four placeholder
                // traces.
                return visibleTC;
            }
        }



        /// <summary>
        /// Constructor called when advanced mode option is not activated in OScope
        /// </summary>
        /// <param name="od">Current Object Dictionary</param>
        public OscilloscopeManager(ObjectDictionary od)
        {
            // Only the dictionary is kept, and filePath and updateChart stay null with this
            // constructor.
            this.od = od;
        }
        /// <summary>
        /// Constructor called when advanced mode option is activated in OScope
        /// </summary>
        /// <param name="od">Current Object Dictionary</param>
        /// <param name="filePath">path to the object dictionary file on the file system</param>
        /// <param name="updateChart">Delegate for calling the update chart. It passed the selected TraceCollection in its parameters</param>
        public OscilloscopeManager(ObjectDictionary od, string filePath, DrawChartDelegate updateChart)
        {
            // GetObjectList appends filePath directly after the Version folder path to name the
            // configuration file it loads.
            this.filePath = filePath;
            // The display flag, multiplier and fit-to-screen setters call this with the current
            // VisibleTC each time they change.
            this.updateChart = updateChart;
            this.od = od;
        }

        public bool Channel1CanBeDisplayed
        {
            get
            {
                return channel1CanBeDisplayed;
            }
            // Only the flag changes and a notification is raised; the traces are not rebuilt.
            // CalculateTrace(tc) reads these four flags to decide which slot each packed recorded
            // trace goes to.
            set
            {
                channel1CanBeDisplayed = value;
                OnPropertyChanged("Channel1CanBeDisplayed");
            }
        }

        public bool Channel2CanBeDisplayed
        {
            get
            {
                return channel2CanBeDisplayed;
            }
            set
            {
                channel2CanBeDisplayed = value;
                OnPropertyChanged("Channel2CanBeDisplayed");
            }
        }

        public bool Channel3CanBeDisplayed
        {
            get
            {
                return channel3CanBeDisplayed;
            }
            set
            {
                channel3CanBeDisplayed = value;
                OnPropertyChanged("Channel3CanBeDisplayed");
            }
        }

        public bool Channel4CanBeDisplayed
        {
            get
            {
                return channel4CanBeDisplayed;
            }
            set
            {
                channel4CanBeDisplayed = value;
                OnPropertyChanged("Channel4CanBeDisplayed");
            }
        }

        public bool Channel1IsDisplayed
        {
            get
            {
                return channel1IsDisplayed;
            }
            // The new flag is not applied to the traces here, so the delegate receives VisibleTC
            // as last built. The flag takes effect on the next CalculateTrace call, which picks
            // channels by these flags.
            set
            {
                channel1IsDisplayed = value;
                OnPropertyChanged("Channel1IsDisplayed");
                updateChart(VisibleTC);
            }
        }

        public bool Channel2IsDisplayed
        {
            get
            {
                return channel2IsDisplayed;
            }
            set
            {
                channel2IsDisplayed = value;
                OnPropertyChanged("Channel2IsDisplayed");
                updateChart(VisibleTC);
            }
        }

        public bool Channel3IsDisplayed
        {
            get
            {
                return channel3IsDisplayed;
            }
            set
            {
                channel3IsDisplayed = value;
                OnPropertyChanged("Channel3IsDisplayed");
                updateChart(VisibleTC);
            }
        }

        public bool Channel4IsDisplayed
        {
            get
            {
                return channel4IsDisplayed;
            }
            set
            {
                channel4IsDisplayed = value;
                OnPropertyChanged("Channel4IsDisplayed");
                updateChart(VisibleTC);
            }
        }

        /// <summary>
        /// Start of the zoom bounds. Reset to 0 when not before the end point
        /// </summary>
        public uint ZoomStartPoint
        {
            get
            {
                return zoomStartPoint;
            }
            set
            {
                // A start at or past the end point is not taken: the start drops to 0 and the
                // setter returns before RecalculateTrace, without a change notification. Example:
                // end 500 and value 600 give start 0.
                if (value >= zoomEndPoint)
                {
                    zoomStartPoint = 0;
                    return;
                }
                // The visible traces are then rebuilt from the backup traces and cut with the new
                // lower bound.
                zoomStartPoint = value;
                CalculateTrace();
            }
        }

        /// <summary>
        /// End of the zoom bounds. Limited to the recording time
        /// </summary>
        public uint ZoomEndPoint
        {
            get
            {
                return zoomEndPoint;
            }
            set
            {
                // A value not above the start point sets the end to recordingTime instead, and the
                // checks below are skipped.
                if (value <= zoomStartPoint)
                {
                    zoomEndPoint = recordingTime;
                    CalculateTrace();
                    OnPropertyChanged("ZoomEndPoint");
                    return;
                }
                // Values up to recordingTime are taken as given and the visible traces are recut.
                if (value <= recordingTime)
                {
                    zoomEndPoint = value;
                    CalculateTrace();
                }
                // Larger values are clamped to recordingTime, and a change notification is raised
                // so the view reads back the clamped value. Example: recording time 1000 and value
                // 1500 give end 1000.
                if (value > recordingTime)
                {
                    zoomEndPoint = recordingTime;
                    CalculateTrace();
                    OnPropertyChanged("ZoomEndPoint");
                }
            }
        }

        public float ZoomOffset
        {
            get
            {
                return zoomOffset;
            }
            set
            {
            }
        }

        public float Ch1AmplitudeMultiplierFactor
        {
            get
            {
                return ch1AmplitudeMultiplierFactor;
            }
            // No notification is raised and visibleTC is not rescaled here. The chart gets
            // VisibleTC as last computed, and the new factor is multiplied into samples on the
            // next RecalculateTrace.
            set
            {
                ch1AmplitudeMultiplierFactor = value;
                updateChart(VisibleTC);
            }
        }

        public float Ch2AmplitudeMultiplierFactor
        {
            get
            {
                return ch2AmplitudeMultiplierFactor;
            }
            set
            {
                ch2AmplitudeMultiplierFactor = value;
                updateChart(VisibleTC);
            }
        }

        public float Ch3AmplitudeMultiplierFactor
        {
            get
            {
                return ch3AmplitudeMultiplierFactor;
            }
            set
            {
                ch3AmplitudeMultiplierFactor = value;
                updateChart(VisibleTC);
            }
        }

        public float Ch4AmplitudeMultiplierFactor
        {
            get
            {
                return ch4AmplitudeMultiplierFactor;
            }
            set
            {
                ch4AmplitudeMultiplierFactor = value;
                updateChart(VisibleTC);
            }
        }

        public AmplitudeEnum Ch1AmplitudeScale
        {
            get
            {
                return ch1AmplitudeScale;
            }
            set
            {
                ch1AmplitudeScale = value;
                // The enum's numeric value is read as thousandths, so a member whose value is 2000
                // gives factor 2.0 and one of 500 gives 0.5. Assigning through the property rather
                // than the field also triggers the chart redraw.
                Ch1AmplitudeMultiplierFactor = (int)value / 1000f;
                OnPropertyChanged("Ch1AmplitudeScale");
            }
        }

        public AmplitudeEnum Ch2AmplitudeScale
        {
            get
            {
                return ch2AmplitudeScale;
            }
            set
            {
                ch2AmplitudeScale = value;
                Ch2AmplitudeMultiplierFactor = (int)value / 1000f;
                OnPropertyChanged("Ch2AmplitudeScale");
            }
        }

        public AmplitudeEnum Ch3AmplitudeScale
        {
            get
            {
                return ch3AmplitudeScale;
            }
            set
            {
                ch3AmplitudeScale = value;
                Ch3AmplitudeMultiplierFactor = (int)value / 1000f;
                OnPropertyChanged("Ch3AmplitudeScale");
            }
        }

        public AmplitudeEnum Ch4AmplitudeScale
        {
            get
            {
                return ch4AmplitudeScale;
            }
            set
            {
                ch4AmplitudeScale = value;
                Ch4AmplitudeMultiplierFactor = (int)value / 1000f;
                OnPropertyChanged("Ch4AmplitudeScale");
            }
        }

        /// <summary>
        /// Return the list of recordable items currently available to to oscilloscope based on the current Advanced Mode flag
        /// </summary>
        /// <returns>A collection of recordable items</returns>
        public ObservableCollection<ODComboEntry> GetObjectList()
        {
            // The list is built in insertion order and is sorted only in the return statement.
            ObservableCollection<ODComboEntry> comboList = new ObservableCollection<ODComboEntry>();


            // The placeholder entry gets its prompt text and is added before any dictionary
            // objects.
            emptyItem.displayText = Valrolor.DriveManager.Resources.UIStrings.labelSelectItemOScope;
            comboList.Add(emptyItem);

            // Each list rebuild also resets the traces to four references to the one shared
            // emptyTrace. visibleTC points at that same collection until a recording is unpacked.
            BackupTC = new TraceCollection();
            BackupTC.Add(emptyTrace);
            BackupTC.Add(emptyTrace);
            BackupTC.Add(emptyTrace);
            BackupTC.Add(emptyTrace);
            visibleTC = BackupTC;


            // Advanced mode offers every object from the dictionary. Entries with sub-entries add
            // one row per sub-entry and not the parent itself, and other entries add themselves
            // directly.
            if (IsAdvancedMode)
            {
                foreach (ODEntry odEntry in od.GetObjectList())
                {
                    if (odEntry.hasSubEntries())
                    {
                        foreach (ODSubEntry s in odEntry.subNodes)
                        {
                            // Each sub-entry is wrapped on its own, so a parent with three
                            // sub-entries adds three rows.
                            ODComboEntry entry = new ODComboEntry(s);
                            comboList.Add(entry);
                        }
                    }
                    else
                    {
                        ODComboEntry entry = new ODComboEntry(odEntry);
                        comboList.Add(entry);
                    }
                }
            }
            else
            {
                // Outside advanced mode, the recordable objects are read from an XML file in the
                // Version folder beside the executing assembly.
                string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "//Version";

                // The folder check only shows a warning. A missing file also shows a warning and
                // returns the list holding only the placeholder entry.
                if (!Directory.Exists(path))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Valrolor.DriveManager.Resources.UIStrings.DlgShowDirectoryNotFoundText, Valrolor.DriveManager.Resources.UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                string filePathToVersionConfigFiles = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "//Version" + filePath;
                if (!File.Exists(filePathToVersionConfigFiles))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Valrolor.DriveManager.Resources.UIStrings.DlgShowFileNotFoundText, Valrolor.DriveManager.Resources.UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return comboList;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(filePathToVersionConfigFiles);




                // Each RecordableObject element supplies an Id, a hexadecimal Index and Subindex,
                // and a DataType name.
                foreach (XmlElement RecordableObject in xmlDoc.SelectNodes("//RecordableObjects/RecordableObject"))
                {
                    string id = RecordableObject.GetAttribute("Id");
                    // Remove(0, 2) drops the first two characters, a prefix such as 0x, before hex
                    // parsing, so "0x1A" becomes 26. A value shorter than two characters makes
                    // Remove throw, and non-hex digits make uint.Parse throw.
                    uint index = uint.Parse(RecordableObject.GetAttribute("Index").Remove(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    // Subindex follows the same prefix rule and must fit in a ushort, 0 to 65535.
                    ushort subIndex = ushort.Parse(RecordableObject.GetAttribute("Subindex").Remove(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    string type = RecordableObject.GetAttribute("DataType");

                    // For an unrecognised type name the 0 stays in place. After the message box,
                    // the object is still created and can still be added to the list.
                    short typeValue = 0;
                    // converts the data type name into its CANopen data type code
                    if (type.Equals("INT16"))
                    {
                        typeValue = 3;
                    }
                    else if (type.Equals("UINT16"))
                    {
                        typeValue = 6;
                    }
                    else if (type.Equals("INT32"))
                    {
                        typeValue = 4;
                    }
                    else if (type.Equals("UINT32"))
                    {
                        typeValue = 7;
                    }
                    else if (type.Equals("FLOAT32"))
                    {
                        typeValue = 8;
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Valrolor.DriveManager.Resources.UIStrings.DlgShowTypeNotRecognizedOScopeText, Valrolor.DriveManager.Resources.UIStrings.DlgShowTypeNotRecognizedOScopeTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                    }


                    // create object corresponding to the RecordableObject
                    ODSubEntry objectToRecord = new ODSubEntry((int)index, (int)subIndex, typeValue)
                    {
                        ID = id
                    };

                    // searching index of the object in order to know if object is present or not
                    if (od.findObject((int)index, (int)subIndex) != null)
                    {
                        // Only objects that the connected motor's dictionary contains at this
                        // index and subindex are offered; the rest are skipped without notice.
                        ODComboEntry entry = new ODComboEntry(objectToRecord);
                        comboList.Add(entry);
                    }
                }
            }
            // Sorting uses AlphanumComparator on the display text, so digit runs compare by value
            // and "Speed 9" sorts before "Speed 10". The sorted items are copied into a new
            // collection.
            return new ObservableCollection<ODComboEntry>(comboList.OrderBy(n => n.displayText, new AlphanumComparator()));
        }


        /// <summary>
        /// This value indicates, the number of recorded channels.
        /// Each bit indicate a channel, if a bit is set to zero, the channel was not recorded. If a bit is set to 1, channel was recorded.
        /// </summary>
        /// <param name="mask">The hex mask</param>
        public void ResetDisplayChannels(ushort mask)
        {
            // Bits 10 to 13 of the mask (0x400, 0x800, 0x1000, 0x2000) map to channels 1 to 4.
            // Example: 0x1400 sets the bits for channels 1 and 3, so those become displayable and
            // displayed while channels 2 and 4 are cleared.
            if ((mask & 0x400) != 0)
            {
                // The chained assignment writes the displayed field first, bypassing the
                // Channel1IsDisplayed setter and its redraw, and then sets the CanBeDisplayed
                // property, which notifies.
                Channel1CanBeDisplayed = channel1IsDisplayed = true;
            }
            else
            {
                // trace empty, cannot by default be displayed
                Channel1CanBeDisplayed = channel1IsDisplayed = false;
            }


            if ((mask & 0x800) != 0)
            {
                Channel2CanBeDisplayed = channel2IsDisplayed = true;
            }
            else
            {
                // trace empty, cannot by default be displayed
                Channel2CanBeDisplayed = channel2IsDisplayed = false;
            }

            if ((mask & 0x1000) != 0)
            {
                Channel3CanBeDisplayed = channel3IsDisplayed = true;
            }
            else
            {
                // trace empty, cannot by default be displayed
                Channel3CanBeDisplayed = channel3IsDisplayed = false;
            }

            if ((mask & 0x2000) != 0)
            {
                Channel4CanBeDisplayed = channel4IsDisplayed = true;
            }
            else
            {
                // trace empty, cannot by default be displayed
                Channel4CanBeDisplayed = channel4IsDisplayed = false;
            }

            // The displayed fields were written directly, so their notifications are raised here
            // together, and this method triggers no chart update.
            OnPropertyChanged("Channel1IsDisplayed");
            OnPropertyChanged("Channel2IsDisplayed");
            OnPropertyChanged("Channel3IsDisplayed");
            OnPropertyChanged("Channel4IsDisplayed");
        }



        /// <summary>
        /// Re-create a Trace Collection containing all the traces that should be displayed after the Display Channel
        /// logic is applied
        /// </summary>
        public void CalculateTrace()
        {
            // A new collection is made on each call, so the collection VisibleTC returned before
            // is not modified.
            visibleTC = new TraceCollection();
            // Hidden channels keep their slot filled with emptyTrace, so the collection always
            // holds four traces in channel order. RecalculateTrace relies on that order to pick
            // each channel's multiplier by position.
            if (Channel1IsDisplayed)
            {
                // BackupTC is read by position, so it must already hold four traces, as
                // GetObjectList and CalculateTrace(tc) both ensure.
                visibleTC.Add(BackupTC[0]);
            }
            else
            {
                visibleTC.Add(emptyTrace);
            }
            if (Channel2IsDisplayed)
            {
                visibleTC.Add(BackupTC[1]);
            }
            else
            {
                visibleTC.Add(emptyTrace);
            }
            if (Channel3IsDisplayed)
            {
                visibleTC.Add(BackupTC[2]);
            }
            else
            {
                visibleTC.Add(emptyTrace);
            }
            if (Channel4IsDisplayed)
            {
                visibleTC.Add(BackupTC[3]);
            }
            else
            {
                visibleTC.Add(emptyTrace);
            }
            // The zoom cut and scaling are applied last and replace visibleTC again.
            RecalculateTrace();
        }

        /// <summary>
        /// Rebuilds the backup Trace Collection from the recorded traces of the channels that can be displayed,
        /// then recalculates the visible Trace Collection
        /// </summary>
        /// <param name="tc"></param>
        public void CalculateTrace(TraceCollection tc)
        {
            // index walks the packed input tc and advances only for channels flagged as
            // displayable, so tc must hold at least as many traces as there are set flags.
            int index = 0;

            // Example: with channels 1 and 3 displayable, tc[0] goes to slot 0 and tc[1] to slot
            // 2, while slots 1 and 3 get emptyTrace.
            BackupTC = new TraceCollection();

            if (channel1CanBeDisplayed)
            {
                BackupTC.Add(tc[index]);
                index++;
            }
            else
            {
                BackupTC.Add(emptyTrace);
            }

            if (channel2CanBeDisplayed)
            {
                BackupTC.Add(tc[index]);
                index++;
            }
            else
            {
                BackupTC.Add(emptyTrace);
            }

            if (channel3CanBeDisplayed)
            {
                BackupTC.Add(tc[index]);
                index++;
            }
            else
            {
                BackupTC.Add(emptyTrace);
            }

            if (channel4CanBeDisplayed)
            {
                BackupTC.Add(tc[index]);
                index++;
            }
            else
            {
                BackupTC.Add(emptyTrace);
            }

            // recalculate visible TC
            CalculateTrace();
        }

        public bool IsFitToScreen
        {
            get
            {
                return isFitToScreen;
            }
            set
            {
                // Manual zoom is disabled while fit-to-screen is on and enabled again when it is
                // turned off.
                GrpBoxManualZoomIsEnabled = !value;
                isFitToScreen = value;
                if (isFitToScreen)
                {
                    // Turning fit on saves the current four multipliers and turning it off
                    // restores them, so factors changed while fitting are discarded.
                    RecordAmplitudeScales();
                    // The header is assigned through its property, which raises the notification
                    // for GrpBoxManualZoomHeader.
                    GrpBoxManualZoomHeader = Valrolor.DriveManager.Resources.UIStrings.groupBoxAutomaticZoom;
                }
                else
                {
                    ResetAmplitudeScales();
                    GrpBoxManualZoomHeader = Valrolor.DriveManager.Resources.UIStrings.groupBoxManualZoom;
                }
                OnPropertyChanged("IsFitToScreen");
                // The chart is redrawn with VisibleTC as it stands, and restored multipliers are
                // multiplied into samples only when RecalculateTrace next runs.
                updateChart(VisibleTC);
            }
        }

        public string GrpBoxManualZoomHeader
        {
            get
            {
                return grpBoxManualZoomHeader;
            }
            set
            {
                grpBoxManualZoomHeader = value;
                OnPropertyChanged("GrpBoxManualZoomHeader");
            }
        }

        public bool GrpBoxManualZoomIsEnabled
        {
            get
            {
                return grpBoxManualZoomIsEnabled;
            }
            set
            {
                grpBoxManualZoomIsEnabled = value;
                OnPropertyChanged("GrpBoxManualZoomIsEnabled");
            }
        }

        public uint RecordingTime
        {
            get
            {
                return recordingTime;
            }
            // Setting the recording time does not change the current end point and does not
            // notify; it only bounds later ZoomEndPoint assignments.
            set
            {
                recordingTime = value;
            }
        }

        /// <summary>
        /// Stores the current amplitude multiplier factors
        /// </summary>
        private void RecordAmplitudeScales()
        {
            // Slots 0 to 3 of AmplitudeScalesRec hold channels 1 to 4.
            AmplitudeScalesRec[0] = ch1AmplitudeMultiplierFactor;
            AmplitudeScalesRec[1] = ch2AmplitudeMultiplierFactor;
            AmplitudeScalesRec[2] = ch3AmplitudeMultiplierFactor;
            AmplitudeScalesRec[3] = ch4AmplitudeMultiplierFactor;
        }

        /// <summary>
        /// Restores the stored amplitude multiplier factors
        /// </summary>
        private void ResetAmplitudeScales()
        {
            // The fields are written directly, skipping the multiplier setters and their redraws,
            // and the four notifications let bound controls show the restored values.
            ch1AmplitudeMultiplierFactor = AmplitudeScalesRec[0];
            ch2AmplitudeMultiplierFactor = AmplitudeScalesRec[1];
            ch3AmplitudeMultiplierFactor = AmplitudeScalesRec[2];
            ch4AmplitudeMultiplierFactor = AmplitudeScalesRec[3];
            OnPropertyChanged("Ch1AmplitudeMultiplierFactor");
            OnPropertyChanged("Ch2AmplitudeMultiplierFactor");
            OnPropertyChanged("Ch3AmplitudeMultiplierFactor");
            OnPropertyChanged("Ch4AmplitudeMultiplierFactor");
        }

        /// <summary>
        /// Recalculate the trace based on the user defined zoom start point and end point
        /// </summary>
        private void RecalculateTrace()
        {
            // channelIndex counts traces in order, so the switch below applies the channel 1 to 4
            // multipliers to slots 0 to 3.
            int channelIndex = 0;
            TraceCollection newTC = new TraceCollection();
            // All minima and maxima restart from their limit values on every pass, so they
            // describe only the samples inside the current window.
            HighestMaxValue = Double.MinValue;
            LowestMinValue = Double.MaxValue;
            MaxValueArray[0] = MaxValueArray[1] = MaxValueArray[2] = MaxValueArray[3] = Double.MinValue;
            MinValueArray[0] = MinValueArray[1] = MinValueArray[2] = MinValueArray[3] = Double.MaxValue;



            // The input is the current visibleTC, as rebuilt from BackupTC by CalculateTrace, and
            // the result replaces it at the end.
            foreach (OTrace t in visibleTC)
            {
                // Every trace gets a fresh OTrace, so neither the traces held in BackupTC nor the
                // shared emptyTrace are modified or renamed here.
                OTrace trace = new OTrace();

                trace.Name = t.Name;


                double tmpTime = 0;
                double tmpValue = 0;
                for (int v = 0; v < t.values.Count; v++)
                {
                    // Both zoom bounds are inclusive and compared as float. With start 100 and end
                    // 200, samples at 100 and 200 are kept and one at 200.5 is dropped.
                    tmpTime = t.time[v];
                    // only values between the zoom bounds are copied
                    if ((tmpTime >= (float)zoomStartPoint) && (tmpTime <= (float)zoomEndPoint))
                    {

                        switch (channelIndex)
                        {
                            case 0:
                                // Example: samples 2, -4 and 3 with factor 0.5 become 1, -2 and
                                // 1.5, which leaves MaxValueArray[0] at 1.5 and MinValueArray[0]
                                // at -2. The overall extremes take these values unless another
                                // channel goes further.
                                tmpValue = t.values[v] * Ch1AmplitudeMultiplierFactor;

                                // used only for calculating min and max values were possible without calculating 
                                // the chart axis
                                if (tmpValue > MaxValueArray[0])
                                {
                                    MaxValueArray[0] = tmpValue;
                                }
                                if (tmpValue < MinValueArray[0])
                                {
                                    MinValueArray[0] = tmpValue;
                                }
                                // The overall extremes are updated from the channel extremes after
                                // each sample, so after the loop they span all channels in the
                                // window.
                                if (MaxValueArray[0] > HighestMaxValue)
                                {
                                    HighestMaxValue = MaxValueArray[0];
                                }
                                if (MinValueArray[0] < LowestMinValue)
                                {
                                    LowestMinValue = MinValueArray[0];
                                }

                                break;
                            case 1:
                                tmpValue = t.values[v] * Ch2AmplitudeMultiplierFactor;

                                if (tmpValue > MaxValueArray[1])
                                {
                                    MaxValueArray[1] = tmpValue;
                                }
                                if (tmpValue < MinValueArray[1])
                                {
                                    MinValueArray[1] = tmpValue;
                                }
                                if (MaxValueArray[1] > HighestMaxValue)
                                {
                                    HighestMaxValue = MaxValueArray[1];
                                }
                                if (MinValueArray[1] < LowestMinValue)
                                {
                                    LowestMinValue = MinValueArray[1];
                                }

                                break;
                            case 2:
                                tmpValue = t.values[v] * Ch3AmplitudeMultiplierFactor;

                                if (tmpValue > MaxValueArray[2])
                                {
                                    MaxValueArray[2] = tmpValue;
                                }
                                if (tmpValue < MinValueArray[2])
                                {
                                    MinValueArray[2] = tmpValue;
                                }
                                if (MaxValueArray[2] > HighestMaxValue)
                                {
                                    HighestMaxValue = MaxValueArray[2];
                                }
                                if (MinValueArray[2] < LowestMinValue)
                                {
                                    LowestMinValue = MinValueArray[2];
                                }

                                break;
                            case 3:
                                tmpValue = t.values[v] * Ch4AmplitudeMultiplierFactor;

                                if (tmpValue > MaxValueArray[3])
                                {
                                    MaxValueArray[3] = tmpValue;
                                }
                                if (tmpValue < MinValueArray[3])
                                {
                                    MinValueArray[3] = tmpValue;
                                }
                                if (MaxValueArray[3] > HighestMaxValue)
                                {
                                    HighestMaxValue = MaxValueArray[3];
                                }
                                if (MinValueArray[3] < LowestMinValue)
                                {
                                    LowestMinValue = MinValueArray[3];
                                }

                                break;
                        }

                        // Time stays unscaled; only the value is multiplied.
                        trace.time.Add(tmpTime);
                        trace.values.Add(tmpValue);
                    }
                }
                // channelIndex advances for empty traces too, which keeps it aligned with the slot
                // number.
                channelIndex++;

                // Every input trace yields one output trace, so the four slots are kept.
                newTC.Add(trace);
            }

            // replace the visible TC with the newly calculated one 
            visibleTC = newTC;
        }

        /// <summary>
        /// Was used for implementaion of New OScope. Not used anymore
        /// </summary>
        private void RecalculateTraceForFit()
        {
            // Maps each channel's own range linearly onto the overall range. It uses the minima
            // and maxima left by the previous RecalculateTrace pass and the same zoom window.
            int channelIndex = 0;
            TraceCollection newTC = new TraceCollection();

            foreach (OTrace t in visibleTC)
            {
                OTrace trace = emptyTrace;

                // case when the trace is empty
                // no time and values to copy
                if (t.values.Count != 0)
                {
                    trace = new OTrace();
                }

                trace.Name = t.Name;


                double tmpTime = 0;
                double tmpValue = 0;
                double coefficient = 0;
                double offset = 0;
                for (int v = 0; v < t.values.Count; v++)
                {
                    tmpTime = t.time[v];
                    // only values between the zoom bounds are copied
                    if ((tmpTime >= (float)zoomStartPoint) && (tmpTime <= (float)zoomEndPoint))
                    {
                        // A flat channel, whose max equals its min, cannot be stretched, so it
                        // keeps its scale and is shifted by half the overall span.
                        if (MaxValueArray[channelIndex] - MinValueArray[channelIndex] == 0)
                        {
                            coefficient = 1;
                            offset = (HighestMaxValue - LowestMinValue) / 2.0;
                        }
                        else
                        {
                            // Example: for channel range 0 to 10 and overall range -5 to 15, the
                            // coefficient is 20 / 10 = 2 and the offset is 15 - 10 * 2 = -5, so 0
                            // maps to -5 and 10 maps to 15.
                            coefficient = (HighestMaxValue - LowestMinValue) / (MaxValueArray[channelIndex] - MinValueArray[channelIndex]);
                            offset = HighestMaxValue - (MaxValueArray[channelIndex] * coefficient);
                        }
                        // Unlike RecalculateTrace, this method does not apply the per-channel
                        // amplitude multipliers.
                        tmpValue = t.values[v] * coefficient + offset;

                        trace.time.Add(tmpTime);
                        trace.values.Add(tmpValue);
                    }
                }
                channelIndex++;

                newTC.Add(trace);
            }

            // replace the visible TC with the newly calculated one 
            visibleTC = newTC;
        }



        /// <summary>
        /// Non-numeric string sorter implementation for sorting the recordable items
        /// </summary>
        private class AlphanumComparator : IComparer<Object>
        {
            private enum ChunkType { Alphanumeric, Numeric };

            /// <summary>
            /// Compares a character against the first character of the chunk being built. It
            /// belongs to the chunk when both are digits or both are non-digits.
            /// </summary>
            private bool InChunk(char ch, char otherCh)
            {
                ChunkType type = ChunkType.Alphanumeric;

                if (char.IsDigit(otherCh))
                {
                    type = ChunkType.Numeric;
                }

                if ((type == ChunkType.Alphanumeric && char.IsDigit(ch))
                    || (type == ChunkType.Numeric && !char.IsDigit(ch)))
                {
                    return false;
                }

                return true;
            }
            public int Compare(object x, object y)
            {
                // Anything that is not a string, null included, compares equal to everything.
                string s1 = x as string;
                string s2 = y as string;
                if (s1 == null || s2 == null)
                {
                    return 0;
                }

                int thisMarker = 0;
                int thatMarker = 0, thatNumericChunk = 0;

                // Both strings are split into alternating runs of digits and non-digits, and runs
                // at the same position are compared until one pair differs.
                while ((thisMarker < s1.Length) || (thatMarker < s2.Length))
                {
                    // When one string runs out first while all earlier runs were equal, it sorts
                    // first, so "Axis" comes before "Axis2".
                    if (thisMarker >= s1.Length)
                    {
                        return -1;
                    }
                    else if (thatMarker >= s2.Length)
                    {
                        return 1;
                    }
                    char thisCh = s1[thisMarker];
                    char thatCh = s2[thatMarker];

                    StringBuilder thisChunk = new StringBuilder();
                    StringBuilder thatChunk = new StringBuilder();

                    // The first character always starts the chunk, and following characters join
                    // while they are of the same kind, so "ab12c" yields the chunks ab, 12 and c.
                    while ((thisMarker < s1.Length) && (thisChunk.Length == 0 || InChunk(thisCh, thisChunk[0])))
                    {
                        thisChunk.Append(thisCh);
                        thisMarker++;

                        if (thisMarker < s1.Length)
                        {
                            thisCh = s1[thisMarker];
                        }
                    }

                    // The other string is split the same way.
                    while ((thatMarker < s2.Length) && (thatChunk.Length == 0 || InChunk(thatCh, thatChunk[0])))
                    {
                        thatChunk.Append(thatCh);
                        thatMarker++;

                        if (thatMarker < s2.Length)
                        {
                            thatCh = s2[thatMarker];
                        }
                    }

                    int result = 0;
                    // If both chunks contain numeric characters, sort them numerically
                    if (char.IsDigit(thisChunk[0]) && char.IsDigit(thatChunk[0]))
                    {
                        // Two digit runs compare by numeric value, so "Item9" sorts before
                        // "Item10" and runs such as 007 and 7 compare equal. A digit run beyond
                        // the Int32 range makes Convert.ToInt32 throw an OverflowException.
                        int thisNumericChunk = Convert.ToInt32(thisChunk.ToString());
                        thatNumericChunk = Convert.ToInt32(thatChunk.ToString());

                        if (thisNumericChunk < thatNumericChunk)
                        {
                            result = -1;
                        }

                        if (thisNumericChunk > thatNumericChunk)
                        {
                            result = 1;
                        }
                    }
                    else
                    {
                        // Any other pair of runs compares as text with String.CompareTo, which
                        // uses the current culture.
                        result = thisChunk.ToString().CompareTo(thatChunk.ToString());
                    }

                    // The first unequal pair of runs decides the order, and equal runs move on to
                    // the next pair.
                    if (result != 0)
                    {
                        return result;
                    }
                }

                return 0;
            }
        }
    }
}
