/*
 * Assembles the report pieces for a single dose-response container: a curves table and a
 * DoseResponseChartProvider, stored by content type. The base class reads them through the
 * ReportGenerators and AnalysisChartGenerator overrides.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace Charting
{
    internal class DoseResponseReportGenerator2 : ReportGeneratorBase<DoseResponseCurvesSettings>
    {
        private readonly Dictionary<TransformContentItemType, IReportContentGenerator> _reportGenerators;

        private readonly IAnalysisControlFactory _analysisChartGenerator;

        public DoseResponseReportGenerator2(TransformReportGenerator<DoseResponseCurvesSettings> context,
            int containerIndex, ChartAxisTypeSettings chartSettings)
            : base(context, containerIndex, chartSettings)
        {
            // A single provider instance acts as both the Chart content generator and the analysis
            // control factory, so the chart and its control are built from the same container
            // index and axis data.
            var chartProvider = new DoseResponseChartProvider(context, containerIndex, ChartAxisData);

            _reportGenerators = new Dictionary<TransformContentItemType, IReportContentGenerator>
            {
                { TransformContentItemType.Table, CreateCurvesReport() },
                { TransformContentItemType.Chart, chartProvider }
            };
            _analysisChartGenerator = chartProvider;
        }

        protected override Dictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators => _reportGenerators;

        protected override IAnalysisControlFactory AnalysisChartGenerator => _analysisChartGenerator;

        private IReportContentGenerator CreateCurvesReport()
        {
            return new DoseResponseCurvesReport(Context, ChartAxisData, ZContainerIndex);
        }
    }
}
