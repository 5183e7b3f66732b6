/*
 * Turns one wrapped report element into a single table-data item, prefixing its id with the source
 * id. Charts also get a title and size filled in where these are missing or available; other
 * elements pass through unchanged.
 */
using System.Collections.Generic;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    internal class ChartReportContent : TransformContentGeneratorBase
    {
        /// <summary>
        /// The element emitted by GenerateTableData; its ReportElement is modified in place.
        /// </summary>
        private readonly NormeRex.Analysis.Core.ReportContents.ReportElementWithIdContent elementContent;
        public ChartReportContent(NormeRex.PlugIns.IGeneratorContext context, NormeRex.PlugIns.CalculationLogging.ICalculationLoggerBase logger, NormeRex.Data.Xml.TransformContentReportContent reportContent, NormeRex.Analysis.Core.ReportContents.ReportElementWithIdContent content, int index) : base(context, logger, reportContent, index)
        {
            elementContent = content;
        }
        protected override IEnumerable<NormeRex.Data.Report.ITableData> GenerateTableData(string sourceId)
        {
            var element = elementContent.ReportElement;
            // The joined id is written back to the element so the emitted Id and the element's own
            // Id match.
            element.Id = StringConcatenator2.JoinNoteText(sourceId, element.Id);
            yield return new ReportElementData
            {
                Id = element.Id,
                ReportElement = PrepareElement(element)
            };
        }

        private BaseReportElementWithId PrepareElement(BaseReportElementWithId element)
        {
            var chart = ReportChartCast.ToReportChart(element);
            // A null cast result marks a non-chart, which is returned as is.
            return chart != null ? PrepareChart(chart) : element;
        }

        private BaseReportElementWithId PrepareChart(ReportChart chart)
        {
            // An existing title is kept; only a null or empty one is replaced, and only if a title
            // is found.
            if (string.IsNullOrEmpty(chart.Title) && TryGetChartTitle(out var title))
                chart.Title = title;
            if (TryGetChartSize(out var size))
            {
                chart.Size = size;
                // Size is flagged as specified together with the value, so it counts as set.
                chart.SizeSpecified = true;
            }
            return chart;
        }
    }
}
