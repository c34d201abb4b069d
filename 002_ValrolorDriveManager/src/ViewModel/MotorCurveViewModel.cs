/*
 * Computes a motor's current-versus-speed curve from its resistance, inductance, back-EMF
 * constant, pole count, current limit and bus voltage, charts it with SciChart, and can write an
 * 8-point table derived from it to the drive. The constructor fills each curve parameter in one of
 * two ways. If the drive's object dictionary has the dedicated motorCurve object, the matching
 * setter writes edits back to it; otherwise the value comes from general motor data and edits stay
 * local. CalculateCommandExecuted fills iArray by calling getIQCurrent once per speed step, then
 * DrawChartSurface resamples it into velPoints and currentPoints. Export reads those lists, so it
 * needs a calculation first, and changing CurveTypeGraph drops them again.
 */
using Abt.Controls.SciChart;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.ViewModel.Oscilloscope;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    public class MotorCurveViewModel : AbstractViewModel
    {
        /// <summary>
        /// One flag per curve parameter, set in the constructor only when the drive has the
        /// matching motorCurve object; each setter passes its value to UpdateObjectDictionary only
        /// while its flag is true.
        /// </summary>
        private bool updateRtt, updateLtt, updateE1000, updateVbus, updateMaxVel, updateMaxCur;
        private bool isFWLUTAvailable;
        /// <summary>
        /// Raw curve samples from the last calculation, one per velStep starting at speed 0;
        /// DrawChartSurface reads it.
        /// </summary>
        private double[] iArray;
        private ushort nPoles;
        private float rtt;
        private float ltt;
        private float e1000;
        private float imax;
        private ushort vbus;
        private ushort maxVel;
        private float velStep;
        private List<string> curveTypes;
        private ICommand calculateCommand;
        private ICommand exportToFwLUTCommand;
        /// <summary>
        /// Resampled chart points. Both are null until a calculation runs and again after
        /// CurveTypeGraph changes; ExportToFwLUTCommandCanExecute uses the null check to know
        /// whether a curve of the current type exists.
        /// </summary>
        private List<double> velPoints;
        private List<double> currentPoints;

        public MotorCurveViewModel(DriveAxis axis) : base(axis)
        {
            // maxCurrent and motorRatedCurrent are used only below, to derive imax when the drive
            // has no motorCurveImax object.
            ushort IRated_nom = (ushort)dataService.ReadUpdated("maxCurrent");
            var motorRatedCurrent = (uint)dataService.ReadUpdated("motorRatedCurrent");

            nPoles = (ushort)dataService.ReadUpdated("motorPoles");

            // Every parameter follows one pattern: when the dedicated object exists it is
            // registered under the property name and its flag is set, otherwise the value comes
            // from general motor data and later edits are kept only in this view model.
            if (Axis.OD.findObject("motorCurveRtt") != null)
            {
                this.AddProperty("Rtt", "motorCurveRtt");
                updateRtt = true;
                rtt = (float)dataService.ReadUpdated("motorCurveRtt");
            }
            else
            {
                rtt = (float)dataService.ReadUpdated("motorResistance");
            }

            if (Axis.OD.findObject("motorCurveLtt") != null)
            {
                this.AddProperty("Ltt", "motorCurveLtt");
                updateLtt = true;
                ltt = (float)dataService.ReadUpdated("motorCurveLtt");
            }
            else
            {
                ltt = (float)dataService.ReadUpdated("motorInductance");
            }

            if (Axis.OD.findObject("motorCurveE1000") != null)
            {
                this.AddProperty("E1000", "motorCurveE1000");
                updateE1000 = true;
                e1000 = (float)dataService.ReadUpdated("motorCurveE1000");
            }
            else
            {
                // Emotor = ke(rms V/krpm) * speed rpm * 2*pi/60
                e1000 = (float)dataService.ReadUpdated("motorKeConstant") * 104.7f;
            }

            if (Axis.OD.findObject("motorCurveImax") != null)
            {
                this.AddProperty("Imax", "motorCurveImax");
                updateMaxCur = true;
                imax = (float)dataService.ReadUpdated("motorCurveImax");
            }
            else
            {
                // Rated current is divided by 1,000,000 and multiplied by maxCurrent; e.g. 2,500
                // and 2,000 give 0.0025 × 2000 = 5.
                imax = (float)((motorRatedCurrent / 1000000.0) * IRated_nom);
            }

            if (Axis.OD.findObject("motorCurveVbus") != null)
            {
                this.AddProperty("Vbus", "motorCurveVbus");
                updateVbus = true;
                vbus = (ushort)dataService.ReadUpdated("motorCurveVbus");
            }
            else
            {
                // Fixed fallback used when the drive has no motorCurveVbus object.
                vbus = 565;
            }

            if (Axis.OD.findObject("motorCurveMaxVel") != null)
            {
                this.AddProperty("MaxVel", "motorCurveMaxVel");
                updateMaxVel = true;
                maxVel = (ushort)dataService.ReadUpdated("motorCurveMaxVel");
            }
            else
            {
                maxVel = (ushort)(uint)dataService.ReadUpdated("maxMotorSpeed");
            }
            // Speed resolution of the curve: with maxVel 3000, a step of 1 gives 3000 samples and
            // a step of 0.5 gives 6000.
            velStep = 1f;
            // These strings must match the literals compared in CalculateCommandExecuted and
            // ExportToFwLUTCommandCanExecute, because the curve type is chosen by string equality.
            curveTypes = new List<string>();
            curveTypes.Add("Iq Vs speed");
            curveTypes.Add("Id Vs speed");

            // Export is offered only when the drive has the field-weakening table objects, tested
            // through the first entry.
            if (Axis.OD.findObject("fwLUTIn[0]") != null)
            {
                isFWLUTAvailable = true;
            }
            else
            {
                isFWLUTAvailable = false;
            }
        }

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
                // The value is always kept locally; it is passed on only when the constructor
                // found motorCurveRtt, and the other parameter setters follow the same rule.
                if (updateRtt)
                {
                    this.UpdateObjectDictionary("Rtt", value);
                }
            }
        }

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
                if (updateLtt)
                {
                    this.UpdateObjectDictionary("Ltt", value);
                }
            }
        }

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
                if (updateE1000)
                {
                    this.UpdateObjectDictionary("E1000", value);
                }
            }
        }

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
                if (updateMaxCur)
                {
                    this.UpdateObjectDictionary("Imax", value);
                }
            }
        }

        public ushort Vbus
        {
            get
            {
                return vbus;
            }
            set
            {
                vbus = (ushort)value;
                OnPropertyChanged("Vbus");
                if (updateVbus)
                {
                    this.UpdateObjectDictionary("Vbus", value);
                }
            }
        }

        public ushort MaxVel
        {
            get
            {
                return maxVel;
            }
            set
            {
                maxVel = (ushort)value;
                OnPropertyChanged("MaxVel");
                if (updateMaxVel)
                {
                    this.UpdateObjectDictionary("MaxVel", value);
                }
            }
        }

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

        private string curveTypeGraph = "Iq Vs speed";

        public string CurveTypeGraph
        {
            get
            {
                return curveTypeGraph;
            }
            set
            {
                curveTypeGraph = value;
                // Dropping the points disables export until the curve is recalculated, so a table
                // is never built from the other curve type.
                velPoints = null;
                currentPoints = null;
                OnPropertyChanged("CurveTypeGraph");
            }
        }

        public List<string> CurveTypes
        {
            get
            {
                return curveTypes;
            }
            set
            {
                curveTypes = value;
                OnPropertyChanged("CurveTypes");
            }
        }

        public ICommand CalculateCommand
        {
            get
            {
                if (calculateCommand == null)
                {
                    // Created on first access and reused afterwards, so bindings always see the
                    // same command instance.
                    this.calculateCommand = new DelegateCommand(this.CalculateCommandExecuted, this.CalculateCommandCanExecute);
                }

                return this.calculateCommand;
            }
        }
        private bool CalculateCommandCanExecute()
        {
            // Every input must be nonzero; velStep > 0 also guards the division maxVel / velStep.
            // maxVel is not checked, and 0 yields an empty curve.
            return nPoles != 0 && rtt != 0 && ltt != 0 && imax != 0 && e1000 != 0 && vbus != 0 && velStep > 0;
        }

        private void CalculateCommandExecuted()
        {
            // The count is truncated, so the last sample lies below maxVel: maxVel 3000 with step
            // 1 gives speeds 0 to 2999, and step 7 gives 428 samples ending at 2989.
            var velArraySize = (int)(maxVel / velStep);
            iArray = new double[velArraySize];
            // Iq Values
            if (curveTypeGraph.Equals("Iq Vs speed"))
            {
                for (int i = 0; i < velArraySize; i++)
                {
                    // Resistance and inductance are halved and inductance is divided by 1000
                    // before use; sample i is taken at velocity velStep × i.
                    iArray[i] = getIQCurrent(ltt * 0.5f / 1000, rtt * 0.5, e1000, nPoles, imax, vbus, velStep * i);
                }
            }
            else // Id Values
            {
                // Id is what remains of the current limit once Iq is taken, sqrt(imax² − iq²);
                // e.g. imax 10 and iq 6 give 8. getIQCurrent returns a sine times imax or times a
                // smaller value, so iq² does not exceed imax² and the root stays real.
                for (int i = 0; i < velArraySize; i++)
                {
                    double iq = getIQCurrent(ltt * 0.5 / 1000, rtt * 0.5, e1000, nPoles, imax, vbus, velStep * i);
                    // Negative Iq counts as zero, which makes Id equal to imax.
                    if (iq < 0)
                        iq = 0;

                    iArray[i] = Math.Sqrt(imax * imax - (iq * iq));
                }
            }
            // Fresh empty lists for DrawChartSurface to fill. They become non-null here even if
            // nothing gets drawn, and that alone satisfies the export check.
            velPoints = new List<double>();
            currentPoints = new List<double>();
            this.ViewModelName = "Motor Curve";

            DrawChartSurface();
        }
        #region Export to fwLUT
        public ICommand ExportToFwLUTCommand
        {
            get
            {
                if (exportToFwLUTCommand == null)
                {
                    this.exportToFwLUTCommand = new DelegateCommand(this.ExportToFwLUTCommandExecuted, this.ExportToFwLUTCommandCanExecute);
                }

                return this.exportToFwLUTCommand;
            }
        }

        private bool ExportToFwLUTCommandCanExecute()
        {
            // Only an Id curve calculated since the last curve-type change can be exported.
            return curveTypeGraph.Equals("Id Vs speed") == true && velPoints != null && currentPoints != null;
        }

        /// <summary>
        /// Builds eight breakpoints from the charted Id curve, from the speed where Id first
        /// becomes significant up to maxVel, and writes them through dataService to the fwLUTIn and fwLUTOut
        /// entries.
        /// </summary>
        private void ExportToFwLUTCommandExecuted()
        {
            double fwVelStart = 0;
            float[] eLUTInVel = new float[8];
            float[] eLUTOutCur = new float[8];

            // The first resampled point with |Id| above 0.5 sets the start speed; if no point
            // passes, the method returns without writing anything.
            if (currentPoints.Count == 0)
            {
                return;
            }
            for (int i = 0; i < currentPoints.Count; i++)
            {
                if (Math.Abs(currentPoints.ElementAt(i)) > 0.5)
                {
                    fwVelStart = velPoints.ElementAt(i);
                    break;
                }
                else if (i == currentPoints.Count - 1)
                {
                    return;
                }
            }

            // Seven equal gaps give eight targets from the start speed to maxVel; e.g. start 1500
            // and maxVel 3000 give a step of about 214.3 and targets 1500, 1714.3 … 3000.
            double stepLUT = (maxVel - fwVelStart) / 7;

            for (int i = 0; i < 8; i++)
            {
                // Each target takes the first resampled point at or above it, so the stored speeds
                // are actual chart points rather than the targets. A target beyond the last point
                // takes the last point.
                for (int j = 0; j < velPoints.Count; j++)
                {
                    if (velPoints.ElementAt(j) >= fwVelStart + i * stepLUT)
                    {
                        eLUTInVel[i] = (float)velPoints.ElementAt(j);
                        eLUTOutCur[i] = (float)currentPoints.ElementAt(j);
                        break;
                    }
                    else if (j == velPoints.Count - 1)
                    {
                        eLUTInVel[i] = (float)velPoints.ElementAt(velPoints.Count - 1);
                        eLUTOutCur[i] = (float)currentPoints.ElementAt(currentPoints.Count - 1);
                    }
                }
            }

            for (int i = 0; i < 8; i++)
            {
                dataService.Write("fwLUTIn[" + i + "]", eLUTInVel[i]);
                // Speeds are written as charted, while currents are multiplied by −1.414, so the
                // table holds negated values.
                dataService.Write("fwLUTOut[" + i + "]", eLUTOutCur[i] * -1.414f);
            }
        }
        #endregion

        #region Chart

        private DoubleRange _xVisibleRange;
        private DoubleRange _yVisibleRange;
        private IDataSeriesSet<double, double> _chartDataSet;
        private ModifierType _chartModifier;

        private void SetModifier(ModifierType modifierType)
        {
            ChartModifier = modifierType;
        }

        /// <summary>
        /// Derived from ChartModifier, which is why the ChartModifier setter raises this change
        /// too.
        /// </summary>
        public bool IsRolloverModifier { get { return this.ChartModifier == ModifierType.Rollover; } }

        public ActionCommand SetRolloverModifierCommand
        {
            get
            {
                // Each get builds a new command; the five commands differ only in the modifier
                // they select.
                return new ActionCommand(() =>
                {
                    this.SetModifier(ModifierType.Rollover);
                });
            }
        }
        public ActionCommand SetCursorModifierCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    this.SetModifier(ModifierType.CrosshairsCursor);
                });
            }
        }
        public ActionCommand SetRubberBandZoomModifierCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    this.SetModifier(ModifierType.RubberBandZoom);
                });
            }
        }
        public ActionCommand SetZoomPanModifierCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    this.SetModifier(ModifierType.ZoomPan);
                });
            }
        }
        public ActionCommand SetNullModifierCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    this.SetModifier(ModifierType.Null);
                });
            }
        }

        /// <summary>
        /// Invoked at the end of DrawChartSurface, when set, after the chart data and axis ranges
        /// have been published.
        /// </summary>
        public RefreshUI refreshUI { get; set; }

        public IDataSeriesSet<double, double> ChartData
        {
            get
            {
                return _chartDataSet;
            }
            set
            {
                _chartDataSet = value;
                this.OnPropertyChanged("ChartData");
            }
        }

        public DoubleRange XVisibleRange
        {
            get
            {
                return _xVisibleRange;
            }
            set
            {
                // Equal ranges are ignored so that no redundant change notification is raised.
                if (_xVisibleRange == value)
                {
                    return;
                }
                _xVisibleRange = value;
                this.OnPropertyChanged("XVisibleRange");
            }
        }

        public DoubleRange YVisibleRange
        {
            get
            {
                return _yVisibleRange;
            }
            set
            {
                if (_yVisibleRange == value)
                {
                    return;
                }
                _yVisibleRange = value;
                this.OnPropertyChanged("YVisibleRange");
            }
        }

        public ModifierType ChartModifier
        {
            get
            {
                return _chartModifier;
            }
            set
            {
                _chartModifier = value;
                this.OnPropertyChanged("ChartModifier");
                this.OnPropertyChanged("IsRolloverModifier");
            }
        }

        /// <summary>
        /// Set to yellow by DrawChartSurface, which raises its change by hand because this
        /// auto-property does not notify.
        /// </summary>
        public System.Windows.Media.Color Channel1Color { get; set; }

        /// <summary>
        /// Returns one point of the Iq curve: the current amplitude at the given velocity, found by
        /// combining the back-EMF, the voltage drop across the winding impedance at imax, and the
        /// available voltage.
        /// </summary>
        private static double getIQCurrent(double inductance, double resistance, double e1000, double polenum, double imax, double vbus, double velocity)
        {
            double iqCurrentenOut;
            double factor;
            double angle1;
            double angle2;
            double theta;
            double phazUmax;
            double z;
            double MotorCurrentAmplitude;
            double Brackets;
            double ke_1000;
            double ratedcur_A;
            double wem;

            ratedcur_A = imax;
            // Back-EMF at this velocity: e1000 × velocity / 1000 / √3; e.g. e1000 100 at velocity
            // 1000 gives about 57.7.
            ke_1000 = e1000 * velocity / 1000 / Math.Sqrt(3);
            // Electrical angular speed: velocity / 60 × pole pairs × 2π, with π taken as 3.14;
            // e.g. 3000 with 8 poles gives 50 × 4 × 6.28 = 1256.
            wem = velocity / 60 * (polenum / 2) * 2 * 3.14;
            // Squared impedance magnitude R² + (ωL)², shared by the impedance drop, the quadratic
            // below and iq_Umax.
            z = resistance * resistance + wem * wem * inductance * inductance;

            factor = Math.Sqrt(z) * ratedcur_A;

            phazUmax = vbus;

            // Law-of-cosines form (a² + b² − c²) / 2ab, with a the back-EMF, b the drop at imax
            // and c = vbus / √6. Results above 1 give angle1 0 and results below −1 give 4, so
            // Acos only ever sees [−1, 1].
            Brackets = (ke_1000 * ke_1000 + factor * factor - phazUmax * phazUmax / 6) / 2 / ke_1000 / factor;
            if (Brackets > 1)
                angle1 = 0;
            else if (Brackets < -1)
            {
                angle1 = 4;
            }
            else
            {
                angle1 = Math.Acos(Brackets);
            }

            // Angle whose tangent is vbus / √6 divided by the back-EMF.
            angle2 = Math.Atan(phazUmax / ke_1000 / Math.Sqrt(6));
            // K is the positive root of z·K² + A·K + B = 0 by the quadratic formula, and 0 when
            // the discriminant is not positive; iq_Tmin then floors it at 0.
            var A = 2 * ke_1000 * resistance;
            var B = ke_1000 * ke_1000 - phazUmax / Math.Sqrt(6) * (phazUmax / Math.Sqrt(6));
            double K;
            if (A * A - 4 * z * B > 0)
                K = (-A + Math.Sqrt(A * A - 4 * z * B)) / 2 / z;
            else
                K = 0;

            double iq_Tmin;
            double iq_Umax;
            if (K > 0)
                iq_Tmin = K;
            else
                iq_Tmin = 0;

            double reaktance = wem * inductance;
            // Impedance angle atan(R / ωL), subtracted from whichever angle is chosen below.
            theta = Math.Atan(resistance / reaktance);

            // When angle1 exceeds angle2 the angle is angle1 − theta, or 1.57075 if iq_Tmin is
            // above imax; otherwise it is angle2 − theta. iqCurrentenOut holds this angle in
            // radians, not a current.
            if (angle1 > angle2)
            {
                if (iq_Tmin > ratedcur_A)
                {
                    iqCurrentenOut = 1.57075;
                }
                else
                {
                    iqCurrentenOut = angle1 - theta;
                }
            }
            else
            {
                iqCurrentenOut = angle2 - theta;
            }

            // Current that the available voltage plus the back-EMF could drive through the
            // impedance: sqrt(ke² + vbus²/6) / |Z|.
            iq_Umax = Math.Sqrt(ke_1000 * ke_1000 + phazUmax * phazUmax / 6) / Math.Sqrt(resistance * resistance + wem * wem * inductance * inductance);

            // The amplitude is sin(angle) × imax when angle1 > angle2, sin(angle) × iq_Umax when
            // that voltage-limited current is below imax, and sin(angle1 − theta) × imax
            // otherwise.
            if (angle1 > angle2)
            {
                MotorCurrentAmplitude = Math.Sin(iqCurrentenOut) * ratedcur_A;
            }
            else if (iq_Umax < ratedcur_A)
            {
                MotorCurrentAmplitude = Math.Sin(iqCurrentenOut) * iq_Umax;
            }
            else
            {
                MotorCurrentAmplitude = Math.Sin(angle1 - theta) * ratedcur_A;
            }

            return MotorCurrentAmplitude;
        }

        /// <summary>
        /// Resamples iArray into about 101 evenly spaced points from 0 to the top speed by linear
        /// interpolation, keeps them in velPoints and currentPoints, and publishes them as one
        /// series with fitted axis ranges. Both lists must already be non-null, which
        /// CalculateCommandExecuted ensures.
        /// </summary>
        private void DrawChartSurface()
        {
            // Create a DataSeriesSet containing one or more DataSeries. With SciChart the 
            // ChartSeries all attach to a DataSeries through Binding, using the DataMappings.
            _chartDataSet = new DataSeriesSet<double, double>();

            velPoints.Clear();
            currentPoints.Clear();

            var velArray = new List<int>();
            var curArray = new List<double>();

            for (int loop = 0; loop < iArray.Length; loop++)
            {
                // Speeds are rounded to whole numbers, so with a fractional velStep neighbouring
                // samples can share a speed; interpolate returns y0 for equal x.
                velArray.Add((int)Math.Round(velStep * loop));
                curArray.Add(iArray[loop]);
            }

            if (velArray.Count > 0)
            {
                // interpolate multiple points
                int maxVel = velArray.Max();
                // One hundredth of the top speed; e.g. a top speed of 2999 gives a step of 29.99.
                double interPolPoints = maxVel / 100.0;
                // velArray[0] is always 0 here, so (0, 0) is added only when the top speed rounds
                // to 0 and the loop below is skipped.
                if (velArray[0] != 0 || interPolPoints == 0)
                {
                    velPoints.Add(0);
                    currentPoints.Add(0);
                }
                // Normally 101 targets, from 0 to the top speed in 100 steps; accumulated rounding
                // of the double step decides whether the last one still falls inside. The
                // interPolPoints test stops a zero step from looping.
                for (double i = 0; interPolPoints != 0 && i <= maxVel; i += interPolPoints)
                {
                    int pos = 0;
                    // pos ends at the first sample whose speed is at least the target, and the
                    // segment from the sample before it is interpolated. At pos 0 both ends are
                    // the same sample, so that sample's value is used.
                    foreach (var x in velArray)
                    {
                        if (x < i)
                        {
                            pos++;
                            continue;
                        }
                        else
                        {
                            double x0 = velArray[Math.Max(0, (pos - 1))];
                            double y0 = curArray[Math.Max(0, (pos - 1))];
                            double x1 = velArray[pos];
                            double y1 = curArray[pos];
                            double res = interpolate(x0, y0, x1, y1, i);
                            velPoints.Add(i);
                            currentPoints.Add(res);
                            break;
                        }
                    }
                }
                var series1 = _chartDataSet.AddSeries();
                series1.SeriesName = "Current [Arms]";
                series1.Append(
                    velPoints,
                    currentPoints);

                Channel1Color = System.Windows.Media.Colors.Yellow;
                this.OnPropertyChanged("Channel1Color");
                // _chartDataSet was assigned directly, bypassing the ChartData setter, so its
                // change is raised here.
                this.OnPropertyChanged("ChartData");
                // The Y axis spans 0 to 5% above the highest current; the X axis spans the
                // resampled speeds.
                YVisibleRange = new DoubleRange(0, currentPoints.Max() * 1.05);
                XVisibleRange = new DoubleRange(velPoints.Min(), velPoints.Max());
                this.OnPropertyChanged("YVisibleRange");
                this.OnPropertyChanged("XVisibleRange");

                if (this.refreshUI != null)
                {
                    this.refreshUI();
                }
            }
        }
        /// <summary>
        /// Linear Lagrange interpolation through (x0, y0) and (x1, y1); e.g. (0, 10) and (100, 20)
        /// at 25 give 7.5 + 5 = 12.5. Equal x values return y0 instead of dividing by zero.
        /// </summary>
        private double interpolate(double x0, double y0,
                     double x1, double y1,
                     double x)
        {
            // Calculate value of next
            // dependent variable using
            // Lagrange's Formula
            if (x0 - x1 == 0)
            {
                return y0;
            }
            double y = y0 * (x - x1) / (x0 - x1) +
                       y1 * (x - x0) / (x1 - x0);

            return y;
        }

        #endregion
    }
}
