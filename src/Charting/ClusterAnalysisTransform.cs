/*
 * Supplies its base report generator with a single content generator: the Chart item type maps to
 * a ClusterAnalysisChart built from the same generator, matrix count and axis settings the
 * constructor receives. The base reads that map through the ReportGenerators override, so the map
 * is filled in the constructor before any report is generated.
 */
namespace Charting
{
    using System.Collections.Generic;
    using NormeRex.Data.Xml;

    internal class ClusterAnalysisTransform : ReportGeneratorBase<TransformSettingsClusterAnalysis>
    {
        private readonly Dictionary<TransformContentItemType, IReportContentGenerator> reportGenerators;
        private readonly IAnalysisControlFactory analysisChartGenerator;

        public ClusterAnalysisTransform(TransformReportGenerator<TransformSettingsClusterAnalysis> transformReportGenerator, int matrixCount, ChartAxisTypeSettings chartAxisTypeSettings)
            : base(transformReportGenerator, matrixCount, chartAxisTypeSettings)
        {
            // Only the Chart type has an entry, so a lookup for any other TransformContentItemType
            // finds nothing in this map.
            reportGenerators = new Dictionary<TransformContentItemType, IReportContentGenerator>
            {
                { TransformContentItemType.Chart, new ClusterAnalysisChart(transformReportGenerator, matrixCount, chartAxisTypeSettings) }
            };
        }

        protected override Dictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators
        {
            get
            {
                return this.reportGenerators;
            }
        }

        protected override IAnalysisControlFactory AnalysisChartGenerator
        {
            get
            {
                return this.analysisChartGenerator;
            }
        }
    }
}
