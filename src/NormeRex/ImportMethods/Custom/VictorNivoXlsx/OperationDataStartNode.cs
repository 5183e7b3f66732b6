/*
 * Marks the row where an operation's data block begins; it carries nothing beyond its address.
 */
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal class OperationDataStartNode : NodeBase {
        public OperationDataStartNode(NodeAddress address) : base(address) { }
    }
}
