/*
 * Reads a matrix where each plate position has its own cell reference, building rows by visiting
 * positions in row-major order after the name line.
 */
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;

using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Cells
{
	internal class PositionMatrixCellsReader : MatrixCellsReaderBase<PositionsMatrixReferences>
	{
		private IReadOnlyDictionary<int, string> Positions { get; }

		public PositionMatrixCellsReader(ExcelReader reader, Matrix matrix, PlateDimensions dimensions, int? usedPositionsCount,
			PositionsMatrixReferences references) :
			base(reader, matrix, dimensions, usedPositionsCount, references)
		{
			// References without a specified index are ignored, and duplicate indexes keep the
			// first.
			Positions = References.Positions
				.Where(p => p.IndexSpecified)
				.Distinct(Comparer)
				.ToDictionary(p => p.Index, p => p.Reference);
		}

		public override IEnumerable<string> Read()
		{
			yield return ReadMatrixName();

			for (int i = 0; i < Height; i++)
			{
				yield return ReadRow(i);
			}
		}

		private string ReadRow(int zRowIndex)
		{
			// Row r covers positions Width*r up to Width*r+Width-1; with width 12, row 1 covers
			// positions 12 to 23.
			var rowPositions = Enumerable.Range(Width * zRowIndex, Width);
			var rowValues = rowPositions.Select(GetPositionValue);

			return Merge(rowValues);
		}

		private string GetPositionValue(int zPositionIndex)
		{
			// Unmapped positions show "-"; mapped ones take the first value read, or "-" when
			// nothing is read.
			if (!Positions.ContainsKey(zPositionIndex))
			{
				return "-";
			}

			var reference = Positions[zPositionIndex];
			var values = ReadReference(reference).ToArray();

			return FirstOrEmpty(values);
		}
	}
}
