/*
 * Builds report content for a standard curve fit on one container, using the same base dispatch as
 * the general fit. The table and chart generators get the given container index. The equation
 * comes from the session cache of the container that the layout returns as the curve container for
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    internal class StandardCurveFitReportGenerator :
        ReportGeneratorBase<StandardCurveFitSettings>
    {
        private readonly Dictionary<TransformContentItemType, IReportContentGenerator> _reportGenerators;
        private readonly IAnalysisControlFactory _analysisChartGenerator;

        public StandardCurveFitReportGenerator(
            TransformReportGenerator<StandardCurveFitSettings> context,
            int zContainerIndex,
            ChartAxisTypeSettings chartAxisData
        ) : base(context, zContainerIndex, chartAxisData)
        {
            // The equation's cache is looked up by this mapped index, not by ZContainerIndex.
            // FirstOrDefault yields null when no cache matches.
            var curveContainerIndex = context.LayoutDetails.GetCurveContainerIndex(ZContainerIndex);
            var sessionData = context.TransformSessionData.FirstOrDefault(cache => cache.ZContainerIndex == curveContainerIndex);

            var analysisChartGenerator =
                new StandardCurveReportBuilder(context, zContainerIndex, ChartAxisData);

            _reportGenerators = new Dictionary<TransformContentItemType, IReportContentGenerator>
            {
                {
                    TransformContentItemType.Table,
                    new CurveFitReportSource(context, ZContainerIndex)
                },
                {
                    TransformContentItemType.Equation,
                    new EquationReportContentProvider(sessionData)
                },
                {TransformContentItemType.Chart, analysisChartGenerator}
            };

            // Assigned only after the dictionary exists, because ReportGenerators returns the
            // field and would be null earlier.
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
