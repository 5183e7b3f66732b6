/*
 * Wraps a layout: plate count, containers, and per-container sample group names, ids, groups and
 * position ids.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using System.Collections.Generic;

namespace NormeRex.Data.Roslyn {
    public interface ILayoutWrapper {
        int NumPlates { get; }
        List<Container> Containers { get; }
        string GetSampleGroupName(SampleInfo sampleInfo, int containerId);
        string GetSampleId(SampleInfo sampleInfo, int containerId);
        /// <summary>
        /// Takes a container index where the two methods above take a container id.
        /// </summary>
        SampleInfo[] GetSampleGroups(int zContainerIndex);
        string[] PositionIds(SampleInfo sampleInfo, int zContainerIndex);
    }
}
