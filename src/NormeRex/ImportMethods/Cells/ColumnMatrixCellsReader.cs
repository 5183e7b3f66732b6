/*
 * Reads a matrix whose values are given column by column, each column reference supplying cells
 * from top to bottom. All columns are read up front, then each row is assembled across them and
 * joined with spaces, after the matrix name line.
 */
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;

using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Cells
{
	internal class ColumnMatrixCellsReader : MatrixCellsReaderBase<ColumnsMatrixReferences>
	{
		private IReadOnlyDictionary<int, string> ColumnReferences { get; }

		public ColumnMatrixCellsReader(ExcelReader reader, Matrix matrix, PlateDimensions dimensions, int? usedPositionsCount,
			ColumnsMatrixReferences references) :
			base(reader, matrix, dimensions, usedPositionsCount, references)
		{
			// The index comparer drops duplicate column indexes, keeping the first, so
			// ToDictionary does not throw on them.
			ColumnReferences = references.Columns
										.Distinct(Comparer)
										.ToDictionary(r => r.Index, r => r.Reference);
		}

		public override IEnumerable<string> Read()
		{
			yield return ReadMatrixName();

			var columns = Enumerable.Range(0, Dimensions.Width)
									.Select(ReadColumn)
									.ToArray();

			for (int row = 0; row < Height; row++)
			{
				yield return Merge(SelectRow(columns, row));
			}
		}

		private IEnumerable<string> SelectRow(string[][] columns, int zRowIndex)
		{
			// A missing column, or one shorter than the row index, contributes "-", and the row is
			// then padded or cut to Width. Example: width 3 with columns of 2, 3 and 0 cells gives
			// row 2 as "- x -".
			var row = columns.Select(c => c.ElementAtOrDefault(zRowIndex) ?? "-");

			return ComplementPositions(row, Width);
		}

		private string[] ReadColumn(int zColumnIndex)
		{
			// Column indexes without a reference read as empty, so they show "-" in every row.
			if (!ColumnReferences.ContainsKey(zColumnIndex))
			{
				return System.Array.Empty<string>();
			}

			return ReadReference(ColumnReferences[zColumnIndex]).ToArray();
		}
	}
}
