/*
 * Plots a power curve from the axis's wind lookup table. Each entry's input is rounded to an
 * integer speed and its output is divided by 1000. The curve is then resampled in steps of one
 * hundredth of the largest table speed, from 0 up to that speed, by linear interpolation between
 * neighbouring entries. DrawChartSurface rebuilds the sampled lists, the SciChart data series set,
 * the line colour and both visible ranges. It runs after construction and after every sort,
 * refresh or reload handled by the base LookupViewModel. XYPoint and DoubleSeries form a plain
 * point list that can hand out its X and Y values as separate arrays.
 */
using Abt.Controls.SciChart;
using Valrolor.DriveManager.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Valrolor.DriveManager.ViewModel
{
    class XYPoint
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    class DoubleSeries : System.Collections.Generic.List<XYPoint>
    {
        public DoubleSeries()
        {}

        public DoubleSeries(int capacity) : base(capacity)
        {}

        /// <summary>
        /// Each read builds a new array from the current points, so an array already returned does
        /// not follow later changes to the list.
        /// </summary>
        public IList<double> XData
        {
            get
            {
                return this.Select<XYPoint, double>(x => x.X).ToArray();
            }
        }

        public IList<double> YData
        {
            get
            {
                return this.Select<XYPoint, double>(x => x.Y).ToArray();
            }
        }

    }

    /// <summary>
    /// This delegate model of PowerCurve wind for the Drive Manager Application, in order
    /// to provide UI with properties to View IU controls.
    /// </summary>
    internal class PowerCurveViewModel : LookupViewModel
    {
        #region Member variables
        private DoubleRange _xVisibleRange;
        
        private DoubleRange _yVisibleRange;

        private IChartModifier _chartModifier;

        private IDataSeriesSet<double, double> _chartDataSet;
        #endregion

        /// <summary>
        /// Sampled curve points, reused across redraws: they are cleared at the start of each
        /// DrawChartSurface call and then appended to the chart series.
        /// </summary>
        List<double> velPoints;
        List<double> powerPoints;

        #region Properties
        /// <summary>
        /// Gets/Sets the data series name set
        /// </summary>
        public IDataSeriesSet<double,double> ChartData
        {
            get
            {
                return _chartDataSet;
            }
            set
            {
                _chartDataSet = value;
                OnPropertyChanged("ChartData");
            }
        }

        /// <summary>
        /// Gets/Sets the visible X range
        /// </summary>
        public DoubleRange XVisibleRange
        {
            get { return _xVisibleRange; }
            set
            {
                // Returns early when the new range compares equal to the current one, so no change
                // notification is raised in that case.
                if (_xVisibleRange == value) return;
                _xVisibleRange = value;
                OnPropertyChanged("XVisibleRange");
            }
        }

        /// <summary>
        /// Gets/Sets the visible Y range
        /// </summary>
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

        /// <summary>
        /// This property is used to Set/Get the temporary
        /// state of window legend
        /// </summary>
        public IChartModifier ChartModifier
        {
            get
            {
                return _chartModifier;
            }
            set
            {
                _chartModifier = value;
                OnPropertyChanged("ChartModifier");
            }
        }

        /// <summary>
        /// A plain auto-property with no notification; DrawChartSurface raises Channel1Color itself
        /// after setting it.
        /// </summary>
        public Color Channel1Color { get; set; }

        private string dialogTitle;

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

        private string _LegendTitle;
        public string LegendTitle
        {
            get
            {
                return _LegendTitle;
            }
            set
            {
                _LegendTitle = value;
                OnPropertyChanged("LegendTitle");
            }
        }
        #endregion

        /// <summary>
        /// Two-point Lagrange form of the straight line through (x0, y0) and (x1, y1), evaluated at
        /// x; e.g. (0, 0) and (10, 5) at x = 4 give 0 + 5·4/10 = 2. Equal x values would divide by
        /// zero, so y0 is returned instead; this happens when the bracket collapses onto a single
        /// table entry.
        /// </summary>
        private double interpolate(double x0, double y0, double x1, double y1, double x)
        {
            if (x0 - x1 == 0)
                return y0;
            return (y0 * (x - x1)) / (x0 - x1) + (y1 * (x - x0)) / (x1 - x0);
        }

        /// <summary>
        /// This method is used to push upward the property of Chart Data Set (Reachable from the View)
        /// </summary>
        private void DrawChartSurface()
        {
            // A fresh set is made on each call and written to the field without notification;
            // ChartData is raised further down, and only when the table has entries.
            this._chartDataSet = new DataSeriesSet<double, double>();

            velPoints.Clear();
            powerPoints.Clear();

            List<int> velTable = new List<int>();
            List<double> powerTable = new List<double>();

            foreach (var x in this.LookupTable)
            {
                // Speeds are rounded to integers, e.g. 12.6 becomes 13, and outputs are divided by
                // 1000, e.g. 2500 becomes 2.5.
                velTable.Add((int)Math.Round((double)x.LookupIn));
                powerTable.Add(x.LookupOut / 1000.0);
            }

            if (velTable.Count > 0)
            {
                int maxvel = velTable.Max();
                // Example: a largest speed of 500 gives a step of 5 and samples at 0, 5, …, 500. A
                // largest speed of 0 gives a step of 0, which skips the sampling loop.
                double step = (double)(maxvel) / 100.0;
                // An origin point is added when the table does not start at speed 0, or when the
                // step is 0 so that the chart still has a point. For example, a table starting at
                // (100, 1.2) gets (0, 0) here and then (0, 1.2) from the loop, because at i = 0
                // the bracket collapses onto the first entry.
                if(velTable[0] != 0 || step == 0)
                {
                    velPoints.Add(0);
                    powerPoints.Add(0);
                }
               
                 for (double i = 0; step != 0 && i <= maxvel; i += step)
                {
                    // c counts the entries below i, so entries c-1 and c bracket i; this holds
                    // only when speeds are in ascending order. An entry is always found because i
                    // never exceeds the largest speed. When i equals an entry's speed, the result
                    // is that entry's output.
                    int c = 0;
                    foreach (int vel in velTable)
                    {
                        if (vel < i)
                            c++;
                        else
                        {
                            double x0 = velTable[Math.Max(0, c-1)];
                            double y0 = powerTable[Math.Max(0, c - 1)];
                            double x1 = velTable[c];
                            double y1 = powerTable[c];
                            double yi = interpolate(x0, y0, x1, y1, i);
                            velPoints.Add(i);
                            powerPoints.Add(yi);
                            break;
                        }
                    }
                }

                this._chartDataSet.AddSeries().Append(velPoints, powerPoints);

                this.Channel1Color = Colors.Yellow;
                OnPropertyChanged("Channel1Color");
                OnPropertyChanged("ChartData");
                // Y runs from 0 to 5% above the highest sampled output, e.g. a peak of 2.0 gives 0
                // to 2.1; X spans the sampled speeds.
                YVisibleRange = new DoubleRange(0, powerPoints.Max() * 1.05);
                XVisibleRange = new DoubleRange(velPoints.Min(), velPoints.Max());

                // Raised again regardless, because the setters above stay silent when the new
                // range compares equal to the old one.
                OnPropertyChanged("YVisibleRange");
                OnPropertyChanged("XVisibleRange");
            }
        }

        /// <summary>
        /// This constructor is used to instance new PowerCurveViewModel, receiving as input parameter an instance
        /// of DriveAxis
        /// </summary>
        /// <param name="axis">Instance of DriveAxis</param>
        public PowerCurveViewModel(DriveAxis axis)
        : base(axis, LookUpType.LU_WIND)
        {
            // Both lists must exist before DrawChartSurface runs, because it clears them.
            velPoints = new List<double>();
            powerPoints = new List<double>();
            ViewModelName = "Power Curve";
            dialogTitle = ViewModelName;
            this.DrawChartSurface();
            this.LegendTitle = "";
        }

        /// <summary>
        /// Redraws after the base class has handled the sort, so the sampled curve is rebuilt from
        /// the table in its new order.
        /// </summary>
        protected override void SortExecuted()
        {
            base.SortExecuted();
            this.DrawChartSurface();
        }

        public override void RefreshContent()
        {
            base.RefreshContent();
            this.DrawChartSurface();
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            this.DrawChartSurface();
        }
    }
}
