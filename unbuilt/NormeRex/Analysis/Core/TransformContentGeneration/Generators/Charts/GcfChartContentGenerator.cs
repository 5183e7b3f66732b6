/*
 * Builds the analysis-control chart and the report chart for a general curve fit from the first
 * transform session's fitted result. Both entry points stop early when the fit did not succeed.
 * Otherwise they stack a fit-line series from the base class's fit line factory, a calibrator
 * series built from the fit's input data, and one scatter series per sample type. The sample
 * series come from GenerateChartSampleSeries, which groups sample versions by type id and pairs
 * each usable version's value with the value of the matching output-matrix point. The
 * PointsOnCurve setting decides which sample types reach the report and the X bounds, and which
 * are shown rather than hidden in the analysis chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using static NormeRex.CurveFits.Data.CurveFitData;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.TransformDataCaching;
using NormeRex.PlugIns.SampleData;
using AnalysisControl = NormeRex.Data.Xml.AnalysisControl;
using ChartCustomization = NormeRex.Data.Xml.ChartCustomization;
using ChartType = NormeRex.Data.Xml.ChartType;
using ChartTypeDataSeries = NormeRex.Data.Xml.ChartTypeDataSeries;
using ChartTypeDataSeriesAppearance = NormeRex.Data.Xml.ChartTypeDataSeriesAppearance;
using ChartTypeDataSeriesPoint = NormeRex.Data.Xml.ChartTypeDataSeriesPoint;
using ChartTypeDataSeriesType = NormeRex.Data.Xml.ChartTypeDataSeriesType;
using CustomizableChartType = NormeRex.Data.CustomizableChartType;
using GeneralCurveFitSettings = NormeRex.Data.Xml.GeneralCurveFitSettings;
using Marker = NormeRex.Data.Xml.Marker;
using ReportChartSeries = NormeRex.Data.Xml.ReportChartSeries;
using ReportChartSeriesPoint = NormeRex.Data.Xml.ReportChartSeriesPoint;
using CurveFitCalculateFrom = NormeRex.Data.Xml.CurveFitCalculateFrom;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
    internal class GcfChartContentGenerator : CurveChartContentGenerator<GeneralCurveFitSettings>
    {
        protected override string DefaultFitEvaluationTableName => "fitEvaluationTable";

        protected override CustomizableChartType ChartType => CustomizableChartType.EvaluationResultChart;

        /// <summary>
        /// The tangent position passed to the base is fixed at Auto for this chart.
        /// </summary>
        public GcfChartContentGenerator(TransformReportGeneratorContext<GeneralCurveFitSettings> context, ChartAxisData chartAxisData)
            : base(context, CurveFitTangentPosition.Auto, chartAxisData)
        {
        }

        /// <summary>
        /// Only the first session entry is wrapped, in a one-element array; when the session data
        /// is empty the array holds a single null rather than being empty, so a caller's
        /// FirstOrDefault also yields null.
        /// </summary>
        protected override IReadOnlyList<ITransformData> GetTransformData() => new[] { Context.TransformSessionData.FirstOrDefault() }.AsArray();

        public override AnalysisControl Generate(ICalculationLoggerBase logger, string id)
        {
            var transformCurveFit = GetTransformData()?.FirstOrDefault()?.TransformCurveFit;

            // The null-coalescing to false treats missing transform data or a missing curve fit
            // the same as a failed fit, so no control is returned in any of those cases.
            if (!(transformCurveFit?.FittedResult.IsSuccess ?? false))
                return null;
            
            // subTime is the nested logger handle that later feeds the chart description and logs
            // the completion message.
            var subTime = logger.Write($"Analysis control {id} generation", CalculationLogLevel.Debug);

            var analysisChartData = new CloneableList<ChartTypeDataSeries>
            {
                GetFitLineFactory().CreateAnalysisChartSeries(transformCurveFit, null, null),
                CreateAnalysisChartConcentrationSeries()
            };
            analysisChartData.AddRange(CreateAnalysisChartSampleSeries());
            // The first series whose type is not evaluationresult is forced visible; evaluation
            // series are appended only after this search, so they can never be the one chosen.
            var firstVisibleSeries = analysisChartData.FirstOrDefault(x => x.Type != ChartTypeDataSeriesType.evaluationresult);
            if (firstVisibleSeries != null) firstVisibleSeries.Hidden = false;
            analysisChartData.AddRange(CreateAnalysisChartEvaluationSeries());

            // The chart is placed at the top position, and its description is attached afterwards
            // from the same sub-logger.
            var chart = GenerateAnalysisChart(id, Position.Top, analysisChartData);
            chart.Description = CreateAnalysisChartDescription(subTime)?.ToArray();
            subTime.Write($"Analysis control {id} generated", CalculationLogLevel.Debug);

            return new AnalysisControl { Chart = chart };
        }

        public override IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, Data.Xml.TransformContentItem contentItem)
        {
            // When the fit failed nothing is yielded, so the caller receives an empty sequence
            // instead of a null.
            if (!GetTransformData().FirstOrDefault().TransformCurveFit.FittedResult.IsSuccess)
                yield break;

            var chart = GenerateReportChart(contentItem.Id);
            chart.ChartCustomization = ResolveChartCustomization();
            // ToList copies the evaluation points into a new list owned by this chart.
            chart.EvaluationPoints = EvaluationPoints.ToList();
            // The fit line goes in first, followed by the calibrators and then the points-on-curve
            // sample series.
            chart.Series.Add(GetFitLineFactory().CreateReportSeries(GetTransformData().FirstOrDefault().TransformCurveFit, null, null));
            chart.Series.AddRange(CreateReportChartSampleSeries());
            
            chart.RowSpaceAfter = 1;
            yield return chart;
        }

        protected override Bounds GetXAxisBounds()
        {
            // The X range covers the calibrator inputs and only the points-on-curve sample points,
            // so sample types outside that list never widen the axis.
            var xValues = GetTransformData().First().TransformCurveFit.InputData.Select(x => x.X).ToList();
            xValues.AddRange(
                GenerateChartSampleSeries(GetPointsOnCurveSampleData())
                .SelectMany(series => series.ChartSampleGroups.SelectMany(group => group.GetAsAnalysisChartPoints())).Select(x => x.X));

            if (xValues.Any())
            {
                var isLog = ChartAxisData.XAxisType == Data.Xml.ChartAxisType.Log;

                // On a log axis, non-positive X values are dropped before the extreme is taken.
                // Because the filter reassigns xValues, the second call filters an already
                // filtered list. For example, X values {0, 2, 50} on a log axis give bounds (2,
                // 50).
                double GetExtreme(Func<IEnumerable<double>, double> extremeFunc)
                {
                    if (isLog)
                        xValues = xValues.Where(x => x > 0).ToList();

                    return extremeFunc.Invoke(xValues);
                }

                var xMin = GetExtreme(Enumerable.Min);
                var xMax = GetExtreme(Enumerable.Max);

                return new Bounds(xMin, xMax);
            }

            // With no X values at all, a zero-width (0, 0) range is returned.
            return new Bounds(0, 0);
        }

        private IEnumerable<ReportChartSeries> CreateReportChartSampleSeries()
        {
            // Calibrators come straight from the fit's input data and always lead; the sample
            // series follow in the order their types first appear.
            yield return BuildReportChartSampleSeries("Calibrators", GetTransformData().FirstOrDefault().TransformCurveFit.InputData);
            foreach (var serie in GenerateChartSampleSeries()) yield return serie;
        }

        private ChartTypeDataSeries CreateAnalysisChartConcentrationSeries()
        {
            // The calibrator series is drawn in red and is visible, because isHidden keeps its
            // default of false.
            return GenerateAnalysisChartSampleSeries("Calibrators", "Red", GetTransformData().FirstOrDefault().TransformCurveFit.InputData);
        }
        private IEnumerable<ChartTypeDataSeries> CreateAnalysisChartSampleSeries()
        {
            // Unlike the report, the analysis chart plots every sample type that GetSampleData
            // returns, hiding those whose type id is missing from the PointsOnCurve list.
            var sampleTypesAndColors = GetSampleTypesColorScheme();
            var pointsOnCurve = GetPointsOnCurve();

            foreach (var series in GenerateChartSampleSeries(GetSampleData()))
            {
                var points = series.ChartSampleGroups.SelectMany(x => x.GetAsAnalysisChartPoints()).ToArray();

                // A series with no points is skipped entirely, for example a one-point sample type
                // whose positions were all flagged.
                if (points.Any())
                {
                    // The scheme is keyed by sample type id; Item1 is used as the series name and
                    // Item2 as the marker colour.
                    var sampleTypeAndColor = sampleTypesAndColors[series.SampleType];

                    yield return
                        GenerateAnalysisChartSampleSeries(sampleTypeAndColor.Item1, sampleTypeAndColor.Item2, points, !pointsOnCurve.Contains(series.SampleType));
                }
            }
        }
        private IEnumerable<ReportChartSeries> GenerateChartSampleSeries()
        {
            var sampleTypesAndColors = GetSampleTypesColorScheme();

            // This is the report-side counterpart, limited to points-on-curve sample types, and it
            // always yields visible series.
            foreach (var series in GenerateChartSampleSeries(GetPointsOnCurveSampleData()))
            {
                var points = series.ChartSampleGroups.SelectMany(x => x.GetAsReportChartPoints()).ToArray();

                if (points.Any())
                {
                    var sampleTypeAndColor = sampleTypesAndColors[series.SampleType];

                    yield return BuildReportChartSeries(sampleTypeAndColor.Item1, sampleTypeAndColor.Item2, points);
                }
            }
        }

        /// <summary>
        /// Sample versions are grouped into one ChartSeries per sample type id, in the order the
        /// types first appear; each sample adds at most one group to its type's series.
        /// </summary>
        private IReadOnlyList<ChartSeries> GenerateChartSampleSeries(IEnumerable<SampleGroupInfo> sampleData)
        {
            var result = new List<ChartSeries>();

            foreach (var sample in sampleData)
            {
                var sampleName = GetSampleName(sample.Sample);
                // The linear lookup keeps each type id to a single series in the result.
                var series = result.FirstOrDefault(x => x.SampleType == sample.Sample.TypeId);
                
                if (series == null)
                {
                    series = new ChartSeries(sample.Sample.TypeId);
                    result.Add(series);
                }

                if (Context.TransformSettings.CalculateFrom == CurveFitCalculateFrom.OnePoint)
                {
                    // Each version's position is found by its container index, the output matrix's
                    // Z index and its own position index. Only positions that have points and are
                    // not flagged are kept.
                    var singleDilutionPositions = sample.Data.Select(x => Context.ProcessorData.Containers[x.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][x.ZPositionIndex]).Where(x => x.HasPoints && !x.IsFlagged).ToList();
                    var sampleVersions = sample.Data.Where(x => !x.IsFlagged).ToList();

                    // Only the first surviving position's first point is checked. If that point
                    // has no value or is flagged, or every version is flagged, no group is added
                    // for this sample.
                    if (singleDilutionPositions.Any() && singleDilutionPositions.First()[0].HasValue && !singleDilutionPositions.First()[0].IsFlagged && sampleVersions.Any())
                    {
                        // For Response, the version's value goes on X and the point value on Y;
                        // otherwise the axes swap. For example, a version value of 10 and a point
                        // value of 0.8 give (10, 0.8) for Response and (0.8, 10) otherwise.
                        var inverse = Context.TransformSettings.PredictInput == GeneralCurveFitSettingsPredictInput.Response;

                        // The replicates here include only the unflagged sample versions, so the
                        // averaging group receives just those versions of the sample.
                        var replicates = inverse
                            ? sampleVersions.Select(x => new ChartSampleReplicate(x.ZPositionIndex, x.ZContainerIndex, x.Value, Context.Containers[x.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][x.ZPositionIndex][0].GetValue()))
                            : sampleVersions.Select(x => new ChartSampleReplicate(x.ZPositionIndex, x.ZContainerIndex, Context.Containers[x.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][x.ZPositionIndex][0].GetValue(), x.Value));

                        // All of the sample's replicates collapse into one averaged group under
                        // the sample's name.
                        series.ChartSampleGroups.Add(new ChartAverageSampleGroup(Context.ProcessorData, Context.TransformMatrixData, replicates, sampleName));
                    }
                }
                else
                {
                    // Here each version is checked on its own, so one unusable replicate does not
                    // drop the rest of the sample.
                    var replicates = new List<ChartSampleReplicate>();
                    foreach (var sampleVersion in sample.Data)
                    {
                        var sampleCorrespondingPosition = Context.ProcessorData.Containers[sampleVersion.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][sampleVersion.ZPositionIndex];

                        // A version qualifies only when its position has points and is unflagged,
                        // that position's first point has a value and is unflagged, and the
                        // version itself is unflagged.
                        if (sampleCorrespondingPosition.HasPoints 
                            && !sampleCorrespondingPosition.IsFlagged 
                            && sampleCorrespondingPosition[0].HasValue 
                            && !sampleCorrespondingPosition[0].IsFlagged
                            && !sampleVersion.IsFlagged)
                        {
                            var replicate =
                                Context.TransformSettings.PredictInput == GeneralCurveFitSettingsPredictInput.Response
                                    ? new ChartSampleReplicate(sampleVersion.ZPositionIndex,
                                        sampleVersion.ZContainerIndex, sampleVersion.Value, sampleCorrespondingPosition[0].GetValue())
                                    : new ChartSampleReplicate(sampleVersion.ZPositionIndex,
                                        sampleVersion.ZContainerIndex, sampleCorrespondingPosition[0].GetValue(), sampleVersion.Value);

                            replicates.Add(replicate);
                        }
                    }
                    // The group is added even when no replicate qualified; callers later skip
                    // series whose groups produce no points.
                    series.ChartSampleGroups.Add(new ChartReplicateSampleGroup(Context.ProcessorData, Context.TransformMatrixData, replicates, sampleName));
                }

            }

            return result;
        }

        /// <summary>
        /// This overload takes points that are already built. Flagging is turned off, and the
        /// Specified flags are set so the flagging and hidden values are marked as set; the series
        /// is a scatter with circle markers.
        /// </summary>
        private ChartTypeDataSeries GenerateAnalysisChartSampleSeries(string sampleName, string sampleColour, ChartTypeDataSeriesPoint[] points, bool isHidden = false)
        {
            return new ChartTypeDataSeries
            {
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Name = sampleName,
                Type = ChartTypeDataSeriesType.scatter,
                Hidden = isHidden,
                HiddenSpecified = true,
                Point = points,
                Appearance = new ChartTypeDataSeriesAppearance
                {
                    Marker = Marker.circle,
                    MarkerSpecified = true,
                    MarkerColour = sampleColour
                }
            };
        }
        private ChartTypeDataSeries GenerateAnalysisChartSampleSeries(string sampleName, string sampleColour, IReadOnlyList<CurveFitDataPoint> samplePoints, bool isHidden = false)
        {
            return new ChartTypeDataSeries
            {
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Name = sampleName,
                Type = ChartTypeDataSeriesType.scatter,
                Hidden = isHidden,
                HiddenSpecified = true,
                Point = samplePoints.Select(point => new ChartTypeDataSeriesPoint { X = Math.Round(point.X, 7), Y = Math.Round(point.Y, 7) }).ToArray(),
                Appearance = new ChartTypeDataSeriesAppearance
                {
                    Marker = Marker.circle,
                    MarkerSpecified = true,
                    MarkerColour = sampleColour
                }
            };
        }

        /// <summary>
        /// Restricts the sample data to the type ids in the PointsOnCurve setting by passing them
        /// to GetSampleData.
        /// </summary>
        private IEnumerable<SampleGroupInfo> GetPointsOnCurveSampleData() => GetSampleData(GetPointsOnCurve());
        /// <summary>
        /// PointsOnCurve holds comma-separated text that is parsed into integer sample type ids,
        /// which the sample series compare with SampleType.
        /// </summary>
        private int[] GetPointsOnCurve() => Context.TransformSettings.PointsOnCurve.ReadCsvToInts();
    }
}
