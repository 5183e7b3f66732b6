/*
 * Turns a sample's replicates into one averaged chart point per container. Replicates are grouped
 * by container index and flagged ones are dropped. Each group's X is the first unflagged
 * replicate's output value, and its Y is the mean of the unflagged input values. Analysis points
 * also carry an id and a label with the formatted values, while report points carry rounded
 * numbers only. Both methods are iterators, so nothing is grouped or computed until the caller
 * enumerates them.
 */
using NormeRex.Analysis.Core;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
  internal class ChartAverageSampleGroup : ChartSampleGroupBase
  {
    private const int Decimals = 7;

    public ChartAverageSampleGroup(
      IProcessorData processorData,
      TransformMatrixData transformMatrixData,
      IEnumerable<ChartSampleReplicate> groupReplicates,
      string sampleName)
      : base(processorData, transformMatrixData, groupReplicates, sampleName)
    {
    }

    public override IEnumerable<ChartTypeDataSeriesPoint> GetAsAnalysisChartPoints()
    {
      IEnumerable<IGrouping<int, ChartSampleReplicate>> groupedBy = this.GroupReplicates.GroupBy<ChartSampleReplicate, int>((Func<ChartSampleReplicate, int>) (x => x.ZContainerIndex));
      foreach (IGrouping<int, ChartSampleReplicate> group in groupedBy)
      {
        string containerName = this.ProcessorData.GetContainerName(group.Key);
        // Every container group needs at least one unflagged replicate, because First and Average
        // throw on an empty sequence.
        IEnumerable<ChartSampleReplicate> unflagged = group.Where<ChartSampleReplicate>((Func<ChartSampleReplicate, bool>) (x => !x.IsFlagged));
        double outputValue = unflagged.First<ChartSampleReplicate>().OutputValue;
        // For example, unflagged inputs 2.0 and 4.0 plus one flagged replicate give Y = 3.0,
        // because the flagged replicate's 0.0 is never averaged.
        double inputValue = unflagged.Select<ChartSampleReplicate, double>((Func<ChartSampleReplicate, double>) (x => x.InputValue)).Average();
        // The id joins the position indices of the whole GroupReplicates sequence, flagged
        // replicates included. For example, positions 0, 1 and 5 give "0,1,5", and every
        // container's point gets that same string.
        string str = string.Join<int>(",", this.GroupReplicates.Select<ChartSampleReplicate, int>((Func<ChartSampleReplicate, int>) (x => x.ZPositionIndex)));
        // Produces text of the form "Name [container] = (x,y)", with X formatted as an
        // output-matrix value and Y as an input-matrix value.
        string label = this.SampleName + " [" + containerName + "] = (" + this.TransformMatrixData.FormatValueAsOutputMatrix(outputValue) + "," + this.TransformMatrixData.FormatValueAsInputMatrix(inputValue) + ")";
        yield return this.CreateChartTypeDataSeriesPoint(outputValue, inputValue, str, label, group.Key);
      }
    }

    public override IEnumerable<ReportChartSeriesPoint> GetAsReportChartPoints()
    {
      IEnumerable<IGrouping<int, ChartSampleReplicate>> groupedBy = this.GroupReplicates.GroupBy<ChartSampleReplicate, int>((Func<ChartSampleReplicate, int>) (x => x.ZContainerIndex));
      foreach (IGrouping<int, ChartSampleReplicate> group in groupedBy)
      {
        IEnumerable<ChartSampleReplicate> unflagged = group.Where<ChartSampleReplicate>((Func<ChartSampleReplicate, bool>) (x => !x.IsFlagged));
        double outputValue = unflagged.First<ChartSampleReplicate>().OutputValue;
        double inputValue = unflagged.Select<ChartSampleReplicate, double>((Func<ChartSampleReplicate, double>) (x => x.InputValue)).Average();
        // X is passed through SignificantFigures with 7. Y is rounded to 7 decimal places, so
        // 3.123456789 becomes 3.1234568.
        yield return new ReportChartSeriesPoint()
        {
          X = DoubleFormattingTypes.SignificantFigures(outputValue, 7, (System.Globalization.CultureInfo) null),
          Y = Math.Round(inputValue, 7)
        };
      }
    }
  }
}
