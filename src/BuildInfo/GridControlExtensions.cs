/*
 * Sets up a Syncfusion GridControl as a header row above data rows, with a left label column and a
 * right value column, then fills, sizes, edits and reads back its cells. InitializeGrid has to run
 * first: it hides row 0 and column 0, so row 1 holds the header cells, data item i sits in grid
 * row i + 2, column 1 holds labels and column 2 holds values. The fill methods check RowCount
 * against the item count before writing, and can finish by auto-sizing, which also sets the
 * control's Width. BeginEditDataRow moves the current cell and focuses its editor TextBox.
 * CollectCellText and GetCurrentDataRow map grid rows back to zero-based data rows with the same
 * offset of 2.
 */
using NormeRex.Desktop.Controls;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Color = System.Drawing.Color;

namespace BuildInfo
{
    internal static class GridControlExtensions
    {
        /// <summary>
        /// Rebuilds the grid from nothing: covered ranges, columns and rows are removed before the
        /// options and new counts are applied, so no earlier cell content survives.
        /// </summary>
        public static void InitializeGrid(this GridControl grid, int numRows, int numColumns = 2)
        {

            // clear the grid
            grid.Model.CoveredRanges.Clear();
            grid.Model.RemoveColumns(0, grid.Model.ColumnCount);
            grid.Model.RemoveRows(0, grid.Model.RowCount);

            grid.Model.Options.ColumnSizer = GridControlLengthUnitType.None;
            grid.Model.Options.ExcelLikeCurrentCell = true;
            grid.Model.Options.ExcelLikeSelectionFrame = true;
            grid.Model.Options.ExcelLikeTabNavigation = true;
            grid.Model.Options.EnterKeyBehaviour = EnterKeyBehaviour.Edit;
            grid.Model.Options.AllowSelection = GridSelectionFlags.Cell | GridSelectionFlags.Keyboard;
            grid.Model.Options.AllowTextSelectionOnReadOnly = true;
            grid.Model.Options.WrapCell = true;
            grid.Model.Options.WrapCellBehavior = GridWrapCellBehavior.WrapBothDirection;

            grid.Model.Sizer.AllowAutoCalculateSize = true;

            // One hidden row plus one header row come before the data; numRows 3 and numColumns 2
            // give 5 rows and 3 columns, with data in rows 2 to 4.
            grid.Model.RowCount = 2 + numRows;
            grid.Model.RowHeights.DefaultLineSize = 24;
            grid.Model.ColumnCount = 1 + numColumns;
            grid.Model.ColumnWidths.DefaultLineSize = 40;

            // hide the grid header
            grid.Model.RowHeights.SetHidden(0, 0, true);
            grid.Model.ColumnWidths.SetHidden(0, 0, true);

        }

        public static void SetFirstHeaderCell(this GridControl grid, string headerName, bool isTrialTable)
        {
            // The RowCount check makes sure row 1, the header row, exists before its cell is
            // indexed.
            if (grid is not null && grid.Model.RowCount >= 2)
                ApplyHeaderStyle(grid.Model[1, 1], isTrialTable, headerName);
        }

        public static void SetSecondHeaderCell(this GridControl grid, string headerName, bool isTrialTable)
        {
            if (grid is not null && grid.Model.RowCount >= 2)
                ApplyHeaderStyle(grid.Model[1, 2], isTrialTable, headerName);
        }


        /// <summary>
        /// Writes nothing at all if there are more labels than data rows; 3 labels need RowCount of
        /// at least 5. Label i goes to row i + 2, column 1.
        /// </summary>
        public static void FillLeftColumn(this GridControl grid, IList<StatusLabel> data, bool isTrialTable, bool drawAutoWidth = false)
        {
            if (grid is null || data is null || grid.Model.RowCount < data.Count + 2)
                return;

            for (int i = 0; i < data.Count; i++)
            {
                ApplyLeftColumnStyle(grid.Model[i + 2, 1], isTrialTable, data[i]);
            }

            if (drawAutoWidth)
                grid.AutoSizeColumns();
        }


