/*
 * Reads spectral series whose well labels run across the row from column one. Each well's values
 * go down its column from the next row, and X is read from column zero of the same row.
 */
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class SparkSpectralMatrixImporter : KineticMatrixImporterBase
    {
        public SparkSpectralMatrixImporter(Worksheet worksheet, SupportedMeasurements measurements) : base(worksheet, measurements)
        {
        }

        protected override IHeaderCellEnumerator InitializeHeaderCellEnumerator(int row)
        {
            return new HorizontalHeaderCellEnumerator(1);
        }

        protected override IRowCellEnumerator InitializeRowCellEnumerator(int row)
        {
            return new VerticalRowCellEnumerator(0, false, 0);
        }
    }
}
