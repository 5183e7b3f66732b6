/*
 * Locates a node by the worksheet it came from and its start and end rows; a single-row node has
 * equal start and end rows.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal class NodeAddress {
        public NodeWorksheet NodeWorksheet { get; }

        public int StartRow { get; }
        public int EndRow { get; }

        public NodeAddress(NodeWorksheet nodeWorksheet, int startRow, int endRow) {
            NodeWorksheet = nodeWorksheet;
            StartRow = startRow;
            EndRow = endRow;
        }
    }
}
