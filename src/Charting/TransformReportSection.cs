/*
 * Turns a list of curve evaluation results into a single evaluation table for a report, formatting
 * each value through the transform's matrix data. The constructor requires the matrix data,
 * accepts a result list that may be null and keeps a z container index that is used only to look
 * up output units. GenerateReportContents yields nothing when there are no results; otherwise it
 * yields one table whose rows come from CreateEvaluationTableRow. That method picks the row label,
 * adds units to intermediate results and lets CalculateResultText choose the formatting by
 * evaluation type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
	internal class TransformReportSection : IReportContentGenerator
	{
		#region Instance Members

		private readonly TransformMatrixData _transformMatrixData;
		private readonly IReadOnlyList<CurveEvaluationResult> _curveEvaluationResults;
		/// <summary>
		/// Index into the output matrix, passed to GetUnits when labelling intermediate results.
		/// </summary>
		private readonly int _zContainerIndex;

		public TransformReportSection(TransformMatrixData transformMatrixData, IReadOnlyList<CurveEvaluationResult> curveEvaluationResults, int zContainerIndex)
		{
			_transformMatrixData = transformMatrixData ?? throw new ArgumentNullException(nameof(transformMatrixData));
			// Unlike the matrix data, a null list is accepted here and treated like an empty one.
			_curveEvaluationResults = curveEvaluationResults;
			_zContainerIndex = zContainerIndex;
		}

		private TransformMatrixData TransformMatrixData => _transformMatrixData;
		private IReadOnlyList<CurveEvaluationResult> CurveEvaluationResults => _curveEvaluationResults;
		private int ZContainerIndex => _zContainerIndex;

		public IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase logger, TransformContentItem transformContentItem)
		{
			// The `== true` comparison makes both a null list and an empty list skip the table.
			if (CurveEvaluationResults?.Any() == true)
			{
				// The table takes its ID from the content item and shows only a bold description
				// column with results, without the expression column or a header.
				var table = new NormeRex.Analysis.Core.ReportContents.EvaluationTable
				{
					ID = transformContentItem.Id,
					TableData =
					{
						IncludeDescription = true,
						IncludeExpression = false,
						IncludeHeader = false,
						DescriptionColumnIsBold = true
					}
				};

				// Rows keep the order of the results, one row per result.
				table.TableData.Rows.AddRange(CurveEvaluationResults.Select(CreateEvaluationTableRow));

				yield return table;
			}
		}

		private EvaluationTableData.Row CreateEvaluationTableRow(CurveEvaluationResult curveEvaluationResult)
		{
			// Falls back to the expression text when the description is null or empty.
			var description = !string.IsNullOrEmpty(curveEvaluationResult.CurveEvaluation.Description)
				? curveEvaluationResult.CurveEvaluation.Description
				: curveEvaluationResult.CurveEvaluation.Expression;

			// With units "mV", an intermediate result described as "Peak" is shown as "Peak (mV)".
			if (curveEvaluationResult.CurveEvaluation.Type == CurveEvaluationType.IntermediateResult)
				description = $"{description} {CalculateExtraDescription()}";

			// A failed result is flagged as an error, and its result text is the error message.
			return new EvaluationTableData.Row
			{
				Description = description,
				Result = CalculateResultText(curveEvaluationResult),
				IsError = !curveEvaluationResult.IsSuccessful
			};
		}

		private string CalculateResultText(CurveEvaluationResult curveEvaluationResult)
		{
			// Failure is checked first, so a failed evaluation never reaches the value formatting.
			if (!curveEvaluationResult.IsSuccessful)
				return curveEvaluationResult.ErrorMessage;

			switch (curveEvaluationResult.CurveEvaluation.Type)
			{
				// Subtraction and intermediate results use the default format, and every other
				// type is formatted like the input matrix.
				case CurveEvaluationType.Subtraction:
				case CurveEvaluationType.IntermediateResult:
					return TransformMatrixData.FormatValueAsDefault(curveEvaluationResult.CalculatedValue, "");
				default:
					return TransformMatrixData.FormatValueAsInputMatrix(curveEvaluationResult.CalculatedValue, "");
			}
		}

		private string CalculateExtraDescription()
		{
			// Null or empty units give an empty suffix rather than "()".
			var units = TransformMatrixData.OutputMatrix.GetUnits(ZContainerIndex);

			if (string.IsNullOrEmpty(units))
				return string.Empty;

			return $"({units})";
		}

		#endregion


	}
}
