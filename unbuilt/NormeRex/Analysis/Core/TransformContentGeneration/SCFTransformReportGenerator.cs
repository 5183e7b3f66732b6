/*
 * Generates standard curve fit report content with one container report generator per curve
 * container. Active container indices are grouped by their curve container index. Each group's
 * first active index is passed to that group's generator, while the chart axis data is built for
 * the curve container index itself. Report contents from all generators are concatenated, and each
 * generator supplies one analysis chart.
 */
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
    internal class SCFTransformReportGenerator : TransformReportGeneratorBase<StandardCurveFitSettings>
    {
        private IReadOnlyList<SCFTransformContainerReportGenerator> SCFReportGenerators { get; }

        public SCFTransformReportGenerator(TransformReportGeneratorContext<StandardCurveFitSettings> context)
            : base(context)
        {
            // ToArray creates the generators once here, so repeated report and chart requests
            // reuse the same instances.
            SCFReportGenerators = InitializeSCFReportGenerators().ToArray();
        }

        protected override IEnumerable<IReportContent> GetReportContent()
        {
            return SCFReportGenerators
                .SelectMany(scfReportGenerator => scfReportGenerator.GenerateReportContent());
        }

        protected override IEnumerable<AnalysisControl> GetAnalysisControls(string id)
        {
            return SCFReportGenerators
                .Select(scfReportGenerator => scfReportGenerator.GenerateAnalysisChart(id));
        }

        protected override void ApplyChartAxisDataMacros(ChartAxisData chartAxisData, int zContainerIndex)
        {
            // An index of -1 falls back to the base behaviour, which applies empty macros whatever
            // the container.
            if (zContainerIndex == -1)
            {
                base.ApplyChartAxisDataMacros(chartAxisData, zContainerIndex);
                return;
            }

            chartAxisData.ChartTitle = ReportElementMacrosHelper.ApplyMacros(chartAxisData.ChartTitle, zContainerIndex);
            chartAxisData.XAxisTitle = ReportElementMacrosHelper.ApplyMacros(chartAxisData.XAxisTitle, zContainerIndex);
            chartAxisData.YAxisTitle = ReportElementMacrosHelper.ApplyMacros(chartAxisData.YAxisTitle, zContainerIndex);

            // With several containers and no plex containers, a new line is added to the Y title
            // naming the plate by its 1-based container index; e.g. index 0 adds [Plate 1].
            if (Context.Containers.Count > 1 && !Context.Measurements.UsePlexContainers)
                chartAxisData.YAxisTitle += $"\n [Plate {zContainerIndex + 1}]";
        }

        private IEnumerable<SCFTransformContainerReportGenerator> InitializeSCFReportGenerators()
        {
            var zContainerGradientIndices = Context.ActiveContainerIndices
                .GroupBy(x => Context.Layout.GetCurveContainerIndex(x))
                .ToDictionary(x => x.Key, x => x.First());

            foreach (var zContainerGradientIndex in zContainerGradientIndices)
            {
                yield return new SCFTransformContainerReportGenerator(
                    Context,
                    zContainerGradientIndex.Value,
                    GetChartAxisData(zContainerGradientIndex.Key));
            }
        }
    }
}
