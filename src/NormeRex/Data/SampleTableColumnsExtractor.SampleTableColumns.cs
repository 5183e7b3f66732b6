using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
  public partial class SampleTableColumnsExtractor
  {
    private partial class SampleTableColumnPositionedFromXml
    {
      /// <summary>
      /// A sample table column for a report content item of a transform: the matrix is the
      /// transform's output matrix, whose name is the column's display name, and the report content
      /// item gives the id, name and position.
      /// </summary>
      public SampleTableColumnPositionedFromXml
      (
        string reportContentId,
        string reportContentName,
        MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition reportContentPosition,
        string matrixId,
        string matrixName,
        MatrixType? matrixType = null,
        ClassName? className = null,
        int? formatOrder = null
      ) : base(matrixId, matrixName, matrixType, className, formatOrder)
      {
        ReportContentId = reportContentId;
        ReportContentName = reportContentName;
        ReportContentPosition = reportContentPosition;
      }
    }

    private const string SampleColumnName = "Sample";

    /// <summary>
    /// The columns of every included sample table of the report, keyed by the sample table id, in
    /// the order the table shows them: Sample, Positions, Number, the matrices, with the report
    /// content items of the transforms placed among them.
    /// </summary>
    public Dictionary<string, IEnumerable<SampleTableColumn>> GetSampleTableColumns
    (
      MatrixTransformAnalysis mta
    )
    {
      if (mta == null) throw new ArgumentNullException(nameof(mta));

      var sampleTables = new Dictionary<string, IEnumerable<SampleTableColumn>>();

      if (mta.Report?.Items == null) return sampleTables;

      // Tables that are not included produce no report table, so they get no entry.
      foreach
      (
        var sampleTableReport in mta.Report.Items
        .OfType<MatrixTransformAnalysisReportSampleTable>()
        .Where(sampleTableReport => sampleTableReport.Include)
      )
      {
        sampleTables[sampleTableReport.Id] = _getSampleTableColumns(mta, sampleTableReport);
      }

      return sampleTables;
    }

    private List<SampleTableColumn> _getSampleTableColumns
    (
      MatrixTransformAnalysis mta,
      MatrixTransformAnalysisReportSampleTable sampleTableReport
    )
    {
      var sampleTable = new List<SampleTableColumn>
      {
        new SampleTableColumn(SampleColumnName, SampleColumnName)
      };

      // The positions column is shown unless it is explicitly switched off; the number column
      // only when it is explicitly switched on.
      if (!(sampleTableReport.IncludePositionsSpecified && !sampleTableReport.IncludePositions))
      {
        sampleTable.Add
        (new SampleTableColumn(TransformConstants.PositionsColumnName, TransformConstants.PositionsColumnName));
      }

      if (sampleTableReport.IncludeSampleNumbers && sampleTableReport.IncludeSampleNumbersSpecified)
      {
        sampleTable.Add(new SampleTableColumn("Number", "Number"));
      }

      var matrixOutputColumnIndex = sampleTable.Count;

      // Field matrices are counted in the order of mta.Matrices; that count is the index of the
      // matrix in the field containers.
      var fieldMatrixIndex = 0;

      foreach (var matrixColumn in GetMatrixTransformColumns(mta, sampleTableReport.Id))
      {
        if (!_includeXYMatrices && matrixColumn.MatrixType.HasValue &&
            (matrixColumn.MatrixType.Value.IsKinetic() || matrixColumn.MatrixType.Value == MatrixType.Scan))
        {
          continue;
        }

        if (matrixColumn.MatrixType == MatrixType.Field)
        {
          var matrixIndex = Array.FindIndex
          (mta.Matrices, matrix => matrix.Id.Equals(matrixColumn.MatrixId));

          if (_isMatrixToBeExcluded(mta, matrixIndex, fieldMatrixIndex++))
          {
            continue;
          }
        }

        sampleTable.Add(matrixColumn);
      }

      _insertTransformReportContentItemInSampleTable
        (mta, sampleTableReport, sampleTable, matrixOutputColumnIndex);

      return sampleTable;
    }

    /// <summary>
    /// The sample table column items of the included transforms, in transform order, for the
    /// transforms whose output matrix is shown in this sample table.
    /// </summary>
    private IEnumerable<SampleTableColumnPositionedFromXml>
      GetMatrixTransformReportContentItems
      (
        MatrixTransformAnalysis mta,
        string sampleTableId
      )
    {
      if (mta.Transforms?.Transform == null) yield break;

      foreach (var transform in mta.Transforms.Transform.Where(transform => transform.Include))
      {
        var outputMatrixId = transform.Matrices?.Output?.FirstOrDefault()?.Id;

        if ((outputMatrixId == null) || (transform.ReportContent?.Item == null)) continue;

        var outputMatrix = mta.Matrices?.FirstOrDefault
        (matrix => matrix.Id.Equals(outputMatrixId));

        if ((outputMatrix == null) ||
            !_isMatrixIncludedInTransformSampleTable(outputMatrix, sampleTableId))
        {
          continue;
        }

        foreach
        (
          var reportContentItem in transform.ReportContent.Item
          .Where(item => item.Type == TransformContentItemType.SampleTableColumn)
        )
        {
          yield return new SampleTableColumnPositionedFromXml
          (
            reportContentId: reportContentItem.Id,
            reportContentName: reportContentItem.Name,
            reportContentPosition: reportContentItem.SampleTableColumnPosition,
            matrixId: outputMatrix.Id,
            matrixName: outputMatrix.Name,
            matrixType: outputMatrix.Type.ToAssayMatrixType(),
            className: transform.ClassName
          );
        }
      }
    }
  }
}
