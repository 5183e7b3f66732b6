/*
 * Supports curve fitting inside matrix transforms and the charts drawn from them. Constraint
 * expressions are evaluated and applied to a non-linear fit. Fit-method and weight-method enums
 * are converted to and from their text forms, and two log-type enums are mapped onto LogType. Fit
 * coefficients and goodness measures are written to the analysis log and published as transform
 * output variables and evaluator variables. Chart customization text is parsed into numbers,
 * raising transform or report configuration exceptions when it is not numeric.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Data.LogTransform;
using NormeRex.CurveFits.Fits.NonLinear;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.OutputVariable;
using NormeRex.MatrixTransform.Analysis.ProcessorData;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    public static class CurveFitHelper
    {
        /// <summary>
        /// The {0} placeholder receives the quoted label passed as valueName, for example "'X Axis
        /// Major Units'".
        /// </summary>
        private const string ParseErrorFormatString = "{0} have incorrect format. Only double or integer values accepted.";

        /// <summary>
        /// Maps short user-facing names to goodness measure types. AddTransformFitOutputVariables
        /// also reads it in reverse, so the values must stay distinct. A measure of type
        /// AdjRsquared is published as "ar2". Measures whose type is not listed here are not
        /// published at all.
        /// </summary>
        public static readonly Dictionary<string, GoodnessMeasureType> GoodnessParametersUserInputName =
            new Dictionary<string, GoodnessMeasureType>
            {
                {"r2", GoodnessMeasureType.Rsquared},
                {"ar2", GoodnessMeasureType.AdjRsquared},
                {"p", GoodnessMeasureType.Pvalue},
                {"se", GoodnessMeasureType.StandardEstimate},
                {"f", GoodnessMeasureType.Fvalue},
                {"aic", GoodnessMeasureType.Aic},
                {"aicc", GoodnessMeasureType.Aicc},
                {"bic", GoodnessMeasureType.Bic},
                { "dws", GoodnessMeasureType.DurbinWatsonStatistic },
                { "dof", GoodnessMeasureType.DegreesOfFreedom }
            };

        /// <summary>
        /// Fixed takes precedence: when it is non-blank, LowerBound and UpperBound are ignored for
        /// that coefficient. The two bounds are applied independently, so either one may be given
        /// alone. The first failed evaluation throws and ends the loop. Constraints earlier in the
        /// array stay applied to the fit.
        /// </summary>
        public static void ApplyFitConstraint(FitConstraintsConstraint[] fitConstraints, Evaluator evaluator,
            NonLinear fit, Logger.IAnalysisLogger logger, ClassName transform, int transformIndex)
        {
            foreach (FitConstraintsConstraint fitConstraint in fitConstraints)
            {
                // A single out variable is reused by every branch, and each
                // EvaluateConstraintOrThrow call overwrites it before it is read.
                double result;
                if (!string.IsNullOrWhiteSpace(fitConstraint.Fixed))
                {
                    CurveFitHelper.EvaluateConstraintOrThrow(evaluator, fitConstraint.Fixed, fitConstraint.Coeff, out result, logger, transform, transformIndex);
                    fit.SetCoeffConstraintFixed(fitConstraint.Coeff, result);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(fitConstraint.LowerBound))
                    {
                        CurveFitHelper.EvaluateConstraintOrThrow(evaluator, fitConstraint.LowerBound, fitConstraint.Coeff, out result, logger, transform, transformIndex);
                        fit.SetCoeffConstraintLowerBound(fitConstraint.Coeff, result);
                    }
                    if (!string.IsNullOrWhiteSpace(fitConstraint.UpperBound))
                    {
                        CurveFitHelper.EvaluateConstraintOrThrow(evaluator, fitConstraint.UpperBound, fitConstraint.Coeff, out result, logger, transform, transformIndex);
                        fit.SetCoeffConstraintUpperBound(fitConstraint.Coeff, result);
                    }
                }
            }
        }

        /// <summary>
        /// EvaluatorHelper.EvaluateSafe reports failure by returning a non-blank message rather
        /// than by throwing. On failure the message is logged at Detailed level and a configuration
        /// exception is thrown. The caller's Set call is skipped, which is why the log says the
        /// value is not applied.
        /// </summary>
        private static void EvaluateConstraintOrThrow(Evaluator evaluator, string expression, string coef, out double result, Logger.IAnalysisLogger logger, ClassName transform, int transformIndex)
        {
            string errorMessage = EvaluatorHelper.EvaluateSafe(evaluator, expression, out result);
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                // transformIndex is zero-based; adding 1 gives the number shown to users, so index
                // 0 is reported as "#1".
                logger.WriteCalculationAndErrorLog(string.Format("Cannot evaluate FitConstrain expression '{0}' for coefficient '{1}' in transform #{2}. Coefficient value is not applied.", expression, coef, transformIndex + 1), AnalysisLoggerLevel.Detailed);
                throw new InvalidTransformConfigurationException("Fit Constraints expression evaluation failed.")
                {
                    TransformName = TransformsInformation.DictionaryInfo[transform].DisplayName,
                    TransformNumber = transformIndex + 1
                };
            }
        }

        /// <summary>
        /// The default result is the enum member name. The two Kwad members lose the text "Item",
        /// so NonLinearKwadOneHitItem becomes "NonLinearKwadOneHit". The four cubic spline members
        /// get spaced, word-order-changed names such as "Akima Cubic Spline".
        /// GetFitMethodFromFactoryStringMethod depends on these strings, so changing one changes
        /// which input strings are recognised.
        /// </summary>
        public static string GetFitMethodString(FitMethod fitMethod)
        {
            string str = fitMethod.ToString();
            switch (fitMethod)
            {
                case FitMethod.NonLinearKwadOneHitItem:
                case FitMethod.NonLinearKwadMinimaxItem:
                    // Replace removes every occurrence of "Item" in the name, not only the
                    // trailing one.
                    str = str.Replace("Item", "");
                    break;
                case FitMethod.CubicSplineAkima:
                    str = "Akima Cubic Spline";
                    break;
                case FitMethod.CubicSplineNatural:
                    str = "Natural Cubic Spline";
                    break;
                case FitMethod.CubicSplineSmoothed:
                    str = "Smoothed Cubic Spline";
                    break;
                case FitMethod.CubicSplineSmoothing:
                    str = "Smoothing Cubic Spline";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Reverse lookup that scans every FitMethod value in GetValues order and returns the first
        /// whose GetFitMethodString result equals methodStr exactly, with case counting. "Natural
        /// Cubic Spline" yields CubicSplineNatural. The raw name "NonLinearKwadOneHitItem" does not
        /// match that member, because its string form has "Item" removed. No match returns a null
        /// FitMethod?.
        /// </summary>
        public static FitMethod? GetFitMethodFromFactoryStringMethod(string methodStr)
        {
            foreach (FitMethod fitMethod in (FitMethod[])Enum.GetValues(typeof(FitMethod)))
            {
                if (CurveFitHelper.GetFitMethodString(fitMethod) == methodStr)
                    return new FitMethod?(fitMethod);
            }
            return new FitMethod?();
        }

        public static string GetFitMethodStringForDisplaying(FitMethod fitMethod)
        {
            // The spline names are already spaced when they reach the formatter.
            return FormatHelper.AddSpacingBeforeCapitalLetters(CurveFitHelper.GetFitMethodString(fitMethod));
        }

        /// <summary>
        /// Squared weights are written with an ASCII "2", as in "1/x2". The two Numerical members
        /// have no "1/" prefix. None and any other value give an empty string.
        /// </summary>
        public static string GetWeightMethodString(CurveFitWeightMethod weightMethod)
        {
            switch (weightMethod)
            {
                case CurveFitWeightMethod.Concentration:
                    return "1/x";
                case CurveFitWeightMethod.ConcentrationSquared:
                    return "1/x2";
                case CurveFitWeightMethod.Response:
                    return "1/y";
                case CurveFitWeightMethod.ResponseSquared:
                    return "1/y2";
                case CurveFitWeightMethod.ConcentrationNumerical:
                    return "x2";
                case CurveFitWeightMethod.ResponseNumerical:
                    return "y2";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Normalises input before comparing: a superscript two becomes "2" and the text is
        /// lowercased. So "1/X²" becomes "1/x2" and matches ConcentrationSquared. Null input stays
        /// null and matches nothing. Empty or unrecognised text also falls through to None, because
        /// none of the six codes compared here is empty.
        /// </summary>
        public static CurveFitWeightMethod GetWeightMethod(string weightMethod)
        {
            // The null-conditional operator skips both Replace and ToLower when weightMethod is
            // null.
            weightMethod = weightMethod?.Replace("²", "2").ToLower();
            if (CurveFitHelper.GetWeightMethodString(CurveFitWeightMethod.Concentration) == weightMethod)
                return CurveFitWeightMethod.Concentration;
            if (CurveFitHelper.GetWeightMethodString(CurveFitWeightMethod.ConcentrationSquared) == weightMethod)
                return CurveFitWeightMethod.ConcentrationSquared;
            if (CurveFitHelper.GetWeightMethodString(CurveFitWeightMethod.Response) == weightMethod)
                return CurveFitWeightMethod.Response;
            if (CurveFitHelper.GetWeightMethodString(CurveFitWeightMethod.ResponseSquared) == weightMethod)
                return CurveFitWeightMethod.ResponseSquared;
            if (CurveFitHelper.GetWeightMethodString(CurveFitWeightMethod.ConcentrationNumerical) == weightMethod)
                return CurveFitWeightMethod.ConcentrationNumerical;
            return CurveFitHelper.GetWeightMethodString(CurveFitWeightMethod.ResponseNumerical) == weightMethod ? CurveFitWeightMethod.ResponseNumerical : CurveFitWeightMethod.None;
        }

        /// <summary>
        /// Values are mapped by name. Any value other than XandY, X or Y, including None, gives
        /// LogType.None.
        /// </summary>
        public static LogType GetLogType(CurveFitLogType logType)
        {
            switch (logType)
            {
                case CurveFitLogType.XandY:
                    return LogType.XandY;
                case CurveFitLogType.X:
                    return LogType.X;
                case CurveFitLogType.Y:
                    return LogType.Y;
                default:
                    return LogType.None;
            }
        }

        /// <summary>
        /// Same mapping as the CurveFitLogType overload, applied to the library enum.
        /// </summary>
        public static LogType GetLogType(CurveLibraryFitLogType logType)
        {
            switch (logType)
            {
                case CurveLibraryFitLogType.XandY:
                    return LogType.XandY;
                case CurveLibraryFitLogType.X:
                    return LogType.X;
                case CurveLibraryFitLogType.Y:
                    return LogType.Y;
                default:
                    return LogType.None;
            }
        }
        /// <summary>
        /// Writes a "Coefficients:" block, then a "Goodness measures:" block, each only when its
        /// list is non-null. A null goodness list ends the method after the coefficients. Each line
        /// is indented four spaces and its value is formatted to 6 significant figures. Coefficient
        /// lines read as parameter(description):value, and goodness lines as shortName:value.
        /// </summary>
        public static void LogFitData(Logger.IAnalysisLogger logger, CurveFitBase fitBase)
        {
            if (fitBase.FitParameters != null)
            {
                logger.WriteCalculationLog("Coefficients:", AnalysisLoggerLevel.Detailed);
                foreach (FitParameter fitParameter in fitBase.FitParameters)
                    logger.WriteCalculationLog(string.Format("    {0}({1}):{2}",
                        fitParameter.Parameter, fitParameter.Description, NormeRex.Data.NumericalFormatting.SignificantFigures(fitParameter.Value, 6, null)),
                        AnalysisLoggerLevel.Detailed);
            }
            if (fitBase.GoodnessMeasures == null)
                return;
            logger.WriteCalculationLog("Goodness measures:", AnalysisLoggerLevel.Detailed);
            foreach (GoodnessMeasure goodnessMeasure in fitBase.GoodnessMeasures)
                logger.WriteCalculationLog(string.Format("    {0}:{1}", goodnessMeasure.ShortName,
                    NormeRex.Data.NumericalFormatting.SignificantFigures(goodnessMeasure.Value, 6, null)),
                    AnalysisLoggerLevel.Detailed);
        }

        /// <summary>
        /// Only AnyValue and ReplaceWithFiniteMax produce log output; any other resolution value
        /// writes nothing. The ReplaceWithFiniteMax text includes the multiplication factor
        /// currently set on the fit.
        /// </summary>
        public static void WriteWeightInfinityResolutionToLog(Logger.IAnalysisLogger logger,
            CurveFitBase dataCurveFit)
        {
            if (dataCurveFit.WeightInfinityResolution == Weighting.InfinityWeightResolution.AnyValue)
            {
                logger.WriteCalculationLog("Weight infinity resolution:", AnalysisLoggerLevel.Detailed);
                logger.WriteCalculationLog("    Any infinite weights are used.", AnalysisLoggerLevel.Detailed);
            }
            else
            {
                if (dataCurveFit.WeightInfinityResolution != Weighting.InfinityWeightResolution.ReplaceWithFiniteMax)
                    return;
                logger.WriteCalculationLog("Weight infinity resolution:", AnalysisLoggerLevel.Detailed);
                logger.WriteCalculationLog(string.Format("    Any infinite weight will be replaced by a finite weight which is computed as the maximum finite weight in the calibrators multiplied by {0}.", dataCurveFit.WeightInfinityReplacementFiniteMaxFactor), AnalysisLoggerLevel.Detailed);
            }
        }

        /// <summary>
        /// Extension method that builds a single-quoted, JSON-like string under an unquoted
        /// userdefined key. With one estimate named a, expression 1, no Max or Min, and method
        /// expression a*x, the result is
        /// {userdefined:{'Estimates':[{'Name':'a','Expression':'1'}],'Expression':'a*x'}}. Max is
        /// written before Min, and each appears only when non-empty.
        /// </summary>
        public static string BuildJson(this Method bestFitMethod)
        {
            var estimateResult = new List<string>();

            if (bestFitMethod.Estimate != null)
            {
                foreach (var estimate in bestFitMethod.Estimate)
                {
                    var currentEstimateString = "{";
                    currentEstimateString += $"'Name':'{estimate.Name}'";
                    currentEstimateString += $",'Expression':'{estimate.Expression}'";
                    if (string.IsNullOrEmpty(estimate.Max) == false)
                        currentEstimateString += $",'Max':'{estimate.Max}'";
                    if (string.IsNullOrEmpty(estimate.Min) == false)
                        currentEstimateString += $",'Min':'{estimate.Min}'";
                    currentEstimateString += "}";

                    estimateResult.Add(currentEstimateString);
                }
            }

            var result = string.Join(",", estimateResult);

            // Each estimate adds at least "{...}", so result is empty only when Estimate is null
            // or has no items; in that case the Estimates key is left out.
            if (!string.IsNullOrEmpty(result))
                return $"{{userdefined:{{'Estimates':[{result}],'Expression':'{bestFitMethod.Expression}'}}}}";

            return $"{{userdefined:{{'Expression':'{bestFitMethod.Expression}'}}}}";
            
        }

        /// <summary>
        /// settings is dynamic, so its members are bound at run time. It must expose
        /// WeightInfinityResolutionSpecified, WeightInfinityResolution,
        /// WeightInfinityReplacementFiniteMaxFactorSpecified and
        /// WeightInfinityReplacementFiniteMaxFactor. Any resolution other than AnyValue is treated
        /// as ReplaceWithFiniteMax. When the resolution is not specified, the fit is left
        /// unchanged.
        /// </summary>
        public static void SetWeightInfinityResolution(this CurveFitBase curveFit, dynamic settings)
        {
            if (!settings.WeightInfinityResolutionSpecified)
                return;
            Weighting.InfinityWeightResolution infinityWeightResolution = settings.WeightInfinityResolution == CurveFitWeightInfinityResolution.AnyValue
                ? Weighting.InfinityWeightResolution.AnyValue
                : Weighting.InfinityWeightResolution.ReplaceWithFiniteMax;
            // ReplaceWithFiniteMax is applied only together with a specified factor, so the
            // resolution and its factor are always set as a pair.
            if (infinityWeightResolution == Weighting.InfinityWeightResolution.ReplaceWithFiniteMax &&
                settings.WeightInfinityReplacementFiniteMaxFactorSpecified)
            {
                curveFit.WeightInfinityResolution = infinityWeightResolution;
                curveFit.WeightInfinityReplacementFiniteMaxFactor = (double)settings.WeightInfinityReplacementFiniteMaxFactor;
            }
            else
            {
                // Reaching this point with ReplaceWithFiniteMax means no factor was given, so the
                // fit keeps its existing settings.
                if (infinityWeightResolution != Weighting.InfinityWeightResolution.AnyValue)
                    return;
                curveFit.WeightInfinityResolution = infinityWeightResolution;
            }
        }

        /// <summary>
        /// Publishes each coefficient as a transform output variable, using 1-based transform,
        /// plate and output matrix numbers. Each is logged at Summary level and also registered on
        /// the evaluator provider under its parameter name, so later expressions can use it.
        /// Goodness measures follow the same path under their short dictionary key, and only for
        /// types in GoodnessParametersUserInputName.
        /// </summary>
        internal static void AddTransformFitOutputVariables(CurveFitBase curveFit, EvaluatorProvider evaluatorProvider, TransformOutputData transformOutputData, Logger.IAnalysisLogger logger, int transformIndex, int plateIndex, int outputMatrixIndex)
        {
            if (curveFit.FitParameters != null)
            {
                foreach (FitParameter fitParameter in curveFit.FitParameters)
                {
                    transformOutputData.TransformOutputVariables.Add(TransformOutputData.TransformOutputVariable.Create(fitParameter.Parameter, fitParameter.Value, transformIndex + 1, plateIndex + 1, outputMatrixIndex + 1));
                    // Last() reads back the variable just added, so the log shows its
                    // ReferenceName as built by Create.
                    logger.WriteCalculationLog(string.Format("TOV added: {0} = {1}", transformOutputData.TransformOutputVariables.Last().ReferenceName, transformOutputData.TransformOutputVariables.Last().Value), AnalysisLoggerLevel.Summary);
                    evaluatorProvider.AddCurrentVariable(fitParameter.Parameter, fitParameter.Value);
                }
            }
            if (curveFit.GoodnessMeasures == null)
                return;
            foreach (GoodnessMeasure goodnessMeasure in curveFit.GoodnessMeasures)
            {
                if (GoodnessParametersUserInputName.ContainsValue(goodnessMeasure.Type))
                {
                    // ContainsValue has already confirmed a match, so the reverse FirstOrDefault
                    // lookup returns a real key, such as "aic" for Aic.
                    transformOutputData.TransformOutputVariables.Add(TransformOutputData.TransformOutputVariable.Create(GoodnessParametersUserInputName.FirstOrDefault(x => x.Value == goodnessMeasure.Type).Key, goodnessMeasure.Value, transformIndex + 1, plateIndex + 1, outputMatrixIndex + 1));
                    logger.WriteCalculationLog(string.Format("TOV added: {0} = {1}", transformOutputData.TransformOutputVariables.Last().ReferenceName, transformOutputData.TransformOutputVariables.Last().Value), AnalysisLoggerLevel.Summary);
                    evaluatorProvider.AddCurrentVariable(GoodnessParametersUserInputName.FirstOrDefault(x => x.Value == goodnessMeasure.Type).Key, goodnessMeasure.Value);
                }
            }
        }

        /// <summary>
        /// A null customization is replaced by a default one, so the parse and apply steps below
        /// always have an object to read. Only the units of the requested axis are parsed, and the
        /// parsed numbers are discarded. The calls serve as a format check that throws
        /// InvalidTransformConfigurationException for non-numeric text. Empty text passes. The axis
        /// values themselves are then applied by ReportConverter.ApplyCustomizationToAxis.
        /// </summary>
        internal static ChartTypeAxis CreateChartTypeAxis(ChartTypeAxisType axisType, string title, ChartCustomization chartCustomization, bool isVertical, string transformName, int transformId)
        {
            if (chartCustomization == null)
                chartCustomization = new ChartCustomization();
            var axis = new ChartTypeAxis
            {
                Id = isVertical ? ChartTypeAxisID.Vertical : ChartTypeAxisID.Horizontal,
                Type = axisType,
                Title = title
            };

            CurveFitHelper.TryParseTransformValue(isVertical ? chartCustomization.YAxisMajorUnits : chartCustomization.XAxisMajorUnits, transformName,
                transformId, "'Major Units'");
            CurveFitHelper.TryParseTransformValue(isVertical ? chartCustomization.YAxisMinorUnits : chartCustomization.XAxisMinorUnits, transformName,
                transformId, "'Minor Units'");

            ReportConverter.ApplyCustomizationToAxis(axis, chartCustomization, isVertical);
            return axis;
        }

        /// <summary>
        /// Stricter than ValidateTransformCustomization: when a crossing mode is Value, an empty
        /// crossing value gives NaN and triggers the "Specify" exception. Non-numeric text throws
        /// earlier, inside TryParseReportValue. The four unit fields are only checked for format,
        /// and empty units are accepted. A null customization passes.
        /// </summary>
        internal static void ValidateReportCustomization(ChartCustomization chartCustomization, string reportName, string reportId)
        {
            if (chartCustomization == null)
                return;
            if (chartCustomization.VerticalAxisCrosses == CurveFitAxisCrosses.Value &&
                double.IsNaN(CurveFitHelper.TryParseReportValue(chartCustomization.VerticalAxisCrossesValue, reportName, reportId, "'Y Crosses X at Value'")))
                throw new InvalidReportContentConfigurationException("'Specify Y Crosses X at Value'")
                {
                    ReportElementId = reportId,
                    ReportElementName = reportName
                };
            if (chartCustomization.HorizontalAxisCrosses == CurveFitAxisCrosses.Value &&
                double.IsNaN(CurveFitHelper.TryParseReportValue(chartCustomization.HorizontalAxisCrossesValue, reportName, reportId, "'X Crosses Y at Value'")))
                throw new InvalidReportContentConfigurationException("Specify 'X Crosses Y at Value'")
                {
                    ReportElementId = reportId,
                    ReportElementName = reportName
                };

            CurveFitHelper.TryParseReportValue(chartCustomization.XAxisMajorUnits, reportName,
                reportId, "'X Axis Major Units'");
            CurveFitHelper.TryParseReportValue(chartCustomization.XAxisMinorUnits, reportName,
                reportId, "'X Axis Minor Units'");
            CurveFitHelper.TryParseReportValue(chartCustomization.YAxisMajorUnits, reportName,
                reportId, "'Y Axis Major Units'");
            CurveFitHelper.TryParseReportValue(chartCustomization.YAxisMinorUnits, reportName,
                reportId, "'Y Axis Minor Units'");
        }

        /// <summary>
        /// Unlike the report check, an empty crossing value is accepted here, because
        /// TryParseTransformValue returns NaN without throwing. Only non-numeric text is rejected.
        /// </summary>
        internal static void ValidateTransformCustomization(ChartCustomization chartCustomization, string transformName, int transformId)
        {
            if (chartCustomization == null)
                return;
            if (chartCustomization.VerticalAxisCrosses == CurveFitAxisCrosses.Value)
                CurveFitHelper.TryParseTransformValue(chartCustomization.VerticalAxisCrossesValue, transformName, transformId, "'Y Crosses X at Value'");
            if (chartCustomization.HorizontalAxisCrosses == CurveFitAxisCrosses.Value)
                CurveFitHelper.TryParseTransformValue(chartCustomization.HorizontalAxisCrossesValue, transformName, transformId, "'X Crosses Y at Value'");

            CurveFitHelper.TryParseTransformValue(chartCustomization.XAxisMajorUnits, transformName,
                transformId, "'X Axis Major Units'");
            CurveFitHelper.TryParseTransformValue(chartCustomization.XAxisMinorUnits, transformName,
                transformId, "'X Axis Minor Units'");
            CurveFitHelper.TryParseTransformValue(chartCustomization.YAxisMajorUnits, transformName,
                transformId, "'Y Axis Major Units'");
            CurveFitHelper.TryParseTransformValue(chartCustomization.YAxisMinorUnits, transformName,
                transformId, "'Y Axis Minor Units'");
        }

        /// <summary>
        /// Three outcomes: empty or null gives NaN, meaning "not set"; parsable text gives its
        /// value, so "2.5" yields 2.5; anything else throws. For "abc" with valueName "'Minor
        /// Units'", the message begins "'Minor Units' have incorrect format". double.TryParse here
        /// uses the current culture.
        /// </summary>
        private static double TryParseTransformValue(string value, string transformName, int transformNumber, string valueName)
        {
            double result;
            if (string.IsNullOrEmpty(value))
                return double.NaN;
            if (double.TryParse(value, out result))
                return result;
            throw new InvalidTransformConfigurationException(string.Format(ParseErrorFormatString, valueName))
            {
                TransformNumber = transformNumber,
                TransformName = transformName
            };
        }

        /// <summary>
        /// Same three outcomes as TryParseTransformValue, but failures carry the report element id
        /// and name instead of the transform number.
        /// </summary>
        private static double TryParseReportValue(string value, string reportName, string reportId, string valueName)
        {
            double result;
            if (string.IsNullOrEmpty(value))
                return double.NaN;
            if (double.TryParse(value, out result))
                return result;
            throw new InvalidReportContentConfigurationException(string.Format(ParseErrorFormatString, valueName))
            {
                ReportElementId = reportId,
                ReportElementName = reportName
            };
        }

        /// <summary>
        /// Crossing modes are converted by integer cast from CurveFitAxisCrosses to AxisCrosses, so
        /// the two enums must keep matching numeric values. Unspecified modes default to
        /// DataSeriesAtX for the horizontal axis and DataSeriesAtY for the vertical axis. Width and
        /// height are copied unconditionally. The title and legend settings are copied only when
        /// specified, and legends set no Specified flag on chartType.
        /// </summary>
        internal static void AddChartTypeCustomization(ChartCustomization chartCustomization, ChartType chartType, string transformName, int transformId)
        {
            if (chartCustomization == null)
                chartCustomization = new ChartCustomization();

            chartType.HorizontalAxisCrosses = chartCustomization.HorizontalAxisCrossesSpecified
                ? (AxisCrosses)((int)chartCustomization.HorizontalAxisCrosses)
                : AxisCrosses.DataSeriesAtX;
            chartType.HorizontalAxisCrossesSpecified = chartCustomization.HorizontalAxisCrossesSpecified;

            chartType.VerticalAxisCrosses = chartCustomization.VerticalAxisCrossesSpecified
                ? (AxisCrosses)((int)chartCustomization.VerticalAxisCrosses)
                : AxisCrosses.DataSeriesAtY;
            chartType.VerticalAxisCrossesSpecified = chartCustomization.VerticalAxisCrossesSpecified;

            // The mode is tested after the defaults above, so a crossing value is parsed only when
            // Value was explicitly specified. An empty value then stores NaN.
            if (chartType.VerticalAxisCrosses == AxisCrosses.Value)
                chartType.VerticalAxisCrossesValue = CurveFitHelper.TryParseTransformValue(
                    chartCustomization.VerticalAxisCrossesValue, transformName, transformId,
                    "'Y Crosses X at Value'");
            if (chartType.HorizontalAxisCrosses == AxisCrosses.Value)
                chartType.HorizontalAxisCrossesValue = CurveFitHelper.TryParseTransformValue(
                    chartCustomization.HorizontalAxisCrossesValue, transformName, transformId,
                    "'X Crosses Y at Value'");

            chartType.ChartWidth = chartCustomization.ChartWidth;
            chartType.ChartHeight = chartCustomization.ChartHeight;

            if (chartCustomization.ShowTitleSpecified)
            {
                chartType.ShowTitle = chartCustomization.ShowTitle;
                chartType.ShowTitleSpecified = true;
            }
            if (chartCustomization.ShowLegendsSpecified)
                chartType.LegendShow = chartCustomization.ShowLegends;
        }

        /// <summary>
        /// Reuses the given customization, or creates one, and always stamps the transform type.
        /// When processor data is supplied, an empty X-axis format is filled from the first output
        /// matrix and an empty Y-axis format from the first input matrix. Formats that are already
        /// set are kept. A null result from GetFormatting leaves the format unset.
        /// </summary>
        internal static ChartCustomization UpdateCustomization(ChartCustomization currentCustomization, CustomizationOriginalTransformType customizationType, MatrixTransformAnalysisTransformsTransform transform = null, NormeRex.MatrixTransform.Analysis.ProcessorData.IProcessorData processorData = null)
        {
            var chartCustomization = currentCustomization ?? new ChartCustomization();
            chartCustomization.TransformType = customizationType;

            if (processorData != null)
            {
                if (string.IsNullOrEmpty(chartCustomization.XAxisNumberFormat) &&
                    transform?.Matrices?.Output?.Any() == true)
                {
                    string firstOutputID = transform.Matrices.Output.First().Id;

                    chartCustomization.XAxisNumberFormat = GetFormatting(firstOutputID, processorData);
                }

                if (string.IsNullOrEmpty(chartCustomization.YAxisNumberFormat) &&
                    transform?.Matrices?.Input?.Any() == true)
                {
                    string firstInputID = transform.Matrices.Input.First().Id;

                    chartCustomization.YAxisNumberFormat = GetFormatting(firstInputID, processorData);
                }
            }

            return chartCustomization;
        }

        /// <summary>
        /// Only a matrix setting whose formatting type is specified and equals Decimal yields a
        /// pattern. A precision of 3 gives "0.000", and a precision of 0 or below gives "0". An
        /// unknown id, a missing setting or any other type returns null.
        /// </summary>
        private static string GetFormatting(string id, IProcessorData processorData)
        {
            if (processorData.MatricesInfo.ContainsKey(id))
            {
                var matrixSetting = processorData.MatricesInfo[id].MatrixSetting;

                var numericalFormatting = matrixSetting?.NumericalFormatting;
                if (numericalFormatting != null &&
                    numericalFormatting.TypeSpecified &&
                    numericalFormatting.Type == NumericalFormattingType.Decimal)
                {
                    if (numericalFormatting.Precision <= 0)
                    {
                        return "0";
                    }
                    return $"0.{new string('0', (int)numericalFormatting.Precision)}";
                }
            }

            return null;
        }

        /// <summary>
        /// Sets error bars on the point from its replicate values. For MinMax with Y=5 and values
        /// {3,5,8}, ErrorPlus is 3 and ErrorMinus is 2; Max and Min throw on an empty collection.
        /// SampleSD needs at least two values, otherwise the point keeps no error bars. For
        /// SampleCV, a 10% CV at Y=50 gives ErrorBoth 5. None, and any value not listed, leave the
        /// point unchanged.
        /// </summary>
        internal static void AddPointErrorBars(ErrorBarsType errorBars, ReportChartSeriesPoint point, ICollection<double> values)
        {
            switch (errorBars)
            {
                case ErrorBarsType.None:
                    break;
                case ErrorBarsType.MinMax:
                    point.ErrorPlus = values.Max() - point.Y;
                    point.ErrorMinus = point.Y - values.Min();
                    point.ErrorPlusSpecified = point.ErrorMinusSpecified = true;
                    break;
                case ErrorBarsType.SampleSD:
                    if (values.Count < 2)
                    {
                        return;
                    }

                    point.ErrorBoth = StatisticHelpers.SampleStandardDeviation(values);
                    point.ErrorBothSpecified = true;
                    break;
                case ErrorBarsType.SampleStandardError:
                    point.ErrorBoth = StatisticHelpers.SampleStandardError(values);
                    point.ErrorBothSpecified = true;
                    break;
                case ErrorBarsType.SampleCV:
                    // SamplePercentageCV returns a percentage, so dividing by 100 turns it into a
                    // fraction before it is scaled by Y.
                    var CVValue = StatisticHelpers.SamplePercentageCV(values) / 100;
                    point.ErrorBoth = point.Y * CVValue;
                    point.ErrorBothSpecified = true;
                    break;
            }
        }

    }
}
