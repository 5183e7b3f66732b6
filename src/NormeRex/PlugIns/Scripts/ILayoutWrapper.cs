using System.Collections.Generic;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the data required to wrap a <see cref="Layout"></see>.
    /// </summary>
    public interface ILayoutWrapper
    {
        /// <summary>
        /// Gets the number of plates for the specified layout.
        /// </summary>
        int NumPlates { get; }

        /// <summary>
        /// Gets the containers for the specified layout.
        /// </summary>
        List<Container> Containers { get; }

        /// <summary>
        /// Gets the sample group name for a given sample group.
        /// </summary>
        /// <param name="sampleInfo"> Index grouped sample info</param>
        /// <param name="containerId"> Container index</param>
        /// <returns>The sample group name.</returns>
        string GetSampleGroupName(SampleInfo sampleInfo, int containerId);

        /// <summary>
        /// Gets the sample id for a given sample group.
        /// </summary>
        /// <param name="sampleInfo"> Index grouped sample info</param>
        /// <param name="containerId"> Container index</param>
        /// <returns>The sample id.</returns>
        string GetSampleId(SampleInfo sampleInfo, int containerId);

        /// <summary>
        /// Gets the sample groups on a given plate.
        /// </summary>
        /// <param name="zContainerIndex">The index grouped container the sample groups are on.</param>
        /// <returns>An array of grouped <see cref="SampleInfo"></see>.</returns>
        SampleInfo[] GetSampleGroups(int zContainerIndex);

        /// <summary>
        /// Gets the sample positions for a given sample group.
        /// </summary>
        /// <param name="sampleInfo"> Index grouped sample info</param>
        /// <param name="zContainerIndex"> Container index</param>
        /// <returns>The sample group positions as an array of strings.</returns>
        string[] PositionIds(SampleInfo sampleInfo, int zContainerIndex);
    }
}
