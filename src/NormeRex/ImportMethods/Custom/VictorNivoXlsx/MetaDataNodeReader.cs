/*
 * Turns a row into a MetaDataNode when both its first cell and its remaining cells are non-empty.
 * The name is the first cell with trailing whitespace removed, and the value is the other cell
 * values joined with single spaces.
 */
using System;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class MetaDataNodeReader.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeReaderBase" />
    internal class MetaDataNodeReader : NodeReaderBase
    {
        #region Constructors and Destructor
        public MetaDataNodeReader(NodeWorksheet nodeWorksheet) 
            : base(nodeWorksheet)
        {
        }
        #endregion
        #region Implementation of INodeReader

        /// <summary>
        /// Mirrors the two checks in TryParse, so a row that matches here passes them there as
        /// well.
        /// </summary>
        public override bool IsMatch(int row) =>
            !string.IsNullOrEmpty(GetCellValue(row, 0)) && !string.IsNullOrEmpty(GetRowValue(row));

        public override bool TryParse(int row, out NodeBase node)
        {
            node = null;
            if (!TryGetMetaDataName(row, out var name) ||
                !TryGetMetaDataValue(row, out var value))
                return false;
            // Only trailing whitespace is removed, so leading spaces in the label stay in the
            // name.
            var trimmedName = name.TrimEnd();
            node = new MetaDataNode(GetNodeAddress(row), MetaDataHelper.Create(trimmedName, value));
            return true;
        }
        #endregion

        private NodeAddress GetNodeAddress(int row) =>
            new NodeAddress(NodeWorksheet, row, row);

        private bool TryGetMetaDataName(int row, out string name)
        {
            name = GetCellValue(row, 0);
            return !string.IsNullOrEmpty(name);
        }

        private bool TryGetMetaDataValue(int row, out string value)
        {
            value = GetRowValue(row);
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Joins whatever ReadValueCells returns from column 1 onward with single spaces. For
        /// example, "12" and "ms" give "12 ms", and the result is empty when nothing is returned.
        /// </summary>
        private string GetRowValue(int rowIndex)
        {
            var cellValues = Worksheet.ReadValueCells(rowIndex, 1);
            return string.Join(" ", cellValues);
        }
    }
}
