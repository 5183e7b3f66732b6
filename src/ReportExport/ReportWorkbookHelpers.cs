using NormeRex.Data.Xml;
using System;
using System.IO;
using System.Linq;
using Aspose.Cells;

namespace ReportExport
{
	/// <summary>Helpers used while converting report XML into Excel format(s).</summary>
	internal static class ReportWorkbookHelpers
	{
		/// <summary>
		/// Perform security operations on the workbook if such are requested in the passed settings.
		/// </summary>
		/// <param name="workbook">Converted Excel workbook.</param>
		/// <param name="settings">Protection settings.</param>
		/// <exception cref="System.ArgumentException">Raised when Protect is used without ProtectionPassword.</exception>
		internal static void ApplyWorkbookProtection(Workbook workbook, SheetProtectionSettings settings)
		{
			// Protect the report if requested.
			if (!settings.ProtectSpecified)
				return;

			// A password is required whenever protection is requested. Without one, the workbook
			// is left unprotected and the call fails.
			if (string.IsNullOrEmpty(settings.ProtectionPassword))
				throw new ArgumentException("Protect used without ProtectionPassword");

			// The report enum value is matched to the Aspose.Cells ProtectionType by name. A name
			// with no match makes Enum.Parse throw ArgumentException.
			var protection = (Aspose.Cells.ProtectionType)Enum.Parse(typeof(Aspose.Cells.ProtectionType), settings.Protect.ToString());

			// Protect each worksheet based on Protect, where ProtectionPassword is
			// a password to unlock the sheet.
			foreach (var worksheet in workbook.Worksheets)
				worksheet.Protect(protection, settings.ProtectionPassword, string.Empty);
		}

		/// <summary>
		/// Convert paper size from report XML to a paper size used in Excel.
		/// </summary>
		/// <param name="size">Paper size.</param>
		/// <returns>Paper size that can be used in Workbook's worksheet's page set-up object.</returns>
		internal static PaperSizeType ConvertPaperSize(ReportPageSize size)
		{
			switch (size)
			{
				case ReportPageSize.A2:
					return PaperSizeType.PaperA2;
				case ReportPageSize.A3:
					return PaperSizeType.PaperA3;
				case ReportPageSize.A4:
					return PaperSizeType.PaperA4;
				case ReportPageSize.A5:
					return PaperSizeType.PaperA5;
				case ReportPageSize.A6:
					return PaperSizeType.PaperA6;
				case ReportPageSize.A1:
					return (PaperSizeType)300;
				case ReportPageSize.B4:
					return PaperSizeType.PaperB4;
				case ReportPageSize.B5:
					return PaperSizeType.PaperB5;
				case ReportPageSize.Letter:
					return PaperSizeType.PaperLetter;
				case ReportPageSize.Legal:
					return PaperSizeType.PaperLegal;
				case ReportPageSize.Tabloid:
					return PaperSizeType.PaperTabloid;
				case ReportPageSize.Statement:
					return PaperSizeType.PaperStatement;
				case ReportPageSize.Executive:
					return PaperSizeType.PaperExecutive;
				default:
					// Any report size without a case here stops the export instead of falling back
					// to a default size.
					throw new NotSupportedException($"{size} paper size is not supported.");
			}
		}

		internal static PageOrientationType ConvertPageOrientation(ReportPageOrientation orientation)
		{
			switch (orientation)
			{
				case ReportPageOrientation.Landscape:
					return PageOrientationType.Landscape;
				case ReportPageOrientation.Portrait:
					return PageOrientationType.Portrait;
				default:
					// Only Landscape and Portrait are mapped. Any other value stops the export.
					throw new NotSupportedException($"{orientation} paper orientation is not supported.");
			}
		}

		/// <summary>
		/// Get starting column for left group as base column count and right group as right column base count.
		/// </summary>
		/// <param name="section">Section with different groups.</param>
		/// <param name="conversionInfo">Layout state with information about page settings.</param>
		internal static void ApplyColumnBounds(WorksheetSection section, SheetLayoutState conversionInfo)
		{
			// The return value and both out values are stored together, so all three column bounds
			// come from the same measurement of the section.
			conversionInfo.MaxColumn = SheetHelpers.MeasureElementHeight(section, out var baseMaxColumn, out var rightGroupMaxColumn);
			conversionInfo.BaseMaxColumn = baseMaxColumn;
			conversionInfo.RightGroupMaxColumn = rightGroupMaxColumn;
		}

