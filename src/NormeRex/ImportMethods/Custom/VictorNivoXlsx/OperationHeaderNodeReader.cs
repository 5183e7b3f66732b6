/*
 * Recognises an operation header row, whose first cell starts with an optional order number
 * followed by OPERATION. It parses the next value from column 1 into operation details. A
 * successful parse gives a one-row OperationHeaderNode, and subclasses can extend this behaviour.
 */
using System.Text.RegularExpressions;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationHeaderNodeReader.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeReaderBase" />
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.INodeReader" />
    internal class OperationHeaderNodeReader : NodeReaderBase
    {
        #region Ctors and Dtor
        public OperationHeaderNodeReader(NodeWorksheet nodeWorksheet)
            : base(nodeWorksheet)
        {
        }
        #endregion
        #region INodeReader

        public override bool IsMatch(int row) => 
            IsOperationText(GetCellValue(row, 0), out _);

        public override bool TryParse(int row, out NodeBase node)
        {
            node = null;
            // IsMatch checks only the first cell. A row with an OPERATION label but details that
            // cannot be parsed therefore matches and then fails here, which makes the provider
            // throw.
            if (!IsOperationText(GetCellValue(row, 0), out var order) ||
                !OperationDetails.TryParse(GetNextValue(row, 1), out var details))
                return false;
            var address = NodeWorksheet.GetAddress(row, row);
            node = new OperationHeaderNode(address, details, order);
            return true;
        }
        #endregion

        /// <summary>
        /// Checks if the text starts with an optional number, followed by spaces, then OPERATION
        /// </summary>
        /// <param name="text"></param>
        /// <param name="order">The detected order.</param>
        /// <returns></returns>
        private static bool IsOperationText(string text, out int order)
        {
            order = 0;
            // The order runs from 1 to 9999 with no leading zero. For example, "2 OPERATION" gives
            // 2, "OPERATION 1" gives 0, and "0 OPERATION" fails because the pattern is anchored at
            // the start.
            const string pattern = "^(?<order>[1-9][0-9]{0,3})?\\s*OPERATION";
            var match = Regex.Match(text, pattern);
            if (!match.Success)
                return false;
            var group = match.Groups["order"];
            // An absent number leaves the order at 0. A present number always parses, because four
            // digits fit in an int.
            return !group.Success || int.TryParse(group.Value, out order);
        }
    }
}
