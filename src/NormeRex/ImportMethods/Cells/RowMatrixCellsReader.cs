/*
 * Reads a matrix whose values are given row by row, each row reference filling one line across the
 * plate width after the name line.
 */
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;

using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Cells
{
	internal class RowMatrixCellsReader : MatrixCellsReaderBase<RowsMatrixReferences>
	{
		private IReadOnlyDictionary<int, string> RowReferences { get; }

		public RowMatrixCellsReader(ExcelReader reader, Matrix matrix, PlateDimensions dimensions, int? usedPositionsCount,
			RowsMatrixReferences references) :
			base(reader, matrix, dimensions, usedPositionsCount, references)
        {
			// Duplicate row indexes are dropped, keeping the first, so building the dictionary
			// cannot fail on them.
			RowReferences = references.Rows
										.Distinct(Comparer)
										.ToDictionary(r => r.Index, r => r.Reference);
		}

		public override IEnumerable<string> Read()
		{
			yield return ReadMatrixName();

			for (int i = 0; i < Dimensions.Height; i++)
			{
				yield return ReadRow(i);
			}
		}

		private string ReadRow(int zRowIndex)
        {
			var row = GetRowPositions(zRowIndex);

			// Each row is padded with "-" or cut to exactly Width values; a three-value row on
			// width 5 becomes "a b c - -".
			return Merge(ComplementPositions(row, Dimensions.Width));
		}

		private IEnumerable<string> GetRowPositions(int zRowIndex)
        {
            // Rows without a reference become a full line of "-".
            if (!RowReferences.ContainsKey(zRowIndex))
            {
				return Enumerable.Empty<string>();
            }

			return ReadReference(RowReferences[zRowIndex]);
		}
	}
}
