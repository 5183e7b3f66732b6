/*
 * Pairs an Aspose.Cells worksheet with the role it plays in the workbook and creates node
 * addresses on it.
 */
using System;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal class NodeWorksheet {
        public Worksheet Worksheet { get; }

        public WorksheetType Type { get; }

        public NodeWorksheet(Worksheet worksheet, WorksheetType type) {
            Worksheet = worksheet ?? throw new ArgumentNullException(nameof(worksheet));
            Type = type;
        }

        /// <summary>
        /// For a single-row address, start and end are the same row.
        /// </summary>
        public NodeAddress GetAddress(int row) {
            return new NodeAddress(this, row, row);
        }

        public NodeAddress GetAddress(int row, int endRow) {
            return new NodeAddress(this, row, endRow);
        }

        /// <summary>
        /// The name comes from the sheet type, not from the worksheet's own name.
        /// </summary>
        public string GetName() {
            return WorksheetNames.ForType(Type);
        }
    }
}
