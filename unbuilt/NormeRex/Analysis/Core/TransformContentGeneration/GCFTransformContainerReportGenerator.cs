/*
 * Sets up the report pieces for a general curve fit transform, which is handled as a single
 * container at index 0, with generators for data tables, equations and the chart.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
	internal class GCFTransformContainerReportGenerator : TransformContainerReportGeneratorBase<GeneralCurveFitSettings>
	{
		protected override Dictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators { get; }
		protected override IAnalysisChartGenerator AnalysisChartGenerator { get; }

		public GCFTransformContainerReportGenerator(TransformReportGeneratorContext<GeneralCurveFitSettings> context, ChartAxisData chartAxisData) : base(context, 0, chartAxisData)
		{
			// FirstOrDefault gives null when no session data has container index 0, and that value
			// goes to the equation generator as is.
			var transformData = context.TransformSessionData.FirstOrDefault(x => x.ZContainerIndex == 0);
			var chartContentGenerator = new GcfChartContentGenerator(context, ChartAxisData);
			ReportGenerators = new Dictionary<TransformContentItemType, IReportContentGenerator>
			{
				{ TransformContentItemType.Datatable, new GcfCompositeTableContentGenerator(context, ZContainerIndex)},
				{ TransformContentItemType.Equation, new EquationGenerator(transformData) },
				{ TransformContentItemType.Chart, chartContentGenerator }
			};
			
			// This must follow building the dictionary: the chart generator receives the same
			// dictionary, which holds the table and equation generators and the chart generator
			// itself.
			chartContentGenerator.ReportGenerators = ReportGenerators;
			AnalysisChartGenerator = chartContentGenerator;
		}
	}
}
