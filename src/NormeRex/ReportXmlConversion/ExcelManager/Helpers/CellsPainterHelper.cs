/*
 * Adds Excel three-colour scale conditional formatting to rectangular ranges of one worksheet. The
 * public ColorCells overloads turn cell names or row and column indexes into cells and pass them
 * to one private method. ColorRepCells splits its range into single-row areas spread over several
 * formatting collections, so consecutive rows cycle through different scales.
 */
using System;
using System.Linq;
using Aspose.Cells;
using NormeRex.Data.Xml;
using ReportExport;

namespace NormeRex.ReportXmlConversion.ExcelManager.Helpers {

	public class CellsPainterHelper {

		private readonly Worksheet worksheet;

		public CellsPainterHelper(Worksheet worksheet) {
			if(worksheet == null) {
				throw new ArgumentNullException(nameof(worksheet));
			}
			this.worksheet = worksheet;
		}

		public void ColorCells(string startCell, string endCell, ColourScales colorScales) {
			ColorCells(worksheet.Cells[startCell], worksheet.Cells[endCell], colorScales);
		}

		public void ColorCells(int startRow, int startColumn, int endRow, int endColumn, ColourScales colorScales) {
			ColorCells(worksheet.Cells[startRow, startColumn], worksheet.Cells[endRow, endColumn], colorScales);
		}

		/// <summary>
		/// Each call adds a new conditional formatting collection rather than reusing an existing
		/// one. Min/Max lets the corners come in either order.
		/// </summary>
		private void ColorCells(Cell startCell, Cell endCell, ColourScales colorScales) {
			if(startCell == null) {
				throw new ArgumentNullException(nameof(startCell));
			}
			if(endCell == null) {
				throw new ArgumentNullException(nameof(endCell));
			}
			FormatConditionCollection fcs = worksheet.ConditionalFormattings[worksheet.ConditionalFormattings.Add()];

			var cellArea = new CellArea {
				StartRow = Math.Min(startCell.Row, endCell.Row),
				EndRow = Math.Max(startCell.Row, endCell.Row),
				StartColumn = Math.Min(startCell.Column, endCell.Column),
				EndColumn = Math.Max(startCell.Column, endCell.Column),
			};
			int index = fcs.AddArea(cellArea);

			ColorScale cs = fcs[fcs.AddCondition(FormatConditionType.ColorScale)].ColorScale;
			var scaleColors = ColorScaleSchemes.CreateSchema(colorScales);
			cs.MidColor = scaleColors.MediumColor;
			cs.MinColor = scaleColors.MinColor;
			cs.MaxColor = scaleColors.MaxColor;
		}

		public void ColorRepCells(int startRow, int startColumn, int endRow, int endColumn, TableRepSettingsRep[] repColourScales) {
			var cellArea = new CellArea {
				StartRow = Math.Min(startRow, endRow),
				EndRow = Math.Max(startRow, endRow),
				StartColumn = Math.Min(startColumn, endColumn),
				EndColumn = Math.Max(startColumn, endColumn),
			};
			// One new formatting collection is created per repeat setting. The lambda ignores the
			// setting, so only the number of entries matters here.
			var allConditions = repColourScales.OrderBy(i => i.Index).Select(rep => worksheet.ConditionalFormattings[worksheet.ConditionalFormattings.Add()]).ToList();

			int conditionIndex = 0;
			// Rows are handed out round-robin. With three collections and rows 5 to 9, rows 5 and
			// 8 go to collection 0, rows 6 and 9 to collection 1, and row 7 to collection 2.
			for(int i = cellArea.StartRow; i <= cellArea.EndRow; i++) {
				var rowArea = new CellArea {
					StartRow = i,
					EndRow = i,
					StartColumn = cellArea.StartColumn,
					EndColumn = cellArea.EndColumn
				};
				int index = allConditions[conditionIndex].AddArea(rowArea);
				conditionIndex++;
				if(conditionIndex >= allConditions.Count) {
					conditionIndex = 0;
				}
			}
			for(int j = 0; j < allConditions.Count; j++) {
				// Collection j takes its colours from the j-th entry of the array as passed.
				ColorScale cs = allConditions[j][allConditions[j].AddCondition(FormatConditionType.ColorScale)].ColorScale;
				var scaleColors = ColorScaleSchemes.CreateSchema(repColourScales[j].ColourScales);
				cs.MidColor = scaleColors.MediumColor;
				cs.MinColor = scaleColors.MinColor;
				cs.MaxColor = scaleColors.MaxColor;
			}
		}
	}
}