		/// <summary>
		/// Widen half-point borders and remove empty rows in the HTML file, its companion HTML files and stylesheet.css.
		/// </summary>
		/// <param name="htmlFile">Full path to temporal HTML file used while converting to Excel.</param>
		internal static void CleanExportedHtml(string htmlFile)
		{
			ModifyEntryContentAndSave(htmlFile);

			var htmlFileName = Path.GetFileNameWithoutExtension(htmlFile);
			// Companion files sit in a folder named after the HTML file with a "_files" suffix. If
			// that folder does not exist, only the main file is processed.
			var htmlFilesPath = Path.Combine(Path.GetDirectoryName(htmlFile), $"{htmlFileName}_files");
			if (!Directory.Exists(htmlFilesPath))
				return;

			// The stylesheet only gets the border replacement. Empty-row removal applies to HTML
			// files only.
			var stylesheet = Path.Combine(htmlFilesPath, "stylesheet.css");
			if (File.Exists(stylesheet))
				ModifyStyleDocument(stylesheet);

			var files = Directory.GetFiles(htmlFilesPath, "*.htm");
			for (var i = 0; i < files.Count(); i++)
				ModifyEntryContentAndSave(files[i]);
		}

		/// <summary>
		/// Set print title rows of the worksheet to the header row of the table.
		/// </summary>
		/// <param name="layout">Layout state with the current row.</param>
		/// <param name="table">Table being written.</param>
		/// <param name="workSheet">Worksheet to set.</param>
		internal static void SetPrintTitleRows(SheetLayoutState layout, GroupTable table, Worksheet workSheet)
		{
			if (table.Header == null)
				throw new InvalidProgramException("Table does not have header");

			var firstRowIndex = layout.CurrentCellRow;
			var numberOfHeaderRows = 1;
			// Excel print title ranges are 1-based while CurrentCellRow is 0-based, hence the +1.
			// With CurrentCellRow 4 and one header row, the range is "$5:$5".
			workSheet.PageSetup.PrintTitleRows = $"${firstRowIndex + 1}:${firstRowIndex + numberOfHeaderRows}";
		}

		/// <summary>
		/// Count the rows after the start row that the picture needs to fit its height.
		/// </summary>
		/// <param name="worksheet">Worksheet holding the picture.</param>
		/// <param name="picture">Picture to measure.</param>
		/// <param name="startRow">Row where the picture starts.</param>
		/// <returns>Number of additional rows covered by the picture.</returns>
		internal static int CountRowsForPictureHeight(Worksheet worksheet, Aspose.Cells.Drawing.Picture picture, int startRow)
		{
			var rowCount = 0;
			var height = worksheet.Cells.GetRowHeightInch(startRow + rowCount);
			// The loop stops once the summed heights reach the picture height, so the start row
			// alone counts as zero extra rows. For example, with rows 0.2 inch tall and a 0.5 inch
			// picture, the heights run 0.2, 0.4, 0.6 and the method returns 2.
			while (height < picture.HeightInch)
			{
				rowCount++;
				height += worksheet.Cells.GetRowHeightInch(startRow + rowCount);
			}
			return rowCount;
		}

		/// <summary>
		/// Set style elements after static HTML replacements
		/// </summary>
		private static string SetStyleElements(string content)
		{
			// The quote and colon prefixes limit the replacement to values that start right after
			// a delimiter, so values such as "1.5pt" are left as they are.
			return content.Replace(":.5pt", ":1pt")
				.Replace("'.5pt", "'1pt")
				.Replace("\".5pt", "\"1pt");
		}

		/// <summary>
		/// Setting empty rows (rows with cells with white styles) is used for hiding header rows on first page
		/// of excel sheet. These rows are redundant as they can be removed.
		/// </summary>
		private static string RemoveRepetativeEmptyRows(string content)
		{
			//Bugfix for HB-13555: Remove rows having cells with no width attribute
			return System.Text.RegularExpressions.Regex.Replace(content, @"<tr[^>]*>\s*(<td(?!.*width)[^>]*><\/td>\s+)+</tr>\s", "");
		}

		/// <summary>
		/// Set style elements and remove empty rows in the HTML file.
		/// </summary>
		/// <param name="htmlFile">Full path to HTML file.</param>
		private static void ModifyEntryContentAndSave(string htmlFile)
		{
			var content = File.ReadAllText(htmlFile);
			// Style replacement runs before row removal, so both steps see the same widened
			// attributes. Each file is rewritten in place.
			content = SetStyleElements(content);
			content = RemoveRepetativeEmptyRows(content);
			File.WriteAllText(htmlFile, content);
		}

