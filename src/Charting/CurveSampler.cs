/*
 * Turns a fitted curve into an array of chart points over an X range. A point-to-point fit is
 * plotted through its averaged data points inside the range, with the fit's own values added at
 * the ends. Any other fit is evaluated at evenly generated X values (a LogRange when the X axis is
 * logarithmic). Its calibration X values that fall in the range are added, and the result is
 * sorted by X with near-equal X values collapsed. The axis types given to the constructor decide
 * the range kind, the number of samples and whether the automatic minimum skips values that are
 * not positive.
 */
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.Fits.Compiled;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Charting
{
    internal class CurveSampler
    {
        /// <summary>
        /// Sample count used when no fit-specific count applies; spline and point-to-point fits
        /// raise it to their data count when that is larger.
        /// </summary>
        private const int DefaultResolution = 100;
        private readonly ChartAxisType xAxisType;
        private readonly ChartAxisType yAxisType;
        public CurveSampler(ChartAxisType xAxisType, ChartAxisType yAxisType)
        {
            this.xAxisType = xAxisType;
            this.yAxisType = yAxisType;
        }
        private ChartAxisType XAxisType
        {
            get
            {
                return this.xAxisType;
            }
        }
        private bool IsXLogarithmic
        {
            get
            {
                return IsLogarithmic(this.XAxisType);
            }
        }
        private ChartAxisType YAxisType
        {
            get
            {
                return this.yAxisType;
            }
        }
        private bool IsYLogarithmic
        {
            get
            {
                return IsLogarithmic(this.YAxisType);
            }
        }
        /// <summary>
        /// The range comes from the transformed data. On a logarithmic X axis the minimum ignores
        /// values at or below zero, but the maximum does not. Empty data, or no positive X on a log
        /// axis, makes Min or Max throw.
        /// </summary>
        public Point[] SamplePoints(CurveFitBase curveFit)
        {
            var min = this.GetMinimum(curveFit.DataTransformed.X, this.IsXLogarithmic);
            var max = curveFit.DataTransformed.X.Max();
            return SamplePoints(curveFit, min, max);
        }
        /// <summary>
        /// Returns the smallest value, or the smallest positive one when positiveOnly is set;
        /// Enumerable.Min throws if nothing is left after filtering.
        /// </summary>
        private double GetMinimum(IEnumerable<double> values, bool positiveOnly)
        {
            if (!positiveOnly)
            {
                return values.Min();
            }
            return values.Where(value => value > 0).Min();
        }
        public Point[] SamplePoints(CurveFitBase curveFit, double min, double max)
        {
            return GetPoints(curveFit, min, max).ToArray();
        }
        private IEnumerable<Point> GetPoints(CurveFitBase curveFit, double min, double max)
        {
            if (curveFit is PointToPoint pointToPoint)
            {
                return GetPointToPointPoints(pointToPoint, min, max);
            }
            return SampleCurve(curveFit, min, max);
        }
        private IEnumerable<CurveFitData.CurveFitDataPoint> FilterByRange(CurveFitData data, double min, double max)
        {
            return data.Where(point => point.X >= min && point.X <= max);
        }
        /// <summary>
        /// The averaged data inside [min, max] is used as is, in the order the data gives it, so
        /// the line passes exactly through those points rather than through resampled ones.
        /// </summary>
        private List<Point> GetPointToPointPoints(PointToPoint curveFit, double min, double max)
        {
            var points = new List<Point>();
            var dataPoints = this.FilterByRange(curveFit.AveragedData, min, max).ToArray();
            // The end points at min and max come from the fit itself. Each is dropped if the fit
            // has no value there. When no averaged point lies in the range, only the end points
            // are used.
            if (dataPoints.Length == 0 || min < dataPoints.First().X)
            {
                points.AddRange(GetPointAt(curveFit, min));
            }
            points.AddRange(dataPoints.Select(point => new Point(point.X, point.Y)));
            // The last averaged point is compared with max, so the fit is evaluated at max only
            // when the data stops short of it or nothing was in range.
            if (dataPoints.Length == 0 || max > dataPoints.Last().X)
            {
                points.AddRange(GetPointAt(curveFit, max));
            }
            return points;
        }
        /// <summary>
        /// Yields one point, or none when the fit reports failure at xPos, so callers can AddRange
        /// without checking.
        /// </summary>
        private IEnumerable<Point> GetPointAt(CurveFitBase curveFit, double xPos)
        {
            var result = curveFit.CalculateY(xPos);
            if (result.Success)
            {
                yield return new Point(xPos, result.Result);
            }
            yield break;
        }
        /// <summary>
        /// A resolution of 0 means the count is chosen by GetResolution. Calibration points are
        /// merged in so the curve passes through the fit's value at each calibration X, and sorting
        /// precedes duplicate removal, which only compares neighbours.
        /// </summary>
        private IReadOnlyList<Point> SampleCurve(CurveFitBase curveFit, double min, double max, int resolution = 0, bool filterPoints = false)
        {
            var pointCount = resolution == 0 ? this.GetResolution(curveFit) : resolution;
            var range = this.CreateRange(min, max, pointCount);
            var sampledPoints = this.SampleRange(curveFit, range, filterPoints);
            var calibrationPoints = this.GetCalibrationPoints(curveFit, min, max, filterPoints);
            return RemoveDuplicateX(sampledPoints.Concat(calibrationPoints).OrderBy(point => point.X)).ToArray();
        }
        private ValueRange CreateRange(double min, double max, int resolution)
        {
            if (this.IsXLogarithmic)
            {
                return new LogRange(min, max, resolution);
            }
            return new LinearRange(min, max, resolution);
        }
        private int GetResolution(CurveFitBase curveFit)
        {
            int resolution;
            if (curveFit is NormeRex.CurveFits.Fits.CubicSpline.CubicSpline || curveFit is PointToPoint)
            {
                resolution = Math.Max(DefaultResolution, curveFit.DataTransformed.Count);
            }
            else if (curveFit is LinearRegression && !this.IsXLogarithmic && !this.IsYLogarithmic && curveFit.XTransform == LogTransform.LogType.None && curveFit.YTransform == LogTransform.LogType.None)
            {
                resolution = 2;
            }
            else
            {
                resolution = DefaultResolution;
            }
            return resolution;
        }
        /// <summary>
        /// Failed samples after the first success are dropped, leaving a gap. Before any success, a
        /// failed X is searched toward the next sample with FindValidY, and the Y found there is
        /// plotted at x itself. The last X value is never searched because it has no next value.
        /// </summary>
        private IEnumerable<Point> SampleRange(CurveFitBase curveFit, ValueRange range, bool filterPoints = false)
        {
            var values = range.GetValues().ToArray();
            var found = false;
            for (var index = 0; index < values.Length; index++)
            {
                var x = values[index];
                var result = this.CalculateY(curveFit, x, filterPoints);
                if (result.Success)
                {
                    found = true;
                    yield return new Point(x, result.Result);
                    continue;
                }
                var nextIndex = index + 1;
                if (found || nextIndex == values.Length)
                {
                    continue;
                }
                result = this.FindValidY(curveFit, x, values[nextIndex], filterPoints);
                if (result.Success)
                {
                    found = true;
                    yield return new Point(x, result.Result);
                }
            }
            yield break;
        }
        /// <summary>
        /// Calibration X values outside [min, max] and those where the fit fails are skipped, so
        /// the curve never reaches beyond the sampled range.
        /// </summary>
        private IEnumerable<Point> GetCalibrationPoints(CurveFitBase curveFit, double min, double max, bool filterPoints)
        {
            var dataPoints = this.FilterByRange(curveFit.DataCalibration, min, max);
            foreach (var item in dataPoints)
            {
                var dataPoint = item;
                var result = this.CalculateY(curveFit, dataPoint.X, filterPoints);
                if (!result.Success)
                {
                    continue;
                }
                yield return new Point(dataPoint.X, result.Result);
            }
            yield break;
        }
        /// <summary>
        /// With filterPoints set, only UserDefinedCompiled and UserDefined fits are accepted and
        /// they are evaluated from their estimates; any other fit type throws CurveFitException.
        /// </summary>
        private PredictResult CalculateY(CurveFitBase curveFit, double x, bool filterPoints = false)
        {
            if (!filterPoints)
            {
                return curveFit.CalculateY(x);
            }
            var compiledCurveFit = curveFit as UserDefinedCompiled;
            if (compiledCurveFit is null)
            {
                if (!(curveFit is UserDefined userCurveFit))
                {
                    throw new CurveFitException("Curve Fit is not UserDefined.");
                }
                return userCurveFit.CalculateYFromEstimates(x);
            }
            return compiledCurveFit.CalculateYFromEstimates(x);
        }
        /// <summary>
        /// The search halves toward x: if y succeeds, the midpoint is tried next, recursively. A
        /// successful midpoint is kept over y, and a failing one returns y's result. For example,
        /// with x = 0 failing and y = 1 succeeding, 0.5 is tried, then 0.25 if 0.5 succeeds,
        /// stopping at the first midpoint that fails. If y also fails, that failure is returned.
        /// </summary>
        private PredictResult FindValidY(CurveFitBase curveFit, double x, double y, bool filterPoints)
        {
            var result = this.CalculateY(curveFit, x, filterPoints);
            if (result.Success)
            {
                return result;
            }
            result = this.CalculateY(curveFit, y, filterPoints);
            if (!result.Success)
            {
                return result;
            }
            double[] bounds = new double[]
            {
                x,
                y
            };
            var middle = bounds.Average();
            var inner = this.FindValidY(curveFit, x, middle, filterPoints);
            return inner.Success ? inner : result;
        }
        /// <summary>
        /// lastX starts as NaN, and any difference with NaN compares false, so the first point
        /// always passes. Later points within 1e-15 of the last kept X are skipped. Because OrderBy
        /// is stable, a sampled point wins over a calibration point at the same X.
        /// </summary>
        private static IEnumerable<Point> RemoveDuplicateX(IEnumerable<Point> points)
        {
            var lastX = double.NaN;
            foreach (var point in points)
            {
                if (Math.Abs(lastX - point.X) < 1e-15)
                {
                    continue;
                }
                yield return point;
                lastX = point.X;
            }
            yield break;
        }
        private static bool IsLogarithmic(ChartAxisType axisType)
        {
            return axisType == ChartAxisType.Logarithmic;
        }
    }
}
