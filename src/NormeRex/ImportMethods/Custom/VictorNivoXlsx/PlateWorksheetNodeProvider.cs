/*
 * Scans the plate results sheet with readers in priority order: containers first, then operation
 * definitions, then plate data blocks of the given width.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class PlateWorksheetNodeProvider.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeProviderBase" />
    internal class PlateWorksheetNodeProvider : NodeProviderBase
    {
        private int Width { get; }

        #region Ctors and Dtor
        public PlateWorksheetNodeProvider(NodeWorksheet nodeWorksheet, int width)
            : base(nodeWorksheet)
        {
            Width = width;
        }
        #endregion
        #region Overrides of NodeProviderBase

        protected override IEnumerable<INodeReader> GetNodeResolvers()
        {
            // Created each time the readers are requested. This single instance is handed to the
            // definition reader and is also offered as the last reader.
            var dataNodeResolver = new PlateOperationDataNodeReader(NodeWorksheet, Width);
            yield return new ContainerNodeReader(NodeWorksheet);
            yield return new OperationDefinitionNodeReader(NodeWorksheet, dataNodeResolver);
            yield return dataNodeResolver;
        }
        #endregion
    }
}
