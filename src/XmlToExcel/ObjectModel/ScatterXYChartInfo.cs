using System.Collections.Generic;

namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// Scatter XY chart element: its axes (X first, then Y), its series and the fit line drawn.
    /// </summary>
    public class ScatterXYChartInfo : ChartInfo
    {
        public ScatterXYChartInfo(string id, ChartType chartType) : base(id)
        {
            ChartType = chartType;
            ChartAxes = new List<ChartAxis>();
            ChartSeries = new List<ChartSeries>();
        }

        public ChartType ChartType { get; set; }

        public ChartFitLineType FitLineType { get; set; }

        public List<ChartAxis> ChartAxes { get; private set; }

        public List<ChartSeries> ChartSeries { get; private set; }
    }
}
