/*
 * Finds the PLATE FORMAT row by an exact, case-sensitive first-cell match. It turns the trailing
 * "(HxW)" in the next value from column 1 into a one-row DimensionsNode.
 */
using System;
using System.Text.RegularExpressions;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal class DimensionsNodeReader : NodeReaderBase
    {
        private const string PropertyName = "PLATE FORMAT";
        
        public DimensionsNodeReader(NodeWorksheet nodeWorksheet) 
            : base(nodeWorksheet)
        {
        }

        #region INodeReader

        public override bool IsMatch(int row) => 
            string.Equals(GetCellValue(row, 0), PropertyName);

        public override bool TryParse(int row, out NodeBase node)
        {
            node = null;
            // The value must end in a parenthesised height, x or X, and width, with height first.
            // For example, "... (8x12)" gives height 8 and width 12.
            var match = Regex.Match(GetNextValue(row, 1), "\\((?<height>[0-9]+)(x|X)(?<width>[0-9]+)\\)$");
            if (!match.Success)
                return false;
            // A digit run too large for int fails to parse here instead of overflowing.
            if (!int.TryParse(match.Groups["width"].Value, out var width) ||
                !int.TryParse(match.Groups["height"].Value, out var height))
                return false;
            node = new DimensionsNode(NodeWorksheet.GetAddress(row, row), new Dimensions(width, height));
            return true;
        }
        #endregion
    }
}
