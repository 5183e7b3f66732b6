/*
 * Fits one curve per sample group of a configured type, using the dilutions from the settings as X
 * and the group's measured values as Y. It then solves each fit for the X at which the curve
 * reaches the titer value, and writes that X to every position of the group. Perform validates the
 * input and the settings, then CalculateOutputMatrix walks the groups. For each group,
 * CalculateCurveFit adds a coefficient row to a shared SampleContent table, and two chart builders
 * add series to the report chart and to the analysis-control series. Settings must be read and
 * _fitMethodStr set before any fit is created. The report items and CreateAnalysisControl read the
 * state those steps leave behind, so they are only meaningful after Perform has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Data.CurveFitData;
using NormeRex.CurveFits.Fits;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using Transform = NormeRex.Data.Xml.MatrixTransformAnalysisTransformsTransform;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    /// <summary>
    /// Holds per-run state in fields: the latest fit, the colour cursor, the chart X range and the
    /// table header flags. An instance is therefore filled by one Perform call and then read by the
    /// report and analysis-control builders.
    /// </summary>
    public class DilutionsCurve : TransformBase
    {
        /// <summary>
        /// Only a SampleTable report item with this exact name receives the dilutions table.
        /// </summary>
        private const string DilutionsTableName = "DilutionsTable";
        private const string DilutionsTableResultConumnName = "Result";
        private const string IncludeCoefficientsTableOption = "IncludeCoefficients";
        private const string IncludeR2TableOption = "IncludeR2";
        private const string IncludeResultTableOption = "IncludeResult";
        private const string TiterName = "Titer";

        /// <summary>
        /// One colour per selected group, indexed by _colorIndex.
        /// </summary>
        private List<string> _uniqueColors;
        /// <summary>
        /// Advanced only in AddAnalysisControlSeries, so the fit line and scatter series of one
        /// group share a colour.
        /// </summary>
        private int _colorIndex;
        private string _fitMethodStr;
        private string _dilutions;
        private int _dilutionType;
        private FitMethod _fitMethod;
        /// <summary>
        /// Y value that every fit is solved for; it also draws the horizontal titer lines.
        /// </summary>
        private double _titterToCalculate;
        private readonly ChartContent _chartContent = new ChartContent();
        /// <summary>
        /// Overwritten for each group; the chart builders read it right after the fit that set it.
        /// </summary>
        private CurveFitBase _fitBase;
        private ChartAxisType _xAxisType;
        private ChartAxisType _yAxisType;
        private readonly List<ChartTypeDataSeries> _dataSeries = new List<ChartTypeDataSeries>();
        private CurveFitWeightMethod _weightMethod;
        private SampleContent _sampleContent;
        /// <summary>
        /// Number of decimal places used when writing fit-line and titer-line points to the report
        /// chart.
        /// </summary>
        private readonly int _decimal = 12;
        /// <summary>
        /// Set once the coefficient and R² headers exist, so only the first successful fit defines
        /// them.
        /// </summary>
        private bool _sampleContentFitHeaderSpecified;
        private bool _sampleContentResultHeaderSpecified;
        /// <summary>
        /// Widest X range across all plotted groups; both ends stay null until a group is plotted.
        /// </summary>
        private double? _chartXMax;
        private double? _chartXMin;

        public DilutionsCurve(Transform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        /// <summary>
        /// Returns either no matrices, one empty clone, or one result matrix built from the first
        /// input matrix only.
        /// </summary>
        public override IEnumerable<IMatrix<double>> Perform(IEnumerable<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            Logger.WriteCalculationLog(string.Format("Evaluating {0} transform.", nameof(DilutionsCurve)), Logger.AnalysisLoggerLevel.Summary);
            customFlagLabels = new Dictionary<string, string>();
            // Assigned first so the out parameter has a value on the early returns; it is replaced
            // once the table and chart are filled.
            reportContent = GetReportContent();

            List<int> flaggedPositionsNums;
            List<IMatrix<double>> inputMatrixList = inputMatrices.ToList();

            if (!ValidateMatrixCountAndType(inputMatrixList))
            {
                return Enumerable.Empty<IMatrix<double>>();
            }

            if (!ValidateSettings())
            {
                // With unusable settings, the output keeps the input's shape but holds no values.
                return new List<IMatrix<double>>() { ((Matrix1D<double>)inputMatrixList[0]).CloneAsEmptyMatrix() };
            }

            // FitMethod.ItemPower4P becomes "Power4P" and ItemSigmoid4P becomes "Sigmoid4P"; this
            // string is the name CreateCurveFit passes to CurveFitFactory.
            _fitMethodStr = _fitMethod.ToString();
            if (_fitMethod == FitMethod.ItemPower4P || _fitMethod == FitMethod.ItemSigmoid4P)
            {
                _fitMethodStr = _fitMethodStr.Replace("Item", "");
            }

            var outputMatrices = new List<IMatrix<double>>();
            outputMatrices.Add(CalculateOutputMatrix((Matrix1D<double>)inputMatrixList[0], out flaggedPositionsNums));
            // Positions collected during the calculation become the custom flag labels.
            customFlagLabels = GetCustomFlagLabelDictionary(flaggedPositionsNums, inputMatrixList);

            // GetReportContentItems is a lazy iterator, so it reads _sampleContent and
            // _chartContent whenever the caller enumerates it.
            reportContent = GetReportContentItems();
            Logger.WriteCalculationLog(string.Format("Evaluation of {0} transform finished.", nameof(DilutionsCurve)), Logger.AnalysisLoggerLevel.Summary);
            return outputMatrices;
        }

        /// <summary>
        /// Starts a fresh table, fits each group, writes each solved X to all of that group's
        /// positions, and collects the positions of failed groups for flagging.
        /// </summary>
        private IMatrix<double> CalculateOutputMatrix(Matrix1D<double> matrix, out List<int> flaggedPositionsNums)
        {
            _sampleContent = new SampleContent("tempName");
            flaggedPositionsNums = new List<int>();
            // Positions of groups whose fit or solve fails are never written, so they stay empty
            // in the output.
            Matrix1D<double> outputMatrix = matrix.CloneAsEmptyMatrix();
            // Only groups whose TypeId equals the configured dilution type are evaluated.
            var groups = LayoutDetails.SampleGroups(ContainerIndex).Where(x => x.TypeId == _dilutionType).ToList();
            double[] dilutions = CsvFormatter.ReadCsvToDoubles(_dilutions);
            _uniqueColors = ColorHelper.UniqueColors(groups.Count);
            _colorIndex = 0;
            // The titer line is handed to the analysis-control series before any group's series.
            AnalysisControlHelper.DrawHorizontalLine(_dataSeries, _titterToCalculate, TiterName);

            foreach (SampleInfo sampleInfo in groups)
            {
                _sampleContent.SampleGroups.Add(sampleInfo);
                var indexPositions = LayoutDetails.Positions(ContainerIndex, sampleInfo).ToList();
                var dataPoints = new List<Point2D<double>>();
                var values = matrix.GetValuesByPositions(indexPositions).ToList();

                // Values pair with dilutions by index. If there are fewer dilutions than values,
                // the last dilution is reused: dilutions "1,2,4" with five values give X =
                // 1,2,4,4,4.
                for (int i = 0; i < values.Count; i++)
                {
                    double dilutionValue = dilutions.Length > i ? dilutions[i] : dilutions[dilutions.Length - 1];
                    dataPoints.Add(new Point2D<double>(dilutionValue, values[i]));
                }

                var dataPointsStr = string.Join(",", dataPoints.Select(p => "(" + p.X + ", " + p.Y + ")"));
                Logger.WriteCalculationLog(string.Format("Prepared calibration data: {0}.", dataPointsStr), Logger.AnalysisLoggerLevel.Detailed);

                // A failed fit flags the whole group and skips its chart series and result;
                // CalculateCurveFit has already added an empty table row for it.
                if (!CalculateCurveFit(dataPoints.ToArray()))
                {
                    WriteCalcErrorLogMatrixFlagged("Unable to calculate curve fit.");
                    flaggedPositionsNums.AddRange(indexPositions);
                    continue;
                }

                // Must run before AddAnalysisControlSeries, which advances the colour index this
                // call also uses.
                AddChartContentSeries(dataPoints, GetSampleName(sampleInfo));
                AddAnalysisControlSeries(dataPoints, GetSampleName(sampleInfo));
                // Inverse evaluation: the X at which the fitted curve reaches the titer Y.
                var result = _fitBase.CalculateX(_titterToCalculate);
                if (result.Success && !double.IsNaN(result.Result))
                {
                    Logger.WriteCalculationLog(string.Format("Result of {0}: {1}.", GetSampleName(sampleInfo), result.Result), Logger.AnalysisLoggerLevel.Detailed);
                    outputMatrix.SetValueByPositions(indexPositions, result.Result);
                    if (!_sampleContentResultHeaderSpecified)
                    {
                        _sampleContent.Headers.Add(new SampleContent.SampleContentHeader(IncludeResultTableOption, DilutionsTableResultConumnName));
                        _sampleContentResultHeaderSpecified = true;
                    }

                    // Appends to the row that CalculateCurveFit just added for this group.
                    if (_sampleContent.Rows.Count > 0)
                    {
                        _sampleContent.Rows.Last().Add(new SampleContent.SampleContentColumn(IncludeResultTableOption, result.Result));
                    }

                    continue;
                }

                // The Result column is created even when the solve fails, so
                // FillMissingContentData can pad this group's row with an empty cell.
                if (!_sampleContentResultHeaderSpecified)
                {
                    _sampleContent.Headers.Add(new SampleContent.SampleContentHeader(IncludeResultTableOption, DilutionsTableResultConumnName));
                    _sampleContentResultHeaderSpecified = true;
                }

                flaggedPositionsNums.AddRange(indexPositions);
                WriteToErrorAndCalculationLog(
                    string.Format("Evaluation of {0} failed. {1} is flagged.",
                            GetSampleName(sampleInfo),
                            GetSampleName(sampleInfo)));
            }

            // The range is only set once a group has been plotted, so the report-chart titer line
            // is skipped when every fit fails.
            if (_chartXMax != null && _chartXMin != null)
            {
                AddChartContentHorizontalLine();
            }

            if (_sampleContent != null)
            {
                FillMissingContentData();
            }

            IEnumerable<int> excludedPositions = GetExcludedPosition();

            // Excluded positions and the input matrix are passed to AddExcludedResults along with
            // the computed output.
            return outputMatrix.AddExcludedResults(matrix, GetExcludedResults(), excludedPositions);
        }

        /// <summary>
        /// Pads each row with empty-string cells until it matches the header count, taking each new
        /// cell's Id from the header at the same index. Example: with headers for two coefficients,
        /// R² and Result, a failed group's empty row gets four empty cells, and a fitted group
        /// whose solve failed gets one empty Result cell.
        /// </summary>
        private void FillMissingContentData()
        {
            int headersCount = _sampleContent.Headers.Count;
            foreach (var row in _sampleContent.Rows)
            {
                while (row.Count != headersCount)
                {
                    row.Add(new SampleContent.SampleContentColumn(_sampleContent.Headers[row.Count].Id, string.Empty));
                }
            }
        }

        /// <summary>
        /// Builds the fit for one group, applies any configured log transforms, and records
        /// coefficients and R² in the table. Returns whether the fit succeeded.
        /// </summary>
        private bool CalculateCurveFit(Point2D<double>[] input)
        {
            var input2 = input.Select(point => new CurveFitDataPoint(point.X, point.Y));
            var settings = Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsDilutionCurves;
            var curveFitData = new CurveFitData(input2);

            _fitBase = CreateCurveFit(curveFitData, settings);
            // An unspecified transform means no transform on that axis.
            LogTransform.LogType xTransform = settings.XTransformSpecified ? CurveFitHelper.GetLogType(settings.XTransform) : LogTransform.LogType.X_None;
            LogTransform.LogType yTransform = settings.YTransformSpecified ? CurveFitHelper.GetLogType(settings.YTransform) : LogTransform.LogType.X_None;
            // Set on every fit and later read by AddAnalysisControlSeries when drawing the fit
            // line.
            XYAxisTransformIsLog = xTransform != LogTransform.LogType.X_None || yTransform != LogTransform.LogType.X_None;
            var fitResult = _fitBase.Fit(xTransform, yTransform);

            if (fitResult.Success)
            {
                if (_fitBase is LinearRegression)
                {
                    // Linear fits name their parameters "m" (slope) and "c" (intercept).
                    double slope = fitResult.Fit.FitParameters.ByParameter("m").Value;
                    double intercept = fitResult.Fit.FitParameters.ByParameter("c").Value;
                    Logger.WriteCalculationLog(string.Format("Linear regression results: slope={0}, intercept={1}.", slope, intercept), Logger.AnalysisLoggerLevel.Detailed);
                }

                if (!_sampleContentFitHeaderSpecified && _fitBase.FitParameters != null)
                {
                    // Replaces the header list. The Result header is only ever added after a
                    // successful fit, so the columns come out as coefficients, then R², then
                    // Result.
                    _sampleContent.Headers = _fitBase.FitParameters.Select(x => new SampleContent.SampleContentHeader(IncludeCoefficientsTableOption, x.Parameter)).ToList();
                    if (_fitBase.GoodnessMeasures != null)
                    {
                        var rSquared = _fitBase.GoodnessMeasures.FirstOrDefault(x => x.Type == GoodnessMeasureType.RSquared);

                        if (rSquared != null)
                        {
                            _sampleContent.Headers.Add(new SampleContent.SampleContentHeader(IncludeR2TableOption, rSquared.ShortName));
                        }
                    }

                    _sampleContentFitHeaderSpecified = true;
                }


                if (_fitBase.FitParameters != null)
                {
                    // One row per successful fit, with the coefficients in the same order as the
                    // headers built from the first fit.
                    _sampleContent.Rows.Add(_fitBase.FitParameters.Select(fitParameter => new SampleContent.SampleContentColumn(IncludeCoefficientsTableOption, fitParameter.Value)).ToList());
                    var goodnessMeasurementRecord = _fitBase.GoodnessMeasures?.FirstOrDefault(x => x.Type == GoodnessMeasureType.RSquared);
                    if (goodnessMeasurementRecord != null)
                    {
                        _sampleContent.Rows.Last().Add(new SampleContent.SampleContentColumn(IncludeR2TableOption, goodnessMeasurementRecord.Value));
                    }
                }

                return true;
            }

            // Adding an empty row keeps one row per group in SampleGroups order; the row is padded
            // later.
            _sampleContent.Rows.Add(new List<SampleContent.SampleContentColumn>());
            return false;
        }

        /// <summary>
        /// Uses an empty weight string unless a non-Default weight method is specified. In that
        /// case the method is also remembered in _weightMethod for series names.
        /// </summary>
        private CurveFitBase CreateCurveFit(CurveFitData curveFitData, MatrixTransformAnalysisTransformsTransformSettingsDilutionCurves settings)
        {
            string weightMethod = string.Empty;
            if (settings.WeightMethodSpecified && settings.WeightMethod != CurveFitWeightMethod.Default)
            {
                _weightMethod = settings.WeightMethod;
                weightMethod = CurveFitHelper.GetWeightMethodString(settings.WeightMethod);
            }

            return CurveFitFactory.Create(_fitMethodStr, weightMethod, curveFitData);
        }

        /// <summary>
        /// Yields the dilutions table for each matching SampleTable item, and the chart for every
        /// Chart item. Nothing is yielded when the transform has no report content items.
        /// </summary>
        private IEnumerable<IReportContent> GetReportContentItems()
        {
            if (Transform.ReportContent?.Item == null)
            {
                yield break;
            }

            foreach (var reportContentItem in Transform.ReportContent.Item)
            {
                if (reportContentItem.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.SampleTable && reportContentItem.Name == DilutionsTableName)
                {
                    if (_sampleContent != null)
                    {
                        _sampleContent.ID = reportContentItem.Id;
                        yield return _sampleContent;
                    }
                }

                if (reportContentItem.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.Chart)
                {
                    // Every Chart item receives the same _chartContent instance, with its ID set
                    // to that item's Id.
                    yield return GetChartContent(reportContentItem.Id);
                }
            }
        }


        /// <summary>
        /// Copies the settings into fields and evaluates the titer expression. It returns false if
        /// the settings have the wrong type or the expression fails.
        /// </summary>
        private bool ValidateSettings()
        {
            if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsDilutionCurves>())
            {
                return false;
            }

            var settings = Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsDilutionCurves;

            _fitMethod = settings.FitMethod;
            _dilutionType = settings.DilutionType;
            _dilutions = settings.Dilutions;
            // Unspecified axes default to a logarithmic X axis and a linear Y axis.
            _xAxisType = settings.XAxisTypeSpecified ? settings.XAxisType : ChartAxisType.LogScale;
            _yAxisType = settings.YAxisTypeSpecified ? settings.YAxisType : ChartAxisType.NormalScale;

            string expression = settings.TiterToCalculate;
            double titterValue;
            // An empty or null error string means the expression evaluated successfully into
            // titterValue.
            string error = EvaluatorHelper.EvaluateSafe(GetEvaluator(), expression, out titterValue);

            if (string.IsNullOrEmpty(error))
            {
                Logger.WriteCalculationLog(string.Format("{0} expression {1} successfully evaluated as {2}", nameof(DilutionsCurve), expression, titterValue), Logger.AnalysisLoggerLevel.Summary);
                _titterToCalculate = titterValue;
            }
            else
            {
                WriteToErrorAndCalculationLog(string.Format("{0} expression {1} could not be evaluated: {2}. Output matrix values are flagged.", nameof(DilutionsCurve), expression, error));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the shared chart with the ID, axis types, titles and any X range collected from
        /// the plotted groups.
        /// </summary>
        private IReportContent GetChartContent(string id)
        {
            _chartContent.ID = id;
            if (_chartXMin.HasValue)
            {
                _chartContent.XMin = _chartXMin.Value;
            }

            if (_chartXMax.HasValue)
            {
                _chartContent.XMax = _chartXMax.Value;
            }
            _chartContent.XAxisType = _xAxisType;
            _chartContent.YAxisType = _yAxisType;
            _chartContent.XAxisTitle = "Dilution";
            _chartContent.YAxisTitle = "Measurements";
            return _chartContent;
        }

        /// <summary>
        /// Adds two hidden series for one group: the fitted line sampled by FitLinePoints, with
        /// flags for each log axis, and the raw points as a scatter. It also widens the chart's X
        /// range to cover this group's dilutions.
        /// </summary>
        private void AddChartContentSeries(List<Point2D<double>> dataPoints, string sampleName)
        {
            var fitPoint = FitLinePoints.CreateFitLineDataPointsTuple(_fitBase, _xAxisType == ChartAxisType.LogScale, _yAxisType == ChartAxisType.LogScale).ToList();
            _chartContent.Series.Add(new ReportChartSeries
            {
                Type = ReportChartSeriesType.line,
                Name = AnalysisControlHelper.GetSeriesNameWithWeightMethod(string.Format("{0}({1})", CurveFitHelper.GetFitMethodStringForDisplaying(_fitMethod), sampleName), _weightMethod),
                Hidden = true,
                HiddenSpecified = true,
                Appearance = new ReportChartSeriesAppearance
                {
                    LineColour = _uniqueColors[_colorIndex]
                },
                Point = fitPoint.Select(point => new ReportChartSeriesPoint { X = NumericalFormatting.DecimalPlaces(point.Item1, _decimal), Y = Math.Round(point.Item2, _decimal) }).ToArray()
            });

            _chartContent.Series.Add(new ReportChartSeries
            {
                Type = ReportChartSeriesType.scatter,
                Hidden = true,
                HiddenSpecified = true,
                Name = string.Format("{0}", sampleName),
                Appearance = new ReportChartSeriesAppearance
                {
                    MarkerColour = _uniqueColors[_colorIndex]
                },
                Point = dataPoints.Select(point => new ReportChartSeriesPoint { X = point.X.ToString(CultureInfo.InvariantCulture), Y = point.Y }).ToArray(),
            });

            // Example: after one group spanning X 1–100, a group spanning X 2–400 raises the max
            // to 400 and keeps the min at 1.
            if (_chartXMax == null || dataPoints.Max(p => p.X) > _chartXMax.Value)
            {
                _chartXMax = dataPoints.Max(p => p.X);
            }

            if (_chartXMin == null || dataPoints.Min(p => p.X) < _chartXMin.Value)
            {
                _chartXMin = dataPoints.Min(p => p.X);
            }
        }

        /// <summary>
        /// Draws the titer as a two-point line from the smallest to the largest plotted dilution,
        /// at Y = _titterToCalculate.
        /// </summary>
        private void AddChartContentHorizontalLine()
        {
            var xYPoints = new List<Point2D<double>>()
            {
                new Point2D<double>(_chartXMin.Value, _titterToCalculate),
                new Point2D<double>(_chartXMax.Value, _titterToCalculate)
            };

            _chartContent.Series.Add(new ReportChartSeries
            {
                Type = ReportChartSeriesType.line,
                Name = TiterName,
                Hidden = true,
                HiddenSpecified = true,
                Point = xYPoints.Select(point => new ReportChartSeriesPoint { X = NumericalFormatting.DecimalPlaces(point.X, _decimal), Y = Math.Round(point.Y, _decimal) }).ToArray()
            });
        }

        private bool XYAxisTransformIsLog { get; set; }

        /// <summary>
        /// Hands the fit line to AddAnalysisControlHelper.CreateFitLine and then adds this group's
        /// raw points as a hidden scatter series in the group's colour.
        /// </summary>
        private void AddAnalysisControlSeries(List<Point2D<double>> dataPoints, string sampleName)
        {
            // On a log X axis, zero and negative dilutions are left out of the minimum. For
            // example, X values 0, 1 and 10 give a minimum of 1.
            double pointXmin = _xAxisType == ChartAxisType.LogScale ? dataPoints.Select(x => x.X).Where(x => x > 0).Min() : dataPoints.Select(x => x.X).Min();
            double pointXmax = dataPoints.Select(x => x.X).Max();
            AnalysisControlHelper.CreateFitLine(_dataSeries, _fitBase, pointXmin, pointXmax, _fitMethod, _xAxisType, _yAxisType, XYAxisTransformIsLog, string.Format("{0}({1})", CurveFitHelper.GetFitMethodStringForDisplaying(_fitMethod), sampleName), _uniqueColors[_colorIndex], _weightMethod);

            // The last series in the list after CreateFitLine is made visible, while the scatter
            // added below stays hidden.
            if (_dataSeries.Count > 0)
            {
                _dataSeries.Last().Hidden = false;
                _dataSeries.Last().HiddenSpecified = true;
            }

            if (dataPoints.Count == 0)
            {
                return;
            }

            var dataSeries = new ChartTypeDataSeries
            {
                Name = string.Format("{0}", sampleName),
                Type = ChartTypeDataSeriesType.scatter,
                Hidden = true,
                HiddenSpecified = true,
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Point = dataPoints.Select(point => new ChartTypeDataSeriesPoint { X = point.X, Y = point.Y }).ToArray(),
                Appearance = new ChartTypeDataSeriesAppearance
                {
                    LineColour = _uniqueColors[_colorIndex],
                    MarkerColour = _uniqueColors[_colorIndex]
                }
            };

            // Moves to the next colour only after a group has been fully drawn in both charts.
            _colorIndex++;
            _dataSeries.Add(dataSeries);
        }

        /// <summary>
        /// Returns null when no series were collected. Otherwise it wraps them in an XY chart with
        /// the legend on the right. A NormalScale axis maps to linear and any other type maps to
        /// log.
        /// </summary>
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            if (!_dataSeries.Any())
            {
                return null;
            }

            var chart = new ChartType
            {
                Id = id,
                Type = ChartTypeType.xy,
                LegendPosition = Position.right,
                LegendPositionSpecified = true,
                FitLine = new ChartTypeFitLine { Type = ChartTypeFitLineType.curve },
                Axis = new[]
                {
                    new ChartTypeAxis
                    {
                        Id = ChartTypeAxisID.X,
                        Type = _xAxisType == ChartAxisType.NormalScale ? ChartTypeAxisType.linear : ChartTypeAxisType.log,
                        Title = "Dilution"
                    },
                    new ChartTypeAxis
                    {
                        Id = ChartTypeAxisID.Y,
                        Type = _yAxisType == ChartAxisType.NormalScale ? ChartTypeAxisType.linear : ChartTypeAxisType.log,
                        Title = "Measurements"
                    },
                },
                Data = new ChartTypeData { Series = _dataSeries.ToArray() }
            };

            return new AnalysisControl { Chart = chart };
        }
    }
}
