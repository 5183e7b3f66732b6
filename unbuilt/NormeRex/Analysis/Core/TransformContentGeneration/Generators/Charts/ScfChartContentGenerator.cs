/*
 * Builds the standard curve fit chart in two forms, an interactive analysis chart and report chart
 * content, from the first transform entry's fitted curve and the layout's sample groups. Both
 * Generate overloads stop when the fit did not succeed. They then add the fit line from the base
 * class's factory, calibrator points chosen by the PlotCalibrators setting, and one series per
 * non-standard sample type. Calibrator data always comes from GetStandardData, which combines the
 * standard and zero sample types. The X-axis bounds cover the standard replicates and the
 * calculated X values of the points-on-curve samples.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using static NormeRex.CurveFits.Data.CurveFitData;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
  /// <summary>
  /// The transform settings read through Context decide which series are built, how they are named
  /// and whether they start hidden.
  /// </summary>
  internal class ScfChartContentGenerator : CurveChartContentGenerator<StandardCurveFitSettings>
  {
    /// <summary>
    /// The interactive average series and the report average series share this colour and name, so
    /// averages look the same in both outputs.
    /// </summary>
    private const string AverageColour = "Pink";
    private const string AverageName = "Average";

    protected override string DefaultFitEvaluationTableName => "FitEvaluationTable1";
    protected override CustomizableChartType ChartType => CustomizableChartType.KineticCurveFit;

    /// <summary>
    /// Read from the settings on each access and used only for the interactive average error bars;
    /// the report path passes ErrorBars in directly.
    /// </summary>
    private ErrorBarsType ErrorBarsType => Context.TransformSettings.ErrorBars;

    public ScfChartContentGenerator(TransformReportGeneratorContext<StandardCurveFitSettings> context, int zContainerIndex, ChartAxisData chartAxisData)
      : base(context, zContainerIndex, chartAxisData)
    {
    }

    /// <summary>
    /// Maps this plate's index to its curve container index and takes only the first session entry
    /// with that ZContainerIndex.
    /// </summary>
    protected override IReadOnlyList<ITransformData> GetTransformData()
    {
      int curveContainerIndex = Context.Layout.GetCurveContainerIndex(ZContainerIndex);
      return Context.TransformSessionData.FirstOrDefault(x => x.ZContainerIndex == curveContainerIndex).AsArray();
    }

    public override AnalysisControl Generate(ICalculationLoggerBase logger, string id)
    {
      // The null-conditional chain turns a missing list, an empty list or a missing curve fit into
      // null, and the != true test then returns null for those cases as well as for a failed fit.
      ITransformCurveFit curveFit = TransformData?.FirstOrDefault()?.TransformCurveFit;
      if (curveFit?.FittedResult.IsSuccess != true)
        return null;

      id = GetAnalysisChartId(id);
      ICalculationLoggerBase chartGenerationLogger = logger.Write($"Analysis control {id} generation", CalculationLogLevel.Indepth);

      // Series order is fixed: the fit line first, then the calibrator replicates and averages,
      // then the non-standard series sorted by container index, and then the evaluation series.
      CloneableList<ChartTypeDataSeries> allSeries = new CloneableList<ChartTypeDataSeries>
      {
        GetFitLineFactory().CreateAnalysisChartSeries(curveFit, null)
      };
      allSeries.AddRange(CreateAnalysisChartStandardPoints());
      allSeries.AddRange(CreateNonStandardAnalysisChartSeries().OrderBy(x => x.ContainerIndex));
      allSeries.AddRange(CreateAnalysisChartEvaluationSeries());
      if (!allSeries.Any())
        return null;

      ChartType analysisChart = GenerateAnalysisChart(id, Position.Bottom, allSeries);
      // The description is produced under the chart's own child logger; a null result leaves
      // Description null.
      analysisChart.Description = CreateAnalysisChartDescription(chartGenerationLogger)?.ToArray();
      chartGenerationLogger.Write($"Analysis control {id} generated", CalculationLogLevel.Indepth);

      return new AnalysisControl
      {
        Chart = analysisChart
      };
    }

    /// <summary>
    /// A non-empty container name replaces the id only when plex containers are used. Otherwise, if
    /// the curve has a real container (not -1) and there is more than one container, the id gets a
    /// 1-based plate prefix: ZContainerIndex 2 and id "Curve" give "Plate 3: Curve".
    /// </summary>
    private string GetAnalysisChartId(string id)
    {
      string containerName = Context.ProcessorData.GetContainerName(ZContainerIndex);
      if (Context.Measurements.UsePlexContainers && !string.IsNullOrEmpty(containerName))
      {
        id = containerName;
      }
      else if (TransformData.First().ZContainerIndex != -1 && Context.Containers.Count > 1 && !Context.Measurements.UsePlexContainers)
      {
        id = $"Plate {ZContainerIndex + 1}: {id}";
      }

      return id;
    }

    /// <summary>
    /// Flattens each sample-type series into analysis points and splits them by container index,
    /// yielding one series per plate in ascending order. The "[Plate n]" suffix is added only when
    /// a sample type spans more than one plate, and n is the raw grouping key.
    /// </summary>
    private IEnumerable<ChartTypeDataSeries> CreateNonStandardAnalysisChartSeries()
    {
      foreach (ChartSeries series in GenerateNonStandardChartSeries(GetNonStandardDataSampleData()))
      {
        ChartTypeDataSeriesPoint[] points = series.ChartSampleGroups.SelectMany(x => x.GetAsAnalysisChartPoints()).ToArray();
        if (points.Any())
        {
          var seriesGroupedByPlate = points.GroupBy(x => x.ContainerIndex).OrderBy(x => x.Key);
          bool isMultiplePlateSeries = seriesGroupedByPlate.Count() > 1;

          foreach (var group in seriesGroupedByPlate)
          {
            // First requires the layout to contain the series' sample type.
            SampleType sample = Context.Layout.SampleTypes.First(x => x.Id == series.SampleType);

            // A series starts hidden unless its sample type id appears in the PointsOnCurve CSV
            // list.
            bool pointsHidden = !CsvFormatter.ReadCsvToInts(Context.TransformSettings.PointsOnCurve).Contains(sample.Id);
            string sampleName = isMultiplePlateSeries ? $"{sample.Name} [Plate {group.Key}]" : sample.Name;
            // The input matrix index is passed 1-based, and the group key is passed as the series'
            // container index.
            yield return BuildAnalysisChartSeries(group.ToArray(), sample.Colour, sampleName, Marker.Cross, Context.TransformMatrixData.IsInputMatrixFieldType, Context.TransformMatrixData.InputMatrix.ZIndex + 1, group.Key, pointsHidden, true);
          }
        }
      }
    }

    /// <summary>
    /// The report version covers only the points-on-curve samples and yields one series per sample
    /// type, with no split by plate. Its name and colour come from the base colour scheme, keyed by
    /// sample type id.
    /// </summary>
    private IEnumerable<ReportChartSeries> CreateNonStandardReportChartSeries()
    {
      foreach (ChartSeries series in GenerateNonStandardChartSeries(GetPointsOnCurveSampleData()))
      {
        ReportChartSeriesPoint[] points = series.ChartSampleGroups.SelectMany(x => x.GetAsReportChartPoints()).ToArray();
        if (points.Any())
        {
          var sampleTypesColorScheme = GetSampleTypesColorScheme();
          (string sampleTypeName, string color) = sampleTypesColorScheme[series.SampleType];
          yield return BuildReportChartSeries(sampleTypeName, color, points);
        }
      }
    }

    /// <summary>
    /// Merges sample groups into one ChartSeries per sample type, keeping first-seen order. Each
    /// sample group becomes either an average group or a replicate group, depending on
    /// CalculateFrom.
    /// </summary>
    private IReadOnlyList<ChartSeries> GenerateNonStandardChartSeries(IEnumerable<SampleGroupInfo> nonStandardSampleData)
    {
      List<ChartSeries> allSeries = new List<ChartSeries>();

      foreach (SampleGroupInfo sample in nonStandardSampleData)
      {
        string sampleName = GetSampleName(sample.Sample);
        ChartSeries series = allSeries.FirstOrDefault(x => x.SampleType == sample.Sample.TypeId);
        if (series == null)
        {
          series = new ChartSeries(sample.Sample.TypeId);
          allSeries.Add(series);
        }

        if (Context.TransformSettings.CalculateFrom == CurveFitCalculateFrom.Average)
        {
          // Keeps only the output-matrix positions that have points and are not flagged; only the
          // first of these is checked before the average group is added.
          List<IPosition> positionData = sample.Data
            .Select(x => Context.Containers[x.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][x.ZPositionIndex])
            .Where(x => x.HasPoints && !x.IsFlagged).ToList();
          List<SampleReplicateInfo> positionReplicateData = sample.Data.Where(x => !x.IsFlagged).ToList();

          // The average group is added only when the first unflagged position with points has a
          // usable first value and at least one replicate is unflagged. Only the unflagged
          // replicates go into the group.
          if (positionData.Any() && positionData.First()[0].HasValue && !positionData.First()[0].IsFlagged && positionReplicateData.Any())
          {
            // Each unflagged replicate pairs its input value with the first output-matrix value at
            // the same position in ProcessorData.
            IEnumerable<ChartSampleReplicate> chartReplicates = positionReplicateData.Select(x =>
              new ChartSampleReplicate(x.ZPositionIndex, x.ZContainerIndex, x.Value, Context.ProcessorData.Containers[x.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][x.ZPositionIndex][0].GetValue())
            );
            series.ChartSampleGroups.Add(new ChartAverageSampleGroup(Context.ProcessorData, Context.TransformMatrixData, chartReplicates, sampleName));
          }
        }
        else
        {
          // Replicate mode keeps every replicate. A flagged replicate, or a position with no
          // points, a flag, or a missing or flagged first value, is added with only its position
          // and container, and no values.
          List<ChartSampleReplicate> chartReplicates = new List<ChartSampleReplicate>();
          foreach (SampleReplicateInfo replicate in sample.Data)
          {
            IPosition position = Context.ProcessorData.Containers[replicate.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][replicate.ZPositionIndex];
            if (!position.HasPoints || position.IsFlagged || !position[0].HasValue || position[0].IsFlagged || replicate.IsFlagged)
            {
              chartReplicates.Add(new ChartSampleReplicate(replicate.ZPositionIndex, replicate.ZContainerIndex));
            }
            else
            {
              chartReplicates.Add(new ChartSampleReplicate(replicate.ZPositionIndex, replicate.ZContainerIndex, replicate.Value, position[0].GetValue()));
            }
          }

          series.ChartSampleGroups.Add(new ChartReplicateSampleGroup(Context.ProcessorData, Context.TransformMatrixData, chartReplicates, sampleName));
        }
      }

      return allSeries;
    }

    private IEnumerable<ChartTypeDataSeries> CreateAnalysisChartStandardPoints()
    {
      // An unspecified PlotCalibrators is treated as Both.
      PlotCalibrators plotRepeats = Context.TransformSettings.PlotCalibratorsSpecified ? Context.TransformSettings.PlotCalibrators : PlotCalibrators.Both;
      bool isReplicateSeriesHidden = plotRepeats == PlotCalibrators.Average || plotRepeats == PlotCalibrators.No;
      // The replicate series is always built when points exist; it starts hidden for Average and
      // No.
      ChartTypeDataSeries replicateSeries = CreateInteractiveChartReplicatesSeries(isReplicateSeriesHidden);
      if (replicateSeries != null)
        yield return replicateSeries;

      // Average always gets the average series, and Both gets it unless the calibrators are
      // singlets. Yes and No get it only when FitToStandard is Average and the data is not
      // singlet; for example, Yes with duplicate calibrators and average fitting adds the
      // averages, but hidden.
      if (plotRepeats != PlotCalibrators.Average && ((Context.TransformSettings.FitToStandard != StandardCurveFitSettingsFitToStandard.Average && plotRepeats != PlotCalibrators.Both) || IsCalibratorDataSinglet()))
        yield break;

      // Averages start visible only for Average and Both.
      bool isAveragesSeriesHidden = plotRepeats == PlotCalibrators.Yes || plotRepeats == PlotCalibrators.No;
      ChartTypeDataSeries averageSeries = CreateInteractiveChartAverageSeries(isAveragesSeriesHidden);
      if (averageSeries != null)
        yield return averageSeries;
    }

    /// <summary>
    /// Averages are built with flagging disabled, which in BuildAnalysisChartSeries also leaves the
    /// container and matrix indexes unspecified.
    /// </summary>
    private ChartTypeDataSeries CreateInteractiveChartAverageSeries(bool isHidden)
    {
      ChartTypeDataSeriesPoint[] averages = EnumerateInteractiveChartAverages().ToArray();
      if (!averages.Any())
        return null;
      return BuildAnalysisChartSeries(averages, AverageColour, AverageName, Marker.Triangle, Context.TransformMatrixData.IsInputMatrixFieldType, hidden: isHidden, allowFlagging: false);
    }

    private IEnumerable<ChartTypeDataSeriesPoint> EnumerateInteractiveChartAverages()
    {
      return EnumerateDrawableSamples().Select(CreateInteractiveChartAverage);
    }

    /// <summary>
    /// Places the point at the group's parameter and average; the error bars use only the unflagged
    /// replicate values.
    /// </summary>
    private ChartTypeDataSeriesPoint CreateInteractiveChartAverage(SampleGroupInfo sample)
    {
      ChartTypeDataSeriesPoint point = new ChartTypeDataSeriesPoint
      {
        X = sample.Parameter,
        Y = sample.Average,
        Label = $"Average for {Context.Layout.SampleName(sample.Sample)} = ({Context.TransformMatrixData.FormatValueAsOutputMatrix(sample.Parameter)},{Context.TransformMatrixData.FormatValueAsInputMatrix(sample.Average)})"
      };

      double[] errorBarValues = sample.Data.Where(p => !p.IsFlagged).Select(p => p.Value).ToArray();
      CurveFitHelper.AddPointErrorBars(ErrorBarsType, point, errorBarValues);

      return point;
    }

    /// <summary>
    /// The series' colour and name come from the sample type of StandardType, even though zero-type
    /// groups are included too.
    /// </summary>
    private ChartTypeDataSeries CreateInteractiveChartReplicatesSeries(bool isHidden)
    {
      ChartTypeDataSeriesPoint[] replicates = EnumerateInteractiveChartReplicates().ToArray();
      if (!replicates.Any())
        return null;
      SampleType zeroSample = Context.Layout.GetSampleType(Context.TransformSettings.StandardType, false);
      return BuildAnalysisChartSeries(replicates, zeroSample.Colour, zeroSample.Name, Marker.Cross, Context.TransformMatrixData.IsInputMatrixFieldType, Context.TransformMatrixData.InputMatrix.ZIndex + 1, hidden: isHidden);
    }

    private IEnumerable<ChartTypeDataSeriesPoint> EnumerateInteractiveChartReplicates()
    {
      return EnumerateDrawableSamples().SelectMany(CreateInteractiveChartReplicateGroup);
    }

    /// <summary>
    /// The index counts flagged replicates as well, so labels keep each replicate's place in its
    /// group: with three replicates and the second one flagged, the points read "1 of 3" and "3 of
    /// 3".
    /// </summary>
    private IEnumerable<ChartTypeDataSeriesPoint> CreateInteractiveChartReplicateGroup(SampleGroupInfo sample)
    {
      int index = 0;
      foreach (SampleReplicateInfo replicate in sample.Data)
      {
        index++;
        if (!replicate.IsFlagged)
          yield return CreateInteractiveChartReplicate(sample, replicate, index);
      }
    }

    private ChartTypeDataSeriesPoint CreateInteractiveChartReplicate(SampleGroupInfo sample, SampleReplicateInfo replicate, int index)
    {
      string positionId = Context.Layout.GetPositionId(replicate.ZPositionIndex);
      string containerName = Context.ProcessorData.GetContainerName(replicate.ZContainerIndex);
      string label = CreateLabelForChartTypeDataSeriesPoint(
        Context.Layout.SampleName(sample.Sample),
        containerName,
        positionId,
        index,
        sample.Data.Count,
        Context.TransformMatrixData.FormatValueAsOutputMatrix(sample.Parameter),
        Context.TransformMatrixData.FormatValueAsInputMatrix(replicate.Value));

      // The point id is the position index in invariant culture, and the container index is made
      // 1-based.
      return CreateAnalysisChartPoint(sample.Parameter, replicate.Value, replicate.ZPositionIndex.ToString(CultureInfo.InvariantCulture), label, replicate.ZContainerIndex + 1);
    }

    /// <summary>
    /// On a logarithmic X axis, groups whose parameter is zero or negative are dropped; on other
    /// axes every group is kept.
    /// </summary>
    private IEnumerable<SampleGroupInfo> EnumerateDrawableSamples()
    {
      return GetStandardData().Where(sample => sample.Parameter > 0 || ChartAxisData.XAxisType != ChartAxisType.Logarithmic);
    }

    /// <summary>
    /// For rack measurements the container name and its comma are left out, giving labels like
    /// "Std1 (A1 replicate 2 of 3) = (10,0.5)".
    /// </summary>
    private string CreateLabelForChartTypeDataSeriesPoint(string sampleName, string containerName, string posName, int positionIndex, int positionCount, string calcPos, string inPos)
    {
      string containerLabel = Context.ProcessorData.Measurements.IsRack ? string.Empty : containerName + ", ";
      return $"{sampleName} ({containerLabel}{posName} replicate {positionIndex} of {positionCount}) = ({calcPos},{inPos})";
    }

    /// <summary>
    /// The report chart always gets the fit line and the points-on-curve series. Standard
    /// replicates are added for Yes or Both, and averages for Average, or for Both when the data is
    /// not singlet. Unlike the interactive chart, Yes and No never add averages here.
    /// </summary>
    public override IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
    {
      if (!TransformData.First().TransformCurveFit.FittedResult.IsSuccess)
        yield break;

      ChartContent chart = GenerateReportChart(contentItem.Id);
      ChartCustomization customization = ResolveChartCustomization();

      chart.ChartCustomization = customization;
      chart.EvaluationPoints = EvaluationPoints.ToList();
      chart.Series.Add(GetFitLineFactory().CreateReportSeries(TransformData.First().TransformCurveFit));
      chart.Series.AddRange(CreateNonStandardReportChartSeries());

      PlotCalibrators plotRepeats = Context.TransformSettings.PlotCalibratorsSpecified ? Context.TransformSettings.PlotCalibrators : PlotCalibrators.Both;
      if (plotRepeats == PlotCalibrators.Yes || plotRepeats == PlotCalibrators.Both)
        chart.Series.Add(GenerateChartStandardsPoints());
      if (plotRepeats == PlotCalibrators.Average || (plotRepeats == PlotCalibrators.Both && !IsCalibratorDataSinglet()))
        chart.Series.Add(GenerateChartAveragePoints());

      chart.RowSpaceAfter = 1;

      yield return chart;
    }

    /// <summary>
    /// The data is singlet when every standard or zero group is empty, flagged, or has fewer than
    /// two unflagged replicates. Groups with 1 and 2 unflagged replicates are not singlet, and no
    /// groups at all counts as singlet.
    /// </summary>
    private bool IsCalibratorDataSinglet()
    {
      return GetStandardData().All(IsSampleFlaggedOrSinglet);

      static bool IsSampleFlaggedOrSinglet(SampleGroupInfo sample)
      {
        if (sample.EmptyOrFlagged)
          return true;

        return sample.Data.Count(r => !r.IsFlagged) < 2;
      }
    }

    /// <summary>
    /// Uses the unflagged replicate points, drops values a log axis cannot show, and names the
    /// series after the standard type.
    /// </summary>
    private ReportChartSeries GenerateChartStandardsPoints()
    {
      List<CurveFitDataPoint> dataPoints = GetStandardDataPoints(StandardCurveFitSettingsFitToStandard.Replicates).ToList();
      RemoveLogarithmicNegativeValues(dataPoints);
      return BuildReportChartSampleSeries(Context.ProcessorData.LayoutDetails.SampleName(Context.TransformSettings.StandardType), dataPoints);
    }

    /// <summary>
    /// Skips empty or flagged groups. Replicates mode yields each unflagged replicate at the
    /// group's parameter; any other mode yields one point per group at its average.
    /// </summary>
    private IEnumerable<CurveFitDataPoint> GetStandardDataPoints(StandardCurveFitSettingsFitToStandard fitType)
    {
      foreach (SampleGroupInfo sample in GetStandardData())
      {
        if (sample.EmptyOrFlagged)
          continue;

        if (fitType == StandardCurveFitSettingsFitToStandard.Replicates)
        {
          foreach (SampleReplicateInfo replicate in sample.Data)
          {
            if (!replicate.IsFlagged)
              yield return new CurveFitDataPoint(sample.Parameter, replicate.Value);
          }
        }
        else
        {
          yield return new CurveFitDataPoint(sample.Parameter, sample.Average);
        }
      }
    }

    private ReportChartSeries GenerateChartAveragePoints()
    {
      // Unlike the standards series, this keeps every standard and zero group, including empty or
      // flagged ones.
      var list = GetStandardData().ToList();
      return GenerateReportAverageSampleChartSeries(list, Context.TransformSettings.ErrorBars);
    }

    private IEnumerable<SampleGroupInfo> GetStandardData()
    {
      // Standard data always includes the zero type as well as the standard type.
      return GetSampleData(new[] { Context.TransformSettings.StandardType, Context.TransformSettings.ZeroType });
    }

    private IEnumerable<SampleGroupInfo> GetPointsOnCurveSampleData()
    {
      // PointsOnCurve is a CSV list of sample type ids; the standard and zero types are removed
      // because they are plotted separately.
      int[] pointsOnCurve = CsvFormatter.ReadCsvToInts(Context.TransformSettings.PointsOnCurve)
        .Where(x => x != Context.TransformSettings.StandardType && x != Context.TransformSettings.ZeroType)
        .ToArray();
      return GetSampleData(pointsOnCurve);
    }

    private IEnumerable<SampleGroupInfo> GetNonStandardDataSampleData()
    {
      // Converts the plate index to a layout container index, then keeps the used sample groups
      // that are neither the standard nor the zero type.
      int containerIndex = Context.Layout.GetContainerIndexByPlateIndex(ZContainerIndex);
      var nonStandardSamples = Context.Layout.SampleGroups(containerIndex)
        .Where(x => x.TypeId != Context.TransformSettings.StandardType && x.TypeId != Context.TransformSettings.ZeroType && x.IsUsed).ToList();
      return GetSampleData(nonStandardSamples.Select(x => x.TypeId).ToArray());
    }

    /// <summary>
    /// Changes the list in place, removing points with X at or below zero on a log X axis and then
    /// points with Y at or below zero on a log Y axis.
    /// </summary>
    private void RemoveLogarithmicNegativeValues(List<CurveFitDataPoint> list)
    {
      if (ChartAxisData.XAxisType == ChartAxisType.Logarithmic)
        list.RemoveAll(x => x.X <= 0);
      if (ChartAxisData.YAxisType == ChartAxisType.Logarithmic)
        list.RemoveAll(x => x.Y <= 0);
    }

    private ChartTypeDataSeriesPoint CreateAnalysisChartPoint(double x, double y, string id, string label, int uContainerIndex)
    {
      return new ChartTypeDataSeriesPoint
      {
        X = x,
        Y = y,
        Id = id,
        Label = label,
        ContainerIndex = uContainerIndex,
        ContainerIndexSpecified = true
      };
    }

    /// <summary>
    /// ContainerIndex is written only when flagging is allowed and the index is above 1, so the
    /// first container is left implicit. AllowFlagging is written only when it is false, and
    /// MatrixIndex only when flagging is allowed.
    /// </summary>
    private ChartTypeDataSeries BuildAnalysisChartSeries(
      ChartTypeDataSeriesPoint[] points,
      string color,
      string name,
      Marker marker,
      bool isInputField = false,
      int uMatrixIndex = 1,
      int uContainerIndex = 1,
      bool hidden = true,
      bool allowFlagging = true)
    {
      ChartTypeDataSeriesAppearance appearance = new ChartTypeDataSeriesAppearance
      {
        Marker = marker,
        MarkerSpecified = true,
        MarkerColour = color
      };
      return new ChartTypeDataSeries
      {
        AllowFlagging = allowFlagging,
        AllowFlaggingSpecified = !allowFlagging,
        Name = name,
        Type = ChartTypeDataSeriesType.CurveFit,
        Hidden = hidden,
        HiddenSpecified = true,
        Appearance = appearance,
        Point = points,
        IsInputField = isInputField,
        ContainerIndex = uContainerIndex,
        ContainerIndexSpecified = allowFlagging && uContainerIndex > 1,
        MatrixIndex = uMatrixIndex,
        MatrixIndexSpecified = allowFlagging
      };
    }

    /// <summary>
    /// Always hidden. X is rounded to 7 significant figures and Y to 7 decimal places, and the
    /// error bars come from the unflagged replicates of each group.
    /// </summary>
    private ReportChartSeries GenerateReportAverageSampleChartSeries(IReadOnlyList<SampleGroupInfo> sampleData, ErrorBarsType errorBarsType)
    {
      return new ReportChartSeries
      {
        Type = ReportChartSeriesType.Standard,
        Hidden = true,
        HiddenSpecified = true,
        Name = AverageName,
        Point = sampleData.Select(sampleGroupInfo =>
        {
          var point = new ReportChartSeriesPoint
          {
            X = DoubleFormattingTypes.SignificantFigures(sampleGroupInfo.Parameter, 7),
            Y = Math.Round(sampleGroupInfo.Average, 7)
          };
          CurveFitHelper.AddPointErrorBars(errorBarsType, point, sampleGroupInfo.Data.Where(x => !x.IsFlagged).Select(x => x.Value).ToArray());

          return point;
        }).ToArray(),
        Appearance = new ReportChartSeriesAppearance
        {
          Marker = ReportChartSeriesAppearanceMarker.Triangle,
          MarkerSpecified = true,
          MarkerColour = AverageColour
        }
      };
    }

    /// <summary>
    /// Bounds combine the X values of the standard replicates with the non-NaN calculated values of
    /// the points-on-curve samples. Union drops duplicates, and on a log axis values at or below
    /// zero are excluded. With no standard points the bounds are (0, 0).
    /// </summary>
    protected override Bounds GetXAxisBounds()
    {
      CurveFitDataPoint[] standardDataPoints = GetStandardDataPoints(StandardCurveFitSettingsFitToStandard.Replicates).ToArray();
      if (standardDataPoints.Any())
      {
        bool isLog = ChartAxisData.XAxisType == ChartAxisType.Logarithmic;

        double[] nonStandardPointsOnCurveXValues = GetPointsOnCurveSampleData()
          .SelectMany(x => x.Data.Select(y => y.CalcValue))
          .Where(x => !double.IsNaN(x))
          .ToArray();

        double GetExtreme(Func<IEnumerable<double>, double> extremeFunc)
        {
          var xValues = standardDataPoints.Select(x => x.X);

          xValues = xValues.Union(nonStandardPointsOnCurveXValues);
          if (isLog)
            xValues = xValues.Where(x => x > 0);
          return extremeFunc(xValues);
        }

        double xMin = GetExtreme(x => x.Min());
        double xMax = GetExtreme(x => x.Max());
        return new Bounds(xMin, xMax);
      }
      return new Bounds(0, 0);
    }
  }
}
