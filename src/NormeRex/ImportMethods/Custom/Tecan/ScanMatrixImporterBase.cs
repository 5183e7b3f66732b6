/*
 * Reads scan matrices in which each well holds a grid of points. Before the header-driven import
 * starts, the grid size is found by searching upward from the block for a label row and parsing a
 * "W x H" value from column four. Each well's cells are read until a coordinate cell fails to
 * parse. The parsed points are then laid out in full row-major order over the grid, with empty
 * points filling the holes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal abstract class ScanMatrixImporterBase : PositionIdBasedMatrixImporterBase<Position3D<double>>
    {
        private const string WidthKey = "width";
        private const string HeightKey = "height";
        private const string PositionSizeValueRegex = "(?<width>\\d+) x (?<height>\\d+)";

        protected PlateDimensions PositionSize { get; set; }

        /// <summary>
        /// Added to the row where the label is found, so the default of -1 reads the size from the
        /// row above the label.
        /// </summary>
        protected virtual int PositionSizeKeyOffset { get; } = -1;
        
        protected virtual string PositionSizeKey { get; } = "Multiple Reads per Well";
        
        protected const string XKey = "x";
        protected const string YKey = "y";
        protected abstract string CoordinatesRegex { get; }
        protected abstract bool IsZeroBasedCoordinates { get; }

        protected ScanMatrixImporterBase(Worksheet worksheet, SupportedMeasurements measurements)
            : base(worksheet, measurements)
        {
        }

        public override IMatrix<double> Import(ref int row)
        {
            // Must run before base.Import, because subclasses may build their enumerators from
            // PositionSize.
            PositionSize = ReadPositionSize(row);
            return base.Import(ref row);
        }

        protected override IMatrix<double> ImportPrivate(int row)
        {
            PositionHeaderCell[] headerCells = EnumeratePositionHeaders(row).ToArray();
            var parsedPositions = ParsePositions(headerCells);
            return new Matrix3D<double>(
              EnumeratePositions(parsedPositions, () => Position3D<double>.Empty), 
              PositionSize.Width, 
              PositionSize.Height);
        }

        private PlateDimensions ReadPositionSize(int row)
        {
            var positionDataRow = FindRowBackwards(v => v.StartsWith(PositionSizeKey), row) + PositionSizeKeyOffset;
            // A negative row is rejected as an unrecognized layout; with the default offset, a
            // label found on row zero gives -1.
            if (positionDataRow < 0)
            {
                throw GetUnrecognizedTypeError();
            }

            // The size text is always read from column four. For example, "5 x 3" gives width 5
            // and height 3, and matching ignores case, so "X" also separates.
            var match = Regex.Match(GetStringValue(positionDataRow, 4), PositionSizeValueRegex, RegexOptions.IgnoreCase);

            if (!match.Success)
            {
                throw GetUnrecognizedScanAreaError();
            }

            return new PlateDimensions(int.Parse(match.Groups[WidthKey].Value), int.Parse(match.Groups[HeightKey].Value));
        }

        protected override Position3D<double> ReadPosition(PositionHeaderCell positionHeader)
        {
            Point3D<double>[] points = EnumeratePoints(positionHeader).ToArray();
            return new Position3D<double>(EnumerateAllPoints(points));
        }

        private IEnumerable<Point3D<double>> EnumeratePoints(PositionHeaderCell positionHeader)
        {
            var rowCellEnumerator = RowCellEnumerator.Enumerate(positionHeader);
            foreach (var dataCell in rowCellEnumerator)
            {
                if (!TryParseCoordinates(dataCell.XDataLocation, out Coordinates coordinates))
                {
                    break;
                }

                var c = GetDoubleValue(dataCell.YDataLocation.Row, dataCell.YDataLocation.Column);
                // A missing value keeps its coordinates as an empty point instead of being
                // dropped.
                if (c == null)
                {
                    yield return Point3D<double>.CreateEmpty(coordinates.X, coordinates.Y);
                }
                else
                {
                    yield return new Point3D<double>(coordinates.X, coordinates.Y, c.Value);
                }
            }
        }

        protected virtual bool TryParseCoordinates(CellLocation coordinatesLocation, out Coordinates coordinates)
        {
            coordinates = default;

            string dataCoordinates = GetStringValue(coordinatesLocation.Row, coordinatesLocation.Column);
            // Regex.Match finds the first match anywhere in the text, so characters around the
            // number pair are ignored.
            var match = Regex.Match(dataCoordinates, CoordinatesRegex, RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return false;
            }

            coordinates = new Coordinates(int.Parse(match.Groups[XKey].Value), int.Parse(match.Groups[YKey].Value));
            return true;
        }

        private IEnumerable<Point3D<double>> EnumerateAllPoints(IReadOnlyList<Point3D<double>> parsedPoints)
        {
            // Zero-based grids run from 0 to W-1, others from 1 to W. A one-based 2 x 2 grid
            // yields (1,1), (2,1), (1,2), (2,2), with x varying fastest.
            var startIndex = IsZeroBasedCoordinates ? 0 : 1;
            foreach (var y in Enumerable.Range(startIndex, PositionSize.Height))
            {
                foreach (var x in Enumerable.Range(startIndex, PositionSize.Width))
                {
                    // A linear search runs for each grid cell. If a coordinate repeats, the first
                    // parsed point wins, and points outside the grid are dropped.
                    var point = parsedPoints.FirstOrDefault(p => p.X == x && p.Y == y);
                    yield return point ?? Point3D<double>.CreateEmpty(x, y);
                }
            }
        }
    }
}
