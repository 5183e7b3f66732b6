/*
 * Adds one sample group for each distinct group and type found across all containers, then fills
 * every group with replicates from each container's input matrix. AddMissingSampleGroups must run
 * before GetSampleGroups, since processing only fills groups already in SampleData.
 */
using System.Collections.Generic;

using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns;
using NormeRex.PlugIns.SampleData;

namespace App.Concentrations
{
  internal class ContainerGroupTransform : TransformProcessorBase
  {
    public ContainerGroupTransform(
      IProcessorData processorData,
      int transformIndex)
      : base(processorData, transformIndex)
    { }

    public void AddMissingSampleGroups()
    {
      for (var i = 0; i < this.Containers.Count; i++)
      {
        foreach (var sample in this.GetLayoutSamples(i))
        {
          // A pair already loaded, or first seen in an earlier container, is skipped, so each
          // Group and TypeId pair gets one entry.
          if (this.SampleData.Exists(s => s.Sample.Group == sample.Group &&
            s.Sample.TypeId == sample.TypeId))
            continue;

          this.SampleData.Add(new SampleGroupInfo(
            0, sample, new List<SampleReplicateInfo>()));
        }
      }
    }

    protected override void ProcessSamples()
    {
      for (var containerIndex = 0;
        containerIndex < this.Containers.Count;
        containerIndex++)
      {
        var container = this.Layout.GetCorrespondingContainer(containerIndex);
        var matrix = this.GetInputMatrix(containerIndex);
        // A group collects replicates from every container, in container order.
        foreach (var sampleGroupInfo in this.SampleData)
        {
          this.FillReplicates(sampleGroupInfo, container, containerIndex, matrix);
        }
      }
    }
  }
}
