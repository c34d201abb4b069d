/*
 * Builds the list of objects a user can pick for up to four oscilloscope channels, and turns the
 * traces recorded for those channels into the traces the chart draws. GetObjectList resets
 * BackupTC to four empty slots. CalculateTrace(tc) then places incoming traces into the slots
 * whose channels the last ResetDisplayChannels mask enabled. CalculateTrace() copies the displayed
 * slots into visibleTC and lets RecalculateTrace cut them to the zoom window, scale them per
 * channel and record their extremes. Turning IsFitToScreen on stretches each channel onto the
 * shared extreme range; turning it off restores the saved multipliers and rebuilds from BackupTC,
 * while updateChart hands VisibleTC to the chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valrolor.IO.CANopen;
using System.Xml;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Reflection;

namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    /// <summary>
    /// View model whose channel slots are addressed 0..3 for channels 1..4; each trace collection
    /// it builds holds one trace per slot, with emptyTrace filling slots that have no data.
    /// </summary>
    public class OscilloscopeManager : AbstractViewModel
    {

        #region Variables

        /// <summary>
        /// Slot i holds the raw trace of channel i+1, or the shared emptyTrace. It is written by
        /// GetObjectList and CalculateTrace(tc), and CalculateTrace() reads all four slots from it.
        /// </summary>
        private Utilities.TraceCollection BackupTC; //traces that the drive returns (are always displayed)
        private DrawChartDelegate updateChart; //reference to chart manager
        /// <summary>
        /// Derived from BackupTC by CalculateTrace() and replaced as a whole by RecalculateTrace
        /// and RecalculateTraceForFit, so its contents are already zoom-filtered and scaled (or
        /// fitted); the code reassigns it rather than editing it in place.
        /// </summary>
        private Utilities.TraceCollection visibleTC; //traces that are displayed ==> don't touch
        private string filePath;
        private ObjectDictionary od;
        /// <summary>
        /// HighestMaxValue keeps its double.MinValue sentinel when the last RecalculateTrace kept
        /// no sample inside the zoom window, so 0 is reported instead of that extreme; LowValue
        /// does the same with the double.MaxValue sentinel.
        /// </summary>
        public double HighValue { // needed to automatically scale objects in the chart
            get{if(HighestMaxValue == double.MinValue){return 0;} else{ return HighestMaxValue;}}
        }
        public double LowValue { // needed to automatically scale objects in the chart
            get { if (LowestMinValue == double.MaxValue) { return 0; } else { return LowestMinValue; } }
        }
        public ODComboEntry EmptyItem // needed for displaying empty items in chart (cause chart needs at least 2 Objects)
        {
            get { return emptyItem; }
        }

        public Utilities.TraceCollection VisibleTC //traces that are displayed
        {
            get
            {
                return visibleTC;
            }
        }

        //returns all recordable Object as ODComboEntry (used in UI Combobox)
        public ObservableCollection<ODComboEntry> GetObjectList()
        {
            // Rebuilds the selectable list and, as a side effect, resets BackupTC and visibleTC to
            // four empty slots, so traces shown before are dropped until CalculateTrace(tc) runs
            // again. Advanced mode lists dictionary entries; otherwise the list comes from the XML
            // file named by filePath.
            ObservableCollection<ODComboEntry> list = new ObservableCollection<ODComboEntry>();
            // The empty item gets its label text here so it takes part in the alphanumeric sort at
            // the end like any other entry.
            emptyItem.displayText = Resources.UIStrings.labelSelectItemOScope;//"Select Item to Display";
            list.Add(emptyItem);
            // all Objects that might be displayed are initially declared empty
            BackupTC = new Utilities.TraceCollection();
            // All four slots refer to the same emptyTrace instance; CalculateTrace() indexes
            // BackupTC[0] to BackupTC[3], so it needs all four slots present.
            BackupTC.Add(emptyTrace);
            BackupTC.Add(emptyTrace);
            BackupTC.Add(emptyTrace);
            BackupTC.Add(emptyTrace);
            // visibleTC and BackupTC are the same collection object until CalculateTrace() builds
            // a new visibleTC.
            visibleTC = BackupTC; // null is here causing problems by using chart --> therefore at least 1 empty element in each trace is needed
            if (IsAdvancedMode)
            {
                //advanced List of ODEntries
                foreach (ODEntry node in od.GetObjectList())
                {
                    // An entry with sub-entries contributes only its sub-entries, not itself; an
                    // entry without them is listed directly.
                    if (node.hasSubEntries())
                    {
                        foreach (ODSubEntry subnode in node.subNodes)
                        {
                            ODComboEntry entry = new ODComboEntry(subnode);
                            list.Add(entry);
                        }
                    }
                    else
                    {
                        ODComboEntry entry = new ODComboEntry(node);
                        list.Add(entry);
                    }
                }
            }
            else //use OscilloscopeListEntries.xml
            {
                //get Path
                string xmlPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "//Version";
                
                // show the user an error message if the directory or the file is missing via the MessageBox
                if (!Directory.Exists(xmlPath))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Resources.UIStrings.DlgShowDirectoryNotFoundText, Resources.UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // Both early returns give back a list holding only the empty item, and
                    // BackupTC has already been reset to empty slots by then.
                    return list;
                }
                // filePath is appended to the directory path with no separator added between them,
                // so it must carry its own leading separator.
                if (!File.Exists(xmlPath + filePath))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Resources.UIStrings.DlgShowFileNotFoundText, Resources.UIStrings.DlgShowErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return list;
                }
                XmlDocument xmlDoc = new XmlDocument();
                // XmlDocument.Load throws an XmlException for malformed XML, which propagates to
                // the caller of GetObjectList.
                xmlDoc.Load(xmlPath + filePath);
                // get all tags named RecObj
                foreach (XmlElement pair in xmlDoc.SelectNodes("//RecordableObjects/RecordableObject"))
                {
                    // get Attributes
                    String id = pair.GetAttribute("Id");
                    // The first two characters of Index and Subindex are dropped as a prefix and
                    // the rest is parsed as hexadecimal, e.g. "0x1A" gives 26. A missing attribute
                    // yields an empty string, on which Remove throws; non-hex digits make Parse
                    // throw.
                    UInt32 Index = UInt32.Parse(pair.GetAttribute("Index").Remove(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    UInt16 Subindex = UInt16.Parse(pair.GetAttribute("Subindex").Remove(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    String dataType = pair.GetAttribute("DataType");

                    //Create new ODSubentry with defined DataType
                    Int16 Datatryp = 0;
                    // Each supported type name maps to a fixed numeric code passed to the
                    // ODSubEntry constructor. The comparison is case-sensitive; an unrecognised
                    // name shows a message box, leaves the code at 0, and the entry is still
                    // built.
                    if (dataType.Equals("INT16"))
                    {
                        Datatryp = 3;
                    }
                    else if (dataType.Equals("UINT16"))
                    {
                        Datatryp = 6;
                    }
                    else if (dataType.Equals("INT32"))
                    {
                        Datatryp = 4;
                    }
                    else if (dataType.Equals("UINT32"))
                    {
                        Datatryp = 7;
                    }
                    else if (dataType.Equals("FLOAT32"))
                    {
                        Datatryp = 8;
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Resources.UIStrings.DlgShowTypeNotRecognizedOScopeText, Resources.UIStrings.DlgShowTypeNotRecognizedOScopeTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    ODSubEntry temp = new ODSubEntry((int)Index, (int)Subindex, Datatryp);
                    ((ODEntry)temp).ID = id;


                    // An XML entry whose index/subindex pair is not found in od is skipped with no
                    // message. The combo entry is built from the sub-entry defined by the XML, not
                    // from the object findObject returns.
                    if (od.findObject((int)Index, (int)Subindex) != null) // needed to distinguish between Ch4.1 and Ch4.2
                    {
                        ODComboEntry entry = new ODComboEntry(temp);
                        list.Add(entry);
                    }
                    
                }
            }
            // OrderBy sorts by displayText with AlphanumComparator, so "Ch9" comes before "Ch10",
            // and it keeps the original order of equal keys. A new ObservableCollection is
            // returned rather than the list filled above.
            return new ObservableCollection<ODComboEntry>(list.OrderBy(n => n.displayText, new AlphanumComparator())); // sorted ObservableCollection in ascending order
        }

        //stored values for switching between automatic and manual zoom
        private float[] AmplitudeScalesRec = new float[4]; // recorded Amplitude to switch between manual and automatic Zoom

        //used for Offset calculation
        private double[] MaxValueArray = new double[] { double.MinValue, double.MinValue, double.MinValue, double.MinValue };
        /// <summary>
        /// Max and min arrays start at opposite extremes so the first sample of a channel always
        /// replaces them; RecalculateTrace resets them to these sentinels on each run, and a
        /// channel with no sample in the zoom window keeps them.
        /// </summary>
        private double[] MinValueArray = new double[] { double.MaxValue, double.MaxValue, double.MaxValue, double.MaxValue };
        /// <summary>
        /// Maximum and minimum over all four channels' scaled samples; RecalculateTraceForFit maps
        /// every channel onto this range.
        /// </summary>
        private double HighestMaxValue = double.MinValue;
        private double LowestMinValue = double.MaxValue;

        //empty trace, returned if no object is displayed
        private Utilities.OTrace emptyTrace = new Utilities.OTrace();

        //needed for combobox (one empty item must be set)
        private ODComboEntry emptyItem = new ODComboEntry(null);

        //amplitude calculation
        private float ch1AmplitudeMultiplierFactor = 1;
        private float ch2AmplitudeMultiplierFactor = 1;
        private float ch3AmplitudeMultiplierFactor = 1;
        private float ch4AmplitudeMultiplierFactor = 1;
        /// <summary>
        /// Scale enums and multiplier fields are kept in step only through the ChNAmplitudeScale
        /// setters; setting a ChNAmplitudeMultiplierFactor directly leaves the enum unchanged.
        /// </summary>
        private AmplitudeEnum ch1AmplitudeScale = AmplitudeEnum.A_1_V;
        private AmplitudeEnum ch2AmplitudeScale = AmplitudeEnum.A_1_V;
        private AmplitudeEnum ch3AmplitudeScale = AmplitudeEnum.A_1_V;
        private AmplitudeEnum ch4AmplitudeScale = AmplitudeEnum.A_1_V;

        //lables
        private string grpBoxManualZoomHeader = Resources.UIStrings.groupBoxManualZoom;//"Manual Zoom";
        private bool grpBoxManualZoomIsEnabled = true;
        #endregion

        #region Constructors
        //new constructor without needed path for advanced mode
        public OscilloscopeManager(ObjectDictionary od)
        {
            // A no-op delegate, so each updateChart.Invoke below works without a chart. filePath
            // stays null here; it is read only in the non-advanced branch of GetObjectList.
            this.updateChart = delegate { };
            //sets the used dictionary
            this.od = od;

        }

        //old constructor with needed path for basic mode
        public OscilloscopeManager(ObjectDictionary od, string filePath, DrawChartDelegate updateChart)
        {
            this.filePath = filePath;
            this.updateChart = updateChart;
            //sets the used dictionary
            this.od = od;

        }
        #endregion
        #region Methods

        //must always be called if Objects that should be displayed in a graph changed
        //used for Cylik cnt
        public void CalculateTrace()
        {
            // Needs BackupTC to hold four slots, as set by GetObjectList or CalculateTrace(tc).
            // Hidden channels get emptyTrace so slot positions stay aligned with channel numbers,
            // which RecalculateTrace relies on when it picks the multiplier by position. This
            // method does not redraw; callers that need the chart updated invoke updateChart
            // themselves, as IsFitToScreen does.
            visibleTC = new Utilities.TraceCollection();
            if (Channel1IsDisplayed) { visibleTC.Add(BackupTC[0]); }else{ visibleTC.Add(emptyTrace); }

            if (Channel2IsDisplayed) { visibleTC.Add(BackupTC[1]); }else{ visibleTC.Add(emptyTrace); }

            if (Channel3IsDisplayed) { visibleTC.Add(BackupTC[2]); }else{ visibleTC.Add(emptyTrace); }

            if (Channel4IsDisplayed) { visibleTC.Add(BackupTC[3]); }else{ visibleTC.Add(emptyTrace); }
            // RecalculateTrace replaces visibleTC and reads raw values from it, so it must run
            // right after the four slots are collected here.
            RecalculateTrace();
        }

        //used for other cnts
        public void CalculateTrace(Utilities.TraceCollection tc)
        {
            // tc is packed: it holds traces only for channels that can be displayed, in channel
            // order, and i walks through it. Example: with channels 1 and 3 enabled, tc[0] goes to
            // slot 0 and tc[1] to slot 2, while slots 1 and 3 get emptyTrace. tc must contain at
            // least as many traces as there are enabled channels.
            int i = 0;
            BackupTC = new Utilities.TraceCollection();
            if (channel1CanBeDisplayed)
            {
                BackupTC.Add(tc[i]);
                i++;
            }
            else
            {
                BackupTC.Add(emptyTrace);
            }

            if (channel2CanBeDisplayed)
            {
                BackupTC.Add(tc[i]);
                i++;
            }
            else
            {
                BackupTC.Add(emptyTrace);
            }

            if (channel3CanBeDisplayed)
            {
                BackupTC.Add(tc[i]);
                i++;
            }
            else
            {
                BackupTC.Add(emptyTrace);
            }

            if (channel4CanBeDisplayed)
            {
                BackupTC.Add(tc[i]);
                i++;
            }
            else
            {
                BackupTC.Add(emptyTrace);
            }
            // Derives visibleTC from the new backup at once, applying the current display flags,
            // zoom window and multipliers.
            CalculateTrace();
        }
        #endregion

        #region IsFitToScreen
        private bool isFitToScreen = false;
        public bool IsFitToScreen
        {
            get
            {
                return isFitToScreen;
            }
            set
            {
                GrpBoxManualZoomIsEnabled = !value; // if fit to screen is enabled, the zoom group box will be disabled
                isFitToScreen = value;
                // On enable, the manual multipliers are saved first, and RecalculateTraceForFit
                // then works on the current visibleTC and the extremes of the last
                // RecalculateTrace, so it fits already zoomed and scaled data. On disable, the
                // saved multipliers are restored before CalculateTrace rebuilds the traces from
                // BackupTC with them.
                if (isFitToScreen)//fit to screen
                {
                    RecordAmplitudeScales();
                    GrpBoxManualZoomHeader = Resources.UIStrings.groupBoxAutomaticZoom;//"Automatic Zoom";
                    RecalculateTraceForFit();
                }
                else
                {                    
                    ResetAmplitudeScales();
                    GrpBoxManualZoomHeader = Resources.UIStrings.groupBoxManualZoom;//"Manual Zoom";
                    CalculateTrace();
                }
                OnPropertyChanged("IsFitToScreen");
                // The chart is redrawn after either branch, with the collection just rebuilt.
                updateChart.Invoke(VisibleTC); // does send the values to the chart, to display all drawings correctly
            }
        }

        public string GrpBoxManualZoomHeader
        {
            set
            {
                grpBoxManualZoomHeader = value;
                OnPropertyChanged("GrpBoxManualZoomHeader");
            }
            get
            {
                return grpBoxManualZoomHeader;
            }
        }
        public bool GrpBoxManualZoomIsEnabled
        {
            set
            {
                grpBoxManualZoomIsEnabled = value;
                OnPropertyChanged("GrpBoxManualZoomIsEnabled");
            } 
            get
            {
                return grpBoxManualZoomIsEnabled;
            }
        }
        #endregion

        // recalculates the Traces the way they were initiated
        private void RecalculateTrace()
        {
            // Builds a new visibleTC from the current one, so it expects CalculateTrace() to have
            // just filled visibleTC with raw traces; running it twice on the same data would apply
            // the multipliers twice.
            int index = 0; // index that represents the current drawable
            Utilities.TraceCollection tempTC = new Utilities.TraceCollection(); // for saving the recalculated Traces
            HighestMaxValue = double.MinValue; // used for Offset calculation
            LowestMinValue = double.MaxValue; // used for Offset calculation
            // Resetting all extremes on each run means they describe only the samples kept in this
            // run, which RecalculateTraceForFit and HighValue/LowValue read afterwards.
            MaxValueArray[0] = MaxValueArray[1] = MaxValueArray[2] = MaxValueArray[3] = double.MinValue; // used for Offset calculation
            MinValueArray[0] = MinValueArray[1] = MinValueArray[2] = MinValueArray[3] = double.MaxValue; // used for Offset calculation
            Utilities.OTrace tempTrace = emptyTrace; // for saving the recalculated Trace
            // index counts traces, so trace k uses channel k+1's multiplier and extreme slots;
            // this is why hidden channels still occupy their slot.
            foreach (Utilities.OTrace trace in visibleTC)
            {
                tempTrace = new Utilities.OTrace();
                if (trace.values.Count != 0)
                {
                    tempTrace = new Utilities.OTrace();
                }
                    tempTrace.Name = trace.Name;
                double tempX = 0;   // for temporary time value saveing
                double tempY = 0;   // for temporary amplitude value saveing
                
                // time and values are read in parallel by i, so each trace needs at least as many
                // time entries as values.
                for (int i = 0; i < trace.values.Count; i++)
                {
                    tempX = trace.time[i]; // get the time of the current index
                    // The window is inclusive at both ends. Example: bounds 10..20 keep samples at
                    // times 10, 15 and 20 and drop one at 21.
                    if ((tempX >= zoomStartPoint) && (tempX <= zoomEndPoint)) // only those values will be shown which are between the set boundaries (by the user)
                    {
                        // recalculation of the different amplitude scales
                        //get offset values in relation to the current amplitude
                        switch (index)
                        {
                            // Example: with multiplier 0.5, raw values 2 and -4 become 1 and -2;
                            // the channel's max becomes 1, its min -2, and the global extremes
                            // widen to include them.
                            case 0:
                                tempY = trace.values[i] * Ch1AmplitudeMultiplierFactor;
                                if (tempY > MaxValueArray[0])
                                {
                                    MaxValueArray[0] = tempY;
                                }
                                if (tempY < MinValueArray[0])
                                {
                                    MinValueArray[0] = tempY;
                                }
                                if (MaxValueArray[0] > HighestMaxValue)
                                {
                                    HighestMaxValue = MaxValueArray[0];
                                }
                                if (MinValueArray[0] < LowestMinValue)
                                {
                                    LowestMinValue = MinValueArray[0];
                                }
                                break;
                            case 1:// CH2
                                tempY = trace.values[i] * Ch2AmplitudeMultiplierFactor;
                                if (tempY > MaxValueArray[1])
                                {
                                    MaxValueArray[1] = tempY;
                                }
                                if (tempY < MinValueArray[1])
                                {
                                    MinValueArray[1] = tempY;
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
                            case 2: //CH3
                                tempY = trace.values[i] * Ch3AmplitudeMultiplierFactor;
                                if (tempY > MaxValueArray[2])
                                {
                                    MaxValueArray[2] = tempY;
                                }
                                if (tempY < MinValueArray[2])
                                {
                                    MinValueArray[2] = tempY;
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
                            case 3: // CH4
                                tempY = trace.values[i] * Ch4AmplitudeMultiplierFactor;
                                if (tempY > MaxValueArray[3])
                                {
                                    MaxValueArray[3] = tempY;
                                }
                                if (tempY < MinValueArray[3])
                                {
                                    MinValueArray[3] = tempY;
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
                    // add the chanculated values to the trace
                    tempTrace.time.Add(tempX);
                    // Only samples inside the window are copied, so the new trace may be shorter
                    // than its source, or empty.
                    tempTrace.values.Add(tempY);

                    }
                }
                // Advanced for every trace, including empty ones, so the channel position stays
                // aligned.
                index++;
                tempTC.Add(tempTrace);// add the recalculated traces to the VisibleTrace Collection
            }
            visibleTC = tempTC;
        }

        //used to automatically recalculate (manipulate) the Amplitude that the service already returned ==> fit the respective objects to the screen
        private void RecalculateTraceForFit()
        {
            // Maps each channel's own range [MinValueArray, MaxValueArray] linearly onto the
            // global range [LowestMinValue, HighestMaxValue], so each visible channel spans the
            // same height. It uses the extremes from the preceding RecalculateTrace and expects
            // visibleTC to hold that method's output, whose values those extremes describe.
            int index = 0; // index/ represents the current drawing
            Utilities.TraceCollection tempTC = new Utilities.TraceCollection(); // used for saving the new recalculated trace
            foreach (Utilities.OTrace trace in visibleTC)
            {
                // An empty source trace is answered with the shared emptyTrace instead of a new
                // trace.
                Utilities.OTrace tempTrace = emptyTrace;
                if (trace.values.Count != 0)
                {
                    tempTrace = new Utilities.OTrace();
                }
                tempTrace.Name = trace.Name;
                double tempX = 0; // used for saving the current time value
                double tempY = 0; // used for saving the current amplitude value
                double fitMultiplier = 0; // the calculated multiplier
                double offset = 0; // the calculated offset
                for (int i = 0; i < trace.values.Count; i++)
                {
                    tempX = trace.time[i]; // save the current time value
                    if ((tempX >= zoomStartPoint) && (tempX <= zoomEndPoint)) // if the current time is in the set boundaries (of the user)
                    {
                        // get the multiplier
                        if ((MaxValueArray[index] - MinValueArray[index]) == 0)// ==> shouldn't happen except if trace has only one value
                        {
                            // A flat channel (max equals min) cannot be stretched, so it keeps its
                            // values and is shifted by half the global range. Example: global
                            // range -2..10 and a constant 3 give 3 + 6 = 9.
                            fitMultiplier = 1;
                            offset = (HighestMaxValue - LowestMinValue) / 2;
                        }
                        else
                        {
                            // Example: global range -2..10 and channel range 0..4 give multiplier
                            // 12 / 4 = 3 and offset 10 - 4 * 3 = -2, so 0 maps to -2 and 4 maps to
                            // 10.
                            fitMultiplier = (HighestMaxValue - LowestMinValue) / (MaxValueArray[index] - MinValueArray[index]);
                            offset = HighestMaxValue - (MaxValueArray[index] * fitMultiplier);
                           
                        }
                        // get the y value
                        tempY = trace.values[i] * fitMultiplier + offset;

                        // save the values in the temporary trace
                        tempTrace.time.Add(tempX);
                        tempTrace.values.Add(tempY);

                    }
                }
                index++;
                // save the temporary trace to the visibleTC (rewritten visibleTC)
                tempTC.Add(tempTrace);
            }
            visibleTC = tempTC;
        }
        #region Channels can be displayed

        /// <summary>
        /// Set from the drive mask in ResetDisplayChannels; CalculateTrace(tc) uses them to decide
        /// which slots take a trace from its packed input.
        /// </summary>
        private bool channel1CanBeDisplayed = false;
        private bool channel2CanBeDisplayed = false;
        private bool channel3CanBeDisplayed = false;
        private bool channel4CanBeDisplayed = false;

        public bool Channel1CanBeDisplayed
        {
            set
            {
                channel1CanBeDisplayed = value;
                OnPropertyChanged("Channel1CanBeDisplayed");
            }
            get
            {
                return channel1CanBeDisplayed;
            }
        }
        public bool Channel2CanBeDisplayed
        {
            set
            {
                channel2CanBeDisplayed = value;
                OnPropertyChanged("Channel2CanBeDisplayed");
            }
            get
            {
                return channel2CanBeDisplayed;
            }
        }
        public bool Channel3CanBeDisplayed
        {
            set
            {
                channel3CanBeDisplayed = value;
                OnPropertyChanged("Channel3CanBeDisplayed");
            }
            get
            {
                return channel3CanBeDisplayed;
            }
        }
        public bool Channel4CanBeDisplayed
        {
            set
            {
                channel4CanBeDisplayed = value;
                OnPropertyChanged("Channel4CanBeDisplayed");
            }
            get
            {
                return channel4CanBeDisplayed;
            }
        }
        #endregion

        #region Channels Displayed
        /// <summary>
        /// User choice per channel; CalculateTrace() reads these to decide whether a slot shows its
        /// backup trace or emptyTrace.
        /// </summary>
        private bool channel1IsDisplayed = false;
        private bool channel2IsDisplayed = false;
        private bool channel3IsDisplayed = false;
        private bool channel4IsDisplayed = false;
        public bool Channel1IsDisplayed
        {
            set
            {
                channel1IsDisplayed = value;
                OnPropertyChanged("Channel1IsDisplayed");
                // Redraws with the current VisibleTC without rebuilding it; the flag changes the
                // traces only once CalculateTrace() runs.
                updateChart.Invoke(VisibleTC); // calls the chart draw function to show changes
            }
            get
            {
                return channel1IsDisplayed;
            }
        }

        public bool Channel2IsDisplayed
        {
            set
            {
                channel2IsDisplayed = value;
                OnPropertyChanged("Channel2IsDisplayed");
                updateChart.Invoke(VisibleTC);// calls the chart draw function to show changes
            }
            get
            {
                return channel2IsDisplayed;
            }
        }

        public bool Channel3IsDisplayed
        {
            set
            {
                channel3IsDisplayed = value;
                OnPropertyChanged("Channel3IsDisplayed");
                updateChart.Invoke(VisibleTC);// calls the chart draw function to show changes
            }
            get
            {
                return channel3IsDisplayed;
            }
        }

        public bool Channel4IsDisplayed
        {
            set
            {
                channel4IsDisplayed = value;
                OnPropertyChanged("Channel4IsDisplayed");
                updateChart.Invoke(VisibleTC);// calls the chart draw function to show changes
            }
            get
            {
                return channel4IsDisplayed;
            }
        }
        #endregion

        #region Zoom Settings
        //zoom
        private uint zoomStartPoint = 0;
        /// <summary>
        /// Inclusive window of sample times applied by RecalculateTrace and RecalculateTraceForFit;
        /// both bounds start at 0.
        /// </summary>
        private uint zoomEndPoint = 0;
        private float zoomOffset = 0;

        public uint ZoomStartPoint
        {
            set
            {
                // A start not below the current end is refused: start drops to 0 and no
                // recalculation happens. Neither branch raises a change notification.
                if (value >= zoomEndPoint)
                {
                    zoomStartPoint = 0;
                }
                else
                {
                    zoomStartPoint = value;
                    CalculateTrace(); // recalculates the graph with the new boundaries (checks if the entered value is valid)
                }
            }
            get
            {
                return zoomStartPoint;
            }
        }

        public uint ZoomEndPoint
        {
            set
            {
                // A value at or below the start resets the end to RecordingTime without
                // recalculating. A value within RecordingTime is taken and the traces are rebuilt.
                // A value above RecordingTime is clamped to it, rebuilt and announced. Example:
                // with start 5 and RecordingTime 100, 50 is kept, 3 resets the end to 100, and 150
                // is clamped to 100.
                if (value <= zoomStartPoint)
                {
                    zoomEndPoint = recordingTime;
                }
                else if (value <= recordingTime)
                {
                    zoomEndPoint = value;
                    CalculateTrace();// recalculates the graph with the new boundaries (checks if the entered value is valid)
                }
                if (value > recordingTime) // resets the users value if it is larger than the total record time
                {
                    zoomEndPoint = recordingTime;
                    CalculateTrace();
                    OnPropertyChanged("ZoomEndPoint");
                }
            }
            get
            {
                return zoomEndPoint;
            }
        }
        
        //offset calculation ==> was used at the beginning of the Oscilloscope in relation to the old AmplitudeMultiplier
        public float ZoomOffset
        {
            set
            {

            }
            get
            {
                return zoomOffset;
            }
        }
        /// <summary>
        /// Upper bound for ZoomEndPoint; setting it does not adjust an existing zoomEndPoint and
        /// raises no notification.
        /// </summary>
        private uint recordingTime=0;
        public uint RecordingTime
        {
            set{recordingTime = value;}
            get{return recordingTime;}
        }
        #endregion

        #region Amplitude

        /// <summary>
        /// Stores the multiplier and redraws the current VisibleTC; the new factor takes effect
        /// only when RecalculateTrace next runs through CalculateTrace().
        /// </summary>
        public float Ch1AmplitudeMultiplierFactor
        {
            set
            {
                ch1AmplitudeMultiplierFactor = value;
                updateChart.Invoke(VisibleTC); // calls the chart draw function to show changes
            }
            get
            {
                return ch1AmplitudeMultiplierFactor;
            }
        }

        public float Ch2AmplitudeMultiplierFactor
        {
            set
            {
                ch2AmplitudeMultiplierFactor = value;
                updateChart.Invoke(VisibleTC);// calls the chart draw function to show changes
            }
            get
            {
                return ch2AmplitudeMultiplierFactor;
            }
        }

        public float Ch3AmplitudeMultiplierFactor
        {
            set
            {
                ch3AmplitudeMultiplierFactor = value;
                updateChart.Invoke(VisibleTC);// calls the chart draw function to show changes
            }
            get
            {
                return ch3AmplitudeMultiplierFactor;
            }
        }

        public float Ch4AmplitudeMultiplierFactor
        {
            set
            {
                ch4AmplitudeMultiplierFactor = value;
                updateChart.Invoke(VisibleTC);// calls the chart draw function to show changes
            }
            get
            {
                return ch4AmplitudeMultiplierFactor;
            }
        }

        #region Set and Get Channels Amplitude
        public AmplitudeEnum Ch1AmplitudeScale
        {
            get
            {
                return ch1AmplitudeScale;
            }
            set
            {
                ch1AmplitudeScale = value;
                // The enum's integer value is read as thousandths, e.g. a member with value 2000
                // gives a multiplier of 2.0 and one with 500 gives 0.5. It goes through the
                // multiplier property, so the chart is redrawn too.
                Ch1AmplitudeMultiplierFactor = ((int)value) / 1000f;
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
                Ch2AmplitudeMultiplierFactor = ((int)value) / 1000f;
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
                Ch3AmplitudeMultiplierFactor = ((int)value) / 1000f;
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
                Ch4AmplitudeMultiplierFactor = ((int)value) / 1000f;
                OnPropertyChanged("Ch4AmplitudeScale");
            }
        }
        #endregion


        #endregion
        /// <summary>
        /// Bits 10 to 13 of mask enable channels 1 to 4. Example: mask 0x0C00 sets bits 10 and 11,
        /// so channels 1 and 2 become both displayable and displayed, and channels 3 and 4 neither.
        /// The IsDisplayed fields are written directly, skipping their setters' redraws, and the
        /// four notifications are raised together at the end.
        /// </summary>
        public void ResetDisplayChannels(UInt16 mask)
        {
            if ((mask&(1<<10))!=0)
            {
                Channel1CanBeDisplayed = channel1IsDisplayed = true;
            }
            else
            {
                Channel1CanBeDisplayed =channel1IsDisplayed=false;
            }
            if ((mask & (1 << 11)) != 0)
            {
                Channel2CanBeDisplayed = channel2IsDisplayed = true;
            }
            else
            {
                Channel2CanBeDisplayed = channel2IsDisplayed = false;
            }
            if ((mask & (1 << 12)) != 0)
            {
                Channel3CanBeDisplayed = channel3IsDisplayed = true;
            }
            else
            {
                Channel3CanBeDisplayed = channel3IsDisplayed = false;
            }
            if ((mask & (1 << 13)) != 0)
            {
                Channel4CanBeDisplayed = channel4IsDisplayed = true;
            }
            else
            {
                Channel4CanBeDisplayed = channel4IsDisplayed = false;
            }
            OnPropertyChanged("Channel1IsDisplayed");
            OnPropertyChanged("Channel2IsDisplayed");
            OnPropertyChanged("Channel3IsDisplayed");
            OnPropertyChanged("Channel4IsDisplayed");
        }

        //stores the Zoom Values
        private void RecordAmplitudeScales()
        {
            // Snapshot that ResetAmplitudeScales restores when fit-to-screen is turned off; it is
            // taken when fit-to-screen is turned on.
            AmplitudeScalesRec[0] = ch1AmplitudeMultiplierFactor;
            AmplitudeScalesRec[1] = ch2AmplitudeMultiplierFactor;
            AmplitudeScalesRec[2] = ch3AmplitudeMultiplierFactor;
            AmplitudeScalesRec[3] = ch4AmplitudeMultiplierFactor;
        }


        //resets the Zoom Values
        private void ResetAmplitudeScales()
        {
            // Writes the fields directly, so there is no redraw per channel; the caller redraws
            // once. The multiplier notifications are raised here because their setters are
            // bypassed.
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
        /// Orders strings by splitting them into runs of digits and runs of non-digits and
        /// comparing run by run. It is typed on object but is passed to OrderBy over string keys,
        /// which works because IComparer is contravariant.
        /// </summary>
        private class AlphanumComparator : IComparer<object>
        { private enum ChunkType {Alphanumeric, Numeric}private bool InChunk(char ch, char otherCh)
            {
                // True when ch is the same kind of character (digit or non-digit) as otherCh, the
                // first character of the run being built.
                ChunkType type = ChunkType.Alphanumeric;if (char.IsDigit(otherCh)){type = ChunkType.Numeric;}
                if ((type == ChunkType.Alphanumeric && char.IsDigit(ch)) || (type == ChunkType.Numeric && !char.IsDigit(ch))){return false;}return true;
            }
            /// <summary>
            /// Example: "Ch10" against "Ch9" compares "Ch" with "Ch" (equal), then 10 with 9 as
            /// numbers, giving 1, so "Ch9" sorts first; a plain string comparison would put "Ch10"
            /// first.
            /// </summary>
            public int Compare(object x, object y)
            {
                string s1 = x as string; string s2 = y as string;
                // A non-string or null argument compares as equal to anything.
                if (s1 == null || s2 == null){return 0;}
                int thisMarker = 0, thatMarker = 0; int result = 0;
                // When one string runs out while all earlier runs were equal, the shorter one
                // sorts first: "Ch" comes before "Ch1".
                while (thisMarker < s1.Length || thatMarker < s2.Length)
                {if (thisMarker >= s1.Length){return -1;}else if (thatMarker >= s2.Length){return 1;}
                    char thisCh = s1[thisMarker];char thatCh = s2[thatMarker];
                    StringBuilder thisChunk = new StringBuilder(); StringBuilder thatChunk = new StringBuilder();
                    while (thisMarker < s1.Length){thisChunk.Append(thisCh);thisMarker++;
                        if (thisMarker < s1.Length){thisCh = s1[thisMarker];
                        }
                        // The run grows while the next character is of the same kind as its first
                        // one; the marker then rests on the first character of the next run.
                        if (thisMarker >= s1.Length || thisChunk.Length == 0 || InChunk(thisCh, thisChunk[0])){continue;}
                        break;
                    }
                    while (thatMarker < s2.Length){thatChunk.Append(thatCh);thatMarker++;if (thatMarker < s2.Length){thatCh = s2[thatMarker];}
                        if (thatMarker < s2.Length && (thatChunk.Length == 0 || InChunk(thatCh, thatChunk[0]))){continue;}
                        break;
                    }
                    int rValue = 0; if (char.IsDigit(thisChunk[0]) && char.IsDigit(thatChunk[0]))
                    {
                        // Numeric runs go through Convert.ToInt32, so a digit run too large for an
                        // int throws OverflowException. Equal values such as "007" and "7" compare
                        // equal and the comparison moves on to the next run; non-numeric runs use
                        // String.CompareTo.
                        int thisNumericChunk = Convert.ToInt32(thisChunk.ToString());  int thatNumericChunk = Convert.ToInt32(thatChunk.ToString());
                        if (thisNumericChunk < thatNumericChunk){ rValue = -1; }
                        if (thisNumericChunk > thatNumericChunk){ rValue = 1; }
                    }else{ rValue = thisChunk.ToString().CompareTo(thatChunk.ToString());}
                    // The first unequal run decides the result; if every run matches, 0 is
                    // returned.
                    if (rValue != 0){ result = rValue;return result; }
                }return 0;
            }
        }
	}

    // classes needed to save the scope data in a file and load it
    #region xmlClasses

    class XYPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    class DoubleSeries : List<XYPoint>
    {
        public DoubleSeries()
        {

        }

        public DoubleSeries(int capacity)
            : base(capacity)
        {

        }
        /// <summary>
        /// Each read builds a new array from the current points, so an array returned earlier does
        /// not follow later changes to the series.
        /// </summary>
        public IList<double> XData
        {
            get
            {
                return this.Select(x => x.X).ToArray();
            }
        }

        public IList<double> YData
        {
            get
            {
                return this.Select(x => x.Y).ToArray();
            }
        }
    }

    #endregion

}
