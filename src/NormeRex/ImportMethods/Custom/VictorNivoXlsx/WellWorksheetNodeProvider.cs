/*
 * Scans the well results sheet with container, operation-definition and well data readers, tried
 * in that order on each row.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class WellWorksheetNodeProvider.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeProviderBase" />
    internal class WellWorksheetNodeProvider : NodeProviderBase
    {
        #region Ctors and Dtor
        public WellWorksheetNodeProvider(NodeWorksheet nodeWorksheet) 
            : base(nodeWorksheet)
        {
        }

        protected override IEnumerable<INodeReader> GetNodeResolvers()
        {
            // This single data reader instance is given to the definition reader and is also
            // offered directly as the last reader.
            var dataNodeResolver = new WellOperationDataNodeReader(NodeWorksheet);
            yield return new ContainerNodeReader(NodeWorksheet);
            yield return new OperationDefinitionNodeReader(NodeWorksheet, dataNodeResolver);
            yield return dataNodeResolver;
        }
        #endregion
    }
}
