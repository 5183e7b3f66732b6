/*
 * Formats endpoint sample cells for report tables and builds text, XY plot and chart data.
 * FormatEndpointPosition turns one replicate position into a Rep from its first point, then
 * applies flagging, custom flag labels and sample report label rules, whose conditions are run by
 * an expression evaluator. FormatEndpointSampleAsList calls it once per replicate, while
 * FormatEndointSampleAsAverage evaluates the sample name itself as an expression and applies the
 * same kind of rules to that result. Before either one asks _evaluatorProvider for an evaluator,
 * it sets the provider's 1-based container and matrix context, and the variable "x" is set again
 * before each rule condition. GenerateChart first passes its content through RestoreSettings so
 * that configured overrides are in place before the data is copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.CurveFits;
using NormeRex.Analysis.CurveFitsMetadata;
using NormeRex.Analysis.Expressions;
using NormeRex.Assembly.PlugIn.Transform.Data;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using Rep = NormeRex.Data.Report.Cell.Rep;
using NormeRex.Data.Xml;
using NormeRex.Data.Assay.Common;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.MatrixTransform.Analysis.Transforms.StandardCurveFit;
using NormeRex.Utility;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    /// <summary>
    /// Generates tables with report data.
    /// </summary>
    public partial class TableGenerator : IDisposable
    {
        /// <summary>
        /// Prapares endpoint position details.
        /// </summary>
        /// <param name="matrixInfo">Matrix.</param>
        /// <param name="position">Position data.</param>
        /// <param name="zPositionIndex">0-based position index.</param>
        /// <param name="rowBackgroundColor">The output parameter to store row background colour if configured in the transform settings.</param>
        /// <returns>Cell Rep.</returns>
        private Rep FormatEndpointPosition(int zContainerIndex, KeyValuePair<string, MatrixInfo> matrixInfo, Position1D<double> position, int zPositionIndex, Evaluator evaluator, out string rowBackgroundColor)
        {
            // The out parameter must be assigned on every path, so it starts as null. Only the
            // first matching rule that asks for row highlighting sets it.
            rowBackgroundColor = null;
            var matrixName = matrixInfo.Key;
            var matrixSetting = matrixInfo.Value.MatrixSetting;
            // This is the 1-based position number, so index 0 gives 1. It goes into the evaluator
            // context and is also used to look up the position id.
            var positionNum = (uint)(zPositionIndex + 1);
            var posId = _layout.GetPositionId((uint)(zPositionIndex + 1));
            var sampleInfo = _layout.GetLayoutPosition(zContainerIndex, zPositionIndex);

            var rep = new Rep();
            // A position without points shows FlaggedValue and is marked flagged, so the label
            // rules further down never run for it.
            if (!position.HasPoints)
            {
                rep = new Rep(FlaggedValue, true);
            }
            else
            {
                // Only the first point of the position is shown, so any later points are ignored
                // here.
                var hasValue = position[0].HasValue;
                var result = hasValue ? Format(matrixSetting.NumericalFormatting, position[0].Value) : FlaggedValue;
                // The value counts as flagged when it is missing, when the whole position is
                // flagged, or when the point itself is flagged.
                var isFlagged = !hasValue || position.IsFlagged || position[0].IsFlagged;

                // not using custom labels for flagged raw data replicates
                var isLabeled = false;
                var customFlaggedValue = _customFlagLabels.GetLabelForPosition(posId, matrixInfo.Key, zContainerIndex);
                // A flagged value is swapped for its custom label unless the matrix name starts
                // with "Raw". The rep then counts as labeled rather than flagged, which also keeps
                // the label rules below from running.
                if (!matrixName.StartsWith("Raw") && isFlagged && !string.IsNullOrEmpty(customFlaggedValue))
                {
                    result = customFlaggedValue;
                    isLabeled = true;
                    isFlagged = false;
                }

                rep = new Rep(result, isFlagged, isLabeled);
            }

            // Label rules apply only to plain values. Because of that, position[0] is known to
            // exist and to hold a value inside this block.
            if (!rep.IsFlagged && !rep.IsLabeled)
            {
                if (matrixSetting.SampleReportLabel != null && matrixSetting.SampleReportLabel.Any())
                {
                    // The formatted value is kept so it can be restored if no rule assigns a
                    // label. Value is cleared so that matching labels build up from empty.
                    var origLabel = rep.Value;
                    rep.Value = null;
                    var labelAlreadyEvaluated = false;
                    var labelAssigned = false;
                    StockImageType? labelSymbol = null;
                    foreach (var sampleReportLabelRule in matrixSetting.SampleReportLabel)
                    {
                        // A rule whose resolved sample types do not include this position's type
                        // is skipped.
                        if (!(sampleReportLabelRule.Types.ResolveSampleTypes(_layout, false).Contains(sampleInfo.TypeId)))
                            continue;

                        var val = position[0].Value;

                        // The same evaluator is shared across rules and positions, so x and the
                        // position number are set again before every condition.
                        evaluator.SetVariableValue("x", val);
                        evaluator.EvaluationContext.PositionNum = (int)positionNum;
                        double evalResult;
                        var evaluatorError = evaluator.EvaluateSafe(sampleReportLabelRule.Condition, out evalResult);
                        // A condition that fails to evaluate is logged at summary level and its
                        // rule is skipped. The remaining rules still run.
                        if (!string.IsNullOrWhiteSpace(evaluatorError))
                        {
                            _logger.WriteCalculationAndErrorLog(
                                $"Cannot evaluate sample report label '{sampleReportLabelRule.Label}': {evaluatorError}",
                                AnalysisLoggerLevel.Summary);
                            continue;
                        }

                        // Any positive result counts as a match, and zero or a negative result
                        // does not.
                        if (evalResult > 0)
                        {
                            var label = "";
                            // take only one "{x}" label
                            if (sampleReportLabelRule.Label != "{x}" || !labelAlreadyEvaluated)
                            {
                                label = EvaluateLabelVariables(sampleReportLabelRule.Label, val,
                                    matrixSetting.NumericalFormatting);
                                labelAlreadyEvaluated |= sampleReportLabelRule.Label == "{x}";
                            }
                            // The stock image comes from the first matching rule only.
                            if (!labelSymbol.HasValue)
                            {
                                labelSymbol = GetRuleLabelSymbol(sampleReportLabelRule);
                            }

                            if (label != null)
                            {
                                labelAssigned = true;
                                // Non-blank labels are appended with LabelsComaSeparator, and
                                // blank parts are dropped. For example, "High" followed by "5.2"
                                // becomes "High", the separator, then "5.2", while a blank label
                                // leaves "High" unchanged.
                                rep.Value = string.IsNullOrWhiteSpace(rep.Value) ? label :
                                            string.IsNullOrWhiteSpace(label) ? rep.Value :
                                            string.Join(LabelsComaSeparator, new[] { rep.Value, label });
                            }
                            // labels background colours must update subsequent labels background colours so we save the first one
                            if (string.IsNullOrWhiteSpace(rowBackgroundColor) && sampleReportLabelRule.HighlightTableRowSpecified && sampleReportLabelRule.HighlightTableRow)
                            {
                                rowBackgroundColor = sampleReportLabelRule.BackColour;
                            }
                            // Every matching rule passes its colours to the rep style, in rule
                            // order.
                            rep.Style.UpdateColorsIfEmpty(sampleReportLabelRule.ForeColour, sampleReportLabelRule.BackColour);
                        }
                    }

                    rep.StockImage = labelSymbol;
                    // The original value comes back only when no rule assigned a label. If the
                    // matching rules gave only blank labels, labelAssigned is true and the value
                    // stays blank.
                    if (string.IsNullOrWhiteSpace(rep.Value) && !labelAssigned)
                    {
                        rep.Value = origLabel;
                    }
                }
            }

            return rep;
        }

        /// <summary>
        /// Prapares endpoint cell details for list view.
        /// </summary>
        private Cell FormatEndpointSampleAsList(Containers<double> pmc, KeyValuePair<string, MatrixInfo> matrixInfo, SampleInfo sampleInfo, int zContainerNum)
        {
            // Each call to FormatEndpointPosition resets this out variable, so the cell keeps the
            // row colour from the last replicate position. It stays null when the sample has no
            // positions.
            string rowBackgroundColor = null;
            // These are the 0-based layout positions of this sample's replicates in the container
            // that maps to the plate index.
            var indicies = _layout.Positions(_layout.GetContainerIndexByPlateIndex(zContainerNum), sampleInfo).ToList();
            var matrix = pmc[zContainerNum][matrixInfo.Value.Index] as Matrix1D<double>;

            // Both context values are 1-based and must be set before GetEvaluator is called.
            _evaluatorProvider.EvaluationContextContainer = zContainerNum + 1;
            _evaluatorProvider.EvaluationContextMatrix = matrixInfo.Value.Index + 1;
            var evaluator = _evaluatorProvider.GetEvaluator(zContainerNum);

            // ToList runs every replicate now, so rowBackgroundColor holds its final value before
            // the cell below reads it.
            var reps = indicies.Select(pos => FormatEndpointPosition(zContainerNum, matrixInfo, matrix[pos], pos, evaluator, out rowBackgroundColor)).ToList();
            return new Cell
            {
                Reps = reps,
                RowBackgroundColor = rowBackgroundColor
            };
        }

        /// <summary>
        /// Prapares endpoint cell details for average view.
        /// </summary>
        private Cell FormatEndointSampleAsAverage(SampleInfo sampleInfo, int zContainerNum, KeyValuePair<string, MatrixInfo> matrixInfo, Dictionary<string, string> customFlagLabels, MatrixSettings settings)
        {
            double result;
            var sample = _layout.SampleName(sampleInfo);
            var style = new ReplicateStyle();

            _evaluatorProvider.EvaluationContextContainer = zContainerNum + 1;
            _evaluatorProvider.EvaluationContextMatrix = matrixInfo.Value.Index + 1;
            var evaluator = _evaluatorProvider.GetEvaluator(zContainerNum);
            // These are the position ids of the sample's replicates, used only to look up custom
            // flag labels when evaluation fails.
            var positionIds = _layout.Positions(_layout.GetContainerIndexByPlateIndex(zContainerNum), sampleInfo).ToList().Select(x => _layout.GetPositionId((uint)(x + 1))).ToList();
            // The sample name itself is evaluated as an expression, and its result is the value
            // this cell shows.
            var evaluatorError = evaluator.EvaluateSafe(sample, out result);
            // When evaluation fails, the cell lists the distinct custom labels of the replicates,
            // using DefaultLabel for any replicate without one. If every label is null, the cell
            // shows FlaggedValue and is flagged instead. For example, two replicates both labelled
            // "Low" give "Low".
            if (!string.IsNullOrWhiteSpace(evaluatorError))
            {
                var replicates = positionIds.Select(position => customFlagLabels.ContainsKey(position) ? customFlagLabels[position] : _customFlagLabels.DefaultLabel).Distinct().ToList();
                var allAreFlagged = replicates.All(x => x == null);
                return new Cell(
                    allAreFlagged ? FlaggedValue : string.Join(LabelsComaSeparator, replicates),
                    allAreFlagged);
            }

            // Apply sample label setting
            string rowBackgroundColor = null;
            StockImageType? labelSymbol = null;
            // The rules themselves are read from settings. Each one is checked against the sample
            // type, and its condition is tested against the evaluated result.
            if ((matrixInfo.Value.MatrixSetting.SampleReportLabel != null) && settings.SampleReportLabel.Any())
            {
                var labels = new List<string>();
                foreach (var sampleReportLabelRule in settings.SampleReportLabel)
                {
                    if (!(sampleReportLabelRule.Types.ResolveSampleTypes(_layout, false).Contains(sampleInfo.TypeId)))
                        continue;

                    // The condition sees the evaluated sample result as x.
                    evaluator.SetVariableValue("x", result);
                    double evalResult;
                    evaluatorError = evaluator.EvaluateSafe(sampleReportLabelRule.Condition, out evalResult);
                    if (!string.IsNullOrWhiteSpace(evaluatorError))
                    {
                        _logger.WriteCalculationAndErrorLog(
                            $"Cannot evaluate sample report label '{sampleReportLabelRule.Label}': {evaluatorError}",
                            AnalysisLoggerLevel.Summary);
                        continue;
                    }

                    // As in the list view, a rule matches only on a positive condition result.
                    if (evalResult > 0)
                    {
                        var label = sampleReportLabelRule.Label;
                        if (!labelSymbol.HasValue)
                        {
                            labelSymbol = GetRuleLabelSymbol(sampleReportLabelRule);
                        }
                        // Labels are stored unevaluated. "{x}" is added at most once, while other
                        // labels may repeat.
                        if (label != "{x}" || !labels.Contains("{x}"))
                        {
                            labels.Add(label);
                        }

                        // labels background colours must update subsequent labels background colours so we save the first one
                        if (!string.IsNullOrWhiteSpace(sampleReportLabelRule.BackColour) || !string.IsNullOrWhiteSpace(sampleReportLabelRule.ForeColour))
                        {
                            if (string.IsNullOrWhiteSpace(rowBackgroundColor) && sampleReportLabelRule.HighlightTableRowSpecified && sampleReportLabelRule.HighlightTableRow)
                            {
                                rowBackgroundColor = sampleReportLabelRule.BackColour;
                            }

                            style.UpdateColorsIfEmpty(sampleReportLabelRule.ForeColour, sampleReportLabelRule.BackColour);
                        }
                    }
                }

                // Label variables are filled in only after all rules have run, each using the same
                // result, and the joined text is shown unflagged with the collected style.
                if (labels.Any())
                {
                    var evaluatedLables = labels.Select(x => EvaluateLabelVariables(x, result, settings.NumericalFormatting));
                    return new Cell(string.Join(LabelsComaSeparator, evaluatedLables), false, style, null, rowBackgroundColor)
                    {
                        StockImage = labelSymbol
                    };
                }
            }
            // With no matching labels, or no rules at all, the cell shows the formatted evaluated
            // result.
            return new Cell(Format(settings.NumericalFormatting, result), false);
        }

        private Dictionary<string, MatrixInfo> GetMatrixForCurrentSampleTable(MatrixTransformAnalysisReportSampleTable mtaTable, int zContainerNum)
        {
            // Raw matrices are left out only when thumb plots are explicitly turned off and XY
            // data is either excluded or not specified.
            var excludeRaw = mtaTable.IncludeThumbPlotsSpecified && !mtaTable.IncludeThumbPlots && ((mtaTable.XYDataSpecified && mtaTable.XYData == MatrixTransformAnalysisReportSampleTableXYData.Exclude) || !mtaTable.XYDataSpecified);
            // Average view is forced only when field data is explicitly set to the default value.
            var forceAverage = mtaTable.FieldDataSpecified && mtaTable.FieldData == MatrixTransformAnalysisReportSampleTableFieldData.@default;
            return GetMatricesForTable(mtaTable.Id, !excludeRaw, true, forceAverage, zContainerNum);
        }

        private ITableData GenerateText(MatrixTransformAnalysisReportText item, Containers<double> pmc, int zContainerNum)
        {
            // Text that is not included produces null instead of table data.
            if (!item.Include)
                return null;

            // The plate number is added to the id, and macros are expanded using the container
            // index.
            return new TextData
            {
                Id = AddPlateNumToId(item.Id, pmc, zContainerNum),
                SheetName =
                    ReportElementMacrosHelper.ApplyMacros(item.SheetName, zContainerNum),
                Text =
                    ReportElementMacrosHelper.ApplyMacros(item.Text, zContainerNum),
                Title =
                    ReportElementMacrosHelper.ApplyMacros(item.Title, zContainerNum),
            };
        }

        private ITableData GenerateXYPlot(Containers<double> pmc, int zContainerNum, MatrixTransformAnalysisReportXYPlot item)
        {
            if (!item.Include)
                return null;

            // An unknown matrix id produces no plot.
            if (!_matricesInfo.ContainsKey(item.MatrixId))
                return null;

            // Processed and Sample matrices never produce an XY plot.
            if (_matricesInfo[item.MatrixId].Type == assayMatrixType.Processed || _matricesInfo[item.MatrixId].Type == assayMatrixType.Sample)
                return null;

            // The configured container is 1-based and defaults to the first one, so the plot
            // appears only in that container's pass. For example, Container 2 is emitted when
            // zContainerNum is 1.
            var containerNum = item.ContainerSpecified ? item.Container - 1 : 0;
            if (zContainerNum != containerNum)
                return null;

            var matrixInfo = _matricesInfo[item.MatrixId];
            var matrixIndex = matrixInfo.Index;
            // With dynamic, the later GetPositionPoints call binds at run time to the matrix's
            // actual type.
            dynamic matrix = pmc[zContainerNum][matrixIndex];

            // Positions come as comma-separated text such as "A1, B2". Empty entries are dropped
            // and each entry is trimmed below.
            var positions = item.Positions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            var customization =
                CurveFitHelper.UpdateCustomization(item.ChartCustomization, CustomizationOriginalTransformType.ContinuousTransform);

            var xyPlot = new ChartData
            {
                Id = item.Id,
                ChartTitle = ReportElementMacrosHelper.ApplyMacros(item.Title, zContainerNum),
                SheetName = ReportElementMacrosHelper.ApplyMacros(item.SheetName, zContainerNum),
                XMaxSpecified = false,
                YMinSpecified = false,
                XMinSpecified = false,
                XAxisType = ChartAxisType.@Linear,
                XAxisTitle = string.IsNullOrEmpty(item.XAxisTitle) ? matrixInfo.XAxisTitle : item.XAxisTitle,
                YAxisType = ChartAxisType.@Linear,
                YAxisTitle = string.IsNullOrEmpty(item.YAxisTitle) ? matrixInfo.YAxisTitle : item.YAxisTitle,
                ChartSeries = new List<ReportChartSeries>()
            };
            customization.ValidateReportCustomization("XY Plot", item.Id);
            xyPlot.ChartCustomization = customization;

            // Each listed position gets one unique colour. chartIndex moves on only when a series
            // is added, so positions without points use no colour.
            var markerColors = ColorHelper.UniqueColors(positions.Length);

            var chartIndex = 0;
            foreach (var pos in positions)
            {
                var currentPosition = pos.Trim();
                int zNum;
                try
                {
                    // The position text becomes a 1-based number within the layout's width and
                    // height, and one is subtracted to get the index. Invalid text is rethrown as
                    // a configuration error that names this XY plot.
                    zNum = PositionHelpers.ToPositionNum(currentPosition.Trim(), _layout.Width, _layout.Height) - 1;
                }
                catch (ArgumentException ex)
                {
                    throw new InvalidReportContentConfigurationException(ex.Message)
                    {
                        ReportElementName = "XY Plot",
                        ReportElementId = item.Id
                    };
                }

                List<Point2D<double>> points = MatrixHelper.GetPositionPoints(matrix[zNum]);
                // Positions without points add no series.
                if (points.Count <= 0)
                    continue;

                xyPlot.ChartSeries.Add(new ReportChartSeries
                {
                    Type = ReportChartSeriesType.Point,
                    Name = currentPosition,
                    Point = points.Select(p => new ReportChartSeriesPoint
                    {
                        X = NumericalFormatting.SignificantFigures(p.X, 7, null),
                        Y = Math.Round(p.Y, 7)
                    }).ToArray(),
                    Appearance = new ReportChartSeriesAppearance
                    {
                        Marker = ReportChartSeriesAppearanceMarker.Ex,
                        MarkerSpecified = true,
                        MarkerColour = markerColors[chartIndex++]
                    }
                });
            }
            return xyPlot;
        }

        private ITableData GenerateChart(string transformContentId, MatrixTransformAnalysisReportTransformContentContent contentItem, ChartContent chartContent)
        {
            // Configured overrides are applied before any values are copied into the chart data.
            chartContent = RestoreSettings(contentItem, chartContent);

            var chartData =
                new ChartData
                {
                    Id = transformContentId + chartContent.ID,
                    XAxisType = chartContent.XAxisType,
                    YAxisType = chartContent.YAxisType,
                    ChartTitle = chartContent.ChartTitle,
                    ChartSeries = chartContent.Series,
                    XMax = chartContent.XMax,
                    XMin = chartContent.XMin,
                    XAxisTitle = chartContent.XAxisTitle,
                    YAxisTitle = chartContent.YAxisTitle,
                    RowSpaceAfter = chartContent.RowSpaceAfter,
                    Type = chartContent.Type,
                    Size = chartContent.Size,
                    ChartCustomization = chartContent.ChartCustomization ?? new ChartCustomization()
                };

            // calc min Y
            var yMin = chartContent.Series.Where(s => s.Type != ReportChartSeriesType.Line).Min(s => s.Point.Min(p => p.Y));
            // yMin starts as the lowest Y over all non-line series and is then lowered to any
            // evaluation point below it. For example, a series minimum of 0.5 and an evaluation
            // point at 0.2 give 0.2. Min needs at least one non-line series, and each of those
            // series needs points.
            foreach (var point in chartContent.EvaluationPoints)
            {
                if (point.Y < yMin)
                {
                    yMin = point.Y;
                }
            }

            // yMin is used for the guide lines below in every case, but it becomes the axis
            // minimum only when CalcYMin is set.
            if (chartContent.CalcYMin)
            {
                chartData.YMin = yMin;
                chartData.YMinSpecified = true;
            }

            // Each evaluation point adds a hidden three-point series that runs from XMin at the
            // point's Y to the point, then down to yMin. Only the middle point carries the
            // description.
            foreach (var ep in chartContent.EvaluationPoints)
            {
                var points = new List<EvaluationPoint>
                {
                    new EvaluationPoint(chartContent.XMin, ep.Y, string.Empty, ep.Name),
                    new EvaluationPoint(ep.X, ep.Y, ep.Description, ep.Name),
                    new EvaluationPoint(ep.X, yMin, string.Empty, ep.Name)
                };

                chartData.ChartSeries.Add(new ReportChartSeries
                {
                    Name = points[0].Name,
                    Type = ReportChartSeriesType.Point,
                    Hidden = true,
                    HiddenSpecified = true,
                    Point = points.Select(p => new ReportChartSeriesPoint
                    {
                        X = NumericalFormatting.SignificantFigures(p.X, 10, null),
                        Y = p.Y
                    }).ToArray(),
                    Appearance = new ReportChartSeriesAppearance
                    {
                        Marker = ReportChartSeriesAppearanceMarker.None,
                        MarkerSpecified = true,
                        MarkerColour = "Blue",
                        LineColour = "Blue"
                    }
                });
            }

            return chartData;
        }

        private ChartContent RestoreSettings(MatrixTransformAnalysisReportTransformContentContent contentSettings, ChartContent chart)
        {
            // Overrides apply only to content that is included and has settings. Property names
            // must match exactly, the size is parsed case-insensitively, and a size value that
            // cannot be parsed is ignored.
            if (contentSettings != null && contentSettings.Include && (contentSettings.Setting != null))
            {
                foreach (var setting in contentSettings.Setting)
                {
                    if (setting.Property == "ChartTitle")
                    {
                        chart.ChartTitle = setting.Value;
                    }

                    ReportChartSize settingChartSize;
                    if ((setting.Property == "PageSettingSize") && Enum.TryParse(setting.Value, true, out settingChartSize))
                    {
                        chart.Size = settingChartSize;
                    }
                }
            }

            return chart;
        }
    }
}
