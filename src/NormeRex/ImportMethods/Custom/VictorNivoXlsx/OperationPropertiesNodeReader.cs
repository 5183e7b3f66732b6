/*
 * Extends the header reader so that a header row also takes in the property rows below it. After
 * parsing the header, it runs a properties provider from the next row until the next matching
 * header. It collects the unit, mode and matrix names and returns one OperationDeclarationNode
 * that covers the header and those rows.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationPropertiesNodeReader.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationHeaderNodeReader" />
    internal class OperationPropertiesNodeReader : OperationHeaderNodeReader
    {
        private OperationPropertiesNodeProvider PropertiesNodeProvider { get; }
        #region Ctors and Dtor
        public OperationPropertiesNodeReader(NodeWorksheet nodeWorksheet) 
            : base(nodeWorksheet)
        {
            // IsMatch is passed as the end condition, so a block ends at the next header whose
            // details also parse.
            PropertiesNodeProvider = new OperationPropertiesNodeProvider(nodeWorksheet, IsMatch);
        }
        #endregion
        #region Overrides of OperationHeaderNodeReader

        /// <summary>
        /// Stricter than the base check, because the details must parse as well. An OPERATION label
        /// with details that cannot be parsed is neither treated as a header here nor ends a
        /// property block.
        /// </summary>
        public override bool IsMatch(int row) => 
            base.IsMatch(row) && OperationDetails.TryParse(GetNextValue(row, 1), out _);

        public override bool TryParse(int row, out NodeBase node)
        {
            // On success the base always creates an OperationHeaderNode; the type pattern only
            // provides a typed reference to it.
            if (!base.TryParse(row, out node) ||
                !(node is OperationHeaderNode headerNode))
                return false;
            row += 1;
            node = BuildPropertiesNode(headerNode, row);
            return true;
        }

        private OperationDeclarationNode BuildPropertiesNode(OperationHeaderNode operationHeaderNode, int startRow)
        {
            var propertyNodes = PropertiesNodeProvider.Enumerate(startRow);
            // Starts at the header row, so a header with no recognised property rows ends on its
            // own row.
            var endRow = operationHeaderNode.StartRow;
            var properties = BuildProperties(propertyNodes, ref endRow);
            return new OperationDeclarationNode(operationHeaderNode, endRow, properties);
        }

        private OperationProperties BuildProperties(IEnumerable<NodeBase> propertyNodes, ref int endRow)
        {
            string measurementUnit = null;
            string measurementMode = null;
            var matrixNames = new List<string>();
            foreach (var node in propertyNodes)
            {
                switch (node)
                {
                    case MeasurementUnitPropertyNode unitNode:
                        measurementUnit = unitNode.MeasurementUnit;
                        break;
                    case MeasurementModePropertyNode modeNode:
                        measurementMode = modeNode.MeasurementMode;
                        break;
                    case MatrixNamePropertyNode nameNode:
                        matrixNames.Add(nameNode.Name);
                        break;
                }
                // The block ends at the last recognised property row. Rows scanned after it are
                // offered again to the outer provider. When a unit or mode repeats, the later
                // value wins, and matrix names accumulate in row order.
                endRow = node.Address.EndRow;
            }
            return new OperationProperties(measurementUnit, measurementMode, matrixNames.ToArray());
        }
        #endregion
    }
}