		/// <summary>
		/// Set style elements in the CSS file.
		/// </summary>
		/// <param name="htmlFile">Full path to CSS file.</param>
		private static void ModifyStyleDocument(string htmlFile)
		{
			var content = File.ReadAllText(htmlFile);
			content = SetStyleElements(content);
			File.WriteAllText(htmlFile, content);
		}

		/// <summary>
		/// Apply page headers from XML to each page in the passed workbook.
		/// </summary>
		/// <param name="workbook">Converted Excel workbook.</param>
		/// <param name="header">Page header.</param>
		internal static void ApplyReportHeader(Workbook workbook, ReportHeader header)
		{
			if (header != null && header.DisableSpecified && header.Disable)
				return;

			// Only the first text entry is used. A missing header, a missing text list or an empty
			// first entry all lead to no header being set.
			var text = header == null || header.Text == null ? string.Empty : header.Text[0];
			if (string.IsNullOrEmpty(text))
				return;

			text = ConvertPageTokenToExcel(text);

			// 0 left aligned, 1 centered, 2 right aligned.
			var alignment = 0;
			// The header cannot be null here, because a null header gives empty text and returns
			// above.
			if (header.AlignmentSpecified)
				alignment = header.Alignment == Alignment.Left ? 0 : (header.Alignment == Alignment.Centre ? 1 : 2);

			ApplyHeaderOrFooter(workbook, text, alignment, true);
		}

		/// <summary>
		/// Apply page footers from XML to each page in the passed workbook.
		/// </summary>
		/// <param name="workbook">Converted Excel workbook.</param>
		/// <param name="footer">Page footer.</param>
		internal static void ApplyReportFooter(Workbook workbook, ReportFooter footer)
		{
			if (footer != null && footer.DisableSpecified && footer.Disable)
				return;

			// Only the first text entry is used. A missing footer, a missing text list or an empty
			// first entry all lead to no footer being set.
			var text = footer == null || footer.Text == null ? string.Empty : footer.Text[0];
			if (string.IsNullOrEmpty(text))
				return;

			text = ConvertPageTokenToExcel(text);

			// 0 left aligned, 1 centered, 2 right aligned.
			var alignment = 0;
			// The footer cannot be null here, because a null footer gives empty text and returns
			// above.
			if (footer.AlignmentSpecified)
				alignment = footer.Alignment == Alignment.Left ? 0 : (footer.Alignment == Alignment.Centre ? 1 : 2);

			ApplyHeaderOrFooter(workbook, text, alignment, false);
		}

		/// <summary>
		/// Conform page tokens from our report to those needed by Excel.
		/// </summary>
		/// <param name="text">Output from our report.</param>
		/// <returns>Text with page numbers tokenized in a special way recognized by Excel.</returns>
		private static string ConvertPageTokenToExcel(string text)
		{
			// "#[Page]" is replaced first, but it is not a prefix of "#[Pages]", so the
			// total-pages token survives the first replacement.
			return text.Replace("#[Page]", "&P").Replace("#[Pages]", "&N");
		}

		/// <summary>
		/// Apply header or footer to each page in workbook depending on the header flag.
		/// </summary>
		/// <param name="workbook">Converted Excel workbook.</param>
		/// <param name="text">Header or footer text.</param>
		/// <param name="alignment">Alignment for the text.</param>
		/// <param name="header">If true, output is header (footer otherwise).</param>
		private static void ApplyHeaderOrFooter(Workbook workbook, string text, int alignment, bool header)
		{
			// The same text and alignment are applied to every worksheet. Alignment 0, 1 and 2
			// select the left, center and right section.
			for (int i = 0; i < workbook.Worksheets.Count; i++)
			{
				var pageSetup = workbook.Worksheets[i].PageSetup;
				if (header)
					pageSetup.SetHeader(alignment, text);
				else
					pageSetup.SetFooter(alignment, text);
			}
		}

		/// <summary>
		/// Put the unescaped text into the cell.
		/// </summary>
		/// <param name="cell">Target cell.</param>
		/// <param name="text">Text to put.</param>
		internal static void SetTextValue(this Aspose.Cells.Cell cell, string text)
		{
			// The text is unescaped before it is written, so the cell holds the display form
			// rather than the escaped report form.
			cell.PutValue(ReportHelpers.UnescapeText(text));
		}
	}
}
