/*
 * Drives report generation for a dose-response curves transform across every container. One
 * container generator is built per container, each with its own axis data, and report content and
 * analysis charts are gathered from them in container order. Chart and axis titles get their
 * macros resolved per container, and the default axis titles are fixed.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
	internal class DRCTransformReportGenerator : TransformReportGeneratorBase<DoseResponseCurvesSettings>
	{
		private IReadOnlyList<DRCTransformContainerReportGenerator> DRCReportGenerators { get; }

		protected override string DefaultXAxisTitle => "Dose";
		protected override string DefaultYAxisTitle => "Measurements";

		public DRCTransformReportGenerator(TransformReportGeneratorContext<DoseResponseCurvesSettings> context) : base(context)
		{
			// ToArray builds every generator once, here; left lazy, each enumeration would create
			// fresh generators and log their setup again.
			DRCReportGenerators = InitializeDRCReportGenerators().ToArray();
		}

		/// <summary>
		/// Overwrites the three titles in place with their macros resolved for this container
		/// index.
		/// </summary>
		protected override void ApplyChartAxisDataMacros(ChartAxisData chartAxisData, int zContainerIndex)
		{
			chartAxisData.ChartTitle = ReportElementMacrosHelper.ApplyMacros(chartAxisData.ChartTitle, zContainerIndex);
			chartAxisData.XAxisTitle = ReportElementMacrosHelper.ApplyMacros(chartAxisData.XAxisTitle, zContainerIndex);
			chartAxisData.YAxisTitle = ReportElementMacrosHelper.ApplyMacros(chartAxisData.YAxisTitle, zContainerIndex);
		}

		protected override IEnumerable<IReportContent> GetReportContent()
		{			
			return DRCReportGenerators.SelectMany(x => x.GenerateReportContent());
		}

		protected override IEnumerable<AnalysisControl> GetAnalysisControls(string id)
		{
			// Yields one analysis control per container, in container order.
			return DRCReportGenerators.Select(x => x.GenerateAnalysisChart(id));
		}

		private IEnumerable<DRCTransformContainerReportGenerator> InitializeDRCReportGenerators()
		{
			for (var i = 0; i < Context.Containers.Count; i++)
			{
				var chartAxisData = GetChartAxisData(i);
				yield return new DRCTransformContainerReportGenerator(Context, i, chartAxisData);
			}
		}
	}
}
