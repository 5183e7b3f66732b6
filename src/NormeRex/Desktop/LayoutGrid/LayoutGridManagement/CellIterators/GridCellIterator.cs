/*
 * Lays out one grid as cell addresses: a header row along the top, a side column on the left, a
 * name row spanning the content width, then one block of single cells per matrix position. All
 * four methods share the base content offset, so call order decides where each part lands. The
 * frame and name methods are lazy iterators that move the offset only once enumeration starts,
 * while GetContentCells moves it as soon as it is called.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellIterators
{
	public class GridCellIterator : CellIteratorBase
	{
		private const int FrameRowSpan = 1;
		private const int FrameColumnSpan = 1;

		public GridCellIterator(LayoutGridStyle layoutGridStyle,
								GridContentSize gridContentSize)
			: base(layoutGridStyle, gridContentSize)
		{
		}

		#region Implementation of ICellIterator

		public override IEnumerable<CellAddress> GetHorizontalFrame()
		{
			// Frame cells sit in row 0 starting at column 1, leaving column 0 for the vertical
			// frame; MatrixWidth 3 and PositionWidth 2 give spans at columns 1, 3 and 5.
			ContentOffset = ContentOffset.NextRow();
			int column = 1;

			for (int i = 0; i < MatrixWidth; i++)
			{
				var cell = new CellAddress(0, column, PositionWidth, FrameRowSpan);
				column += PositionWidth;
				yield return cell;
			}
		}

		public override IEnumerable<CellAddress> GetVerticalFrame()
		{
			ContentOffset = ContentOffset.NextColumn();
			int row = 1;
			int rowCount = 0;

			// This sequence never ends, so callers must bound it; with headers, PositionHeight 2
			// and MatrixHeight 2 it yields rows 2, 4, 7, 9, skipping a row before each block.
			while (true)
			{
				if (rowCount == 0 && LayoutGridStyle.IncludeMatrixHeaders)
					row++;

				var cell = new CellAddress(row, 0, FrameColumnSpan, PositionHeight);
				row += PositionHeight;

				rowCount++;
				if (rowCount == MatrixHeight)
					rowCount = 0;

				yield return cell;
			}
		}

		public override IEnumerable<CellAddress> GetNameCell()
		{
			var cell = new CellAddress(ContentOffset.Row, ContentOffset.Column,
									   MatrixWidth * PositionWidth, 1);

			// Advancing after the cell is built keeps the name at the old offset and puts the
			// content below it.
			ContentOffset = ContentOffset.NextRow();

			yield return cell;
		}

		public override IEnumerable<CellAddress> GetContentCells()
		{
			IEnumerable<CellAddress> result = Enumerable.Empty<CellAddress>();

			int startColumn = ContentOffset.Column;
			int startRow = ContentOffset.Row;

			// Each loop runs MatrixHeight or MatrixWidth times because its bound uses the starting
			// row or column, while the offset steps by whole positions.
			for (var i = ContentOffset.Row; i < (MatrixHeight + startRow); i++)
			{
				for (var j = ContentOffset.Column; j < (MatrixWidth + startColumn); ++j)
				{
					// Row and column are passed by value, so each lazily concatenated block keeps
					// the position current at this step.
					result = result.Concat(getCell(ContentOffset.Row, ContentOffset.Column));

					ContentOffset = new Offset(ContentOffset.Row,
											   ContentOffset.Column + PositionWidth);
				}

				// Returns to the starting column one position lower; offset (1,1), MatrixWidth 2,
				// MatrixHeight 1, PositionWidth 2, PositionHeight 1 give (1,1),(1,2),(1,3),(1,4),
				// ending at (2,1).
				ContentOffset = new Offset(ContentOffset.Row + PositionHeight, startColumn);
			}

			return result;
		}

		/// <summary>
		/// Expands one position into PositionHeight times PositionWidth single cells, row by row.
		/// </summary>
		private IEnumerable<CellAddress> getCell(int startRow, int startColumn)
		{
			for (var i = 0; i < PositionHeight; i++)
			{
				for (var j = 0; j < PositionWidth; ++j)
					yield return CellAddress.Cell(startRow + i, startColumn + j);
			}
		}

		#endregion
	}
}
