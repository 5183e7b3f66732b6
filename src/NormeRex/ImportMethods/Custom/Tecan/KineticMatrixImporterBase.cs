/*
 * Shared reading for series matrices, where each well holds a list of (X, Y) points. Header cells
 * locate the wells, and the row enumerator supplied by the subclass walks each well's cells. Wells
 * without a header become empty positions.
 */
using System.Linq;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal abstract class KineticMatrixImporterBase : PositionIdBasedMatrixImporterBase<Position2D<double>>
    {
        protected KineticMatrixImporterBase(Worksheet worksheet, SupportedMeasurements measurements)
            : base(worksheet, measurements)
        {
        }

        protected override IMatrix<double> ImportPrivate(int row)
        {
            PositionHeaderCell[] headerCells = EnumeratePositionHeaders(row).ToArray();
            var parsedPositions = ParsePositions(headerCells);
            return new Matrix2D<double>(EnumeratePositions(parsedPositions, () => Position2D<double>.Empty));
        }

        protected override Position2D<double> ReadPosition(PositionHeaderCell positionHeader)
        {
            var points = Position2D<double>.Empty;
            var rowCellEnumerator = RowCellEnumerator.Enumerate(positionHeader);
            // The X cell decides where a series ends: the first non-numeric X stops reading. A
            // missing Y is kept as NaN, so the points still line up with the X axis.
            foreach (var dataCell in rowCellEnumerator)
            {
                var xDataValue = GetDoubleValue(dataCell.XDataLocation);
                if (!xDataValue.HasValue)
                {
                    break;
                }

                var yDataValue = GetDoubleValue(dataCell.YDataLocation);
                points.Add(xDataValue.Value, yDataValue ?? double.NaN);
            }

            // A series with no points, or whose every Y is NaN, is reported as empty.
            bool allEmpty = points.All(x => double.IsNaN(x.Y));
            return allEmpty ? Position2D<double>.Empty : points;
        }
    }
}
