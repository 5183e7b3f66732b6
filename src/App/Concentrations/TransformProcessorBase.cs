/*
 * Base for transforms that turn layout sample groups into replicate lists. A derived class fills
 * SampleData, then GetSampleGroups runs its ProcessSamples, which calls FillReplicates to read
 * each group's positions in a container. Each position is paired with a data point from the input
 * matrix and a dilution value. Both the transform definition and the matrices are looked up
 * through the processor data by the transform index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;
using NormeRex.PlugIns.SampleData;

namespace App.Concentrations
{
  internal abstract class TransformProcessorBase
  {
    private readonly IProcessorData processorData;
    private readonly int transformIndex;
    private readonly TransformMatrixData transformMatrixData;
    private readonly List<SampleGroupInfo> sampleData;

    protected abstract void ProcessSamples();

    protected TransformProcessorBase(
      IProcessorData processorData, int transformIndex)
    {
      this.processorData = processorData;
      this.transformIndex = transformIndex;
      // Transform reads processorData and transformIndex, so both must be assigned before this
      // line.
      this.transformMatrixData = new TransformMatrixData(
        this.Transform, this.ProcessorData.MatricesInfo);
      this.sampleData = new List<SampleGroupInfo>();
    }

    protected IProcessorData ProcessorData => this.processorData;

    protected int ZTransformIndex => this.transformIndex;

    protected Containers<double> Containers => this.ProcessorData.Containers;

    protected Layout Layout => this.ProcessorData.LayoutDetails;

    protected TransformMatrixData TransformMatrixData => this.transformMatrixData;

    protected NormeRex.Data.Xml.Transform Transform
    {
      get
      {
        return this.ProcessorData.MatrixTransformAnalysis
          .Transforms.Transform[this.ZTransformIndex];
      }
    }

    protected List<SampleGroupInfo> SampleData => this.sampleData;

    public IReadOnlyList<SampleGroupInfo> GetSampleGroups()
    {
      // Each call processes again and appends to the same groups, so a second call duplicates the
      // replicates.
      this.ProcessSamples();
      return this.SampleData;
    }

    protected virtual double[] GetDilutionValues(SampleGroupInfo groupInfo)
    {
      // With no dilutions, FillReplicates gives every replicate a value of 0.
      return Array.Empty<double>();
    }

    protected void FillReplicates(
      SampleGroupInfo groupInfo,
      Container container,
      int containerIndex,
      Matrix1D<double> matrix)
    {
      var dilutions = this.GetDilutionValues(groupInfo);
      var positions = container.GetPositions(groupInfo.Sample);
      for (var j = 0; j < positions.Count; j++)
      {
        // Yields 0 when there are fewer dilutions than positions; for example, 2 dilutions for 3
        // positions leave the third replicate at 0.
        var value = dilutions.ElementAtOrDefault(j);
        var index = positions[j];
        if (index > matrix.Count)
          throw new ArgumentOutOfRangeException("position");
        var sampleReplicate = this.CreateSampleReplicate(
          containerIndex, index, matrix[index], value);
        groupInfo.Data.Add(sampleReplicate);
      }
    }

    private SampleReplicateInfo CreateSampleReplicate(
      int containerIndex, int position, Position1D<double> dataset, double value)
    {
      return new SampleReplicateInfo(containerIndex, position, dataset, value);
    }

    protected IEnumerable<SampleInfo> GetLayoutSamples(int containerIndex)
    {
      return this.Layout.SampleGroups(containerIndex);
    }

    protected Matrix1D<double> GetInputMatrix(int containerIndex)
    {
      // Every input matrix is fetched for the container, but only the first is returned; it is
      // null if it isn't one-dimensional, and an empty input list throws.
      var matrices = this.TransformMatrixData.InputMatrices
        .Select(matrix => this.ProcessorData.GetMatrix(matrix, containerIndex))
        .ToArray();
      return matrices[0] as Matrix1D<double>;
    }
  }
}
