/*
 * Sets up the per-container report pieces for a standard curve fit transform: table, equation and
 * chart generators, with the chart generator also serving as the analysis chart.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
	internal class SCFTransformContainerReportGenerator : TransformContainerReportGeneratorBase<StandardCurveFitSettings>
	{
		protected override Dictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators { get; }
		protected override IAnalysisChartGenerator AnalysisChartGenerator { get; }

		public SCFTransformContainerReportGenerator(TransformReportGeneratorContext<StandardCurveFitSettings> context, int zContainerIndex, ChartAxisData chartAxisData) : base(context, zContainerIndex, chartAxisData)
		{
			// Session data is looked up by the layout's curve container index for this Z
			// container, not by the Z index itself, while the table and chart generators still get
			// the unmapped Z index; if no entry matches, null reaches the equation generator.
			var zLayoutContainerIndex = context.Layout.GetCurveContainerIndex(ZContainerIndex);
			var transformData = context.TransformSessionData.FirstOrDefault(x => x.ZContainerIndex == zLayoutContainerIndex);
			var chartContentGenerator = new ScfChartContentGenerator(context, zContainerIndex, ChartAxisData);

			ReportGenerators = new Dictionary<TransformContentItemType, IReportContentGenerator>
			{
				{ TransformContentItemType.Datatable, new ScfCompositeTableContentGenerator(context, ZContainerIndex) },
				{ TransformContentItemType.Equation, new EquationGenerator(transformData) },
				{ TransformContentItemType.Chart, chartContentGenerator }
			};

			// This is set only once the dictionary exists, and the chart generator gets the
			// dictionary that includes itself.
			chartContentGenerator.ReportGenerators = ReportGenerators;
			AnalysisChartGenerator = chartContentGenerator;
		}
	}
}
