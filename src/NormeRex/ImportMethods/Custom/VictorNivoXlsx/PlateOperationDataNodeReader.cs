/*
 * Recognises the header row above a plate-layout data grid, using IsPlateDataHeaderRow with the
 * configured data width, and yields an OperationDataStartNode for the grid.
 */
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal class PlateOperationDataNodeReader : NodeReaderBase
    {
        private int DataWidth { get; }

        public PlateOperationDataNodeReader(NodeWorksheet nodeWorksheet, int dataWidth) : base(nodeWorksheet)
        {
            DataWidth = dataWidth;
        }

        public override bool IsMatch(int row)
        {
            return Worksheet.IsPlateDataHeaderRow(row, DataWidth);

        }

        public override bool TryParse(int row, out NodeBase node)
        {
            node = null;
            if (!IsMatch(row))
            {
                return false;
            }

            // The node's address is the single row after the header, where the grid begins.
            node = new OperationDataStartNode(NodeWorksheet.GetAddress(row + 1, row + 1));
            return true;
        }
    }
}
