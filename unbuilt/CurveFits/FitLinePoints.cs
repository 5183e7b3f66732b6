/*
 * Yields (x, y) points for drawing a fitted curve across an x range. The public overload picks a
 * point count from the fit type and axis scales, then hands off to a linear-axis sampler (evenly
 * spaced x) or a log-axis sampler (evenly spaced log10 x). Both samplers evaluate through
 * CalculateYAndShouldPlot. That helper uses either the fitted equation or a user-defined fit's
 * initial estimates, and x values whose prediction fails are left out of the line. The methods are
 * lazy iterators, so nothing, including argument checks, runs until the caller enumerates the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CurveFits.Data;
using CurveFits.Fits;
using CurveFits.Fits.CubicSpline;
using CurveFits.Fits.LineP2P;
using CurveFits.Fits.UserDefined;

namespace CurveFits
{
    public class FitLinePoints
    {
        /// <summary>
        /// Creates datapoints for plotting.
        /// These datapoints will exactly encompass the range of x values of the original data.
        /// These datapoints use calculate Y (actual fit equations in the case of user-defined fits), NOT the estimated line.
        /// </summary>
        public static IEnumerable<Tuple<double, double>> CreateFitLineDataPointsTuple(CurveFitBase curveFit, bool isXAxisLog, bool isYAxisLog, int numPointsOverride = 0)
        {
            // This overload is not an iterator, so the data's extent is read as soon as it is
            // called; only the second overload's work is deferred.
            var minX = curveFit.DataTransformed.X.Min();
            var maxX = curveFit.DataTransformed.X.Max();
            return CreateFitLineDataPointsTuple(curveFit, minX, maxX, isXAxisLog, isYAxisLog, numPointsOverride, false);
        }

        /// <summary>
        /// Because this method uses yield, its exceptions surface on the first MoveNext, not at the
        /// call.
        /// </summary>
        public static IEnumerable<Tuple<double, double>> CreateFitLineDataPointsTuple(CurveFitBase curveFit, double minX, double maxX, bool isXAxisLog, bool isYAxisLog, int numPointsOverride = 0, bool useInitialEstimatesOnly = false)
        {
            // Equal bounds give a zero step; the log loop, whose condition is logX <= rightX,
            // would then never advance.
            if (minX == maxX)
            {
                throw new InvalidProgramException("minX == maxX");
            }
            // Both bounds must be positive because the log sampler takes Math.Log10 of each.
            if (isXAxisLog)
            {
                if (minX <= 0)
                {
                    throw new ArgumentException("MinX cannot be <= 0 with log X axis");
                }
                if (maxX <= 0)
                {
                    throw new ArgumentException("MaxX cannot be <= 0 with log X axis");
                }
            }

            int numPointsInFitLine = 50;
            // if straight line and X and Y axes linear we need to plot only 2 points
            if (curveFit is LinearRegression && !isXAxisLog && !isYAxisLog && curveFit.XTransform == TransformXy.NoTransform && curveFit.YTransform == LogTransform.LogType.None)
            {
                // With two points the linear sampler's step is maxX - minX, so it yields minX from
                // the loop and maxX from the end-point check.
                numPointsInFitLine = 2;
            }
            // if P2P then add points at specified Min and Max beyond Min and Max of original data
            else if (!isXAxisLog && curveFit is PointToPoint)
            {
                // For point-to-point on a linear X axis the line is the averaged data itself, so
                // no sampling is done and numPointsOverride and useInitialEstimatesOnly have no
                // effect here.
                var fit = (PointToPoint)curveFit;
                var dataAveraged = fit.AveragedData;
                // there MAY not be a point exactly at particular X value
                // so we add a point with an (exact) vertical line (Y value) extending to exactly the min and max X values
                if (minX < dataAveraged.First().X)
                {
                    var result = fit.CalculateY(minX);
                    if (result.Success)
                    {
                        yield return new Tuple<double, double>(minX, result.Result);
                    }
                }
                // Every averaged point is emitted, even any that lie outside minX..maxX.
                foreach (var xy in dataAveraged.XY)
                {
                    yield return xy;
                }
                if (maxX > dataAveraged.Last().X)
                {
                    var result = fit.CalculateY(maxX);
                    if (result.Success)
                    {
                        yield return new Tuple<double, double>(maxX, result.Result);
                    }
                }
                // Ends enumeration so the generic sampling below never runs for this case.
                yield break;
            }
            else if (curveFit is CubicSpline || curveFit is PointToPoint)
            {
                var origPoints = curveFit.DataTransformed.Count;
                if (origPoints > numPointsInFitLine)
                {
                    numPointsInFitLine = origPoints;
                }
            }

            // A nonzero override replaces every count chosen above, including the two-point
            // straight line.
            if (numPointsOverride != 0)
            {
                numPointsInFitLine = numPointsOverride;
            }

            if (!isXAxisLog)
            {
                foreach (var result in CreateFitLineForLinearAxis(curveFit, minX, maxX, numPointsInFitLine, useInitialEstimatesOnly))
                {
                    yield return result;
                }
            }
            else
            {
                foreach (var result in CreateFitLineForLogAxis(curveFit, minX, maxX, numPointsInFitLine, useInitialEstimatesOnly))
                {
                    yield return result;
                }
            }
        }

        private static IEnumerable<Tuple<double, double>> CreateFitLineForLinearAxis(CurveFitBase curveFit, double minX, double maxX, int numPointsInFitLine, bool useInitialEstimatesOnly = false)
        {
            double y;
            // N points span N - 1 intervals; for example, minX 0, maxX 10 and 50 points give dX =
            // 10 / 49, about 0.204.
            double dX = (maxX - minX) / (numPointsInFitLine - 1);
            // Bisection is used only before the first plottable point; once the line has started,
            // later failing x values are simply skipped.
            bool isStarted = false;
            // The strict < stops short of maxX, and maxX is then evaluated exactly after the loop,
            // so rounding in the accumulated x never moves the end point.
            for (double x = minX; x < maxX; x += dX)
            {
                if (CalculateYAndShouldPlot(curveFit, x, out y, useInitialEstimatesOnly))
                {
                    isStarted = true;
                    yield return new Tuple<double, double>(x, y);
                }
                else
                {
                    if (!isStarted)
                    {
                        Tuple<double, double> firstPlottable;
                        // The sample at x failed, so this searches the step up to the next sample
                        // for a plottable point to begin the line nearer the edge of the fit's
                        // domain.
                        if (BisectLeftMostPlottable(curveFit, x, x + dX, out firstPlottable, useInitialEstimatesOnly))
                        {
                            isStarted = true;
                            yield return firstPlottable;
                        }
                    }
                }
            }
            if (CalculateYAndShouldPlot(curveFit, maxX, out y, useInitialEstimatesOnly))
            {
                yield return new Tuple<double, double>(maxX, y);
            }
        }

        private static IEnumerable<Tuple<double, double>> CreateFitLineForLogAxis(CurveFitBase curveFit, double minX, double maxX, int numPointsInFitLine, bool useInitialEstimatesOnly = false)
        {
            // The public overload has already rejected non-positive bounds, so from there both
            // take the Log10 branch.
            double leftX = minX > 0 ? Math.Log10(minX) : 0;
            double rightX = maxX > 0 ? Math.Log10(maxX) : 0;
            // For example, minX 1, maxX 1000 and 50 points give leftX 0, rightX 3 and deltaX 3 /
            // 49.
            var deltaX = (rightX - leftX) / (numPointsInFitLine - 1);
            // Starts as NaN so that, if the loop body never runs, the comparison below still
            // differs and maxX is emitted.
            double x = double.NaN;
            for (var logX = leftX; logX <= rightX; logX += deltaX)
            {
                x = Math.Pow(10, logX);
                // 10 to the power of the accumulated log can land slightly above maxX; the check
                // snaps such a value to maxX or throws.
                x = CheckFloatingPointArithmetic(maxX, x);
                double y;
                if (CalculateYAndShouldPlot(curveFit, x, out y, useInitialEstimatesOnly))
                {
                    yield return new Tuple<double, double>(x, y);
                }
            }
            // When the last sample already equals maxX in string form, this prevents emitting maxX
            // a second time.
            if (x.ToString() != maxX.ToString()) // string comparison since SIGFIG formatting may differ
            {
                double y;
                if (CalculateYAndShouldPlot(curveFit, maxX, out y, useInitialEstimatesOnly))
                {
                    yield return new Tuple<double, double>(maxX, y);
                }
            }
        }

        /// <summary>
        /// Reports whether the prediction at x succeeded and sets y to the result, or to NaN on
        /// failure. When estimates are requested, the fit must be UserDefined or an
        /// InvalidProgramException is thrown.
        /// </summary>
        private static bool CalculateYAndShouldPlot(CurveFitBase curveFit, double x, out double y, bool useInitialEstimatesOnly = false)
        {
            PredictResult result;
            if (useInitialEstimatesOnly)
            {
                var userDefined = curveFit as UserDefined;
                if (userDefined == null) throw new InvalidProgramException("Curve Fit is not Userdefined");
                result = userDefined.CalculateYFromEstimates(x);
            }
            else
            {
                result = curveFit.CalculateY(x);
            }
            return SholdPlotCalculateResult(out y, result);
        }

        /// <summary>
        /// Result is read only when Success is true; otherwise y is NaN, and the return value is
        /// what callers use to drop the point.
        /// </summary>
        private static bool SholdPlotCalculateResult(out double y, PredictResult result)
        {
            if (result.Success)
            {
                y = result.Result;
            }
            else
            {
                y = double.NaN;
            }
            return result.Success;
        }

        /// <summary>
        /// Find first plottable value between xLeft and xRight via bisection. Pass not Nan if it exists else pass false
        /// </summary>
        private static bool BisectLeftMostPlottable(CurveFitBase curveFit, double xLeft, double xRight, out Tuple<double, double> firstPlottable, bool useInitialEstimatesOnly)
        {
            double yLeft, yRight;
            var leftCalckd = CalculateYAndShouldPlot(curveFit, xLeft, out yLeft, useInitialEstimatesOnly);
            if (leftCalckd)
            {
                firstPlottable = new Tuple<double, double>(xLeft, yLeft);
                return true;
            }
            var rightCalckd = CalculateYAndShouldPlot(curveFit, xRight, out yRight, useInitialEstimatesOnly);
            if (!rightCalckd)
            {
                firstPlottable = null;
                return false;
            }
            var xMidpoint = (xLeft + xRight) / 2;
            var foundFirstPlottable = BisectLeftMostPlottable(curveFit, xLeft, xMidpoint, out firstPlottable, useInitialEstimatesOnly);
            if (foundFirstPlottable)
            {
                return true;
            }
            firstPlottable = new Tuple<double, double>(xRight, yRight);
            return true;
        }


        /// <summary>
        /// Returns dX unchanged unless it exceeds dMaxX. An excess is treated as rounding and dX is
        /// snapped to dMaxX only if both have the same default string form; otherwise an
        /// InvalidProgramException is thrown.
        /// </summary>
        private static double CheckFloatingPointArithmetic(double dMaxX, double dX)
        {
            // dMax.ToString() == dX.ToString() works and shortest
            if (dX > dMaxX)
            {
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
    }
}
