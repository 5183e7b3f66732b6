/*
 * Yields a metadata node for each labelled row that has a value. It scans from a given row and
 * stops at the first row that the container reader or the operation-header reader matches, or
 * after the last data row. The two extra readers only mark where to stop and never produce nodes.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class MetaDataNodeProvider.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeProviderBase" />
    internal class MetaDataNodeProvider : NodeProviderBase
    {
        private readonly INodeReader _containerReader;
        private readonly INodeReader _operationReader;

        #region Constructors and Destructor

        public MetaDataNodeProvider(NodeWorksheet nodeWorksheet) : base(nodeWorksheet)
        {
            _containerReader = new ContainerNodeReader(nodeWorksheet);
            _operationReader = new OperationHeaderNodeReader(nodeWorksheet);
        }

        #endregion

        #region Overrides of NodeProviderBase

        protected override IEnumerable<INodeReader> GetNodeResolvers()
        {
            yield return new MetaDataNodeReader(NodeWorksheet);
        }

        protected override bool ShouldContinue(int row)
        {
            // Checked before every row, so the row that stops the scan is never read as metadata.
            return !_containerReader.IsMatch(row) && 
                   !_operationReader.IsMatch(row) && 
                   base.ShouldContinue(row);
        }

        #endregion
    }
}
