/*
 * Reads area scans in which each well label sits in column zero, followed by one row of values per
 * grid row. Labels are therefore spaced by the grid height. Values are placed by their cell
 * position, not by coordinate text.
 */
using Aspose.Cells;
using NormeRex.Data;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class SparkScanAreaMatrixImporter : ScanMatrixImporterBase
    {
        protected override int PositionSizeKeyOffset { get; } = 0;
      
        protected override string PositionSizeKey { get; } = "Area Scan";
        
        protected override string CoordinatesRegex => "(?<y>\\d+);(?<x>\\d+)";

        protected override bool IsZeroBasedCoordinates => false;
        
        public SparkScanAreaMatrixImporter(Worksheet worksheet, SupportedMeasurements measurements)
            : base(worksheet, measurements)
        {
        }

        protected override IHeaderCellEnumerator InitializeHeaderCellEnumerator(int row)
        {
            return new VerticalHeaderCellEnumerator(0, PositionSize.Height);
        }

        protected override IRowCellEnumerator InitializeRowCellEnumerator(int row)
        {
            return new TwoDimensionalRowCellEnumerator(PositionSize);
        }

        protected override bool TryParseCoordinates(CellLocation coordinatesLocation, out Coordinates coordinates)
        {
            // The X location from the two-dimensional enumerator holds the grid row and column,
            // both one-based, so it maps directly to coordinates.
            coordinates = new Coordinates(coordinatesLocation.Column, coordinatesLocation.Row);
            return true;
        }
    }
}
