/*
 * Builds the list of points used to draw a fitted curve between minX and maxX. A public entry
 * checks the range, then tries a shortcut that draws a point-to-point fit's averaged data directly
 * on a linear X axis. Otherwise it evaluates the fit at generated X values from a linear or log
 * sequence, adds the fit evaluated at each calibration X inside the range, sorts by X and drops
 * repeated X values. Failed predictions are skipped, except that failures before the first success
 * start a search for a usable X. The Tuple overloads wrap the Point overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CurveFitSupport;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.Fits.Compiled;

namespace NormeRex.CurveFits
{
    public class FitLinePoints
    {
        #region CreateFitLineDataPointsTuple overloads
        [Obsolete()]
        public static IEnumerable<Tuple<double, double>> CreateFitLineDataPointsTuple(CurveFitBase curveFit, bool isXAxisLog, bool isYAxisLog,
            int numPointsOverride = 0)
        {
            // The range defaults to the span of the transformed data's X values, and
            // initial-estimate evaluation is turned off.
            return CreateFitLineDataPointsTuple(curveFit, curveFit.DataTransformed.X.Min(), curveFit.DataTransformed.X.Max(), isXAxisLog, isYAxisLog, numPointsOverride, false);
        }

        [Obsolete]
        public static IEnumerable<Tuple<double, double>> CreateFitLineDataPointsTuple(CurveFitBase curveFit, double minX, double maxX, bool isXAxisLog, bool isYAxisLog,
            int numPointsOverride = 0, bool useInitialEstimatesOnly = false, bool allowExtrapolationBeyondX = true)
        {
            return FitLinePoints.CreateFitLineDataPoints(curveFit, minX, maxX, isXAxisLog, isYAxisLog, numPointsOverride, useInitialEstimatesOnly, allowExtrapolationBeyondX)
                .Select(i => Tuple.Create(i.X, i.Y));
        }
        #endregion

        #region CreateFitLineDataPoints overloads
        public static IEnumerable<Point> CreateFitLineDataPoints(CurveFitBase curveFit, bool isXAxisLog, bool isYAxisLog, int numPointsOverride = 0)
        {
            // Same defaulting as the Tuple overload: the X range comes from the transformed data
            // and fitted parameters are used.
            return CreateFitLineDataPoints(curveFit, curveFit.DataTransformed.X.Min(), curveFit.DataTransformed.X.Max(), isXAxisLog, isYAxisLog, numPointsOverride, false);
        }

        public static IEnumerable<Point> CreateFitLineDataPoints(CurveFitBase curveFit, double minX, double maxX, bool isXAxisLog, bool isYAxisLog, int numPointsOverride = 0,
            bool useInitialEstimatesOnly = false, bool allowExtrapolationBeyondX = true)
        {
            // Validation runs before either path, so a log X axis reaches the sequence builder
            // only with positive bounds.
            ErrorChecking(minX, maxX, isXAxisLog);

            // On the shortcut path numPointsOverride, isYAxisLog and useInitialEstimatesOnly have
            // no effect.
            var points = CreateMeanFitLinePoints(curveFit, minX, maxX, isXAxisLog, allowExtrapolationBeyondX);
            if (points != null)
            {
                return points;
            }

            return CreateFitLinePoints(curveFit, minX, maxX, isXAxisLog, isYAxisLog, numPointsOverride, useInitialEstimatesOnly);
        }

        private static void ErrorChecking(double minX, double maxX, bool isXAxisLog)
        {
            // An empty range has no width to sample. A reversed range (minX > maxX) is not
            // rejected here.
            if (minX == maxX)
            {
                throw new CurveFitException("minX == maxX");
            }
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
        }

        /// <summary>
        /// Returns null when this shortcut does not apply, which sends the caller to the general
        /// sampling path. Point-to-point on a linear X axis is drawn through the averaged data
        /// itself. The ends are extended to minX/maxX only when they lie beyond the data and the
        /// prediction succeeds and extrapolation beyond the data is allowed.
        /// </summary>
        private static IReadOnlyList<Point> CreateMeanFitLinePoints(CurveFitBase curveFit, double minX, double maxX, bool isLogX, bool allowExtrapolationBeyondX)
        {
            if (isLogX)
            {
                return null;
            }

            var twoPoint = curveFit as PointToPoint;
            if (twoPoint == null)
            {
                return null;
            }

            var result = new List<Point>();
            var averagedData = twoPoint.AveragedData;

            if (allowExtrapolationBeyondX && minX < averagedData.First().X)
            {
                var predict = twoPoint.CalculateY(minX);
                if (predict.Success) result.Add(new Point(minX, predict.Result));
            }

            // Every averaged point is copied in its stored order. minX and maxX only add end
            // points and never trim inner data, so averaged points outside the range are still
            // drawn.
            result.AddRange(averagedData.Select(i => new Point(i.X, i.Y)));

            if (allowExtrapolationBeyondX && maxX > averagedData.Last().X)
            {
                var predict = twoPoint.CalculateY(maxX);
                if (predict.Success) result.Add(new Point(maxX, predict.Result));
            }

            return result;
        }

        private static IReadOnlyList<Point> CreateFitLinePoints(CurveFitBase curveFit, double minX, double maxX, bool isXAxisLog,
            bool isYAxisLog, int numPointsOverride = 0, bool useInitialEstimatesOnly = false)
        {
            // Zero means "use the default"; any other value, negative included, is passed straight
            // to the sequence.
            int numPointsOverride2 = numPointsOverride != 0 ? numPointsOverride : DefaultNumPointsOverride(curveFit, isXAxisLog, isYAxisLog);

            IReadOnlyList<Point> min = CreateFitLinePoints(curveFit, minX, maxX, isXAxisLog,
                numPointsOverride2, useInitialEstimatesOnly);

            // Evaluating at the calibration X values makes the curve pass exactly through the
            // fit's value at each data X, which a coarse grid could miss.
            IEnumerable<Point> yOnly = CreateFitDataPointsFromY(curveFit, minX, maxX, useInitialEstimatesOnly);

            // OrderBy is a stable sort, so when a grid X equals a calibration X the grid point
            // comes first and is the one kept by the collapse.
            return CollapseToUniqueXValues(min.
                Concat(yOnly).
                OrderBy(i => i.X)).
                ToArray();
        }

        private static IReadOnlyList<Point> CreateFitLinePoints(CurveFitBase curveFit, double minX, double maxX, bool isXAxisLog,
            int numPoints, bool useInitialEstimatesOnly = false)
        {
            // The sequence is materialized to an array because the evaluation loop looks ahead by
            // index to the next X.
            PointSequence sequence = isXAxisLog ?
                new LogPointSequence(minX, maxX, numPoints) :
                new LinearPointSequence(minX, maxX, numPoints);

            // ToArray forces the lazy iterator, so all predictions happen here rather than when
            // the caller enumerates.
            return CreateFitLinePoints(curveFit, sequence.GetPoints().ToArray(),
                useInitialEstimatesOnly).ToArray();
        }

        /// <summary>
        /// Example: a linear regression with no log axes and no transforms gets 2 points, since a
        /// straight line is fixed by its ends. A cubic spline with 250 data points gets 250 points,
        /// and one with 40 keeps 100. A point-to-point fit reaches this method only on a log X
        /// axis, because the linear case takes the shortcut.
        /// </summary>
        private static int DefaultNumPointsOverride(CurveFitBase curveFit, bool isLogX, bool isLogY)
        {
            var numPointsOverride = 100;

            if (curveFit is LinearRegression)
            {
                if (!isLogX &&
                    !isLogY &&
                    curveFit.XTransform == LogTransform.LogType.None &&
                    curveFit.YTransform == LogTransform.LogType.None)
                {
                    numPointsOverride = 2;
                }
            }
            else if (curveFit is Fits.CubicSpline.CubicSpline || curveFit is PointToPoint)
            {
                var numDataPoints = curveFit.DataTransformed.Count;
                if (numDataPoints > numPointsOverride)
                {
                    numPointsOverride = numDataPoints;
                }
            }

            return numPointsOverride;
        }

        private static IEnumerable<Point> CreateFitLinePoints(CurveFitBase curveFit, IReadOnlyList<double> xValues,
            bool useInitialEstimatesOnly = false)
        {
            bool anyPointFound = false;
            int count = xValues.Count;
            // Order is preserved: a searched point is yielded in the slot of the failing x, which
            // lies between x and the next grid value.
            for (int i = 0; i < count; i++)
            {
                var x = xValues[i];
                double y;
                if (CalculateY(curveFit, x, out y, useInitialEstimatesOnly))
                {
                    anyPointFound = true;
                    yield return new Point(x, y);
                    continue;
                }

                var next = i + 1;
                Point middle;
                // The search runs only until the first point is found. Later failures, such as
                // gaps inside the domain, are simply dropped.
                if (anyPointFound || next >= count ||
                    !InsertMiddlePointBetween(curveFit, x, xValues[next], out middle, useInitialEstimatesOnly))
                    continue;

                anyPointFound = true;
                yield return middle;
            }
        }

        private static IEnumerable<Point> CreateFitDataPointsFromY(CurveFitBase curveFit, double minX, double maxX, bool useInitialEstimatesOnly = false)
        {
            // Uses calibration data, not the transformed data that sets the default range.
            var dataCalibratrionX = curveFit.DataCalibration.X;
            foreach ( var dataX in dataCalibratrionX )
            {
                double x = dataX;
                if (x < minX || x > maxX)
                    continue;

                double y;
                bool success = CalculateY(curveFit, x, out y, useInitialEstimatesOnly);
                if (!success)
                    continue;

                yield return new Point(x, y);
            }
        }

        private static bool CalculateY(CurveFitBase curveFit, double value, out double output, bool useInitialEstimatesOnly = false)
        {
            PredictResult result;
            if (useInitialEstimatesOnly)
            {
                // UserDefinedCompiled is tested before UserDefined. Any other fit type cannot
                // supply estimate-based values and throws.
                var r = curveFit as UserDefinedCompiled;
                if (r != null)
                {
                    result = r.CalculateYFromEstimates(value);
                }
                else
                {
                    var c = curveFit as UserDefined;
                    result = c?.CalculateYFromEstimates(value) ?? throw new CurveFitException("Curve Fit is not UserDefined");
                }
            }
            else
            {
                result = curveFit.CalculateY(value);
            }
            return ProcessResult(out output, result);
        }

        private static bool ProcessResult(out double output, PredictResult result)
        {
            // NaN stands in for the output on failure. Callers test the returned flag, never the
            // value.
            var value = result.Success ? result.Result : double.NaN;
            output = value;
            return result.Success;
        }

        /// <summary>
        /// Searches by halving toward x1 and returns the valid point nearest x1 found before a
        /// midpoint fails. Example: the fit is valid only for x &gt; 0.3, with x1 = 0 and x2 = 1.
        /// The midpoint 0.5 succeeds, so the search recurses on (0, 0.5). That call tries the
        /// midpoint 0.25, which fails, so (0, 0.5) returns 0.5 and that point is used. It does not
        /// search between 0.25 and 0.5.
        /// </summary>
        private static bool InsertMiddlePointBetween(CurveFitBase curveFit, double x1, double x2, out Point middle, bool useInitialEstimatesOnly = false)
        {
            double y1;
            // At the top level x1 has already failed. This check matters in the recursive calls,
            // where it is the same x1 again.
            if (CalculateY(curveFit, x1, out y1, useInitialEstimatesOnly))
            {
                middle = new Point(x1, y1);
                return true;
            }

            double y2;
            if (!CalculateY(curveFit, x2, out y2, useInitialEstimatesOnly))
            {
                middle = null;
                return false;
            }

            var middleX = (x1 + x2) / 2;
            if (InsertMiddlePointBetween(curveFit, x1, middleX, out middle, useInitialEstimatesOnly))
                return true;

            // The left half yielded nothing, so x2, which is known to succeed, is the closest
            // valid point found.
            middle = new Point(x2, y2);

            return true;
        }

        private static IEnumerable<Point> CollapseToUniqueXValues(IEnumerable<Point> points)
        {
            // NaN makes the first comparison false, so the first point is always kept. Each later
            // point is compared with the last kept point, not the last seen. The 1e-15 tolerance
            // is absolute: at X near 1e6 adjacent doubles differ by about 1e-10, so only exact
            // repeats collapse there.
            double previousPointX = double.NaN;
            foreach (Point point in points)
            {
                if (Math.Abs(previousPointX - point.X) < 1e-15)
                {
                    continue;
                }
                yield return point;
                previousPointX = point.X;
            }
        }
        #endregion
    }
}
