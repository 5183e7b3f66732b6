namespace NormeRex.Common.Desktop
{
	using System;
	using System.Linq;
	using NormeRex.Data.Xml;
	using SpreadsheetGear;
	using SpreadsheetGear.Shapes;
	using SpreadsheetGear.Windows.Controls;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	/// <summary>
	/// Contains helper methods for setting up a SpreadSheetGear control.
	/// </summary>
	public static class SpreadSheetGearHelper
	{
		/// <summary>
		/// Used to set the zoom of the Sheet View.
		/// This value determines the amount to zoom, when zooming in/out of the Sheet View
		/// </summary>
		private const int ZoomInftdOutStep = 10;

		/// <summary>
		/// Configures the work book.
		/// </summary>
		/// <param name="workBook">The work book.</param>
		public static void ConfigureWorkbook(WorkbookView workBook)
		{
			// The sheet tabs appear only when there are at least two worksheets, since a single
			// sheet needs no tabs.
			workBook.ActiveWorkbook.WindowInfo.DisplayWorkbookTabs =
			    workBook.ActiveWorkbook.Worksheets.Count > 1;

			// Do not allow charts to be clicked on
			// It doesn't make sense when users cannot edit the chart, and it messes
			// up the sizing of the chart
			workBook.AllowChartExplorer = false;

			// Do not allow range to be clicked upon
			workBook.AllowRangeExplorer = false;

			// Shape explorer - no sense in moving the shape around
			workBook.AllowShapeExplorer = false;

			// The workbook explorer is a right click menu option
			// This option makes no sense because we only want the user to see one
			// sheet, not all sheets in the workbook.
			// CSN027249 in QuickHelpLink site
			workBook.AllowWorkbookExplorer = false;

			// Disable adding on any new charts in the sheet
			workBook.AllowWorkbookDesigner = false;

			workBook.AllowEditCommands = true;

			// Removing the handler before adding it keeps one subscription when this is called
			// again on the same view, so InitWorksheet is not run twice per tab change.
			workBook.ActiveTabChanged -= OnActiveTabChanged;
			workBook.ActiveTabChanged += OnActiveTabChanged;
		}

		/// <summary>
		/// Called when active tab changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="ActiveTabChangedEventArgs" /> instance containing the event data.</param>
		private static void OnActiveTabChanged(object sender, ActiveTabChangedEventArgs args)
		{
			InitWorksheet(args.Sheet);
		}

		/// <summary>
		/// Initializes the worksheet.
		/// </summary>
		/// <param name="sheet">The sheet.</param>
		public static void InitWorksheet(ISheet sheet)
		{
			var worksheet = sheet as IWorksheet;
			if (worksheet == null)
			{
				return;
			}

			// The page is fitted to one page wide, and a tall value of 0 lets the height run over
			// as many pages as the content needs.
			worksheet.PageSetup.FitToPages = true;
			worksheet.PageSetup.FitToPagesWide = 1;
			worksheet.PageSetup.FitToPagesTall = 0;
			// Protecting the contents blocks cell edits even though edit commands stay enabled for
			// copying.
			worksheet.ProtectContents = true;
		}

		/// <summary>
		/// Disable scrolling for spreadsheet gear control.
		/// </summary>
		/// <param name="workbook">The workbook.</param>
		public static void DisableScrolling(WorkbookView workbook)
		{
			// The handler is removed before it is added, so repeated calls never stack the
			// handler.
			EnableScrolling(workbook);

			// Events recorded in event log tell us that sometimes there's
			// an inadvertent scrolling, so we prevent that event from effect
			workbook.ScrollPositionChanged += OnScrollPositionChanged;
		}

		/// <summary>
		/// Enables scrolling for spreadsheet gear control.
		/// </summary>
		/// <param name="workbook">The workbook.</param>
		public static void EnableScrolling(WorkbookView workbook)
		{
			// Finally removing the scrolling prevention event
			workbook.ScrollPositionChanged -= OnScrollPositionChanged;
		}

		/// <summary>
		/// Disables workbook edit actions (focus, scrolling),.
		/// </summary>
		/// <param name="workbook">The workbook.</param>
		/// <param name="disableScrolling">if set to <c>true</c> disable scrolling.</param>
		public static void DisableWorkbookEditActions(WorkbookView workbook, bool disableScrolling = true)
		{
			if (disableScrolling)
			{
				DisableScrolling(workbook);
			}

			workbook.ShowError -= OnShowError;
			workbook.ShowError += OnShowError;
			workbook.PreviewKeyDown -= OnIgnoreArrowKeyDown;
			workbook.PreviewKeyDown += OnIgnoreArrowKeyDown;
		}

		/// <summary>
		/// Despite the name, only the Down key is swallowed, and the other arrow keys still pass
		/// through.
		/// </summary>
		private static void OnIgnoreArrowKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Down)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Called when show error.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ShowErrorEventArgs" /> instance containing the event data.</param>
		private static void OnShowError(object sender, ShowErrorEventArgs e)
		{
			// Marking the error handled suppresses the control's own error display for the view.
			e.Handled = true;
		}

		/// <summary>
		/// Called when scroll position changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="ScrollPositionChangedEventArgs" /> instance containing the event data.</param>
		private static void OnScrollPositionChanged(object sender, ScrollPositionChangedEventArgs args)
		{
			var workBook = sender as WorkbookView;
			if (workBook == null)
			{
				return;
			}

			// Every scroll snaps the view back by activating the top-left cell of the active
			// worksheet.
			workBook.ActiveWorkbookWindowInfo.ActiveWorksheet.Cells[0, 0].Activate();
		}

		/// <summary>
		/// Hides the work book UI elements.
		/// </summary>
		/// <param name="workbook">The workbook.</param>
		/// <param name="hideScrollbars">
		/// Set this to false if you only have one sheet and you want to prevent 
		/// user scrolling
		/// </param>
		public static void HideWorkbookUiElements(WorkbookView workbook, bool hideScrollbars = true)
		{
			if (hideScrollbars)
			{
				workbook.ActiveWorkbookWindowInfo.DisplayHorizontalScrollBar = false;
				workbook.ActiveWorkbookWindowInfo.DisplayVerticalScrollBar = false;
			}

			workbook.ActiveWorksheet.WindowInfo.DisplayGridlines = false;
			workbook.ActiveWorksheet.WindowInfo.DisplayHeadings = false;
			workbook.ActiveWorksheet.WindowInfo.DisplayOutline = false;
		}

		/// <summary>
		/// Releases the charts.
		/// </summary>
		/// <param name="sheet">The sheet.</param>
		public static void ReleaseCharts(ISheet sheet)
		{
			var worksheet = sheet as IWorksheet;
			if (worksheet == null)
			{
				return;
			}

			// On a chart shape, Locked is cleared so the chart stays unlocked once sheet contents
			// are protected.
			foreach (IShape chart in worksheet.Shapes)
			{
				if (chart.Chart != null)
				{
					chart.Locked = false;
				}
			}
		}

		/// <summary>
		/// Generates the constrained context menu.
		/// </summary>
		/// <param name="workBook">The work book.</param>
		/// <param name="clipboardContext">The clipboard context.</param>
		public static void GenerateConstrainedContextMenu(WorkbookView workBook, object clipboardContext)
		{
			// Attach a context menu to the viewer in order to extend the clipboard copy menu item.
			var clipMenu = new ContextMenu();

			// Create the "Copy" menu item.
			var copy = new MenuItem
			{
				Header = "Copy"
			};

			// The icon is the library's resource, whichever program shows the menu.
			var icon = new BitmapImage(new Uri("/NormeRex;component/Assets/Images/Copy16.png", UriKind.Relative));

			copy.Icon = new Image
			{
				Source = icon,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
				Width = 16,
				Height = 16,
				Stretch = Stretch.None
			};

			// The path is resolved against the menu's DataContext, which is set to
			// clipboardContext below. That object must expose ClipboardCopyCommand.
			var bind = new Binding("ClipboardCopyCommand");
			copy.SetBinding(MenuItem.CommandProperty, bind);

			// Add the menu item to the context menu we have attached, which now contains a single copy command.
			clipMenu.Items.Add(copy);

			// mark the report viewer's context menu as the one in which we've precisely defined
			workBook.ContextMenu = clipMenu;
			// The DataContext is set after the assignment, so the binding resolves against the
			// clipboard context and not the view's own context.
			workBook.ContextMenu.DataContext = clipboardContext;
		}

		/// <summary>
		/// Zooms the sheet view.
		/// </summary>
		/// <param name="workbook">The workbook.</param>
		/// <param name="zoomIn">if set to <c>true</c> zoom in.</param>
		public static void ZoomSheetView(this WorkbookView workbook, bool zoomIn)
		{
			// CSN: 063689
			try
			{
				// The workbook is locked while the zoom is read and written, so the check and the
				// update see the same value.
				using (WorkbookLocker.Lock(workbook))
				{
					// Zoom changes only inside 10..400, and the result is held within those bounds.
					if (workbook.ActiveWorksheet.WindowInfo.Zoom <= 400 &&
					    workbook.ActiveWorksheet.WindowInfo.Zoom >= ZoomInftdOutStep)
					{
						// This will choose one of the below operators. 
						// ZoomInftdOutStep: represents how much to change the zoom by
						workbook.ActiveWorksheet.WindowInfo.Zoom = Math.Min(400, Math.Max(ZoomInftdOutStep,
							workbook.ActiveWorksheet.WindowInfo.Zoom +
							(zoomIn
								? ((workbook.ActiveWorksheet.WindowInfo.Zoom < 100 ? 1 : 2) * ZoomInftdOutStep)
								: ((workbook.ActiveWorksheet.WindowInfo.Zoom <= 100 ? -1 : -2) * ZoomInftdOutStep))));
					}
				}
			}
			catch (Exception e)
			{
				// Any failure is logged and swallowed, so a zoom click never crashes the viewer.
				Logger.Error("Zoom in for Sheet View failed.", e);
			}
		}

		/// <summary>
		/// Prepares the chart for spread sheet gear control.
		/// In case if chart has series whose points lie beyond the axis limits,
		/// this method will clear the points of those series.
		/// This eliminates this possible fail condition of SpreadSheetGear control.
		/// </summary>
		/// <param name="chart">Chart to be prepared.</param>
		/// <exception cref="System.ArgumentNullException">chart</exception>
		public static void PrepareChartForSpreadSheetGearControl(this ReportChart chart)
		{
			new ChartPreparer(chart).Prepare();
		}

		/// <summary>
		/// Clears series points of a chart that would make the SpreadSheetGear control fail.
		/// </summary>
		private class ChartPreparer
		{
			private readonly ReportChart chart;

			public ChartPreparer(ReportChart chart)
			{
				if (chart == null)
				{
					throw new ArgumentNullException("chart");
				}

				this.chart = chart;
			}

			private ReportChart Chart
			{
				get
				{
					return chart;
				}
			}

			public void Prepare()
			{
				// Workaround: in case if series have points beyond the axis min/max,
				// Chart control is going to fail with an eArgument exception, so in such cases
				// the points of the series are cleared - this way the chart would load fine

				foreach (var series in Chart.Data.Where(cs => cs.Point.All(point =>
				    (point.X != null && point.X.Any(char.IsDigit)) ||
				    point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture).Any(char.IsDigit))))
				{
					if (ShouldBeCleared(series))
					{
						series.Point = new ReportChartSeriesPoint[0];
					}
				}
			}

			/// <summary>
			/// Checks whether all points of the series are beyond the axis limits.
			/// </summary>
			/// <param name="serie">The serie.</param>
			/// <returns>True - series points should be cleared, false otherwise.</returns>
			private bool ShouldBeCleared(ReportChartSeries serie)
			{
				// A series is cleared only when all of its points are out of range. An empty
				// series passes All, but clearing it changes nothing.
				return serie.Point.All(CheckAxis);
			}

			/// <summary>
			/// Check axis min/max values against the series point. 
			/// If this check passed, it means that the point is beyond the axis limits.
			/// </summary>
			/// <param name="point">The series point.</param>
			/// <returns>True - point is beyond the axis limits, false otherwise.</returns>
			private bool CheckAxis(ReportChartSeriesPoint point)
			{
				double seriesPointValue;
				// When X is not a number, as with category labels, the X axis check is skipped and
				// only Y decides.
				if (double.TryParse(point.X, System.Globalization.NumberStyles.Float,
				        System.Globalization.CultureInfo.InvariantCulture, out seriesPointValue))
				{
					// Axis index 0 is X and index 1 is Y. Both indexes must exist in Chart.Axis.
					if (MaxAndSeriesPointAreSameSign(seriesPointValue, 0) || MinAndSeriesPointAreSameSign(seriesPointValue, 0))
					{
						return true;
					}
				}

				// Checked X axis - now we need to check Y
				if (MaxAndSeriesPointAreSameSign(point.Y, 1) ||
				   MinAndSeriesPointAreSameSign(point.Y, 1))
				{
					return true;
				}

				// So both X and Y axes do not contain crazy min/max, we can exit nicely
				return false;
			}

			/// <summary>
			/// Determines whether maximum and series point's values are same sign.
			/// </summary>
			/// <param name="seriesPointValue">The series point value.</param>
			/// <param name="axisIndex">Index of the axis to be checked, whether its max and series point have same sign.
			/// This could be 0 - for X axis, or 1 - for Y axis.</param>
			/// <returns>
			///   <c>True</c> if maximum and series point are same sign; otherwise, <c>false</c>.
			/// </returns>
			private bool MaxAndSeriesPointAreSameSign(double seriesPointValue, int axisIndex)
			{
				// A customized maximum takes priority, and the plain Max is used only when no
				// customization is specified. For example, with CustomizationMax 50 and Max 100, a
				// value of 60 counts as beyond the limit.
				if (((Chart.Axis[axisIndex].CustomizationMaxSpecified &&
				      Chart.Axis[axisIndex].CustomizationMax < seriesPointValue) ||
				     (!Chart.Axis[axisIndex].CustomizationMaxSpecified && Chart.Axis[axisIndex].MaxSpecified &&
				      Chart.Axis[axisIndex].Max < seriesPointValue)))
				{
					return true;
				}

				return false;
			}

			/// <summary>
			/// Determines whether minimum and series point's values are same sign.
			/// </summary>
			/// <param name="seriesPointValue">The series point value.</param>
			/// <param name="axisIndex">Index of the axis to be checked, whether its min and series point have same sign.
			/// This could be 0 - for X axis, or 1 - for Y axis.</param>
			/// <returns>
			///   <c>True</c> if minimum and series point are same sign; otherwise, <c>false</c>.
			/// </returns>
			private bool MinAndSeriesPointAreSameSign(double seriesPointValue, int axisIndex)
			{
				// The same precedence applies to the minimum. A value equal to the limit counts as
				// inside.
				if (((Chart.Axis[axisIndex].CustomizationMinSpecified &&
				      Chart.Axis[axisIndex].CustomizationMin > seriesPointValue) ||
				     (!Chart.Axis[axisIndex].CustomizationMinSpecified && Chart.Axis[axisIndex].MinSpecified &&
				      Chart.Axis[axisIndex].Min > seriesPointValue)))
				{
					return true;
				}

				return false;
			}
		}
	}
}
