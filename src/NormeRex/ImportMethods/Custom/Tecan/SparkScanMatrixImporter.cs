/*
 * Reads scan blocks whose well labels run across the row from column one. Each well's values go
 * down its column starting three rows below the label. One-based y;x coordinate text is read from
 * column zero of each value row.
 */
using Aspose.Cells;
using NormeRex.Data;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class SparkScanMatrixImporter : ScanMatrixImporterBase
    {
        protected override string CoordinatesRegex => "(?<y>\\d+);(?<x>\\d+)";

        protected override bool IsZeroBasedCoordinates => false;

        public SparkScanMatrixImporter(Worksheet worksheet, SupportedMeasurements measurements)
            : base(worksheet, measurements)
        {
        }

        protected override IHeaderCellEnumerator InitializeHeaderCellEnumerator(int row)
        {
            return new HorizontalHeaderCellEnumerator(1);
        }

        protected override IRowCellEnumerator InitializeRowCellEnumerator(int row)
        {
            return new VerticalRowCellEnumerator(0, false, 2);
        }
    }
}
