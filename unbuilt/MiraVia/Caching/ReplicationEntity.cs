/*
 * Collects the layout and position indexes of one replication group and then hands them out in
 * order to cache entries. AddLayoutPosReplication is meant to be called for every replicate before
 * FillWithNext, since each FillWithNext call advances a shared cursor and looks ahead one entry.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Mlabel;

namespace MiraVia.Caching
{
    internal class ReplicationEntity
    {
        private int replicateIndex = 0;
        private List<int> replicateLayoutsIndexes
        {
            get;
            set;
        }
        private List<int> replicatePositionsIndexes
        {
            get;
            set;
        }

        internal int TypeId { get; private set; }

        internal int Group { get; private set; }

        internal int ReplicatesInGroup { get; private set; }

        internal ReplicationEntity(int typeId, int group)
        {
            TypeId = typeId;
            Group = group;
            replicateLayoutsIndexes = new List<int>();
            replicatePositionsIndexes = new List<int>();
        }
        internal void AddLayoutPosReplication(int layoutIndex, int positionIndex)
        {
            Debug.Assert(layoutIndex>=0, "layoutIndex>=0");
            Debug.Assert(positionIndex >= 0, "positionIndex>=0");

            ReplicatesInGroup++;
            // Stored one-based so that 0 can signal "no next replicate" in FillWithNext.
            replicateLayoutsIndexes.Add(layoutIndex + 1);
            replicatePositionsIndexes.Add(positionIndex + 1);
        }
        internal void FillWithNext(ref CacheStructure cache)
        {
            replicateIndex++;

            cache.ReplicateNum = TypeId != (int)enumReplicationType.Regular ? replicateIndex : 0;
            cache.ReplicatesInGroup = TypeId != (int)enumReplicationType.Regular ? replicatePositionsIndexes.Count : 0;

            // Because the cursor was already advanced, call k reads element k, the replicate after
            // the k-th; with three replicates the third call finds none and writes 0.
            cache.NextReplicateLayout = replicateLayoutsIndexes.Count > replicateIndex ? replicateLayoutsIndexes[replicateIndex] : 0;
            cache.NextReplicatePos = replicatePositionsIndexes.Count > replicateIndex ? replicatePositionsIndexes[replicateIndex] : 0;
        }
    }
}
