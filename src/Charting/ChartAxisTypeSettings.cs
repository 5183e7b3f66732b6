/*
 * Holds a chart's axis types, titles and units as settable values.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace Charting
{
    internal class ChartAxisTypeSettings : IChartAxisTypeSettings
    {
        public ChartAxisType XAxisType { get; set; }
        /// <summary>
        /// Fixed at true, so the X and Y axis types always count as set.
        /// </summary>
        public bool XAxisTypeSpecified => true;
        public ChartAxisType YAxisType { get; set; }
        public bool YAxisTypeSpecified => true;
        public string XAxisTitle { get; set; }
        public string YAxisTitle { get; set; }
        public string ChartTitle { get; set; }
        public string Units { get; set; }
    }
}
