/*
 * Records where each replicate of one type and group sits, then reports replicate numbering and
 * the next replicate's location into a CacheStructure, one call at a time. AddReplicate must run
 * for every replicate before FillCacheStructure is called. Each FillCacheStructure call advances a
 * shared counter, so the nth call describes replicate n.
 */
#region Using

using System.Diagnostics;
using System.Collections.Generic;

using MiraVia.Caching;

#endregion

namespace BatchSettings
{
    class ReplicateInfo
    {
        /// <summary>
        /// Counts FillCacheStructure calls; after the increment it also serves as the zero-based
        /// list index of the following replicate.
        /// </summary>
        int currentReplicate;

        List<int> replicateLayouts;
        List<int> replicatePositions;
        int typeId;
        int group;
        int replicatesInGroup;

        internal ReplicateInfo(int typeId, int group)
        {
            TypeId = typeId;
            Group = group;
            replicateLayoutsIndexes = new List<int>();
            replicatePositionsIndexes = new List<int>();
        }

        private List<int> replicateLayoutsIndexes
        {
            get
            {
                return replicateLayouts;
            }
            set
            {
                replicateLayouts = value;
            }
        }
        private List<int> replicatePositionsIndexes
        {
            get
            {
                return replicatePositions;
            }
            set
            {
                replicatePositions = value;
            }
        }
        internal int TypeId
        {
            get
            {
                return typeId;
            }
            private set
            {
                typeId = value;
            }
        }
        internal int Group
        {
            get
            {
                return group;
            }
            private set
            {
                group = value;
            }
        }
        internal int ReplicatesInGroup
        {
            get
            {
                return replicatesInGroup;
            }
            private set
            {
                replicatesInGroup = value;
            }
        }
        internal void AddReplicate(int layoutIndex, int positionIndex)
        {
            Debug.Assert(layoutIndex >= 0);
            Debug.Assert(positionIndex >= 0);

            ReplicatesInGroup++;

            // Stored one-based so that 0 in the cache can mean there is no next replicate.
            replicateLayoutsIndexes.Add(layoutIndex+1);
            replicatePositionsIndexes.Add(positionIndex+1);
        }

        internal void FillCacheStructure(ref CacheStructure cache)
        {
            currentReplicate++;

            // For type id 1, both the replicate number and the group count are reported as 0.
            cache.ReplicateNum = TypeId == 1 ? 0 : currentReplicate;
            cache.ReplicatesInGroup = TypeId != 1 ? replicatePositionsIndexes.Count : 0;
            // Example: layouts 4, 5 and 6 are stored as 5, 6 and 7. The first call reads index 1
            // and gives 6. The third call finds Count 3 not above 3 and gives 0.
            cache.NextReplicateLayout = replicateLayoutsIndexes.Count > currentReplicate ? replicateLayoutsIndexes[currentReplicate] : 0;
            cache.NextReplicatePos = replicatePositionsIndexes.Count > currentReplicate ? replicatePositionsIndexes[currentReplicate] : 0;
        }
    }
}
