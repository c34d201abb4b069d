/*
 * Plots a power-versus-speed curve from the LU_WIND lookup table of a drive axis. DrawChartSurface
 * reads each entry as a rounded speed and a power divided by 1000, and resamples the table at 101
 * evenly spaced speeds by straight-line interpolation. It puts one series into a SciChart data set
 * and fits both visible ranges. Every sort, refresh or reload runs the base behaviour first and
 * then redraws from the updated LookupTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abt.Controls.SciChart;
using System.Windows.Media;
using System.Windows;
using Abt.Controls.SciChart.Visuals.Annotations;
using Abt.Controls.SciChart.Visuals.Axes;
using System.Data;
using Valrolor.DriveManager.Model;
using Abt.Controls.SciChart.PointMarkers;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager.ViewModel
{
    class XYPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
    /// <summary>
    /// XData and YData project into new arrays on every read, so editing those arrays does not
    /// change the list.
    /// </summary>
    class DoubleSeries : List<XYPoint> //allow we use toArray() refering to XData and YData)
    {
        public DoubleSeries()
        {

        }

        public DoubleSeries(int capacity)
            : base(capacity)
        {

        }

        public IList<double> XData { get { return (this.Select(x => x.X)).ToArray(); } }
        public IList<double> YData { get { return (this.Select(x => x.Y)).ToArray(); } }

    }

    class PowerCurveViewModel : LookupViewModel
    {
        private DoubleRange _xVisibleRange;
        private DoubleRange _yVisibleRange;
        private IChartModifier _chartModifier;
        private IDataSeriesSet<double, double> _chartDataSet;
        private List<double> velPoints;
        private List<double> powerPoints;
        private string dialogTitle;
        private string _LegendTitle;
        /// <summary>
        /// The setter raises a change, but DrawChartSurface writes the field directly and raises
        /// the change itself once the series is filled.
        /// </summary>
        public IDataSeriesSet<double, double> ChartData
        {
            get { return this._chartDataSet; }
            set
            {
                this._chartDataSet = value;
                OnPropertyChanged("ChartData");
            }
        }
        public DoubleRange XVisibleRange
        {
            get { return _xVisibleRange; }
            set
            {
                // Skips the notification when the new range compares equal to the current one with
                // ==.
                if (_xVisibleRange == value) return;
                _xVisibleRange = value;
                OnPropertyChanged("XVisibleRange");
            }
        }

        public DoubleRange YVisibleRange
        {
            get { return _yVisibleRange; }
            set
            {
                if (_yVisibleRange == value) return;
                _yVisibleRange = value;
                OnPropertyChanged("YVisibleRange");
            }
        }

        public IChartModifier ChartModifier
        {
            get { return _chartModifier; }
            set
            {
                _chartModifier = value;
                OnPropertyChanged("ChartModifier");
            }
        }

        /// <summary>
        /// Chart color for Channel 1
        /// </summary>
        public Color Channel1Color
        {
            get;
            set;
        }

        /// <summary>
        /// Interpolation of a single point
        /// </summary>
        /// <param name="x0">first source point's X</param>
        /// <param name="y0">first source point's Y</param>
        /// <param name="x1">second source point's X</param>
        /// <param name="y1">second source point's Y</param>
        /// <param name="x">point to be used for the interpolation</param>
        /// <returns>
        /// The interpolated Y value.
        /// </returns>
        private double interpolate(double x0, double y0, double x1, double y1, double x)
        {
            // With equal X values, the two-point formula would divide by zero, so the first Y is
            // returned. This happens when both points are the same table entry.
            if (x0 - x1 == 0) { return y0; }
            // Two-point (Lagrange) form of the line. For example, (0, 0) and (1000, 2) at x = 500
            // gives 0 + 2 × 500 / 1000 = 1.
            return (y0 * (x - x1) / (x0 - x1) + y1 * (x - x0) / (x1 - x0));
        }

        /// <summary>
        /// Draws the chart surface using the values in the List
        /// </summary>
        private void DrawChartSurface()
        {
            _chartDataSet = new DataSeriesSet<double, double>();

            // The sample lists are fields that are reused on every draw, so they are emptied first
            // and points from earlier draws do not pile up.
            velPoints.Clear();
            powerPoints.Clear();
            List<int> vel_in = new List<int>();
            List<double> powers = new List<double>();


            foreach (LookUpEntry a in LookupTable)
            {
                // Speeds are rounded to whole numbers. Outputs are divided by 1000, so 2500 is
                // plotted as 2.5.
                vel_in.Add((int)Math.Round((double)a.LookupIn));
                powers.Add((double)a.LookupOut / 1000);
            }

            if (vel_in.Count > 0)
            {
                int max = vel_in.Max();
                // 100 steps from 0 to the largest speed give 101 samples. For example, a largest
                // speed of 1500 gives steps of 15.
                double step = max / 100d;
                // Adds an origin point when the table does not start at speed 0. It also does so
                // when every speed is 0, where step is 0 and the loop below never runs.
                if (vel_in[0] != 0 || step == 0)
                {
                    velPoints.Add(0);
                    powerPoints.Add(0);
                }

                // The step != 0 test skips the loop when the largest speed is 0.
                for (int n = 0; step != 0 && n <= 100; n++)
                {
                    double vel = max * n / 100d;
                    int i = 0;
                    // Counts entries below the sample speed until the first entry at or above it.
                    // The sample is then interpolated between that entry and the one before it.
                    foreach (int v in vel_in)
                    {
                        if (v < vel)
                        {
                            i += 1;
                            continue;
                        }
                        double vel0, power0, vel1, power1;
                        // At i = 0 both indexes clamp to the first entry, so interpolate gets
                        // equal X values and returns that entry's power. For example, with speeds
                        // 0, 1000 and 2000 and powers 0, 2 and 3, a sample at 1500 gets i = 2 and
                        // power 2.5.
                        vel0 = (double)vel_in[Math.Max(0, i - 1)];
                        power0 = powers[Math.Max(0, i - 1)];
                        vel1 = (double)vel_in[i];
                        power1 = powers[i];
                        double power = interpolate(vel0, power0, vel1, power1, vel);

                        velPoints.Add(vel);
                        powerPoints.Add(power);
                        break;
                    }
                }

                IDataSeries<double, double> powerSeries = null;

                powerSeries = _chartDataSet.AddSeries();
                powerSeries.Append(velPoints, powerPoints);

                Channel1Color = Colors.Yellow;
                OnPropertyChanged("Channel1Color");

                OnPropertyChanged("ChartData");

                // The Y axis runs from 0 to 5% above the peak, so a peak of 3 gives a top of 3.15.
                // The X axis spans the sampled speeds.
                YVisibleRange = new DoubleRange(0, powerPoints.Max() * 1.05);
                XVisibleRange = new DoubleRange(velPoints.Min(), velPoints.Max());
                OnPropertyChanged("YVisibleRange");
                OnPropertyChanged("XVisibleRange");
            }
            else
            {
                OnPropertyChanged("ChartData");
            }
        }

        public PowerCurveViewModel(DriveAxis axis)
            : base(axis, LookUpType.LU_WIND)
        {
            // The lists must exist before DrawChartSurface, which clears them.
            velPoints = new List<double>();
            powerPoints = new List<double>();
            ViewModelName = "Power Curve";
            dialogTitle = ViewModelName;
            DrawChartSurface();
            LegendTitle = "";
        }        

        public string DialogTitle
        {
            get
            {
                return dialogTitle;
            }
            set
            {
                dialogTitle = value;
                OnPropertyChanged("DialogTitle");
            }
        }

        public string LegendTitle
        {
            get { return _LegendTitle; }
            set
            {
                _LegendTitle = value;
                OnPropertyChanged("LegendTitle");
            }
        }

        protected override void SortExecuted()
        {
            base.SortExecuted();
            DrawChartSurface();
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
            DrawChartSurface();
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            DrawChartSurface();
        }

    }
}
