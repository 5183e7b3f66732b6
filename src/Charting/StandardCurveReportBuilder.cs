/*
 * Builds the standard-curve evaluation plot for one container, in two forms: an interactive chart
 * for the analysis view and a chart entry for the printed report. Both start from the first
 * transform data's fitted curve and give nothing when that fit did not succeed. The fit series
 * comes first, followed by calibrator series and sample series. Calibrators are the standard and
 * zero sample types; they are drawn as individual replicates, per-group averages, or both, as the
 * PlotCalibrators setting chooses. Replicate and position lookups read the output matrix of the
 * current processor data. On logarithmic axes, values that are not positive are dropped, because
 * such an axis cannot place them.
 */
using NormeRex;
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
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Charting
{
    internal class StandardCurveReportBuilder : CurveFitChartBase<StandardCurveFitSettings>
    {
        /// <summary>
        /// Shared name of the averages series in both the interactive chart and the report chart.
        /// </summary>
        const string AveragesChartSeriesName = "Average";
        /// <summary>
        /// Marker colour of the averages series in both the interactive chart and the report chart.
        /// </summary>
        const string StandardsCalibratorsColor = "Pink";

        public StandardCurveReportBuilder(
            TransformReportGenerator<StandardCurveFitSettings> parameters,
            int chartIndex,
            ChartAxisTypeSettings chartAxisData)
            : base(parameters, chartIndex, chartAxisData)
        {
        }

        /// <summary>
        /// Identifier of the fit evaluation table that this chart type reports to the base class.
        /// </summary>
        protected override string FitTableId
        {
            get { return "FitEvaluationTable1"; }
        }

        protected override CustomizableChartType ChartType
        {
            get { return CustomizableChartType.EvaluationPlot; }
        }

        /// <summary>
        /// Error-bar mode from the transform settings, applied to each average point built for the
        /// interactive chart.
        /// </summary>
        private ErrorBarsType ErrorBars
        {
            get { return this.Context.TransformSettings.ErrorBars; }
        }

        /// <summary>
        /// Keeps only the first transform data entry whose container index matches the curve
        /// container mapped from this chart's ZContainerIndex, and returns it as a list of at most
        /// that one item.
        /// </summary>
        protected override IReadOnlyList<ITransformData> LoadTransformData()
        {
            var containerIndex = this.Context.LayoutDetails.GetCurveContainerIndex(this.ZContainerIndex);
            return this.Context.TransformSessionData
                .FirstOrDefault(data => data.ZContainerIndex == containerIndex)
                .AsArray();
        }

        /// <summary>
        /// Builds the interactive chart. It returns null when there is no transform data or the fit
        /// did not succeed, so callers must handle a missing control. Series are added in this
        /// order: fit curve, calibrators, sample series sorted by container index, then the base
        /// class's data series.
        /// </summary>
        public override AnalysisControl CreateAnalysisControl(ICalculationLoggerBase log, string plateName)
        {
            var curveFit = this.TransformData.FirstOrDefault()?.TransformCurveFit;

            if (curveFit?.FittedResult.IsSuccess != true)
            {
                return null;
            }

            plateName = this.GetPlateName(plateName);

            // The child logger returned here brackets the report-contents generation between a
            // start entry and a finished entry.
            var calcLog = log.Write("Analysis control " + plateName + " generation", CalculationLogLevel.Summary);
            var series = new CloneableList<ChartTypeDataSeries>
            {
                this.CreateFitSeriesInfo().BuildTypedSeries(curveFit, null, null)
            };

            series.AddRange(this.GetCalibratorSeries());
            series.AddRange(
                this.GetPlateSeries()
                    .OrderBy(dataSeries => dataSeries.ContainerIndex));
            series.AddRange(this.GetDataSeries());

            if (!series.Any())
            {
                return null;
            }

            // The description attached to the chart is the report contents written through the
            // child log, and is null when there are none.
            var chartType = this.CreateChartType(plateName, Position.EvaluationPlot, series);

            chartType.Description = this.GetReportContents(calcLog)?.ToArray();
            calcLog.Write("Analysis control " + plateName + " generated", CalculationLogLevel.Summary);

            var control = new AnalysisControl
            {
                Chart = chartType
            };

            return control;
        }

        /// <summary>
        /// With plex containers, a non-empty container name replaces the given name. Otherwise the
        /// name gets a one-based plate prefix, but only when the first transform data has a real
        /// container index (not -1) and more than one container exists. For example,
        /// ZContainerIndex 0 with plate name "Run" gives "Plate 1: Run".
        /// </summary>
        private string GetPlateName(string plateName)
        {
            var containerName = this.Context.ProcessorData.GetContainerName(
                this.ZContainerIndex);

            if (this.Context.Measurements.UsePlexContainers)
            {
                if (!string.IsNullOrEmpty(containerName))
                {
                    plateName = containerName;
                }
            }
            else if (this.TransformData.First().ZContainerIndex != -1
                && this.Context.Containers.Count > 1)
            {
                if (!this.Context.Measurements.UsePlexContainers)
                {
                    plateName = $"Plate {this.ZContainerIndex + 1}: {plateName}";
                }
            }

            return plateName;
        }

        /// <summary>
        /// Yields one series per sample type and container, for the used non-calibrator samples of
        /// this plate. A type with no points is skipped.
        /// </summary>
        private IEnumerable<ChartTypeDataSeries> GetPlateSeries()
        {
            foreach (var sampleGroup in this.CreateSampleGroups(this.GetOtherSampleGroups()))
            {
                var points = sampleGroup.ChartSampleGroups
                    .SelectMany(source => source.GetChartTypeSeriesPoints())
                    .ToArray();

                if (!points.Any())
                {
                    continue;
                }

                var containerGroups = points
                    .GroupBy(point => point.ContainerIndex)
                    .OrderBy(group => group.Key);
                // When a type's points fall on more than one container, each series name gets a
                // plate suffix, for example "Unknown [Plate 2]", so that the legend entries stay
                // distinct.
                var multiplePlates = containerGroups.Count() > 1;

                foreach (var containerGroup in containerGroups)
                {
                    // First throws if the group's sample type id is not in the layout's sample
                    // types.
                    var sampleType = this.Context.LayoutDetails.SampleTypes
                        .First(type => type.Id == sampleGroup.SampleType);
                    // A series starts hidden unless its sample type id is listed in the
                    // PointsOnCurve CSV. For example, with "3,5", type 4 is hidden and type 5 is
                    // shown.
                    var hidden = !CsvFormatter
                        .ReadCsvToInts(this.Context.TransformSettings.PointsOnCurve)
                        .Contains(sampleType.Id);
                    var seriesName = multiplePlates
                        ? sampleType.Name + string.Format(" [Plate {0}]", containerGroup.Key)
                        : sampleType.Name;

                    // The matrix index is the input matrix's zero-based ZIndex plus one, and the
                    // container key of the group is passed on so that flagging can target that
                    // container.
                    yield return this.CreateSeries(
                        containerGroup.ToArray(),
                        sampleType.Colour,
                        seriesName,
                        Marker.Circle,
                        this.Context.TransformMatrixData.IsInputMatrixFieldType,
                        this.Context.TransformMatrixData.InputMatrix.ZIndex + 1,
                        containerGroup.Key,
                        hidden,
                        true);
                }
            }
        }

        /// <summary>
        /// Yields the report marker series for the sample types listed in PointsOnCurve, leaving
        /// out the calibrator types. The label pair comes from GetSampleTypeLabels, keyed by sample
        /// type; the indexer throws if a type has no entry.
        /// </summary>
        private IEnumerable<ReportChartSeries> GetReportSeries()
        {
            foreach (var sampleGroup in this.CreateSampleGroups(this.GetPointsOnCurveGroups()))
            {
                var points = sampleGroup.ChartSampleGroups
                    .SelectMany(source => source.GetReportChartSeriesPoints())
                    .ToArray();

                if (!points.Any())
                {
                    continue;
                }

                var labels = this.GetSampleTypeLabels()[sampleGroup.SampleType];

                yield return this.CreateMarkerSeries(labels.Item1, labels.Item2, points);
            }
        }

        /// <summary>
        /// Merges the incoming group infos by sample type id, so that several samples of one type
        /// end up in a single SampleGroup. Each info adds its own ReplicateSeriesGenerator. A
        /// SampleGroup is created even when nothing gets added to it; callers then find no points
        /// for it and skip it.
        /// </summary>
        private IReadOnlyList<SampleGroup> CreateSampleGroups(IEnumerable<SampleGroupInfo> sampleGroupInfos)
        {
            var sampleGroups = new List<SampleGroup>();

            foreach (var group in sampleGroupInfos)
            {
                var sampleName = this.GetSampleName(group.Sample);
                var sampleGroup = sampleGroups.FirstOrDefault(item => item.SampleType == group.Sample.TypeId);

                if (sampleGroup == null)
                {
                    sampleGroup = new SampleGroup(group.Sample.TypeId);
                    sampleGroups.Add(sampleGroup);
                }

                // In replicate mode a group is charted only if at least one unflagged output
                // position has points, the first of those positions has an unflagged value at
                // index 0, and some replicate is unflagged. Only the unflagged replicates' values
                // are passed on.
                if (this.Context.TransformSettings.CalculateFrom == CurveFitCalculateFrom.Replicates)
                {
                    // Keeps the output positions that hold points and are not flagged; only the
                    // first of them is checked below.
                    var positions = group.Data
                        .Select(this.GetOutputPosition)
                        .Where(position => position.HasPoints && !position.IsFlagged)
                        .ToList();
                    var replicates = group.Data.Where(replicate => !replicate.IsFlagged).ToList();

                    if (positions.Any()
                        && positions.First()[0].HasValue
                        && !positions.First()[0].IsFlagged
                        && replicates.Any())
                    {
                        // The values are built lazily from the unflagged replicates, reading each
                        // one's output value at index 0.
                        var replicateValues = replicates.Select(this.CreateReplicateValue);

                        sampleGroup.ChartSampleGroups.Add(
                            new ReplicateSeriesGenerator(
                                this.Context.ProcessorData,
                                this.Context.TransformMatrixData,
                                replicateValues,
                                sampleName));
                    }
                }
                else
                {
                    // Outside replicate mode, every replicate gets an entry so that the group
                    // keeps its full size. Unusable ones get a ReplicateValue that carries only
                    // the position and container index.
                    var list = new List<ReplicateValue>();

                    foreach (var replicate in group.Data)
                    {
                        // Looks up the replicate's position in the output matrix of its container.
                        // This is the same lookup CreateReplicateValue makes.
                        IPosition position = ((IMatrix)this.Context.ProcessorData.Containers[replicate.ZContainerIndex][this.Context.TransformMatrixData.OutputMatrix.ZIndex])[replicate.ZPositionIndex];

                        // A replicate is unusable if its position has no points, the position is
                        // flagged, its first point has no value or is flagged, or the replicate
                        // itself is flagged.
                        if (!position.HasPoints || position.IsFlagged || !position[0].HasValue || position[0].IsFlagged || replicate.IsFlagged)
                        {
                            list.Add(new ReplicateValue(replicate.ZPositionIndex, replicate.ZContainerIndex));
                        }
                        else
                        {
                            list.Add(new ReplicateValue(
                                replicate.ZPositionIndex, replicate.ZContainerIndex, replicate.Value, PointHelpers.GetValue<double>(position[0])));
                        }
                    }

                    sampleGroup.ChartSampleGroups.Add(
                        new ReplicateSeriesGenerator(
                            this.Context.ProcessorData,
                            this.Context.TransformMatrixData,
                            list,
                            sampleName));
                }
            }

            return sampleGroups;
        }

        /// <summary>
        /// PlotCalibrators falls back to Both when the setting is not specified. The replicate
        /// series is always built when points exist, and is hidden for Averages or None.
        /// </summary>
        private IEnumerable<ChartTypeDataSeries> GetCalibratorSeries()
        {
            var plotCalibrators = this.Context.TransformSettings.PlotCalibratorsSpecified
                ? this.Context.TransformSettings.PlotCalibrators
                : PlotCalibrators.Both;

            var replicatesSeries = this.CreateReplicateSeries(
                plotCalibrators == PlotCalibrators.Averages || plotCalibrators == PlotCalibrators.None);

            if (replicatesSeries != null)
            {
                yield return replicatesSeries;
            }

            // Averages are added when the mode is Averages. They are also added when the fit uses
            // averages or the mode is Both, provided at least one calibrator group has two or more
            // unflagged replicates. For example, mode Replicates with FitToStandard Average and a
            // group of three good replicates still adds the averages series, but hidden.
            if (plotCalibrators == PlotCalibrators.Averages
                || ((this.Context.TransformSettings.FitToStandard == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Average
                     || plotCalibrators == PlotCalibrators.Both) && !this.AllGroupsHaveTooFewReplicates()))
            {
                bool hidden = plotCalibrators == PlotCalibrators.Replicates || plotCalibrators == PlotCalibrators.None;

                var calibratorsSeries = this.CreateAverageSeries(hidden);

                if (calibratorsSeries != null)
                {
                    yield return calibratorsSeries;
                }
            }
        }

        /// <summary>
        /// Returns null when no calibrator group can be plotted. Otherwise it builds a
        /// square-marked series with flagging off; CreateSeries then leaves the container and
        /// matrix indexes unspecified.
        /// </summary>
        private ChartTypeDataSeries CreateAverageSeries(bool hidden)
        {
            var chartPoints = this
                .GetAveragePoints()
                .ToArray();

            if (!chartPoints.Any())
            {
                return null;
            }

            return this.CreateSeries(
                chartPoints,
                StandardsCalibratorsColor,
                AveragesChartSeriesName,
                Marker.Square,
                this.Context.TransformMatrixData.IsInputMatrixFieldType,
                1,
                1,
                hidden,
                false);
        }

        private IEnumerable<ChartTypeDataSeriesPoint> GetAveragePoints()
        {
            return this
                .GetPlottableCalibrators()
                .Select(this.CreateAveragePoint);
        }

        /// <summary>
        /// X is the group parameter and Y its average. The label formats X like the output matrix
        /// and Y like the input matrix, for example "Average for Std1 = (10,0.52)".
        /// </summary>
        private ChartTypeDataSeriesPoint CreateAveragePoint(SampleGroupInfo group)
        {
            var point = new ChartTypeDataSeriesPoint
            {
                X = group.Parameter,
                Y = group.Average
            };

            point.Label = "Average for "
                + this.Context.LayoutDetails.SampleName(group.Sample)
                + " = ("
                + this.Context.TransformMatrixData.FormatValueAsOutputMatrix(group.Parameter, string.Empty)
                + ","
                + this.Context.TransformMatrixData.FormatValueAsInputMatrix(group.Average, string.Empty)
                + ")";

            // Error bars are computed only from the unflagged replicate values.
            var values = group.Data
                .Where(replicate => !replicate.IsFlagged)
                .Select(replicate => replicate.Value)
                .ToArray();

            CurveFitHelper.AddPointErrorBars(this.ErrorBars, point, values);

            return point;
        }

        /// <summary>
        /// Returns null when there are no replicate points. Otherwise the series uses the colour
        /// and name of the configured standard sample type.
        /// </summary>
        private ChartTypeDataSeries CreateReplicateSeries(bool hidden)
        {
            var points = this
                .GetReplicatePoints()
                .ToArray();

            if (!points.Any())
            {
                return null;
            }

            var sampleType = this.Context.LayoutDetails.GetSampleType(
                this.Context.TransformSettings.StandardType,
                false);

            return this.CreateSeries(
                points,
                sampleType.Colour,
                sampleType.Name,
                Marker.Circle,
                this.Context.TransformMatrixData.IsInputMatrixFieldType,
                this.Context.TransformMatrixData.InputMatrix.ZIndex + 1,
                1,
                hidden,
                true);
        }

        private IEnumerable<ChartTypeDataSeriesPoint> GetReplicatePoints()
        {
            return this
                .GetPlottableCalibrators()
                .SelectMany(this.GetGroupReplicatePoints);
        }

        /// <summary>
        /// The replicate number counts flagged replicates too, although those yield no point, so
        /// that the labels keep each replicate's place in the group. For example, with three
        /// replicates and the second flagged, the points are labelled "1 of 3" and "3 of 3".
        /// </summary>
        private IEnumerable<ChartTypeDataSeriesPoint> GetGroupReplicatePoints(SampleGroupInfo group)
        {
            var replicateNumber = 0;

            foreach (var replicate in group.Data)
            {
                replicateNumber++;

                if (replicate.IsFlagged)
                {
                    continue;
                }

                yield return this.CreateReplicatePoint(group, replicate, replicateNumber);
            }
        }

        /// <summary>
        /// The point id is the zero-based position index written in invariant culture. The
        /// container index passed on is one-based.
        /// </summary>
        private ChartTypeDataSeriesPoint CreateReplicatePoint(SampleGroupInfo group, SampleReplicateInfo replicate, int replicateNumber)
        {
            var positionId = this.Context.LayoutDetails.GetPositionId(replicate.ZPositionIndex);
            var containerName = this.Context.ProcessorData.GetContainerName(replicate.ZContainerIndex);
            var label = this.FormatReplicateLabel(
                this.Context.LayoutDetails.SampleName(group.Sample),
                containerName,
                positionId,
                replicateNumber,
                group.Data.Count,
                this.Context.TransformMatrixData.FormatValueAsOutputMatrix(group.Parameter, string.Empty),
                this.Context.TransformMatrixData.FormatValueAsInputMatrix(replicate.Value, string.Empty));

            return this.CreatePoint(
                group.Parameter,
                replicate.Value,
                replicate.ZPositionIndex.ToString(CultureInfo.InvariantCulture),
                label,
                replicate.ZContainerIndex + 1);
        }

        /// <summary>
        /// Calibrator groups whose parameter the X axis can show: on a logarithmic axis, only
        /// positive parameters.
        /// </summary>
        private IEnumerable<SampleGroupInfo> GetPlottableCalibrators()
        {
            return this.GetCalibratorGroups().Where(this.IsPlottable);
        }

        /// <summary>
        /// Rack measurements leave out the container name. Otherwise the result reads like "Std1
        /// (Plate A, B2 replicate 1 of 3) = (10,0.5)".
        /// </summary>
        private string FormatReplicateLabel(
            string sampleName,
            string containerName,
            string positionId,
            int replicateNumber,
            int replicateCount,
            string parameterText,
            string valueText)
        {
            var containerText = this.Context.ProcessorData.Measurements.IsRack
                ? string.Empty
                : containerName + ", ";

            return string.Format(
                "{0} ({1}{2} replicate {3} of {4}) = ({5},{6})",
                sampleName,
                containerText,
                positionId,
                replicateNumber,
                replicateCount,
                parameterText,
                valueText);
        }

        /// <summary>
        /// Report chart entry. It yields nothing when the first transform data's fit failed, and
        /// First throws if there is no transform data. Series follow the fit curve in this order:
        /// points-on-curve samples, calibrator replicates, then calibrator averages.
        /// </summary>
        public override IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase log, TransformContentItem contentItem)
        {
            if (!this.TransformData.First().TransformCurveFit.FittedResult.IsSuccess)
            {
                yield break;
            }

            var chartContent = this.CreateChartContent(contentItem.Id);
            chartContent.ChartCustomization = this.GetChartCustomization();
            chartContent.EvaluationPoints = this.EvaluationPoints.ToList();
            chartContent.Series.Add(this.CreateFitSeriesInfo().BuildSeries(this.TransformData.First().TransformCurveFit, null, null));
            chartContent.Series.AddRange(this.GetReportSeries());

            // The same fallback to Both as in GetCalibratorSeries, but here replicates are
            // included, not hidden, only for Replicates or Both. Averages depend only on the mode
            // and the replicate counts, not on FitToStandard.
            var plotCalibrators = this.Context.TransformSettings.PlotCalibratorsSpecified
                ? this.Context.TransformSettings.PlotCalibrators
                : PlotCalibrators.Both;

            if (plotCalibrators == PlotCalibrators.Replicates || plotCalibrators == PlotCalibrators.Both)
            {
                chartContent.Series.Add(this.CreateReplicatesReportSeries());
            }

            if (plotCalibrators == PlotCalibrators.Averages
                || (plotCalibrators == PlotCalibrators.Both && !this.AllGroupsHaveTooFewReplicates()))
            {
                chartContent.Series.Add(this.CreateAveragesReportSeries());
            }

            chartContent.RowSpaceAfter = 1;

            yield return chartContent;
        }

        /// <summary>
        /// All returns true for an empty sequence, so with no calibrator groups under Both, no
        /// averages are added.
        /// </summary>
        private bool AllGroupsHaveTooFewReplicates()
        {
            return this.GetCalibratorGroups().All(HasTooFewReplicates);
        }

        /// <summary>
        /// The replicate report points are the unflagged calibrator replicates, with values that
        /// are not positive removed on logarithmic axes. The series is named after the standard
        /// sample type.
        /// </summary>
        private ReportChartSeries CreateReplicatesReportSeries()
        {
            var points = this.GetCurveFitPoints(MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points).ToList();

            this.RemoveNonPositivePoints(points);

            return this.CreateFitPointSeries(
                this.Context.ProcessorData.LayoutDetails.SampleName(this.Context.TransformSettings.StandardType),
                points);
        }

        /// <summary>
        /// Skips groups that are empty or flagged. Points mode yields one point per unflagged
        /// replicate (parameter, value); any other mode yields one point per group (parameter,
        /// average).
        /// </summary>
        private IEnumerable<CurveFitDataPoint> GetCurveFitPoints(MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard fitToStandard)
        {
            foreach (var group in this.GetCalibratorGroups())
            {
                if (group.EmptyOrFlagged)
                {
                    continue;
                }

                if (fitToStandard == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points)
                {
                    foreach (var replicate in group.Data)
                    {
                        if (replicate.IsFlagged)
                        {
                            continue;
                        }

                        yield return new CurveFitDataPoint(group.Parameter, replicate.Value);
                    }
                }
                else
                {
                    yield return new CurveFitDataPoint(group.Parameter, group.Average);
                }
            }
        }

        /// <summary>
        /// Passes every calibrator group on, with no EmptyOrFlagged or axis filter, together with
        /// the configured error-bar mode.
        /// </summary>
        private ReportChartSeries CreateAveragesReportSeries()
        {
            var groupedSamples = this.GetCalibratorGroups().ToList();

            return this.CreateAveragesSeries(groupedSamples, this.Context.TransformSettings.ErrorBars);
        }

        /// <summary>
        /// Calibrators are the groups of the configured standard type and zero type.
        /// </summary>
        private IEnumerable<SampleGroupInfo> GetCalibratorGroups()
        {
            var parameterTypes = new[]
            {
                this.Context.TransformSettings.StandardType,
                this.Context.TransformSettings.ZeroType
            };

            return this.GetSampleGroupsByType(parameterTypes);
        }

        /// <summary>
        /// Sample types parsed from the PointsOnCurve CSV, with the standard and zero types
        /// removed.
        /// </summary>
        private IEnumerable<SampleGroupInfo> GetPointsOnCurveGroups()
        {
            var sampleTypes = CsvFormatter
                .ReadCsvToInts(this.Context.TransformSettings.PointsOnCurve)
                .Where(this.IsNotCalibratorType)
                .ToArray();

            return this.GetSampleGroupsByType(sampleTypes);
        }

        private IEnumerable<SampleGroupInfo> GetOtherSampleGroups()
        {
            // The plate index is mapped to a layout container index before the used non-calibrator
            // samples of that container are read.
            var containerIndex = this.Context.LayoutDetails.GetContainerIndexByPlateIndex(this.ZContainerIndex);
            var samples = this.Context.LayoutDetails
                .SampleGroups(containerIndex)
                .Where(this.IsUsedNonCalibrator)
                .ToList();

            return this.GetSampleGroupsByType(samples.Select(sample => sample.TypeId).ToArray());
        }

        /// <summary>
        /// Removes points in place: X at or below zero on a logarithmic X axis, and Y at or below
        /// zero on a logarithmic Y axis.
        /// </summary>
        private void RemoveNonPositivePoints(List<CurveFitDataPoint> points)
        {
            if (this.ChartAxisData.XAxisType == ChartAxisType.Logarithmic)
            {
                points.RemoveAll(point => point.X <= 0);
            }

            if (this.ChartAxisData.YAxisType == ChartAxisType.Logarithmic)
            {
                points.RemoveAll(point => point.Y <= 0);
            }
        }

        /// <summary>
        /// The container index of a point is always marked as specified.
        /// </summary>
        private ChartTypeDataSeriesPoint CreatePoint(double x, double y, string id, string label, int containerIndex)
        {
            return new ChartTypeDataSeriesPoint
            {
                X = x,
                Y = y,
                Id = id,
                Label = label,
                ContainerIndex = containerIndex,
                ContainerIndexSpecified = true
            };
        }

        /// <summary>
        /// Each Specified flag marks whether its value is set. With flagging on, the matrix index
        /// is always set, and the container index only when it is above 1. With flagging off, only
        /// AllowFlagging is set, to false. For example, allowFlagging true with containerIndex 3
        /// sets both indexes and leaves AllowFlagging unset.
        /// </summary>
        private ChartTypeDataSeries CreateSeries(
            ChartTypeDataSeriesPoint[] points,
            string colour,
            string name,
            Marker marker,
            bool isInputField = false,
            int matrixIndex = 1,
            int containerIndex = 1,
            bool hidden = true,
            bool allowFlagging = true)
        {
            var appearance = new ChartTypeDataSeriesAppearance
            {
                Marker = marker,
                MarkerSpecified = true,
                MarkerColour = colour
            };

            return new ChartTypeDataSeries
            {
                AllowFlagging = allowFlagging,
                AllowFlaggingSpecified = !allowFlagging,
                Name = name,
                Type = ChartTypeDataSeriesType.InputPoints,
                Hidden = hidden,
                HiddenSpecified = true,
                Appearance = appearance,
                Point = points,
                IsInputField = isInputField,
                ContainerIndex = containerIndex,
                ContainerIndexSpecified = allowFlagging && containerIndex > 1,
                MatrixIndex = matrixIndex,
                MatrixIndexSpecified = allowFlagging
            };
        }

        /// <summary>
        /// The report averages series always starts hidden. Each point's X is rounded to 7
        /// significant figures and Y to 7 decimal places, for example 0.123456789 becomes
        /// 0.1234568. Error bars use the group's unflagged values.
        /// </summary>
        private ReportChartSeries CreateAveragesSeries(IReadOnlyList<SampleGroupInfo> dataSeriesGroups, ErrorBarsType errorBars)
        {
            return new ReportChartSeries
            {
                Type = ReportChartSeriesType.XY,
                Hidden = true,
                HiddenSpecified = true,
                Name = AveragesChartSeriesName,
                Point = dataSeriesGroups.Select(
                    dataSeriesGroup =>
                    {
                        var point = new ReportChartSeriesPoint
                        {
                            X = DoubleFormattingTypes.SignificantFigures(dataSeriesGroup.Parameter, 7),
                            Y = Math.Round(dataSeriesGroup.Average, 7),
                        };

                        CurveFitHelper.AddPointErrorBars(
                            errorBars, 
                            point, 
                            dataSeriesGroup.Data.Where(data => !data.IsFlagged)
                                .Select(data => data.Value).ToArray());

                        return point;
                    }).ToArray(),
                Appearance = new ReportChartSeriesAppearance
                {
                    Marker = ReportChartSeriesAppearanceMarker.Square,
                    MarkerSpecified = true,
                    MarkerColour = StandardsCalibratorsColor
                }
            };
        }

        /// <summary>
        /// The X range spans the calibrator replicate parameters and the non-NaN CalcValues of the
        /// points-on-curve samples, merged by Union so that duplicates are dropped. It is (0, 0)
        /// when there are no calibrator points.
        /// </summary>
        protected override SegmentRange CreateValueRange()
        {
            var curvePoints = this.GetCurveFitPoints(MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points).ToArray();

            if (curvePoints.Any())
            {
                var isLogarithmic = this.ChartAxisData.XAxisType == ChartAxisType.Logarithmic;
                var groupData = this.GetPointsOnCurveGroups()
                    .SelectMany(group => group.Data.Select(sampleData => sampleData.CalcValue))
                    .Where(value => !double.IsNaN(value))
                    .ToArray();

                // Enumerable.Min and Max throw on an empty sequence, which happens if the
                // logarithmic filter removes every value.
                var chartMinimum = GetAxisLimit(Enumerable.Min);
                var chartMaximum = GetAxisLimit(Enumerable.Max);

                return new SegmentRange(chartMinimum, chartMaximum);

                // The local function captures curvePoints, groupData and isLogarithmic. Each call
                // enumerates the merged values again.
                double GetAxisLimit(Func<IEnumerable<double>, double> aggregate)
                {
                    var allValues = curvePoints.Select(point => point.X).Union(groupData);

                    if (isLogarithmic)
                    {
                        allValues = allValues.Where(curveValue => curveValue > 0);
                    }

                    return aggregate(allValues);
                }
            }

            return new SegmentRange(0, 0);
        }

        /// <summary>
        /// Position of a replicate in the output matrix of its container, read through
        /// Context.Containers.
        /// </summary>
        private IPosition GetOutputPosition(SampleReplicateInfo replicate)
        {
            return ((IMatrix)this.Context.Containers[replicate.ZContainerIndex][this.Context.TransformMatrixData.OutputMatrix.ZIndex])[replicate.ZPositionIndex];
        }

        /// <summary>
        /// Pairs the replicate's value with the double held at index 0 of its output position.
        /// Callers pass only replicates whose first output position was checked.
        /// </summary>
        private ReplicateValue CreateReplicateValue(SampleReplicateInfo replicate)
        {
            var position = ((IMatrix)this.Context.ProcessorData.Containers[replicate.ZContainerIndex][this.Context.TransformMatrixData.OutputMatrix.ZIndex])[replicate.ZPositionIndex];

            return new ReplicateValue(
                replicate.ZPositionIndex,
                replicate.ZContainerIndex,
                replicate.Value,
                PointHelpers.GetValue<double>(position[0]));
        }

        /// <summary>
        /// On a linear X axis every group can be plotted; on a logarithmic one, only groups with a
        /// positive parameter.
        /// </summary>
        private bool IsPlottable(SampleGroupInfo group)
        {
            return group.Parameter > 0 || this.ChartAxisData.XAxisType != ChartAxisType.Logarithmic;
        }

        /// <summary>
        /// Fewer than two unflagged replicates, or an empty or flagged group, counts as too few to
        /// average.
        /// </summary>
        internal static bool HasTooFewReplicates(SampleGroupInfo group)
        {
            return group.EmptyOrFlagged || group.Data.Count(data => !data.IsFlagged) < 2;
        }

        private bool IsNotCalibratorType(int sampleType)
        {
            return sampleType != this.Context.TransformSettings.StandardType
                && sampleType != this.Context.TransformSettings.ZeroType;
        }

        /// <summary>
        /// A sample counts only if it is marked as used and its type is neither the standard type
        /// nor the zero type.
        /// </summary>
        private bool IsUsedNonCalibrator(SampleInfo sample)
        {
            return sample.TypeId != this.Context.TransformSettings.StandardType
                && sample.TypeId != this.Context.TransformSettings.ZeroType
                && sample.IsUsed;
        }
    }
}
