/*
 * Reads cell values from an Aspose.Cells workbook using an Excel-style selection string.
 * ReadCellsData splits the selection into references and gives unprefixed references the last
 * explicit sheet prefix. It then turns each reference into a CellArea and yields every cell's
 * string value, row by row. Ranges are trimmed to the sheet's used data, and whole-row or
 * whole-column references are widened to it. The reader owns the workbook and releases it in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Cells;

namespace NormeRex.Data.Cells
{
	public class ExcelReader : IDisposable
	{
		private readonly Workbook mWorkbook;
		/// <summary>
		/// These match a lone absolute row ("$5") or column ("$C") reference, which GetSelectedArea
		/// uses to detect whole-row and whole-column selections.
		/// </summary>
		private static readonly Regex mNumberRegex = new Regex(@"^\$[0-9]+$");
		private static readonly Regex mAlphabetRegex = new Regex(@"^\$[A-Za-z]+$");

		private Workbook Workbook => this.mWorkbook;

		public ExcelReader(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			mWorkbook = new Workbook(stream);
		}

		public ExcelReader(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				throw new ArgumentNullException(nameof(fileName));

			if (!File.Exists(fileName))
				throw new FileNotFoundException($"Could not find {fileName}.");

			mWorkbook = new Workbook(fileName);
		}

		public IEnumerable<string> ReadCellsData(string selection)
		{
			// Because this is an iterator, the null check and all parsing run only when
			// enumeration starts, not when the method is called.
			if (string.IsNullOrEmpty(selection))
				throw new ArgumentNullException(nameof(selection));

			foreach (var rangeRef in GetCellsDataFromRanges(selection))
			foreach (var cell in ReadCellsDataInternal(rangeRef))
				yield return cell?.StringValue;
		}

		private IEnumerable<Cell> ReadCellsDataInternal(string cells)
		{
			var selectedArea = GetSelectedArea(cells, out var worksheet);
			var worksheetCells = worksheet.Cells;
			// The end row is clamped to the last data row but never below the start row, so at
			// least one row is read. For A1:A1000 with data up to row index 9, rows 0 to 9 are
			// read; for A50 past the data, only row 49 is read.
			var maxRow = Math.Max(selectedArea.StartRow, Math.Min(selectedArea.EndRow, worksheetCells.MaxDataRow));
			var maxColumn = Math.Max(selectedArea.StartColumn, Math.Min(selectedArea.EndColumn, worksheetCells.MaxDataColumn));
			for (var r = selectedArea.StartRow; r <= maxRow; r++)
			for (var c = selectedArea.StartColumn; c <= maxColumn; c++)
				yield return worksheetCells[r, c];
		}

		private Worksheet GetWorksheet(string name)
		{
			Worksheet worksheet;
			if (string.IsNullOrEmpty(name))
			{
				worksheet = Workbook.Worksheets[0];
			}
			else
			{
				worksheet = Workbook.Worksheets[name];
				if (worksheet == null)
					throw new ArgumentException($"The specified worksheet name {name} is not valid.");
			}

			return worksheet;
		}

		private CellArea GetSelectedArea(string s, out Worksheet worksheet)
		{
			ParseSelectionString(s, out var worksheetName, out var selectionRef);
			ParseSelectionRef(selectionRef, out var firstCellRef, out var lastCellRef);

			worksheet = GetWorksheet(worksheetName);
			try
			{
				// A single-cell reference arrives with first and last equal, which gives a
				// one-cell area.
				var selectedArea = CellArea.CreateCellArea(firstCellRef, lastCellRef);
				// A "$5" start marks a whole-row reference, so the end column is stretched to the
				// last data column; a "$C" start likewise stretches the end row.
				if (IsNumberRef(firstCellRef))
					return CreateCellAreaWithEndColumn(selectedArea, worksheet.Cells.MaxDataColumn);
				if (IsAlphabetRef(firstCellRef))
					return CreateCellAreaWithEndRow(selectedArea, worksheet.Cells.MaxDataRow);

				return selectedArea;
			}
			catch (Exception ex)
			{
				throw new ArgumentException($"The specified selection reference {s} is not valid.", ex);
			}
		}

		private static CellArea CreateCellAreaWithEndColumn(CellArea cellArea, int column) => CellArea.CreateCellArea(cellArea.StartRow, cellArea.StartColumn, cellArea.EndRow, column);
		private static CellArea CreateCellAreaWithEndRow(CellArea cellArea, int row) => CellArea.CreateCellArea(cellArea.StartRow, cellArea.StartColumn, row, cellArea.EndColumn);

		private bool IsNumberRef(string value)
		{
			return mNumberRegex.IsMatch(value);
		}

		private bool IsAlphabetRef(string value)
		{
			return mAlphabetRegex.IsMatch(value);
		}

		private IEnumerable<string> GetCellsDataFromRanges(string rangeRefs)
		{
			// This holds the raw sheet prefix (quotes included) of the latest prefixed reference,
			// so "Sheet1!A1;B2" yields "Sheet1!A1" and "Sheet1!B2". References seen before any
			// prefix stay bare and read the first worksheet.
			var lastCellValue = string.Empty;
			foreach (var rangeRef in rangeRefs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			foreach (var refValue in rangeRef.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var worksheetName = GetWorksheetName(refValue);
				if (string.IsNullOrEmpty(worksheetName))
				{
					yield return GetCellRefWithWorksheetName(refValue, lastCellValue);
				}
				else
				{
					yield return refValue;
					lastCellValue = worksheetName;
				}
			}
		}

		private string GetCellRefWithWorksheetName(string cellRef, string worksheetName)
		{
			return string.IsNullOrEmpty(worksheetName) ? cellRef : $"{worksheetName}!{cellRef}";
		}

		private string GetWorksheetName(string cellRef)
		{
			return (cellRef.IndexOf('!') >= 0) ? cellRef.Substring(0, cellRef.IndexOf('!')) : string.Empty;
		}

		private void ParseSelectionString(string s, out string worksheetName, out string selectionRef)
		{
			var parts = s.Split(new[] { "!" }, 2, StringSplitOptions.RemoveEmptyEntries);
			worksheetName = parts.Length <= 1 ? string.Empty : parts[0];
			// Quoted names lose their outer quotes and doubled quotes become single, so "'Q1''s'"
			// becomes "Q1's".
			if (worksheetName.Length > 1 && worksheetName.StartsWith("'") && worksheetName.EndsWith("'"))
				worksheetName = worksheetName.Substring(1, worksheetName.Length - 2).Replace("''", "'");
			selectionRef = parts.Last();
		}

		private void ParseSelectionRef(string selectionRef, out string firstCellRef, out string lastCellRef)
		{
			// With no colon, both outputs are the same reference.
			var parts = selectionRef.Split(new[] { ":" }, 2, StringSplitOptions.RemoveEmptyEntries);
			firstCellRef = parts.First();
			lastCellRef = parts.Last();
		}

		public void Dispose()
		{
			Workbook.Dispose();
		}
	}
}
