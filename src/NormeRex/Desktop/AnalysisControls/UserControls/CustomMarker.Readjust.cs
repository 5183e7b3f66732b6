using System;
using System.Linq;
using SciChart.Data.Model;

namespace NormeRex.Desktop.AnalysisControls.UserControls
{
    public partial class CustomMarker
    {
        /// <summary>
        /// After a flag change the Y axis of the marker's series is widened, where needed, so that the series' points
        /// still drawn and this marker's point lie inside its visible range (the range only grows).
        /// </summary>
        private void ReadjustYAxisToAccommodateAnnotation()
        {
            var yAxis = RenderableSeries?.YAxis ?? (ParentSurface != null && ParentSurface.YAxes.Count > 0 ? ParentSurface.YAxes[0] : null);
            if (yAxis?.VisibleRange == null || RenderableSeries?.DataSeries == null || ParentSurface == null)
            {
                return;
            }

            var values = GetPointToAdd().Where(point => !point.IsFlagged || ValidateMatch(point)).Select(point => point.Y)
                .Where(y => !double.IsNaN(y) && !double.IsInfinity(y)).ToList();
            if (!values.Any())
            {
                return;
            }

            double min = Convert.ToDouble(yAxis.VisibleRange.Min);
            double max = Convert.ToDouble(yAxis.VisibleRange.Max);
            double newMin = Math.Min(min, values.Min());
            double newMax = Math.Max(max, values.Max());
            if (newMin < min || newMax > max)
            {
                yAxis.VisibleRange = new DoubleRange(newMin, newMax);
            }
        }
    }
}
