using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.Helpers
{
    /// <summary>
    /// A position's XY points as an XY plot draws them.
    /// </summary>
    internal static class PositionPointsExtensions
    {
        /// <summary>
        /// The points in order: X is the point's number (from 1) for <see cref="XYPlotReportXAxisData.ComputationCycles"/>, else its X
        /// (seconds) in the time unit given; Y, flag and emptiness as they are.
        /// </summary>
        public static IEnumerable<Point2D<double>> EnumeratePositionPoints(this IPosition position, XYPlotReportXAxisData xAxisData, XAxisTimeViewType timeView)
        {
            var scale = ScaleHelper.GetScaleCoefficient((MatrixXAxisTimeViewType)Enum.Parse(typeof(MatrixXAxisTimeViewType), timeView.ToString()));
            return position.AsEnumerable().OfType<Point2D<double>>().Select((point, index) => new Point2D<double>(
                xAxisData == XYPlotReportXAxisData.ComputationCycles ? index + 1 : point.X * scale, point.Y, point.IsFlagged, !point.HasValue));
        }
    }
}
