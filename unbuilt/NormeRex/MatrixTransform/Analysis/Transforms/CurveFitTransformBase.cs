/*
 * Turns a fitted curve into per-position results and evaluation rows. CalculateOutputMatrix logs
 * the fit, records its method strings as output values, and then predicts a value for each used
 * sample group through CalculateConcentrationsOfSamplesFromCurveFit. Before each prediction is
 * stored, ApplyCustomFlagLabels checks it against the configured flag rules. Positions that were
 * excluded, failed to predict or matched a rule get a label in CustomFlagLabels.
 * CalculateFitEvaluationTable evaluates configured expressions against the fit and fills an
 * evaluation table. Named results from those evaluations become output variables and are also
 * registered with EvaluatorProvider. Subclasses can hook in by overriding AddPointOnChart,
 * AddEvaluationPointToPlot and GetEvaluatorWithParameter.
 */
extern alias MAAnalysisExpressionsNet40;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using MAAnalysisExpressionsNet40::NormeRex.Analysis.Expressions;
using NormeRex.MatrixTransform.Analysis.Helpers;

using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using Extreme.Mathematics;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.PlugIns.Elements;

using NormeRex.MatrixTransform.Analysis.TransformData;
using NormeRex.MatrixTransform.Analysis.TransformOutputData;

using Math = System.Math;

