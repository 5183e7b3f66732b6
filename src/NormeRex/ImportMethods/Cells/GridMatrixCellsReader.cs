/*
 * Reads a matrix from a single cell reference, slicing the flat value list into rows of plate
 * width after the name line.
 */
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;

using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Cells
{
	internal class GridMatrixCellsReader : MatrixCellsReaderBase<GridMatrixReferences>
	{
		public GridMatrixCellsReader(ExcelReader reader, Matrix matrix, PlateDimensions dimensions, int? usedPositionsCount, GridMatrixReferences references) :
			base(reader, matrix, dimensions, usedPositionsCount, references)
		{ }

		public override IEnumerable<string> Read()
		{
			yield return ReadMatrixName();

			// Values are first padded or trimmed to the used-position count when one is known.
			var values = ComplementPositions(ReadReference(References.DataReference)).ToArray();

			int rowIndex = 0;

			// Rows continue while values remain, so 10 values on width 4 give rows of 4, 4 and 2
			// cells. The short last row is not padded, and each cell passes through
			// GetValueOrDefault with "-" as fallback.
			while (values.Length > rowIndex * Dimensions.Width)
			{
				var keepValue = values.Skip(rowIndex * Dimensions.Width);
				var row = keepValue.Take(Dimensions.Width);

				yield return Merge(row.Select(cell => cell.GetValueOrDefault("-")));

				rowIndex++;
			}
		}
	}
}
