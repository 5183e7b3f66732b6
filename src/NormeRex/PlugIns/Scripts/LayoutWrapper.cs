/*
 * Gives scripts a read-only view of the plate layout held by an IProcessorData. Each access
 * re-reads the layout, measurements and unknown sample names from that object, so results follow
 * its current state. Both sample lookups go through one helper and differ only in whether the
 * unknown sample names are supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Layout;

namespace NormeRex.PlugIns.Scripts
{
    [Serializable]
    public class LayoutWrapper : ILayoutWrapper
    {
        public LayoutWrapper(IProcessorData processorData)
        {
            ProcessorData = processorData ?? throw new ArgumentNullException(nameof(processorData));
        }

        private IProcessorData ProcessorData { get; }

        /// <summary>
        /// Re-evaluated on every use rather than cached.
        /// </summary>
        private NormeRex.Data.Layout.LayoutDetails.Layout Layout => ProcessorData.LayoutDetails;
        private SupportedMeasurements Measurements => ProcessorData.Measurements;
        private List<string> UnknownSampleNames => ProcessorData.UnknownSampleNames;

        public int NumPlates => Layout.Containers.Count;
        public List<Container> Containers => Layout.Containers;

        public string GetSampleGroupName(SampleInfo sampleInfo, int containerId)
        {
            return GetSampleInfoLocal(sampleInfo, containerId, false);
        }

        public string GetSampleId(SampleInfo sampleInfo, int containerId)
        {
            return GetSampleInfoLocal(sampleInfo, containerId);
        }

        /// <summary>
        /// Group names pass null instead of the unknown sample list, so only sample ids take that
        /// list into account. Both lookups honour UsePlexContainers.
        /// </summary>
        private string GetSampleInfoLocal(SampleInfo sampleInfo, int containerId, bool isSampleId = true)
        {
            return Layout.GetSampleName(sampleInfo, containerId, Measurements.UsePlexContainers, isSampleId ? UnknownSampleNames : null);
        }

        public SampleInfo[] GetSampleGroups(int zContainerIndex)
        {
            return Layout.SampleGroups(zContainerIndex).ToArray();
        }

        public string[] PositionIds(SampleInfo sampleInfo, int zContainerIndex)
        {
            // GetSampleGroups uses the z index directly, but position ids first map it to a u
            // container index.
            var uContainerIndex = Layout.GetContainerIndexByPlateIndex(zContainerIndex);
            return Layout.PositionIds(uContainerIndex, sampleInfo).ToArray();
        }
    }
}
