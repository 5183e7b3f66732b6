/*
 * Builds the per-container report pieces for a cluster analysis transform: it passes the shared
 * context, container index and axis data to the base and registers a single generator, for charts,
 * so any requested report item of another type yields nothing for this container.
 */
using System.Collections.Generic;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
	internal class ClusterAnalysisTransformContainerReportGenerator : TransformContainerReportGeneratorBase<TransformSettingsClusterAnalysis>
	{
		protected override Dictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators { get; }
		protected override IAnalysisChartGenerator AnalysisChartGenerator { get; }

		public ClusterAnalysisTransformContainerReportGenerator(TransformReportGeneratorContext<TransformSettingsClusterAnalysis> context, int zContainerIndex, ChartAxisData chartAxisData) : base(context, zContainerIndex, chartAxisData)
		{
			ReportGenerators = new Dictionary<TransformContentItemType, IReportContentGenerator>
			{
				{ TransformContentItemType.Chart, new ClusterAnalysisChartContentGenerator(context, zContainerIndex, chartAxisData) },
			};
		}
	}
}
