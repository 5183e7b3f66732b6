/*
 * Scans the Parameters sheet for plate-format, operation-declaration, protocol-signature and
 * result-signature blocks. On each row the readers are tried in that order, up to the last data
 * row.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class ParametersWorksheetNodeProvider.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeProviderBase" />
    internal class ParametersWorksheetNodeProvider : NodeProviderBase
    {
        public ParametersWorksheetNodeProvider(NodeWorksheet nodeWorksheet) 
            : base(nodeWorksheet)
        {
        }

        protected override IEnumerable<INodeReader> GetNodeResolvers()
        {
            yield return new DimensionsNodeReader(NodeWorksheet);
            // Takes in each operation header together with its property rows, so those rows are
            // skipped and not offered to the other readers.
            yield return new OperationPropertiesNodeReader(NodeWorksheet);
            yield return new ProtocolSignatureNodeReader(NodeWorksheet);
            yield return new ResultSignatureNodeReader(NodeWorksheet);
        }
    }
}
