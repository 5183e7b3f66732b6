/*
 * Builds the column list for a sample table from a matrix transform analysis. Matrices whose
 * report settings admit the table id become columns, yielded lazily in matrix order. Report
 * content items are then placed in that list at the front of the output columns, at the end, or
 * just after a column with the same display name. The empty-matrix check prefers the field
 * containers given to the constructor and falls back to the matrix's own flags when there are
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
  public partial class SampleTableColumnsExtractor
  {
    private partial class SampleTableColumnPositionedFromXml : SampleTableColumnFromXmlMatrix
    {
      public string ReportContentId { get; }
      public string ReportContentName { get; }
      /// <summary>
      /// Read by the placement switch to choose where the item goes; values outside the three
      /// handled positions are skipped.
      /// </summary>
      public MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition ReportContentPosition { get; }
    }
    private class SampleTableColumnFromXmlMatrix : SampleTableColumn
    {
      public string MatrixId { get; }
      public MatrixType? MatrixType { get; }

      public SampleTableColumnFromXmlMatrix
      (
        string matrixId,
        string matrixName,
        MatrixType? matrixType = null,
        ClassName? className = null,
        int? formatOrder = null
      ) : base(matrixName, className, formatOrder)
      {
        MatrixId = matrixId;
        MatrixType = matrixType;
      }
    }
    /// <summary>
    /// May be null; the exclusion check then falls back to each matrix's ExcludeIfEmpty flags.
    /// </summary>
    private readonly FieldContainers _activeFieldContainersCollection;
    private readonly bool _includeXYMatrices;

    public SampleTableColumnsExtractor
    (
      FieldContainers activeFieldContainersCollection,
      bool includeXYMatrices
    )
    {
      _activeFieldContainersCollection = activeFieldContainersCollection;
      _includeXYMatrices = includeXYMatrices;
    }

    private void _insertTransformReportContentItemInSampleTable
    (
      MatrixTransformAnalysis mta,
      MatrixTransformAnalysisReportSampleTable sampleTableReport,
      List<SampleTableColumn> sampleTable,
      int matrixOutputColumnIndex
    )
    {
      // Works on the caller's list in place, so items placed earlier shift the indexes that later
      // insertions see.
      foreach (var reportContent in  GetMatrixTransformReportContentItems
               (mta, sampleTableReport.Id)
      )
      {
        switch (reportContent.ReportContentPosition)
        {
          case MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition.LeftMost:

            sampleTable.Insert
            (matrixOutputColumnIndex, reportContent);
            break;
          case MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition.RightMost:

            sampleTable.Add(reportContent);
            break;
          case MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition.AfterOutputMatrix:

            // FindIndex returns -1 when no column matches, so the item is inserted at index 0.
            sampleTable.Insert
            (
              sampleTable.FindIndex
              (
                tableColumn => tableColumn.DisplayName
                .Equals
                (
                  reportContent.DisplayName,
                  StringComparison.CurrentCultureIgnoreCase
                )
              ) + 1,
              reportContent
            );
            break;
        }
      }
    }

    private bool _isMatrixIncludedInTransformSampleTable
    (
      MatrixSettings matrix,
      string sampleTableId
    )
    {
      if (matrix == null) throw new ArgumentNullException(nameof(matrix));

      // A matrix is kept unless IncludeInSampleTables is explicitly set false, or a non-null
      // SampleTableIds list lacks this id. For example, a false IncludeInSampleTables with the
      // Specified flag false and a null id list still counts as included.
      return !(((!matrix.ReportContents.IncludeInSampleTables) &&
               (matrix.ReportContents.IncludeInSampleTablesSpecified)) ||
             ((matrix.ReportContents.SampleTableIds != null) &&
               (!matrix.ReportContents.SampleTableIds.Contains(sampleTableId))));
    }

    private bool _isMatrixIncludedInTransformSampleTable
    (
      MatrixTransformAnalysis mta,
      string sampleTableId,
      int matrixIndex
    )
    {
      // ElementAtOrDefault yields null for an out-of-range index, which makes the overload above
      // throw ArgumentNullException.
      return _isMatrixIncludedInTransformSampleTable
        (mta.Matrices.ElementAtOrDefault(matrixIndex), sampleTableId);
    }

    private bool _isMatrixIncludedInTransformSampleTable
    (
      MatrixTransformAnalysis mta,
      string sampleTableId,
      string matrixId
    )
    {
      // Matching is ordinal and case-sensitive, and only the first matrix with the id is used. An
      // id with no match gives null, which the overload above rejects by throwing.
      var matrix = mta.Matrices.FirstOrDefault
      (p => p.Id.Equals(matrixId));

      return _isMatrixIncludedInTransformSampleTable
        (matrix, sampleTableId);
    }

    private bool _isMatrixToBeExcluded
    (
      MatrixTransformAnalysis mta,
      int matrixIndex,
      int transformIndex
    )
    {
      if (mta == null) throw new ArgumentNullException(nameof(mta));

      if (mta.Matrices == null) throw new ArgumentNullException(nameof(mta.Matrices));

      // The container lookup uses transformIndex, while the fallback uses matrixIndex. The
      // fallback is true when ExcludeIfEmpty equals its Specified flag, for example both true; it
      // is false for true and false.
      return (_activeFieldContainersCollection?.IsMatrixEmpty(transformIndex) ??
        (mta.Matrices[matrixIndex].ReportContents.ExcludeIfEmpty ==
          mta.Matrices[matrixIndex].ReportContents.ExcludeIfEmptySpecified));
    }

    private IEnumerable<SampleTableColumnFromXmlMatrix>
      GetMatrixTransformColumns
      (
        MatrixTransformAnalysis mta,
        string sampleTableId
      )
    {
      // Filtering looks each matrix up again by its id. With duplicate ids, a later matrix is
      // judged by the settings of the first matrix carrying that id.
      foreach
      (
        var transformResult in from matrix in mta.Matrices
                               where _isMatrixIncludedInTransformSampleTable
                               (mta, sampleTableId, matrix.Id)
                               select matrix
      )
      {
        yield return new SampleTableColumnFromXmlMatrix
        (
          matrixId: transformResult.Id,
          matrixName: transformResult.Name,
          matrixType: MatrixTransformAnalysisExtensions
          .ToAssayMatrixType(transformResult.Type)
        );
      }
    }

  }
}
