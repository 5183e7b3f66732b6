/*
 * Turns curve-fit settings and results into calculation-log entries and chart or report
 * configuration. Two log-type enums are mapped onto one LogTransform.LogType, and fit
 * coefficients, goodness measures and the weight-infinity policy are written as nested detailed
 * log entries. Chart customization strings become doubles through two TryParseTransformValue
 * overloads: both return NaN for empty input, and on bad text one throws a transform error and the
 * other a report error, so transform axes and report charts follow the same parse rules. Axis
 * number formats missing from a customization are filled from the formatting of a transform's
 * matrices, and chart-point error bars are computed from the replicate values behind each point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.ReportConverter;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.PlugIns
{
    public static class CurveFitHelper
    {
        /// <summary>
        /// Maps short user-typed keys to goodness measures. The dictionary uses the default
        /// ordinal, case-sensitive comparer, so "R2" finds nothing where "r2" does.
        /// </summary>
        public static readonly Dictionary<string, GoodnessMeasureType> GoodnessParametersUserInputName =
            new Dictionary<string, GoodnessMeasureType>
            {
                {"r2", GoodnessMeasureType.RSquared},
                {"ar2", GoodnessMeasureType.AdjustedRSquared},
                {"p", GoodnessMeasureType.PValue},
                {"se", GoodnessMeasureType.StandardError},
                {"sse", GoodnessMeasureType.SumOfSquaredErrors},
                {"f", GoodnessMeasureType.FStatistic},
                {"aic", GoodnessMeasureType.AIC},
                {"aicc", GoodnessMeasureType.AICc},
                {"bic", GoodnessMeasureType.BIC},
                {"dws", GoodnessMeasureType.DWS},
                {"dof", GoodnessMeasureType.DegreesOfFreedom}
            };

        /// <summary>
        /// Converts the fit's own log-type setting into the transform enum that LogTransform works
        /// with.
        /// </summary>
        public static LogTransform.LogType GetLogType(CurveFitLogType logType)
        {
            switch (logType)
            {
                // Log10, LogN and Log2 map to the matching log transform. None and any unrecognized
                // value map to no transform.
                case CurveFitLogType.Log10:
                    return LogTransform.LogType.Log10;
                case CurveFitLogType.LogN:
                    return LogTransform.LogType.LogN;
                case CurveFitLogType.Log2:
                    return LogTransform.LogType.Log2;
                case CurveFitLogType.None:
                default:
                    return LogTransform.LogType.None;
            }
        }

        /// <summary>
        /// Gives the curve-library enum the same mapping as the overload above, so both sources
        /// produce identical LogTransform types.
        /// </summary>
        public static LogTransform.LogType GetLogType(CurveLibraryFitLogType logType)
        {
            switch (logType)
            {
                case CurveLibraryFitLogType.Log10:
                    return LogTransform.LogType.Log10;
                case CurveLibraryFitLogType.LogN:
                    return LogTransform.LogType.LogN;
                case CurveLibraryFitLogType.Log2:
                    return LogTransform.LogType.Log2;
                case CurveLibraryFitLogType.None:
                default:
                    return LogTransform.LogType.None;
            }
        }

        /// <summary>
        /// Each group header returns a child logger, and its items are written under it, so the
        /// entries nest. A null collection skips its whole group. An empty one still writes the
        /// header with no items under it.
        /// </summary>
        public static void LogFitData(ICalculationLoggerBase logger, TransformCurveFitResult fitResult)
        {
            if (fitResult.FitParameters != null)
            {
                var parameterLogger = logger.Write("Coefficients", CalculationLogLevel.Detailed);
                foreach (var parameter in fitResult.FitParameters)
                {
                    // Each line takes the form "Parameter(Description): value". The value is
                    // rounded to DefaultFormatPrecision significant figures and uses the current
                    // culture's decimal separator.
                    var writeAfterVoiding = parameterLogger.Write(parameter.Parameter + "(" + parameter.Description + "): " +
                                                                  parameter.Value.SignificantFigures(DoubleFormatting
                                                                      .DefaultFormatPrecision, CultureInfo.CurrentCulture),
                        CalculationLogLevel.Detailed);
                }
            }

            if (fitResult.GoodnessMeasures != null)
            {
                var goodnessLogger = logger.Write("Goodness measures", CalculationLogLevel.Detailed);
                foreach (var goodness in fitResult.GoodnessMeasures)
                {
                    goodnessLogger.Write(goodness.ShortName + ": " +
                                         goodness.Value.SignificantFigures(DoubleFormatting.DefaultFormatPrecision, CultureInfo.CurrentCulture),
                        CalculationLogLevel.Detailed);
                }
            }
        }

        /// <summary>
        /// Writes a header, then one child line that describes how infinite calibrator weights are
        /// treated for this fit.
        /// </summary>
        public static void WriteWeightInfinityResolutionToLog(ICalculationLoggerBase logger, ITransformCurveFit dataCurveFit)
        {
            var weightsLogger =
                logger.Write("Weight infinity resolution", CalculationLogLevel.Detailed);
            var resolution = dataCurveFit.Weights.WeightInfinityResolution;
            switch (resolution)
            {
                case InfinityWeightResolution.None:
                    var ignoreMessage =
                        weightsLogger.Write("Any infinite weights are used", CalculationLogLevel.Detailed);
                    break;
                case InfinityWeightResolution.MaxFiniteMultipliedByFactor:
                    var weightsMessage =
                        weightsLogger.Write(
                            "Any infinite weight will be replaced by a finite weight which is computed as the maximum finite weight in the calibrators multiplied by " +
                            $"{dataCurveFit.Weights.WeightInfinityReplacementFiniteMaxFactor}",
                            CalculationLogLevel.Detailed);
                    break;
                // Any resolution other than the two handled here throws, after the header is
                // already logged. A new InfinityWeightResolution member therefore needs its own
                // case.
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataCurveFit.Weights.WeightInfinityResolution));
            }
        }

        /// <summary>
        /// Builds one chart axis, X or Y according to isVertical. A null customization is replaced
        /// by default settings so the steps below never dereference null.
        /// </summary>
        public static ChartTypeAxis CreateChartTypeAxis(ChartTypeAxisType axisType, CustomizableChartType? customizableChartType, string title,
                    ChartCustomization chartCustomization, bool isVertical, string transformName, int transformId)
        {
            if (chartCustomization == null)
            {
                chartCustomization = new ChartCustomization();
            }

            var result = new ChartTypeAxis();
            result.Id = isVertical ? ChartTypeAxisID.Y : ChartTypeAxisID.X;
            result.Type = axisType;
            result.Title = title;
            // The units strings are parsed through the transform overload, so malformed text
            // throws InvalidTransformConfigurationException, naming the transform, before any
            // customization is applied. Empty units give NaN and pass.
            var majorUnitsValue = TryParseTransformValue(isVertical?chartCustomization.YAxisMajorUnits:chartCustomization.XAxisMajorUnits, transformName, transformId, "'Major Units'");
            var minorUnitsValue = TryParseTransformValue(isVertical?chartCustomization.YAxisMinorUnits:chartCustomization.XAxisMinorUnits, transformName, transformId, "'Minor Units'");

            // The remaining axis styling comes from the shared converter helper, which takes the
            // same customization and orientation.
            ConvertersHelper.ApplyCustomizationToAxis(result, chartCustomization, customizableChartType, isVertical);

            return result;
        }

        /// <summary>
        /// Checks a report's chart customization up front and changes nothing. A null customization
        /// has nothing to check.
        /// </summary>
        public static void ValidateAsReportCustomization(this ChartCustomization chartCustomization, string reportName, string reportId)
        {
            if (chartCustomization == null)
            {
                return;
            }
            // When an axis crosses at an explicit value, that value is required. Empty text parses
            // to NaN and throws "Specify…", and malformed text throws inside the parser.
            if (chartCustomization.VerticalAxisCrosses == CurveFitAxisCrosses.AxisValue)
            {
                var valueForYCross = TryParseTransformValue(chartCustomization.VerticalAxisCrossesValue, reportName, reportId,  "'Y Crosses X at Value'");
                if (double.IsNaN(valueForYCross))
                {
                    throw new InvalidReportContentConfigurationException("'Specify Y Crosses X at Value'")
                    {
                        ReportElementId = reportId,
                        ReportElementName = reportName
                    };
                }
            }
            if (chartCustomization.HorizontalAxisCrosses == CurveFitAxisCrosses.AxisValue)
            {
                var valueForXCross = TryParseTransformValue(chartCustomization.HorizontalAxisCrossesValue, reportName, reportId, "'X Crosses Y at Value'");
                if (double.IsNaN(valueForXCross))
                {
                    throw new InvalidReportContentConfigurationException("Specify 'X Crosses Y at Value'")
                    {
                        ReportElementId = reportId,
                        ReportElementName = reportName
                    };
                }
            }
            // Unit fields are optional. They are parsed only so that malformed text raises a
            // report error, and empty ones pass as NaN.
            var xMajorUnits = TryParseTransformValue(chartCustomization.XAxisMajorUnits, reportName, reportId, "'X Axis Major Units'");
            var xMinorUnits = TryParseTransformValue(chartCustomization.XAxisMinorUnits, reportName, reportId, "'X Axis Minor Units'");
            var yMajorUnits = TryParseTransformValue(chartCustomization.YAxisMajorUnits, reportName, reportId, "'Y Axis Major Units'");
            var yMinorUnits = TryParseTransformValue(chartCustomization.YAxisMinorUnits, reportName, reportId, "'Y Axis Minor Units'");
        }

        /// <summary>
        /// Empty or null input means "not set" and returns NaN. double.TryParse(string) uses the
        /// current culture with Float and AllowThousands, so under a culture with "," as group
        /// separator "1,5" parses as 15.
        /// </summary>
        public static double TryParseTransformValue(string value, string transformName, int transformNumber, string valueName)
        {
            if(string.IsNullOrEmpty(value))
            {
                return double.NaN;
            }

            double result;
            if (double.TryParse(value, out result))
            {
                return result;
            }

            throw new InvalidTransformConfigurationException(string.Format("{0} have incorrect format. Only double or integer values accepted.", valueName),
                transformName, transformNumber);
        }

        /// <summary>
        /// Chosen over the public overload when the id is a string. Failures carry the report
        /// element's id and name rather than a transform number.
        /// </summary>
        private static double TryParseTransformValue(string value, string reportName, string reportId, string valueName)
        {
            if (string.IsNullOrEmpty(value))
            {
                return double.NaN;
            }

            double result;
            if (double.TryParse(value, out result))
            {
                return result;
            }

            throw new InvalidReportContentConfigurationException (string.Format("{0} have incorrect format. Only double or integer values accepted.", valueName))
            {
                    ReportElementId = reportId,
                    ReportElementName = reportName
            };
        }

        /// <summary>
        /// Copies customization onto a transform's ChartType. A null customization is treated as
        /// all defaults.
        /// </summary>
        public static void AddChartTypeCustomization(this ChartType chartType, ChartCustomization chartCustomization, string transformName, int transformId)
        {
            if (chartCustomization == null)
            {
                chartCustomization = new ChartCustomization();
            }

            // The explicit enum cast converts by underlying value, so CurveFitAxisCrosses members
            // must line up numerically with AxisCrosses. An unspecified setting becomes Automatic,
            // and its Specified flag is copied as false.
            chartType.HorizontalAxisCrosses = chartCustomization.HorizontalAxisCrossesSpecified
                ? (AxisCrosses)chartCustomization.HorizontalAxisCrosses
                : AxisCrosses.Automatic;
            chartType.HorizontalAxisCrossesSpecified = chartCustomization.HorizontalAxisCrossesSpecified;

            chartType.VerticalAxisCrosses = chartCustomization.VerticalAxisCrossesSpecified
                ? (AxisCrosses)chartCustomization.VerticalAxisCrosses
                : AxisCrosses.Automatic;
            chartType.VerticalAxisCrossesSpecified = chartCustomization.VerticalAxisCrossesSpecified;

            // The crossing value is parsed only for AxisValue. Unlike
            // ValidateAsReportCustomization, an empty value is not rejected here and is stored as
            // NaN.
            if (chartType.VerticalAxisCrosses == AxisCrosses.AxisValue)
            {
                chartType.VerticalAxisCrossesValue = TryParseTransformValue(
                    chartCustomization.VerticalAxisCrossesValue,
                    transformName, transformId,
                    "'Y Crosses X at Value'");
            }

            if (chartType.HorizontalAxisCrosses == AxisCrosses.AxisValue)
            {
                chartType.HorizontalAxisCrossesValue = TryParseTransformValue(
                    chartCustomization.HorizontalAxisCrossesValue, transformName, transformId,
                    "'X Crosses Y at Value'");
            }

            // Width and height are copied whether or not they were set.
            chartType.ChartWidth = chartCustomization.ChartWidth;
            chartType.ChartHeight = chartCustomization.ChartHeight;

            // ShowTitle is copied only when specified. Otherwise the chart type keeps its current
            // title setting.
            if (chartCustomization.ShowTitleSpecified)
            {
                chartType.ShowTitle = chartCustomization.ShowTitle;
                chartType.ShowTitleSpecified = true;
            }

            // The legend flag is copied without any Specified flag being set on the chart type.
            if (chartCustomization.ShowLegendsSpecified)
            {
                chartType.LegendShow = chartCustomization.ShowLegends;
            }
        }

        /// <summary>
        /// Sets both axis log bases on a report chart. An empty string stores 0, and any other
        /// value must parse and be at least 2.
        /// </summary>
        public static void SetReportChartAxisLogValues(this ChartData chart, string xAxisLogBase, string yAxisLogBase, string reportName, string reportId)
        {
            chart.XAxisLogBase = ParseLogValue(xAxisLogBase, reportName, reportId, "X Axis Log Base", "equal or greater than 2.");
            chart.YAxisLogBase = ParseLogValue(yAxisLogBase, reportName, reportId, "Y Axis Log Base", "equal or greater than 2.");
        }

        /// <summary>
        /// Parses with NumberStyles.Float, so group separators are rejected here, unlike the
        /// transform parser. Example: "10" gives 10, "1.5" parses and then fails the base check,
        /// and "abc" fails the format check.
        /// </summary>
        private static double ParseLogValue(string xAxisLogBase, string reportName, string reportId, string fieldName, string validationCharacteristicMessage)
        {
            var logBase = 0d;
            if (!string.IsNullOrEmpty(xAxisLogBase))
            {
                if (!double.TryParse(xAxisLogBase, NumberStyles.Float, CultureInfo.CurrentCulture, out logBase))
                {
                    throw new InvalidReportContentConfigurationException(string.Format("{0} have incorrect format. Only double or integer values accepted.", fieldName))
                    {
                        ReportElementId = reportId,
                        ReportElementName = reportName
                    };
                }
            }

            // The minimum applies only to supplied text, so the 0 returned for an empty string is
            // never rejected.
            if (!string.IsNullOrEmpty(xAxisLogBase) && logBase < 2)
                throw new InvalidReportContentConfigurationException(string.Format("{0} have incorrect format. Value should be {1}", fieldName, validationCharacteristicMessage))
                {
                    ReportElementId = reportId,
                    ReportElementName = reportName
                };

            return logBase;
        }


        /// <summary>
        /// For dual-input transforms, X takes the first input matrix and Y the second. An absent
        /// matrix yields an empty id, and Update skips it.
        /// </summary>
        public static ChartCustomization UpdateDualCustomization(ChartCustomization current, Transform transform = null,
            IProcessorData processorData = null)
        {
            var targetMatrixId = transform?.Matrices?.Input?.FirstOrDefault()?.Id ?? string.Empty;
            var modifierMatrixID = transform?.Matrices?.Input?.ElementAtOrDefault(1)?.Id ?? string.Empty;
            return Update(current, processorData, targetMatrixId, modifierMatrixID);
        }


        /// <summary>
        /// X takes the transform's first output matrix and Y its first input. A null transform or
        /// missing matrix list gives empty ids.
        /// </summary>
        public static ChartCustomization UpdateCustomization(ChartCustomization current, Transform transform = null,
            IProcessorData processorData = null)
        {
            var xMatrixId = transform?.Matrices?.Output?.FirstOrDefault()?.Id ?? string.Empty;
            var yMatrixID = transform?.Matrices?.Input?.FirstOrDefault()?.Id ?? string.Empty;
            return Update(current, processorData, xMatrixId, yMatrixID);
        }

        /// <summary>
        /// Modifies and returns the caller's instance when one is given. Formats are filled only
        /// where the axis has none, so user-set formats win. Without processor data the
        /// customization is returned as is.
        /// </summary>
        private static ChartCustomization Update(ChartCustomization current, IProcessorData processorData, string xMatrixId, string yMatrixID)
        {
            var result = current ?? new ChartCustomization();
            if (processorData == null)
            {
                return result;
            }

            if (string.IsNullOrEmpty(result.XAxisNumberFormat))
            {
                if (!string.IsNullOrEmpty(xMatrixId))
                {
                    result.XAxisNumberFormat = GetNumericalFormat(xMatrixId, processorData);
                }
            }
            if (string.IsNullOrEmpty(result.YAxisNumberFormat))
            {
                if (!string.IsNullOrEmpty(yMatrixID))
                {
                    result.YAxisNumberFormat =GetNumericalFormat(yMatrixID, processorData);
                }
            }

            return result;
        }

        /// <summary>
        /// An id not in MatricesInfo gives null, which leaves the axis format unset. Formatting
        /// from the matrix settings takes precedence over the matrix's own NumericalFormatting.
        /// </summary>
        private static string GetNumericalFormat(string xMatrixId, IProcessorData processorData)
        {
            if (!processorData.MatricesInfo.Contains(xMatrixId))
            {
                return null;
            }
            var matrix = processorData.MatricesInfo[xMatrixId];
            MatrixNumericalFormatting numericalFormatting = matrix.GetSettings()?.NumericalFormatting?.Convert() ?? matrix.NumericalFormatting;

            var type = numericalFormatting?.Type;
            switch (type)
            {
                case MatrixNumericalFormattingType.DecimalPlaces:
                    // Zero decimal places uses the plain "0" format instead of asking the helper
                    // for a decimal-places pattern.
                    if (numericalFormatting.Precision == 0) return "0";
                    return DoubleFormattingTypes.GetDecimalPlacesFormat(numericalFormatting.Precision);
                case MatrixNumericalFormattingType.Scientific:
                    return DoubleFormattingTypes.GetScientificFormat(numericalFormatting.Precision);
                default:
                    // A null or unrecognized formatting type gives an empty string, so the next
                    // Update call still sees the format as unset.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Fills the error fields of a report chart point from the values aggregated into it. Each
        /// case sets its Specified flags so the bars are emitted.
        /// </summary>
        public static void AddPointErrorBars(ErrorBarsType errorBars, ReportChartSeriesPoint point, IReadOnlyList<double> values)
        {
            switch (errorBars)
            {
                case ErrorBarsType.None:
                    break;
                case ErrorBarsType.Range:
                    // Range gives asymmetric bars: the distance from Y up to the largest value and
                    // down to the smallest. With values {2, 5, 9} and Y = 5, ErrorPlus is 4 and
                    // ErrorMinus is 3. Without values the point gets no error bar.
                    if (values.Count == 0) return;
                    point.ErrorPlus = values.Max() - point.Y;
                    point.ErrorMinus = point.Y - values.Min();
                    point.ErrorPlusSpecified = point.ErrorMinusSpecified = true;
                    break;
                case ErrorBarsType.StandardDeviation:
                    // A sample standard deviation needs at least two values, so with fewer the
                    // point keeps no error bar.
                    if (values.Count < 2) return;
                    point.ErrorBoth = values.SampleStandardDeviation();
                    point.ErrorBothSpecified = true;
                    break;
                case ErrorBarsType.StandardError:
                    // The sample standard error is computed with no minimum-count check, for any
                    // number of values.
                    point.ErrorBoth = values.SampleStandardError();
                    point.ErrorBothSpecified = true;
                    break;
                case ErrorBarsType.CV:
                    // The percentage CV is turned into a fraction and scaled by the point's Y. A
                    // CV of 10% at Y = 50 gives ErrorBoth 5.
                    var cv = values.SamplePercentageCV() / 100;
                    point.ErrorBoth = point.Y * cv;
                    point.ErrorBothSpecified = true;
                    break;
            }
        }
        /// <summary>
        /// Does the same as the report-point overload, but for chart type series points, which hold
        /// a single symmetric Error with no Specified flags.
        /// </summary>
        public static void AddPointErrorBars(ErrorBarsType errorBars, ChartTypeDataSeriesPoint point, IReadOnlyList<double> values)
        {
            switch (errorBars)
            {
                case ErrorBarsType.None:
                    break;
                case ErrorBarsType.Range:
                    // This point type holds one symmetric error, so Range keeps the larger of the
                    // two distances. With values {2, 5, 9} and Y = 5, Error is max(4, 3) = 4.
                    // Without values the error stays unset.
                    if (values.Count == 0) return;
                    point.Error = Math.Max(values.Max() - point.Y, point.Y - values.Min());
                    break;
                case ErrorBarsType.StandardDeviation:
                    // With fewer than two values the error stays unset, as in the report-point
                    // overload.
                    if (values.Count < 2) return;
                    point.Error = values.SampleStandardDeviation();
                    break;
                case ErrorBarsType.StandardError:
                    point.Error = values.SampleStandardError();
                    break;
                case ErrorBarsType.CV:
                    // Works like the report-point case: a CV of 20% at Y = 30 gives an Error of 6.
                    var cv = values.SamplePercentageCV() / 100;
                    point.Error = point.Y * cv;
                    break;
            }
        }
    }
}
