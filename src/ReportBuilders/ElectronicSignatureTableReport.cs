/*
 * Converts signature table data into an optional title followed by a borderless, auto-fitted table
 * in which each data row becomes three cells: operation, signer name and date/time. A null or
 * empty row list produces no elements at all. The handwriting font is looked up once per table and
 * shared by every row's name cell. When placeholders are needed instead, BuildEmptyElements yields
 * one under the title id and one under the table id.
 */
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using System.Collections.Generic;
using System.Linq;

namespace ReportBuilders
{
	/// <summary>
	/// Transforms an electronic signature table to a title and a table for a report.
	/// </summary>
	internal class ElectronicSignatureTableReport : ReportConverterBase<ElectronicSignatureTableData>
	{
		private readonly IFontSource mrFontSource;
		private const string rStrDefaultHandwritingFont = "Lucida Handwriting";
		private const string rStrFallbackHandwritingFont = "Bermuda Script";

		public ElectronicSignatureTableReport(IFontSource rFontSource)
		{
			mrFontSource = rFontSource;
		}

		private IFontSource FontSource { get { return mrFontSource; } }

		protected override IEnumerable<BaseReportElement> BuildElements(ElectronicSignatureTableData rTableData)
		{
			// Returning before the title means a table without rows gets neither a title nor an
			// empty table.
			if (rTableData.Rows == null || rTableData.Rows.Any() == false)
				yield break;

			var titleElement = CreateTitleElement(rTableData);
			// CreateTitleElement can return null, in which case only the table is yielded.
			if (titleElement != null)
				yield return titleElement;

			//Must use internal font; cannot rely on fonts in template results.
			var preferredFont = FontSource.Fonts.FirstOrDefault(f => f.Source.Equals(rStrDefaultHandwritingFont)) ??
								FontSource.Fonts.FirstOrDefault(f => f.Source.Equals(rStrFallbackHandwritingFont));

			yield return new GroupTable
			{
				Id = rTableData.Id,
				AutoFitColumns = true,
				SheetName = rTableData.SheetName,
				DisplayTableBorder = false,
				DisplayTableBorderSpecified = true,
				Row = rTableData.Rows.Select(r => CreateSignatureRow(r, preferredFont)).ToArray(),
			};
		}

		/// <summary>
		/// Cell order here fixes the column order: operation, then name, then date/time.
		/// </summary>
		private static TableRow CreateSignatureRow(ElectronicSignatureTableData.Row row, System.Windows.Media.FontFamily preferredFont)
		{
			return new TableRow
			{
				Col = new[]
					{
						CreateOperationTableCell(row),
						CreateNameTableCell(row, preferredFont),
						CreateDateTimeTableCell(row),
					}
			};
		}

		private static TableCell CreateOperationTableCell(ElectronicSignatureTableData.Row row)
		{
			return new TableCell
			{
				Alignment = Alignment.Left,
				AlignmentSpecified = true,
				Text = new[] { row.OperationInfo },
				Strikethrough = row.IsStrikethrough
			};
		}

		private static TableCell CreateNameTableCell(ElectronicSignatureTableData.Row row, System.Windows.Media.FontFamily preferredFont)
		{
			return new TableCell
			{
				Text = new[] { row.UserFullName },
				Underline = true,
				FontName = preferredFont?.Source ?? rStrFallbackHandwritingFont,
				Strikethrough = row.IsStrikethrough
			};
		}

		private static TableCell CreateDateTimeTableCell(ElectronicSignatureTableData.Row row)
		{
			return new TableCell
			{
				Text = new[] { row.DateTime },
				Strikethrough = row.IsStrikethrough
			};
		}

		/// <summary>
		/// Placeholder elements for the title and the table.
		/// </summary>
		protected override IEnumerable<EmptyReportElement> BuildEmptyElements(ElectronicSignatureTableData tableData)
		{
			// Yields the placeholders in the same order as BuildElements, title id first and then
			// the table id.
			yield return new EmptyReportElement(BuildTitleId(tableData));
			yield return new EmptyReportElement(tableData.Id);
		}
	}
}
