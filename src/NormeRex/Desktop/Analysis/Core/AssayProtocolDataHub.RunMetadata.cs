using System;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Analysis.Core
{
    /// <summary>
    /// The run details' metadata entries that GetMetaData gives.
    /// </summary>
    public sealed partial class AssayProtocolDataHub
    {
        /// <summary>
        /// The entry of one run details field: a run without user data, or a field not set, gives the entry with an
        /// empty value, so every entry is there for the import methods and the macros.
        /// </summary>
        private NormeRex.PlugIns.ImportMethod.MetaData GetRunDetailsMetadata(
            Func<AssayRunDetails, string> getValue,
            Func<string, NormeRex.PlugIns.ImportMethod.MetaData> createMetaData)
        {
            var value = RunDetails?.Assay?.UserData != null ? getValue(RunDetails) : null;
            return createMetaData(value ?? string.Empty);
        }
    }
}
