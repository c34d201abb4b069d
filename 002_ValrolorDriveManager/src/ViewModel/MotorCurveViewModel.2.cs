using System;
using System.Collections.Generic;
using System.Windows.Input;
using Abt.Controls.SciChart;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using Valrolor.DriveManager.ViewModel.Oscilloscope;
using System.Windows.Media;
using System.Linq;


namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View Model for Motor Curve.
    /// </summary>
    public class MotorCurveViewModel : AbstractViewModel
    {
        #region Constructor

        public MotorCurveViewModel(DriveAxis axis) : base(axis)
        {
            ushort maxCurrent = (ushort)dataService.ReadUpdated("maxCurrent");   // current that leads to peak current stated in datasheed
            uint motorRatedCurrent = (uint)dataService.ReadUpdated("motorRatedCurrent");
            nPoles = (ushort)dataService.ReadUpdated("motorPoles");

            // check if rtt parameters are available
            // if not, use resistance
            if (Axis.OD.findObject("motorCurveRtt") != null)
            {
                AddProperty("Rtt", "motorCurveRtt");
                updateRtt = true;
                rtt = (float)dataService.ReadUpdated("motorCurveRtt");
            }
            else
            {
                rtt = (float)dataService.ReadUpdated("motorResistance");
            }

            // check if ltt parameters are available
            // if not, use inductance
            if (Axis.OD.findObject("motorCurveLtt") != null)
            {
                AddProperty("Ltt", "motorCurveLtt");
                updateLtt = true;
                ltt = (float)dataService.ReadUpdated("motorCurveLtt");
            }
            else
            {
                ltt = (float)dataService.ReadUpdated("motorInductance");
            }

            // check if e1000 parameters are available
            // if not, calculate using Ke Constant
            if (Axis.OD.findObject("motorCurveE1000") != null)
            {
                AddProperty("E1000", "motorCurveE1000");
                updateE1000 = true;
                e1000 = (float)dataService.ReadUpdated("motorCurveE1000");
            }
            else
            {
                e1000 = (float)dataService.ReadUpdated("motorKeConstant") * 104.7f;
            }

            // check if imax parameters are available
            // if not, calculate using Max Current
            if (Axis.OD.findObject("motorCurveImax") != null)
            {
                AddProperty("Imax", "motorCurveImax");
                updateMaxCur = true;
                imax = (float)dataService.ReadUpdated("motorCurveImax");
            }
            else
            {
                imax = (float)(motorRatedCurrent / 1000000.0 * maxCurrent);
            }

            // check if vbus parameters are available
            // else it is 565v default
            if (Axis.OD.findObject("motorCurveVbus") != null)
            {
                AddProperty("Vbus", "motorCurveVbus");
                updateVbus = true;
                vbus = (ushort)dataService.ReadUpdated("motorCurveVbus");
            }
            else
            {
                vbus = 565;
            }

            // check if max vel parameters are available
            // else use the max motor speed
            if (Axis.OD.findObject("motorCurveMaxVel") != null)
            {
                AddProperty("MaxVel", "motorCurveMaxVel");
                updateMaxVel = true;
                maxVel = (ushort)dataService.ReadUpdated("motorCurveMaxVel");
            }
            else
            {
                maxVel = (ushort)(uint)dataService.ReadUpdated("maxMotorSpeed");
            }

            velStep = 1;

            curveTypes = new List<string>();
            curveTypes.Add("Iq Vs speed");
            curveTypes.Add("Id Vs speed");

            // read fwLUT parameters to write the table later
            if (Axis.OD.findObject("fwLUTIn[0]") != null)
            {
                isFWLUTAvailable = true;
            }
            else
            {
                isFWLUTAvailable = false;
            }
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Indicate whether or not FWLUT parameters are available.
        /// </summary>
        public bool IsFWLUTAvailable
        {
            get
            {
                return isFWLUTAvailable;
            }
            set
            {
                isFWLUTAvailable = value;
                OnPropertyChanged("IsFWLUTAvailable");
            }
        }
        private bool isFWLUTAvailable;

        /// <summary>
        /// Indicate whether or not rtt parameters are available.
        /// </summary>
        private bool updateRtt = false;

        /// <summary>
        /// Indicate whether or not ltt parameters are available.
        /// </summary>
        private bool updateLtt = false;

        /// <summary>
        /// Indicate whether or not e1000 parameters are available.
        /// </summary>
        private bool updateE1000 = false;

        /// <summary>
        /// Indicate whether or not vbus parameters are available.
        /// </summary>
        private bool updateVbus = false;

        /// <summary>
        /// Indicate whether or not MaxVel parameters are available.
        /// </summary>
        private bool updateMaxVel = false;

        /// <summary>
        /// Indicate whether or not Imax parameters are available.
        /// </summary>
        private bool updateMaxCur = false;

        /// <summary>
        /// Gets or sets the reference to result of calculation.
        /// </summary>
        public double[] IArray
        {
            get
            {
                return iArray;
            }
            set
            {
                iArray = value;
                OnPropertyChanged("IArray");
            }
        }
        private double[] iArray;

        /// <summary>
        /// Gets or sets the reference to Motor Pole number.
        /// </summary>
        public ushort NPoles
        {
            get
            {
                return nPoles;
            }
            set
            {
                nPoles = value;
                OnPropertyChanged("NPoles");
            }
        }
        private ushort nPoles;

        /// <summary>
        /// Gets or sets the reference to Rtt.
        /// </summary>
        public float Rtt
        {
            get
            {
                return rtt;
            }
            set
            {
                rtt = value;
                OnPropertyChanged("Rtt");

                // Update the motorCurveRtt obj; if not exist, skip it.
                if (updateRtt)
                {
                    UpdateObjectDictionary("Rtt", value);
                }
            }
        }
        private float rtt;

        /// <summary>
        /// Gets or sets the reference to Ltt.
        /// </summary>
        public float Ltt
        {
            get
            {
                return ltt;
            }
            set
            {
                ltt = value;
                OnPropertyChanged("Ltt");

                // Update the motorCurveLtt obj; if not exist, skip it.
                if (updateLtt)
                {
                    UpdateObjectDictionary("Ltt", value);
                }
            }
        }
        private float ltt;

        /// <summary>
        /// Gets or sets the reference to E1000.
        /// </summary>
        public float E1000
        {
            get
            {
                return e1000;
            }
            set
            {
                e1000 = value;
                OnPropertyChanged("E1000");

                // Update the motorCurveE1000 obj; if not exist, skip it.
                if (updateE1000)
                {
                    UpdateObjectDictionary("E1000", value);
                }
            }
        }
        private float e1000;

        /// <summary>
        /// Gets or sets the reference to Imax.
        /// </summary>
        public float Imax
        {
            get
            {
                return imax;
            }
            set
            {
                imax = value;
                OnPropertyChanged("Imax");

                // Update the motorCurveImax obj; if not exist, skip it.
                if (updateMaxCur)
                {
                    UpdateObjectDictionary("Imax", value);
                }
            }
        }
        private float imax;
        
        /// <summary>
        /// Gets or sets the reference to Vbus.
        /// </summary>
        public ushort Vbus
        {
            get
            {
                return vbus;
            }
            set
            {
                vbus = value;
                OnPropertyChanged("Vbus");

                // Update the motorCurveVbus obj; if not exist, skip it.
                if (updateVbus)
                {
                    UpdateObjectDictionary("Vbus", value);
                }
            }
        }
        private ushort vbus;

        /// <summary>
        /// Gets or sets the reference to Max Velocity.
        /// </summary>
        public ushort MaxVel
        {
            get
            {
                return maxVel;
            }
            set
            {
                maxVel = value;
                OnPropertyChanged("MaxVel");

                // Update the motorCurveMaxVel obj; if not exist, skip it.
                if (updateMaxVel)
                {
                    UpdateObjectDictionary("MaxVel", value);
                }
            }
        }
        private ushort maxVel;

        /// <summary>
        /// Gets or sets the reference to Velocity Step.
        /// </summary>
        public float VelStep
        {
            get
            {
                return velStep;
            }
            set
            {
                velStep = value;
                OnPropertyChanged("VelStep");
            }
        }
        private float velStep;

        /// <summary>
        /// Gets or sets the reference to the Curve Type.
        /// </summary>
        public string CurveTypeGraph
        {
            get { return curveTypeGraph; }
            set
            {
                curveTypeGraph = value;
                velPoints = null;
                currentPoints = null;
                OnPropertyChanged("CurveTypeGraph");
            }
        }

        private string curveTypeGraph = "Iq Vs speed";

        /// <summary>
        /// Gets or sets the reference to the Curve Types.
        /// </summary>
        public List<string> CurveTypes
        {
            get { return curveTypes; }
            set
            {
                curveTypes = value;
                OnPropertyChanged("CurveTypes");
            }
        }

        private List<string> curveTypes;

        /// <summary>
        /// Gets or sets the reference to the Calculate command.
        /// </summary>
        public ICommand CalculateCommand
        {
            get
            {
                if (calculateCommand == null)
                {
                    calculateCommand = new DelegateCommand(CalculateCommandExecuted, CalculateCommandCanExecute);
                }
                return calculateCommand;
            }
        }

        /// <summary>
        /// Gets or sets the reference to the ExportFwLUT command.
        /// </summary>
        public ICommand ExportToFwLUTCommand
        {
            get
            {
                if (exportToFwLUTCommand == null)
                {
                    exportToFwLUTCommand = new DelegateCommand(ExportToFwLUTCommandExecuted, ExportToFwLUTCommandCanExecute);
                }
                return exportToFwLUTCommand;
            }
        }

        #endregion Properties

        #region Commands

        private ICommand calculateCommand;
        private ICommand exportToFwLUTCommand;
        private List<double> velPoints;
        private List<double> currentPoints;

        /// <summary>
        /// Returns true when the Calculate command is executable.
        /// </summary>
        /// <returns></returns>
        private bool CalculateCommandCanExecute()
        {
            return (nPoles != 0 && rtt != 0 && ltt != 0 && imax != 0 && e1000 != 0 && vbus != 0 && velStep != 0);
        }

        /// <summary>
        /// Executed when the Calculate command is called.
        /// This function creates the motor curve and cut off frequency plot.
        /// </summary>
        private void CalculateCommandExecuted()
        {
            int velVectorSize = (int) (maxVel / velStep);
            iArray = new double[velVectorSize];

            if (curveTypeGraph.Equals("Iq Vs speed"))
            {
                for (int i = 0; i < velVectorSize; i++)
                {
                    iArray[i] = getIQCurrent(ltt * 0.5f / 1000, rtt * 0.5, e1000, nPoles, imax, vbus, velStep * i);
                }
            }
            else
            {
                //I = sqrt( Imax^2 - Iq^2 )

                for (int i = 0; i < velVectorSize; i++)
                {
                    double IQ = getIQCurrent(ltt * 0.5 / 1000, rtt * 0.5, e1000, nPoles, imax, vbus, velStep * i);
                    if(IQ<0)
                    {
                      IQ = 0;
                    }
                    iArray[i] = Math.Sqrt( imax * imax - IQ * IQ);
                }
            }

            velPoints = new List<double>();
            currentPoints = new List<double>();

            ViewModelName = "Motor Curve";
            DrawChartSurface();
        }

        /// <summary>
        /// Returns true when the ExportToFwLUT command is executable.
        /// </summary>
        /// <returns></returns>
        private bool ExportToFwLUTCommandCanExecute()
        {
            return (curveTypeGraph.Equals("Id Vs speed")
                && velPoints != null && currentPoints != null);
        }

        /// <summary>
        /// Executed when the ExportToFwLUT command is called.
        /// This function creates the default fwLUT[] in Scaling Io.
        /// </summary>
        private void ExportToFwLUTCommandExecuted()
        {
            // find the first point when current is 0.5Arms or more
            double velocityFirstPoint = 0;
            float[] fVelocityTablePoints = new float[8]; // PDO
            float[] fCurrentTablePoints = new float[8]; // PDO

            for (int i = 0; i < currentPoints.Count; i++)
            {
                if (Math.Abs(currentPoints.ElementAt(i)) > 2 * 0.25)
                {
                    velocityFirstPoint = velPoints.ElementAt(i);
                    break;
                }
                else if (i == currentPoints.Count - 1)
                {
                    return;
                }
            }

            // find 8 even spaced velocity points from velocityFirstPoint to max velocity and its currents
            double velPointPeriod = (maxVel - velocityFirstPoint) / 7;

            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < velPoints.Count; j++)
                {
                    if (velPoints.ElementAt(j) >= (velocityFirstPoint + i * velPointPeriod))
                    {
                        fVelocityTablePoints[i] = (float)velPoints.ElementAt(j);
                        fCurrentTablePoints[i] = (float)currentPoints.ElementAt(j);
                        break;
                    }
                    else if (j == velPoints.Count - 1)
                    {
                        fVelocityTablePoints[i] = (float) velPoints.ElementAt(velPoints.Count - 1);
                        fCurrentTablePoints[i] = (float) currentPoints.ElementAt(currentPoints.Count - 1);
                    }
                }
            }

            // write the red point to fwLUT
            for (int i = 0; i < 8; i++)
            {
              dataService.Write("fwLUTIn[" + i + "]", (object)(float)fVelocityTablePoints[i]);
              dataService.Write("fwLUTOut[" + i + "]", (object)(float)(fCurrentTablePoints[i]*-1.414f)); // sqrt(2) for peak value of sine
            }

        }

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

        #region Modifier Commands

        public ActionCommand SetRolloverModifierCommand
        {
            get
            {
                return new ActionCommand(() => SetModifier(ModifierType.Rollover));
            }
        }
        public ActionCommand SetCursorModifierCommand
        {
            get
            {
                return new ActionCommand(() => SetModifier(ModifierType.CrosshairsCursor));
            }
        }
        public ActionCommand SetRubberBandZoomModifierCommand
        {
            get
            {
                return new ActionCommand(() => SetModifier(ModifierType.RubberBandZoom));
            }
        }
        public ActionCommand SetZoomPanModifierCommand
        {
            get
            {
                return new ActionCommand(() => SetModifier(ModifierType.ZoomPan));
            }
        }
        public ActionCommand SetNullModifierCommand
        {
            get
            {
                return new ActionCommand(() => SetModifier(ModifierType.Null));
            }
        }

        #endregion Modifier Commands

        /// <summary>
        /// Refreshes the main UI.
        /// </summary>
        public RefreshUI refreshUI { get; set; }

        /// <summary>
        /// Return a reference to StaticDataSet with initial Chart data.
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
        /// Return a reference to XVisibleRange with initial values.
        /// </summary>
        public DoubleRange XVisibleRange
        {
            get
            {
                return _xVisibleRange;
            }
            set
            {
                if (_xVisibleRange == value) return;
                _xVisibleRange = value;
                OnPropertyChanged("XVisibleRange");
            }
        }

        /// <summary>
        /// Return a reference to YVisibleRange with initial values.
        /// </summary>
        public DoubleRange YVisibleRange
        {
            get
            {
                return _yVisibleRange;
            }
            set
            {
                if (_yVisibleRange == value) return;
                _yVisibleRange = value;
                OnPropertyChanged("YVisibleRange");
            }
        }

        /// <summary>
        /// Gets or sets the current chart modifier.
        /// </summary>
        public ModifierType ChartModifier
        {
            get
            {
                return _chartModifier;
            }
            set
            {
                _chartModifier = value;
                OnPropertyChanged("ChartModifier");
                OnPropertyChanged("IsRolloverModifier");
            }
        }

        /// <summary>
        /// Gets or sets the channel 1 color.
        /// </summary>
        public Color Channel1Color { get; set; }

        private DoubleRange _xVisibleRange;
        private DoubleRange _yVisibleRange;
        private IDataSeriesSet<double, double> _chartDataSet;
        private ModifierType _chartModifier = ModifierType.Null;


        // aproximate the current for a voc voltage without the view limitation
        private double interpolate(double x0, double y0, double x1, double y1, double x)
        {
            if ((x0 - x1) == 0)
            {
                return y0; //Dirty spot
            }
            else
            {
                return ((y0 * (x - x1) / (x0 - x1)) + (y1 * (x - x0) / (x1 - x0)));
            }
        }

        /// <summary>
        /// Draws the chart surface.
        /// </summary>
        private void DrawChartSurface()
        {
            _chartDataSet = new DataSeriesSet<double, double>();

            velPoints.Clear();
            currentPoints.Clear();

            List<int> velVector = new List<int>();
            List<double> currentVector = new List<double>();

            for (int i = 0; i < iArray.Length; i++)
            {
                velVector.Add((int)Math.Round(velStep * i));
                currentVector.Add(iArray[i]);
            }

            if (velVector.Count > 0)
            {
                int maxVel = velVector.Max();

                double BIN_SIZE = maxVel / 100.0;

                if ((velVector[0] != 0) || BIN_SIZE == 0)
                {
                    velPoints.Add(0);
                    currentPoints.Add(0);
                }

                for (double d = 0; BIN_SIZE != 0 && d <= maxVel; d += BIN_SIZE)
                {
                    int j = 0;
                    foreach (int i in velVector)
                    {
                        if (i < d)
                        {
                            j++;
                            continue;
                        }
                        else
                        {
                            // preventing index out of range
                            double x0 = velVector[Math.Max(0, j - 1)];
                            double y0 = currentVector[Math.Max(0, j - 1)];

                            double x1 = velVector[j];
                            double y1 = currentVector[j];

                            double interpolatedCurrentValue = interpolate(x0, y0, x1, y1, d);

                            velPoints.Add(d);
                            currentPoints.Add(interpolatedCurrentValue);
                        }
                        break;
                    }
                }

                var iSeries = _chartDataSet.AddSeries();

                iSeries.SeriesName = "Current [Arms]";
                iSeries.Append(velPoints, currentPoints);
                Channel1Color = Colors.Yellow;
                OnPropertyChanged("Channel1Color");

                OnPropertyChanged("ChartData");

                double yTopRange = currentPoints.Max();
                
                YVisibleRange = new DoubleRange(0, currentPoints.Max() * 1.05);
                XVisibleRange = new DoubleRange(velPoints.Min(), velPoints.Max());

                OnPropertyChanged("YVisibleRange");
                OnPropertyChanged("XVisibleRange");

                if (this.refreshUI != null)
                {
                    this.refreshUI.Invoke();
                }
            }
        }
        #endregion Commands

        #region Calculate IQ

        /// <summary>
        /// Calculate Current if motor is PMSTY Driver
        /// </summary>
        /// <param name="inductance"> Inductance </param>
        /// <param name="resistance"> Resistance </param>
        /// <param name="e1000"> E1000: BEMF Constant </param>
        /// <param name="polenum"> Number of Pole </param>
        /// <param name="imax"> I MAX </param>
        /// <param name="vbus"> VBUS </param>
        /// <param name="velocity"> Speed </param>
        /// <returns></returns>
        private static double getIQCurrent(double inductance, double resistance, double e1000, double polenum, double imax, double vbus, double velocity)
        {
            double Phi = 0, I2, I3, II1, COS, basei, Cy, Ctan2, C3, C4, Cx;

            double curX = imax, Ctemp, h, y, x;
            double spd = velocity;

            y = e1000 * spd / 1000 / Math.Sqrt(3);

            Ctemp = (velocity / 60) * (polenum / 2) * 2 * 3.14;
            h = resistance * resistance + Ctemp * Ctemp * inductance * inductance;
            x = Math.Sqrt(h) * curX;

            COS = (y * y + x * x - (vbus * vbus / 6.0)) / 2.0 / y / x;
            //Ivoc Phi angle求出来
            if (COS > 1.0)
            {
                Phi = 0;
            }
            else if (COS < -1.0)
            {
                Phi = 4;
            }
            else
            {
                Phi = Math.Acos(COS);
            }

            basei = Math.Atan(vbus / y / Math.Sqrt(6));

            Ctan2 = 2 * y * resistance;
            Cy = y * y - vbus / Math.Sqrt(6) * (vbus / Math.Sqrt(6));
            Cx = Ctemp * inductance;


            if (Ctan2 * Ctan2 - 4 * h * Cy > 0)
            {
                C4 = (-Ctan2 + Math.Sqrt(Ctan2 * Ctan2 - 4 * h * Cy)) / 2 / h;
            }
            else
            {
                C4 = 0;
            }

            if (C4 > 0.0)
            {
                C3 = C4;
            }
            else
            {
                C3 = 0;
            }

            II1 = Math.Atan(resistance / Cx);
            if (Phi > basei)
            {
                if (C3 > curX)
                {
                    I2 = 1.57075;
                }
                else
                {
                    I2 = Phi - II1;
                }
            }
            else
            {
                I2 = basei - II1;
            }

            h = resistance * resistance + Ctemp * Ctemp * inductance * inductance;
            I3 = Math.Sqrt(y * y + vbus * vbus / 6.0) / Math.Sqrt(h);

            if (Phi > basei)
            {
                Ctemp = Math.Sin(I2) * curX;
            }
            else
            {
                if (I3 < curX)
                {
                    Ctemp = Math.Sin(I2) * I3;
                }
                else
                {
                    Ctemp = Math.Sin(Phi - II1) * curX;
                }

            }
            return Ctemp;
        }
        #endregion
    }
}
