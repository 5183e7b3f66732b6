/*
 * Reads spectral series whose well labels run down column zero from the row after the block start.
 * Each well's values run right from column one, and X is read from the block start row.
 */
using Aspose.Cells;
using NormeRex.Data;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class SpectralMatrixImporter : KineticMatrixImporterBase
    {
        public SpectralMatrixImporter(Worksheet worksheet, SupportedMeasurements measurements) : base(worksheet, measurements)
        {
        }

        protected override IHeaderCellEnumerator InitializeHeaderCellEnumerator(int row)
        {
            return new VerticalHeaderCellEnumerator(1, 0);
        }

        protected override IRowCellEnumerator InitializeRowCellEnumerator(int row)
        {
            return new HorizontalRowCellEnumerator(row, 1, 0, false);
        }
    }
}
