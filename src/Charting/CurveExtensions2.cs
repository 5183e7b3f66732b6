/*
 * Turns a curve's calibration data into arrays of curve-fit points, either every raw point or only
 * the average points that have a finite Y.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using static NormeRex.CurveFits.Data.CurveFitData;
using Curve = NormeRex.Data.Xml.Curve;

namespace Charting
{
    internal static class CurveExtensions2
    {
        public static IReadOnlyList<CurveFitDataPoint> ToCurveFitPoints(this Curve curve)
        {
            return GetPoints(curve)?.ToArray();
        }

        /// <summary>
        /// Returns null when the curve has no average points, which is not the same as an empty
        /// list.
        /// </summary>
        public static IReadOnlyList<CurveFitDataPoint> ToAverageCurveFitPoints(this Curve curve)
        {
            return GetAveragePoints(curve)?.ToArray();
        }

        private static IEnumerable<CurveFitDataPoint> GetPoints(Curve curve)
        {
            return curve.CalibrationData.Points.Select(point => new CurveFitDataPoint(point.X, point.Y));
        }

        private static IEnumerable<CurveFitDataPoint> GetAveragePoints(Curve curve)
        {
            // Only Y is checked, so an average point with a NaN X is still kept.
            return curve.CalibrationData.AveragePoints?.Where(point => !double.IsNaN(point.Y) && !double.IsInfinity(point.Y)).Select(point => new CurveFitDataPoint(point.X, point.Y));
        }
    }
}
