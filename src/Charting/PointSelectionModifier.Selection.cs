using System.Linq;
using NormeRex.Desktop.AnalysisControls;
using NormeRex.Desktop.AnalysisControls.CustomEventArgs;
using NormeRex.PlugIns.AnalysisControl;

namespace Charting
{
    internal partial class PointSelectionModifier
    {
        /// <summary>
        /// Tells the chart control (its bubbling PointFlagChanged event) that a click flagged a point: a point with a
        /// point index (a kinetic series) by its series name and index, any other by its numeric id.
        /// </summary>
        private void AddSelection(SeriesHitInfo item, string id)
        {
            var point = item.CustomPointMarker.Points?.FirstOrDefault(p => p.X.Equals(item.X) && p.Y.Equals(item.Y));
            bool isKinetic = point != null && point.PointIndex > 0;
            if (!isKinetic && !int.TryParse(id, out _))
            {
                return;
            }

            var flaggable = item.Series as IFlaggable;
            RaiseEvent(new ChartFlagChangedEventArgs(AnalysisControl.PointFlagChangedEvent, item.DataSeries.SeriesName, isKinetic,
                isKinetic ? point.PointIndex - 1 : -1, id, true, flaggable?.ContainerIndex ?? -1, flaggable?.MatrixIndex ?? -1));
        }
    }
}
