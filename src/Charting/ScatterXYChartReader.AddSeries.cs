using Aspose.Cells;
using XmlToExcel;
using XmlToExcel.ObjectModel;

namespace Charting
{
  internal partial class ScatterXYChartReader
  {
    #region Constant Strings

    /// <summary>
    /// Id attribute of the chart and of its axes (the axis side)
    /// </summary>
    protected const string NAME_ATTR_NAME = Id;

    /// <summary>
    /// Type attribute of the chart, its fit line, axes and series
    /// </summary>
    protected const string TYPE_ATTR_NAME = Type;

    /// <summary>
    /// Title attribute of an axis
    /// </summary>
    protected const string TITLE_ATTR_NAME = Title;

    #endregion

    /// <summary>
    /// Writes the series' table (the axis titles as header, then one X/Y pair a point) beside or
    /// below the chart, or into the hidden columns for a hidden series, and records the cells of
    /// its X and Y values in the series' boundary for the chart to plot.
    /// </summary>
    void AddSeries(Worksheet worksheet, SheetLayoutState exportContext, ScatterXYChartInfo scatterXYChartInfo, ChartSeries chartSeries)
    {
      if (!chartSeries.IsHidden)
      {
        // A floated table sits right of the last visible object on its base row; any other goes
        // below it, at the chart's left edge.
        if (chartSeries.IsFloated)
        {
          exportContext.CurrentCellRow = exportContext.LastVisibleObjectBaseRow;
          exportContext.CurrentCellColumn = exportContext.LastElementEndColumn + exportContext.LastVisibleChartObjectBaseColumn + exportContext.LastVisibleChartObjectWidth + 1;
        }
        else
        {
          exportContext.CurrentCellRow = exportContext.LastVisibleObjectBaseRow + exportContext.LastVisibleChartObjectHeight + 1;
          exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
        }

        exportContext.LastVisibleObjectBaseRow = exportContext.CurrentCellRow;
        exportContext.LastVisibleChartObjectBaseColumn = exportContext.CurrentCellColumn - exportContext.LastElementEndColumn;
        if (chartSeries.Orientation == ChartSeriesOrientation.Column)
        {
          exportContext.LastVisibleChartObjectWidth = chartSeries.SeriesPoints.Count + 1;
          exportContext.LastVisibleChartObjectHeight = 2;
        }
        else
        {
          exportContext.LastVisibleChartObjectWidth = 2;
          exportContext.LastVisibleChartObjectHeight = 2 * chartSeries.SeriesPoints.Count + 1;
        }
      }

      // Header: the axis titles.
      SeriesPosition seriesPosition = new SeriesPosition();
      SetSeriesPosition(scatterXYChartInfo, chartSeries, exportContext, seriesPosition);
      Cell cell = worksheet.Cells[seriesPosition.CurrentSeriesXRow, seriesPosition.CurrentSeriesXColumn];
      PutCellValue(cell, scatterXYChartInfo.ChartAxes[0].Title);
      ApplyHeaderFormatting(cell, true, chartSeries.Orientation, chartSeries.IsHidden);
      cell = worksheet.Cells[seriesPosition.CurrentSeriesYRow, seriesPosition.CurrentSeriesYColumn];
      PutCellValue(cell, scatterXYChartInfo.ChartAxes[1].Title);
      ApplyHeaderFormatting(cell, true, chartSeries.Orientation, chartSeries.IsHidden);

      // Values: the boundary runs from the first to the last point's cells.
      SetSeriesPosition(scatterXYChartInfo, chartSeries, exportContext, seriesPosition);
      chartSeries.SeriesBoundary.SeriesXStartCellRow = seriesPosition.CurrentSeriesXRow;
      chartSeries.SeriesBoundary.SeriesXStartCellColumn = seriesPosition.CurrentSeriesXColumn;
      chartSeries.SeriesBoundary.SeriesYStartCellRow = seriesPosition.CurrentSeriesYRow;
      chartSeries.SeriesBoundary.SeriesYStartCellColumn = seriesPosition.CurrentSeriesYColumn;
      for (int pointIndex = 0; pointIndex < chartSeries.SeriesPoints.Count; pointIndex++)
      {
        ChartSeriesPoint point = chartSeries.SeriesPoints[pointIndex];
        cell = worksheet.Cells[seriesPosition.CurrentSeriesXRow, seriesPosition.CurrentSeriesXColumn];
        PutCellValue(cell, point.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
        ApplyHeaderFormatting(cell, false, chartSeries.Orientation, chartSeries.IsHidden);
        cell = worksheet.Cells[seriesPosition.CurrentSeriesYRow, seriesPosition.CurrentSeriesYColumn];
        PutCellValue(cell, point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
        ApplyHeaderFormatting(cell, false, chartSeries.Orientation, chartSeries.IsHidden);

        if (pointIndex < chartSeries.SeriesPoints.Count - 1)
          SetSeriesPosition(scatterXYChartInfo, chartSeries, exportContext, seriesPosition);
      }
      chartSeries.SeriesBoundary.SeriesXEndCellRow = seriesPosition.CurrentSeriesXRow;
      chartSeries.SeriesBoundary.SeriesXEndCellColumn = seriesPosition.CurrentSeriesXColumn;
      chartSeries.SeriesBoundary.SeriesYEndCellRow = seriesPosition.CurrentSeriesYRow;
      chartSeries.SeriesBoundary.SeriesYEndCellColumn = seriesPosition.CurrentSeriesYColumn;

      // A visible table is closed on its last cells: at the bottom when it runs down, on the right
      // when it runs across.
      if (!chartSeries.IsHidden)
      {
        TableColumnInfo columnInfo = new TableColumnInfo();
        columnInfo.BorderType = chartSeries.Orientation == ChartSeriesOrientation.Row ? BorderType.BottomBorder : BorderType.RightBorder;
        SetColumnProperties(worksheet.Cells[chartSeries.SeriesBoundary.SeriesXEndCellRow, chartSeries.SeriesBoundary.SeriesXEndCellColumn], columnInfo);
        SetColumnProperties(worksheet.Cells[chartSeries.SeriesBoundary.SeriesYEndCellRow, chartSeries.SeriesBoundary.SeriesYEndCellColumn], columnInfo);
      }

      if (chartSeries.Orientation == ChartSeriesOrientation.Column && !chartSeries.IsHidden)
        exportContext.CurrentCellRow += 2;
      if (exportContext.CurrentCellRow > exportContext.MaxCurrentCellRow)
        exportContext.MaxCurrentCellRow = exportContext.CurrentCellRow;
      if (chartSeries.IsHidden)
      {
        // Each hidden series has its own pair of columns, from row zero.
        exportContext.HiddenColumnsCount += 2;
        if (exportContext.CurrentCellRowHidden > exportContext.MaxCurrentCellRowHidden)
          exportContext.MaxCurrentCellRowHidden = exportContext.CurrentCellRowHidden;
        exportContext.CurrentCellRowHidden = 0;
      }
    }
  }
}
