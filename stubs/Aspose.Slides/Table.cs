// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System;
using System.Linq;

namespace Aspose.Slides
{
    /// <summary>A table: a grid of cells; merged cells are covered by the first (top left) one.</summary>
    internal sealed class Table : Shape, ITable
    {
        private readonly GraphicalObjectLock shapeLock = new GraphicalObjectLock();

        internal Table(double[] columnWidths, double[] rowHeights)
        {
            this.ColumnList = columnWidths.Select(w => new Column { Width = w }).ToArray();
            this.RowList = rowHeights.Select(h => new Row(this) { MinimalHeight = h }).ToArray();
            this.Cells = new Cell[this.ColumnList.Length, this.RowList.Length];
            for (var c = 0; c < this.ColumnList.Length; c++)
            {
                for (var r = 0; r < this.RowList.Length; r++)
                    this.Cells[c, r] = new Cell(this, c, r);
            }

            this.FirstRow = true;
        }

        internal Column[] ColumnList { get; private set; }

        internal Row[] RowList { get; private set; }

        internal Cell[,] Cells { get; private set; }

        public bool FirstRow { get; set; }

        public IRowCollection Rows
        {
            get { return new RowCollection(this.RowList); }
        }

        public IColumnCollection Columns
        {
            get { return new ColumnCollection(this.ColumnList); }
        }

        public ICell this[int columnIndex, int rowIndex]
        {
            get { return this.Cells[columnIndex, rowIndex]; }
        }

        public override IBaseShapeLock ShapeLock
        {
            get { return this.shapeLock; }
        }

        internal GraphicalObjectLock Locks
        {
            get { return this.shapeLock; }
        }

        /// <summary>Merges the rectangle of cells spanned by the two cells (and any merges they are in); returns the top left cell.</summary>
        public ICell MergeCells(ICell cell1, ICell cell2, bool allowSplitting)
        {
            var a = (Cell)cell1;
            var b = (Cell)cell2;
            if (a.Owner != this || b.Owner != this)
                throw new ArgumentException("Both cells must belong to this table.");
            var left = Math.Min(a.Master.Column, b.Master.Column);
            var top = Math.Min(a.Master.RowIndex, b.Master.RowIndex);
            var right = Math.Max(a.Master.Column + a.Master.ColSpan, b.Master.Column + b.Master.ColSpan) - 1;
            var bottom = Math.Max(a.Master.RowIndex + a.Master.RowSpan, b.Master.RowIndex + b.Master.RowSpan) - 1;
            var master = this.Cells[left, top];
            master.ColSpan = right - left + 1;
            master.RowSpan = bottom - top + 1;
            master.Master = master;
            for (var c = left; c <= right; c++)
            {
                for (var r = top; r <= bottom; r++)
                {
                    if (c == left && r == top)
                        continue;
                    var covered = this.Cells[c, r];
                    covered.Master = master;
                    covered.ColSpan = 1;
                    covered.RowSpan = 1;
                }
            }

            return master;
        }

        /// <summary>Row height as laid out: at least the minimal height, more when the text needs it.</summary>
        internal double RowHeight(int index)
        {
            var row = this.RowList[index];
            var needed = 0.0;
            for (var c = 0; c < this.ColumnList.Length; c++)
            {
                var cell = this.Cells[c, index];
                if (cell.Master != cell || cell.RowSpan > 1)
                    continue;
                var lines = cell.Frame.ParagraphList.Sum(p => Math.Max(1, p.Text.Split('\v').Length) * LineHeight(p));
                needed = Math.Max(needed, lines + cell.MarginTop + cell.MarginBottom);
            }

            return Math.Max(row.MinimalHeight, needed);
        }

        private static double LineHeight(Paragraph paragraph)
        {
            var size = paragraph.PortionList.Select(p => p.Format.FontHeight).Where(h => !float.IsNaN(h)).DefaultIfEmpty(18f).Max();
            return size * 1.2;
        }

        private sealed class RowCollection : IRowCollection
        {
            private readonly Row[] rows;

            internal RowCollection(Row[] rows)
            {
                this.rows = rows;
            }

            public int Count => this.rows.Length;

            public IRow this[int index] => this.rows[index];
        }

        private sealed class ColumnCollection : IColumnCollection
        {
            private readonly Column[] columns;

            internal ColumnCollection(Column[] columns)
            {
                this.columns = columns;
            }

            public int Count => this.columns.Length;

            public IColumn this[int index] => this.columns[index];
        }
    }

    internal sealed class Row : IRow
    {
        private readonly Table table;

        internal Row(Table table)
        {
            this.table = table;
        }

        /// <summary>The height the row takes: its minimal height or what its text needs.</summary>
        public double Height
        {
            get { return this.table.RowHeight(Array.IndexOf(this.table.RowList, this)); }
        }

        public double MinimalHeight { get; set; }
    }

    internal sealed class Column : IColumn
    {
        public double Width { get; set; }
    }

    internal sealed class Cell : ICell
    {
        private readonly CellFormat format = new CellFormat();

        internal Cell(Table owner, int column, int row)
        {
            this.Owner = owner;
            this.Column = column;
            this.RowIndex = row;
            this.Master = this;
            this.ColSpan = 1;
            this.RowSpan = 1;
            this.Frame = new TextFrame();
        }

        internal Table Owner { get; private set; }

        internal int Column { get; private set; }

        internal int RowIndex { get; private set; }

        /// <summary>The cell whose merge covers this one (itself when not covered).</summary>
        internal Cell Master { get; set; }

        internal int ColSpan { get; set; }

        internal int RowSpan { get; set; }

        internal TextFrame Frame { get; private set; }

        internal double MarginTop { get; } = 3.6;

        internal double MarginBottom { get; } = 3.6;

        internal double MarginLeft { get; } = 7.2;

        internal double MarginRight { get; } = 7.2;

        public ITextFrame TextFrame
        {
            get { return this.Frame; }
        }

        public TextAnchorType TextAnchorType { get; set; }

        public ICellFormat CellFormat
        {
            get { return this.format; }
        }

        internal CellFormat Format
        {
            get { return this.format; }
        }

        public ISlide Slide
        {
            get { return this.Owner.Slide; }
        }

        public ITable Table
        {
            get { return this.Owner; }
        }

        public int FirstColumnIndex
        {
            get { return this.Master.Column; }
        }

        public int FirstRowIndex
        {
            get { return this.Master.RowIndex; }
        }
    }

    /// <summary>Fill and borders of a table cell.</summary>
    internal sealed class CellFormat : ICellFormat
    {
        internal FillFormat Fill { get; } = new FillFormat();

        internal LineFormat Top { get; } = new LineFormat();

        internal LineFormat Bottom { get; } = new LineFormat();

        internal LineFormat Left { get; } = new LineFormat();

        internal LineFormat Right { get; } = new LineFormat();

        public IFillFormat FillFormat => this.Fill;

        public ILineFormat BorderTop => this.Top;

        public ILineFormat BorderBottom => this.Bottom;

        public ILineFormat BorderLeft => this.Left;

        public ILineFormat BorderRight => this.Right;
    }
}
