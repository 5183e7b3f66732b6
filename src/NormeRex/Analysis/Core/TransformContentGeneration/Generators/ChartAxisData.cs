/*
 * Carries a chart's axis types, axis titles, chart title and units, with both axis types always
 * reported as specified to readers of IChartAxisTypeSettings.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators
{
    internal class ChartAxisData : IChartAxisTypeSettings
    {
        public ChartAxisType XAxisType { get; set; }
        public bool XAxisTypeSpecified => true;

        public ChartAxisType YAxisType { get; set; }
        public bool YAxisTypeSpecified => true;

        public string XAxisTitle { get; set; }
        public string YAxisTitle { get; set; }
        public string ChartTitle { get; set; }
        public string Units { get; set; }
    }
}
