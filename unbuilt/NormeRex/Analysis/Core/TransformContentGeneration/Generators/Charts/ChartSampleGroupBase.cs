/*
 * Serves as the base for chart sample groups. It stores the processor data, matrix formatting
 * data, replicates and sample name that derived groups read. It also offers shared helpers that
 * build a point label and an analysis chart point. Derived groups supply both point enumerations.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
  internal abstract class ChartSampleGroupBase : IChartSampleGroup
  {
    protected IProcessorData ProcessorData { get; }

    protected TransformMatrixData TransformMatrixData { get; }

    protected IEnumerable<ChartSampleReplicate> GroupReplicates { get; }

    protected string SampleName { get; }

    protected ChartSampleGroupBase(
      IProcessorData processorData,
      TransformMatrixData transformMatrixData,
      IEnumerable<ChartSampleReplicate> groupReplicates,
      string sampleName)
    {
      this.ProcessorData = processorData;
      this.TransformMatrixData = transformMatrixData;
      this.GroupReplicates = groupReplicates;
      this.SampleName = sampleName;
    }

    protected string CreateLabelForChartTypeDataSeriesPoint(
      string sampleName,
      string containerName,
      string posName,
      int positionIndex,
      int positionCount,
      string calcPos,
      string inPos)
    {
      // Rack measurements omit the container name. Otherwise the name is prefixed with a trailing
      // comma and space.
      string str = this.ProcessorData.Measurements.IsRack ? string.Empty : containerName + ", ";
      // For example, it gives "S1 (Plate 2, A1 replicate 1 of 2) = (0.5,3.1)", or without "Plate
      // 2, " for racks.
      return string.Format("{0} ({1}{2} replicate {3} of {4}) = ({5},{6})", (object) sampleName, (object) str, (object) posName, (object) positionIndex, (object) positionCount, (object) calcPos, (object) inPos);
    }

    protected ChartTypeDataSeriesPoint CreateChartTypeDataSeriesPoint(
      double x,
      double y,
      string id,
      string label,
      int zContainerIndex)
    {
      // ContainerIndex is stored 1-based, so zero-based container 0 becomes 1, and
      // ContainerIndexSpecified is set alongside it.
      return new ChartTypeDataSeriesPoint()
      {
        X = x,
        Y = y,
        Id = id,
        Label = label,
        ContainerIndex = zContainerIndex + 1,
        ContainerIndexSpecified = true
      };
    }

    public abstract IEnumerable<ChartTypeDataSeriesPoint> GetAsAnalysisChartPoints();

    public abstract IEnumerable<ReportChartSeriesPoint> GetAsReportChartPoints();
  }
}
