/*
 * Passes an already built report element through as report data for a transform content item,
 * prefixing its id with the transform content id. Charts also take a title and size from the base
 * class settings when those are available.
 */
using System.Collections.Generic;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
    internal class ReportElementDataGenerator : TransformContentGeneratorBase
    {
        private readonly ReportElementWithIdContent _reportContent;

        public ReportElementDataGenerator(
            IGeneratorContext generatorContext,
            ICalculationLoggerBase logger,
            TransformContentReportContent contentItem,
            ReportElementWithIdContent reportContent,
            int zContainerNum)
            : base(generatorContext, logger, contentItem, zContainerNum)
        {
            _reportContent = reportContent;
        }

        protected override IEnumerable<ITableData> DoGenerate(string transformContentId)
        {
            BaseReportElementWithId element = _reportContent.ReportElement;
            // The element itself is changed, so its own Id and the ReportElementData Id match.
            element.Id = transformContentId + element.Id;

            yield return new ReportElementData
            {
                Id = element.Id,
                ReportElement = InitCustomSettings(element)
            };
        }

        private BaseReportElementWithId InitCustomSettings(BaseReportElementWithId element)
        {
            if (element is ReportChart chart)
                return WithChartCustomSettings(chart);

            return element;
        }

        private BaseReportElementWithId WithChartCustomSettings(ReportChart chart)
        {
            // A settings title fills only an empty title; a settings size always replaces the
            // chart's size, with SizeSpecified set so the size counts as given.
            if (string.IsNullOrEmpty(chart.Title) && TryGetChartTitle(out string title))
                chart.Title = title;

            if(TryGetChartSize(out ReportChartSize size))
            {
                chart.Size = size;
                chart.SizeSpecified = true;
            }

            return chart;
        }
    }
}
