/*
 * Collects the chart sample groups for one sample type. The list starts empty, and although the
 * property is get-only, groups can still be added to it.
 */
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
  internal class ChartSeries
  {
    public int SampleType { get; }

    public List<IChartSampleGroup> ChartSampleGroups { get; } = new List<IChartSampleGroup>();

    public ChartSeries(int sampleType) => this.SampleType = sampleType;
  }
}
