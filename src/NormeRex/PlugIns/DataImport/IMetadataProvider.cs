using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Defines the inteface of a metadata provider that extracts meta data from import sources.
    /// </summary>
    public interface IMetadataProvider
    {
        /// <summary>
        /// Gets metadata from the source.
        /// </summary>
        IEnumerable<MetaData> GetMetaData();
    }
}
