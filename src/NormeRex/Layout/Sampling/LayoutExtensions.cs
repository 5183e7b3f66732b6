/*
 * Writes a sample shape into one container of a layout. Each entry's key indexes a slot in a copy
 * of the container's position list, and the container is then replaced with a copy built from that
 * updated list.
 */
using System.Collections.Generic;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Layout.Sampling.Models;

namespace NormeRex.Layout.Sampling
{
    using Layout = global::NormeRex.Data.Layout.LayoutDetails.Layout;

    public static class LayoutExtensions
    {
        public static void ReplaceSamples(this Layout layout, int containerIndex, SampleShape samples)
        {
            var containerPositions = new List<SampleInfo>(layout.Containers[containerIndex].Positions);

            foreach (var entry in samples)
            {
                // A key outside the position list's bounds makes the List indexer throw
                // ArgumentOutOfRangeException.
                containerPositions[entry.Key] = entry.Value;
            }

            layout.Containers[containerIndex] =
                layout.Containers[containerIndex].Copy(containerPositions);
        }
    }
}
