/*
 * Attaches to one Syncfusion GridControl at a time and passes its grid events on to callbacks set
 * through the Set methods. Each callback is null-checked when its event fires, so callbacks can be
 * set before or after Subscribe, and any left unset are skipped. Subscribe detaches from the
 * previous grid first, and Unsubscribe removes the same handlers and clears the grid. Some
 * handlers also act on the grid itself: after an edit on lost focus they move the current cell
 * down, and they nudge the cell when Enter is pressed on the last row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BuildInfo;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;

namespace NormeRex.Desktop.Controls
{
	public class SeriesGridEventsProcessor
	{
		public SeriesGridEventsProcessor()
		{
		}

		/// <summary>
		/// These are read each time an event fires, so replacing one takes effect on the next
		/// event.
		/// </summary>
		private Action<RowColumnIndex, GridStyleInfo> queryCellInfoHandler;
		private Action<RowColumnIndex, GridStyleInfo> commitCellInfoHandler;
		private Action selectedRowChangedHandler;
		private Action clipboardValidationHandler;
		private Action<GridControl> cellActivatedHandler;
		private Action<RowColumnIndex, string> currentCellTextChangedHandler;
		private Action<GridStyleInfo, int> currentCellEdtingCompleteHandler;
		private Action<GridCellKeyEventArgs> customCellKeyDownHandler;
		/// <summary>
		/// Non-null only between Subscribe and Unsubscribe. The private handlers use it without
		/// null checks because they are attached to this grid alone.
		/// </summary>
		private GridControl currentGrid;

		public GridControl CurrentGrid => currentGrid;

		public void SetSelectedRowChangedHandler(Action selectedRowChangedHandler)
		{
			this.selectedRowChangedHandler = selectedRowChangedHandler;
		}

		public void SetClipboarsValidationHandler(Action clipboardValidationHandler)
		{
			this.clipboardValidationHandler = clipboardValidationHandler;
		}

		public void SetCurrentCellTextChangedHandler(Action<RowColumnIndex, string> currentCellTextChangedHandler)
		{
			this.currentCellTextChangedHandler = currentCellTextChangedHandler;
		}

		public void SetCurrentCellEditingCompleteHandler(Action<GridStyleInfo, int> currentCellEdtingCompleteHandler)
		{
			this.currentCellEdtingCompleteHandler = currentCellEdtingCompleteHandler;
		}

		public void SetCommitCellInfoHandler(Action<RowColumnIndex, GridStyleInfo> commitCellInfoHandler)
		{
			this.commitCellInfoHandler = commitCellInfoHandler;
		}

		public void SetQueryCellInfoHandler(Action<RowColumnIndex, GridStyleInfo> queryCellInfoHandler)
		{
			this.queryCellInfoHandler = queryCellInfoHandler;
		}

		public void SetCellActivatedHandler(Action<GridControl> cellActivatedHandler)
		{
			this.cellActivatedHandler = cellActivatedHandler;
		}

		public void SetCustomCellKeyDownHandler(Action<GridCellKeyEventArgs> customCellKeyDownHandler)
		{
			this.customCellKeyDownHandler = customCellKeyDownHandler;
		}

		/// <summary>
		/// Removing and then re-adding the QueryCellInfo handler leaves exactly one copy attached,
		/// since removing a delegate that is not attached does nothing. The model is then redrawn.
		/// Does nothing when no grid is attached.
		/// </summary>
		public void RequestQueryCellInfo()
		{
			if (currentGrid != null)
			{
				currentGrid.InvalidateCells();
				currentGrid.QueryCellInfo -= GridControl_QueryCellInfo;
				currentGrid.QueryCellInfo += GridControl_QueryCellInfo;
				currentGrid.Model.InvalidateVisual();
			}
		}

		/// <summary>
		/// A null grid is ignored and the current subscription stays. Subscribing again, even to
		/// the same grid, detaches first, so handlers are never attached twice.
		/// </summary>
		public void Subscribe(GridControl grid)
		{
			if (grid == null)
			{
				return;
			}

			if (currentGrid != null)
			{
				Unsubscribe();
			}

			currentGrid = grid;
			currentGrid.CurrentCellChanged += SeriesCoords_CurrentCellChanged;
			currentGrid.CellMouseUp += Grid_CellMouseUp;
			// SelectionChanged uses the mouse-up handler, so both selection changes and clicks run
			// clipboard validation and the row-changed callback.
			currentGrid.SelectionChanged += Grid_CellMouseUp;
			currentGrid.CurrentCellEditingComplete += GridControl_CurrentCellEditingComplete;
			currentGrid.LostKeyboardFocus += GridControl_LostKeyboardFocus;
			currentGrid.CurrentCellPreviewKeyDown += CurrentGrid_CurrentCellPreviewKeyDown;
			currentGrid.QueryCellInfo += GridControl_QueryCellInfo;
			currentGrid.CommitCellInfo += GridControl_CommitCellInfo;
			currentGrid.CurrentCellActivated += CurrentGrid_CurrentCellActivated;
		}

		private void CurrentGrid_CurrentCellActivated(object sender, SyncfusionRoutedEventArgs e)
		{
			cellActivatedHandler?.Invoke(currentGrid);
			selectedRowChangedHandler?.Invoke();
		}

		/// <summary>
		/// Every += in Subscribe needs a matching -= here. A missing one would let the old grid's
		/// events reach this processor after currentGrid is set to null.
		/// </summary>
		public void Unsubscribe()
		{
			if (currentGrid == null)
			{
				return;
			}

			currentGrid.CurrentCellChanged -= SeriesCoords_CurrentCellChanged;
			currentGrid.CellMouseUp -= Grid_CellMouseUp;
			currentGrid.SelectionChanged -= Grid_CellMouseUp;
			currentGrid.CurrentCellEditingComplete -= GridControl_CurrentCellEditingComplete;
			currentGrid.LostKeyboardFocus -= GridControl_LostKeyboardFocus;
			currentGrid.CurrentCellPreviewKeyDown -= CurrentGrid_CurrentCellPreviewKeyDown;
			currentGrid.QueryCellInfo -= GridControl_QueryCellInfo;
			currentGrid.CommitCellInfo -= GridControl_CommitCellInfo;
			currentGrid.CurrentCellActivated -= CurrentGrid_CurrentCellActivated;
			currentGrid = null;
		}

		private void GridControl_QueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
		{
			queryCellInfoHandler?.Invoke(e.Cell, e.Style);
		}

		private void GridControl_CommitCellInfo(object sender, GridCommitCellInfoEventArgs e)
		{
			commitCellInfoHandler?.Invoke(e.Cell, e.Style);
		}

		/// <summary>
		/// Runs the mouse-up callbacks, redraws the new current cell and, when an editor control
		/// exists, reports its text for that cell.
		/// </summary>
		private void SeriesCoords_CurrentCellChanged(object sender, SyncfusionRoutedEventArgs e)
		{
			Grid_CellMouseUp(sender, e);
			currentGrid.InvalidateCell(currentGrid.CurrentCell.CellRowColumnIndex);

			var currentEditor = currentGrid.GetCellEditorControl();

			if (currentEditor != null)
			{
				currentCellTextChangedHandler?.Invoke(currentGrid.CurrentCell.CellRowColumnIndex, currentEditor.Text);
			}
		}

		private void Grid_CellMouseUp(object sender, RoutedEventArgs e)
		{
			clipboardValidationHandler?.Invoke();
			selectedRowChangedHandler?.Invoke();
		}

		/// <summary>
		/// Reads the style of column 2 in the edited row, whichever column was edited. The sample
		/// index is the row minus 2, so row 2 gives sample 0 and row 5 gives sample 3. Clipboard
		/// validation runs after the editing callback.
		/// </summary>
		private void GridControl_CurrentCellEditingComplete(object sender, SyncfusionRoutedEventArgs e)
		{
			int row = currentGrid.CurrentCell.RowIndex;
			var style = currentGrid.Model[row, 2];
			int sampleIndex = row - 2;
			currentCellEdtingCompleteHandler?.Invoke(style, sampleIndex);
			clipboardValidationHandler?.Invoke();
		}

		/// <summary>
		/// A modified edit is confirmed when focus is lost, and the cell moves down. The target row
		/// is row + 1 unless the cell is already on the last row (RowCount - 1), in which case it
		/// wraps to row 2. For example, with RowCount 10, row 4 goes to 5 and row 9 goes to 2.
		/// QueryNextEnabledCell can then move the target further down to an enabled cell.
		/// </summary>
		private void GridControl_LostKeyboardFocus(object sender, RoutedEventArgs e)
		{
			if (currentGrid.CurrentCell.IsEditing)
			{
				if (currentGrid.CurrentCell.IsModified)
				{
					var ok = currentGrid.CurrentCell.ConfirmChanges();
					var rowIndex = currentGrid.CurrentCell.RowIndex < currentGrid.Model.RowCount - 1 ? currentGrid.CurrentCell.RowIndex + 1 : 2;
					var colIndex = currentGrid.CurrentCell.ColumnIndex;
					var success = currentGrid.CurrentCell.QueryNextEnabledCell(GridDirectionType.Down, ref rowIndex, ref colIndex);
					var move = currentGrid.CurrentCell.MoveTo(rowIndex, colIndex);
				}
			}
		}

		/// <summary>
		/// Pressing Enter on the last row in column 2 moves the cell left and then right, which
		/// ends in the same column. The custom key handler runs afterwards for every key.
		/// </summary>
		private void CurrentGrid_CurrentCellPreviewKeyDown(object sender, GridCellKeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				if (currentGrid.CurrentCell.RowIndex >= currentGrid.Model.RowCount - 1)
				{
					if (currentGrid.CurrentCell.ColumnIndex == 2)
					{
						currentGrid.CurrentCell.MoveLeft(1);
						currentGrid.CurrentCell.MoveRight(1);
					}
				}
			}

			customCellKeyDownHandler?.Invoke(e);
		}
	}
}
