/*
 * Builds a cluster-analysis chart report by creating one ClusterAnalysisTransform for each active
 * container at construction time, each with chart settings made for that container index. The
 * report's content is every transform's content joined in container order. The axis titles default
 * to the names of the first two input matrices, and the report offers no analysis controls.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting
{
    internal class ClusterAnalysisReport : ChartReportGeneratorBase<TransformSettingsClusterAnalysis>
    {
        private readonly IReadOnlyList<ClusterAnalysisTransform> _containerReportGenerators;

        private IReadOnlyList<ClusterAnalysisTransform> ContainerReportGenerators => _containerReportGenerators;

        public ClusterAnalysisReport(TransformReportGenerator<TransformSettingsClusterAnalysis> context)
            : base(context)
        {
            // ToArray runs the lazy iterator once, so the chart settings and transforms are built
            // here a single time rather than again on each enumeration.
            _containerReportGenerators = CreateContainerGenerators().ToArray();
        }

        /// <summary>
        /// This expects at least two input matrices, since the X title takes the first matrix's
        /// name and the Y title takes the second's.
        /// </summary>
        protected override string DefaultXAxisTitle => Context.TransformMatrixData.InputMatrices[0].Name;

        protected override string DefaultYAxisTitle => Context.TransformMatrixData.InputMatrices[1].Name;

        protected override ChartAxisType DefaultXAxisType => ChartAxisType.Linear;

        protected override IEnumerable<IReportContent> GetReportContents() =>
            ContainerReportGenerators.SelectMany(i => i.GetReportContent());

        protected override IEnumerable<AnalysisControl> CreateAnalysisControls(string controlName)
        {
            // This returns an empty sequence for every control name.
            yield break;
        }
        
        private IEnumerable<ClusterAnalysisTransform> CreateContainerGenerators()
        {
            foreach (var containingContainerIndex in Context.ActiveContainerIndices)
            {
                var chartSettings = CreateChartSettings(containingContainerIndex);

                yield return new ClusterAnalysisTransform(Context, containingContainerIndex, chartSettings);
            }
        }
    }
}
