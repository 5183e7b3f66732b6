/*
 * Extension helpers that lay out and fill a two-column Syncfusion grid, measure it, and read it
 * back. ResetGridLayout must run first. It creates a hidden row 0 and column 0, a header row 1,
 * label column 1 and value column 2, with data starting at row 2. The fill methods write styled
 * values into those fixed positions. AutoSizeColumns or SetColumnWidths then set the control's
 * width from the column widths. FocusEditorCell opens the first value cell for editing, and
 * CollectCellTuples maps cells back to zero-based data rows for export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Syncfusion.Windows.Controls.Grid;
using System.Diagnostics;
using NormeRex.Common;
using Syncfusion.Windows.Controls.Cells;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Controls;

namespace App.Ui
{
    static class GridControlExtensions
    {
        // NOTE: The cell at [0, 0] is invisible.
        public static void ResetGridLayout(this GridControl grid, int rowCount, int columnCount = 2)
        {
            // Covered ranges, columns and rows are all removed first, so a reused grid keeps no
            // merged cells or leftover rows from its previous layout.
            grid.Model.CoveredRanges.Clear();
            grid.Model.RemoveColumns(0, grid.Model.ColumnCount);
            grid.Model.RemoveRows(0, grid.Model.RowCount);
            grid.Model.Options.ColumnSizer = GridControlLengthUnitType.None;
            grid.Model.Options.ExcelLikeCurrentCell = true;
            grid.Model.Options.ExcelLikeSelectionFrame = true;
            grid.Model.Options.ExcelLikeTabNavigation = true;
            grid.Model.Options.EnterKeyBehaviour = default(EnterKeyBehaviour);
            grid.Model.Options.AllowSelection = GridSelectionFlags.Cell | GridSelectionFlags.Keyboard;
            grid.Model.Options.AllowTextSelectionOnReadOnly = true;
            grid.Model.Options.WrapCell = true;
            grid.Model.Options.WrapCellBehavior = default(GridWrapCellBehavior);
            grid.Model.Sizer.AllowAutoCalculateSize = true;

            // For example, rowCount 3 gives RowCount 5: row 0 hidden, row 1 headers, rows 2 to 4
            // data.
            grid.Model.RowCount = 2 + rowCount;  // add header row
            grid.Model.RowHeights.DefaultLineSize = 24;

            // The default columnCount of 2 gives columns 0 (hidden), 1 (labels) and 2 (values).
            grid.Model.ColumnCount = 1 + columnCount; // add header column
            grid.Model.ColumnWidths.DefaultLineSize = 40;

            grid.Model.RowHeights.SetHidden(0, 0, true);      // header row/colum is hidden
            grid.Model.ColumnWidths.SetHidden(0, 0, true);
        }

        public static void SetFirstHeaderText(this GridControl grid, string text, bool applyStyle)
        {
            // The guard needs the header row 1 to exist, so it only works after ResetGridLayout.
            if (grid == null || grid.Model.RowCount < 2) return;
            ApplyHeaderStyle(grid.Model[1, 1], applyStyle, text);
        }

        public static void SetSecondHeaderText(this GridControl grid, string text, bool applyStyle)
        {
            if (grid == null || grid.Model.RowCount < 2) return;
            ApplyHeaderStyle(grid.Model[1, 2], applyStyle, text);
        }

        public static void FillLeftColumnCells(this GridControl grid, IList<ColoredLabel> items, bool applyStyle, bool autoSize = false)
        {
            // If the grid has fewer than items.Count + 2 rows, nothing is written at all; the list
            // is never written in part.
            if (grid == null || items == null ||
                grid.Model.RowCount < items.Count + 2) return;
            // Item i goes to row i + 2, the first data row below the header, in label column 1.
            for (var i = 0; i < items.Count; i++)
                ApplyLeftColumnStyle(grid.Model[i + 2, 1], applyStyle,
                                                   items[i]);
            if (autoSize) AutoSizeColumns(grid);
        }

        public static void FillRightColumnCells(this GridControl grid, IList<NormeRex.Desktop.SeriesTableEditor.RightColumnModel> items, bool autoSize = false)
        {
            if (grid == null || items == null ||
                grid.Model.RowCount < items.Count + 2)
                return;
            for (var index = 0; index < items.Count; index++)
            {
                ApplyRightColumnStyle(
                    grid.Model[2 + index, 2],
                    items[index]);
            }
            // Repaints the cells whose styles were just replaced.
            grid.InvalidateCells();
            if (autoSize) AutoSizeColumns(grid);
        }

        public static void AutoSizeColumns(this GridControl grid)
        {
            if (grid == null) return;

            // Widths are zeroed first, so the fit below measures contents only and does not keep
            // earlier, wider sizes.
            for (var i = 0; i < grid.Model.ColumnCount; i++)
                grid.Model.ColumnWidths[i] = 0;             // set width to zero so that we can compute the proper based on contents
            grid.ColumnWidths[0] = 0;
            grid.RowHeights[0] = 0;

            // resize columns to fit their contents
            var resized = grid.Model.ResizeColumnsToFit(GridRangeInfo.Cols(1, grid.Model.ColumnCount), GridResizeToFitOptions.ResizeCoveredCells, false);

            // Each visible column is given at least 40, the same as the default width set in
            // ResetGridLayout.
            foreach (var column in Enumerable.Range(1, grid.Model.ColumnCount - 1))
                grid.Model.ColumnWidths[column] = Math.Max(40, grid.Model.ColumnWidths[column] * 1.0);

            // Adds 2 per visible column. For example, fitted widths 30 and 120 become 40 and 120,
            // so the control's width is 42 + 122 = 164.
            grid.Width = Enumerable.Range(1, grid.Model.ColumnCount - 1).Sum(column => grid.Model.ColumnWidths[column] + 2);
        }

        public static void SetColumnWidths(this GridControl grid, params double[] widths)
        {
            var totalWidth = (double)2;

            // widths[i] applies to column i + 1, because the hidden column 0 is skipped. Extra
            // widths past the last column are ignored. With ColumnCount 3 and widths (100, 200,
            // 50), only columns 1 and 2 are set, and Width is 2 + 100 + 200 = 302.
            for (var i = 0; i < widths.Length; i++)
            {
                if (i + 1 >= grid.Model.ColumnCount) break;
                grid.Model.ColumnWidths.SetRange(i + 1, i + 1, widths[i]);
                totalWidth += widths[i];
            }

            grid.Width = totalWidth;
        }
        
        public static void ApplyHeaderStyle(GridStyleInfo style, bool applyStyle, string text)
        {
            if (style == null) return;

            // When applyStyle is false, only the text changes and the cell keeps whatever style it
            // already has.
            if (applyStyle)
            {
                style.CellType = "Header";
                style.Enabled = false;
                style.Foreground = Brushes.Black;
                style.Background = Brushes.LightGray;
                style.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                style.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
            style.CellValue = text;
        }

        public static void ApplyLeftColumnStyle(GridStyleInfo style, bool applyStyle, ColoredLabel label)
        {
            if (style == null) return;

            // The cell is not read-only, but IsEditable is false. Its content is shown by the
            // template keyed "LeftColumnCellTemplate", not by a text editor.
            if (applyStyle)
            {
                style.ReadOnly = false;
                style.IsEditable = false;
                style.Enabled = true;
                style.CellType = "DataBoundTemplate";
                style.CellItemTemplateKey = "LeftColumnCellTemplate";
                style.CellEditTemplate = DefaultDataTemplate.Value;
                style.CellEditTemplateKey = "LeftColumnCellTemplate";
            }
            // The whole ColoredLabel object is stored as the value, not only its text.
            // CollectCellTuples and GetLabelColor rely on this to read the text and colour back.
            style.CellValue = label;
        }

        /// <summary>
        /// Special cells in the right column (could be any of a number of types)
        /// </summary>
        public static void ApplyRightColumnStyle(GridStyleInfo style, NormeRex.Desktop.SeriesTableEditor.RightColumnModel model)
        {
            // IsReadonly is checked before IsNumeric. A model that is both read-only and numeric
            // gets the static style and no double value type.
            if (model.IsReadonly)
                ApplyReadOnlyStyle(style, model);
            else if (model.IsNumeric)
                ApplyNumericStyle(style, model);
            else
                ApplyTextStyle(style, model.Value);
        }

        private static void ApplyReadOnlyStyle(GridStyleInfo style, NormeRex.Desktop.SeriesTableEditor.RightColumnModel model)
        {
            if (style == null) return;

            style.CellType = "Static";
            style.ReadOnly = true;
            style.Foreground = model.Foreground;
            style.Background = Brushes.AliceBlue;
            style.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            style.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            style.TextMargins = new CellMarginsInfo(4, 0, 4, 0);
            // Values are formatted with the current culture, the same culture CollectCellTuples
            // uses to turn them back into text.
            style.NumberFormat = CultureInfo.CurrentCulture.NumberFormat;
            style.CellValue = model.Value;
        }

        private static void ApplyTextStyle(GridStyleInfo style, object value)
        {
            // The value is stored unchanged, with no value type set, so the grid handles it as it
            // is.
            ApplyEditableStyle(style);
            style.CellValue = value;
        }

        private static void ApplyNumericStyle(GridStyleInfo style, NormeRex.Desktop.SeriesTableEditor.RightColumnModel model)
        {   // the numeric case
            // The editable base style must come first, because it resets Foreground to black. The
            // model's foreground is applied after it, so it is not overwritten.
            ApplyEditableStyle(style);
            // Declaring double makes the grid treat the cell's value as a number.
            style.CellValueType = typeof(double);
            style.CellValue = model.Value;
            style.Foreground = model.Foreground;
        }
        
        /// <summary>
        /// Shared by the text and numeric cases. It sets every appearance property, so a cell that
        /// was static before loses its AliceBlue background and its own foreground.
        /// </summary>
        private static void ApplyEditableStyle(GridStyleInfo style)
        {
            style.ReadOnly = false;
            style.Foreground = Brushes.Black;
            style.Background = Brushes.White;
            style.Font.FontWeight = FontWeights.Medium;
            style.Font.FontSize = 11;
            style.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            style.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            style.TextWrapping = TextWrapping.NoWrap;
            style.TextMargins = new CellMarginsInfo(4, 0, 4, 0);
            style.NumberFormat = CultureInfo.CurrentCulture.NumberFormat;
            style.ReadOnly = false;
            style.CellType = "TextBox";
        }
    
        /// <summary>
        /// Returns the value editor that is currently used in the cell editing mode in the grid.
        /// </summary>
        public static TextBox GetCellEditorControl(this GridControl grid)
        {
            // When grid is null, this falls back to DefaultCellElements.Value instead of reading
            // the current cell.
            var cell = grid != null ? grid.GetCellUIElements(grid.CurrentCell.CellRowColumnIndex) : DefaultCellElements.Value;
            if (cell != null)
            {
                if (cell.UIElements.Any())
                {
                    // Only the first UI element is checked. The result is null when the cell has
                    // no elements or that element is not a TextBox.
                    return cell.UIElements[0] as TextBox;
                }
            }
            return null;
        }

        public static void FocusEditorCell(this GridControl grid)
        {
            if (grid != null)
            {
                // RowCount above 2 means at least one data row exists. Cell (2, 2) is the first
                // data row in the value column.
                if (grid.Model.RowCount > 2)
                {
                    var moved = grid.CurrentCell.MoveTo(2, 2);
                    var activated = grid.CurrentCell.Activate(2, 2);
                    var editing = grid.CurrentCell.BeginEdit(true);
                    // The editor can only be found after BeginEdit has created it for the current
                    // cell.
                    var editor = GetCellEditorControl(grid);

                    if (editor != null)
                    {
                        Action focusAndSelectText = () =>
                                                                        {
                                                                            var focused =
                                                                                editor.Focus();
                                                                            var keyboardFocused =
                                                                                Keyboard.Focus(editor);
                                                                            // The caret is reset to the start first. For empty
                                                                            // text that is all the user sees; otherwise
                                                                            // everything is selected, so typing replaces the
                                                                            // value.
                                                                            editor.Select(0, 0);
                                                                            if (editor.Text.Length > 0)
                                                                                editor.SelectAll();
                                                                        };
                        // Focus is set through the dispatcher at Input priority. It then runs
                        // after higher-priority work already queued, such as layout and rendering,
                        // and not inside the grid's own edit start.
                        var operation = grid.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, focusAndSelectText);
                    }
                }
            }
        }

        public static void CollectCellTuples(Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>> rows, GridStyleInfo style, RowColumnIndex cellIndex)
        {
            // Data rows are keyed from 0. For example, cell (4, 2) becomes key 2, and its entry
            // goes to list index 1.
            var row = cellIndex.RowIndex - 2;   // offset 2 for header rows/cols, which is where tables start
            var column = cellIndex.ColumnIndex;
            // The header row, the hidden row and column 0 are skipped.
            if (row < 0 || column < 1) return;   // offset 1 for header column

            var value = style.CellValue;

            if (!rows.ContainsKey(row))
                rows[row] = new List<Tuple<string, bool, System.Drawing.Color>>();
            var cells = rows[row];
            while (cells.Count < column) cells.Add(Tuple.Create("", false, default(System.Drawing.Color)));

            switch (column)
            {
                // Label cells give their text from a string or a ColoredLabel, and "" for null.
                // The flag here is !IsEditable, while the value columns use ReadOnly.
                case 1:
                    var color = GetLabelColor(value);
                    cells[column - 1] = Tuple.Create(
                        value is string
                            ? (string)value
                            : value == null
                                ? ""
                                : (value as ColoredLabel).Text,
                        !style.IsEditable,
                        color);
                    break;
                case 2:
                    // Display raw values as cell contents
                    Trace.WriteLine($"{cellIndex}: {value}");
                    cells[column - 1] = Tuple.Create(
                        Convert.ToString(value, CultureInfo.CurrentCulture),
                        style.ReadOnly,
                        System.Drawing.Color.White);
                    break;
                default:
                    Trace.WriteLine($"{cellIndex}: {value}");
                    cells[column - 1] = Tuple.Create(
                        Convert.ToString(value, CultureInfo.CurrentCulture),
                        style.ReadOnly,
                        System.Drawing.Color.White);
                    break;
            }
        }

        private static System.Drawing.Color GetLabelColor(object value)
        {
            // Plain string labels always map to white.
            if (value is string) return System.Drawing.Color.White;

            try
            {
                // Only a ColoredLabel whose Color is a SolidColorBrush gives a real colour. Null
                // values and other brushes give 0 for every component, which is transparent black
                // rather than white.
                var color = ((value as ColoredLabel)?.Color as SolidColorBrush)?.Color ?? default(Color?);
                return System.Drawing.Color.FromArgb(color?.A ?? default(byte),
                                                     color?.R ?? default(byte),
                                                     color?.G ?? default(byte),
                                                     color?.B ?? default(byte));
            }
            catch (Exception)
            {
                // Any exception while reading the colour falls back to white.
                return System.Drawing.Color.White;
            }
        }
    }
}