        public static void FillRightColumns(this GridControl grid, IList<RightColumnModel> data, bool drawAutoWidth = false)
        {
            if (grid is null || data is null || grid.Model.RowCount < data.Count + 2)
                return;

            for (int i = 0; i < data.Count; i++)
            {
                ApplyRightColumnStyle(grid.Model[2 + i, 2], data[i]);
            }

            // Repaints the cells so the new styles and values show at once.
            grid.InvalidateCells();

            if (drawAutoWidth)
                grid.AutoSizeColumns();
        }

        /// <summary>
        /// Sets every width to 0, fits columns from 1 to their content without shrinking, then
        /// raises each data column to at least 40. The grid width is each width plus 2; fitted
        /// widths 60 and 30 become 60 and 40, giving a Width of 62 + 42 = 104.
        /// </summary>
        public static void AutoSizeColumns(this GridControl grid)
        {
            if (grid is null)
                return;

            for (int index = 0; index < grid.Model.ColumnCount; ++index)
                grid.Model.ColumnWidths[index] = 0;

            grid.ColumnWidths[0] = 0;


            grid.RowHeights[0] = 0;

            // The range starts at column 1, so the hidden column 0 keeps its zero width.
            var success = grid.Model.ResizeColumnsToFit(GridRangeInfo.Cols(1, grid.Model.ColumnCount), GridResizeToFitOptions.NoShrinkSize, false);

            foreach (var index in Enumerable.Range(1, grid.Model.ColumnCount - 1))
            {
                grid.Model.ColumnWidths[index] = System.Math.Max(40, grid.Model.ColumnWidths[index] * 1);
            }
            grid.Width = Enumerable.Range(1, grid.Model.ColumnCount - 1).Sum(column => grid.Model.ColumnWidths[column] + 2);
        }


        /// <summary>
        /// Width i goes to column i + 1, and widths beyond the last column are ignored. With 3
        /// columns and widths 100, 50 and 70, columns 1 and 2 get 100 and 50, and Width is 2 + 150
        /// = 152.
        /// </summary>
        public static void SetColumnWidths(this GridControl grid, params double[] widths)
        {
            var totalWidth = 2.0;
            for (var c = 0; c < widths.Length; c++)
            {
                var currentColumn = c + 1;
                if (currentColumn >= grid.Model.ColumnCount)
                    break;

                grid.Model.ColumnWidths.SetRange(currentColumn, currentColumn, widths[c]);

                totalWidth += widths[c];
            }
            grid.Width = totalWidth;
        }


        /// <summary>
        /// Only trial tables get the disabled grey header look. The text is written in every case.
        /// </summary>
        public static void ApplyHeaderStyle(GridStyleInfo cell, bool isTrialTable, string cellContent)
        {
            if (cell is null)
                return;

            if (isTrialTable)
            {
                cell.CellType = "Header";
                cell.Enabled = false;
                cell.Foreground = Brushes.Black;
                cell.Background = Brushes.LightGray;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.HorizontalAlignment = HorizontalAlignment.Center;
            }

            cell.CellValue = cellContent;
        }

        /// <summary>
        /// In a trial table the cell shows the StatusLabel through the resource key
        /// "LeftColumnCellTemplate" for both display and editing; it stays enabled but is not
        /// editable. The cell value is the StatusLabel object itself, not its text.
        /// </summary>
        public static void ApplyLeftColumnStyle(GridStyleInfo cell, bool isTrialTable, StatusLabel cellContent)
        {
            if (cell is null)
                return;

            if (isTrialTable)
            {
                cell.ReadOnly = false;
                cell.IsEditable = false;
                cell.Enabled = true;
                cell.CellType = GridCellTypeName.DataBoundTemplate;
                cell.CellItemTemplateKey = "LeftColumnCellTemplate";
                cell.CellEditTemplate = null;
                cell.CellEditTemplateKey = "LeftColumnCellTemplate";
            }

            cell.CellValue = cellContent;
        }

