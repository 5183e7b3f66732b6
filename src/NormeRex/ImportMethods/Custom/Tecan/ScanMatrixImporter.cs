/*
 * Reads scan blocks whose well labels run down column zero on consecutive rows, from the row after
 * the block start. Each well's values run across its row from column three. The zero-based x;y
 * coordinate text is read from the block start row.
 */
using Aspose.Cells;
using NormeRex.Data;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class ScanMatrixImporter : ScanMatrixImporterBase
    {
        protected override string CoordinatesRegex => "(?<x>\\d+);(?<y>\\d+)";

        protected override bool IsZeroBasedCoordinates => true;

        public ScanMatrixImporter(Worksheet worksheet, SupportedMeasurements measurements)
            : base(worksheet, measurements)
        {
        }

        protected override IHeaderCellEnumerator InitializeHeaderCellEnumerator(int row)
        {
            return new VerticalHeaderCellEnumerator(1, 0);
        }

        protected override IRowCellEnumerator InitializeRowCellEnumerator(int row)
        {
            return new HorizontalRowCellEnumerator(row, 3, 0, false);
        }
    }
}
