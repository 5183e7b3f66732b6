/*
 * Sets up the per-container report pieces for a dose-response curves transform: a composite table
 * generator for data tables and a chart generator that serves both as the chart report item and as
 * the analysis chart.
 */
using System.Collections.Generic;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
	internal class DRCTransformContainerReportGenerator : TransformContainerReportGeneratorBase<DoseResponseCurvesSettings>
	{
		protected override Dictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators { get; }
		protected override IAnalysisChartGenerator AnalysisChartGenerator { get; }

		public DRCTransformContainerReportGenerator(TransformReportGeneratorContext<DoseResponseCurvesSettings> context, int zContainerIndex, ChartAxisData chartAxisData) : base(context, zContainerIndex, chartAxisData)
		{
			// One instance is shared by the chart entry and AnalysisChartGenerator, so both work
			// from the same axis data.
			var chartContentGenerator = new DrcChartContentGenerator(context, zContainerIndex, ChartAxisData);
			ReportGenerators = new Dictionary<TransformContentItemType, IReportContentGenerator>
			{
				{ TransformContentItemType.Datatable, InitializeTableGenerator() },
				{ TransformContentItemType.Chart, chartContentGenerator }
			};
			AnalysisChartGenerator = chartContentGenerator;
		}

		/// <summary>
		/// Context, ChartAxisData and ZContainerIndex are already set here because the base
		/// constructor runs before this class's constructor body.
		/// </summary>
		private IReportContentGenerator InitializeTableGenerator()
		{
			return new DrcCompositeTableContentGenerator(Context, ChartAxisData, ZContainerIndex);
		}
	}
}
