/*
 * Exposes the metadata held by an AssayProtocolDataHub through the IMetadataProvider interface,
 * forwarding each request to the hub it was given.
 */
namespace ImportWizard
{
    using System;
    using System.Collections.Generic;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.ImportMethod;
    using NormeRex.Desktop.Analysis.Core;

    internal class AssayProtocolMetadataProvider : IMetadataProvider
    {
        private readonly AssayProtocolDataHub dataHub;

        public AssayProtocolMetadataProvider(AssayProtocolDataHub dataHub)
        {
            this.dataHub = dataHub
                           ?? throw new ArgumentNullException(nameof(dataHub));
        }

        /// <summary>
        /// Nothing is cached here; each call goes to the hub.
        /// </summary>
        public IEnumerable<MetaData> GetMetaData()
        {
            return dataHub.GetMetaData();
        }
    }
}
