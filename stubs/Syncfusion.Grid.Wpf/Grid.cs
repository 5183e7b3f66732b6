// Stand-in for Syncfusion.Grid.Wpf (not served): the grid control, its model of cell styles and its events, with only
// the members our code uses; the control keeps its cells and sizes but renders nothing of its own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    public class GridRangeInfo
    {
        private GridRangeInfo(int top, int left, int bottom, int right, bool isRows, bool isCols, bool isTable)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
            IsRows = isRows;
            IsCols = isCols;
            IsTable = isTable;
        }

        public int Top { get; }
        public int Left { get; }
        public int Bottom { get; }
        public int Right { get; }
        public bool IsRows { get; }
        public bool IsCols { get; }
        public bool IsTable { get; }

        public static GridRangeInfo Cell(int rowIndex, int columnIndex) => new GridRangeInfo(rowIndex, columnIndex, rowIndex, columnIndex, false, false, false);
        public static GridRangeInfo Row(int rowIndex) => new GridRangeInfo(rowIndex, 0, rowIndex, 0, true, false, false);
        public static GridRangeInfo Col(int columnIndex) => new GridRangeInfo(0, columnIndex, 0, columnIndex, false, true, false);
        public static GridRangeInfo Cols(int left, int right) => new GridRangeInfo(0, left, 0, right, false, true, false);
        public static GridRangeInfo Table() => new GridRangeInfo(0, 0, 0, 0, false, false, true);

        public bool Contains(GridRangeInfo range)
        {
            if (IsTable)
                return true;
            bool rowsIn = IsCols || (range.Top >= Top && range.Bottom <= Bottom);
            bool colsIn = IsRows || (range.Left >= Left && range.Right <= Right);
            return rowsIn && colsIn;
        }
    }

    public class GridFontInfo
    {
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public double FontSize { get; set; } = 12;
        public TextDecorationCollection TextDecorations { get; set; }
    }

    public class GridBordersInfo
    {
        public Pen Top { get; set; }
        public Pen Right { get; set; }
        public Pen Bottom { get; set; }
        public Pen Left { get; set; }
    }

    public class GridStyleInfo
    {
        public GridStyleInfo()
        {
        }

        internal GridStyleInfo(GridModel model, int rowIndex, int columnIndex)
        {
            GridModel = model;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public GridModel GridModel { get; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public object CellValue { get; set; }
        public string CellType { get; set; }
        public Type CellValueType { get; set; }
        public bool Enabled { get; set; } = true;
        public bool ReadOnly { get; set; }
        public Brush Foreground { get; set; } = Brushes.Black;
        public Brush Background { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public GridFontInfo Font { get; } = new GridFontInfo();
        public TextWrapping TextWrapping { get; set; }
        public NumberFormatInfo NumberFormat { get; set; }
        public GridBordersInfo Borders { get; } = new GridBordersInfo();
        public DataTemplate CellItemTemplate { get; set; }
        public DataTemplate CellEditTemplate { get; set; }
        public CellMarginsInfo TextMargins { get; set; }
        public bool ShowTooltip { get; set; }
        public Typeface Typeface => new Typeface(Font.FontFamily ?? new FontFamily("Segoe UI"), FontStyles.Normal, Font.FontWeight, FontStretches.Normal);
    }

    public class GridRenderStyleInfo : GridStyleInfo
    {
    }

    /// <summary>Line sizes (row heights or column widths): a default size and sizes set line by line.</summary>
    public class GridLineSizes
    {
        private readonly Dictionary<int, double> sizes = new Dictionary<int, double>();
        private readonly HashSet<int> hidden = new HashSet<int>();

        public double DefaultLineSize { get; set; } = 20;

        public double this[int index]
        {
            get => hidden.Contains(index) ? 0 : sizes.TryGetValue(index, out var size) ? size : DefaultLineSize;
            set => sizes[index] = value;
        }

        public void SetHidden(int from, int to, bool hide)
        {
            for (int i = from; i <= to; i++)
            {
                if (hide)
                    hidden.Add(i);
                else
                    hidden.Remove(i);
            }
        }
    }

    public enum GridControlLengthUnitType { None, Auto, Star, Pixel }

    [Flags]
    public enum GridCellActivateAction { None = 0, ClickOnCell = 1, DblClickOnCell = 2, PositionCaret = 4, SelectAll = 8 }

    public enum GridWrapCellBehavior { None, WrapRow, NextControlInForm, WrapGrid }

    public enum EnterKeyBehaviour { None, MoveToNextRow, MoveToNextColumn }

    public enum GridResizeToFitOptions { None }

    public enum GridSetCurrentCellOptions { None, SetFocus }

    public class GridActivateCurrentCellOptions
    {
        public GridActivateCurrentCellOptions(GridSetCurrentCellOptions options)
        {
            Options = options;
        }

        public GridSetCurrentCellOptions Options { get; }
    }

    public class GridModelOptions
    {
        public GridControlLengthUnitType ColumnSizer { get; set; }
        public bool ExcelLikeSelectionFrame { get; set; }
        public GridCellActivateAction ActivateCurrentCellBehavior { get; set; }
        public bool AllowTextSelectionOnReadOnly { get; set; }
        public bool WrapCell { get; set; }
        public GridWrapCellBehavior WrapCellBehavior { get; set; }
        public EnterKeyBehaviour EnterKeyBehaviour { get; set; }
    }

    public class GridSizer
    {
        public bool AllowAutoCalculateSize { get; set; }
    }

    /// <summary>The grid's cells (one style each, kept by row and column), sizes, selection and covered ranges.</summary>
    public class GridModel
    {
        private Dictionary<(int, int), GridStyleInfo> cells = new Dictionary<(int, int), GridStyleInfo>();

        internal GridModel(GridControlBase view)
        {
            ActiveGridView = view;
        }

        public GridControlBase ActiveGridView { get; }
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        public GridLineSizes RowHeights { get; } = new GridLineSizes();
        public GridLineSizes ColumnWidths { get; } = new GridLineSizes();
        public GridModelOptions Options { get; } = new GridModelOptions();
        public GridSizer Sizer { get; } = new GridSizer();
        public GridStyleInfo TableStyle { get; } = new GridStyleInfo();
        public List<GridRangeInfo> SelectedRanges { get; } = new List<GridRangeInfo>();
        public List<CoveredCellInfo> CoveredRanges { get; } = new List<CoveredCellInfo>();

        public GridStyleInfo this[int rowIndex, int columnIndex]
        {
            get
            {
                if (!cells.TryGetValue((rowIndex, columnIndex), out var style))
                {
                    style = new GridStyleInfo(this, rowIndex, columnIndex);
                    cells[(rowIndex, columnIndex)] = style;
                }
                return style;
            }
        }

        public void InsertRows(int rowIndex, int count) => RowCount += count;

        public void InsertColumns(int columnIndex, int count)
        {
            ColumnCount += count;
            (ActiveGridView as GridControl)?.OnColumnsInserted();
        }

        public void RemoveRows(int rowIndex, int count)
        {
            RowCount = Math.Max(0, RowCount - count);
            cells.Clear();
        }

        public void RemoveColumns(int columnIndex, int count)
        {
            ColumnCount = Math.Max(0, ColumnCount - count);
            cells.Clear();
        }

        public bool ResizeColumnsToFit(GridRangeInfo range, GridResizeToFitOptions options, bool includeHeaders) => true;

        public void ResizeRowsToFit(GridRangeInfo range, GridResizeToFitOptions options)
        {
        }
    }

    public class GridCellRendererBase
    {
        public string ControlText { get; set; }
    }

    public class GridCurrentCell
    {
        public int RowIndex { get; private set; } = -1;
        public int ColumnIndex { get; private set; } = -1;
        public bool IsEditing { get; private set; }
        public GridCellRendererBase Renderer { get; } = new GridCellRendererBase();

        public bool MoveTo(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
            return true;
        }

        public bool Activate(int rowIndex, int columnIndex, GridActivateCurrentCellOptions options) => MoveTo(rowIndex, columnIndex);

        public bool BeginEdit(bool focusCellUIElement)
        {
            IsEditing = true;
            return true;
        }

        public bool MoveRight() => MoveTo(RowIndex, ColumnIndex + 1);

        public bool ConfirmChanges()
        {
            IsEditing = false;
            return true;
        }

        public bool Deactivate()
        {
            IsEditing = false;
            return true;
        }
    }

    public class GridSelectionChangedEventArgs : SyncfusionRoutedEventArgs
    {
        public GridRangeInfo Range { get; set; }
    }

    public class GridRangeInsertedEventArgs : SyncfusionRoutedEventArgs
    {
    }

    public class GridCellKeyEventArgs : SyncfusionRoutedEventArgs
    {
        public Key Key { get; set; }
    }

    public class MouseControllerEventArgs : EventArgs
    {
        public Point Location { get; set; }
    }

    public class GridCellMouseControllerEventArgs : SyncfusionRoutedEventArgs
    {
        public MouseControllerEventArgs MouseControllerEventArgs { get; set; } = new MouseControllerEventArgs();
    }

    public class GridCellToolTipOpeningEventArgs : SyncfusionRoutedEventArgs
    {
        public RowColumnIndex Cell { get; set; }
        public ToolTip Popup { get; set; } = new ToolTip();
    }

    public class GridControlBase : Control
    {
        public GridControlBase()
        {
            Model = new GridModel(this);
        }

        public GridModel Model { get; }

        public void InvalidateCell(RowColumnIndex cell)
        {
        }
    }

    public class GridControl : GridControlBase
    {
        public GridCurrentCell CurrentCell { get; } = new GridCurrentCell();
        public GridLineSizes RowHeights => Model.RowHeights;
        public GridLineSizes ColumnWidths => Model.ColumnWidths;
        public bool HorizontalPixelScroll { get; set; }
        public bool VerticalPixelScroll { get; set; }
        public bool AllowDragColumns { get; set; }

        public event EventHandler<SyncfusionRoutedEventArgs> CurrentCellChanged;
        public event EventHandler<SyncfusionRoutedEventArgs> CurrentCellEditingComplete;
        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<GridCellKeyEventArgs> CurrentCellPreviewKeyDown;
        public event EventHandler<GridRangeInsertedEventArgs> ColumnsInserted;
        public event EventHandler<GridCellMouseControllerEventArgs> CellMouseHover;
        public event EventHandler<GridCellToolTipOpeningEventArgs> CellToolTipOpening;

        internal void OnColumnsInserted() => ColumnsInserted?.Invoke(this, new GridRangeInsertedEventArgs());

        public void InvalidateCells()
        {
        }

        /// <summary>The cell under a point, by the row heights and column widths.</summary>
        public RowColumnIndex PointToCellRowColumnIndex(Point point)
        {
            int row = IndexAt(point.Y, Model.RowCount, Model.RowHeights);
            int column = IndexAt(point.X, Model.ColumnCount, Model.ColumnWidths);
            return row < 0 || column < 0 ? RowColumnIndex.Empty : new RowColumnIndex(row, column);
        }

        public RowColumnIndex PointToCellRowColumnIndexOutsideCells(Point point, bool allowOutside) => PointToCellRowColumnIndex(point);

        private static int IndexAt(double offset, int count, GridLineSizes sizes)
        {
            if (offset < 0)
                return -1;
            double edge = 0;
            for (int i = 0; i < count; i++)
            {
                edge += sizes[i];
                if (offset < edge)
                    return i;
            }
            return -1;
        }
    }
}
