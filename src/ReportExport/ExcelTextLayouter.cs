/*
 * Post-processes the text nodes recorded in a SheetLayoutState once they are on an Aspose.Cells
 * worksheet. For each node it merges empty columns to the right until the unwrapped text fits,
 * short of any chart in that row. It then applies borders and height through the node's ReportText
 * and moves a picture anchored at the node's start cell either beside the text or vertically
 * centred on it.
 */
using System;
using System.Drawing;
using System.Linq;
using Aspose.Cells;
using Aspose.Cells.Drawing;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.ExcelManager.Helpers;

namespace ReportExport
{
    internal class ExcelTextLayouter
    {
        /// <summary>
        /// Applied only to the unwrapped width of wrapped bold text. The unwrapped path returns its
        /// measurement unscaled.
        /// </summary>
        private const double boldCoefficient = 1.1;
	    private readonly Worksheet worksheet;
	    private readonly SheetLayoutState exportContext;

		public ExcelTextLayouter(Worksheet worksheet, SheetLayoutState exportContext)
		{
			if (worksheet == null)
			{
				throw new ArgumentNullException(nameof(worksheet));
			}
			this.worksheet = worksheet;
		    this.exportContext = exportContext ?? throw new ArgumentNullException(nameof(exportContext));
		}

        private Worksheet Worksheet => worksheet;
        private SheetLayoutState ExportContext => exportContext;

        public void LayoutTextNodes()
        {
            // Merging runs first, so the icon placement, which sums merged column widths, sees the
            // final merged range.
            foreach (ReportCellPlacement cell in ExportContext.TextNodes)
            {
                MergeColumns(cell);
                RemoveOverflowBorder(cell);
                AdjustCellHeight(cell);
                SetIconPosition(cell);
            }
        }

        private void RemoveOverflowBorder(ReportCellPlacement cell)
        {
            var dataStartCell = GetStartCell(cell);
            cell.Data.SetBorders(dataStartCell);
        }

        private void SetIconPosition(ReportCellPlacement cell)
        {
            // Only the first picture anchored exactly at the node's start cell is moved. Nodes
            // without one are left alone.
            var picture = Worksheet.Pictures.FirstOrDefault(shape => shape.UpperLeftColumn == cell.StartColumn && shape.UpperLeftRow == cell.StartRow);
            if(picture == null)
            {
                return;
            }

            var cellData = GetStartCell(cell);
            if(cell.Data.IconPosition == IconPosition.Right)
            {
                PlaceIconToTheRight(picture, cellData);
            }
            else
            {
                PlaceIconInCenter(picture, cellData);
            }
        }

        private void PlaceIconToTheRight(Picture icon, Cell dataCell)
        {
            (int upperLeftColumn, int left) = CalculateCoordinatesForRightAlignment(dataCell);
            icon.UpperLeftColumn = upperLeftColumn;
            icon.Left = left;

            var style = dataCell.GetStyle();

            style.VerticalAlignment = TextAlignmentType.Top;
            dataCell.SetStyle(style);
        }

        private (int upperLeftColumn, int left) CalculateCoordinatesForRightAlignment(Cell dataCell)
        {
            // Example: three merged 64 px columns give a width of 192 and a bias of (192 - 24) / 2
            // = 84. The loop passes the first column (84 > 64), stops at the second (84 is not >
            // 128) and returns that column with offset 20.
            var iconBias = (CalculateCellWidthIncludingMergedCells(dataCell) - 24) / 2;

            if(!dataCell.IsMerged)
            {
                return (dataCell.Column, iconBias);
            }

            var column = dataCell.Column;
            var columnWidthSum = 0;

            while(iconBias > columnWidthSum + Worksheet.Cells.GetColumnWidthPixel(column))
            {
                columnWidthSum += Worksheet.Cells.GetColumnWidthPixel(column);
                column ++;
            }
            
            return (column, iconBias - columnWidthSum);
        }

        private void PlaceIconInCenter(Picture icon, Cell dataCell)
        {
            icon.Top = CalculateTopPositionForCenterAlignment(dataCell);
        }

        private int CalculateTopPositionForCenterAlignment(Cell dataCell)
        {
            var dataWidth = CalculateDataWidth(dataCell);
            var cellWidth = CalculateCellWidthIncludingMergedCells(dataCell);
            var rowHeight = Worksheet.Cells.GetRowHeightPixel(dataCell.Row);
            // When the unwrapped text fits, the top is (rowHeight - 24) / 2, so a 40 px row gives
            // 8.
            if(cellWidth >= dataWidth)
            {
                return (rowHeight - 24) / 2;
            }

            var textHeight = dataCell.GetHeightOfValue();
            // For text wider than the cell, a 100 px row and 30 px of text give a bias of 35. That
            // is above 28, so the top is 11. Smaller biases fall back to 4.
            var iconBias = (rowHeight - textHeight) / 2;
            if(iconBias > 28)
            {
                return iconBias - 24;
            }

            return 4;
        }

