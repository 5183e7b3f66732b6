/*
 * Turns a sample's replicates into one chart point per unflagged replicate, walking them container
 * by container. Each analysis point's id is the replicate's zero-based position index. Its label
 * names the sample, the container, the layout position and the replicate's number within its
 * container. Report points carry only the rounded X and Y. Both methods are lazy iterators.
 */
using NormeRex.Analysis.Core;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
  internal class ChartReplicateSampleGroup : ChartSampleGroupBase
  {
    private const int Decimals = 7;

    /// <summary>
    /// Supplies the layout used to turn position indices into position ids.
    /// </summary>
    private LayoutDetails.Layout Layout => this.ProcessorData.LayoutDetails;

    public ChartReplicateSampleGroup(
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
        // Numbers replicates from 1 within each container and advances only over unflagged
        // replicates.
        int positionIndex = 1;
        // Counts the whole container group, flagged replicates included. A group of three with one
        // flagged replicate gives labels "1 of 3" and "2 of 3".
        int count = Enumerable.Count<ChartSampleReplicate>((IEnumerable<ChartSampleReplicate>) group);
        foreach (ChartSampleReplicate chartSampleReplicate in group.Where<ChartSampleReplicate>((Func<ChartSampleReplicate, bool>) (x => !x.IsFlagged)))
        {
          string containerName = this.ProcessorData.GetContainerName(chartSampleReplicate.ZContainerIndex);
          // The layout lookup takes a 1-based position, so index 0 is passed as 1.
          string positionId = LayoutDetailsExtensions.GetPositionId(this.Layout, (uint) (chartSampleReplicate.ZPositionIndex + 1));
          // Written with InvariantCulture, so index 12 always becomes "12" regardless of culture.
          string id = chartSampleReplicate.ZPositionIndex.ToString((IFormatProvider) CultureInfo.InvariantCulture);
          string label = this.CreateLabelForChartTypeDataSeriesPoint(this.SampleName, containerName, positionId, positionIndex++, count, this.TransformMatrixData.FormatValueAsOutputMatrix(chartSampleReplicate.OutputValue), this.TransformMatrixData.FormatValueAsInputMatrix(chartSampleReplicate.InputValue));
          yield return this.CreateChartTypeDataSeriesPoint(chartSampleReplicate.OutputValue, chartSampleReplicate.InputValue, id, label, chartSampleReplicate.ZContainerIndex);
        }
      }
    }

    public override IEnumerable<ReportChartSeriesPoint> GetAsReportChartPoints()
    {
      IEnumerable<IGrouping<int, ChartSampleReplicate>> groupedBy = this.GroupReplicates.GroupBy<ChartSampleReplicate, int>((Func<ChartSampleReplicate, int>) (x => x.ZContainerIndex));
      foreach (IGrouping<int, ChartSampleReplicate> group in groupedBy)
      {
        // Flagged replicates are skipped here too. Each X goes through SignificantFigures with 7,
        // and each Y is rounded to 7 decimal places.
        foreach (ChartSampleReplicate chartSampleReplicate in group.Where<ChartSampleReplicate>((Func<ChartSampleReplicate, bool>) (x => !x.IsFlagged)))
        {
          yield return new ReportChartSeriesPoint()
          {
            X = DoubleFormattingTypes.SignificantFigures(chartSampleReplicate.OutputValue, 7, (System.Globalization.CultureInfo) null),
            Y = Math.Round(chartSampleReplicate.InputValue, 7)
          };
        }
      }
    }
  }
}
