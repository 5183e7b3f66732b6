/*
 * Builds the "Curve Overlay" report content for one container by drawing several fitted standard
 * curves on one chart and evaluating expressions against each fit. Each curve comes either from an
 * analysis control XML file in the output folder, matched by transform number and container, or
 * from a serialized curve file. GenerateCurveOverlay first runs PrecalcMinAxisValue over every
 * curve to settle the shared minimum X and Y. It then adds the curves one by one through
 * AddCurveFromFile, which fits the curve, raises the shared maximums, draws the fit line and runs
 * the evaluations. All of this state accumulates in one CurveOverlayContext, which is then turned
 * into an analysis control chart, an optional report chart and an optional evaluation table.
 */
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.MatrixTransform.Analysis.Transforms.StandardCurveFit;
using NormeRex.MatrixTransform.Analysis.Transforms.StandardCurveFitFromLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    public partial class TableGenerator : IDisposable
    {
        private const string TransformName = "Curve Overlay";
        private const string SAMPLE_ENDPOINT_MESSAGE_GUID = "17d14cfb-01ed-44d1-a1fe-584023264487";
        private const string FailColor = "#F2DCDB";
        private const string SuccessColor = "#EBF1DE";
        private const string NotSpecifiedMatrix = "(NA)";
        private const string PositionSplitter = "#";
        private const string NanString = "NaN";
        private const string ComaSeparator = ",";
        private const string FlaggedValue = "Flagged";
        private const string NaValue = "(NA)";
        private const string XySeparatorSemicolon = ";";
        private const string LabelsComaSeparator = ", ";

        /// <summary>
        /// Passed, with _config, to CurveExtensions.CreateCurve when a curve is rebuilt from an
        /// analysis control chart.
        /// </summary>
        private readonly Layout _layout;
        private readonly MatrixTransformAnalysis _config;
        private readonly AssayRunDetailsAssayUserDataRawDataData[] _metaData;
        /// <summary>
        /// Folder searched for "*.analysiscontrol.xml" files, whose names carry the transform
        /// number and container each file belongs to.
        /// </summary>
        private readonly string _outputFolderPath;
        private readonly string _filePrefix;
        /// <summary>
        /// Receives the curve fit log and one summary line for every evaluation, both successful
        /// and failed.
        /// </summary>
        private readonly IAnalysisLogger _logger;
        private readonly IEnumerable<IReportContent> _reportContents;
        private readonly string _reportNotes;
        private readonly List<string> _unknownSampleNames;
        private readonly Dictionary<string, MatrixInfo> _matricesInfo;
        private readonly CustomFlagLabelsInfo _customFlagLabels;
        private readonly bool _usePlexContainers;
        private readonly bool _isRack;
        /// <summary>
        /// Holds the per-container, per-transform named outputs that GetTransformOutputValue looks
        /// up, such as "FitMethodStr".
        /// </summary>
        private readonly TransformOutputData _transformOutputData;
        private readonly EvaluatorProvider _evaluatorProvider;
        private int _transformContentIndex = 0;
        private bool _isDisposed;

        private IEnumerable<ITableData> GenerateCurveOverlay(MatrixTransformAnalysisReportCurveOverlay curveOverlay, int zContainerNum)
        {
            // The caller's index is 0-based, but the container numbers parsed from file names and
            // stored in TransformOutputValues are 1-based, so 0 becomes 1 here. Every later
            // comparison uses the shifted value.
            zContainerNum++;//The transform outputs are 1-based
            if (!curveOverlay.Include)
            {
                // Returns null rather than an empty list when the overlay is switched off, so the
                // caller has to check for null.
                return null;
            }

            // Get list of analysis control files 
            var analysisControlFilePaths = Directory.GetFiles(_outputFolderPath, "*.analysiscontrol.xml");
            // These two lists run parallel to analysisControlFilePaths: entry i of each describes
            // file i. The lookups scan them in step and take the first match, so if two files
            // parse to the same transform and container, the one listed first by
            // Directory.GetFiles wins.
            var analysisControlFilePathsTrasformIndex = new List<int>();
            var analysisControlFilePathsContainer = new List<int>();
            foreach (var filePath in analysisControlFilePaths)
            {
                // Transform number and container number are both parsed from the file name, so no
                // file is opened here.
                ChartHelpers.GetParametersFromChartFileName(filePath, out int matrixTransformAnalysisCurveFitTransformNum, out int zcontainer);
                analysisControlFilePathsTrasformIndex.Add(matrixTransformAnalysisCurveFitTransformNum); // transform number
                analysisControlFilePathsContainer.Add(zcontainer); //container number

            }

            // A single accumulator for the whole overlay. It holds axis bounds, both kinds of
            // chart series and the evaluation table, and every helper below reads or updates it.
            var context = new CurveOverlayContext(curveOverlay);

            // Calculate min axis values
            PrecalcMinAxisValue(context, curveOverlay, zContainerNum, analysisControlFilePathsTrasformIndex, analysisControlFilePathsContainer, analysisControlFilePaths);

            // Counts only curves without a name, so curves named "", "A", "" become "Curve 1",
            // "A", "Curve 2". The name is written back into the configuration object, so series,
            // table rows and later passes all see it.
            int curveNameEmptyCounter = 0;
            // Colours are requested for the curves plus the overlay-level evaluations. cIndex
            // moves on once per curve, so this loop only takes the first Curves.Length colours,
            // and a curve's line, markers and evaluation lines share one colour.
            var colors = Helpers.ColorHelper.UniqueColors(curveOverlay.Curves.Length + (curveOverlay.Evaluations?.Length ?? 0));
            int cIndex = 0;
            foreach (var curve in curveOverlay.Curves)
            {
                // If the names are empty then name them "Curve 1", "Curve 2", etc
                if (string.IsNullOrEmpty(curve.Name))
                {
                    curve.Name = string.Format("Curve {0}", ++curveNameEmptyCounter);
                }

                // A transform number takes priority over a file path when both are set.
                if (curve.TransformNumSpecified)
                {
                    AddCurveFromAnalysisControl(context, curveOverlay, zContainerNum, analysisControlFilePathsTrasformIndex, curve, analysisControlFilePathsContainer, analysisControlFilePaths, colors[cIndex++]);
                }
                else if (!string.IsNullOrEmpty(curve.FilePath))
                {
                    AddCurveFromFile(context, curve, colors[cIndex++]);
                }
                else
                {
                    throw new InvalidReportContentConfigurationException("Transform number or Curve file path should be specified.")
                    {
                        ReportElementName = TransformName,
                        ReportElementId = curveOverlay.Id
                    };
                }
            }

            // Blank titles fall back to fixed defaults, and the chart title falls back to the
            // transform name.
            var xAxisTitle = string.IsNullOrEmpty(curveOverlay.XAxisTitle) ? "X axis" : curveOverlay.XAxisTitle;
            var yAxisTitle = string.IsNullOrEmpty(curveOverlay.YAxisTitle) ? "Y axis" : curveOverlay.YAxisTitle;
            var chartTitle = string.IsNullOrEmpty(curveOverlay.Title) ? TransformName : curveOverlay.Title;

            // The analysis control chart is built after every curve has been added, so it sees the
            // final MaxX and MaxY and all the fit line series.
            var analysisControl = new AnalysisControl
            {
                Chart = CreateAnalysisControlChart(curveOverlay, chartTitle, xAxisTitle, context, yAxisTitle)
            };

            // When any evaluation produced a row, the table is also embedded in the chart's
            // description, as well as being returned on its own below.
            if (context.EvaluationTable.Rows.Count > 0)
            {
                var report = ReportConverter.ToReport(new List<ITableData> { context.EvaluationTable });
                analysisControl.Chart.Description = new[]
                {
                    new ChartTypeContent{Report = report}
                };
            }

            // Output order is fixed: the analysis control content first, then the report chart if
            // any curve produced a series, then the evaluation table if it has rows.
            var result = new List<ITableData>();

            result.Add(new AnalysisControlContent
            {
                AnalysisControl = analysisControl,
                Id = curveOverlay.Id
            });

            // ReportChartSeries gains one entry per curve that was actually added. A transform
            // curve with no "FitMethodStr" output is skipped without error, so this can still be
            // empty.
            if (context.ReportChartSeries.Count > 0)
            {
                result.Add(CreateReportChart(curveOverlay, chartTitle, context, xAxisTitle, yAxisTitle));
            }

            if (context.EvaluationTable.Rows.Count > 0)
            {
                result.Add(context.EvaluationTable);
            }

            return result;
        }

        /// <summary>
        /// Maps the accumulated context onto the report chart model. Any axis type other than
        /// Linear becomes Log10Base. Only the X maximum is set, while both minimums come from
        /// PrecalcMinAxisValue and are marked as specified.
        /// </summary>
        private static ChartData CreateReportChart(MatrixTransformAnalysisReportCurveOverlay curveOverlay, string title, CurveOverlayContext context, string xAxisTitle, string yAxisTitle)
        {
            var result = new ChartData
            {
                Id = curveOverlay.Id,
                XAxisType = curveOverlay.XAxisType == ChartAxisType.Linear ? ChartAxisType.Linear : ChartAxisType.Log10Base,
                YAxisType = curveOverlay.YAxisType == ChartAxisType.Linear ? ChartAxisType.Linear : ChartAxisType.Log10Base,
                ChartTitle = title,
                ChartSeries = context.ReportChartSeries,
                XMax = context.MaxX,
                XMin = context.MinX,
                XMinSpecified = true,
                YMin = context.MinY,
                YMinSpecified = true,
                XAxisTitle = xAxisTitle,
                YAxisTitle = yAxisTitle,
                Type = ReportChartType.Vertical,
                SheetName = string.IsNullOrEmpty(curveOverlay.SheetName) ? string.Empty : curveOverlay.SheetName
            };

            // The overlay's own customization is converted for the curve-overlay transform type
            // and then checked. Any problem is reported under the transform name and the overlay
            // Id.
            ChartCustomization chartCustomization = CurveFitHelper.UpdateCustomization(curveOverlay.ChartCustomization,
                CustomizationOriginalTransformType.CurveOverlay);

            CurveFitHelper.ValidateReportCustomization(chartCustomization, TransformName, curveOverlay.Id);

            result.ChartCustomization = chartCustomization;
            return result;
        }

        /// <summary>
        /// Builds the line graph stored in the analysis control. Its Id is the chart title, so two
        /// overlays with the same title share an Id.
        /// </summary>
        private static ChartType CreateAnalysisControlChart(MatrixTransformAnalysisReportCurveOverlay curveOverlay,
            string title, string xAxisTitle, CurveOverlayContext context, string yAxisTitle)
        {
            var chart = new ChartType
            {
                Id = title,
                Type = ChartTypeType.LineGraph,
                Title = title,
                LegendShow = true,
                LegendPosition = Position.BottomRight,
                LegendPositionSpecified = true,
                FitLine = new ChartTypeFitLine
                {
                    Type = ChartTypeFitLineType.None
                },
                Axis = new[]
                {
                    new ChartTypeAxis
                    {
                        // Non-linear axis types map to Log here. The minimums are narrowed to
                        // float for the Min properties, while the maximums are assigned unchanged.
                        Id = ChartTypeAxisID.X,
                        Type = curveOverlay.XAxisType == ChartAxisType.Linear ? ChartTypeAxisType.Linear : ChartTypeAxisType.Log,
                        Title = xAxisTitle,
                        Min = (float)context.MinX,
                        MinSpecified = true,
                        Max = context.MaxX,
                        MaxSpecified = true
                    },
                    new ChartTypeAxis
                    {
                        Id = ChartTypeAxisID.Y,
                        Type = curveOverlay.YAxisType == ChartAxisType.Linear ? ChartTypeAxisType.Linear : ChartTypeAxisType.Log,
                        Title = yAxisTitle,
                        Min = (float)context.MinY,
                        MinSpecified = true,
                        Max = context.MaxY,
                        MaxSpecified = true
                    }
                },
                Data = new ChartTypeData
                {
                    Series = context.AnalysisControlSeries.ToArray()
                }
            };
            return chart;
        }

        /// <summary>
        /// A first pass over every curve that only lowers context.MinX and context.MinY. Fit lines
        /// are later drawn from MinX, so the minimum has to be known for all curves before any
        /// curve is added.
        /// </summary>
        private void PrecalcMinAxisValue(CurveOverlayContext context, MatrixTransformAnalysisReportCurveOverlay curveOverlay, int zContainerNum,
            List<int> analysisControlFilePathsTrasformIndex, List<int> analysisControlFilePathsContainer, string[] analysisControlFilePaths)
        {
            foreach (var curve in curveOverlay.Curves)
            {
                if (curve.TransformNumSpecified)
                {
                    // Same lookup as in AddCurveFromAnalysisControl: the first file whose parsed
                    // transform number and container both match this curve.
                    var analysisControlFilePath = string.Empty;
                    for (var i = 0; i < analysisControlFilePathsTrasformIndex.Count; i++)
                    {
                        if ((analysisControlFilePathsTrasformIndex[i] == curve.TransformNum) &&
                            (analysisControlFilePathsContainer[i] == zContainerNum))
                        {
                            analysisControlFilePath = analysisControlFilePaths[i];
                            break;
                        }
                    }
                    // A missing file is skipped here without error. AddCurveFromAnalysisControl
                    // raises the configuration error for it in the second pass.
                    if (!(string.IsNullOrEmpty(analysisControlFilePath)))
                    {
                        var analysisControl = NormeRexObjectSerializer.DeserializeFile<AnalysisControl>(analysisControlFilePath);
                        // Placeholder strings are passed for the fit names because only the
                        // calibration points of the resulting curve are read.
                        var curveElement = CurveExtensions.CreateCurve(_config, _layout, analysisControl.Chart, curve.TransformNum,
                            "nameStub", "weightNameStub", "fitMethodDisplayNameStub", "equationInverseStub");
                        FindMinxMinyFromCurveElement(context, curveElement);
                    }
                }
                else if (!string.IsNullOrEmpty(curve.FilePath))
                {
                    // A curve file that deserializes to null is skipped here. AddCurveFromFile
                    // throws for the same file in the second pass.
                    var curveElement = NormeRexObjectSerializer.DeserializeFile<Curve>(curve.FilePath, usePortableDeserializer: true);
                    if (curveElement != null)
                    {
                        FindMinxMinyFromCurveElement(context, curveElement);
                    }
                }
                else
                {
                    // This check runs before any curve is added, so a curve with neither a
                    // transform number nor a file path aborts the whole overlay before any chart
                    // series exist.
                    throw new InvalidReportContentConfigurationException("Transform number or Curve file path should be specified.")
                    {
                        ReportElementName = TransformName,
                        ReportElementId = curveOverlay.Id
                    };
                }
            }

            // The precision rounding is applied only to the combined minimum of all curves, not to
            // each curve's own minimum.
            if (curveOverlay.XAxisPrecisionSpecified)
                context.MinX = NumericalFormatting.RoundDown(Convert.ToDecimal(context.MinX), curveOverlay.XAxisPrecision);
            if (curveOverlay.YAxisPrecisionSpecified)
                context.MinY = NumericalFormatting.RoundDown(Convert.ToDecimal(context.MinY), curveOverlay.YAxisPrecision);
        }

        /// <summary>
        /// Can only lower the context minimums, never raise them. Enumerable.Min throws if the
        /// curve has no calibration points.
        /// </summary>
        private static void FindMinxMinyFromCurveElement(CurveOverlayContext context, Curve curveElement)
        {
            var points = curveElement.CalibrationData.Points.Select(x => new CurveFitData.CurveFitDataPoint(x.X, x.Y)).ToList();
            double minX = points.Min(p => p.X);
            double minY = points.Min(p => p.Y);
            if (context.MinX > minX)
            {
                context.MinX = minX;
            }
            if (context.MinY > minY)
            {
                context.MinY = minY;
            }
        }

        /// <summary>
        /// Resolves a transform-based curve to its analysis control file and rebuilds a Curve from
        /// that chart, using the fit settings recorded in the transform outputs. A missing file
        /// throws. A missing "FitMethodStr" output leaves the curve out silently, with no series,
        /// no evaluations and no colour used beyond the index already taken.
        /// </summary>
        private void AddCurveFromAnalysisControl(CurveOverlayContext context, MatrixTransformAnalysisReportCurveOverlay curveOverlay, int zContainerNum, List<int> analysisControlFilePathsTrasformIndex,
            MatrixTransformAnalysisReportCurveOverlayCurve curve, List<int> analysisControlFilePathsContainer, string[] analysisControlFilePaths, string colour)
        {
            var analysisControlFilePath = string.Empty;
            for (var i = 0; i < analysisControlFilePathsTrasformIndex.Count; i++)
            {
                if ((analysisControlFilePathsTrasformIndex[i] == curve.TransformNum) &&
                    (analysisControlFilePathsContainer[i] == zContainerNum))
                {
                    analysisControlFilePath = analysisControlFilePaths[i];
                    break;
                }
            }

            if (!(string.IsNullOrEmpty(analysisControlFilePath)))
            {
                var analysisControl = NormeRex.Data.Persistence.NormeRexObjectSerializer.DeserializeFile<AnalysisControl>(analysisControlFilePath);

                // All four values are keyed by the 1-based container and the curve's transform
                // number. Any of them can be null if the output was not recorded.
                string fitMethodStr = GetTransformOutputValue(zContainerNum, curve, "FitMethodStr");
                string weightMethodStr = GetTransformOutputValue(zContainerNum, curve, "WeightMethodStr");
                string fitMethodDisplayName = GetTransformOutputValue(zContainerNum, curve, "FitMethodDisplayName");
                string equationInverse = GetTransformOutputValue(zContainerNum, curve, "EquationInverse");

                if (!string.IsNullOrEmpty(fitMethodStr))
                {
                    var curveElement = CurveExtensions.CreateCurve(_config, _layout, analysisControl.Chart, curve.TransformNum,
                        fitMethodStr, weightMethodStr, fitMethodDisplayName, equationInverse);

                    AddCurveFromFile(context, curveElement, curve, colour);
                }
            }
            else
            {
                // Reached when no analysis control file matches this transform and container.
                throw new InvalidReportContentConfigurationException("Transform number should reference to Standard Curve Fit or Standard Curve Fit (from Library) transform.")
                {
                    ReportElementName = TransformName,
                    ReportElementId = curveOverlay.Id
                };
            }
        }

        /// <summary>
        /// Returns the value of the first output entry matching container, transform index and
        /// name. Returns null when there are no outputs at all or no entry matches.
        /// </summary>
        private string GetTransformOutputValue(int zContainerNum, MatrixTransformAnalysisReportCurveOverlayCurve curve, string name)
        {
            var transformOutputValues = _transformOutputData.TransformOutputValues;

            if (transformOutputValues == null)
                return null;

            var outputTransformValue = transformOutputValues.FirstOrDefault(x => x.ContainerIndex == zContainerNum && x.TransformIndex == curve.TransformNum && x.Name == name);

            return outputTransformValue?.Value;
        }

        /// <summary>
        /// Loads a curve from a file path given in the configuration. Deserialization returning
        /// null is treated as a missing or corrupted file and stops the overlay.
        /// </summary>
        private void AddCurveFromFile(CurveOverlayContext context, MatrixTransformAnalysisReportCurveOverlayCurve curve, string colour)
        {
            var curveElement = NormeRexObjectSerializer.DeserializeFile<Curve>(curve.FilePath, usePortableDeserializer: true);
            if (curveElement == null)
            {
                throw new InvalidReportContentConfigurationException("Curve file does not exist or is corrupted.")
                {
                    ReportElementName = TransformName,
                    ReportElementId = context.CurveOverlay.Id
                };
            }

            AddCurveFromFile(context, curveElement, curve, colour);
        }

        /// <summary>
        /// Shared core for both curve sources: it fits the curve, widens the maximums, adds the fit
        /// line, runs the overlay-level and then the curve-level evaluations, and adds the hidden
        /// report series.
        /// </summary>
        private void AddCurveFromFile(CurveOverlayContext context, Curve curveElement, MatrixTransformAnalysisReportCurveOverlayCurve curve, string colour)
        {
            var curveHelper = new CurveHelper(curveElement);
            // When the configuration leaves an axis type unset, the first curve added decides it.
            // Setting the Specified flag keeps later curves from overriding it, and
            // CreateReportChart and CreateAnalysisControlChart read the value afterwards.
            if (!context.CurveOverlay.XAxisTypeSpecified)
            {
                context.CurveOverlay.XAxisType = curveElement.TransformSettings.XAxisType == CurveLibraryChartAxisType.Linear ? ChartAxisType.Linear : ChartAxisType.Log10Base;
                context.CurveOverlay.XAxisTypeSpecified = true;
            }
            if (!context.CurveOverlay.YAxisTypeSpecified)
            {
                context.CurveOverlay.YAxisType = curveElement.TransformSettings.YAxisType == CurveLibraryChartAxisType.Linear ? ChartAxisType.Linear : ChartAxisType.Log10Base;
                context.CurveOverlay.YAxisTypeSpecified = true;
            }

            // The fit has to exist before CurveFit is used for the fit line, the evaluations and
            // the plotted points below.
            curveHelper.CreateCurveFit(_logger);

            // Updating precalculated max X and max Y values.
            var curveFitDataPoints = curveHelper.GetDataPointsForCreatingCurveFit(CurveTransformSettingsFitToStandard.LinearUnweighted);
            // MaxX and MaxY only ever grow. A fit line is drawn up to the maximum known at the
            // time, which includes this curve but not curves added after it. Max throws if there
            // are no points.
            double curveMaxX = curveFitDataPoints.Max(p => p.X);
            double curveMaxY = curveFitDataPoints.Max(p => p.Y);
            if (curveMaxX > context.MaxX) context.MaxX = curveMaxX;
            if (curveMaxY > context.MaxY) context.MaxY = curveMaxY;

            // A missing X transform counts as 0 and a missing Y transform as Linear. bothLog is
            // true when the X log type is nonzero or the Y log type is not Linear.
            int logType = curveElement.TransformSettings.XTransformSpecified ? (int)CurveFitHelper.GetLogType(curveElement.TransformSettings.XTransform) : 0;
            LogTransform.LogType yLogType = curveElement.TransformSettings.YTransformSpecified ? CurveFitHelper.GetLogType(curveElement.TransformSettings.YTransform) : LogTransform.LogType.Linear;
            bool bothLog = logType != 0 || yLogType != LogTransform.LogType.Linear;

            AnalysisControlHelper.CreateFitLine(
                context.AnalysisControlSeries,
                curveHelper.CurveFit,
                context.MinX,
                context.MaxX,
                curveElement.TransformSettings.FactoryFitMethod,
                context.CurveOverlay.XAxisType == ChartAxisType.Linear ? CurveLibraryChartAxisType.Linear : CurveLibraryChartAxisType.Log10Base,
                context.CurveOverlay.YAxisType == ChartAxisType.Linear ? CurveLibraryChartAxisType.Linear : CurveLibraryChartAxisType.Log10Base,
                bothLog, xPoints: null, yPoints: null, factoryWeightMethod: curveElement.TransformSettings.FactoryWeightMethod);

            //Setting the name and appearance of the chart series        
            if (!string.IsNullOrEmpty(curve.Name))
            {
                // Last() relies on CreateFitLine having just appended this curve's series to
                // AnalysisControlSeries.
                context.AnalysisControlSeries.Last().Name = curve.Name;
            }
            context.AnalysisControlSeries.Last().Appearance = new ChartTypeDataSeriesAppearance
            {
                MarkerColour = colour,
                LineColour = colour
            };

            // Evaluate evaluation
            EvalEvaluation(context, curveHelper.CurveFit, colour, curve.Name);

            //Filling up the values dictionary and evaluating the expressions
            var variables = GetTransformFitOutputVariables(curveHelper.CurveFit);

            // Add evals
            if (curve.Evaluations != null)
            {
                foreach (var evaluation in curve.Evaluations)
                {
                    // Curve-level evaluations run after the overlay-level ones. Their variable set
                    // comes from a separate GetTransformFitOutputVariables call, and names they
                    // add carry on to the next expression in this loop.
                    Evaluate(evaluation, variables, context, curve.Name, curveHelper.CurveFit, colour);
                }
            }

            // Getting the points within the range
            var fitLinePoints = NormeRex.CurveFits.FitLinePoints.CreateFitLineDataPointsTuple(curveHelper.CurveFit, context.MinX, context.MaxX,
                context.CurveOverlay.XAxisType == ChartAxisType.Log10Base, context.CurveOverlay.YAxisType == ChartAxisType.Log10Base).ToList();

            //Creating chart series
            context.ReportChartSeries.Add(new ReportChartSeries
            {
                Type = ReportChartSeriesType.Line,
                Name = curve.Name,
                Hidden = true,
                HiddenSpecified = true,
                Point = fitLinePoints.Select(x => new ReportChartSeriesPoint
                {
                    X = NumericalFormatting.SignificantFigures(x.Item1, 7, null),
                    Y = Math.Round(x.Item2, 7)
                }).ToArray(),
                Appearance = new ReportChartSeriesAppearance
                {
                    MarkerColour = colour,
                    LineColour = colour
                }
            });
        }

        private void EvalEvaluation(CurveOverlayContext context, CurveFitBase curveFit, string colour, string curveName)
        {
            var variables = GetTransformFitOutputVariables(curveFit);
            if (context.CurveOverlay.Evaluations != null)
            {
                foreach (var evaluation in context.CurveOverlay.Evaluations)
                {
                    Evaluate(evaluation, variables, context, curveName, curveFit, colour);
                }
            }
        }

        /// <summary>
        /// Evaluates one expression against the fit's output variables, then, for X or Y types,
        /// solves the fit for the other coordinate. Type X treats the expression result as y and
        /// computes x with CalculateX; otherwise the result is x and CalculateY gives y. For
        /// example, a Type X expression that evaluates to 5 yields the point (CalculateX(5), 5).
        /// </summary>
        private void Evaluate(CurveOverlayEvaluation evaluation, Dictionary<string, double> variables, CurveOverlayContext context, string curveName,
            CurveFitBase curveFit, string colour)
        {
            // A new evaluator is built for each expression over the current variable names, so a
            // name added by an earlier evaluation is visible here.
            var evaluator = CreateEvaluator(0, 0, variables.Keys.ToList());

            foreach (var variable in variables)
            {
                evaluator.SetVariableValue(variable.Key, variable.Value);
            }

            var errorMessage = evaluator.EvaluateSafe(evaluation.Expression, out double evalResult);

            // Fit-parameter evaluations only record the expression value and skip solving the
            // curve and plotting.
            if (evaluation.Type == CurveOverlayEvaluationType.FitParameter)
            {
                FitEvaluationParameterType(variables, context.EvaluationTable, evaluation, errorMessage, evalResult, curveName);
                return;
            }

            // Names the variable the expression stands for ("y" for type X) and the one computed
            // from it, for use in log lines and labels.
            string yOrXVariable = evaluation.Type == CurveOverlayEvaluationType.X ? "y" : "x";
            string xOrYVariable = yOrXVariable == "y" ? "x" : "y";

            //write evaluation calculation log
            if (string.IsNullOrEmpty(errorMessage))
            {
                _logger.WriteCalculationLog(string.Format("{0} = {1} = {2}", yOrXVariable, evaluation.Expression, evalResult), AnalysisLoggerLevel.Summary);
            }
            else
            {
                _logger.WriteCalculationAndErrorLog(string.Format("{0} = {1}: {2}", yOrXVariable, evaluation.Expression, errorMessage), AnalysisLoggerLevel.Summary);
            }

            //calculate the other variable
            double dyOrX = 0;
            if (string.IsNullOrEmpty(errorMessage))
            {
                var result = evaluation.Type == CurveOverlayEvaluationType.X ? curveFit.CalculateX(evalResult) : curveFit.CalculateY(evalResult);
                if (result.Success)
                {
                    dyOrX = result.Result;
                }
                else
                {
                    // A failed solve turns into an error from here on, with the same effect as an
                    // expression error.
                    errorMessage = result.ErrorMessage;
                }
            }

            string evalString;
            if (!string.IsNullOrEmpty(errorMessage))
            {
                evalString = errorMessage;
            }
            else
            {
                evalString = Format(dyOrX, null);
            }

            // write other variable calculation log
            if (string.IsNullOrEmpty(errorMessage))
            {
                _logger.WriteCalculationLog(string.Format("{0} at ({1} = {2}) = {3}", xOrYVariable, yOrXVariable, evalResult, evalString), AnalysisLoggerLevel.Summary);

                // The arguments are ordered so that the computed x comes first for type X and the
                // expression value comes first otherwise. Both cases pass the same label text and
                // default to the name "Calculated point".
                var evaluationPoint =
                    evaluation.Type == CurveOverlayEvaluationType.X
                        ? new EvaluationPoint(dyOrX, evalResult, string.Format("{0} at ({1} = {2}) = {3}", xOrYVariable, yOrXVariable, evalResult, evalString),
                            string.IsNullOrEmpty(evaluation.Name) ? "Calculated point" : evaluation.Name) 
                        : new EvaluationPoint(evalResult, dyOrX, string.Format("{0} at ({1} = {2}) = {3}", xOrYVariable, yOrXVariable, evalResult, evalString),
                            string.IsNullOrEmpty(evaluation.Name) ? "Calculated point" : evaluation.Name);

                // A point is plotted unless Plot is explicitly set to false.
                if (!evaluation.PlotSpecified || evaluation.Plot)
                {
                    AddLineToCharts(context, evaluationPoint, colour);
                }
            }
            else
            {
                _logger.WriteCalculationAndErrorLog(string.Format("{0} at ({1} = {2}): {3}", xOrYVariable, yOrXVariable, evalResult, errorMessage), AnalysisLoggerLevel.Summary);
            }


            // A row is added whether or not the evaluation failed. On failure the error text
            // becomes the result and IsError marks the row.
            context.EvaluationTable.Rows.Add(new EvaluationTableData.Row()
            {
                FirstColumn = curveName,
                Description = string.IsNullOrEmpty(evaluation.Description) ? evaluation.Expression : evaluation.Description,
                Result = evalString,
                IsError = !string.IsNullOrEmpty(errorMessage)
            });

            // A successful named evaluation stores the solved coordinate, not the expression
            // value, under its name. It overwrites any existing variable of that name, fit outputs
            // included, for the expressions that follow.
            if (!string.IsNullOrEmpty(evaluation.Name) && string.IsNullOrEmpty(errorMessage))
            {
                if (variables.ContainsKey(evaluation.Name))
                    variables[evaluation.Name] = dyOrX;
                else
                    variables.Add(evaluation.Name, dyOrX);
            }
        }

        /// <summary>
        /// Records a fit-parameter expression. Unlike Evaluate, it stores the expression result
        /// itself under the evaluation's name, and only when there was no error.
        /// </summary>
        private void FitEvaluationParameterType(Dictionary<string, double> variables, EvaluationTableData evalTable,
            CurveOverlayEvaluation evaluation, string errorMessage, double result, string curveName)
        {
            evalTable.Rows.Add(new EvaluationTableData.Row()
            {
                FirstColumn = curveName,
                Description = string.IsNullOrEmpty(evaluation.Description) ? evaluation.Expression : evaluation.Description,
                Result = string.IsNullOrEmpty(errorMessage) ? Format(result, null) : errorMessage,
                IsError = !string.IsNullOrEmpty(errorMessage)
            });

            if (string.IsNullOrEmpty(errorMessage))
            {
                if (!string.IsNullOrEmpty(evaluation.Name))
                {
                    if (variables.ContainsKey(evaluation.Name))
                        variables[evaluation.Name] = result;
                    else
                        variables.Add(evaluation.Name, result);
                }
                _logger.WriteCalculationLog(string.Format("Expression {0} = {1}", evaluation.Expression, result), AnalysisLoggerLevel.Summary);
            }
            else
            {
                _logger.WriteCalculationAndErrorLog(string.Format("Expression {0}: {1}", evaluation.Expression, errorMessage), AnalysisLoggerLevel.Summary);
            }
        }
    }
}