        private void AdjustCellHeight(ReportCellPlacement cell)
        {
            cell.Data.AdjustHeight(GetStartCell(cell));
        }

        private int GetLastMergedColumn(Cell cell)
        {
            if(!cell.IsMerged)
            {
                return cell.Column;
            }

            var mergedRange = cell.GetMergedRange();
            return mergedRange.FirstColumn + mergedRange.ColumnCount - 1;
        }

        private static double CalculateDataWidth(Cell dataCell)
        {
            var style = dataCell.GetStyle();
            if (!style.IsTextWrapped)
            {
                return dataCell.GetWidthOfValue();
            }

            // Wrapping is switched off only to measure the single-line width, then switched back
            // on.
            style.IsTextWrapped = false;
            dataCell.SetStyle(style);
            var widthWithoutWrapping = dataCell.GetWidthOfValue();

            style.IsTextWrapped = true;
            dataCell.SetStyle(style);

            if(style.Font.IsBold)
            {
                return widthWithoutWrapping * boldCoefficient;
            }

            return widthWithoutWrapping;
        }

        private int CalculateCellWidthIncludingMergedCells(Cell dataCell)
        {
            if(!dataCell.IsMerged)
            {
                return Worksheet.Cells.GetColumnWidthPixel(dataCell.Column);
            }

            var allMergedCells = dataCell.GetMergedRange();
            return Enumerable.Range(0, allMergedCells.ColumnCount).Sum(i => Worksheet.Cells.GetColumnWidthPixel(dataCell.Column + i));
        }

        private bool MergeSettingAllowsMergingCells(ReportText data)
        {
            // An explicit MergeColumns above 1 forbids merging. Otherwise
            // MergeColumnsForSingleLine set to true allows it. When that flag was not specified,
            // every style except NoFormatting may merge.
            if(data.MergeColumnsSpecified)
            {
                if(data.MergeColumns > 1)
                {
                    return false;
                }
            }

            if(data.MergeColumnsForSingleLine)
            {
                return true;
            }
            return data.MergeColumnsForSingleLineSpecified == false && data.Style != ReportTextStyle.NoFormatting;
        }

        private void MergeColumns(ReportCellPlacement cell)
        {
            if(!MergeSettingAllowsMergingCells(cell.Data))
            {
                return;
            }

            var dataStartCell = GetStartCell(cell);
            var lastMergedColumn = ExtendMergedCellsToTheRight(dataStartCell);

            // Merges one row from the start cell through lastMergedColumn. When no extension is
            // needed, this re-merges the existing range.
            Worksheet.Cells.Merge(dataStartCell.Row, dataStartCell.Column, 1, lastMergedColumn - dataStartCell.Column + 1);
        }


        private int ExtendMergedCellsToTheRight(Cell dataStartCell)
        {
            var widthForeSpaceOccupation = CalculateDataWidth(dataStartCell) + 12d;
            var originalWidth = CalculateCellWidthIncludingMergedCells(dataStartCell);

            var lastMergedColumn = GetLastMergedColumn(dataStartCell);

            if(originalWidth >= widthForeSpaceOccupation)
            {
                return lastMergedColumn;
            }

            var rightBoundaryColumn = GetLastDataColumn(dataStartCell.Row, dataStartCell.Column);

            // Columns are added one at a time while the text plus 12 px still does not fit, the
            // next cell is empty, and the merge stays below the boundary minus 2. With a chart at
            // column 10, the merge can reach column 8 at most.
            while (originalWidth < widthForeSpaceOccupation && lastMergedColumn < rightBoundaryColumn - 2 && CanUseRightColumnForMerging(dataStartCell.Row, lastMergedColumn + 1))
            {
                lastMergedColumn++;
                originalWidth += Worksheet.Cells.GetColumnWidthPixel(lastMergedColumn);
            }

            return lastMergedColumn;
        }

        private int GetLastDataColumn(int row, int col)
        {
            // Reads X as row and Y as column, and takes the nearest chart to the right of col in
            // the same row. With no such chart, the boundary is short.MaxValue.
            return exportContext.ChartsLocation.Where(point => point.X == row && point.Y > col).DefaultIfEmpty(new Point(row, short.MaxValue)).Min(point => point.Y);
        }

        private bool CanUseRightColumnForMerging(int row, int column)
        {
            var cell = Worksheet.Cells[row, column];
            // Only cells whose value type is IsNull count as free. Any cell holding a value stops
            // the extension.
            return cell.Type == CellValueType.IsNull;
        }

        private Cell GetStartCell(ReportCellPlacement cell)
        {
            return Worksheet.Cells[cell.StartRow, cell.StartColumn];
        }
    }
}
