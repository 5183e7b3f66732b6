/*
 * Lets the user bind each parameter of the measurement matrices to cell ranges in a loaded
 * workbook. Those ranges are coloured in the matrix colour, and their joined cell text is shown as
 * the parameter's value. Init loads the references, then the workbook, and then, under the
 * workbook lock, highlights every matrix and reads every value. A change of matrix arrangement
 * clears all highlights beforehand and redraws them afterwards, each under the lock. A range
 * picked in the sheet becomes the selected parameter's reference, and GetCellsSelection exports
 * the result.
 */
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using MediaColor = System.Windows.Media.Color;

namespace NormeRex.Desktop.Wizard.Steps
{
	public class WorkbookSelectorViewModel : WorkbookSelectorViewModelBase
	{
		private readonly CellsReferencesCollectionViewModel _cellsReferences = new CellsReferencesCollectionViewModel();

		public CellsReferencesCollectionViewModel References => _cellsReferences;

		public WorkbookSelectorViewModel(ISandboxBuilder sandboxBuilder, ILog log)
			: base(sandboxBuilder, log)
		{
			References.SelectedMatrixArrangementChanging += OnSelectedMatrixArrangementChanging;
			References.SelectedMatrixArrangementChanged += OnSelectedMatrixArrangementChanged;
		}

		public void Init(IImportFile workbookFile, SupportedMeasurements measurements, CellsReferences references)
		{
			References.Init(measurements, references);
			Init(workbookFile);
			InitSelection();
		}

		private void InitSelection()
		{
			Workbook.WithLock(ApplyInitialSelection);
		}

		private void ApplyInitialSelection()
		{
			HighlightAllMatrices();
			ReadAllParameterValues();
		}

		private void OnSelectedMatrixArrangementChanging()
		{
			Workbook.WithLock(ClearAllMatrices);
		}

		private void OnSelectedMatrixArrangementChanged()
		{
			Workbook.WithLock(HighlightAllMatrices);
		}

		private void ReadAllParameterValues()
		{
			foreach (CellsMatrixViewModel matrix in References.Matrices)
			{
				foreach (CellsParameterViewModel parameter in matrix.Parameters)
				{
					ReadParameterValue(parameter);
				}
			}
		}

		private void ReadParameterValue(CellsParameterViewModel parameter)
		{
			// A parameter without a reference keeps its previous Value; otherwise the cell texts
			// are joined with single spaces, e.g. "1", "2", "3" gives "1 2 3".
			if (!string.IsNullOrEmpty(parameter.Reference))
			{
				parameter.Value = JoinValues(Reader.ReadCellsData(parameter.Reference));
			}
		}

		private void ClearAllMatrices()
		{
			foreach (CellsMatrixViewModel matrix in References.Matrices)
			{
				ClearMatrix(matrix);
			}
		}

		private void ClearMatrix(CellsMatrixViewModel matrix)
		{
			foreach (CellsParameterViewModel parameter in matrix.Parameters)
			{
				ClearHighlight(parameter.Reference);
			}
		}

		private void HighlightAllMatrices()
		{
			foreach (CellsMatrixViewModel matrix in References.Matrices)
			{
				HighlightMatrix(matrix);
			}
		}

		private void HighlightMatrix(CellsMatrixViewModel matrix)
		{
			// A null matrix is skipped.
			if (matrix != null)
			{
				foreach (CellsParameterViewModel parameter in matrix.Parameters)
				{
					Highlight(parameter.Reference, matrix.Color);
					// Highlighting also refreshes each value, so a redraw after an arrangement
					// change keeps values in step with their ranges.
					ReadParameterValue(parameter);
				}
			}
		}

		protected override void OnSelectionChanged(RangeSelectionChangedEventArgs e)
		{
			CellsParameterViewModel parameter = References.SelectedMatrix?.SelectedParameter;
			if (parameter == null)
			{
				return;
			}
			// The old range is reset before the reference is replaced, so a moved selection leaves
			// no stale highlight.
			ClearHighlight(parameter.Reference);
			parameter.Reference = ImportCellsHelper.RemoveFileName(Workbook.RangeSelection.ToString());
			Highlight(parameter.Reference, References.GetCurrentColor());
			ReadParameterValue(parameter);
		}

