/*
 * Common base for parsed worksheet nodes. Each node keeps its address, and the row, worksheet and
 * sheet-type shortcuts all read through that address.
 */
using System;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal abstract class NodeBase {
        protected NodeBase(NodeAddress address) {
            Address = address ?? throw new ArgumentNullException(nameof(address));
        }

        public NodeAddress Address { get; }

        public int StartRow => Address.StartRow;

        public Worksheet Worksheet => Address.NodeWorksheet.Worksheet;

        public WorksheetType SheetType => Address.NodeWorksheet.Type;
    }
}
