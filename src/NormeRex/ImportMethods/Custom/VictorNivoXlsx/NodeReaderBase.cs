/*
 * Base for readers that recognise and parse one kind of node at a given worksheet row. IsMatch
 * tests a row, TryParse builds the node, and the cell helpers read from the wrapped worksheet.
 */
using System;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal abstract class NodeReaderBase : INodeReader {
        protected NodeReaderBase(NodeWorksheet nodeWorksheet) {
            NodeWorksheet = nodeWorksheet ?? throw new ArgumentNullException(nameof(nodeWorksheet));
        }

        public abstract bool IsMatch(int row);

        public abstract bool TryParse(int row, out NodeBase node);

        protected Worksheet Worksheet => NodeWorksheet.Worksheet;

        protected WorksheetType WorksheetType => NodeWorksheet.Type;

        protected NodeWorksheet NodeWorksheet { get; }

        protected string GetCellValue(int row, int col) {
            return Worksheet.GetCellValue(row, col);
        }

        /// <summary>
        /// startCol is a local copy, so any column the extension writes back through ref stays
        /// inside this method.
        /// </summary>
        protected string GetNextValue(int row, int startCol) {
            return Worksheet.GetNextValueInRow(row, ref startCol);
        }
    }
}
