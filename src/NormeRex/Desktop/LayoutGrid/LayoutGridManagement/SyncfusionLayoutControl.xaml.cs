/*
 * Hosts a Syncfusion grid that lays out `Cell` descriptions as styled, possibly merged cells. It
 * keeps a two-way lookup (`Addresses`) between grid style cells and their `CellData`, and runs
 * typed and pasted text through `CellValueConverter` to validate it and convert it between data
 * and visual form. Callers start with `Reset`, then call `SetCell` for each cell; each call grows
 * the grid as needed, styles the spanned cells and registers the top-left one. When a cell becomes
 * current, `OnCurrentCellChanged` takes a snapshot of the selection. When its edit completes,
 * `OnContentUpdated` copies the typed value to every editable cell in that snapshot through
 * `SetCellValues`, which raises `CellsDataChanged`. `Paste` uses the same path for a whole column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CastHelpers;
using NormeRex.Common;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Formatting;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
using Syncfusion.Windows.Controls.Grid;

using Color = System.Drawing.Color;
using ColorConverter = System.Drawing.ColorConverter;
using CoveredCellInfo = Syncfusion.Windows.Controls.Cells.CoveredCellInfo;
using Path = System.Windows.Shapes.Path;
using RowColumnIndex = Syncfusion.Windows.Controls.Cells.RowColumnIndex;
using SyncfusionRoutedEventArgs = Syncfusion.Windows.ComponentModel.SyncfusionRoutedEventArgs;


namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement
{
    /// <summary>
    /// Interaction logic for SyncfusionLayoutControl.xaml
    /// </summary>
    public partial class SyncfusionLayoutControl : UserControl, ILayoutVisual, IDisposable
    {
        /// <summary>
        /// Lookup filled by `SetCellStyle` with each span's top-left style cell and its `CellData`.
        /// Handlers query it by style cell and `Paste` queries it by `DataPointReference`. `Reset`
        /// empties it.
        /// </summary>
        private readonly LayoutVisualPointAddresses _addresses = new LayoutVisualPointAddresses();
        /// <summary>
        /// Cell-type name that `GetCellType` gives header cells; the other types get names written
        /// inline there.
        /// </summary>
        private const string HeaderCellType = "Header";
        /// <summary>
        /// Default line sizes set in `Reset`. `DefaultCellWidth` is also the minimum column width
        /// in `ResizeFrameCell`, and `DefaultFrameCellWidth` is the fixed width of column 0.
        /// </summary>
        private const int DefaultCellHeight = 24;
        private const int DefaultCellWidth = 48;
        private const int DefaultFrameCellWidth = 24;
        /// <summary>
        /// Selection captured when the current cell changes. `OnContentUpdated` uses it as the
        /// target of a completed edit, then sets it back to null.
        /// </summary>
        private IReadOnlyList<GridRangeInfo> _previousSelectedRange;
        private ICellValidatorFormatter _cellValueConverter;
        private ITooltipProvider _tooltipProvider;
        private Action<CellValue> _cellDataChangedAction;
        private Action<IReadOnlyList<CellValue>> _cellsDataChangeAction;
        private Action<GridRangeInfo> _selectionChangedAction;
        /// <summary>
        /// Last cell the pointer hovered over, so the cursor is recomputed only when the pointer
        /// enters a different cell.
        /// </summary>
        private RowColumnIndex _lastCellHover = RowColumnIndex.Empty;
        private Action<DataPointReference> _contextMenuOpenedAction;
        public SyncfusionLayoutControl()
        {
            // Creates `gridControl` from the XAML, which must happen before any of the
            // subscriptions below.
            InitializeComponent();

            gridControl.InvalidateCells();

            // The edit flow depends on this pair: `CurrentCellChanged` captures the selection and
            // `CurrentCellEditingComplete` applies the typed text across it.
            gridControl.CurrentCellChanged += OnCurrentCellChanged;
            gridControl.CurrentCellEditingComplete += OnContentUpdated;
            gridControl.SelectionChanged += OnSelectionChanged;
            gridControl.ContextMenuOpening += OnContextMenuOpening;
            gridControl.CurrentCellPreviewKeyDown += OnCellKeyDown;
            // Resizing the grid and inserting columns both rerun `ResizeFrameCell`, so the columns
            // keep filling the available width.
            gridControl.SizeChanged += GridOnSizeChanged;

            gridControl.ColumnsInserted += GridOnColumnsInserted;
            gridControl.CellMouseHover += OnMouseHoverOverCell;
            gridControl.CellToolTipOpening += GridOnCellToolTipOpening;
        }

        private GridCurrentCell CurrentCell => gridControl.CurrentCell;

        /// <summary>
        /// Re-reads the model's style for the current row and column on every access, so it always
        /// follows the cell that is current right now.
        /// </summary>
        private GridStyleInfo CurrentCellData => gridControl.Model[
            gridControl.CurrentCell.RowIndex,
            gridControl.CurrentCell.ColumnIndex];

        private IReadOnlyList<GridRangeInfo> PreviousSelectedRange
        {
            get => _previousSelectedRange;
            set => _previousSelectedRange = value;
        }

        public LayoutVisualPointAddresses Addresses => _addresses;

        /// <summary>
        /// Copies the grid's ranges into a new list on each call, so a caller's list does not
        /// change when the selection changes later.
        /// </summary>
        public IReadOnlyList<GridRangeInfo> SelectedRanges => gridControl.Model.SelectedRanges.OfType<GridRangeInfo>().ToList();

        /// <summary>
        /// Forwards to the grid. `SetStyle` reads this value, so cells styled while it is false
        /// become read-only.
        /// </summary>
        public bool IsEnabled
        {
            get { return gridControl.IsEnabled; }
            set => gridControl.IsEnabled = value;
        }

        public bool HorizontalPixelScroll
        {
            get { return gridControl.HorizontalPixelScroll; }
            set => gridControl.HorizontalPixelScroll = value;
        }

        public bool VerticalPixelScroll
        {
            get { return gridControl.VerticalPixelScroll; }
            set => gridControl.VerticalPixelScroll = value;
        }

        public bool AllowDragColumns
        {
            get => gridControl.AllowDragColumns;
            set => gridControl.AllowDragColumns = value;
        }

        /// <summary>
        /// Sets the font on the grid model's table style rather than on this `UserControl`.
        /// </summary>
        public FontFamily FontFamily
        {
            get { return gridControl.Model.TableStyle.Font.FontFamily; }
            set => gridControl.Model.TableStyle.Font.FontFamily = value;
        }

        public System.Windows.Controls.ContextMenu ContextMenu
        {
            get { return gridControl.ContextMenu; }
            set => gridControl.ContextMenu = value;
        }

        public ICellValidatorFormatter CellValueConverter
        {
            // With no converter set, the pass-through formatter (every value valid, text unchanged) is returned.
            get => _cellValueConverter ?? PassThroughFormatter.Instance;
            set => _cellValueConverter = value;
        }

        public ITooltipProvider TooltipProvider
        {
            get { return _tooltipProvider; }
            set => _tooltipProvider = value;
        }

        /// <summary>
        /// Raised by `OnCurrentCellChanged` with the renderer text and data address of the newly
        /// current cell.
        /// </summary>
        public event Action<CellValue> CellDataChanged
        {
            add => _cellDataChangedAction += value;
            remove => _cellDataChangedAction -= value;
        }

        /// <summary>
        /// Raised through `OnPasteCells` by `SetCellValues`, and only with cells whose value passed
        /// validation, after both typed edits and `Paste`.
        /// </summary>
        public event Action<IReadOnlyList<CellValue>> CellsDataChanged
        { 
            add => _cellsDataChangeAction += value;
            remove => _cellsDataChangeAction -= value;
        }

        private void OnPasteCells(IReadOnlyList<CellValue> cells)
        {
            _cellsDataChangeAction?.Invoke(cells);
        }

        public event Action<GridRangeInfo> SelectionChanged
        {
            add => _selectionChangedAction += value;
            remove => _selectionChangedAction -= value;
        }

        /// <summary>
        /// Raised by `OnContextMenuOpening` only for matrix header cells in row 0.
        /// </summary>
        public event Action<DataPointReference> ContextMenuOpening
        {
            add => _contextMenuOpenedAction += value;
            remove => _contextMenuOpenedAction -= value;
        }

        private void GridOnCellToolTipOpening(object sender, GridCellToolTipOpeningEventArgs e)
        {
            // If TooltipProvider was never set this call fails.
            var data = Addresses.Get(gridControl.Model[e.Cell.RowIndex, e.Cell.ColumnIndex]);
            // Only a popup whose content is a `GridRenderStyleInfo` receives the provider's text;
            // any other popup is left unchanged.
            var previewToolTip = e.Popup.Content as GridRenderStyleInfo;
            if(previewToolTip != null)
                previewToolTip.CellValue = TooltipProvider.GetTooltip(data);
        }

        private void OnCurrentCellChanged(object sender, SyncfusionRoutedEventArgs args)
        {
            // The snapshot has to be taken here, because by the time the edit completes
            // `OnContentUpdated` needs the selection as it stood when editing began.
            PreviousSelectedRange = gridControl.Model.SelectedRanges.OfType<GridRangeInfo>().ToList();
            var cv = Addresses.Get(CurrentCellData);
            // Sends the text the cell's renderer currently shows rather than the stored cell
            // value, paired with the address registered for the cell.
            var cellValue = new CellValue(CurrentCell.Renderer.ControlText, cv.Value.Address);
            _cellDataChangedAction?.Invoke(cellValue);
        }

        private void OnContentUpdated(object sender, SyncfusionRoutedEventArgs args)
        {
            var cellRange = GridRangeInfo.Cell(
                CurrentCell.RowIndex,
                CurrentCell.ColumnIndex);
            // An edit counts only if the edited cell lies inside the captured selection; otherwise
            // the grid keeps whatever it stored and no event is raised.
            if (PreviousSelectedRange == null || !PreviousSelectedRange.Any(ca => ca.Contains(cellRange)))
                return;

            var data = Addresses.Get(CurrentCellData);
            var cell = CurrentCellData.CellValue as string;
            // The typed string is validated once against the edited cell's address. If it fails,
            // the stored visual value is written back and nothing else changes.
            if (!CellValueConverter.Validate(
                data.Value.Address,
                cell))
            {
                CurrentCellData.CellValue = data.Value.Value;
                return;
            }

            // Example: the snapshot covers editable cells in row 1, columns 1 to 3, and the user
            // types "5" in column 2. This yields three style cells and the value array
            // ["5","5","5"], so all three cells receive the value.
            var styleInfos = GetSelectedStyleInfos(PreviousSelectedRange)
                .ToArray();

            var modifiedCells = styleInfos.Count();
            var modifiedValues = Enumerable.Range(0, modifiedCells)
                .Select(ci => cell)
                .ToArray();
            SetCellValues(styleInfos, modifiedValues);

            // Clearing both the selection and the snapshot means a further completion, without a
            // new current-cell change, returns early at the check above.
            ClearSelectedRange();
            PreviousSelectedRange = null;
        }

        private void OnSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            _selectionChangedAction?.Invoke(e.Range);
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var index = gridControl.PointToCellRowColumnIndex(new Point(e.CursorLeft, e.CursorTop));
            // Only cells in row 0 outside column 0 may show a menu. Setting `Handled` suppresses
            // the menu for every other position, for example a right-click at row 2.
            if (index.RowIndex != 0 || index.ColumnIndex == 0)
            {
                e.Handled = true;
                return;
            }

            var record = gridControl.Model[index.RowIndex, index.ColumnIndex];
            var addr = Addresses.Get(record);
            // The cell must also be a header whose address is present and marked as a matrix; only
            // then are subscribers told which reference was clicked.
            if (addr?.Style.Type != CellType.Header || addr.Value?.Address is null || addr.Value.Address.IsMatrix == false)
            {
                e.Handled = true;
                return;
            }

            _contextMenuOpenedAction?.Invoke(addr.Value.Address);
        }

        private void OnCellKeyDown(object sender, GridCellKeyEventArgs args)
        {
            // Only Enter pressed in the last row is handled here; in other rows the grid's own
            // Enter behaviour, configured in `Reset`, applies.
            if (args.Key != Key.Return)
                return;

            if (gridControl.CurrentCell.RowIndex < gridControl.Model.RowCount - 1)
                return;

            // Example: with `ColumnCount` 5 and the current cell at column 3, Enter moves right if
            // column 4 is enabled. At column 4, or with a disabled neighbour, the edit is
            // confirmed instead.
            if (CurrentCell.ColumnIndex < gridControl.Model.ColumnCount - 1 &&
                gridControl.Model[gridControl.CurrentCell.RowIndex, gridControl.CurrentCell.ColumnIndex + 1].Enabled)
            {
                CurrentCell.MoveRight();
                return;
            }

            CurrentCell.ConfirmChanges();
        }

        private void GridOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResizeFrameCell();
        }

        private void GridOnColumnsInserted(object sender, GridRangeInsertedEventArgs e)
        {
            ResizeFrameCell();
        }

        private void OnMouseHoverOverCell(object sender, GridCellMouseControllerEventArgs args)
        {
            var mousePoint = args.MouseControllerEventArgs.Location;
            RowColumnIndex cell = gridControl.PointToCellRowColumnIndexOutsideCells(mousePoint, false);
            // Cursor work happens only on entering a new cell, not on every mouse move inside the
            // same cell.
            if (_lastCellHover != cell)
            {
                _lastCellHover = cell;
                var addr = Addresses.Get(gridControl.Model[cell.RowIndex, cell.ColumnIndex]);

                // Shows the "not allowed" cursor over value cells whose style `IsReadOnly` is not
                // false; every other cell gets the arrow.
                gridControl.Cursor = !cell.IsEmpty && addr != null && addr.Style.Type == Models.CellType.Value && addr.Style.IsReadOnly != false
                    ? Cursors.No
                    : Cursors.Arrow;
            }
        }

        public void Reset()
        {
            // The lookup is cleared before the cells are removed, so no entry still refers to a
            // removed style cell.
            Addresses.Clear();

            gridControl.Model.CoveredRanges.Clear();
            gridControl.Model.RemoveColumns(0, gridControl.Model.ColumnCount);
            gridControl.Model.RemoveRows(0, gridControl.Model.RowCount);

            gridControl.RowHeights.DefaultLineSize = DefaultCellHeight;
            gridControl.ColumnWidths.DefaultLineSize = DefaultCellWidth;

            // Turning off the column sizer leaves column widths to the defaults and to
            // `ResizeFrameCell`.
            gridControl.Model.Options.ColumnSizer = GridControlLengthUnitType.None;
            gridControl.Model.Options.ExcelLikeSelectionFrame = true;

            gridControl.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.ClickOnCell |
                                                             GridCellActivateAction.DblClickOnCell |
                                                             GridCellActivateAction.PositionCaret;
            gridControl.Model.Options.AllowTextSelectionOnReadOnly = false;
            gridControl.Model.Options.WrapCell = true;
            gridControl.Model.Options.WrapCellBehavior = GridWrapCellBehavior.WrapGrid;
            gridControl.Model.Options.EnterKeyBehaviour = default(EnterKeyBehaviour);
            // Leaves a single row (row 0) for the following `SetCell` calls to grow from.
            gridControl.Model.RowCount = 1;

            gridControl.Model.RowHeights.DefaultLineSize = DefaultCellHeight;
        }

        public void SetCell(Cell cell)
        {
            var address = cell.Address;

            // The grid must be large enough before styling, because `GetStyleInfos` indexes every
            // cell in the span. Example: `StartRow` 2 and `Height` 3 need 5 rows; with `RowCount`
            // 1, four rows are inserted at the end.
            ExpandRowsIfRequired(address);
            ExpandColumnsIfRequired(address);

            SetCellStyle(cell);
        }

        public void BeginEdit(GridRangeInfo range)
        {
            // Only whole-row, whole-column or whole-table ranges start an edit; ranges of plain
            // cells are ignored.
            if (!range.IsRows && !range.IsCols && !range.IsTable)
                return;

            if (!HasEditableCell(range, out var vector))
                return;

            // `vector.X` holds the column and `vector.Y` holds the row, as written by
            // `HasEditableCell`.
            CurrentCell.MoveTo((int)vector.Y, (int)vector.X);
            CurrentCell.Activate((int)vector.Y, (int)vector.X, new GridActivateCurrentCellOptions(GridSetCurrentCellOptions.SetFocus));
            CurrentCell.BeginEdit(true);
        }

        /// <summary>
        /// Scans column by column and row by row within each column, so the hit is the leftmost
        /// column that has an editable cell, at its topmost such row. A cell qualifies when it is
        /// both not read-only and enabled.
        /// </summary>
        bool HasEditableCell(GridRangeInfo range, out Point foundVector)
        {
            var bounds = GetRange(range);
            foundVector = new Point();
            for (int c = (int) bounds.Left; c <= bounds.Right; c++)
            {
                for (int r = (int) bounds.Top; r <= bounds.Bottom; r++)
                {
                    var style = gridControl.Model[r, c];
                    if (!style.ReadOnly == true && style.Enabled == true)
                    {
                        foundVector = new Point(c, r);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a rectangle in (column, row) coordinates. Whole rows widen to columns 1 through
        /// `ColumnCount`-1, and whole columns narrow to rows 1 through `RowCount`-1, leaving index
        /// 0 out. Example: rows 3 to 4 with `ColumnCount` 6 give the corners (1,3) and (5,4).
        /// </summary>
        Rect GetRange(GridRangeInfo range)
        {
            int left = range.Left;
            int right = range.Right;
            if (range.IsRows || range.IsTable)
            {
                left = 1;
                right = gridControl.Model.ColumnCount - 1;
            }

            int bottom = range.Bottom;
            int top = range.Top;
            if (range.IsCols || range.IsTable)
            {
                top = 1;
                bottom = gridControl.Model.RowCount - 1;
            }

            return new Rect(new Point(left, top), new Point(right, bottom));
        }

        public void EndEdit()
        {
            CurrentCell?.Deactivate();
        }

        /// <summary>
        /// A reference with no registered cell is ignored.
        /// </summary>
        public void Paste(DataPointReference matrixReference, IReadOnlyList<string> values)
        {
            var cellValue = Addresses.Get(matrixReference);
            if(cellValue == null)
                return;

            // Any open edit is closed and the selection is cleared before the column is
            // overwritten.
            CurrentCell.Deactivate();
            ClearSelectedRange();

            // Targets the whole column `ZColumnIndex`, which `GetRange` turns into rows 1 to
            // `RowCount`-1. Values pair top to bottom with that column's editable cells; for
            // example, two values over four editable rows fill rows 1 and 2 and leave rows 3 and 4
            // unchanged.
            var range = GridRangeInfo.Col(cellValue.ZColumnIndex);
            var styleInfos = GetSelectedStyleInfos(range.AsArray())
                .ToArray();
            SetCellValues(styleInfos, values);
        }

        public void ClearSelectedRange()
        {
            gridControl.Model.SelectedRanges.Clear();
        }

        private void SetCellStyle(Cell cell)
        {
            // The span is materialised once, because it is used for styling, registration and
            // covering.
            var styleInfos = GetStyleInfos(cell.Address)
                .ToArray();

            SetCellStyle(styleInfos, cell);

            // Only the top-left style cell is registered, so lookups by style cell succeed for
            // that cell of a span.
            Addresses.Add(styleInfos.First(), cell.Data);

            // A span of more than one cell is merged into a single covered range so it displays as
            // one cell.
            if(styleInfos.Count() > 1)
                CoverCell(styleInfos);
        }

        private void SetCellStyle(IReadOnlyList<GridStyleInfo> addressedCells, Cell cell)
        {
            // Types other than these three are neither styled nor given a value here.
            switch (cell.Data.Style.Type)
            {
                case CellType.Header:
                    SetHeaderStyle(addressedCells, cell.Data);
                    break;
                case CellType.Value:
                    SetValueStyle(addressedCells, cell.Data);
                    break;
                case CellType.KineticDataTemplate:
                    SetKineticDataTemplateStyle(addressedCells, cell.Data);
                    break;
            }
        }

        private void SetHeaderStyle(IReadOnlyList<GridStyleInfo> addressedCells, CellData cellData)
        {
            addressedCells.ForEach(acm => SetStyle(acm, cellData.Style));
            var headerCell = addressedCells.First();
            // Header text goes only on the top-left cell, with a null value shown as an empty
            // string.
            headerCell.CellValue = cellData.Value.Value ?? string.Empty;
        }

        private void SetValueStyle(IReadOnlyList<GridStyleInfo> addressedCells, CellData cellData)
        {
            addressedCells.ForEach(acm => SetStyle(acm, cellData.Style));
            GridStyleInfo cell = addressedCells.First();
            if (cellData.Value.Address != null)
            {
                // The visual form is written back into `CellData`, so later restores of rejected
                // edits show formatted text. Value cells without an address show no value and no
                // tooltip.
                cell.CellValue = cellData.Value.Value = CellValueConverter.ToVisual(cellData.Value.Address, cellData.Value.Value);
                cell.ShowTooltip = true;
            }
            SetCellBorders(addressedCells, cellData.Style.Borders);
        }

        private void SetKineticDataTemplateStyle(IReadOnlyList<GridStyleInfo> addressedCells, CellData cellData)
        {
            // Only the first cell of the span is styled and given the template; borders still
            // cover the whole span.
            SetStyle(addressedCells.First(), cellData.Style);

            var cell = addressedCells.First();
            var drawing = GetDataTemplate();
            // The value is parsed as path-geometry markup, and the template binds `Path.Data` to
            // it through `CellBoundValue`. The cell is forced read-only whatever its style says.
            cell.CellValue = Geometry.Parse(cellData.Value.Value ?? string.Empty);
            cell.CellItemTemplate = drawing;
            cell.CellEditTemplate = drawing;
            cell.ReadOnly = true;
            SetCellBorders(addressedCells, cellData.Style.Borders);
        }

        private void ExpandRowsIfRequired(CellAddress address)
        {
            var requiredRows = address.StartRow + address.Height;
            if (requiredRows > gridControl.Model.RowCount)
                gridControl.Model.InsertRows(gridControl.Model.RowCount, requiredRows - gridControl.Model.RowCount);
        }

        private void ExpandColumnsIfRequired(CellAddress address)
        {
            var requiredColumns = address.StartColumn + address.Width;
            if (requiredColumns > gridControl.Model.ColumnCount)
                gridControl.Model.InsertColumns(gridControl.Model.ColumnCount, requiredColumns - gridControl.Model.ColumnCount);
        }

        /// <summary>
        /// Yields cells row by row over half-open ranges. Example: `StartRow` 1, `Height` 2,
        /// `StartColumn` 3, `Width` 2 gives (1,3), (1,4), (2,3), (2,4).
        /// </summary>
        private IEnumerable<GridStyleInfo> GetStyleInfos(CellAddress address)
        {
            for (var r = address.StartRow; r < address.StartRow + address.Height; r++)
            {
                for (var c = address.StartColumn; c < address.StartColumn+ address.Width; c++)
                {
                    var cell = gridControl.Model[r, c];
                    yield return cell;
                }
            }
        }

        private void SetStyle(GridStyleInfo cell, CellStyle style)
        {

            cell.CellType = GetCellType(style.Type);
            cell.CellValueType = style.ValueType;
            cell.Enabled = style.Enabled;
            // Being disabled overrides the style, so every cell styled while `IsEnabled` is false
            // becomes read-only.
            cell.ReadOnly = !IsEnabled || style.IsReadOnly;
            if (style.Foreground != null)
                cell.Foreground = new SolidColorBrush(style.Foreground.Value);
            if (style.Background != null)
                cell.Background = new SolidColorBrush(style.Background.Value);
            cell.VerticalAlignment = style.VerticalAlignment;
            cell.HorizontalAlignment = style.HorizontalAlignment;
            // Font weight and size are fixed for all styled cells, whatever `CellStyle` says.
            cell.Font.FontWeight = FontWeights.Medium;
            cell.Font.FontSize = 11;
            // Strikethrough
            if (style.IsStrikethrough)
                cell.Font.TextDecorations = new TextDecorationCollection(new[]
                {
                    new TextDecoration {Location = TextDecorationLocation.Strikethrough}
                });
            cell.TextWrapping = System.Windows.TextWrapping.NoWrap;
            // Override usage of 'NumberGroupSeparator' with non-empty string, 
            // has the side effect of changing all other numbers that are returned using this NumberFormat object.
            // Set NumberGroupSeparator to empty string and re-render visually for numeric cells
            cell.NumberFormat = CultureInfo.CurrentCulture.NumberFormat.Clone() as NumberFormatInfo;
            cell.NumberFormat.NumberGroupSeparator = string.Empty;
            (cell.GridModel.ActiveGridView as GridControlBase).InvalidateCell(
                new RowColumnIndex(cell.RowIndex, cell.ColumnIndex));

            // Row height is per row, so for cells styled in one row the last one with a height
            // wins.
            if (style.RowHeight.HasValue)
                gridControl.RowHeights[cell.RowIndex] = style.RowHeight.Value;
        }

        /// <summary>
        /// Uses the span's bounding box so that only its outer edges receive borders. Example: for
        /// rows 3 to 4 and columns 2 to 3, the top border goes only on (3,2) and (3,3). A side that
        /// is null leaves the existing border unchanged.
        /// </summary>
        private void SetCellBorders(IReadOnlyList<GridStyleInfo> styles, CellBorders borders)
        {
            var firstRow = styles.Min(s => s.RowIndex);
            var firstCol = styles.Min(s => s.ColumnIndex);
            var lastRow = styles.Max(s => s.RowIndex);
            var lastCol = styles.Max(s => s.ColumnIndex);

            foreach (var style in styles)
            {
                // styles' top edge is the first row in its spanned range
                if (borders.Top != null && style.RowIndex == firstRow)
                    style.Borders.Top = borders.Top;

                // styles' right edge is the last column in its spanned range
                if (borders.Right != null && style.ColumnIndex == lastCol)
                    style.Borders.Right = borders.Right;

                // styles' bottom edge is the last row in its spanned range
                if (borders.Bottom != null && style.RowIndex == lastRow)
                    style.Borders.Bottom = borders.Bottom;

                // styles' left edge is the first column in its spanned range
                if (borders.Left != null && style.ColumnIndex == firstCol)
                    style.Borders.Left = borders.Left;
            }
        }

        /// <summary>
        /// The covered range spans from the smallest to the largest row and column in the span;
        /// `Reset` clears all covered ranges.
        /// </summary>
        private void CoverCell(IReadOnlyList<GridStyleInfo> cells)
        {
            var firstRow = cells.Min(c => c.RowIndex);
            var lastColumn = cells.Max(c => c.ColumnIndex);
            var lastRow = cells.Max(r => r.RowIndex);
            var firstColumn = cells.Min(r => r.ColumnIndex);

            gridControl.Model.CoveredRanges.Add(new CoveredCellInfo(
                firstRow,
                firstColumn,
                lastRow,
                lastColumn));
        }

        /// <summary>
        /// Maps the layout cell type to a grid cell-type name; any value outside the three known
        /// types throws.
        /// </summary>
        private string GetCellType(CellType argType)
        {
            switch (argType)
            {
                case CellType.Header:
                    return HeaderCellType;
                case CellType.Value:
                    return "TextBox";
                case CellType.KineticDataTemplate:
                    return "DataBoundTemplate";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds a new template for each call: a black, 1-unit `Path` stretched to fill the cell,
        /// with its `Data` bound to `CellBoundValue`.
        /// </summary>
        private DataTemplate GetDataTemplate()
        {
            DataTemplate dataTemplate = new DataTemplate();
            FrameworkElementFactory path = new FrameworkElementFactory(typeof(Path));
            path.SetValue(Path.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            path.SetValue(Path.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            path.SetValue(Path.StrokeThicknessProperty, 1d);
            path.SetValue(Path.StrokeProperty, Brushes.Black);
            path.SetValue(Path.StretchProperty, Stretch.Fill);
            path.SetValue(Path.StrokeLineJoinProperty, PenLineJoin.Bevel);
            var binding = new Binding("CellBoundValue");
            path.SetBinding(Path.DataProperty, binding);
            dataTemplate.VisualTree = path;
            return dataTemplate;
        }

        /// <summary>
        /// Values pair with cells by index, and a skipped cell still consumes its index. Callers
        /// pass cells from `GetSelectedStyleInfos`, which already leaves out read-only cells, so in
        /// practice the values line up with editable cells only.
        /// </summary>
        private void SetCellValues(IReadOnlyList<GridStyleInfo> addressableCells, IReadOnlyList<string> values)
        {
            var modifiedValues = new List<CellValue>();
            for (var i = 0; i < addressableCells.Count; i++)
            {
                var cell = addressableCells[i];
                if (cell.ReadOnly == true)
                    continue;

                // A missing value (too few values, or a null entry) leaves the cell unchanged.
                var value = values.ElementAtOrDefault(i);
                if (value == null)
                    continue;

                var cellData = Addresses.Get(cell);
                // A cell without an address, or with text that fails validation, gets its stored
                // visual value back and is not reported.
                if (cellData.Value.Address == null || CellValueConverter.Validate(cellData.Value.Address, value) == false)
                {
                    cell.CellValue = cellData.Value.Value;
                    continue;
                }

                // Text is converted to data form and then back to visual form. The grid and the
                // stored `CellData` receive the visual form, and the event receives the data form.
                value = CellValueConverter.ToData(cellData.Value.Address, value);
                var visual = CellValueConverter.ToVisual(cellData.Value.Address, value);
                cellData.Value.Value = visual;
                cell.CellValue = visual;
                modifiedValues.Add(new CellValue(value, cellData.Value.Address));
            }

            // The grid is invalidated once after the loop, and the event is raised only if at
            // least one cell actually changed.
            gridControl.InvalidateCells();

            if(modifiedValues.Any())
                OnPasteCells(modifiedValues);
        }

        /// <summary>
        /// Yields lazily, with the outer loop over `Top` to `Bottom` and the inner loop over `Left`
        /// to `Right`, so the order is row by row. A cell inside two of the ranges is yielded once
        /// for each range. Read-only cells are skipped.
        /// </summary>
        private IEnumerable<GridStyleInfo> GetSelectedStyleInfos(IReadOnlyList<GridRangeInfo> range)
        {
            for (var srIx = 0; srIx < range.Count; srIx++)
            {
                var bounds = GetRange(range[srIx]);
                for (var c = (int)bounds.Top; c <= bounds.Bottom; c++)
                for (var r = (int)bounds.Left; r <= bounds.Right; r++)
                {
                    var style = gridControl.Model[c, r];
                    if (!style.ReadOnly)
                        yield return style;
                }
            }
        }

        private void ResizeFrameCell()
        {
            // Column 0 is always set to the frame width, even before the control has a measured
            // width.
            gridControl.Model.ColumnWidths[0] = DefaultFrameCellWidth;
            if (double.IsNaN(gridControl.ActualWidth) || gridControl.ActualWidth == 0)
                return;

            // Columns 1 onward share what remains after the frame column and one extra unit, with
            // a floor of `DefaultCellWidth`. Example: width 425 with 9 columns gives (425-24-1)/8
            // = 50 each; width 300 gives 34.375, which is raised to 48.
            var remainingWidth = ((gridControl.ActualWidth - DefaultFrameCellWidth - 1)/ (gridControl.Model.ColumnCount - 1));
            remainingWidth = remainingWidth < DefaultCellWidth
                ? DefaultCellWidth
                : remainingWidth;
            for (var i = 1; i < gridControl.Model.ColumnCount; i++)
                gridControl.Model.ColumnWidths[i] = remainingWidth;
        }

        /// <summary>
        /// Returns one tuple per grid cell, row by row and including row 0 and column 0: displayed
        /// text, background colour, row, column, cell-type name and read-only flag.
        /// </summary>
        public List<Tuple<object, Color, int, int, string, bool>> GetAutomationData()
        {
            List<Tuple<object, Color, int, int, string, bool>> models = new List<Tuple<object, Color, int, int, string, bool>>();
            ColorConverter converter = new ColorConverter();
            BrushConverter brushConverter = new BrushConverter();
            var color = Color.Transparent;
            for (int row = 0; row < gridControl.Model.RowCount; row++)
            {
                for (int column = 0; column < gridControl.Model.ColumnCount; column++)
                {
                    var cell = gridControl.Model[row, column];
                    try
                    {
                        // Converts the WPF brush to a `System.Drawing` colour through its string
                        // form; a failed conversion is logged at debug level and does not stop the
                        // loop.
                        var colorString = brushConverter.ConvertToString(cell.Background);
                        var resultColor = converter.ConvertFromString(colorString);
                        if (resultColor != null)
                            color = (Color)resultColor;
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug("Error with Brush to Color convert. ", ex);
                    }

                    var strCellValue = string.Empty;
                    // Doubles are formatted with the current culture; any other value, or an empty
                    // result, falls back to the value's default string formatting.
                    if (cell.CellValue is double numericValue)
                    {
                        strCellValue = numericValue.ToString(CultureInfo.CurrentCulture);
                    }

                    if(string.IsNullOrEmpty(strCellValue))
                        strCellValue = $"{cell.CellValue}" ?? "";

                    models.Add(new Tuple<object, Color, int, int, string, bool>(strCellValue, color, row, column, cell.CellType, cell.ReadOnly));
                }
            }


            return models;
        }

        public void Dispose()
        {
            // Removes the grid handlers subscribed in the constructor, from `CurrentCellChanged`
            // through `CellMouseHover`.
            gridControl.CurrentCellChanged -= OnCurrentCellChanged;
            gridControl.CurrentCellEditingComplete -= OnContentUpdated;
            gridControl.SelectionChanged -= OnSelectionChanged;
            gridControl.ContextMenuOpening -= OnContextMenuOpening;
            gridControl.SizeChanged -= GridOnSizeChanged;

            gridControl.ColumnsInserted -= GridOnColumnsInserted;
            gridControl.CellMouseHover -= OnMouseHoverOverCell;
        }
    }
}
