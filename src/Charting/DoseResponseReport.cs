/*
 * Builds a dose-response chart report with one DoseResponseReportGenerator2 per container,
 * covering every index from 0 to Containers.Count - 1 and not only the active ones. Report content
 * and analysis controls are both collected by asking each container generator in index order, so
 * three containers yield three controls for a given name. Axis titles default to fixed text, and
 * the titles are expanded with macros per container.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting
{
    internal class DoseResponseReport : ChartReportGeneratorBase<DoseResponseCurvesSettings>
    {
        private readonly IReadOnlyList<DoseResponseReportGenerator2> _containerReportGenerators;

        private IReadOnlyList<DoseResponseReportGenerator2> DRCReportGenerators => _containerReportGenerators;

        public DoseResponseReport(TransformReportGenerator<DoseResponseCurvesSettings> context)
            : base(context)
        {
            // The generators are materialized once here, so each container's settings and
            // generator are created only at construction.
            _containerReportGenerators = CreateContainerGenerators().ToArray();
        }

        protected override string DefaultXAxisTitle => "Dose";

        protected override string DefaultYAxisTitle => "Measurements";

        /// <summary>
        /// This overwrites the chart, X and Y titles in place with their macros expanded for
        /// containerIndex, so afterwards the settings object holds text specific to that container.
        /// </summary>
        protected override void ApplyMacros(ChartAxisTypeSettings ceCurveReportElements,
            int containerIndex)
        {
            ceCurveReportElements.ChartTitle = ceCurveReportElements.ChartTitle.ApplyMacros(containerIndex);
            ceCurveReportElements.XAxisTitle = ceCurveReportElements.XAxisTitle.ApplyMacros(containerIndex);
            ceCurveReportElements.YAxisTitle = ceCurveReportElements.YAxisTitle.ApplyMacros(containerIndex);
        }

        protected override IEnumerable<IReportContent> GetReportContents() =>
            DRCReportGenerators.SelectMany(i => i.GetReportContent());

        protected override IEnumerable<AnalysisControl> CreateAnalysisControls(string controlName)
            => DRCReportGenerators.Select(i => i.GetAnalysisControl(controlName));

        private IEnumerable<DoseResponseReportGenerator2> CreateContainerGenerators()
        {
            for (var containerIndex = 0; containerIndex < Context.Containers.Count; ++containerIndex)
            {
                var settings = CreateChartSettings(containerIndex);

                yield return new DoseResponseReportGenerator2(Context, containerIndex, settings);
            }
        }
    }
}
