/*
 * Base for readers of a signature section. A row whose first cell equals the section name,
 * ignoring case, starts the section, and the rows below it are collected until the first row that
 * reads as empty. Subclasses name the section and wrap the collected text in their own signature
 * type.
 */
using System.Linq;
using System.Text;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class SignatureNodeReaderBase.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeReaderBase" />
    internal abstract class SignatureNodeReaderBase : NodeReaderBase
    {
        /// <summary>
        /// Gets the name of the section.
        /// </summary>
        /// <value>The name of the section.</value>
        protected abstract string SectionName { get; }

        /// <summary>
        /// Creates the signature.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>NivoSignature.</returns>
        protected abstract NivoSignature CreateSignature(string value);

        #region Ctors and Dtor
        protected SignatureNodeReaderBase(NodeWorksheet nodeWorksheet)
            : base(nodeWorksheet)
        {
        }
        #endregion
        #region INodeReader

        public override bool IsMatch(int row) =>
            string.Equals(SectionName, GetCellValue(row, 0), System.StringComparison.OrdinalIgnoreCase);

        public override bool TryParse(int row, out NodeBase node)
        {
            string ReadLine(int lineRow) => 
                string.Join(" ", Worksheet.ReadValueCells(lineRow, 0));

            // Each non-empty row becomes one line, with its value cells joined by spaces. For
            // example, a header at row 20, lines at rows 21 and 22 and an empty row 23 give two
            // lines and the address 20 to 23.
            var lineRow = row + 1;
            string line;
            var builder = new StringBuilder();
            while (!string.IsNullOrEmpty(line = ReadLine(lineRow)))
            {
                builder.AppendLine(line);
                lineRow += 1;
            }
            var signature = CreateSignature(builder.ToString().Trim());
            // The end row is the empty row that stopped the loop, so scanning resumes after it.
            // TryParse never returns false; a section with no lines gives an empty signature.
            node = new SignatureNode(NodeWorksheet.GetAddress(row, lineRow), signature);
            return true;
        }
        #endregion
    }
}
