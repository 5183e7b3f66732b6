/*
 * Recognises a well-data header row and yields an OperationDataStartNode. Its address covers that
 * row and every following row that matches a header again or has a blank first column.
 */
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal class WellOperationDataNodeReader : NodeReaderBase
    {
        public WellOperationDataNodeReader(NodeWorksheet nodeWorksheet) : base(nodeWorksheet) { }

        public override bool IsMatch(int row)
        {
            return Worksheet.IsWellDataHeaderRow(row);
        }

        public override bool TryParse(int row, out NodeBase node)
        {
            node = null;
            if (!IsMatch(row))
            {
                return false;
            }

            int start = row;
            do
            {
                // Stops at the first row that fails, or once past MaxRow; row-- then steps back to
                // the last row that belonged.
                row++;
            } while (row <= Worksheet.Cells.MaxRow && IsMatrixDataRow(row));

            row--;
            node = new OperationDataStartNode(NodeWorksheet.GetAddress(start, row));

            return true;
        }

        private bool IsMatrixDataRow(int row)
        {
            return IsMatch(row) || IsScanPositionContinuation(row);
        }

        private bool IsScanPositionContinuation(int row)
        {
            // Because of Trim, a first cell holding only whitespace also counts as a continuation
            // row.
            return string.IsNullOrEmpty(GetCellValue(row, 0).Trim());
        }
    }
}
