/*
 * Builds an evaluation table with one row per curve evaluation result, for one container. Each row
 * shows a description, a formatted result and an error flag. Failed evaluations show their error
 * message in place of a value. Generate is an iterator, so the table is built only when
 * enumerated. It yields nothing when the result list is null or empty.
 */
using NormeRex.Analysis.Core;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
  internal class FitEvaluationTableContentGenerator : IReportContentGenerator
  {
    private TransformMatrixData TransformMatrixData { get; }

    private IReadOnlyList<CurveEvaluationResult> CurveEvaluationResults { get; }

    private int ZContainerIndex { get; }

    public FitEvaluationTableContentGenerator(
      TransformMatrixData transformMatrixData,
      IReadOnlyList<CurveEvaluationResult> curveEvaluationResults,
      int zContainerIndex)
    {
      // A null matrix data argument throws right away, whereas a null result list is allowed and
      // later produces no table.
      this.TransformMatrixData = transformMatrixData ?? throw new ArgumentNullException("transformMatrixData");
      this.CurveEvaluationResults = curveEvaluationResults;
      this.ZContainerIndex = zContainerIndex;
    }

    /// <summary>
    /// Yields at most one table, whose ID is taken from the content item.
    /// </summary>
    public IEnumerable<IReportContent> Generate(
      ICalculationLoggerBase logger,
      TransformContentItem contentItem)
    {
      IReadOnlyList<CurveEvaluationResult> curveEvaluationResults = this.CurveEvaluationResults;
      if (curveEvaluationResults != null && curveEvaluationResults.Any<CurveEvaluationResult>())
      {
        EvaluationTable evaluationTable = new EvaluationTable()
        {
          ID = contentItem.Id
        };
        // The table is shown without header or expression columns, with bold descriptions.
        evaluationTable.TableData.IncludeDescription = true;
        evaluationTable.TableData.IncludeExpression = false;
        evaluationTable.TableData.IncludeHeader = false;
        evaluationTable.TableData.DescriptionColumnIsBold = true;
        evaluationTable.TableData.Rows.AddRange(this.CurveEvaluationResults.Select<CurveEvaluationResult, NormeRex.Data.Report.EvaluationTableData.Row>(new Func<CurveEvaluationResult, NormeRex.Data.Report.EvaluationTableData.Row>(this.GetAsEvaluationTableRow)));
        yield return (IReportContent) evaluationTable;
      }
    }

    private NormeRex.Data.Report.EvaluationTableData.Row GetAsEvaluationTableRow(
      CurveEvaluationResult curveEvaluationResult)
    {
      // Uses the evaluation's description when it is non-empty, and falls back to its expression
      // otherwise.
      string description = !string.IsNullOrEmpty(curveEvaluationResult.CurveEvaluation.Description) ? curveEvaluationResult.CurveEvaluation.Description : ((IHasExpression) curveEvaluationResult.CurveEvaluation).Expression;
      // Only additional evaluations get units appended. With units "mg", "Height" becomes "Height
      // (mg)". With no units it becomes "Height " with a trailing space.
      if (curveEvaluationResult.CurveEvaluation.Type == CurveEvaluationType.additional)
        description = description + " " + this.GetUnits();
      return new NormeRex.Data.Report.EvaluationTableData.Row()
      {
        Description = description,
        Result = this.GetEvaluationPointResult(curveEvaluationResult),
        IsError = !curveEvaluationResult.IsSuccessful
      };
    }

    /// <summary>
    /// Failed results return their error message. Successful linear and additional results use the
    /// default format, while every other type uses the input-matrix format.
    /// </summary>
    private string GetEvaluationPointResult(CurveEvaluationResult curveEvaluationResult)
    {
      if (!curveEvaluationResult.IsSuccessful)
        return curveEvaluationResult.ErrorMessage;
      switch (curveEvaluationResult.CurveEvaluation.Type)
      {
        case CurveEvaluationType.linear:
          return this.TransformMatrixData.FormatValueAsDefault(curveEvaluationResult.CalculatedValue);
        case CurveEvaluationType.additional:
          return this.TransformMatrixData.FormatValueAsDefault(curveEvaluationResult.CalculatedValue);
        default:
          return this.TransformMatrixData.FormatValueAsInputMatrix(curveEvaluationResult.CalculatedValue);
      }
    }

    /// <summary>
    /// Reads the output matrix units for this generator's container and wraps them in parentheses,
    /// returning an empty string when there are none.
    /// </summary>
    private string GetUnits()
    {
      string units = this.TransformMatrixData.OutputMatrix.GetUnits(this.ZContainerIndex);
      return string.IsNullOrEmpty(units) ? string.Empty : "(" + units + ")";
    }
  }
}