using NormeRex.PlugIns;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    /// <summary>
    /// Base for transforms that predict values from a curve fit. Subclasses set PredictInput,
    /// CalculateFrom and CustomFlagsRules before the calculation methods run.
    /// </summary>
    public abstract class CurveFitTransformBase : TransformBase
    {
        /// <summary>
        /// When this is Y, each input value is treated as a y and CalculateX predicts x from it.
        /// With any other value, CalculateY predicts y from an x input.
        /// </summary>
        protected MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFitPredictInput PredictInput { get; set; }
        /// <summary>
        /// When this is null, or its Flag list is null, no custom flag rules are evaluated and
        /// ApplyCustomFlagLabels returns false.
        /// </summary>
        protected CurveFitFlags CustomFlagsRules;
        protected CurveFitCalculateFrom CalculateFrom { get; set; }
        /// <summary>
        /// Maps a position id from LayoutDetails.GetPositionId to a label in invariant form.
        /// Entries come from three places: excluded positions, failed predictions and matching flag
        /// rules. Dictionary.Add throws for a key that is already present, so each position id can
        /// receive one label per run.
        /// </summary>
        protected Dictionary<string, string> CustomFlagLabels = new Dictionary<string, string>();
        protected readonly List<int> PointsOnCurve = new List<int>();

        protected CurveFitTransformBase(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails) : base(transform, layoutDetails)
        {
        }

        /// <summary>
        /// Runs the reporting steps around a prediction and then returns the predicted matrix with
        /// the excluded results added back in. OutputMatrixInfo must hold at least one entry,
        /// because First() is called several times.
        /// </summary>
        internal IMatrix<double> CalculateOutputMatrix(Matrix1D<double> matrix, CurveFitBase curveFit, FitInfo fitSettings)
        {
            // An infinite weight is only reported to the user here. The fit itself is left as it
            // is.
            if (curveFit.WeightsCalculated != null && curveFit.WeightsCalculated.Any(double.IsInfinity))
            {
                Logger.ShowSaam(PluginSaamMessageInfo.StandardCurveFitWeightMethodinfinite, $"Standard Curve Fit transform is configured with weight method {AnalysisControlHelper.GetWeightMethodString(fitSettings.WeightMethod)}. This results a calibrator with infinite weight which may unexpectedly skew the fit.");
            }

            // Linear regressions log their parameters by the names "m" and "c". Every other fit
            // type is logged through CurveFitHelper instead.
            if (curveFit is LinearRegression)
            {
                var slope = curveFit.FitParameters.ByParameter("m").Value;
                var intercept = curveFit.FitParameters.ByParameter("c").Value;
                Logger.WriteCalculationLog($"Linear regression results: slope={slope}, intercept={intercept}.", AnalysisLoggerLevel.Detailed);
            }
            else
            {
                CurveFitHelper.LogFitData(Logger, curveFit);
            }

            CurveFitHelper.WriteWeightInfinityResolutionToLog(Logger, curveFit);

            // Each of the four output values is keyed with 1-based transform, plate and output
            // matrix indices. For example, TransformIndex 0 is stored as 1.
            TransformOutputData.TransformOutputValues.Add(
                new TransformOutputValue(TransformIndex + 1,
                    PlateIndex + 1,
                    OutputMatrixInfo.First().Index + 1,
                    "FitMethodStr", fitSettings.FitMethodStr));

            TransformOutputData.TransformOutputValues.Add(
                new TransformOutputValue(TransformIndex + 1,
                    PlateIndex + 1,
                    OutputMatrixInfo.First().Index + 1,
                    "FitMethodDisplayName", fitSettings.FitMethodDisplayName));

            TransformOutputData.TransformOutputValues.Add(
                new TransformOutputValue(TransformIndex + 1,
                    PlateIndex + 1,
                    OutputMatrixInfo.First().Index + 1,
                    "WeightMethodStr", fitSettings.WeightMethodStr));

            TransformOutputData.TransformOutputValues.Add(
                new TransformOutputValue(TransformIndex + 1,
                    PlateIndex + 1,
                    OutputMatrixInfo.First().Index + 1,
                    "EquationInverse", fitSettings.EquationInverse));

            // Prediction runs first. The excluded results are then merged into its output, using
            // the input matrix and the excluded positions.
            return CalculateConcentrationsOfSamplesFromCurveFit(matrix, curveFit).AddExcludedResults(matrix, GetExcludedResults(), GetExcludedPosition());
        }

        /// <summary>
        /// Builds a new matrix that holds a prediction for each usable position of each used sample
        /// group. Positions that are not predicted stay empty, and any flags from the input matrix
        /// carry over.
        /// </summary>
        private Matrix1D<double> CalculateConcentrationsOfSamplesFromCurveFit(Matrix1D<double> matrix, CurveFitBase curveFit)
        {
            // Starts from an empty clone, so positions that are never predicted stay empty in the
            // result.
            var copyMatrix = matrix.CloneAsEmptyMatrix();
            var usedTypes = GetUsedTypes();

            var hasErrors = false;
            var hasSuccess = false;
            // Only groups that are marked IsUsed and whose TypeId appears in GetUsedTypes are
            // evaluated.
            foreach (var type in SampleGroups.Where(x => x.IsUsed && usedTypes.Contains(x.TypeId)))
            {
                PointsOnCurve.Contains(type.TypeId);

                var sampleName = GetSampleName(type);
                Logger.WriteCalculationLog($"Evaluation of {sampleName}.", AnalysisLoggerLevel.Detailed);

                var allPositions = LayoutDetails.Positions(ContainerIndex, type).ToList();
                // A position is kept only if it has points, is not flagged itself, and its first
                // point exists and is not flagged. Comparing with "== false" also drops positions
                // whose first point is null.
                var positions = allPositions
                    .Where(x =>
                        matrix[x].HasPoints
                        && !matrix[x].IsFlagged
                        && matrix[x].FirstOrDefault()?.IsFlagged == false)
                    .ToList();

                // Position indices are 0-based, but GetPositionId takes a 1-based number, so index
                // 0 is looked up as 1.
                var positionIds = positions.Select(x => LayoutDetails.GetPositionId((uint)(x + 1))).ToList();
                var positionIdsText = string.Join(", ", positionIds);
                Logger.WriteCalculationLog($"Positions: {positionIdsText}.", AnalysisLoggerLevel.Detailed);

                // Every position that failed the filter above receives the output matrix's custom
                // flag label, even when that label is blank.
                var excludedPositionsIds = allPositions.Where(x => !positions.Contains(x)).ToList();
                if (excludedPositionsIds.Count > 0)
                {
                    var label = OutputMatrixInfo.First().CustomFlagLabel.TranslateFromCurrentToInvariant();
                    excludedPositionsIds.ForEach(x =>
                        CustomFlagLabels.Add(LayoutDetails.GetPositionId((uint)(x + 1)), label));
                }

                // The group is skipped when every position is excluded. This includes a group that
                // has no positions at all, where both counts are 0.
                if (excludedPositionsIds.Count != allPositions.Count)
                {
                    // In Sample mode the group gets one prediction from the average of its values.
                    // Any other mode predicts each position on its own.
                    if (CalculateFrom == CurveFitCalculateFrom.Sample)
                    {
                        var values = matrix.GetValuesByPositions(positions).ToList();

                        var valuesText = string.Join(", ", values);
                        Logger.WriteCalculationLog($"Values: {valuesText}.", AnalysisLoggerLevel.Detailed);

                        if (values.Count != 0)
                        {
                            // For example, values 2.0 and 4.0 average to 3.0, and that single 3.0
                            // is passed to the curve.
                            var inputValue = values.Average();
                            Logger.WriteCalculationLog($"Values average: {inputValue}.", AnalysisLoggerLevel.Detailed);

                            var result = PredictInput == MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFitPredictInput.Y
                                ? curveFit.CalculateX(inputValue)
                                : curveFit.CalculateY(inputValue);

                            // The rules are checked before the success test, so Input-type rules
                            // can still flag a group whose prediction failed.
                            var isPositionFlagged = ApplyCustomFlagLabels(inputValue, result, positionIds, sampleName);

                            if (result.Success)
                            {
                                hasSuccess = true;

                                Logger.WriteCalculationLog($"Result: {result.Result}.", AnalysisLoggerLevel.Detailed);
                                // The same predicted value is written to every kept position of
                                // the group, each carrying the rule flag.
                                copyMatrix.SetValueByPositions(positions, result.Result, isPositionFlagged);

                                // The chart always receives points as (x, y). When predicting from
                                // Y, the result is the x coordinate and the input is the y.
                                if (PredictInput == MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFitPredictInput.Y)
                                {
                                    AddPointOnChart(type.TypeId, result.Result, inputValue);
                                }
                                else
                                {
                                    AddPointOnChart(type.TypeId, inputValue, result.Result);
                                }
                            }
                            else
                            {
                                hasErrors = true;
                                WriteToErrorAndCalculationLog($"Evaluation of {sampleName} failed. {sampleName} is flagged.");

                                // The general label is a fallback. It is used only when no flag
                                // rule already labelled these positions and the label is not
                                // blank.
                                var label = OutputMatrixInfo.First().CustomFlagLabel.TranslateFromCurrentToInvariant();
                                if (!isPositionFlagged && !string.IsNullOrWhiteSpace(label))
                                {
                                    positionIds.ForEach(x => CustomFlagLabels.Add(x, label));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Per-position mode predicts from each position's first point value, not
                        // from an average.
                        for (var i = 0; i < positions.Count; i++)
                        {
                            var positionId = LayoutDetails.GetPositionId((uint)(positions[i] + 1));
                            var inputValue = matrix[positions[i]].First().Value;

                            var result = PredictInput == MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFitPredictInput.Y
                                ? curveFit.CalculateX(inputValue)
                                : curveFit.CalculateY(inputValue);

                            // The position id is passed as the name, so the rule log lines refer
                            // to the single position.
                            var isPositionFlagged = ApplyCustomFlagLabels(inputValue, result, new List<string>() {positionId}, positionId);

                            if (result.Success)
                            {
                                hasSuccess = true;

                                Logger.WriteCalculationLog($"Position {positionId} input value = {inputValue}, calculated result = {result.Result}.",
                                    AnalysisLoggerLevel.Detailed);
                                // Replaces the empty position with a new one that holds the result
                                // and the rule flag.
                                copyMatrix[positions[i]] = new Position1D<double>(result.Result) {IsFlagged = isPositionFlagged};

                                if (PredictInput == MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFitPredictInput.Y)
                                {
                                    AddPointOnChart(type.TypeId, result.Result, inputValue);
                                }
                                else
                                {
                                    AddPointOnChart(type.TypeId, inputValue, result.Result);
                                }
                            }
                            else
                            {
                                hasErrors = true;

                                // Unlike Sample mode, a failure here is written only to the
                                // calculation log.
                                Logger.WriteCalculationLog($"Calculation of {positionId} failed. {positionId} is flagged.", AnalysisLoggerLevel.Detailed);

                                var label = OutputMatrixInfo.First().CustomFlagLabel.TranslateFromCurrentToInvariant();
                                if (!isPositionFlagged && !string.IsNullOrWhiteSpace(label))
                                {
                                    // The fallback label is added only for this position, and only
                                    // when no rule flagged it and the label is not blank.
                                    CustomFlagLabels.Add(positionId, label);
                                }
                            }
                        }
                    }
                }
            }

            // The warning is shown only when some predictions succeeded and others failed. When
            // every prediction fails, only the log entries are written.
            if (hasErrors & hasSuccess)
            {
                Logger.ShowSaam(PluginSaamMessageInfo.StandardCurveFitSampleOutsideOfTheRange
                    , "Some of the samples are outside of the quantification range of the curve (i.e. their concentrations cannot be calculated from the curve). These samples have been flagged.");
            }

            // Any position flagged in the input matrix is flagged in the output as well, whether
            // or not it was predicted.
            for (var i = 0; i < matrix.Count; i++)
            {
                if (matrix[i].IsFlagged)
                {
                    copyMatrix[i].IsFlagged = true;
                }
            }

            return copyMatrix;
        }

        /// <summary>
        /// Does nothing here. Called with (x, y) for each successful prediction so subclasses can
        /// chart it.
        /// </summary>
        protected virtual void AddPointOnChart(int typeId, double x, double y)
        {
        }

        /// <summary>
        /// Checks the rules in order and stops at the first one whose condition is true. The
        /// matching rule's label is stored for every position id in the list, and true is returned.
        /// Returns false if no rule matches or if there are no rules.
        /// </summary>
        private bool ApplyCustomFlagLabels(double inputValue, PredictResult calculatedResult, List<string> positionsIdsList, string sampleName)
        {
            if (CustomFlagsRules?.Flag == null)
            {
                return false;
            }

            Logger.WriteCalculationLog($"Evaluating custom flag label rules for {sampleName}.", AnalysisLoggerLevel.Detailed);
            // "x" is registered with the value NaN before the evaluator is obtained, so rule
            // conditions can refer to x. Each rule then sets the real value.
            EvaluatorProvider.AddCurrentVariable("x", double.NaN);
            var evaluator = GetEvaluatorWithParameter();
            foreach (var rule in CustomFlagsRules.Flag)
            {
                // Predicted-type rules need a valid result, so they are skipped when the
                // prediction failed.
                if (!calculatedResult.Success && rule.Type == CurveFitFlagsFlagType.Predicted)
                {
                    continue;
                }

                // Input-type rules test the value passed to the curve. Every other rule type tests
                // the predicted result.
                var x = rule.Type == CurveFitFlagsFlagType.Input ? inputValue : calculatedResult.Result;
                evaluator.SetVariableValue("x", x);
                double value;
                // EvaluateSafe reports failure through a non-empty returned message. A rule that
                // cannot be evaluated is logged and skipped, not treated as false.
                var result = EvaluatorHelper.EvaluateSafe(evaluator, rule.Condition, out value);

                if (!string.IsNullOrWhiteSpace(result))
                {
                    Logger.WriteErrorLog($"Cannot evaluate condition for custom flag label. Error: {result}", AnalysisLoggerLevel.Detailed);
                    continue;
                }

                // if successfully evaluated result is true
                if (Math.Abs(value - 1) < 0.001)
                {
                    // A condition counts as true when its value is within 0.001 of 1. For example,
                    // 0.9995 matches, but 0 or 2 do not.
                    Logger.WriteCalculationLog($"Custom flag label rule was successfully evaluated. {sampleName} is flagged.", AnalysisLoggerLevel.Detailed);
                    Logger.WriteCalculationLog("Evaluation of custom flag label rules finished.", AnalysisLoggerLevel.Detailed);

                    // The "{x}" placeholder in the label is replaced with the tested value in
                    // current-culture format, and the whole label is then translated to invariant
                    // form.
                    var currentCultureLabel = rule.Label.Replace("{x}", FormatValueAsOutputMatxix(x, CultureInfo.CurrentCulture));
                    var label = currentCultureLabel.TranslateFromCurrentToInvariant();
                    positionsIdsList.ForEach(p =>
                    {
                        CustomFlagLabels.Add(p, label);

                    });

                    return true;
                }
            }

            Logger.WriteCalculationLog($"Not found any successfully evaluated conditions. {sampleName} is not flagged", AnalysisLoggerLevel.Detailed);
            Logger.WriteCalculationLog("Evaluation of custom flag label rules finished.", AnalysisLoggerLevel.Detailed);
            return false;
        }

        /// <summary>
        /// Evaluates each configured expression, adds one table row per evaluation, and registers
        /// named successful results as output variables. Evaluations run in array order. A null
        /// array adds nothing.
        /// </summary>
        protected void CalculateFitEvaluationTable(CurveFitBase curveFit, CurveFitEvaluationsEvaluation[] evaluations, EvaluationTable evalTable)
        {
            if (evaluations != null)
                foreach (var evaluation in evaluations)
                {
                    double evalExpression;

                    // A new evaluator is obtained for each evaluation, so variables registered by
                    // earlier evaluations can be seen when GetEvaluatorWithParameter builds it.
                    var evaluatorWithParameter = GetEvaluatorWithParameter();
                    string errorMessage = EvaluatorHelper.EvaluateSafe(evaluatorWithParameter, evaluation.Expression,
                        out evalExpression);

                    switch (evaluation.Type)
                    {
                        // A Parameter evaluation reports the expression value directly and does
                        // not use the curve.
                        case CurveFitEvaluationsEvaluationType.Parameter:

                            FitEvaluationParameterType(evalTable, evaluation, errorMessage, evalExpression);
                            break;

                        default:

                            // For Y evaluations the expression gives a y, and CalculateX finds the
                            // matching x. Every other non-Parameter type treats the expression as
                            // an x and finds y.
                            var dependentVariable = evaluation.Type == CurveFitEvaluationsEvaluationType.Y ? "y" : "x";
                            var calculatedVariable = dependentVariable == "y" ? "x" : "y";

                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                Logger.WriteCalculationLog($"{dependentVariable} = {evaluation.Expression} = {evalExpression}",
                                    AnalysisLoggerLevel.Summary);
                            }
                            else
                            {
                                Logger.WriteCalculationAndErrorLog($"{dependentVariable} = {evaluation.Expression}: {errorMessage}",
                                    AnalysisLoggerLevel.Summary);
                            }

                            // Stays 0 when the expression or the curve calculation fails. In that
                            // case it is not used as a result, because errorMessage is set.
                            double evalCalculatedValue = 0;
                            string resultString;

                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                var result = evaluation.Type == CurveFitEvaluationsEvaluationType.Y
                                    ? curveFit.CalculateX(evalExpression)
                                    : curveFit.CalculateY(evalExpression);

                                if (result.Success)
                                {
                                    evalCalculatedValue = result.Result;
                                }
                                else
                                {
                                    // A failed curve calculation replaces the empty error message,
                                    // so the row and the log report the curve's error.
                                    errorMessage = result.ErrorMessage;
                                }
                            }

                            // On error the result text is the message itself. Otherwise X
                            // evaluations, whose result is a y, use FormatValueAsInputMatxix, and
                            // all other types use FormatValueAsDefault.
                            resultString = !string.IsNullOrEmpty(errorMessage)
                                ? errorMessage
                                : (evaluation.Type == CurveFitEvaluationsEvaluationType.X ? FormatValueAsInputMatxix(evalCalculatedValue) : FormatValueAsDefault(evalCalculatedValue));

                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                Logger.WriteCalculationLog(
                                    $"{calculatedVariable} at ({dependentVariable} = {evalExpression}) = {resultString}",
                                    AnalysisLoggerLevel.Summary);
                                // The point is always built as (x, y), so the arguments are
                                // swapped for Y evaluations. Unnamed evaluations are labelled
                                // "Calculated point".
                                var evalPoint = evaluation.Type == CurveFitEvaluationsEvaluationType.Y ?
                                    new StandardCurveFit.EvaluationPoint(evalCalculatedValue, evalExpression,
                                        $"{calculatedVariable} at ({dependentVariable} = {evalExpression}) = {resultString}",
                                        string.IsNullOrEmpty(evaluation.Name) ? "Calculated point" : evaluation.Name)
                                    :
                                        new StandardCurveFit.EvaluationPoint(evalExpression, evalCalculatedValue,
                                        $"{calculatedVariable} at ({dependentVariable} = {evalExpression}) = {resultString}",
                                        string.IsNullOrEmpty(evaluation.Name) ? "Calculated point" : evaluation.Name);
                                // The point is plotted only when Plot is both specified and true.
                                if (evaluation.PlotSpecified && evaluation.Plot)
                                {
                                    AddEvaluationPointToPlot(evalPoint);
                                }
                            }
                            else
                            {
                                Logger.WriteCalculationAndErrorLog(
                                    $"{calculatedVariable} at ({dependentVariable} = {evalExpression}): {errorMessage}",
                                    AnalysisLoggerLevel.Summary);
                            }

                            var description = !string.IsNullOrEmpty(evaluation.Description)
                                ? evaluation.Description
                                : evaluation.Expression;

                            if (evaluation.Type == CurveFitEvaluationsEvaluationType.Y)
                            {
                                // Only Y evaluations, whose result is an x value, get the units
                                // appended to their description.
                                description += " " + GetUnits();
                            }

                            evalTable.TableData.Rows.Add(new EvaluationTableData.Row()
                            {
                                Description = description,
                                Result = resultString,
                                IsError = !string.IsNullOrEmpty(errorMessage)
                            });

                            // A name is registered only for a successful result, so failed
                            // evaluations never create a variable.
                            if (!string.IsNullOrEmpty(evaluation.Name) && string.IsNullOrEmpty(errorMessage))
                            {
                                AddEvaluationVariable(evaluation.Name, evalCalculatedValue);
                            }

                            break;
                    }
                }
        }

        /// <summary>
        /// Adds a row with the raw expression value or the error message. On success, a named
        /// expression becomes an output variable.
        /// </summary>
        private void FitEvaluationParameterType(EvaluationTable evalTable, CurveFitEvaluationsEvaluation evaluation, string errorMessage, double result)
        {
            evalTable.TableData.Rows.Add(new EvaluationTableData.Row()
            {
                Description = !string.IsNullOrEmpty(evaluation.Description) ? evaluation.Description : evaluation.Expression,
                Result =  string.IsNullOrEmpty(errorMessage) ? FormatValueAsDefault(result):errorMessage,
                IsError =  !string.IsNullOrEmpty(errorMessage)
            });
            if (string.IsNullOrEmpty(errorMessage))
            {
                if (!string.IsNullOrEmpty(evaluation.Name))
                    AddEvaluationVariable(evaluation.Name, result);
                Logger.WriteCalculationLog($"Expression {evaluation.Expression} = {result}", AnalysisLoggerLevel.Summary);
            }
            else
            {
                Logger.WriteCalculationAndErrorLog($"Expression {evaluation.Expression}: {errorMessage}", AnalysisLoggerLevel.Summary);
            }
        }

        /// <summary>
        /// Does nothing here. Subclasses override it to draw evaluation points that requested
        /// plotting.
        /// </summary>
        internal virtual void AddEvaluationPointToPlot(StandardCurveFit.EvaluationPoint evalPoint)
        {
        }


        /// <summary>
        /// Subclasses may override this to supply an evaluator with extra parameters. By default it
        /// returns the base evaluator.
        /// </summary>
        protected virtual Evaluator GetEvaluatorWithParameter()
        {
            return GetEvaluator();
        }

        protected void AddEvaluationVariable(string name, double value)
        {
            // Output variables use the same 1-based transform, plate and first-output-matrix
            // indices as the output values in CalculateOutputMatrix.
            int extensionIndex = OutputMatrixInfo.First().Index;

            TransformOutputData.TransformOutputVariables.Add(TransformOutputVariable.Create(name, value, TransformIndex + 1, PlateIndex + 1, extensionIndex + 1));
            Logger.WriteCalculationLog($"TOV added: {TransformOutputData.TransformOutputVariables.Last().ReferenceName} = {TransformOutputData.TransformOutputVariables.Last().Value}", AnalysisLoggerLevel.Summary);

            // Registering the name with EvaluatorProvider makes the value available as a variable
            // in later expressions.
            EvaluatorProvider.AddCurrentVariable(name, value);
        }
    }
}
