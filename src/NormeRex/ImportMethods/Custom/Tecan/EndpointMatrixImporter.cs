/*
 * Reads an endpoint plate block laid out as a grid: a header row of column numbers, followed by
 * rows labelled with letters. Each cell becomes a single-value position keyed by a zero-based well
 * index. Every well absent from the grid is filled with an empty endpoint position when the matrix
 * is built.
 */
using System.Collections.Generic;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class EndpointMatrixImporter : MatrixImporterBase
    {
        public EndpointMatrixImporter(Worksheet worksheet, SupportedMeasurements measurements)
            : base(worksheet, measurements)
        {
        }

        public override IMatrix<double> Import(ref int row)
        {
            IReadOnlyDictionary<int, Position1D<double>> parsedPositions = ParseEndpointPositions(ref row);
            return new Matrix1D<double>(EnumeratePositions(parsedPositions, () => Position1D<double>.EmptyEndpoint));
        }

        private IReadOnlyDictionary<int, Position1D<double>> ParseEndpointPositions(ref int row)
        {
            var positions = new Dictionary<int, Position1D<double>>();
            // The header row holds the column numbers and is skipped here. Through the ref
            // parameter, row ends at the first row whose label does not parse as letters.
            var headerRow = row++;

            while (PositionHelpers.TryParseIndexFromLetters(GetStringValue(row, 0), out int rowValue))
            {
                var columnIndex = 1;
                while (GetIntValue(headerRow, columnIndex) is int columnValue)
                {
                    // The well index is zero-based and row-major. A row value of 2 and a column
                    // header of 3 on a plate of width 12 gives (2-1)*12+3-1 = 14. A repeated index
                    // overwrites the earlier value.
                    positions[((rowValue - 1) * Width) + columnValue - 1] = ParseEndpointPosition(row, columnIndex);
                    columnIndex++;
                }

                row++;
            }

            return positions;
        }

        private Position1D<double> ParseEndpointPosition(int row, int col)
        {
            double? value = GetDoubleValue(row, col);
            if (!value.HasValue)
            {
                return Position1D<double>.EmptyEndpoint;
            }

            return new Position1D<double>(value.Value);
        }
    }
}
