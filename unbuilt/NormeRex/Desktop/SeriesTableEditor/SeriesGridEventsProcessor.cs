/*
 * Forwards events from a Syncfusion GridControl to delegates the caller registers, so the table
 * editor can react to cell, row and key activity without handling grid events itself. Callers set
 * delegates through the Set methods and then call Subscribe to attach to one grid. Subscribe
 * detaches from any previously attached grid first, and Unsubscribe detaches and clears the
 * reference. Delegates are called with null-conditional invocation, so an unset one is skipped.
 * Grid row indexes are turned into data row numbers by subtracting 2, and column 2 is the cell
 * read when editing completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Ui;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;

namespace NormeRex.Desktop.SeriesTableEditor
{
    public class SeriesGridEventsProcessor
    {
        /// <summary>
        /// The attached grid, which is null before Subscribe and after Unsubscribe. The private
        /// event handlers dereference it without checking, so they rely on being detached whenever
        /// it is cleared.
        /// </summary>
        private GridControl _grid;

        /// <summary>
        /// Each delegate stays null until its setter is called, and a null delegate makes its event
        /// a no-op.
        /// </summary>
        private Action<GridStyleInfo, int> _currentCellEdtingCompleteHandler = null;
        private Action _clipboardValidationHandler = null;
        private Action<int> _selectedRowChangedHandler = null;
        private Action<RowColumnIndex, string> _currentCellTextChangedHandler = null;
        private Action<RowColumnIndex, GridStyleInfo> _commitCellInfoHandler = null;
        private Action<RowColumnIndex, GridStyleInfo> _queryCellInfoHandler = null;
        private Action<GridControl> _cellActivatedHandler = null;
        private Action<GridCellKeyEventArgs> _customCellKeyDownHandler = null;


        public SeriesGridEventsProcessor() { }

        public GridControl CurrentGrid => _grid;

        public void SetSelectedRowChangedHandler(Action<int> selectedRowChangedHandler)
        {
            _selectedRowChangedHandler = selectedRowChangedHandler;
        }

        public void SetClipboarsValidationHandler(Action clipboardValidationHandler)
        {
            _clipboardValidationHandler = clipboardValidationHandler;
        }

        public void SetCurrentCellTextChangedHandler(Action<RowColumnIndex, string> currentCellTextChangedHandler)
        {
            _currentCellTextChangedHandler = currentCellTextChangedHandler;
        }

        public void SetCurrentCellEditingCompleteHandler(Action<GridStyleInfo, int> currentCellEdtingCompleteHandler)
        {
            _currentCellEdtingCompleteHandler = currentCellEdtingCompleteHandler;
        }

        public void SetCommitCellInfoHandler(Action<RowColumnIndex, GridStyleInfo> commitCellInfoHandler)
        {
            _commitCellInfoHandler = commitCellInfoHandler;
        }

        public void SetQueryCellInfoHandler(Action<RowColumnIndex, GridStyleInfo> queryCellInfoHandler)
        {
            _queryCellInfoHandler = queryCellInfoHandler;
        }

        public void SetCellActivatedHandler(Action<GridControl> cellActivatedHandler)
        {
            _cellActivatedHandler = cellActivatedHandler;
        }

        public void SetCustomCellKeyDownHandler(Action<GridCellKeyEventArgs> customCellKeyDownHandler)
        {
            _customCellKeyDownHandler = customCellKeyDownHandler;
        }

        /// <summary>
        /// Invalidates every cell and asks the model to redraw, so the grid queries cell info
        /// again. Removing QueryCellInfoHandler before adding it keeps it attached exactly once,
        /// even when it is already subscribed. Nothing happens when no grid is attached.
        /// </summary>
        public void RequestQueryCellInfo()
        {
            if (_grid != null)
            {
                _grid.InvalidateCells();
                _grid.QueryCellInfo -= QueryCellInfoHandler;
                _grid.QueryCellInfo += QueryCellInfoHandler;
                _grid.Model.InvalidateVisual();
            }
        }

        /// <summary>
        /// A null argument is ignored and leaves the current grid attached. Re-subscribing, even to
        /// the same grid, detaches first, so no handler is ever attached twice.
        /// </summary>
        public void Subscribe(GridControl grid)
        {
            if (grid == null)
            {
                return;
            }

            if (_grid != null)
            {
                Unsubscribe();
            }

            _grid = grid;

            _grid.CurrentCellChanged += CurrentCellChangedHandler;
            _grid.CellMouseUp += CellMouseUpHandler;
            // SelectionChanged uses the mouse-up handler, so a change of selection also reports
            // the selected row.
            _grid.SelectionChanged += CellMouseUpHandler;
            _grid.CurrentCellEditingComplete += CurrentCellEditingCompleteHandler;

            _grid.LostKeyboardFocus += LostKeyboardFocusHandler;
            _grid.CurrentCellPreviewKeyDown += CurrentCellPreviewKeyDownHandler;
            _grid.QueryCellInfo += QueryCellInfoHandler;
            _grid.CommitCellInfo += CommitCellInfoHandler;
            _grid.CurrentCellActivated += CurrentCellActivatedHandler;
        }

        private void CurrentCellActivatedHandler(object sender, Syncfusion.Windows.ComponentModel.SyncfusionRoutedEventArgs e)
        {
            // Passes the attached grid rather than the event sender.
            _cellActivatedHandler?.Invoke(_grid);
        }

        public void Unsubscribe()
        {
            if (_grid == null)
            {
                return;
            }

            _grid.CurrentCellChanged -= CurrentCellChangedHandler;
            _grid.CellMouseUp -= CellMouseUpHandler;
            _grid.SelectionChanged -= CellMouseUpHandler;
            _grid.CurrentCellEditingComplete -= CurrentCellEditingCompleteHandler;

            _grid.LostKeyboardFocus -= LostKeyboardFocusHandler;
            _grid.CurrentCellPreviewKeyDown -= CurrentCellPreviewKeyDownHandler;
            _grid.QueryCellInfo -= QueryCellInfoHandler;
            _grid.CommitCellInfo -= CommitCellInfoHandler;
            _grid.CurrentCellActivated -= CurrentCellActivatedHandler;

            _grid = null;
        }

        private void QueryCellInfoHandler(object sender, GridQueryCellInfoEventArgs e)
        {
            _queryCellInfoHandler?.Invoke(e.Cell, e.Style);
        }

        private void CommitCellInfoHandler(object sender, GridCommitCellInfoEventArgs e)
        {
            _commitCellInfoHandler?.Invoke(e.Cell, e.Style);
        }

        private void CurrentCellChangedHandler(object sender, Syncfusion.Windows.ComponentModel.SyncfusionRoutedEventArgs e)
        {
            // Reuses the mouse-up logic so moving the current cell by keyboard also reports the
            // selected row, then redraws the new current cell.
            CellMouseUpHandler(sender, e);
            _grid.InvalidateCell(_grid.CurrentCell.CellRowColumnIndex);
            TextBox texBox = GridControlExtensions.GetCellEditorControl(_grid);
            // Text is reported only when the grid currently has a TextBox editor.
            if (texBox != null)
            {
                _currentCellTextChangedHandler?.Invoke(_grid.CurrentCell.CellRowColumnIndex, texBox.Text);
            }
        }

        private void CellMouseUpHandler(object sender, RoutedEventArgs e)
        {
            _clipboardValidationHandler?.Invoke();
            int rowIndex = _grid.CurrentCell.RowIndex;            
            // Grid row 2 maps to data row 0, and rows 0 and 1 map to -1. For example, row 5 gives
            // 3 and row 1 gives -1.
            int row = rowIndex > 1 ? rowIndex - 2 : -1;
            _selectedRowChangedHandler?.Invoke(row);
        }

        private void CurrentCellEditingCompleteHandler(object sender, Syncfusion.Windows.ComponentModel.SyncfusionRoutedEventArgs e)
        {
            int rowIndex = _grid.CurrentCell.RowIndex;
            // Always reads column 2 of the current row, whichever column was edited.
            GridStyleInfo styleInfo = _grid.Model[rowIndex, 2];
            // Unlike the mouse-up mapping this is not clamped, so row 1 gives -1 and row 0 gives
            // -2.
            int qNum = rowIndex - 2;
            _currentCellEdtingCompleteHandler?.Invoke(styleInfo, qNum);
            // Clipboard validation runs after the editing-complete delegate.
            _clipboardValidationHandler?.Invoke();
        }

        /// <summary>
        /// When focus leaves the grid during a modified edit, the change is confirmed and the
        /// current cell moves on, so the edit is not left open.
        /// </summary>
        private void LostKeyboardFocusHandler(object sender, RoutedEventArgs e)
        {
            if (_grid.CurrentCell.IsEditing)
            {
                if (_grid.CurrentCell.IsModified)
                {
                    bool updated = _grid.CurrentCell.ConfirmChanges();

                    // Steps down one row, or wraps to row 2 from the last row. For example, with
                    // RowCount 10, row 4 gives 5 and row 9 gives 2.
                    int row = _grid.CurrentCell.RowIndex < _grid.Model.RowCount - 1 ? _grid.CurrentCell.RowIndex + 1 : 2;
                    int col = _grid.CurrentCell.ColumnIndex;
                    // Lets the grid move row and col to the next enabled cell, searching down and
                    // then right, before moving there.
                    bool validated = _grid.CurrentCell.QueryNextEnabledCell(GridDirectionType.DownThenRight, ref row, ref col);
                    bool moved = _grid.CurrentCell.MoveTo(row, col);
                }
            }
        }

        private void CurrentCellPreviewKeyDownHandler(object sender, GridCellKeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return on the last row in column 2 moves left and then right. This leaves and
                // re-enters the cell, ending at the same position.
                if (_grid.CurrentCell.RowIndex >= _grid.Model.RowCount - 1)
                {
                    if (_grid.CurrentCell.ColumnIndex == 2)
                    {
                        _grid.CurrentCell.MoveLeft(1);
                        _grid.CurrentCell.MoveRight(1);                        
                    }
                }               
            }
            // The custom delegate gets every key, including Return, after the handling above.
            _customCellKeyDownHandler?.Invoke(e);
        }

    }
}
