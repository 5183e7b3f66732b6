/*
 * Fits a calibration curve to x/y points through an MCFITSLib fit object, then interpolates with
 * it, builds plot and report data from it, and scores each point's percent recovery against it.
 * Setup comes first: weights, fixed parameters, estimate method, log flags, range and replicate
 * options are all stored on the instance. One fit-selecting method, either called directly or
 * chosen by name through FitMethod, then creates the fit object and runs the private Fit. Fit
 * pushes the points and settings into that object and runs it, and only one fit is allowed per
 * instance. The query, plotting and recovery members all read the fit object, so they need a fit
 * method to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.Utility;
using MCFITSLib;
using AssayPlugIns.Utility.CurveFits;
using AssayRun;

namespace AssayPlugIns.Analysis
{
    public class MantaFit
    {
        /// <summary>
        /// Holds one inverse-interpolation outcome: either valid with an x value, or invalid with a
        /// POLATECODE and a display message. In the invalid case x stays at its default of 0.
        /// </summary>
        public class MantaPolationResult
        {
            public readonly POLATECODE polateCode;
            public readonly string message;
            public readonly double x;
            public readonly bool valid;

            public MantaPolationResult(POLATECODE polateCode, string message)
            {
                this.polateCode = polateCode;
                this.message = message;
                valid = false;
            }

            public MantaPolationResult(double x)
            {
                this.x = x;
                valid = true;
            }
        }

        /// <summary>
        /// Because this is an iterator, the length check runs on first enumeration, not at the
        /// call. The constructor below forces it with ToList, so mismatched arrays throw during
        /// construction.
        /// </summary>
        public static IEnumerable<FitPoint> ToEnumerableFitPoint(double[] x, double[] y)
        {
            if (x.Length != y.Length) throw new ArgumentException();
            for (int i = 0; i < x.Length; i++)
            {
                yield return new FitPoint(x[i], y[i]);
            }
        }

        public MantaFit(double[] x, double[] y)
            : this(ToEnumerableFitPoint(x, y).ToList())
        {
        }

        /// <summary>
        /// Set inside Fit, before the library fit runs, so even a failed fit blocks any further fit
        /// on this instance.
        /// </summary>
        private bool fitAlready = false;
        /// <summary>
        /// Defaults: no weights, no fixed parameters or estimates, extrapolation on and zero log
        /// smoothness; every setting the fit reads must be changed before a fit method is called.
        /// </summary>
        public MantaFit(List<FitPoint> dataPoints)
        {
            this.dataPoints = dataPoints;
            this.fixedParameters = new List<FitParameter>();
            this.parameterEstimates = new List<FitParameter>();
            this.useWeights = false;
            InitialEstimateMethod = ParameterOptimisationInitialEstimateMethod.Default;
            ExtrapolationEnabled = true;
            LogSmoothness = 0.0;
        }

        /// <summary>
        /// Returns the weight for one point; it is called once per data point when the fit's points
        /// are added.
        /// </summary>
        public delegate double SetWeight(double x, double y);

        /// <summary>
        /// A null weight function leaves the instance unweighted, exactly as the one-argument
        /// constructor does.
        /// </summary>
        public MantaFit(List<FitPoint> dataPoints, SetWeight setWeightFn)
            : this(dataPoints)
        {
            if (setWeightFn != null)
            {
                this.useWeights = true;
                this.setWeightFn = setWeightFn;
            }
        }

        #region Fit Methods

        /// <summary>
        /// Each fit method below replaces the fit object and then runs the shared Fit, which throws
        /// if this instance has already been fitted.
        /// </summary>
        public bool LinearRegression()
        {
            fit = new MCFITSLib.MCLinearRegression();
            return Fit();
        } // end of LinearRegression fit method

        private bool Exponential()
        {
            fit = new MCFallingExponential();
            return Fit();
        } // end of Exponential fit method

        private bool MichaelisMenten()
        {
            fit = new MCMichaelisMenten();
            return Fit();
        } // end of MichaelisMenten fit method

        /// <summary>
        /// The order goes to the polynomial object before Fit adds any points.
        /// </summary>
        private bool Polynomial(int order)
        {
            IMCPolynomial poly = new MCPolynomial();
            poly.SetOrder(order);
            fit = poly;
            return Fit();
        } // end of Polynomial fit method

        /// <summary>
        /// Uses exact double equality, so 1.0 and 1.0000001 count as different x values.
        /// </summary>
        private bool AreAllXDataPointsUnique()
        {
            IEnumerable<double> xDatapoints = DataPoints.Select(point => point.X);
            return (xDatapoints.Distinct().Count() == xDatapoints.Count());
        }

        /// <summary>
        /// The uniqueness check runs before the fit object is created, so replicates are averaged,
        /// or rejected, before any point reaches the library.
        /// </summary>
        public bool PointToPoint()
        {
            CheckOrFixXDataPointsUnique();
            fit = new MCFITSLib.MCPointToPoint();
            return Fit();
        } // end of Point-to-Point fit method

        /// <summary>
        /// LogSmoothness is passed to the spline before fitting, so it must be set before this
        /// call.
        /// </summary>
        public bool CubicSpline()
        {
            CheckOrFixXDataPointsUnique();
            fit = new MCFITSLib.MCCubicSpline();
            IMCCubicSpline iCubicSpline = fit as IMCCubicSpline;
            if (iCubicSpline == null)
            {
                throw new InvalidProgramException("Could not find IMCCubicSpline on MCCubicSpline");
            }
            iCubicSpline.SetLogSmoothness(LogSmoothness);
            return Fit();
        } // end of Cubic Spline fit method

        /// <summary>
        /// Averages replicated x values when IfFitRequiresReplaceReplicatedXValuesWithYAverage is
        /// true, and otherwise throws. When it runs first, from PointToPoint or CubicSpline, the
        /// fit field is still null, so the message reads "this fit".
        /// </summary>
        private void CheckOrFixXDataPointsUnique()
        {
            bool allXDataPointsAreUnique = AreAllXDataPointsUnique();
            if (IfFitRequiresReplaceReplicatedXValuesWithYAverage)
            {
                if (!allXDataPointsAreUnique)
                {
                    ModifyDataPointsToAverageYOfReplicatedXValues();
                }
            }
            else
            {
                if (!allXDataPointsAreUnique)
                {
                    throw new ArgumentException(String.Format("With {0} all X points must be unique. Use average of calibrators instead of replicates. ", fit == null ? "this fit" : FitName));
                }
            }
        }

        private void ModifyDataPointsToAverageYOfReplicatedXValues()
        {
            // Example: (1,2), (1,4), (2,5) becomes (1,3), (2,5). The field now points to a new
            // list, so a list taken earlier from DataPoints is no longer the one that gets fitted.
            dataPoints = DataPoints.GroupBy(point => point.X).Select(g => new FitPoint(g.Key, g.Average(point => point.Y))).ToList();
        }

        /// <summary>
        /// Reads the fit object, so it throws before any fit method has run.
        /// </summary>
        public string FitName
        {
            get { return fit.Name; }
        }

        public bool FourParameterLogistic()
        {
            fit = new MCFourParameter();
            return Fit();
        }

        public bool FiveParameterLogistic()
        {
            fit = new MCFiveParameter();
            return Fit();
        }

        #endregion

        #region Fit Utility Methods

        /// <summary>
        /// Narrows the fit's x range after fitting. Fit itself does this with the calibrator span
        /// when ExtrapolationEnabled is false.
        /// </summary>
        public void SetNewRange(double xMin, double xMax)
        {
            fit.SetNewXRange(xMin, xMax);
        }

        /// <summary>
        /// The bounds below are captured only inside Fit, so this flag must be true before the fit
        /// method runs. If it is set later, both bounds stay at 0.
        /// </summary>
        public bool RejectYValuesOutsideCalibrators { get; set; }
        public double YRangeMax { get; private set; }
        public double YRangeMin { get; private set; }

        /// <summary>
        /// The calibrator texts mark y values rejected by the calibrator range check, and the curve
        /// texts mark y values the fit object itself reported as out of range.
        /// </summary>
        static readonly private string aboveCalibrators = "> Calibrators";
        static readonly private string belowCalibrators = "< Calibrators";
        static readonly private string belowCurveText = "< Curve";
        static readonly private string aboveCurveText = "> Curve";

        public static string TextBelowCalibrators { get { return belowCalibrators; } }
        public static string TextAboveCalibrators { get { return aboveCalibrators; } }

        public static string TextBelowCurve { get { return belowCurveText; } }
        public static string TextAboveCurve { get { return aboveCurveText; } }

        /// <summary>
        /// Matches only the two curve texts; the calibrator texts return false.
        /// </summary>
        public static bool IsTextOutOfRange(string s)
        {
            return s == belowCurveText || s == aboveCurveText;
        }

        /// <summary>
        /// The comparisons are strict, so a y equal to a calibrator bound goes on to the fit.
        /// Example: calibrator y values span 0.1 to 2.0, and y = 2.5 returns POLATECODE_YGTRANGE
        /// with "&gt; Calibrators". If the fit itself reports YGTRANGE, the text is "&gt; Curve"
        /// instead.
        /// </summary>
        public MantaPolationResult CalculateX(double y)
        {
            if (RejectYValuesOutsideCalibrators)
            {
                if (y > YRangeMax)
                {
                    return new MantaPolationResult(POLATECODE.POLATECODE_YGTRANGE, aboveCalibrators);
                }
                else if (y < YRangeMin)
                {
                    return new MantaPolationResult(POLATECODE.POLATECODE_YLTRANGE, belowCalibrators);
                }
            }
            POLATECODE polateCode;
            double result = CalculateX(y, out polateCode);
            switch (polateCode)
            {
                case POLATECODE.POLATECODE_OK:
                    return new MantaPolationResult(result);
                case POLATECODE.POLATECODE_YLTRANGE:
                    return new MantaPolationResult(polateCode, belowCurveText);
                case POLATECODE.POLATECODE_YGTRANGE:
                    return new MantaPolationResult(polateCode, aboveCurveText);
                default:
                    return new MantaPolationResult(polateCode, "Could not calculate from fit.");
            }
        } // end of CalculateX fit method

        /// <summary>
        /// Wraps the result-object overload; on failure x is 0 and the message comes from the
        /// result, and on success the message is empty.
        /// </summary>
        public bool CalculateX(double y, out double x, out string message)
        {
            MantaPolationResult res = CalculateX(y);
            if (res.valid)
            {
                x = res.x;
                message = "";
                return true;
            }
            else
            {
                x = 0;
                message = res.message;
                return false;
            }
        }
        /// <summary>
        /// WARNING: Only intended for debugging use in testing. May still throw, but never quietly ignores polation issues
        /// </summary>
        /// <param name="x">x value to calculate y at</param>
        public double CalculateYIgnorePolationCode(double x)
        {
            POLATECODE ignore;
            return fit.CalculateY(x, out ignore);
        }

        // CalculateX fit method
        public double CalculateX(double y, out POLATECODE polateCode)
        {
            return fit.CalculateX(y, out polateCode);
        } // end of CalculateX fit method

        // CalculateY fit method
        public double CalculateY(double x, out POLATECODE polateCode)
        {
            return fit.CalculateY(x, out polateCode);
        } // end of CalculateY fit method

        /// <summary>
        /// The order matters: points go in first, then fixed parameters and estimates, which check
        /// indices against the fit's coefficient count. Log flags are copied only when true, so
        /// otherwise the fit object keeps its own setting. Returns true only for FITERRORCODE_OK;
        /// otherwise ErrorMessage explains the failure.
        /// </summary>
        private bool Fit()
        {
            if (fitAlready)
            {
                throw new System.InvalidProgramException("Fit should only be called once.  To fit again create a new MantaFit instance.  This restriction is imposed to ensure the state of a previous fit is not carries to subsequent fits.");
            }
            AddPoints();
            SetAnyFixedParameters();
            SetAnyParameterEstimates();
            if (LogDataY) { fit.LogDataY = LogDataY; }
            if (LogDataX) { fit.LogDataX = LogDataX; }
            fitAlready = true;
            if (RejectYValuesOutsideCalibrators)
            {
                double[] ys = DataPoints.Select(point => point.Y).ToArray();
                YRangeMax = ys.Max();
                YRangeMin = ys.Min();
            }
            // With extrapolation off, the fit's x range is clamped to the smallest and largest
            // calibrator x.
            if (!ExtrapolationEnabled)
            {
                double[] xs = DataPoints.Select(point => point.X).ToArray();
                fit.SetNewXRange(xs.Min(), xs.Max());
            }
            return (fit.Fit() == FITERRORCODE.FITERRORCODE_OK);
        } // end of Fit fit method

        /// <summary>
        /// Weighted input needs a fit that supports point weighting, and otherwise throws before
        /// any point is added.
        /// </summary>
        private void AddPoints()
        {
            if (useWeights)
            {
                if (!fit.SupportsPointWeighting)
                {
                    throw new NotImplementedException(String.Format("The {0} fit method does not support weighting", fit.Name));
                }
                foreach (FitPoint point in DataPoints)
                {
                    double weight;
                    try
                    {
                        weight = setWeightFn(point.X, point.Y);
                    }
                    catch (Exception)
                    {
                        // Any exception from the weight function is replaced by one naming the
                        // point that failed.
                        throw new System.InvalidProgramException(String.Format("Weight Function exception with points ({0}, {1})", point.X, point.Y));
                    }
                    fit.AddWeightedPoint(point.X, point.Y, weight);
                }
            }
            else
            {
                foreach (var point in DataPoints)
                {
                    fit.AddPoint(point.X, point.Y);
                }
            }
        } // end of AddPoints fit method

        /// <summary>
        /// One report XML element per input point, in list order.
        /// </summary>
        public IEnumerable<XElement> CreateInputDataPoints()
        {
            foreach (FitPoint point in DataPoints)
            {
                yield return ReportXmlBuilder.CreateDataPointElement(point.X, point.Y);
            }
        }

        public IEnumerable<XElement> CreateFitLineDataPoints(double dMinX, double dMaxX, bool isXAxisLog, int numPointsOverride = 0)
        {
            return CreateFitLineDataPointsTuple(dMinX, dMaxX, isXAxisLog, numPointsOverride).Select(point => ReportXmlBuilder.CreateDataPointElement(point.Item1, point.Item2));
        }

        /// <summary>
        /// An iterator, so these argument checks and all the fit calls happen only when the
        /// sequence is enumerated.
        /// </summary>
        public IEnumerable<Tuple<double, double>> CreateFitLineDataPointsTuple(double dMinX, double dMaxX, bool isXAxisLog, int numPointsOverride = 0)
        {
            if (dMinX == dMaxX) { throw new InvalidProgramException(); }
            if (isXAxisLog)
            {
                if (dMinX <= 0) { throw new ArgumentException("MinX cannot be <= 0 with log X axis"); }
                if (dMaxX <= 0) { throw new ArgumentException("dMaxX cannot be <= 0 with log X axis"); }
            }

            // create fit data points
            int numPoints = 50;
            // A straight line needs only its two ends on a linear axis.
            if ((fit is IMCLinearRegression) && (!isXAxisLog)) { numPoints = 2; }
            // On a linear axis a point-to-point curve is its own data points, so those are
            // returned as they are, ignoring the range and numPointsOverride.
            if (!isXAxisLog && fit is IMCPointToPoint)
            {
                foreach (FitPoint point in DataPoints)
                {
                    yield return new Tuple<double, double>(point.X, point.Y);
                }
                yield break;
            }
            // Splines, and point-to-point on a log axis, get at least one sample per data point so
            // that no bend is skipped.
            if ((fit is IMCCubicSpline) || (fit is IMCPointToPoint))
            {
                int iNumPoints = DataPoints.Count();
                if (iNumPoints > numPoints) { numPoints = iNumPoints; }
            }
            if (numPointsOverride != 0)
            {
                numPoints = numPointsOverride;
            }

            if (dMinX == dMaxX)
            {
                yield return null;
                yield break;
            }
            double dX = double.NaN;
            double dY;
            double dXIncrement;
            if (!isXAxisLog)
            {
                dX = dMinX;
                // Example: min 0, max 10, 50 points gives a step of 10/49, about 0.204.
                // Accumulated rounding can stop the loop just short of max, so max is evaluated on
                // its own afterwards.
                dXIncrement = (dMaxX - dMinX) / (numPoints - 1);
                bool hasPlottedOne = false;
                for (; dX < dMaxX; dX += dXIncrement)
                {
                    if (CalculateYAndShouldPlot(dX, out dY))
                    {
                        hasPlottedOne = true;
                        yield return new Tuple<double, double>(dX, dY);
                    }
                    else if (!hasPlottedOne && BisectLeftMostPlottable(dX, dX + dXIncrement, out var first))
                    {
                        hasPlottedOne = true;
                        yield return first;
                    }
                }
                if (CalculateYAndShouldPlot(dMaxX, out dY))
                {
                    yield return new Tuple<double, double>(dMaxX, dY);
                }
            }
            else
            {
                double dLogMinX;
                double dLogMaxX;
                if (dMinX > 0) { dLogMinX = Math.Log10(dMinX); }
                else { dLogMinX = 0; }

                if (dMaxX > 0) { dLogMaxX = Math.Log10(dMaxX); }
                else { dLogMaxX = 0; }

                // Samples evenly in log10. Example: min 1, max 1000, 4 points gives a step of 1
                // and x values 1, 10, 100, 1000.
                dXIncrement = (dLogMaxX - dLogMinX) / (numPoints - 1);
                for (double dLogX = dLogMinX; dLogX <= dLogMaxX; dLogX += dXIncrement)
                {
                    dX = Math.Pow(10, dLogX);

                    // Rounding in Math.Pow can push the last sample a hair past max; this snaps it
                    // back or throws.
                    dX = CheckFloatingPointArithmetic(dMaxX, dX);

                    if (CalculateYAndShouldPlot(dX, out dY))
                    {
                        yield return new Tuple<double, double>(dX, dY);
                    }
                }
                // Comparing string forms stops max from being emitted twice when the loop already
                // ended on it.
                if (dX.ToString() != dMaxX.ToString())
                {
                    if (CalculateYAndShouldPlot(dMaxX, out dY))
                    {
                        yield return new Tuple<double, double>(dMaxX, dY);
                    }
                }
            }
            yield break;
        } // end of CreateFitLineDataPoints fit method

        /// <summary>
        /// An x above max is treated as max when both print the same default string; any larger
        /// overshoot throws.
        /// </summary>
        private static double CheckFloatingPointArithmetic(double dMaxX, double dX)
        {
            if (dX > dMaxX)
            { // Account for Floating Point Arithmetic
                if (dX.ToString() == dMaxX.ToString())
                {
                    dX = dMaxX;
                }
                else
                {
                    throw new InvalidProgramException();
                }
            }
            return dX;
        }

        /// <summary>
        /// Recursive search between xLeft and xRight for the leftmost x whose y can be plotted. It
        /// relies on xRight being plottable; when it is not, it returns false rather than keep
        /// searching. Recursion stops when the left end becomes plottable or the interval can no
        /// longer be halved, so each level halves the interval.
        /// </summary>
        private bool BisectLeftMostPlottable(double xLeft, double xRight, out Tuple<double, double> firstPlottable)
        {
            double yLeft;
            bool shouldPlotLeft = (CalculateYAndShouldPlot(xLeft, out yLeft));
            if (shouldPlotLeft)
            {
                firstPlottable = new Tuple<double, double>(xLeft, yLeft);
                return true;
            }

            double yRight;
            bool shouldPlotRight = CalculateYAndShouldPlot(xRight, out yRight);
            if (!shouldPlotRight)
            {
                // Result makes it seem like it should all be plot-able, but MANTA just isn't sure
                firstPlottable = null;
                return false;
            }

            // When the two ends are adjacent doubles, the midpoint equals one of them, and the
            // known-plottable right end is returned.
            double xMid = (xLeft + xRight) / 2;
            if (xMid <= xLeft || xMid >= xRight)
            {
                firstPlottable = new Tuple<double, double>(xRight, yRight);
                return true;
            }
            bool foundInLeftHalf = BisectLeftMostPlottable(xLeft, xMid, out firstPlottable);
            if (foundInLeftHalf)
            {
                return true;
            }

            // If the left half has no plottable point, the midpoint was not plottable; the right
            // half is not searched, and xRight is returned as a known plottable point.
            firstPlottable = new Tuple<double, double>(xRight, yRight);
            return true;
        }

        /// <summary>
        /// A null Hidden attribute or appearance is skipped by XElement. Each coefficient becomes
        /// an attribute named by the fit's coefficient name.
        /// </summary>
        public static XElement BuildCalculatedSeries(MantaFit mantaFit, string seriesName, bool hiddenSeries = false, XElement appearance = null)
        {
            return new XElement("Series",
                                    new XAttribute("Name", seriesName),
                                    new XAttribute("Type", "Calculated"),
                                    hiddenSeries ? new XAttribute("Hidden", "true") : null,
                                    appearance,
                                    new XElement("Equation",
                                        new XAttribute("Type", ConvertMantaFitToEquationName(mantaFit)),
                                        mantaFit.GetCoeffs().Select(coeff => new XAttribute(coeff.Item1, coeff.Item2))

                                    )
                                );
        }

        /// <summary>
        /// Maps the library's fit names onto equation type names. A polynomial is accepted only
        /// with 4 coefficients (cubic) or 3 (quadratic), and any other fit's name is passed through
        /// unchanged.
        /// </summary>
        public static string ConvertMantaFitToEquationName(MantaFit mantaFit)
        {
            string equationType = mantaFit.FitName;
            switch (equationType)
            {
                case "Four Parameter":
                    return "4PL";
                case "Five Parameter":
                    return "5PL";
                case "Polynomial":
                    if (mantaFit.NumCoeffs == 4)
                    {
                        return "CubicRegression";
                    }
                    else if (mantaFit.NumCoeffs == 3)
                    {
                        return "QuadraticRegression";
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                default:
                    return equationType;
            }
        }

        // CalculateYAndShouldPlot fit method
        public bool CalculateYAndShouldPlot(double dX, out double dY)
        {
            POLATECODE polateCode;
            dY = fit.CalculateY(dX, out polateCode);
            // A NaN y is never plotted, whatever code came with it.
            if (double.IsNaN(dY))
            {
                return false;
            }

            switch (polateCode)
            {
                // Out-of-range codes still come with a computed y, so the curve is drawn beyond
                // the calibrators.
                case POLATECODE.POLATECODE_OK:
                case POLATECODE.POLATECODE_YLTRANGE:
                case POLATECODE.POLATECODE_YGTRANGE:
                // POLATECODE_MULTIXWITHINRANGE means "Points with the same X value -- 
                // calculate min y".  Plot it anyway.
                case POLATECODE.POLATECODE_MULTIXWITHINRANGE:
                    return true;
                default:
                    return false;
            }
        } // end of CalculateY fit method

        /// <summary>
        /// Unlike the y direction, only POLATECODE_OK counts as usable here.
        /// </summary>
        public bool CalculateXAndShouldPlot(double dY, out double dX)
        {
            POLATECODE polateCode;
            dX = fit.CalculateX(dY, out polateCode);
            switch (polateCode)
            {
                case POLATECODE.POLATECODE_OK:
                    return true;
                default:
                    return false;
            }
        }

        public double GetCoeffValByName(string coeffName)
        {
            return fit.get_CoeffValByName(coeffName);
        }

        public double GetCoeffVal(int coeffNum)
        {
            return fit.get_CoeffVal(coeffNum);
        }

        /// <summary>
        /// Each goodness accessor reads one measure from the fit object after fitting.
        /// </summary>
        public double GetR2()
        {
            return fit.get_GoodnessOfFit(GOODNESSFITTYPE.GOODNESSFITTYPE_R2);
        }

        public double GetR()
        {
            return fit.get_GoodnessOfFit(GOODNESSFITTYPE.GOODNESSFITTYPE_R);
        }

        public double GetMse()
        {
            return fit.get_GoodnessOfFit(GOODNESSFITTYPE.GOODNESSFITTYPE_MSE);
        }

        public double GetSyx()
        {
            return fit.get_GoodnessOfFit(GOODNESSFITTYPE.GOODNESSFITTYPE_SYX);
        }

        public double GetSs()
        {
            return fit.get_GoodnessOfFit(GOODNESSFITTYPE.GOODNESSFITTYPE_SS);
        }

        /// <summary>
        /// Coefficient indices are 1-based and run up to the fit's NumCoeffs.
        /// </summary>
        public IEnumerable<Tuple<string, double>> GetCoeffs()
        {
            int numCoeffs = fit.NumCoeffs;
            for (int coeffNum = 1; coeffNum <= numCoeffs; coeffNum++)
            {
                string attName = fit.get_CoeffName(coeffNum);
                double value = fit.get_CoeffVal(coeffNum);
                yield return new Tuple<string, double>(attName, value);
            }
        }

        /// <summary>
        /// Also 1-based; the fit's indexer turns the position into the goodness type whose value is
        /// read.
        /// </summary>
        public IEnumerable<Tuple<string, double>> GetMeasuresOfGoodnessOfFit()
        {
            int numValidGOFs = fit.NumMeasuresOfGoodnessOfFit;
            for (int i = 1; i <= numValidGOFs; i++)
            {
                string description = fit.get_GoodnessOfFitDesc(i);
                double value = fit.get_GoodnessOfFit(fit[i]);
                yield return new Tuple<string, double>(description, value);
            }
        }

        public void GetDataPointsMinMaxY(out double minY, out double maxY)
        {
            double[] ys = DataPoints.Select(point => point.Y).ToArray();
            // Throws on an empty point list, since Min and Max would fail anyway.
            if (!ys.Any()) { throw new InvalidProgramException(); }
            minY = ys.Min();
            maxY = ys.Max();
        }

        /// <summary>
        /// Accepts spaced and unspaced spellings for some fits. Quadratic through order-5
        /// regressions map to polynomial orders 2 to 5, and any unknown name throws
        /// NotImplementedException.
        /// </summary>
        public bool FitMethod(string fitMethod)
        {
            switch (fitMethod)
            {
                case "Linear Regression":
                case "LinearRegression":
                    return this.LinearRegression();
                case "4PL":
                    return FourParameterLogistic();
                case "5PL":
                    return FiveParameterLogistic();
                case "CubicSpline":
                case "Cubic Spline":
                    return CubicSpline();
                case "Falling Exponential":
                case "FallingExponential":
                    return Exponential();
                case "Point-to-Point":
                case "PointToPoint":
                    return PointToPoint();
                case "MichaelisMenten":
                case "Michaelis-Menten":
                    return MichaelisMenten();
                case "QuadraticRegression":
                    return Polynomial(2);
                case "CubicRegression":
                case "Cubic Regression":
                    return Polynomial(3);
                case "PolynomialOrder4Regression":
                    return Polynomial(4);
                case "PolynomialOrder5Regression":
                    return Polynomial(5);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Accepts both the FitMethod keys and the library fit names such as "Four Parameter",
        /// because ErrorMessage passes FitName here. Unknown names return 2.
        /// </summary>
        public static int GetNumRequiredUniqueStandards(string fitMethod)
        {
            switch (fitMethod)
            {
                case "Linear Regression":
                case "LinearRegression":
                case "QuadraticRegression":
                case "PointToPoint":
                    return 2;
                case "CubicSpline":
                case "Cubic Spline":
                case "CubicRegression":
                case "MichaelisMenten":
                case "FallingExponential":
                    return 3;
                case "Four Parameter":
                case "4PL":
                case "PolynomialOrder4Regression":
                    return 4;
                case "Five Parameter":
                case "5PL":
                case "PolynomialOrder5Regression":
                    return 5;
                default:
                    return 2;
            }
        }

        public string ErrorMessage
        {
            get
            {
                // The library's 4- and 5-point messages are replaced with a standards message
                // built from this fit's name.
                switch (fit.FitErrorMessage)
                {
                    case "There must be at least 4 data points with non-zero weight.":
                    case "There must be at least 5 data points with non-zero weight.":
                        return GetWarningMessageForNotEnoughStandards();
                    default:
                        return fit.FitErrorMessage;
                }
            }
        }

        public string GetWarningMessageForNotEnoughStandards()
        {
            return GetWarningMessageForNotEnoughStandards(this.FitName);
        }

        /// <summary>
        /// Example: "Four Parameter" needs 4, so the message reads "less than 4 usable standards".
        /// </summary>
        public static string GetWarningMessageForNotEnoughStandards(string fitName)
        {
            int requiredUniqueStandards = GetNumRequiredUniqueStandards(fitName);
            return String.Format("The curve fit cannot be performed.  This is because there are less than {0} usable standards.  To resolve this, remove any flagged standards before trying again. ", requiredUniqueStandards);
        }

        #endregion

        /// <summary>
        /// Every fixed index must be between 1 and NumCoeffs, or the fit throws. UseFixedParams is
        /// switched on only after all values are set.
        /// </summary>
        private void SetAnyFixedParameters()
        {
            if (fixedParameters.Count > 0)
            {
                if (!fit.SupportsParamFix)
                {
                    throw new NotImplementedException(String.Format("The {0} fit method does not support parameter fixing.", fit.Name));
                }
                int numCoeffs = fit.NumCoeffs;
                foreach (var param in fixedParameters)
                {
                    if (param.ParamIndex <= 0 || param.ParamIndex > numCoeffs)
                    {
                        throw new ArgumentException(String.Format("The {0} fit method parameter index must be >= 1 and <= {1}.", fit.Name, numCoeffs));
                    }
                    fit.set_FixedParam(param.ParamIndex, param.Value);
                }
                fit.UseFixedParams = true;
            }
        }

        /// <summary>
        /// Runs only for a non-Default estimate method on a fit that supports estimates. Any other
        /// supporting fit type then throws NotImplementedException.
        /// </summary>
        private void SetAnyParameterEstimates()
        {
            if (fit.SupportsParamEstimates && InitialEstimateMethod != ParameterOptimisationInitialEstimateMethod.Default)
            {
                double[] ys = DataPoints.Select(x => x.Y).ToArray();
                double[] xs = DataPoints.Select(x => x.X).ToArray();
                // Item1 of a linear regression over all points becomes the estimate for parameter
                // 2.
                double slopeEstimate = Regression.Linear(xs, ys).Item1;

                if (fit is MCFourParameter || fit is MCFiveParameter)
                {
                    double estimateB = ys.Min();
                    double estimateS = ys.Max();
                    // Parameter 3 gets half the x span, not its midpoint. Example: x from 1 to 9
                    // gives 4, and y from 0.1 to 2.0 gives parameter 1 = 0.1 and parameter 4 =
                    // 2.0.
                    double estimateM = (xs.Max() - xs.Min()) / 2.0;
                    AddParameterEstimates(1, estimateB);
                    AddParameterEstimates(2, slopeEstimate);
                    AddParameterEstimates(3, estimateM);
                    AddParameterEstimates(4, estimateS);
                    if (fit is MCFiveParameter)
                    {
                        AddParameterEstimates(5, 1.0);
                    }
                }
                else
                {
                    throw new NotImplementedException();
                }
                // These estimates are appended after any added earlier through
                // AddParameterEstimates, and all of them are passed to the fit.
                SetupParameterEstimatesOnFit();
            }
        }

        /// <summary>
        /// Each index is checked against 1..NumCoeffs before its value is rounded and set.
        /// UseParamEstimates is switched on only after all values are set.
        /// </summary>
        private void SetupParameterEstimatesOnFit()
        {
            if (parameterEstimates.Count > 0)
            {
                if (!fit.SupportsParamEstimates)
                {
                    throw new NotImplementedException(String.Format("The {0} fit method does not support parameter estimates.", fit.Name));
                }
                int numCoeffs = fit.NumCoeffs;
                foreach (var param in parameterEstimates)
                {
                    if (param.ParamIndex <= 0 || param.ParamIndex > numCoeffs)
                    {
                        throw new ArgumentException(String.Format("The {0} fit method parameter estiamte must be >= 1 and <= {1}.", fit.Name, numCoeffs));
                    }
                    double valueToSet = param.Value;

                    // Round to avoid MCFit exception "Unable to convert from variant to VT_R8"
                    valueToSet = NumberFormattingHelpers.FormatToDouble(valueToSet, NumberFormattingOptions.SigFigs(6));
                    fit.set_ParamEstimate(param.ParamIndex, valueToSet);
                }
                fit.UseParamEstimates = true;
            }
        }

        /// <summary>
        /// Only Fit reads this list, so a value added after the fit method has no effect.
        /// </summary>
        public void AddFixedParameter(int paramIndex, double value)
        {
            fixedParameters.Add(new FitParameter(paramIndex, value));
        }

        public void AddParameterEstimates(int paramIndex, double value)
        {
            parameterEstimates.Add(new FitParameter(paramIndex, value));
        }
        /// <summary>
        /// Copied into the fit only when true, and only during Fit.
        /// </summary>
        public bool LogDataY { get; set; }
        public bool LogDataX { get; set; }

        public IEnumerable<double> CalculatePercentRecoveryInputDataPoints()
        {
            return CalculatePercentRecovery(DataPoints);
        }

        /// <summary>
        /// Back-calculates x from each point's y through the calibrator-checked CalculateX.
        /// Example: nominal 10 with back-calculated 9 gives 90. A zero nominal with a zero result
        /// gives 100, a zero nominal with any other result divides by zero, and a failed
        /// back-calculation gives NaN.
        /// </summary>
        public IEnumerable<double> CalculatePercentRecovery(List<FitPoint> dataPointsToProcess)
        {
            foreach (FitPoint point in dataPointsToProcess)
            {
                MantaPolationResult mantaRes = CalculateX(point.Y);
                double recovery = double.NaN;
                if (mantaRes.valid)
                {
                   if (point.X == 0 && mantaRes.x == 0)
                   {
                       recovery = 100;
                   }
                   else
                   {
                       recovery = 100 * (mantaRes.x / point.X);
                   }
                }
                yield return recovery;
            }
        }

        /// <param name="threshold"> % deviation allowable</param>
        public IEnumerable<FitPoint> GenerateDataPointsInsideRange(double threshold = 20d)
        {
            List<double> percentRecoveries = CalculatePercentRecoveryInputDataPoints().ToList();

            int dataPointCount = percentRecoveries.Count;

            // Recoveries are paired with points by index, so both sequences must have the same
            // length.
            if (dataPointCount != DataPoints.Count) { throw new InvalidProgramException(); }
            
            double lowerAcceptance = 100 - threshold;
            double upperAcceptance = 100 + threshold;

            for (int dataPointIdx = 0; dataPointIdx < dataPointCount; dataPointIdx++)
            {
                bool valuesInRange = false;
                double percentRecovery = percentRecoveries[dataPointIdx];
                if (double.IsNaN(percentRecovery))
                {
                   valuesInRange = false; 
                }
                else
                {
                    valuesInRange = (percentRecovery > lowerAcceptance && percentRecovery < upperAcceptance);
                }

                if (valuesInRange) { yield return DataPoints[dataPointIdx]; }
            }
        }

        /// <summary>
        /// Read only by PointToPoint and CubicSpline, before their fit is created.
        /// </summary>
        public bool IfFitRequiresReplaceReplicatedXValuesWithYAverage { get; set; }

        public int NumCoeffs
        {
            get { return fit.NumCoeffs; }
        }

        /// <summary>
        /// Null until a fit method runs; every query member dereferences it.
        /// </summary>
        private MCFITSLib.IMCFit fit;
        /// <summary>
        /// May be replaced by the averaged list during PointToPoint or CubicSpline.
        /// </summary>
        List<FitPoint> dataPoints;

        /// <summary>
        /// Returns the live list, so changing it before fitting changes what gets fitted.
        /// </summary>
        public List<FitPoint> DataPoints
        {
            get { return dataPoints; }
        }

        private bool useWeights;
        private SetWeight setWeightFn;
        private List<FitParameter> fixedParameters;
        private List<FitParameter> parameterEstimates;

        /// <summary>
        /// Read only inside Fit; when false, the x range is clamped to the calibrators.
        /// </summary>
        public bool ExtrapolationEnabled { get; set; }

        /// <summary>
        /// Read only by CubicSpline.
        /// </summary>
        public double LogSmoothness { get; set; }

        /// <summary>
        /// One coefficient value, addressed by its 1-based index in the fit.
        /// </summary>
        public class FitParameter
        {
            public FitParameter(int paramIndex, double value)
            {
                ParamIndex = paramIndex;
                Value = value;
            }

            public int ParamIndex { get; private set; }
            public double Value { get; private set; }
        }

        /// <summary>
        /// Only the test against Default matters: any other value turns on the built-in estimates.
        /// </summary>
        public enum ParameterOptimisationInitialEstimateMethod { Default = 0, Method1 = 1 }

        public ParameterOptimisationInitialEstimateMethod InitialEstimateMethod { get; set; }
    }
}