        /// <summary>
        /// IsReadonly is checked first, so a read-only item stays static even when IsNumeric is
        /// also set.
        /// </summary>
        public static void ApplyRightColumnStyle(GridStyleInfo cell, RightColumnModel cellContent)
        {
            if (cellContent.IsReadonly)
            {
                // readonly cells
                SetRightReadonlyCell(cell, cellContent);
            }
            else
            if (cellContent.IsNumeric)
            {
                SetRightEditableNumericCell(cell, cellContent);
            }
            else
            {
                // The text path passes only Value, so the foreground stays the black set by the
                // common properties.
                SetRightEditableTextCell(cell, cellContent.Value);
            }
        }

        /// <summary>
        /// Read-only values show as static, right-aligned text on AliceBlue, formatted with the
        /// current culture's number format.
        /// </summary>
        private static void SetRightReadonlyCell(GridStyleInfo cell, RightColumnModel cellContent)
        {
            if (cell is null)
                return;
            cell.CellType = GridCellTypeName.Static;
            cell.ReadOnly = true;
            cell.Foreground = cellContent.Foreground;
            cell.Background = Brushes.AliceBlue;
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.HorizontalAlignment = HorizontalAlignment.Right;
            cell.TextMargins = new CellMarginsInfo(4, 0, 4, 0);
            cell.NumberFormat = CultureInfo.CurrentCulture.NumberFormat;
            cell.CellValue = cellContent.Value;
        }

        private static void SetRightEditableTextCell(GridStyleInfo cell, object cellContent)
        {
            SetRightCellCommonProperties(cell);
            cell.CellValue = cellContent;
        }

        /// <summary>
        /// Foreground is assigned after the common properties, so the item's colour replaces their
        /// black; swapping the order would lose it. CellValueType double makes the cell treat its
        /// value as a number.
        /// </summary>
        private static void SetRightEditableNumericCell(GridStyleInfo cell, RightColumnModel cellContent)
        {
            SetRightCellCommonProperties(cell);
            cell.CellValueType = typeof(double);
            cell.CellValue = cellContent.Value;
            cell.Foreground = cellContent.Foreground;
        }

        /// <summary>
        /// Shared setup for editable right cells: a TextBox cell, black medium 11-point text,
        /// right-aligned, without wrapping.
        /// </summary>
        private static void SetRightCellCommonProperties(GridStyleInfo cell)
        {
            cell.ReadOnly = false;
            cell.Foreground = Brushes.Black;
            cell.Background = Brushes.White;
            cell.Font.FontWeight = FontWeights.Medium;
            cell.Font.FontSize = 11;
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.HorizontalAlignment = HorizontalAlignment.Right;
            cell.TextWrapping = TextWrapping.NoWrap;
            cell.TextMargins = new CellMarginsInfo(4, 0, 4, 0);
            cell.NumberFormat = CultureInfo.CurrentCulture.NumberFormat;
            cell.ReadOnly = false;
            cell.CellType = GridCellTypeName.TextBox;
        }

        /// <summary>
        /// Returns the first UI element of the current cell as a TextBox. It returns null when the
        /// grid is null, the cell has no elements, or the element is not a TextBox.
        /// </summary>
        public static TextBox GetCellEditorControl(this GridControl grid)
        {
            var CellUIElements = grid?.GetCellUIElements(grid.CurrentCell.CellRowColumnIndex);
            return CellUIElements is not null && CellUIElements.UIElements.Any() ? CellUIElements.UIElements[0] as TextBox : null;
        }

        public static void BeginEditFirstDataRow(this GridControl grid)
        {
            // BeginEditDataRow counts data rows from 1, so 1 means grid row 2. GetCurrentDataRow,
            // by contrast, counts from 0.
            grid.BeginEditDataRow(1);
        }

