/*
 * Contract for an editor that takes sample table columns with a protocol context, returns columns,
 * and reports a summary and validity.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls
{
  public interface IColumnEditorContext
  {
    void InitData(SampleTableColumnBase[] columns, IProtocolContext context);

    SampleTableColumnBase[] GetData();

    string GetSummary();

    bool IsValid { get; }
    string ValidationError { get; }
  }

  /// <summary>
  /// Position, Matrix, Qualification and TransformContent follow on as 2, 3, 4 and 5.
  /// </summary>
  public enum ColumnType { Duplicate = 0, Sample=1, Position, Matrix, Qualification, TransformContent }
}
