/*
 * Holds one recorded signal: its sample values, their times, (time, value) pairs for plotting, the
 * running minimum and maximum, and display settings. UcxParser appends to values, time
 * (milliseconds) and pointList (seconds) together, so the three stay the same length.
 */
namespace Valrolor.DriveManager.ViewModel.Utilities
{
    using Valrolor.IO.CANopen;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Media;

    public class OTrace
    {
        public ObservableCollection<double> values;
        public ObservableCollection<double> time;
        /// <summary>
        /// Not created by the constructor; they stay null until assigned elsewhere.
        /// </summary>
        public ObservableCollection<double> scaledValues;
        public ObservableCollection<double> scaledTime;
        public ObservableCollection<KeyValuePair<double, double>> pointList;
        public uint traceID;
        public double minimum;
        public double maximum;
        public bool isVisible;
        public Color traceColor;
        public double conversionFactor;
        public double TimeMultiplierFactor;
        public double AmplitudeMultiplierFactor;
        public ODEntry entry;

        public ObservableCollection<KeyValuePair<double, double>> PointList =>
            this.pointList;

        public ObservableCollection<double> Values =>
            this.values;

        public ObservableCollection<double> Time =>
            this.time;

        public string Name = string.Empty;

        public OTrace()
        {
            this.pointList = new ObservableCollection<KeyValuePair<double, double>>();
            this.values = new ObservableCollection<double>();
            this.time = new ObservableCollection<double>();
            this.isVisible = true;
            // Start at opposite extremes so the first sample sets both; an empty trace keeps
            // minimum above maximum.
            this.minimum = double.MaxValue;
            this.maximum = double.MinValue;
        }
    }
}
