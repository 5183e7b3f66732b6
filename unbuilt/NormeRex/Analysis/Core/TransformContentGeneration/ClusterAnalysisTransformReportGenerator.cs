/*
 * Produces the report content for a cluster analysis transform by creating one container generator
 * per active container and concatenating their output in container order. Axis defaults come from
 * the transform's input matrices, and no analysis controls are offered.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
	internal class ClusterAnalysisTransformReportGenerator : TransformReportGeneratorBase<TransformSettingsClusterAnalysis>
	{
		private IReadOnlyList<ClusterAnalysisTransformContainerReportGenerator> ContainerReportGenerators { get; }

		/// <summary>
		/// Reads the first and second input matrix names, so the transform needs at least two input
		/// matrices whenever these defaults are read.
		/// </summary>
		protected override string DefaultXAxisTitle => Context.TransformMatrixData.InputMatrices[0].Name;
		protected override string DefaultYAxisTitle => Context.TransformMatrixData.InputMatrices[1].Name;
		protected override ChartAxisType DefaultXAxisType => ChartAxisType.Linear;

		public ClusterAnalysisTransformReportGenerator(TransformReportGeneratorContext<TransformSettingsClusterAnalysis> context) : base(context)
		{
			ContainerReportGenerators = InitializeReportGenerators().ToArray();
		}

		protected override IEnumerable<IReportContent> GetReportContent()
		{			
			return ContainerReportGenerators.SelectMany(generator => generator.GenerateReportContent());
		}

		protected override IEnumerable<AnalysisControl> GetAnalysisControls(string id)
		{
			yield break;
		}

		private IEnumerable<ClusterAnalysisTransformContainerReportGenerator> InitializeReportGenerators()
		{
			// Only active containers get a generator, and each yielded value is the container's
			// own index, passed on as its Z index rather than a position in this sequence.
			foreach (var index in Context.ActiveContainerIndices)
			{
				yield return new ClusterAnalysisTransformContainerReportGenerator(Context, index, GetChartAxisData(index));
			}
		}
	}
}
