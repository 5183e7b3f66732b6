// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Drawing;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>A block of cells (zero-based top left corner and size).</summary>
    public class Range
    {
        private readonly Worksheet worksheet;

        internal Range(Worksheet worksheet, int firstRow, int firstColumn, int rowCount, int columnCount)
        {
            this.worksheet = worksheet;
            this.FirstRow = firstRow;
            this.FirstColumn = firstColumn;
            this.RowCount = rowCount;
            this.ColumnCount = columnCount;
        }

        private IXLRange XL => this.worksheet.XL.Range(this.FirstRow + 1, this.FirstColumn + 1, this.FirstRow + this.RowCount, this.FirstColumn + this.ColumnCount);

        internal int FirstRow { get; }

        public int FirstColumn { get; }

        internal int RowCount { get; }

        public int ColumnCount { get; }

        /// <summary>The width of the first column in characters; setting it sets every column of the range.</summary>
        public double ColumnWidth
        {
            get => this.worksheet.Cells.GetColumnWidth(this.FirstColumn);
            set
            {
                for (int c = this.FirstColumn; c < this.FirstColumn + this.ColumnCount; c++)
                    this.worksheet.Cells.SetColumnWidth(c, value);
            }
        }

        /// <summary>Draws one outer side of the range.</summary>
        public void SetOutlineBorder(BorderType borderEdge, CellBorderType borderStyle, Color borderColor)
        {
            var line = XLMap.ToXL(borderStyle);
            var color = XLColor.FromColor(borderColor);
            var range = this.XL;
            switch (borderEdge)
            {
                case BorderType.LeftBorder:
                    range.FirstColumn().Style.Border.SetLeftBorder(line).Border.SetLeftBorderColor(color);
                    break;
                case BorderType.RightBorder:
                    range.LastColumn().Style.Border.SetRightBorder(line).Border.SetRightBorderColor(color);
                    break;
                case BorderType.TopBorder:
                    range.FirstRow().Style.Border.SetTopBorder(line).Border.SetTopBorderColor(color);
                    break;
                case BorderType.BottomBorder:
                    range.LastRow().Style.Border.SetBottomBorder(line).Border.SetBottomBorderColor(color);
                    break;
                default:
                    throw new ArgumentException("Only one outer side can be drawn.", nameof(borderEdge));
            }

            this.worksheet.Cells.Touch();
        }
    }
}