		private string JoinValues(IEnumerable<string> strings)
		{
			return string.Join(" ", strings);
		}

		private void ClearHighlight(string reference)
		{
			string val = reference;
			// A null colour means clearing: ApplyColor turns it into a white fill with black text
			// and redraws the borders.
			Nullable<Color> color = default(Nullable<Color>);
			ApplyColor(val, color);
		}

		private void Highlight(string reference, string color)
		{
			Nullable<Color> color2 = ParseColor(color);
			ApplyColor(reference, color2);
		}

		private void ApplyColor(string reference, Nullable<Color> color)
		{
			// A null or empty reference changes nothing.
			if (string.IsNullOrEmpty(reference))
			{
				return;
			}
			Color customColor = (color.HasValue ? color.GetValueOrDefault() : Colors.White);
			Color fontColor = GetFontColor(customColor);
			Workbook.ActiveWorksheet.ProtectContents = false;
			foreach (IRange customRange in GetRanges(reference))
			{
				customRange.Interior.Color = customColor;
				customRange.Font.Color = fontColor;
				if (!color.HasValue)
				{
					// Only cleared ranges get their borders redrawn; highlighted ranges keep
					// whatever borders they had.
					ResetBorders(customRange);
				}
			}
			Workbook.ActiveWorksheet.ProtectContents = false;
		}

		private IEnumerable<IRange> GetRanges(string reference)
		{
			// When evaluation yields null, it is retried without the sheet prefix, e.g.
			// "Data!A1:B2" becomes "A1:B2".
			return EvaluateRanges(reference) ?? EvaluateRanges(StripSheetName(reference));
		}

		private void ResetBorders(IRange range)
		{
			// These are the four outer edges and the inner lines, all set to light grey dashed
			// hairlines.
			IBorder[] array = new IBorder[6];
			array[0] = range.Borders[BordersIndex.EdgeRight];
			array[1] = range.Borders[BordersIndex.EdgeTop];
			array[2] = range.Borders[BordersIndex.EdgeBottom];
			array[3] = range.Borders[BordersIndex.EdgeLeft];
			array[4] = range.Borders[BordersIndex.InsideVertical];
			array[5] = range.Borders[BordersIndex.InsideHorizontal];
			IBorder[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				IBorder obj = array2[i];
				obj.LineStyle = SpreadsheetGear.LineStyle.Dash;
				obj.Weight = BorderWeight.Hairline;
				obj.Color = Colors.LightGray;
			}
		}

		private Color GetFontColor(Color customColor)
		{
			// The weights sum to 1000, so the maximum is 255000 and 128000 is about half. Pure red
			// (255,0,0) gives 76245, which gets white text; yellow (255,255,0) gives 225930, which
			// gets black text.
			if (GetBrightness(customColor) <= 128000)
			{
				return Colors.White;
			}
			return Colors.Black;
		}

		private int GetBrightness(Color color)
		{
			return 299 * color.R + 587 * color.G + 114 * color.B;
		}

		private Nullable<Color> ParseColor(string color)
		{
			// Named or hex strings the WPF converter yields as a Color are copied with their
			// alpha; any other result gives null, which ApplyColor treats as clearing.
			if (!(System.Windows.Media.ColorConverter.ConvertFromString(color) is MediaColor mediaColor))
			{
				return default(Nullable<Color>);
			}
			MediaColor val = mediaColor;
			return Color.FromArgb(val.A, val.R, val.G, val.B);
		}

		public CellsReferences GetCellsSelection()
		{
			return References.Export();
		}

		public int GetReferencesCount()
		{
			// Counts only the selected matrix's parameters; with no matrix selected the count is
			// 0.
			return References.SelectedMatrix?.Parameters.Count() ?? 0;
		}

		private IRange[] EvaluateRanges(string reference)
		{
			return Workbook.ActiveWorksheet.EvaluateRanges(reference);
		}

		internal static string StripSheetName(string reference)
		{
			// With no '!', IndexOf returns -1 and Substring(0) keeps the whole reference;
			// "Sheet1!C3" gives "C3".
			return reference.Substring(reference.IndexOf('!') + 1);
		}
	}
}
