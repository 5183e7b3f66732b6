/*
 * Builds report content for a general curve fit on container index 0 by plugging three content
 * generators into the shared dispatch in ReportGeneratorBase. The constructor picks the session
 * cache for container 0, registers a table, equation and chart generator keyed by content item
 * type, and reuses the chart generator as the analysis control factory.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    internal class GeneralCurveFitReportGenerator :
        ReportGeneratorBase<GeneralCurveFitSettings>
    {
        private readonly Dictionary<TransformContentItemType, IReportContentGenerator> _reportGenerators;
        private readonly IAnalysisControlFactory _analysisChartGenerator;

        public GeneralCurveFitReportGenerator(
            TransformReportGenerator<GeneralCurveFitSettings> context,
            ChartAxisTypeSettings chartAxisData
        ) : base(context, 0, chartAxisData)
        {
            var sessionData = context.TransformSessionData;

            // FirstOrDefault gives null when no cache has container index 0, and that null is
            // handed to the equation provider as is.
            var zTransformData =
                sessionData.FirstOrDefault(cache => cache.ZContainerIndex == 0);

            var analysisChartGenerator = new FitEvaluationTableContent(context, ChartAxisData);

            _reportGenerators = new Dictionary<TransformContentItemType, IReportContentGenerator>
            {
                {
                    TransformContentItemType.Table,
                    new GeneralCurveFitReport(context, ZContainerIndex)
                },
                {
                    TransformContentItemType.Equation,
                    new EquationReportContentProvider(zTransformData)
                },
                {TransformContentItemType.Chart, analysisChartGenerator}
            };

            // Must run after the dictionary is assigned, because the property reads
            // _reportGenerators and would give the chart generator null before that.
            analysisChartGenerator.ReportGenerators = ReportGenerators;
            _analysisChartGenerator = analysisChartGenerator;
        }

        protected override Dictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators
        {
            get => _reportGenerators;
        }

        protected override IAnalysisControlFactory AnalysisChartGenerator => _analysisChartGenerator;
    }
}
