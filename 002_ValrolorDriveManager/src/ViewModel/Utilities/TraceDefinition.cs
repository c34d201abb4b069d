/*
 * Holds recorded trace data. OTrace is one channel with its samples, timing, display color and
 * value range, and TraceCollection is the ordered list of channels plus the total record length.
 * UcxParser fills the public fields directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Valrolor.IO.CANopen;


namespace Valrolor.DriveManager.ViewModel.Utilities
{
    public class OTrace
    {
        /// <summary>
        /// values and time hold one entry per sample; time is in milliseconds, while pointList
        /// pairs each sample with its time in seconds.
        /// </summary>
        public ObservableCollection<double> values;
        public ObservableCollection<double> time;

        /// <summary>
        /// Not created by the constructor, so these stay null until set from outside.
        /// </summary>
        public ObservableCollection<double> scaledValues;
        public ObservableCollection<double> scaledTime;
        public ObservableCollection<KeyValuePair<double, double>> pointList = null;
        public UInt32 traceID;
        public double minimum, maximum;
        public bool isVisible;
        public System.Windows.Media.Color traceColor;
        public double conversionFactor;
        public double TimeMultiplierFactor;
        public double AmplitudeMultiplierFactor;
        public ODEntry entry;

        public ObservableCollection<KeyValuePair<double, double>> PointList
        {
            get
            {
                return pointList;
            }
        }

        public ObservableCollection<double> Values
        {
            get
            {
                return values;
            }
        }

        public ObservableCollection<double> Time
        {
            get
            {
                return time;
            }
        }


        public String Name = String.Empty;


        public OTrace()
        {
            pointList = new ObservableCollection<KeyValuePair<double, double>>();
            values = new ObservableCollection<double>();
            time = new ObservableCollection<double>();
            isVisible = true;
            // Starting at the extremes makes the first sample set both minimum and maximum.
            minimum = Double.MaxValue;
            maximum = Double.MinValue;
        }
    }

    public class TraceCollection : Collection<OTrace>
    {
        /// <summary>
        /// Set by UcxParser to the time of the last sample relative to the first.
        /// </summary>
        public float recordTime;
    }
}