        public static void BeginEditDataRow(this GridControl grid, int row)
        {
            var currentRow = row + 1;
            // With RowCount 5, rows 1 to 3 are accepted, which are grid rows 2 to 4.
            if (grid is null || grid.Model.RowCount <= currentRow)
                return;

            // The order matters: move, activate, then begin editing, so the editor TextBox exists
            // before it is looked up.
            var moveSucceded = grid.CurrentCell.MoveTo(currentRow, 2);
            var activationSucceded = grid.CurrentCell.Activate(currentRow, 2);
            var editingSucceeded = grid.CurrentCell.BeginEdit(true);

            var editBox = grid.GetCellEditorControl();
            if (editBox == null) return;

            // Focusing is queued on the dispatcher at Input priority, so it runs after this call
            // returns. Any text in the editor is then fully selected; an empty editor just gets
            // its caret at the start.
            grid.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                var focusSucceded = editBox.Focus();
                var focus = Keyboard.Focus(editBox);
                editBox.Select(0, 0);
                if (editBox.Text.Length > 0)
                    editBox.SelectAll();
            }));
        }

        /// <summary>
        /// Update dictionary of rows.
        /// Format of a Row: text, readonly/editable(true/false), forecolor
        /// The column is used as array index (column 1 and column 2 are the first and second entries of the list)
        /// </summary>
        public static void CollectCellText(Dictionary<int, List<Tuple<string, bool, Color>>> rows,
            GridStyleInfo syncfusionStyle, RowColumnIndex cellInfo)
        {
            // Grid row 2 becomes key 0. The header rows and the hidden column 0 are skipped.
            var row = cellInfo.RowIndex - 2;
            var column = cellInfo.ColumnIndex;
            if (row < 0 || column < 1)
                return;

            var v = syncfusionStyle.CellValue;

            if (!rows.ContainsKey(row))
                rows[row] = new List<Tuple<string, bool, Color>>();
            var r = rows[row];

            // Pads the row list so that index column - 1 exists; column 2 on an empty list adds
            // two empty entries.
            while (r.Count < column)
                r.Add(Tuple.Create(string.Empty, false, Color.Empty));

            switch (column)
            {
                case 1: // left
                {
                    // For labels the flag comes from IsEditable, while right cells use ReadOnly.
                    var color = GetForeColor(v);
                    // A cell value that is neither a string nor a StatusLabel makes this cast
                    // throw; a null value gives an empty text.
                    r[column - 1] = Tuple.Create(v is null ? string.Empty : v as string != null ? (string)v : ((StatusLabel)v).Text, !syncfusionStyle.IsEditable, color);
                }
                    break;

                case 2: // right
                    Trace.WriteLine($"{cellInfo}: {v}");
                    // Right values are turned into text with the current culture and always carry
                    // White as their colour.
                    r[column - 1] = new Tuple<string, bool, Color>(Convert.ToString(v, CultureInfo.CurrentCulture), syncfusionStyle.ReadOnly, Color.White);
                    break;

                // Columns past 2 are stored in the same way as the right column.
                default:
                    Trace.WriteLine($"{cellInfo}: {v}");
                    r[column - 1] = new Tuple<string, bool, Color>(Convert.ToString(v, CultureInfo.CurrentCulture), syncfusionStyle.ReadOnly, Color.White);
                    break;
            }
        }

        private static Color GetForeColor(object v)
        {
            // Plain-string labels are reported as white; a null value, like a StatusLabel whose colour
            // is not a SolidColorBrush, gives transparent black.
            if (v as string != null)
                return Color.White;

            // A value that is neither a string nor a StatusLabel fails the cast, and the catch
            // reports White.
            try
            {
                var brush = ((StatusLabel)v)?.Color as SolidColorBrush;
                var c = brush?.Color;
                return Color.FromArgb(c?.A ?? 0, c?.R ?? 0, c?.G ?? 0, c?.B ?? 0);
            }
            catch (System.Exception)
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Maps the current grid row to a zero-based data row: rows 0 and 1 give -1, and row 4
        /// gives 2.
        /// </summary>
        public static int GetCurrentDataRow(this GridControl grid)
        {
            var currentRow = grid.CurrentCell.RowIndex;
            return currentRow <= 1 ? -1 : currentRow - 2;
        }
    }
}
