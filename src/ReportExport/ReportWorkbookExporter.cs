/*
 * Builds an Aspose.Cells workbook from the report settings and saves it as HTML, PDF or another
 * Aspose save format whose name matches the chosen format. The constructor converts the settings
 * into a WorkbookPrintSettings once. Run parses the per-sheet page size and orientation strings
 * into name-keyed maps, builds each worksheet through AddSheet, applies protection, header and
 * footer, and then saves. AddSheet post-processes each sheet in a fixed order: hidden columns and
 * rows, autofit, text layout, page-break measurement, width padding, chart widths, pictures, and
 * finally watermarks placed on the resulting printed pages. The static RenderChartToStream draws a
 * single chart in its own temporary workbook and returns it as an EMF image or a watermarked PNG
 * stream.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Aspose.Cells;
using Aspose.Cells.Charts;
using Aspose.Cells.Drawing;
using Aspose.Cells.Rendering;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Logging;
using NormeRex.ReportXmlConversion;

namespace ReportExport
{
	internal partial class ReportWorkbookExporter : ConverterEngineBase
	{
		/// <summary>
		/// True for Html and Html_ShapesAsText; Run then saves with HtmlSaveOptions and
		/// post-processes the written file instead of taking the PDF or plain-format branch.
		/// </summary>
		private readonly bool htmlSaveFormatUsed;
		/// <summary>
		/// Built once in the constructor and then changed during the run:
		/// DeserializePageSizePerSheet fills its name maps, and AddPageOrientationAndSizeSettings
		/// sets IgnoreAllColumnsInOnePagePerSheet, which SavePdf reads at the end.
		/// </summary>
		private readonly WorkbookPrintSettings reportProperties;
		/// <summary>
		/// Checked by IsSaveFormatSupported before any name match, so these formats are rejected
		/// even if Aspose has a member with the same name.
		/// </summary>
		private static readonly FileSaveFormat[] ForbiddenSaveFormats;

		/* Default width of the report sheet in pixels. (If original width is larger, then it is used instead.) */
		internal const double MinimumPageWidth = 616d;

		/// <summary>
		/// Also assigned to the static CellsHelper.DPI, so Aspose measures the pixel sizes used
		/// throughout this class at this resolution, for every workbook in the process.
		/// </summary>
		private const int PdfReportPageSizeDpi = 96;

		/* Width in pixels of charts when Width=Auto. */
		private const int AutoWidth = 630;

		/// <summary>
		/// Runs once before the type is first used: it registers the Aspose license, sets the
		/// process-wide DPI and fills ForbiddenSaveFormats.
		/// </summary>
		static ReportWorkbookExporter()
		{
			License license = new License();
			license.SetLicense("Aspose.Total.lic");

			CellsHelper.DPI = PdfReportPageSizeDpi;

			ForbiddenSaveFormats = new[] { FileSaveFormat.Doc, FileSaveFormat.Docx };
		}

		/// <summary>
		/// The WorksheetConverter export runs eagerly, so a failure while converting the settings
		/// surfaces at construction rather than in Run.
		/// </summary>
		public ReportWorkbookExporter(ReportExportSettings settings, ILog log) :
			base(settings, log)
		{
			htmlSaveFormatUsed =
				settings.SaveFormat == FileSaveFormat.Html ||
				settings.SaveFormat == FileSaveFormat.Html_ShapesAsText;

			reportProperties = new WorksheetConverter(settings).Export();
		}


		public override bool CanConvert()
		{
			return IsSaveFormatSupported(Settings.SaveFormat);
		}

		/// <summary>
		/// Example: Doc fails the forbidden check. Html_ShapesAsText is accepted directly. Pdf
		/// passes only because Aspose's SaveFormat has a member with the same name.
		/// </summary>
		public static bool IsSaveFormatSupported(FileSaveFormat saveFormat)
		{
			if (ForbiddenSaveFormats.Contains(saveFormat))
			{
				return false;
			}

			if (saveFormat == FileSaveFormat.Html_ShapesAsText)
			{
				return true;
			}

			// Matching is by enum name only, so this check and the Enum.Parse in Run agree only
			// while both enums keep identical member names.
			return Enum.TryParse<SaveFormat>(saveFormat.ToString(), out SaveFormat _);
		}

		public override void Run()
		{
			var w = new Workbook();

			FontFormatter.ApplyFont(w.DefaultStyle.Font, reportProperties);
			// Must run before the sheet loop, because AddPageOrientationAndSizeSettings looks up
			// each worksheet name in the maps this fills.
			DeserializePageSizePerSheet();

			// Sheets are built in report order. AddSheet reuses a sheet the workbook already has
			// at that index, so the sheet a new Workbook starts with becomes report sheet 0.
			foreach (var s in Enumerable.Range(0, reportProperties.Worksheets.Count))
			{
				AddSheet(w, s);
			}

			ReportWorkbookHelpers.ApplyWorkbookProtection(
				w, reportProperties.ExcelProtectionSettings);
			ReportWorkbookHelpers.ApplyReportHeader(w, reportProperties.ReportHeader);
			ReportWorkbookHelpers.ApplyReportFooter(w, reportProperties.ReportFooter);

			if (htmlSaveFormatUsed)
			{
				// Hidden columns are removed from the HTML output instead of being kept hidden,
				// and images are written as PNG.
				var htmlSaveOptions = new HtmlSaveOptions
				{
					HiddenColDisplayType = HtmlHiddenColDisplayType.Remove,
					ImageOptions = { ImageFormat = ImageFormat.Png },
				};

				w.Save(Settings.OutputFilePath, htmlSaveOptions);
				// Rewrites the file that was just saved, so it must follow Save.
				ReportWorkbookHelpers.CleanExportedHtml(Settings.OutputFilePath);
			}
			else
			{
				if (Settings.SaveFormat == FileSaveFormat.Pdf)
				{
					SavePdf(w, reportProperties, Settings.OutputFilePath);
				}
				else
				{
					// Parse throws for a name Aspose's SaveFormat lacks; IsSaveFormatSupported
					// reports such names as unsupported. Html_ShapesAsText never reaches this line
					// because of the HTML branch.
					var excelFormat = (SaveFormat)Enum.Parse(typeof(SaveFormat), $"{Settings.SaveFormat}");
					w.Save(Settings.OutputFilePath, excelFormat);
				}
			}
		}

		/// <summary>
		/// Parses comma-separated "SheetName:Value" pairs into PageSizesByName and
		/// PageOrientationsByName. Empty entries from doubled commas are dropped. A pair that
		/// splits into anything other than one name and one value, including a name that contains
		/// ':', throws ArgumentException. A value that is not a member of the target enum also
		/// throws. Names are not trimmed, so a space after a comma becomes part of the key.
		/// </summary>
		private void DeserializePageSizePerSheet()
		{
			if (!string.IsNullOrEmpty(reportProperties.PageSizePerSheet))
			{
				var sheetNameAndPageOrientationPairs = reportProperties.PageSizePerSheet.Split(
					new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var nameAndPageOrientationPair in sheetNameAndPageOrientationPairs)
				{
					var nameAndPageSizePair = nameAndPageOrientationPair.Split(
						new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
					if (nameAndPageSizePair.Length != 2)
					{
						throw new ArgumentException($"{nameAndPageOrientationPair} does not represent valid page size settings.");
					}

					if (!Enum.TryParse<ReportPageSize>(nameAndPageSizePair[1], out var pageSize))
					{
						throw new ArgumentException($"{nameAndPageOrientationPair} does not represent valid page size settings.");
					}

					// Keys are stored as given, but AddPageOrientationAndSizeSettings compares
					// them with worksheet.Name after GetProcessedSheetName. A name that is
					// trimmed, truncated or has characters replaced matches only if it is written
					// here in its processed form.
					reportProperties.PageSizesByName.Add(
						nameAndPageSizePair[0],
						pageSize);
				}
			}

			if (!string.IsNullOrEmpty(reportProperties.PageOrientationPerSheet))
			{
				var sheetNameAndPageOrientationPairs = reportProperties.PageOrientationPerSheet.Split(
					new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var nameAndPageOrientationPair in sheetNameAndPageOrientationPairs)
				{
					var nameAndPageOrientationStringPair = nameAndPageOrientationPair.Split(
						new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
					if (nameAndPageOrientationStringPair.Length != 2)
					{
						throw new ArgumentException($"{nameAndPageOrientationPair} does not represent valid page orientation settings.");
					}

					if (!Enum.TryParse<ReportPageOrientation>(nameAndPageOrientationStringPair[1], out var pageOrientation))
					{
						throw new ArgumentException($"{nameAndPageOrientationPair} does not represent valid page orientation settings.");
					}

					reportProperties.PageOrientationsByName.Add(
						nameAndPageOrientationStringPair[0],
						pageOrientation);
				}
			}
		}

		/// <summary>
		/// The one-page-wide option applies only when the report asks for it and no sheet received
		/// an explicit orientation or paper size. The ignore flag lives on the shared properties,
		/// so one such sheet turns the option off for the whole PDF.
		/// </summary>
		private void SavePdf(Workbook w, WorkbookPrintSettings rp, string filePath)
		{
			var pdfSaveOptions = new PdfSaveOptions(SaveFormat.Pdf)
			{
				AllColumnsInOnePagePerSheet = !rp.IgnoreAllColumnsInOnePagePerSheet && rp.AllColumnsInOnePagePerSheet,
			};

			w.Save(filePath, pdfSaveOptions);
		}

		private void AddSheet(Workbook wb, int sheetIndex)
		{
			WorksheetSection sheet = reportProperties.Worksheets[sheetIndex];

			// Mutable layout state for this sheet: the element exporters fill in positions, hidden
			// counts and autofit lists, and every post-processing step below reads them.
			var settings = new SheetLayoutState
			{
				RenderThumbPlotsAsBitmap = Settings.IsPreview,
				Target = Settings.Target,
				XmlFilePath = Settings.XmlFilePath,
				DefaultFontName = reportProperties.EffectiveFontName,
				DefaultFontSize = reportProperties.EffectiveFontSize,
				FileSaveFormat = Settings.SaveFormat,
				Scaling = reportProperties.SheetPrintScaling,
			};

			string worksheetName = GetProcessedSheetName(sheet);

			Worksheet newWorksheet;
			// Reuses a sheet that already exists at this index and adds one only beyond that. If
			// the processed name is empty, the existing sheet keeps its current name.
			if (sheetIndex < wb.Worksheets.Count)
			{
				newWorksheet = wb.Worksheets[sheetIndex];
			}
			else
			{
				newWorksheet = wb.Worksheets.Add(worksheetName);
			}

			if (!string.IsNullOrEmpty(worksheetName))
			{
				newWorksheet.Name = worksheetName;
			}

			// Must follow the naming step, because the per-sheet maps are keyed by worksheet.Name.
			AddPageOrientationAndSizeSettings(newWorksheet);
			// Defaults for columns and rows that are not sized explicitly; RenderChartToStream
			// sets the same values so charts lay out the same way.
			newWorksheet.Cells.StandardWidth = 8.4;
			newWorksheet.Cells.StandardHeight = 15;

			ReportWorkbookHelpers.ApplyColumnBounds(sheet, settings);
			AddSheetElements(sheet, newWorksheet, settings);

			/* after adding report elements to the report, collect some general information about how the sheet was
			 * constructed: */
			SheetLayoutState info = settings;

			/* Workaround:
			 * Since Aspose.Cells is unable to set column width to 0, we will mark columns that we want to be hidden
			 * later. */
			if (info.HiddenColumnsCount > 0)
			{
				// Example: MaxColumn 7 and HiddenColumnsCount 3 hide columns 8, 9 and 10.
				int startingColumn = info.MaxColumn + 1;
				for (int i = 0; i < info.HiddenColumnsCount; i++)
				{
					newWorksheet.Cells.HideColumn(startingColumn + i);
				}
			}

			if (info.MaxCurrentCellRowHidden > 0)
			{
				// Assumes the sheet has at least one element; if the last one isn't a BaseElement,
				// a spacing of 2 is used. Example: CurrentCellRow 10, MaxCurrentCellRowHidden 20
				// and RowSpacingAfter 2 hide rows 9 through 17.
				int rowSpacingAfter = BaseElementCast.As(sheet.Elements[sheet.Elements.Count - 1])?.RowSpacingAfter ?? 2;
				int startingRow = info.CurrentCellRow - 1;
				int endingRow = info.MaxCurrentCellRowHidden - rowSpacingAfter;
				for (int i = startingRow; i < endingRow; i++)
				{
					newWorksheet.Cells.HideRow(i);
				}
			}

			// Column widths are settled first: text layout and the row autofits below run
			// afterwards, so they measure wrapped text against the final widths.
			ProcessColumnHeaderCellsToAutoFit(info, newWorksheet);
			// Only sets the FitToPages values for the chosen Scaling; it does not resize any
			// column.
			AutoFitSpecifiedHeaderColumnsPostprocessing(newWorksheet, info);

			new ExcelTextLayouter(newWorksheet, info).LayoutTextNodes();

			ProcessHeaderCellsToAutoFit(info, newWorksheet);
			ProcessRowHeaderCellsToAutoFit(info, newWorksheet);

			// Measured only after all width changes, because the printed page breaks depend on the
			// column widths.
			PageLayout d = GetHorizontalPageBreaksAndWatermkPostprocessing(newWorksheet);
			if (d.HasHorizontalBreaks)
			{
				// The warning goes only to PDF output and only through the optional handler; other
				// formats get the horizontal splits without notice.
				if (Settings.SaveFormat == FileSaveFormat.Pdf)
				{
					Settings.SaamWarningHandler?.Invoke(
						$"The report content is wider than a printed page. If you plan to print out this report, then " +
						$"consider rearranging your report to avoid horizontal page splits. <a>More…</a>",
						new LinkActionBase[] { new OpenHelpLinkAction("1001") });
				}
			}

			// Returns the first page's width when the content splits horizontally; otherwise it
			// pads the sheet to at least MinimumPageWidth and returns the padded width.
			double width = ResizeReportWidthToFitPagePostprocessing(newWorksheet, d);
			info.PageWidth = width;

			/* ChartFit: */
			for (int i = 0; i < newWorksheet.Charts.Count; i++)
			{
				// Only charts whose index is a key in RowHeights are resized; a null value falls
				// back to the page width. Example: RowHeights[0] = null with width 700 sets chart
				// 0 to 700 wide.
				if (info.RowHeights.ContainsKey(i))
				{
					newWorksheet.Charts[i].ChartObject.Width = (int)(info.RowHeights[i] ?? width);
				}
			}

			// Pictures go in after all sizing. Watermarks come last because they are placed from
			// the printing page breaks of the finished sheet.
			info.Options.InsertAllPictures(newWorksheet);
			AddWatermarks(newWorksheet);
		}

		/// <summary>
		/// Adds one watermark per printed page. A page spanning 15 rows or fewer is extended by 15
		/// rows so the centred watermark row lands lower. Example: rows 40..50 become 40..65,
		/// giving upper-left row 52 in portrait.
		/// </summary>
		private void AddWatermarks(Worksheet worksheet)
		{
			if (string.IsNullOrEmpty(reportProperties.WatermarkText))
			{
				return;
			}

			CellArea[] pages = worksheet.GetPrintingPageBreaks(new ImageOrPrintOptions());
			foreach (CellArea page in pages)
			{
				CellArea watermarkArea;
				if (page.EndRow - page.StartRow > 15)
				{
					watermarkArea = page;
				}
				else
				{
					watermarkArea = new CellArea
					{
						StartRow = page.StartRow,
						StartColumn = page.StartColumn,
						EndRow = page.EndRow + 15,
						EndColumn = page.EndColumn,
					};
				}

				AddPageWatermark(worksheet, watermarkArea);
			}
		}

		private void AddPageWatermark(Worksheet worksheet, CellArea area)
		{
			// Portrait places the watermark at half the area height, landscape at 1/2.5. Example:
			// for area rows 0..60, portrait uses row 30 and landscape row 24.
			int upperLeftRow = reportProperties.PageOrientation == ReportPageOrientation.Portrait
				? area.StartRow + (area.EndRow - area.StartRow) / 2
				: (int)(area.StartRow + (area.EndRow - area.StartRow) / 2.5);
			int width = reportProperties.PageOrientation == ReportPageOrientation.Landscape ? 800 : 600;

			// Italic, not bold, font size 50 and height 130. The width is 800 for landscape and
			// 600 otherwise, anchored at the page's first column.
			Shape watermark = worksheet.Shapes.AddTextEffect(
				MsoPresetTextEffect.TextEffect2,
				reportProperties.WatermarkText,
				WatermarkSettingsBase.WatermarkFontName,
				50, false, true, upperLeftRow, 1, area.StartColumn, 1, 130, width);
			// Solid fill with the configured transparency, tilted to 340 degrees to match the
			// chart watermark in AddWatermark.
			watermark.Fill.FillType = FillType.Solid;
			watermark.Fill.Transparency = reportProperties.EffectiveWatermarkTransparency;
			watermark.RotationAngle = 340;

			if (reportProperties.WatermarkOutline)
			{
				// When an outline is requested, only its fill type and transparency are set here.
				watermark.Line.FillType = FillType.Solid;
				watermark.Line.Transparency = reportProperties.EffectiveWatermarkOutlineTransparency;
			}
		}

		/// <summary>
		/// Example without breaks: FirstPageWidth 500, FirstPageUsedWidth 480 and a 64 px padding
		/// column give a width of max(616, 500) = 616, and the column becomes 616 - 480 + 64 = 200
		/// px.
		/// </summary>
		private static double ResizeReportWidthToFitPagePostprocessing(Worksheet worksheet, PageLayout pageLayout)
		{
			if (pageLayout.HasHorizontalBreaks)
			{
				return pageLayout.FirstPageWidth;
			}

			Aspose.Cells.Cells cells = worksheet.Cells;
			double width = Math.Max(MinimumPageWidth, pageLayout.FirstPageWidth);
			// The padding column is the one before the first hidden column when that index is
			// above 0; otherwise it is the first column after the last used one.
			int column = pageLayout.OriginalFirstHiddenColumn > 0
				? pageLayout.OriginalFirstHiddenColumn - 1
				: pageLayout.OriginalMaxColumn + 1;
			cells.SetColumnWidthPixel(column, (int)(width - pageLayout.FirstPageUsedWidth + cells.GetColumnWidthPixel(column)));
			return width;
		}

		/// <summary>
		/// Applies Excel's sheet-name limits: trailing spaces are trimmed, the name is cut to 31
		/// characters, and : \ / ? * [ ] become spaces. Trimming happens first, so a replaced
		/// character can leave a trailing space, e.g. "Q1/" becomes "Q1 ". A null name becomes
		/// empty.
		/// </summary>
		private static string GetProcessedSheetName(WorksheetSection sheet)
		{
			string name = sheet.WorksheetName ?? string.Empty;
			name = name.TrimEnd(' ');
			if (name.Length > 31)
			{
				name = name.Substring(0, 31);
			}

			name = name.Replace(':', ' ').Replace('\\', ' ').Replace('/', ' ').Replace('?', ' ').Replace('*', ' ').Replace('[', ' ').Replace(']', ' ');
			return name;
		}

		private PageLayout GetHorizontalPageBreaksAndWatermkPostprocessing(Worksheet worksheet)
		{
			Aspose.Cells.Cells cells = worksheet.Cells;
			// An empty sheet has no page breaks to measure, so an empty layout is returned.
			if (cells.MaxColumn < 0 || cells.MaxRow < 0)
			{
				return PageLayout.Empty;
			}

			int lastColumn = cells.MaxColumn;
			int row = cells.MaxRow;
			int fakeColumn = lastColumn + 1;
			// A temporary value one column past the last used column makes the printing page
			// breaks cover that column; it is cleared and the column deleted before returning.
			cells[row, fakeColumn].Value = "Fake";

			CellArea[] pageBreaks = worksheet.GetPrintingPageBreaks(new ImageOrPrintOptions());
			// True when some printed page starts at a column greater than 1 and within the used
			// columns, meaning the content is split across pages horizontally.
			bool hasHorizontalBreaks = pageBreaks.Any(area => area.StartColumn > 1 && area.StartColumn <= lastColumn);

			// The temporary cell guarantees at least one printed page here.
			CellArea firstPage = pageBreaks[0];
			double usedWidth = 0;
			int firstHiddenColumn = firstPage.StartColumn;
			bool hiddenColumnFound = false;
			// Sums the pixel widths of the first page's columns up to the last used column, and
			// records the first zero-width column, such as the ones AddSheet hid.
			for (int column = firstPage.StartColumn; column <= firstPage.EndColumn; column++)
			{
				int columnWidth = cells.GetColumnWidthPixel(column);
				if (!hiddenColumnFound && columnWidth < 1)
				{
					firstHiddenColumn = column;
					hiddenColumnFound = true;
				}

				if (column <= lastColumn)
				{
					usedWidth += columnWidth;
				}
			}

			cells[row, fakeColumn].Value = null;
			cells.DeleteColumn(fakeColumn);

			return new PageLayout(usedWidth, usedWidth, firstPage.EndColumn, lastColumn, firstHiddenColumn, hasHorizontalBreaks);
		}

		/// <summary>
		/// A per-sheet entry wins over the workbook-wide value, and __NONE counts as unset. Any
		/// orientation or paper size applied here sets the shared ignore flag, which disables
		/// SavePdf's one-page-wide option for the whole workbook.
		/// </summary>
		private void AddPageOrientationAndSizeSettings(Worksheet worksheet)
		{
			if (reportProperties.PageOrientationsByName.ContainsKey(worksheet.Name))
			{
				worksheet.PageSetup.Orientation = ReportWorkbookHelpers.ConvertPageOrientation(reportProperties.PageOrientationsByName[worksheet.Name]);
				reportProperties.IgnoreAllColumnsInOnePagePerSheet = true;
			}
			else if (reportProperties.PageOrientationSpecified)
			{
				if (reportProperties.PageOrientation != ReportPageOrientation.__NONE)
				{
					worksheet.PageSetup.Orientation = ReportWorkbookHelpers.ConvertPageOrientation(reportProperties.PageOrientation);
					reportProperties.IgnoreAllColumnsInOnePagePerSheet = true;
				}
			}

			if (reportProperties.PageSizesByName.ContainsKey(worksheet.Name))
			{
				worksheet.PageSetup.PaperSize = ReportWorkbookHelpers.ConvertPaperSize(reportProperties.PageSizesByName[worksheet.Name]);
				reportProperties.IgnoreAllColumnsInOnePagePerSheet = true;
			}
			else if (reportProperties.PageSizeSpecified)
			{
				if (reportProperties.PageSize != ReportPageSize.__NONE)
				{
					worksheet.PageSetup.PaperSize = ReportWorkbookHelpers.ConvertPaperSize(reportProperties.PageSize);
					reportProperties.IgnoreAllColumnsInOnePagePerSheet = true;
				}
			}
		}

		/// <summary>
		/// Autofits each listed row across columns 0..MaxDataColumn, measuring wrapped text by
		/// paragraph and merged cells by line, and writes the result back as an explicit pixel
		/// height. It then grows the row to its tallest anchored picture but never shrinks it.
		/// </summary>
		private void ProcessRowHeaderCellsToAutoFit(SheetLayoutState info, Worksheet worksheet)
		{
			var autoFitterOptions = new AutoFitterOptions
			{
				AutoFitWrappedTextType = AutoFitWrappedTextType.Paragraph,
				AutoFitMergedCellsType = AutoFitMergedCellsType.EachLine,
			};

			foreach (int row in info.RowIndices)
			{
				worksheet.AutoFitRow(row, 0, worksheet.Cells.MaxDataColumn, autoFitterOptions);
				worksheet.Cells.SetRowHeightPixel(row, worksheet.Cells.GetRowHeightPixel(row));

				Picture[] headerPictures = worksheet.Pictures.Where(pic => pic.UpperLeftRow == row).ToArray();
				if (headerPictures.Any())
				{
					int maxHeaderPictureRowHeight = headerPictures.Max(pic => pic.Height);
					if (worksheet.Cells.GetRowHeightPixel(row) < maxHeaderPictureRowHeight)
					{
						worksheet.Cells.SetRowHeightPixel(row, maxHeaderPictureRowHeight);
					}
				}
			}
		}

		/// <summary>
		/// The column counterpart of the row autofit: each listed column is autofitted, its width
		/// is written back in pixels, and it is widened to the widest picture anchored in it.
		/// </summary>
		private void ProcessColumnHeaderCellsToAutoFit(SheetLayoutState info, Worksheet worksheet)
		{
			foreach (int column in info.ColumnIndices)
			{
				worksheet.AutoFitColumn(column);
				worksheet.Cells.SetColumnWidthPixel(column, worksheet.Cells.GetColumnWidthPixel(column));

				Picture[] headerPictures = worksheet.Pictures.Where(pic => pic.UpperLeftColumn == column).ToArray();
				if (headerPictures.Any())
				{
					int maxHeaderPictureWidth = headerPictures.Max(pic => pic.Width);
					if (worksheet.Cells.GetColumnWidthPixel(column) < maxHeaderPictureWidth)
					{
						worksheet.Cells.SetColumnWidthPixel(column, maxHeaderPictureWidth);
					}
				}
			}
		}

		/// <summary>
		/// A value of 0 leaves that direction unconstrained, so Height fits one page tall with any
		/// number of pages wide. Any other Scaling value leaves the page setup unchanged.
		/// </summary>
		private void AutoFitSpecifiedHeaderColumnsPostprocessing(Worksheet worksheet, SheetLayoutState info)
		{
			switch (info.Scaling)
			{
				case SheetPrintScaling.WidthAndHeight:
					worksheet.PageSetup.FitToPagesWide = 1;
					worksheet.PageSetup.FitToPagesTall = 1;
					break;

				case SheetPrintScaling.Height:
					worksheet.PageSetup.FitToPagesWide = 0;
					worksheet.PageSetup.FitToPagesTall = 1;
					break;

				case SheetPrintScaling.Width:
					worksheet.PageSetup.FitToPagesWide = 1;
					worksheet.PageSetup.FitToPagesTall = 0;
					break;
			}
		}

		/// <summary>
		/// Each position is (row X, column Y). Wrapping is turned off, the text width is converted
		/// to character units at about 7.126 px per bold letter, and the column is widened but
		/// never narrowed. Example: 214 px across a 3-column merge gives 214 / 7.126 / 3 ≈ 10.0 per
		/// column.
		/// </summary>
		private void ProcessHeaderCellsToAutoFit(SheetLayoutState info, Worksheet worksheet)
		{
			foreach (Point2D<int> cellPosition in info.HeaderCellToAutoFit)
			{
				Cell cell = worksheet.Cells[cellPosition.X, cellPosition.Y];

				const double WidthPerBoldLetter = 7.125668449197861;
				double widthPerLetter = WidthPerBoldLetter;
				Style style = cell.GetStyle();
				style.IsTextWrapped = false;
				cell.SetStyle(style);

				Range mergedRange = cell.GetMergedRange();
				if (mergedRange != null)
				{
					double colNumber = SheetHelpers.GetMultilineWidth(cell) / widthPerLetter / mergedRange.ColumnCount;
					if (colNumber > mergedRange.ColumnWidth)
					{
						mergedRange.ColumnWidth = colNumber;
					}
				}
				else
				{
					double colNumber = SheetHelpers.GetMultilineWidth(cell) / widthPerLetter;
					if (colNumber > worksheet.Cells.GetColumnWidth(cellPosition.Y))
					{
						worksheet.Cells.SetColumnWidth(cellPosition.Y, colNumber);
					}
				}

				// Text containing a line break gets wrapping turned back on after the width is
				// set.
				if (cell.DisplayStringValue.Contains('\n'))
				{
					Style style2 = cell.GetStyle();
					style.IsTextWrapped = true;
					cell.SetStyle(style);
				}
			}
		}

		/// <summary>
		/// Precedence: VerticalCenterLeft, then Left, then Float, then the default layout below the
		/// previous content.
		/// </summary>
		private static void ElementAlignmentTypeProcessing(SheetLayoutState info, BaseReportElementWithId report, int startingRow)
		{
			if (report.ElementAlignmentSpecified && report.ElementAlignment == BaseReportElementWithIdElementAlignment.VerticalCenterLeft)
			{
				VerticalCenterLeftAlignmentProcessing(info, startingRow, report);
				return;
			}

			if (report.ElementAlignmentSpecified && report.ElementAlignment == BaseReportElementWithIdElementAlignment.Left)
			{
				LeftAlignmentProcessing(info, report);
				return;
			}

			if (report.Float)
			{
				FloatProcessing(info, report);
				return;
			}

			DefaultAlignmentProcessing(info, startingRow, report);
		}

		/// <summary>
		/// Same effect as DefaultAlignmentProcessing: column 0, the row after the spacing, and the
		/// element-set height reset.
		/// </summary>
		private static void VerticalCenterLeftAlignmentProcessing(SheetLayoutState info, int startingRow, BaseReportElementWithId reportContent)
		{
			info.ColumnOffset = 0;
			info.CurrentCellRow = startingRow + reportContent.RowSpacingBefore;
			info.LastElementEndColumn = info.ColumnOffset + reportContent.ColSpacingBefore;
			info.CurrentElementSetHeight = 0;
		}

		/// <summary>
		/// Starts a new column block at BaseMaxColumn on row 0; CurrentElementSetHeight is left
		/// unchanged.
		/// </summary>
		private static void LeftAlignmentProcessing(SheetLayoutState info, BaseReportElementWithId reportContent)
		{
			info.ColumnOffset = info.BaseMaxColumn;
			info.LastElementEndColumn = info.ColumnOffset + reportContent.ColSpacingBefore;
			info.CurrentCellRow = 0;
		}

		/// <summary>
		/// Returns to the previous element's start row and moves right. Example:
		/// LastElementEndColumn 5, FloatSpacing 2.7 and ColSpacingBefore 1 give 5 + 2 + 1 = 8.
		/// </summary>
		private static void FloatProcessing(SheetLayoutState info, BaseReportElementWithId reportContent)
		{
			info.CurrentCellRow = info.LastElementStartRow;
			info.LastElementEndColumn += (int)reportContent.FloatSpacing + reportContent.ColSpacingBefore;
		}

		private static void DefaultAlignmentProcessing(SheetLayoutState info, int startingRow, BaseReportElementWithId reportContent)
		{
			info.ColumnOffset = 0;
			info.CurrentCellRow = startingRow + reportContent.RowSpacingBefore;
			info.LastElementEndColumn = info.ColumnOffset + reportContent.ColSpacingBefore;
			info.CurrentElementSetHeight = 0;
		}

		/// <summary>
		/// Exports the chart into a temporary workbook and takes that sheet's first chart. When
		/// there are properties, fonts come from them. With exactly one chart shape, the result is
		/// a watermarked PNG; otherwise it is an EMF. The caller owns the returned stream, which is
		/// positioned at 0, and the workbook is disposed on return.
		/// </summary>
		internal static MemoryStream RenderChartToStream(ReportChart chartConfig, WatermarkSettingsBase reportProperties = null)
		{
			var settings = new SheetLayoutState();
			if (reportProperties != null)
			{
				settings.DefaultFontSize = reportProperties.EffectiveFontSize;
				settings.DefaultFontName = reportProperties.EffectiveFontName;
			}

			using (Workbook wb = new Workbook())
			{
				Style style = wb.CreateBuiltinStyle(BuiltinStyleType.Normal);
				int t = wb.Worksheets.Add();
				FontFormatter.ApplyFont(wb.DefaultStyle.Font, reportProperties);

				Worksheet ws = wb.Worksheets[0];
				ws.Cells.StandardWidth = 8.4;
				ws.Cells.StandardHeight = 15;

				new WorksheetElementExporter(ws, settings).Export(chartConfig);

				Chart chart = ws.Charts[0];

				/* Chart appearance configuration */
				if (reportProperties != null)
				{
					ConfigureChartFont(chart, reportProperties);
				}

				// Only the exact spellings "Auto" and "auto" select the fixed width.
				if (chartConfig.Width == "Auto" || chartConfig.Width == "auto")
				{
					chart.ChartObject.Width = AutoWidth;
				}

				if (chartConfig.SizeSpecified)
				{
					double multiplier = 1;
					// Minus divides both sides by √2 and Minus2 by 2; other sizes keep a factor of
					// 1. Example: 630 becomes 445 or 315.
					switch (chartConfig.Size)
					{
						case ReportChartSize.Minus:
							multiplier = Math.Sqrt(2);
							break;

						case ReportChartSize.Minus2:
							multiplier = 2;
							break;
						default:
							break;
					}
					chart.ChartObject.Width = (int)(chart.ChartObject.Width / multiplier);
					chart.ChartObject.Height = (int)(chart.ChartObject.Height / multiplier);
				}

				if (chart.Shapes.Count != 1)
				{
					var msToRender = new MemoryStream();
					chart.ToImage(msToRender, ImageFormat.Emf);
					msToRender.Position = 0;
					return msToRender;
				}

				return AddWatermark(chart, chartConfig.WatermarkText, chartConfig.WatermarkTransparency);
			}
		}

		/// <summary>
		/// A transparency outside 0..1 falls back to 0.90, giving alpha (1 - 0.9) * 255 ≈ 25. The
		/// chart is rendered to PNG, loaded into a Bitmap, the text is drawn over it, and the
		/// result is re-encoded into a new stream.
		/// </summary>
		private static MemoryStream AddWatermark(Chart chart, string watermarkText, double watermarkTransparency)
		{
			double transparency = watermarkTransparency >= 0 && watermarkTransparency <= 1 ? watermarkTransparency : 0.90;
			Color of = Color.FromArgb((int)((1 - transparency) * 255), Color.Black);
			using (var ms = new MemoryStream())
			{
				chart.ToImage(ms, ImageFormat.Png);
				ms.Position = 0;
				using (var imageStream = new MemoryStream())
				{
					imageStream.Position = 0;
					var b = new Bitmap(ms);
					using (Graphics graph = Graphics.FromImage(b))
					{
						// Set the smoothing mode.
						graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

						// Interpolation determines how values between two endpoints are calculated.
						graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

						// PixelOffsetMode determines how pixels are rendered.
						graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

						//Set the TextRenderingHint 
						graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

						// Rotates the whole drawing surface to 340 degrees, so the layout
						// rectangle below is placed in the rotated coordinates.
						graph.RotateTransform(340f);
						var stringFormat = new StringFormat
						{
							Alignment = StringAlignment.Center,
							LineAlignment = StringAlignment.Center,
							Trimming = StringTrimming.Word,
						};
						// The text is centred in a rectangle 10 px smaller than the image and
						// offset by (-70, 50).
						var stringPosition = new RectangleF(-70, 50, b.Width - 10, b.Height - 10);
						graph.DrawString(watermarkText, new System.Drawing.Font(WatermarkSettingsBase.WatermarkFontName, 50), new SolidBrush(of), stringPosition, stringFormat);
						graph.Flush();
					}

					var ms1 = new MemoryStream();
					b.Save(ms1, ImageFormat.Png);
					ms1.Position = 0;
					return ms1;
				}
			}
		}

		/// <summary>
		/// Applies the report font to each listed chart text part, including the secondary and
		/// series axes, so no part keeps the library's default font.
		/// </summary>
		private static void ConfigureChartFont(Chart chart, WatermarkSettingsBase reportProperties)
		{
			if (chart == null)
			{
				throw new ArgumentNullException(nameof(chart));
			}

			if (reportProperties == null)
			{
				throw new ArgumentNullException(nameof(reportProperties));
			}

			FontFormatter.ApplyFont(chart.CategoryAxis.Title.Font, reportProperties);
			FontFormatter.ApplyFont(chart.CategoryAxis.DisplayUnitLabel.Font, reportProperties);
			FontFormatter.ApplyFont(chart.CategoryAxis.TickLabels.Font, reportProperties);
			FontFormatter.ApplyFont(chart.ChartArea.Font, reportProperties);
			FontFormatter.ApplyFont(chart.ChartDataTable.Font, reportProperties);
			FontFormatter.ApplyFont(chart.ChartObject.Font, reportProperties);
			FontFormatter.ApplyFont(chart.Legend.Font, reportProperties);
			FontFormatter.ApplyFont(chart.PlotArea.Font, reportProperties);
			FontFormatter.ApplyFont(chart.SecondCategoryAxis.Title.Font, reportProperties);
			FontFormatter.ApplyFont(chart.SecondCategoryAxis.DisplayUnitLabel.Font, reportProperties);
			FontFormatter.ApplyFont(chart.SecondCategoryAxis.TickLabels.Font, reportProperties);
			FontFormatter.ApplyFont(chart.SecondValueAxis.Title.Font, reportProperties);
			FontFormatter.ApplyFont(chart.SecondValueAxis.DisplayUnitLabel.Font, reportProperties);
			FontFormatter.ApplyFont(chart.SecondValueAxis.TickLabels.Font, reportProperties);
			FontFormatter.ApplyFont(chart.SeriesAxis.Title.Font, reportProperties);
			FontFormatter.ApplyFont(chart.SeriesAxis.DisplayUnitLabel.Font, reportProperties);
			FontFormatter.ApplyFont(chart.SeriesAxis.TickLabels.Font, reportProperties);
			FontFormatter.ApplyFont(chart.Title.Font, reportProperties);
			FontFormatter.ApplyFont(chart.ValueAxis.Title.Font, reportProperties);
			FontFormatter.ApplyFont(chart.ValueAxis.DisplayUnitLabel.Font, reportProperties);
			FontFormatter.ApplyFont(chart.ValueAxis.TickLabels.Font, reportProperties);
		}
	}
}
