// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// The cells of a worksheet, zero-based; sizes of rows and columns. Widths are in characters
    /// of the default font, heights in points, and pixels at <see cref="CellsHelper.DPI"/>.
    /// </summary>
    public class Cells
    {
        private readonly Worksheet worksheet;
        private int version;
        private int cachedVersion = -1;
        private int maxDataRow, maxDataColumn, maxRow, maxColumn;

        internal Cells(Worksheet worksheet)
        {
            this.worksheet = worksheet;
            this.Rows = new RowCollection(this);
            this.Columns = new ColumnCollection(this);
        }

        internal IXLWorksheet XL => this.worksheet.XL;

        public Worksheet Worksheet => this.worksheet;

        public Workbook Workbook => this.worksheet.Workbook;

        public Cell this[int row, int column] => new Cell(this.worksheet, row, column);

        public Cell this[string cellName]
        {
            get
            {
                CellsHelper.CellNameToIndex(cellName, out int row, out int column);
                return new Cell(this.worksheet, row, column);
            }
        }

        public RowCollection Rows { get; }

        public ColumnCollection Columns { get; }

        /// <summary>Index of the last row that holds a value or formula, or -1.</summary>
        public int MaxDataRow { get { this.Measure(); return this.maxDataRow; } }

        /// <summary>Index of the last column that holds a value or formula, or -1.</summary>
        public int MaxDataColumn { get { this.Measure(); return this.maxDataColumn; } }

        /// <summary>Index of the last row with anything in it (value, style, merge), or -1.</summary>
        public int MaxRow { get { this.Measure(); return this.maxRow; } }

        /// <summary>Index of the last column with anything in it (value, style, merge), or -1.</summary>
        public int MaxColumn { get { this.Measure(); return this.maxColumn; } }

        internal void Touch()
        {
            this.version++;
        }

        private void Measure()
        {
            if (this.cachedVersion == this.version)
                return;
            this.maxDataRow = this.maxDataColumn = this.maxRow = this.maxColumn = -1;
            foreach (var cell in this.XL.CellsUsed(XLCellsUsedOptions.All))
            {
                int r = cell.Address.RowNumber - 1;
                int c = cell.Address.ColumnNumber - 1;
                if (r > this.maxRow) this.maxRow = r;
                if (c > this.maxColumn) this.maxColumn = c;
                if (!cell.IsEmpty(XLCellsUsedOptions.Contents))
                {
                    if (r > this.maxDataRow) this.maxDataRow = r;
                    if (c > this.maxDataColumn) this.maxDataColumn = c;
                }
            }

            foreach (var merged in this.XL.MergedRanges)
            {
                int r = merged.RangeAddress.LastAddress.RowNumber - 1;
                int c = merged.RangeAddress.LastAddress.ColumnNumber - 1;
                if (r > this.maxRow) this.maxRow = r;
                if (c > this.maxColumn) this.maxColumn = c;
            }

            this.cachedVersion = this.version;
        }

        public double StandardWidth
        {
            get => this.XL.ColumnWidth;
            set { this.XL.ColumnWidth = value; this.Touch(); }
        }

        public double StandardHeight
        {
            get => this.XL.RowHeight;
            set { this.XL.RowHeight = value; this.Touch(); }
        }

        public int StandardWidthPixels
        {
            get => CellsHelper.WidthToPixels(this.StandardWidth);
            set => this.StandardWidth = CellsHelper.PixelsToWidth(value);
        }

        public int StandardHeightPixels
        {
            get => CellsHelper.PointsToPixels(this.StandardHeight);
            set => this.StandardHeight = CellsHelper.PixelsToPoints(value);
        }

        // Columns ---------------------------------------------------------------------------

        /// <summary>Width in characters; 0 for a hidden column.</summary>
        public double GetColumnWidth(int column)
        {
            var col = this.XL.Column(column + 1);
            return col.IsHidden ? 0 : col.Width;
        }

        public void SetColumnWidth(int column, double width)
        {
            var col = this.XL.Column(column + 1);
            if (width <= 0)
            {
                col.Hide();
            }
            else
            {
                col.Width = width;
                if (col.IsHidden)
                    col.Unhide();
            }

            this.Touch();
        }

        public int GetColumnWidthPixel(int column)
        {
            return CellsHelper.WidthToPixels(this.GetColumnWidth(column));
        }

        public void SetColumnWidthPixel(int column, int pixels)
        {
            this.SetColumnWidth(column, CellsHelper.PixelsToWidth(pixels));
        }

        public double GetColumnWidthInch(int column)
        {
            return this.GetColumnWidthPixel(column) / CellsHelper.DPI;
        }

        public void SetColumnWidthInch(int column, double inches)
        {
            this.SetColumnWidth(column, CellsHelper.PixelsToWidth(inches * CellsHelper.DPI));
        }

        public void HideColumn(int column)
        {
            this.XL.Column(column + 1).Hide();
            this.Touch();
        }

        /// <summary>Deletes the column; the columns on its right move one to the left.</summary>
        public void DeleteColumn(int column)
        {
            this.XL.Column(column + 1).Delete();
            this.Touch();
        }

        // Rows ------------------------------------------------------------------------------

        /// <summary>Height in points; 0 for a hidden row.</summary>
        internal double GetRowHeight(int row)
        {
            var r = this.XL.Row(row + 1);
            return r.IsHidden ? 0 : r.Height;
        }

        public void SetRowHeight(int row, double height)
        {
            var r = this.XL.Row(row + 1);
            if (height <= 0)
            {
                r.Hide();
            }
            else
            {
                r.Height = height;
                if (r.IsHidden)
                    r.Unhide();
            }

            this.Touch();
        }

        public int GetRowHeightPixel(int row)
        {
            return CellsHelper.PointsToPixels(this.GetRowHeight(row));
        }

        public void SetRowHeightPixel(int row, int pixels)
        {
            this.SetRowHeight(row, CellsHelper.PixelsToPoints(pixels));
        }

        public double GetRowHeightInch(int row)
        {
            return this.GetRowHeight(row) / 72.0;
        }

        public void SetRowHeightInch(int row, double inches)
        {
            this.SetRowHeight(row, inches * 72.0);
        }

        public void HideRow(int row)
        {
            this.XL.Row(row + 1).Hide();
            this.Touch();
        }

        // Ranges ----------------------------------------------------------------------------

        /// <summary>Merges a block of cells; the top left cell keeps its value.</summary>
        public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            if (totalRows < 1 || totalColumns < 1 || (totalRows == 1 && totalColumns == 1))
                return;
            this.XL.Range(firstRow + 1, firstColumn + 1, firstRow + totalRows, firstColumn + totalColumns).Merge(false);
            this.Touch();
        }

        /// <summary>Resets the formatting (not the values) of the cells in the area.</summary>
        public void ClearFormats(CellArea area)
        {
            this.XL.Range(area.StartRow + 1, area.StartColumn + 1, area.EndRow + 1, area.EndColumn + 1).Clear(XLClearOptions.AllFormats);
            this.Touch();
        }
    }
}
