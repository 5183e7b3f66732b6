using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    internal class FitEvaluationTableContent : CurveFitChartBase<GeneralCurveFitSettings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FitEvaluationTableContent" /> class.
        /// </summary>
        public FitEvaluationTableContent(TransformReportGenerator<GeneralCurveFitSettings> context, ChartAxisTypeSettings chartAxisSettings)
            : base(context, 0, chartAxisSettings)
        {
        }

        #region CurveFitChartBase implementation

        /// <summary>
        /// Gets the report identifier.
        /// </summary>
        /// <value>
        /// The report identifier.
        /// </value>
        protected override string FitTableId => "fitEvaluationTable";

        /// <summary>
        /// Gets the type of the chart.
        /// </summary>
        /// <value>
        /// The type of the chart.
        /// </value>
        protected override CustomizableChartType ChartType => CustomizableChartType.GeneralCurveFit;

        /// <summary>
        /// Gets the input transforms.
        /// </summary>
        /// <returns></returns>
        protected override IReadOnlyList<ITransformData> LoadTransformData()
        {
            // At most one transform is used: the first in the session data, wrapped as a list.
            return Context.TransformSessionData.FirstOrDefault().AsArray();
        }

        /// <summary>
        /// Gets the analysis Control.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="controlId">The control identifier.</param>
        /// <returns></returns>
        public override AnalysisControl CreateAnalysisControl(ICalculationLoggerBase logger, string controlId)
        {
            //required input
            var inputTransforms = LoadTransformData();
            var curveFitData = inputTransforms?.FirstOrDefault()?.TransformCurveFit;
            // A missing fit or a failed fit yields no control: a null curveFitData makes the
            // expression null, and "?? true" turns that into an early return.
            if (!curveFitData?.FittedResult.IsSuccess ?? true)
                return null;

            //write log
            var log = logger.Write("Analysis control " + controlId + " generation", CalculationLogLevel.Summary);

            var seriesList = new CloneableList<ChartTypeDataSeries>
                             {
                                CreateFitSeriesInfo().BuildTypedSeries(curveFitData, null, null),
                                GetCalibratorsChartSeries()
                             };
            seriesList.AddRange(GetSeries());
            // The first series whose Type differs from the enum default is forced visible. Only
            // the fit, calibrator and sample-type series are in the list at this point, so the
            // series from GetDataSeries, added after, are never picked.
            var chartSeriesDctr = seriesList.FirstOrDefault(x => x.Type != default(ChartTypeDataSeriesType));
            if (chartSeriesDctr != null)
                chartSeriesDctr.Hidden = false;

            // Added after the visibility step on purpose, so that these series keep their own
            // Hidden setting.
            seriesList.AddRange(GetDataSeries());

            var chart = CreateChartType(controlId, Position.Right, seriesList);
            chart.Description = GetReportContents(log)?.ToArray();


            log.Write("Analysis control " + controlId + " generated", CalculationLogLevel.Summary);

            return new AnalysisControl
            {
                Chart = chart
            };
        }

        /// <summary>
        /// Gets the report contents.
        /// </summary>
        /// <param name="logger">The calculation data.</param>
        /// <param name="transform">The transform.</param>
        /// <returns></returns>
        public override IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase logger, TransformContentItem transform)
        {

            //required input
            if (!LoadTransformData()?.FirstOrDefault()?.TransformCurveFit?.FittedResult.IsSuccess ?? true)
                yield break;

            //fill content
            var content = CreateChartContent(transform.Id);
            content.ChartCustomization = GetChartCustomization();

            // The evaluation points are copied into a list for the report content.
            content.EvaluationPoints = EvaluationPoints.ToList();

            //fill series
            content.Series.Add(CreateFitSeriesInfo().BuildSeries(LoadTransformData().FirstOrDefault().TransformCurveFit, null, null));

            content.Series.AddRange(GetReportChartSeries());

            // One blank row is left after the chart in the report.
            content.RowSpaceAfter = 1;
            yield return content;
        }

        /// <summary>
        /// Gets the x value range of the chart.
        /// </summary>
        /// <returns></returns>
        protected override SegmentRange CreateValueRange()
        {
            var curveFitData = LoadTransformData().First().TransformCurveFit.InputData;

            var xValuesList = curveFitData.Select(x => x.X).ToList();
            // The range also takes in the replicate points of the sample types listed in
            // PointsOnCurve, so those markers stay inside the axis together with the calibrators.
            xValuesList.AddRange(BuildSampleGroups(GetPointsOnCurveSampleInfos())
                .SelectMany(group => group.ChartSampleGroups.SelectMany(x => x.GetChartTypeSeriesPoints()))
                .Select(point => point.X));
            // With no calibrator or on-curve sample points the range falls back to 0..0. For
            // example, X values {-1, 0.5, 20} give 0.5..20 on a log axis and -1..20 on a linear
            // one.
            if (xValuesList.Any())
            {
                // On a logarithmic x axis non-positive values are removed to avoid a log error when series are created
                var isLogScale = ChartAxisData.XAxisType == ChartAxisType.Logarithmic;

                var xMin = GetBoundary(Enumerable.Min);
                var xMax = GetBoundary(Enumerable.Max);

                return new SegmentRange(xMin, xMax);

                double GetBoundary(Func<IEnumerable<double>, double> aggregate)
                {
                    // On a logarithmic axis the list is narrowed to positive values before both
                    // the minimum and the maximum are taken, so zero and negative X values never
                    // set a boundary. If every value is non-positive the list ends up empty and
                    // Enumerable.Min or Max throws on it.
                    if (isLogScale)
                        xValuesList = xValuesList.Where(x => x > 0d).ToList();
                    return aggregate(xValuesList);
                }
            }

            return new SegmentRange(0d, 0d);
        }

        #endregion

        /// <summary>
        /// Gets the report series.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ReportChartSeries> GetReportChartSeries()
        {
            // The calibrator series comes first, followed by one marker series per on-curve sample
            // type that has points.
            yield return CreateFitPointSeries("Calibrators", LoadTransformData().FirstOrDefault().TransformCurveFit.InputData);

            foreach (var serie in GetSampleMarkerSeries())
                yield return serie;
        }

        private ChartTypeDataSeries GetCalibratorsChartSeries()
        {
            // Calibrators are always shown, in red.
            return GetChartDataSerie("Calibrators", "Red",
                LoadTransformData().FirstOrDefault().TransformCurveFit.InputData, false);
        }

        /// <summary>
        /// Gets the chart series.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ChartTypeDataSeries> GetSeries()
        {
            var colorList = GetSampleTypeLabels();
            var pointsOnCurve = GetPointsOnCurve();
            foreach (var s in BuildSampleGroups(GetSampleGroups()))
            {
                var points = s.ChartSampleGroups.SelectMany(x => x.GetChartTypeSeriesPoints()).ToArray();
                if (points.Any())
                {
                    // Throws if the type has no entry in the label map. Item1 is the series name
                    // and Item2 its colour.
                    var name = colorList[s.SampleType];
                    var chartSerie = GetChartDataSerie(name.Item1, name.Item2, points,
                            !pointsOnCurve.Contains(s.SampleType));
                    yield return chartSerie;
                }

            }
        }

        /// <summary>
        /// Gets the report series of the samples shown on the curve.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ReportChartSeries> GetSampleMarkerSeries()
        {
            var colorList = GetSampleTypeLabels();
            foreach (var s in BuildSampleGroups(GetPointsOnCurveSampleInfos()))
            {
                var points = s.ChartSampleGroups.SelectMany(x => x.GetReportChartSeriesPoints()).ToArray();
                // Sample types with no usable report points give no series.
                if (points.Any())
                {
                    var name = colorList[s.SampleType];
                    yield return CreateMarkerSeries(name.Item1, name.Item2, points);
                }
            }
        }

        /// <summary>
        /// Groups the samples by sample type.
        /// </summary>
        /// <param name="sampleInfos">The sample infos.</param>
        /// <returns></returns>
        private IReadOnlyList<SampleGroup> BuildSampleGroups(IEnumerable<SampleGroupInfo> sampleInfos)
        {
            var series = new List<SampleGroup>();
            foreach (var s in sampleInfos)
            {
                var name = GetSampleName(s.Sample);
                // Groups are keyed by sample TypeId and kept in order of first appearance, so each
                // type gives one series, however many samples it has.
                var group = series.FirstOrDefault(x => x.SampleType == s.Sample.TypeId);
                if (group == null)
                {
                    group = new SampleGroup(s.Sample.TypeId);
                    series.Add(group);
                }

                // With SamplesAverage, a replicate group is added only when at least one unflagged
                // position has points and the first of those has an unflagged value. Once that
                // holds, only the unflagged replicates of s.Data are passed on. In the other
                // mode, each replicate is kept only if the replicate, its position and the
                // position's first value are all unflagged.
                if (Context.TransformSettings.CalculateFrom == CurveFitCalculateFrom.Average)
                {
                    var pos = s.Data
                        .Select(x => Context.ProcessorData.Containers[x.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][x.ZPositionIndex])
                        .Where(x => x.HasPoints && !x.IsFlagged)
                        .ToList();
                    var data = s.Data.Where(x => !x.IsFlagged).ToList();
                    if (pos.Any() && pos.First()[0].HasValue && !pos.First()[0].IsFlagged && data.Any())
                    {
                        // PredictInput picks the axis. With Concentration, the sample value is X and the
                        // output matrix value is Y. Otherwise the two are swapped, so the points
                        // sit against the curve in the same orientation as the fit.
                        var avgPoints = Context.TransformSettings.PredictInput == GeneralCurveFitSettingsPredictInput.Concentration
                            ? data.Select(x => new ReplicateValue(x.ZPositionIndex, x.ZContainerIndex, x.Value,
                                PointHelpers.GetValue<double>(Context.Containers[x.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][x.ZPositionIndex][0])))
                            : data.Select(x => new ReplicateValue(x.ZPositionIndex, x.ZContainerIndex,
                                PointHelpers.GetValue<double>(Context.Containers[x.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][x.ZPositionIndex][0]), x.Value));
                        group.ChartSampleGroups.Add(new ReplicateSeriesGenerator(Context.ProcessorData, Context.TransformMatrixData, avgPoints, name));
                    }

                }
                else
                {
                    var chartSampleReplicates = new List<ReplicateValue>();

                    foreach (var inFo in s.Data)
                    {
                        IPosition pos1 = Context.ProcessorData.Containers[inFo.ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex][inFo.ZPositionIndex];
                        if (pos1.HasPoints && !pos1.IsFlagged && pos1[0].HasValue && !pos1[0].IsFlagged && !inFo.IsFlagged)
                            chartSampleReplicates.Add(Context.TransformSettings.PredictInput == GeneralCurveFitSettingsPredictInput.Concentration
                                                          ? new ReplicateValue(inFo.ZPositionIndex, inFo.ZContainerIndex, inFo.Value,
                                                              PointHelpers.GetValue<double>(pos1[0]))
                                                          : new ReplicateValue(inFo.ZPositionIndex, inFo.ZContainerIndex,
                                                              PointHelpers.GetValue<double>(pos1[0]), inFo.Value));
                    }
                    group.ChartSampleGroups.Add(new ReplicateSeriesGenerator(Context.ProcessorData, Context.TransformMatrixData, chartSampleReplicates, name));
                }
            }
            return series;
        }

        /// <summary>
        /// Gets the chart data serie.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="color">The color.</param>
        /// <param name="point">The point.</param>
        /// <param name="hide"></param>
        /// <returns></returns>
        private ChartTypeDataSeries GetChartDataSerie(string name, string color, ChartTypeDataSeriesPoint[] point, bool hide)
        {
            return new ChartTypeDataSeries
            {
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Name = name,
                Type = ChartTypeDataSeriesType.InputPoints,
                Hidden = hide,
                HiddenSpecified = true,
                Point = point,
                Appearance = new ChartTypeDataSeriesAppearance
                {
                    Marker = Marker.Circle,
                    MarkerSpecified = true,
                    MarkerColour = color
                }
            };
        }

        private ChartTypeDataSeries GetChartDataSerie(string name, string color, IReadOnlyList<CurveFitData.CurveFitDataPoint> point, bool hide)
        {

            var dataSrie = new ChartTypeDataSeries
            {
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Name = name,
                Type = ChartTypeDataSeriesType.InputPoints,
                Hidden = hide,
                HiddenSpecified = true

            };
            // Coordinates are rounded to 7 decimals. For example, 1.234567891 becomes 1.2345679.
            dataSrie.Point = point.Select(cfdp => new ChartTypeDataSeriesPoint { X = Math.Round(cfdp.X, 7), Y = Math.Round(cfdp.Y, 7) }).ToArray();
            dataSrie.Appearance = new ChartTypeDataSeriesAppearance
            {
                Marker = Marker.Circle,
                MarkerSpecified = true,
                MarkerColour = color
            };
            return dataSrie;
        }

        /// <summary>
        /// Gets the samples whose types are shown on the curve.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<SampleGroupInfo> GetPointsOnCurveSampleInfos()
        {
            return GetSampleGroupsByType(GetPointsOnCurve());
        }

        /// <summary>
        /// Gets the sample types shown on the curve.
        /// </summary>
        /// <returns></returns>
        private int[] GetPointsOnCurve()
        {
            // PointsOnCurve is a CSV list of sample type ids.
            return CsvFormatter.ReadCsvToInts(Context.TransformSettings.PointsOnCurve, null);
        }
    }
}
