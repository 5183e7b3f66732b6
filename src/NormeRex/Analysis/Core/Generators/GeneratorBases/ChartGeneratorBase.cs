#region Using Directives

using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using CustomizableChartType = NormeRex.Data.CustomizableChartType;
using NormeRex.PlugIns;

using ReportElementMacrosHelper = NormeRex.Analysis.Core.Helpers.ReportElementMacrosHelper;

#endregion

namespace NormeRex.Analysis.Core.Generators.GeneratorBases
{
	/// <summary>
	/// Base class for generators of chart report items
	/// </summary>
	public abstract class ChartGeneratorBase : ReportItemGeneratorBase
	{
		/// <summary>
		/// Initializes a new instance
		/// </summary>
		/// <param name="generatorContext">Context data for generators</param>
		/// <param name="reportItem">Report item description</param>
		/// <param name="evaluateIfExcluded">Whether to force evaluation even if report item is marked as excluded</param>
		protected ChartGeneratorBase(IGeneratorContext generatorContext, ReportItemBase reportItem, bool evaluateIfExcluded)
			: base(generatorContext, reportItem, evaluateIfExcluded)
		{
		}

		/// <summary>
		/// Generates an empty chart
		/// </summary>
		/// <param name="zContainerNum">Well number in the destination matrix/kinetics matrix</param>
		/// <returns>Empty/whitespace data</returns>
		protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
		{
			// Produce empty chart
			yield return TableData.CreateEmpty<ChartData>(
				GetReportItemId(zContainerNum));
		}

		/// <summary>
		/// Generates a chart data
		/// </summary>
		/// <param name="itemBase">Chart element</param>
		/// <param name="zContainerNum">Well number in the destination matrix/kinetics matrix</param>
		/// <param name="chartType">Custom type of chart</param>
		/// <param name="xAxisTitle">Chart's X axis title</param>
		/// <param name="yAxisTitle">Chart's Y axis title</param>
		/// <returns>Data for a chart</returns>
		protected ChartData CreateChartData(ReportItemBase itemBase, int zContainerNum, CustomizableChartType chartType, string xAxisTitle, string yAxisTitle)
		{
			// Id, chart title and sheet name are all derived from the well number, so each well
			// yields its own chart. Macros in the item's title and sheet name are resolved for
			// that well.
			var chartData = new ChartData
			{
				Id = GetReportItemId(zContainerNum),
				XAxisType = ChartAxisType.Linear,
				YAxisType = ChartAxisType.Linear,
				ChartTitle = ReportElementMacrosHelper.ApplyMacros(itemBase.Title, zContainerNum),
				SheetName = ReportElementMacrosHelper.ApplyMacros(itemBase.SheetName, zContainerNum),
				XAxisTitle = xAxisTitle,
				YAxisTitle = yAxisTitle,
				CustomizableChartType = chartType,
				ChartCustomization = { ShowLegends = true }
			};

			// Only distribution and linear charts get an explicit chart type and X range flags.
			// Any other custom type keeps the ChartData defaults for both.
			if (chartType == CustomizableChartType.Histogram)
			{
				// A distribution chart is drawn as a scatter diagram with no fixed X bounds.
				chartData.XMinSpecified = chartData.XMaxSpecified = false;	// unspecify min and max in X column
				chartData.Type = ReportChartType.ScatterXY;
			}
			else if (chartType == CustomizableChartType.ScatterPlotXY)
			{
				// Linear charts mark X min and max as specified. The actual bounds are left to the
				// caller to assign.
				chartData.XMinSpecified = chartData.XMaxSpecified = true;
				chartData.Type = ReportChartType.Line;
			}
			return chartData;
		}

		/// <summary>
		/// Validates that a matrix is endpoint
		/// </summary>
		/// <param name="matrixId">Id of matrix</param>
		/// <param name="errorMessage">Validation error message</param>
		/// <returns>True if validation succeeded, false otherwise</returns>
		protected bool ValidateReportElementInputEndpointMatrix(string matrixId, out string errorMessage)
		{
			// Set before any branch so the out parameter is empty whenever true is returned.
			errorMessage = string.Empty;
			if (GeneratorContext.GetMatrices().Contains(matrixId))
			{
				// Plain matrices always count as endpoint. An expression matrix counts only when
				// its field type is numeric.
				if (GeneratorContext.GetMatrices()[matrixId].Type == MatrixType.Endpoint ||
					((GeneratorContext.GetMatrices()[matrixId].Type == MatrixType.Field) &&
					(GeneratorContext.GetMatrices()[matrixId].FieldType == MatrixFieldType.Numeric)))
				{
					return true;
				}
				errorMessage = "The specified matrix is not of Endpoint type";
			}
			else
			{
				// The message depends only on whether any plain matrix exists. An existing numeric
				// expression matrix alone still yields "There are no endpoint matrices available".
				errorMessage = GeneratorContext.GetMatrices().Any(matrix => matrix.Type == MatrixType.Endpoint)
									   ? "The specified matrix does not exist"
									   : "There are no endpoint matrices available";
			}
			return false;
		}
	}
}
