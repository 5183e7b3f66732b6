/*
 * Yields a group's points either as analysis chart points or as report chart points.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
	internal interface IChartSampleGroup
	{
		IEnumerable<ChartTypeDataSeriesPoint> GetAsAnalysisChartPoints();
		IEnumerable<ReportChartSeriesPoint> GetAsReportChartPoints();
	}
}
