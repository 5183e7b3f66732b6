/*
 * Reads series blocks whose well labels run across the row from column three. Each well's values
 * run down its column from the next row, and the X values are taken from column one of the same
 * rows.
 */
using Aspose.Cells;
using NormeRex.Data;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class SparkKineticsMatrixImporter : KineticMatrixImporterBase
    {
        public SparkKineticsMatrixImporter(Worksheet worksheet, SupportedMeasurements measurements)
            : base(worksheet, measurements)
        {
        }

        protected override IHeaderCellEnumerator InitializeHeaderCellEnumerator(int row)
        {
            return new HorizontalHeaderCellEnumerator(3);
        }

        protected override IRowCellEnumerator InitializeRowCellEnumerator(int row)
        {
            return new VerticalRowCellEnumerator(1, false, 0);
        }
    }
}
