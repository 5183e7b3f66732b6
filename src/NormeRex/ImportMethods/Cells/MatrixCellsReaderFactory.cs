/*
 * Creates the matrix reader that matches each reference type, handing on the spreadsheet reader,
 * plate dimensions and used-position count it received once at construction.
 */
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;

using System;

namespace NormeRex.ImportMethods.Cells
{
	internal class MatrixCellsReaderFactory
	{
		private ExcelReader Reader { get; }
		private PlateDimensions Dimensions { get; }
		private int? UsedPositionsCount { get; }

		public MatrixCellsReaderFactory(ExcelReader reader, PlateDimensions dimensions, int? usedPositionsCount)
		{
			Reader = reader ?? throw new ArgumentNullException(nameof(reader));
			Dimensions = dimensions ?? throw new ArgumentNullException(nameof(dimensions));
			UsedPositionsCount = usedPositionsCount;
		}

		/// <summary>
		/// Grid, position, row and column references each map to their own reader; any other
		/// reference type, including null, gives null.
		/// </summary>
		public IMatrixCellsReader Create(Matrix matrix, MatrixReferencesBase references) => references switch
		{
			GridMatrixReferences grid => new GridMatrixCellsReader(Reader, matrix, Dimensions, UsedPositionsCount, grid),
			PositionsMatrixReferences positions => new PositionMatrixCellsReader(Reader, matrix, Dimensions, UsedPositionsCount, positions),
			RowsMatrixReferences rows => new RowMatrixCellsReader(Reader, matrix, Dimensions, UsedPositionsCount, rows),
			ColumnsMatrixReferences columns => new ColumnMatrixCellsReader(Reader, matrix, Dimensions, UsedPositionsCount, columns),
			_ => null
		};
	}
}
