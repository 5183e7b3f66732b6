/*
 * Works out which grid positions of a layout container get a sample type and group number when a
 * range between two linear indices is filled, and drives the fill settings window. BuildSampleMap
 * turns both indices into row and column with SplitQuotientRemainder. It then walks the positions
 * either as a rectangle, in one of four orders chosen by two direction flags, or as a wrapped
 * linear run. AddSample stores each SampleInfo in the returned dictionary and also writes it into
 * the container's Positions. The window passes on the view model's OK, Cancel and settings-change
 * events, hides itself before raising OK or Cancel, and turns a close request into a cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Shared;


namespace App.Interop
{
	internal static class GridMath
	{
		/// <summary>
		/// Remainder is found by subtraction, so value 13 with divisor 12 gives quotient 1 and
		/// remainder 1; a divisor of 0 throws DivideByZeroException.
		/// </summary>
		public static void SplitQuotientRemainder(int value, out int quotient, out int remainder, int divisor)
		{
			quotient = value / divisor;
			remainder = value - quotient * divisor;
		}

		/// <summary>
		/// Keys are row * width + col. Because AddSample uses Dictionary.Add, visiting one position
		/// twice throws ArgumentException.
		/// </summary>
		public static Dictionary<int, SampleInfo> BuildSampleMap(this Layout layout, int containerIndex, SampleType sampleType, int startIndex, int endIndex, FillOptions options)
		{
			int width = ((BaseLayout)layout).Width;
			Dictionary<int, SampleInfo> dictionary = new Dictionary<int, SampleInfo>();
			int row0;
			int col0;
			SplitQuotientRemainder(startIndex, out row0, out col0, width);
			int row1;
			int col1;
			SplitQuotientRemainder(endIndex, out row1, out col1, width);
			// The unused type always gets group 0, and increment is off for it too, so every
			// position it fills keeps group 0.
			int group = (sampleType.Id != NormeRex.Data.Layout.LayoutDetails.UnusedType) ? options.Group : 0;
			int replicate = 1;
			bool increment = options.IsIncrement && (sampleType.Id != NormeRex.Data.Layout.LayoutDetails.UnusedType);
			int columnCount;
			int rowCount;
			int rowStep;
			int colStep;
			if (options.IsRectangularFill)
			{
				columnCount = Math.Abs(col1 - col0) + 1;
				rowCount = Math.Abs(row1 - row0) + 1;
				// When the rows are equal the step is -1, but IsWithinRange still lets exactly one
				// row through.
				rowStep = ((row1 > row0) ? 1 : -1);
				colStep = ((col1 > col0) ? 1 : -1);
				int groupOffset = 0;
				// Row-major order. The group advances after every Replicates positions and also at
				// each row end, so a run never spans rows. For 2x3 cells with Replicates 2 and
				// Group 1, row 0 gets 1,1,2 and row 1 gets 3,3,4.
				if (options.IsFillDirectionByRow && options.IsRepFillDirectionByRow)
				{
					for (int row = row0; 
						IsWithinRange(row0, row1, row); 
						row += rowStep)
					{
						for (int col = col0; 
							IsWithinRange(col0, col1, col); 
							col += colStep)
						{
							AddSample(dictionary, row, col, group, sampleType, layout, containerIndex);
							replicate++;
							if (replicate > options.Replicates || col == col1)
							{
								replicate = 1;
								if (increment)
								{
									group++;
								}
							}
						}
					}
				}
				else if (options.IsFillDirectionByRow && !options.IsRepFillDirectionByRow)
				{
					// Each column restarts at options.Group plus its offset, and the group jumps
					// by columnCount every Replicates rows. For 3 columns, 2 rows, Replicates 1
					// and Group 1, the columns get 1/4, 2/5 and 3/6.
					for (int col = col0; 
						IsWithinRange(col0, col1, col); 
						col += colStep)
					{
						if (increment)
						{
							group = options.Group + groupOffset;
						}
						replicate = 1;
						for (int row = row0; 
							IsWithinRange(row0, row1, row); 
							row += rowStep)
						{
							AddSample(dictionary, row, col, group, sampleType, layout, containerIndex);
							replicate++;
							if (replicate > options.Replicates)
							{
								replicate = 1;
								if (increment)
								{
									group += columnCount;
								}
							}
						}
						groupOffset++;
					}
				}
				else if (!options.IsFillDirectionByRow && options.IsRepFillDirectionByRow)
				{
					// Mirror of the previous order with rows and columns swapped. Each row starts
					// at Group plus its offset and jumps by rowCount every Replicates columns.
					for (int row = row0; 
						IsWithinRange(row0, row1, row); 
						row += rowStep)
					{
						if (increment)
						{
							group = options.Group + groupOffset;
						}
						replicate = 1;
						for (int col = col0; 
							IsWithinRange(col0, col1, col); 
							col += colStep)
						{
							AddSample(dictionary, row, col, group, sampleType, layout, containerIndex);
							replicate++;
							if (replicate > options.Replicates)
							{
								replicate = 1;
								if (increment)
								{
									group += rowCount;
								}
							}
						}
						groupOffset++;
					}
				}
				else if (!options.IsFillDirectionByRow && !options.IsRepFillDirectionByRow)
				{
					// Column-major order; a replicate run is cut off at each column's last row.
					for (int col = col0; 
						IsWithinRange(col0, col1, col); 
						col += colStep)
					{
						for (int row = row0; 
							IsWithinRange(row0, row1, row); 
							row += rowStep)
						{
							AddSample(dictionary, row, col, group, sampleType, layout, containerIndex);
							replicate++;
							if (replicate > options.Replicates || row == row1)
							{
								replicate = 1;
								if (increment)
								{
									group++;
								}
							}
						}
					}
				}
			}
			else
			{
				// Linear fill follows the layout's reading order from start to end and wraps at
				// the grid edge instead of staying inside a rectangle.
				int startRow;
				int startCol;
				SplitQuotientRemainder(startIndex, out startRow, out startCol, ((BaseLayout)layout).Width);
				int endRow;
				int endCol;
				SplitQuotientRemainder(endIndex, out endRow, out endCol, ((BaseLayout)layout).Width);
				int currentRow = startRow;
				int currentCol = startCol;
				replicate = 1;
				bool running = true;
				int wrapColStep;
				int wrapRowStep;
				if (options.IsFillDirectionByRow)
				{
					// Steps along columns. The sign comes from the row difference, or from the
					// column difference on a single row, and rows change only on a wrap. With
					// width 12, indices 10 to 13 visit 10, 11, then wrap to 12 and 13.
					wrapColStep = ((endRow != startRow) ? ((endRow > startRow) ? 1 : (-1)) : ((endCol > startCol) ? 1 : (-1)));
					wrapRowStep = ((endRow != startRow) ? ((endRow > startRow) ? 1 : (-1)) : 0);
					while (running)
					{
						AddSample(dictionary, currentRow, currentCol, group, sampleType, layout, containerIndex);
						// The end position is added before the loop stops, so it is included; the
						// loop ends only when the current cell equals the end cell exactly.
						if (currentRow == endRow && currentCol == endCol)
						{
							running = false;
						}
						currentCol += wrapColStep;
						if (currentCol < 0)
						{
							currentCol = ((BaseLayout)layout).Width - 1;
							currentRow += wrapRowStep;
						}
						else if (currentCol >= ((BaseLayout)layout).Width)
						{
							currentCol = 0;
							currentRow += wrapRowStep;
						}
						// Unlike the rectangular paths, replicate counting carries across wraps.
						// Without increment, replicate only keeps counting and the group stays
						// fixed.
						if (increment && replicate == options.Replicates)
						{
							group++;
							replicate = 1;
						}
						else
						{
							replicate++;
						}
					}
				}
				else
				{
					// Column-wise version of the linear fill: steps along rows and wraps at
					// Height, moving one column per wrap.
					wrapRowStep = ((endCol != startCol) ? ((endCol > startCol) ? 1 : (-1)) : ((endRow > startRow) ? 1 : (-1)));
					wrapColStep = ((endCol != startCol) ? ((endCol > startCol) ? 1 : (-1)) : 0);
					while (running)
					{
						AddSample(dictionary, currentRow, currentCol, group, sampleType, layout, containerIndex);
						if (currentRow == endRow && currentCol == endCol)
						{
							running = false;
						}
						currentRow += wrapRowStep;
						if (currentRow < 0)
						{
							currentRow = ((BaseLayout)layout).Height - 1;
							currentCol += wrapColStep;
						}
						else if (currentRow >= ((BaseLayout)layout).Height)
						{
							currentRow = 0;
							currentCol += wrapColStep;
						}
						if (increment && replicate == options.Replicates)
						{
							group++;
							replicate = 1;
						}
						else
						{
							replicate++;
						}
					}
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Value is left null. The same SampleInfo goes into the result and into the container, so
		/// the layout is changed as a side effect.
		/// </summary>
		private static void AddSample(Dictionary<int, SampleInfo> samples, int row, int col, int group, SampleType sampleType, Layout layout, int containerIndex)
		{
			int id = sampleType.Id;
			int sampleGroup = group;
			int? value = null;
			SampleInfo sampleInfo = new SampleInfo(id, sampleGroup, value);
			int key = GetPositionIndex(row, col, ((BaseLayout)layout).Width);
			samples.Add(key, sampleInfo);
			layout.Containers[containerIndex].Positions[key] = sampleInfo;
		}

		private static int GetPositionIndex(int row, int col, int width)
		{
			return row * width + col;
		}
		/// <summary>
		/// The direction is taken from end versus start. When they are equal, only values &gt;= end
		/// pass, which suits the -1 step that a single row or column gets.
		/// </summary>
		private static bool IsWithinRange(int start, int end, int value)
		{
			if (end > start)
			{
				return value <= end;
			}
			return value >= end;
		}
	}

	internal partial class FillSettingsWindow : 
		MonitoredWindow
	{
		public double WindowMaxWidth
		{
		    get
		    {
		        return 340.0;
		    }
		}

		public double WindowMaxHeight
		{
		    get
		    {
		        return 300.0;
		    }
		}

		public event EventHandler<SelectionEventArgs> OkClicked;

		public event EventHandler<SelectionEventArgs> CancelClicked;

		public event EventHandler<SelectionEventArgs> CurrentSettingsChanged;

		/// <summary>
		/// Casts DataContext on every access, so it works only once DataContext holds a
		/// FillSettingsViewModel.
		/// </summary>
		private FillSettingsViewModel ViewDataContext
		{
			get
			{
				return (FillSettingsViewModel)base.DataContext;
			}
		}

		/// <summary>
		/// This constructor neither initialises components nor subscribes to the view model's
		/// events.
		/// </summary>
		public FillSettingsWindow()
		{
		}

		/// <summary>
		/// InitializeComponent must run before ViewDataContext is read, since the subscriptions
		/// below use it.
		/// </summary>
		public FillSettingsWindow(Window owner)
		{
			base.Owner = owner;
			InitializeComponent();
			ViewDataContext.OkClicked += delegate(object sender, SelectionEventArgs args)
			{
				RaiseOkClicked(args);
			};
			ViewDataContext.CancelClicked += delegate(object sender, SelectionEventArgs args)
			{
				RaiseCancelClicked(args);
			};
			ViewDataContext.CurrentSettingsChanged += this.OnCurrentSettingsChanged;
		}


		/// <summary>
		/// A null GroupStart stays null; an existing value is replaced only when it differs.
		/// </summary>
		public void SetGroupStart(int group)
		{
			if (ViewDataContext.GroupStart.HasValue && (int)ViewDataContext.GroupStart.Value != group)
			{
				ViewDataContext.GroupStart = group;
			}
		}

		/// <summary>
		/// Non-modal. Settings are reset before showing, and rectangular fill is offered only when
		/// both row and column differ: with width 12, indices 0 and 13 qualify, but 0 and 5 do not.
		/// </summary>
		public void ShowForRange(int startIndex, int endIndex, int width, bool isUnused)
		{
			ViewDataContext.ResetSettings();
			base.Show();
			ViewDataContext.SetRangeMode(true);
			int startRow;
			int endRow;
			int startCol;
			int endCol;
			GridMath.SplitQuotientRemainder(startIndex, out startRow, out startCol, width);
			GridMath.SplitQuotientRemainder(endIndex, out endRow, out endCol, width);
			ViewDataContext.SetRectangularFillAvailable((startRow != endRow) ? (startCol != endCol) : false);
			SetUnused(isUnused);
		}

		/// <summary>
		/// ShowDialog blocks until the window is hidden by OK, Cancel or a close request.
		/// </summary>
		public void ShowSelectionDialog()
		{
			ViewDataContext.ResetSettings();
			ViewDataContext.SetRangeMode(false);
			base.ShowDialog();
		}

		public FillOptions GetFillOptions()
		{
			return ViewDataContext.GetFillOptions();
		}

		/// <summary>
		/// Closing is always cancelled; the window is only hidden, so it can be shown again, and
		/// handlers receive the current options.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			RaiseCancelClicked(new SelectionEventArgs(ViewDataContext.GetFillOptions(), ViewDataContext.IsSelectionMode));
		}

		public bool IsSelectionMode()
		{
			return ModeSelector.IsSelectionMode();
		}

		private void RaiseCancelClicked(SelectionEventArgs args)
		{
			// The window is hidden before handlers run; the local copy lets them unsubscribe
			// during the call.
			base.Hide();
			EventHandler<SelectionEventArgs> eventHandler = this.CancelClicked;
			if (eventHandler == null)
			{
				return;
			}
			eventHandler(this, args);
		}

		private void RaiseOkClicked(SelectionEventArgs args)
		{
			base.Hide();
			EventHandler<SelectionEventArgs> eventHandler = this.OkClicked;
			if (eventHandler == null)
			{
				return;
			}
			eventHandler(this, args);
		}

		public void SetUnused(bool isUnused)
		{
			ViewDataContext.IsUnused = isUnused;
		}

		/// <summary>
		/// Raises the event again with this window as the sender instead of the view model.
		/// </summary>
		private void OnCurrentSettingsChanged(object sender, SelectionEventArgs args)
		{
			EventHandler<SelectionEventArgs> eventHandler = this.CurrentSettingsChanged;
			if (eventHandler == null)
			{
				return;
			}
			eventHandler(this, args);
		}
	}
}
