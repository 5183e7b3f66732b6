/*
 * Adapts the general curve fit generator to the chart report base. One generator is built up front
 * for container 0, with chart settings from CreateChartSettings(0), and every request for report
 * contents or analysis controls is forwarded to it.
 */
using System.Collections.Generic;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting
{
    internal class GeneralCurveFitReportProvider
        : ChartReportGeneratorBase<GeneralCurveFitSettings>
    {
        private readonly GeneralCurveFitReportGenerator _gcfReportGenerator;

        public GeneralCurveFitReportProvider(
            TransformReportGenerator<GeneralCurveFitSettings> context
        ) : base(context)
        {
            _gcfReportGenerator = new GeneralCurveFitReportGenerator(Context, CreateChartSettings(0));
        }

        private GeneralCurveFitReportGenerator GCFReportGenerator => _gcfReportGenerator;

        protected override IEnumerable<IReportContent> GetReportContents()
        {
            return GCFReportGenerator.GetReportContent();
        }

        /// <summary>
        /// Because this is an iterator method, the control is created only when the sequence is
        /// enumerated. It yields exactly one element, which is null if the generator has no chart
        /// factory.
        /// </summary>
        protected override IEnumerable<AnalysisControl> CreateAnalysisControls(string declaredAssayNameElementSelector)
        {
            yield return GCFReportGenerator.GetAnalysisControl(declaredAssayNameElementSelector);
        }
    }
}
