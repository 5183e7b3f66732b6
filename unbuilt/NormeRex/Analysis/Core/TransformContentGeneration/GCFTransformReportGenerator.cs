/*
 * Drives report generation for a general curve fit transform through one container generator at
 * index 0, built once in the constructor with that container's axis data; report content comes
 * straight from it, and exactly one analysis control is yielded.
 */
using System.Collections.Generic;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
	internal class GCFTransformReportGenerator : TransformReportGeneratorBase<GeneralCurveFitSettings>
	{
		private GCFTransformContainerReportGenerator GCFReportGenerator { get; }

		public GCFTransformReportGenerator(TransformReportGeneratorContext<GeneralCurveFitSettings> context) : base(context)
		{
			GCFReportGenerator = new GCFTransformContainerReportGenerator(Context, GetChartAxisData(0)); 
		}

		protected override IEnumerable<PlugIns.IReportContent> GetReportContent()
		{
			return GCFReportGenerator.GenerateReportContent();
		}

		protected override IEnumerable<AnalysisControl> GetAnalysisControls(string id)
		{
			yield return GCFReportGenerator.GenerateAnalysisChart(id);
		}
	}
}
