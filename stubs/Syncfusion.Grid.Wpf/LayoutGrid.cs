// Stand-in for Syncfusion.Grid.Wpf (not served): the members the layout grid (SyncfusionLayoutControl and
// LayoutGridExtensions) uses besides those in Grid.cs and Cells.cs: ranges, selection, inserted lines, covered cells,
// borders, tooltips and the current cell's activation. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    public partial class GridRangeInfo
    {
        /// <summary>Whole rows (every column).</summary>
        public bool IsRows => Left == 0 && Right == int.MaxValue && !IsTable;

        /// <summary>Whole columns (every row).</summary>
        public bool IsCols => Top == 0 && Bottom == int.MaxValue && !IsTable;

        /// <summary>The whole table.</summary>
        public bool IsTable => Left == 0 && Right == int.MaxValue && Top == 0 && Bottom == int.MaxValue;

        public static GridRangeInfo Cell(int rowIndex, int columnIndex) => new GridRangeInfo(rowIndex, columnIndex, rowIndex, columnIndex);

        public static GridRangeInfo Row(int rowIndex) => new GridRangeInfo(rowIndex, 0, rowIndex, int.MaxValue);

        public static GridRangeInfo Col(int columnIndex) => new GridRangeInfo(0, columnIndex, int.MaxValue, columnIndex);

        public static GridRangeInfo Table() => new GridRangeInfo(0, 0, int.MaxValue, int.MaxValue);

        public bool Contains(GridRangeInfo range) =>
            range != null && Top <= range.Top && Bottom >= range.Bottom && Left <= range.Left && Right >= range.Right;
    }

    /// <summary>The ranges selected in a grid.</summary>
    public class GridRangeInfoList : List<GridRangeInfo>
    {
    }

    public partial class GridFontInfo
    {
        public TextDecorationCollection TextDecorations { get; set; }
    }

    /// <summary>The pens of a cell's four edges.</summary>
    public class GridBordersInfo
    {
        public Pen Top { get; set; }
        public Pen Right { get; set; }
        public Pen Bottom { get; set; }
        public Pen Left { get; set; }
    }

    public partial class GridStyleInfo
    {
        public GridModel GridModel { get; internal set; }
        public int RowIndex { get; internal set; }
        public int ColumnIndex { get; internal set; }
        public bool ShowTooltip { get; set; }
        public DataTemplate CellItemTemplate { get; set; }
        public GridBordersInfo Borders { get; } = new GridBordersInfo();
        public Typeface Typeface => new Typeface(Font.FontFamily, Font.FontStyle, Font.FontWeight, Font.FontStretch);
    }

    /// <summary>The style a tooltip shows.</summary>
    public class GridRenderStyleInfo : GridStyleInfo
    {
    }

    [Flags]
    public enum GridCellActivateAction { None = 0, ClickOnCell = 1, DblClickOnCell = 2, PositionCaret = 4 }

    public partial class GridModelOptions
    {
        public GridCellActivateAction ActivateCurrentCellBehavior { get; set; }
    }

    public partial class GridModel
    {
        public GridRangeInfoList SelectedRanges { get; } = new GridRangeInfoList();

        public void InsertRows(int rowIndex, int count)
        {
            RowCount += count;
            ActiveGridView?.OnRowsInserted(GridRangeInfo.Row(rowIndex));
        }

        public void InsertColumns(int columnIndex, int count)
        {
            ColumnCount += count;
            ActiveGridView?.OnColumnsInserted(GridRangeInfo.Col(columnIndex));
        }

        public bool ResizeRowsToFit(GridRangeInfo range, GridResizeToFitOptions options) => true;
    }

    public enum GridSetCurrentCellOptions { None, SetFocus }

    public class GridActivateCurrentCellOptions
    {
        public GridActivateCurrentCellOptions(GridSetCurrentCellOptions options)
        {
            Options = options;
        }

        public GridSetCurrentCellOptions Options { get; }
    }

    /// <summary>The renderer of the current cell: the text its editor shows.</summary>
    public class GridCellRendererBase
    {
        private readonly GridCurrentCell cell;

        internal GridCellRendererBase(GridCurrentCell cell)
        {
            this.cell = cell;
        }

        public string ControlText => cell.HasCurrentCell
            ? Convert.ToString(cell.Grid.Model[cell.RowIndex, cell.ColumnIndex].CellValue) ?? string.Empty
            : string.Empty;
    }

    public partial class GridCurrentCell
    {
        internal GridControl Grid => grid;

        public GridCellRendererBase Renderer => new GridCellRendererBase(this);

        public bool MoveRight() => MoveRight(1);

        public bool Activate(int rowIndex, int columnIndex, GridActivateCurrentCellOptions options) => Activate(rowIndex, columnIndex);

        public bool Deactivate()
        {
            EndEdit();
            return true;
        }
    }

    public partial class GridSelectionChangedEventArgs
    {
        public GridRangeInfo Range { get; set; }
    }

    /// <summary>Where the mouse is over the grid.</summary>
    public class MouseControllerEventArgs : EventArgs
    {
        public Point Location { get; set; }
    }

    public partial class GridCellMouseControllerEventArgs
    {
        public MouseControllerEventArgs MouseControllerEventArgs { get; set; } = new MouseControllerEventArgs();
    }

    public class GridRangeInsertedEventArgs : EventArgs
    {
        public GridRangeInsertedEventArgs(GridRangeInfo range)
        {
            Range = range;
        }

        public GridRangeInfo Range { get; }
    }

    public class GridCellToolTipOpeningEventArgs : EventArgs
    {
        public RowColumnIndex Cell { get; set; }
        public ToolTip Popup { get; set; }
    }

    public partial class GridControlBase
    {
        public void InvalidateCell(RowColumnIndex cell)
        {
        }
    }

    public partial class GridControl
    {
        public bool HorizontalPixelScroll { get; set; }
        public bool VerticalPixelScroll { get; set; }
        public bool AllowDragColumns { get; set; }

        public event EventHandler<GridRangeInsertedEventArgs> RowsInserted;
        public event EventHandler<GridRangeInsertedEventArgs> ColumnsInserted;
        public event EventHandler<GridCellMouseControllerEventArgs> CellMouseHover;
        public event EventHandler<GridCellToolTipOpeningEventArgs> CellToolTipOpening;

        internal void OnRowsInserted(GridRangeInfo range) => RowsInserted?.Invoke(this, new GridRangeInsertedEventArgs(range));

        internal void OnColumnsInserted(GridRangeInfo range) => ColumnsInserted?.Invoke(this, new GridRangeInsertedEventArgs(range));

        /// <summary>The cell under a point; nothing is laid out here, so no cell is.</summary>
        public RowColumnIndex PointToCellRowColumnIndex(Point point) => RowColumnIndex.Empty;

        public RowColumnIndex PointToCellRowColumnIndexOutsideCells(Point point, bool includeHeaders) => RowColumnIndex.Empty;
    }
}

namespace Syncfusion.Windows.Controls.Cells
{
    public partial struct RowColumnIndex
    {
        public static readonly RowColumnIndex Empty = new RowColumnIndex(-1, -1);

        public bool IsEmpty => RowIndex < 0 || ColumnIndex < 0;

        public static bool operator ==(RowColumnIndex a, RowColumnIndex b) => a.RowIndex == b.RowIndex && a.ColumnIndex == b.ColumnIndex;

        public static bool operator !=(RowColumnIndex a, RowColumnIndex b) => !(a == b);

        public override bool Equals(object obj) => obj is RowColumnIndex other && this == other;

        public override int GetHashCode() => RowIndex * 397 ^ ColumnIndex;
    }

    public partial class CoveredCellInfo
    {
        public CoveredCellInfo()
        {
        }

        public CoveredCellInfo(int top, int left, int bottom, int right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public int Top { get; }
        public int Left { get; }
        public int Bottom { get; }
        public int Right { get; }
    }

    public partial class CellMarginsInfo
    {
        public CellMarginsInfo(Thickness thickness)
        {
            Thickness = thickness;
        }
    }
}
