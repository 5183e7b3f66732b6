// Stand-in for Syncfusion.Grid.Wpf (not served): the grid control, its model of cell styles and its events, with only
// the members our code uses; the model keeps the cells, sizes and options written to it, but nothing is rendered.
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
    public partial class GridRangeInfo
    {
        private GridRangeInfo(int top, int left, int bottom, int right)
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

        public static GridRangeInfo Cols(int left, int right) => new GridRangeInfo(0, left, int.MaxValue, right);
    }

    public partial class GridFontInfo
    {
        public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");
        public FontStyle FontStyle { get; set; } = FontStyles.Normal;
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public FontStretch FontStretch { get; set; } = FontStretches.Normal;
        public double FontSize { get; set; } = 12;
    }

    /// <summary>Names of the cell types a style's <see cref="GridStyleInfo.CellType"/> takes.</summary>
    public static class GridCellTypeName
    {
        public const string Static = "Static";
        public const string TextBox = "TextBox";
        public const string DataBoundTemplate = "DataBoundTemplate";
    }

    public partial class GridStyleInfo
    {
        private object cellValue;

        public object CellValue
        {
            get => cellValue;
            set
            {
                cellValue = value;
                HasCellValue = true;
            }
        }

        public bool HasCellValue { get; private set; }
        public string CellType { get; set; }
        public Type CellValueType { get; set; }
        public bool Enabled { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool IsEditable { get; set; } = true;
        public Brush Foreground { get; set; } = Brushes.Black;
        public Brush Background { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public GridFontInfo Font { get; } = new GridFontInfo();
        public TextWrapping TextWrapping { get; set; }
        public NumberFormatInfo NumberFormat { get; set; }
        public CellMarginsInfo TextMargins { get; set; }
        public string CellItemTemplateKey { get; set; }
        public string CellEditTemplateKey { get; set; }
        public DataTemplate CellEditTemplate { get; set; }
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

        public void SetRange(int from, int to, double size)
        {
            for (int i = from; i <= to; i++)
                sizes[i] = size;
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

    public enum GridControlLengthUnitType { None }

    public enum GridWrapCellBehavior { None, WrapBothDirection, WrapGrid }

    public enum EnterKeyBehaviour { None, Edit }

    [Flags]
    public enum GridSelectionFlags { None = 0, Cell = 1, Keyboard = 2 }

    public enum GridResizeToFitOptions { None, NoShrinkSize }

    public enum GridDirectionType { Left, Right, Up, Down }

    public partial class GridModelOptions
    {
        public GridControlLengthUnitType ColumnSizer { get; set; }
        public bool ExcelLikeCurrentCell { get; set; }
        public bool ExcelLikeSelectionFrame { get; set; }
        public bool ExcelLikeTabNavigation { get; set; }
        public EnterKeyBehaviour EnterKeyBehaviour { get; set; }
        public GridSelectionFlags AllowSelection { get; set; }
        public bool AllowTextSelectionOnReadOnly { get; set; }
        public bool WrapCell { get; set; }
        public GridWrapCellBehavior WrapCellBehavior { get; set; }
    }

    public class GridSizer
    {
        public bool AllowAutoCalculateSize { get; set; }
    }

    /// <summary>Copies the current cell's text to the clipboard.</summary>
    public class GridModelCutPaste
    {
        private readonly GridModel model;

        internal GridModelCutPaste(GridModel model)
        {
            this.model = model;
        }

        public void Copy()
        {
            GridCurrentCell cell = model.ActiveGridView?.CurrentCell;
            if (cell == null || !cell.HasCurrentCell)
                return;
            Clipboard.SetText(Convert.ToString(model[cell.RowIndex, cell.ColumnIndex].CellValue, CultureInfo.CurrentCulture) ?? string.Empty);
        }
    }

    /// <summary>The grid's cells (one style each, kept by row and column), sizes and options.</summary>
    public partial class GridModel
    {
        private readonly Dictionary<(int, int), GridStyleInfo> cells = new Dictionary<(int, int), GridStyleInfo>();

        internal GridModel(GridControl view)
        {
            ActiveGridView = view;
            CutPaste = new GridModelCutPaste(this);
        }

        public GridControl ActiveGridView { get; }
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        public GridLineSizes RowHeights { get; } = new GridLineSizes();
        public GridLineSizes ColumnWidths { get; } = new GridLineSizes();
        public GridModelOptions Options { get; } = new GridModelOptions();
        public GridSizer Sizer { get; } = new GridSizer();
        public GridStyleInfo TableStyle { get; } = new GridStyleInfo();
        public List<CoveredCellInfo> CoveredRanges { get; } = new List<CoveredCellInfo>();
        public GridModelCutPaste CutPaste { get; }

        public GridStyleInfo this[int rowIndex, int columnIndex]
        {
            get
            {
                if (!cells.TryGetValue((rowIndex, columnIndex), out var style))
                {
                    style = new GridStyleInfo { GridModel = this, RowIndex = rowIndex, ColumnIndex = columnIndex };
                    cells[(rowIndex, columnIndex)] = style;
                }
                return style;
            }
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

        public void InvalidateVisual()
        {
        }
    }

    public partial class GridCurrentCell
    {
        private readonly GridControl grid;

        internal GridCurrentCell(GridControl grid)
        {
            this.grid = grid;
        }

        public int RowIndex { get; private set; } = -1;
        public int ColumnIndex { get; private set; } = -1;
        public RowColumnIndex CellRowColumnIndex => new RowColumnIndex(RowIndex, ColumnIndex);
        public bool HasCurrentCell => RowIndex >= 0 && ColumnIndex >= 0;
        public bool IsEditing { get; private set; }
        public bool IsModified => false;

        public bool MoveTo(int rowIndex, int columnIndex)
        {
            if (rowIndex < 0 || columnIndex < 0 || rowIndex >= grid.Model.RowCount || columnIndex >= grid.Model.ColumnCount)
                return false;
            IsEditing = false;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
            grid.OnCurrentCellChanged();
            return true;
        }

        public bool Activate(int rowIndex, int columnIndex)
        {
            if (!MoveTo(rowIndex, columnIndex))
                return false;
            grid.OnCurrentCellActivated();
            return true;
        }

        public bool MoveLeft(int count) => MoveTo(RowIndex, ColumnIndex - count);

        public bool MoveRight(int count) => MoveTo(RowIndex, ColumnIndex + count);

        /// <summary>The next enabled cell from the given one in a direction (the given cell itself when it is enabled).</summary>
        public bool QueryNextEnabledCell(GridDirectionType direction, ref int rowIndex, ref int columnIndex)
        {
            int row = rowIndex, column = columnIndex;
            while (row >= 0 && column >= 0 && row < grid.Model.RowCount && column < grid.Model.ColumnCount)
            {
                if (grid.Model[row, column].Enabled)
                {
                    rowIndex = row;
                    columnIndex = column;
                    return true;
                }
                row += direction == GridDirectionType.Down ? 1 : direction == GridDirectionType.Up ? -1 : 0;
                column += direction == GridDirectionType.Right ? 1 : direction == GridDirectionType.Left ? -1 : 0;
            }
            return false;
        }

        public bool BeginEdit(bool focusCellUIElement)
        {
            IsEditing = HasCurrentCell;
            return IsEditing;
        }

        public bool EndEdit()
        {
            bool wasEditing = IsEditing;
            IsEditing = false;
            if (wasEditing)
                grid.OnCurrentCellEditingComplete();
            return true;
        }

        public bool ConfirmChanges() => true;

        public bool RejectChanges() => true;

        public void CancelEdit()
        {
            IsEditing = false;
        }
    }

    /// <summary>The UI elements shown in a cell; the stand-in shows none.</summary>
    public class GridCellUIElements
    {
        public List<UIElement> UIElements { get; } = new List<UIElement>();
    }

    public class GridQueryCellInfoEventArgs : SyncfusionRoutedEventArgs
    {
        public RowColumnIndex Cell { get; set; }
        public GridStyleInfo Style { get; set; }
    }

    public class GridCommitCellInfoEventArgs : SyncfusionRoutedEventArgs
    {
        public RowColumnIndex Cell { get; set; }
        public GridStyleInfo Style { get; set; }
    }

    public partial class GridSelectionChangedEventArgs : SyncfusionRoutedEventArgs
    {
    }

    public partial class GridCellMouseControllerEventArgs : SyncfusionRoutedEventArgs
    {
    }

    public class GridCellKeyEventArgs : SyncfusionRoutedEventArgs
    {
        public Key Key { get; set; }
        public bool Cancel { get; set; }
    }

    public partial class GridControlBase : Control
    {
    }

    /// <summary>The grid control: its model, current cell and cell events. The events of drawing and mouse are
    /// never raised (nothing is drawn); moving and editing the current cell raise theirs.</summary>
    public partial class GridControl : GridControlBase
    {
        public GridControl()
        {
            Model = new GridModel(this);
            CurrentCell = new GridCurrentCell(this);
        }

        public GridModel Model { get; }
        public GridCurrentCell CurrentCell { get; }
        public GridLineSizes RowHeights => Model.RowHeights;
        public GridLineSizes ColumnWidths => Model.ColumnWidths;

        public event EventHandler<GridQueryCellInfoEventArgs> QueryCellInfo;
        public event EventHandler<GridCommitCellInfoEventArgs> CommitCellInfo;
        public event EventHandler<SyncfusionRoutedEventArgs> CurrentCellChanged;
        public event EventHandler<SyncfusionRoutedEventArgs> CurrentCellActivated;
        public event EventHandler<SyncfusionRoutedEventArgs> CurrentCellEditingComplete;
        public event EventHandler<GridCellKeyEventArgs> CurrentCellPreviewKeyDown;
        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<GridCellMouseControllerEventArgs> CellMouseUp;

        internal void OnCurrentCellChanged() => CurrentCellChanged?.Invoke(this, new SyncfusionRoutedEventArgs());

        internal void OnCurrentCellActivated() => CurrentCellActivated?.Invoke(this, new SyncfusionRoutedEventArgs());

        internal void OnCurrentCellEditingComplete() => CurrentCellEditingComplete?.Invoke(this, new SyncfusionRoutedEventArgs());

        public GridCellUIElements GetCellUIElements(RowColumnIndex cell) => new GridCellUIElements();

        public void InvalidateCell(RowColumnIndex cell)
        {
        }

        public void InvalidateCells()
        {
        }
    }
}
