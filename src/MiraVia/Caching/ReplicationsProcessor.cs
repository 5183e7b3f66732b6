using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BatchSettings;

namespace MiraVia.Caching
{
    /// <summary>
    /// Klass uses the <see cref="LayoutDefinition"/> to create caches for positions on the plate
    /// containing the ReplicateNum values dependon upon it's index inside the <see cref="KeyValuePair{TKey, TValue}"/>
    /// to the replicate number, dependent should be a replicate counter.
    /// </summary>
    public class ReplicationsProcessor
    {
        /// <summary>
        /// Keys have the form "TypeId_Group", so TypeId 2 in group 5 gives "2_5"; the separator
        /// keeps "1" + "23" apart from "12" + "3".
        /// </summary>
        private const char Separator = '_';

        private readonly LayoutDefinition layoutDefinition;
        private Dictionary<string, ReplicateInfo> replicationCache =
            new Dictionary<string, ReplicateInfo>();

        public ReplicationsProcessor(LayoutDefinition layoutDefinition)
        {
            this.layoutDefinition = layoutDefinition;
            // The cache is built once here, so later changes to the layout definition are not seen
            // until a new processor is created.
            this.SetCache();
        }

        /// <summary>
        /// Sets with argument, based on 'Written Layout'-'Position'-'ReplicateNum'
        /// Dependent on the write setting.
        /// </summary>
        internal void ApplyCache(LayoutPos cachePosition)
        {
            if (cachePosition is null)
            {
                throw new ArgumentNullException(nameof(cachePosition));
            }

            string key = GetKey(cachePosition);

            // Positions whose type and group never occur in the layout are left unchanged.
            if (false == replicationCache.ContainsKey(key))
            {
                return;
            }

            // Cache is a struct, so a copy is filled by ref and must be assigned back, or the
            // update is lost.
            var cacheStructure = cachePosition.Cache;
            replicationCache[key].FillCacheStructure(ref cacheStructure);

            cachePosition.Cache = cacheStructure;
        }

        /// <summary>
        /// Based on layout we create cache for positions in 'string' order.
        /// Then we can find and set LayoutPos cache on add time in the future.
        /// </summary>
        private void SetCache()
        {
            replicationCache = new Dictionary<string, ReplicateInfo>();

            for (int layoutIndex = 0; layoutIndex < this.layoutDefinition.LayoutsObject.Count; ++layoutIndex)
            {
                // posIndex restarts at 0 for each layout, so replicates are recorded as (layout,
                // index within that layout).
                int posIndex = 0;
                foreach (LayoutPos pos in layoutDefinition.LayoutsObject[layoutIndex].Positions)
                {
                    string key = GetKey(pos);
                    if (false == replicationCache.ContainsKey(key))
                    {
                        // One ReplicateInfo is shared by every position with the same type and
                        // group across all layouts, filled in enumeration order.
                        replicationCache.Add(key, new ReplicateInfo(pos.TypeId, pos.Group));
                    }

                    replicationCache[key].AddReplicate(layoutIndex, posIndex);

                    posIndex += 1;
                }
            }
        }

        private static string GetKey(LayoutPos cachePosition)
        {
            if (cachePosition is null)
            {
                return string.Empty;
            }

            StringBuilder keyBuilder = new StringBuilder();
            keyBuilder
                .Append(cachePosition.TypeId)
                .Append(Separator)
                .Append(cachePosition.Group);

            return keyBuilder
                .ToString();
        }
    }
}
