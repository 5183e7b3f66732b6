/*
 * Holds display properties for a fixed set of Features flags and lets callers enumerate those
 * flags or look them up. Each instance builds the map once. The indexer reads from the map,
 * enumeration yields its keys, and GetFeatureNames combines both to list names in numeric flag
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// Feature collection.
    /// </summary>
    public class FeatureCollection : IEnumerable<Features>
    {
        /// <summary>
        /// Feature collection.
        /// </summary>
        private readonly IReadOnlyDictionary<Features, IFeatureProperties> Map =
            new Dictionary<Features, IFeatureProperties>
            {
                { Features.PLA, new FeatureProperties("PLA") },
                { Features.Pro, new FeatureProperties("Pro") },
                { Features.Multiplex, new FeatureProperties("Multiplex") },
                { Features.QC, new FeatureProperties("QC") },
                { Features.FolderPoll, new FeatureProperties("Folder Poll") },
                { Features.Enterprise, new FeatureProperties("Enterprise") },
                { Features.RackLayouts, new FeatureProperties("Rack Layouts") },
                { Features.SecurityInjection, new FeatureProperties("Security Injection") },
                { Features.NivoControl, new FeatureProperties("Nivo Control", isHidden: true) },
                { Features.NivoGxP, new FeatureProperties("Nivo GxP", isRestriction: true) },
                { Features.EnhancedSecurity, new FeatureProperties("Enhanced Security") },
                { Features.EnhancedSecurityTraining, new FeatureProperties("Enhanced Security Training") },
            };

        /// <summary>
        /// Features.
        /// </summary>
        public IFeatureProperties this[Features key] => GetProperties(key);

        private IFeatureProperties GetProperties(Features feature)
        {
            // Flags with no entry yield null, so callers of the indexer must check the result.
            // Examples are None, DataCertStandalone or a combination such as PLA|Pro (3).
            return Map.TryGetValue(feature, out var value) ? value : default;
        }

        /// <summary>
        /// Get the feature names.
        /// </summary>
        /// <returns></returns>
        public string[] GetFeatureNames()
        {
            // Sorting by numeric value makes the order independent of the map. SecurityInjection
            // (256) is added before EnhancedSecurity (128), but its name comes second.
            return this.OrderBy(x => (int)x)
                .Select(x => this[x].Name)
                .ToArray();
        }

        /// <summary>
        /// Enumerate features.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<Features> GetEnumerator()
        {
            // Only flags with an entry in the map are enumerated, so the indexer in
            // GetFeatureNames never receives a missing key.
            return Map.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
