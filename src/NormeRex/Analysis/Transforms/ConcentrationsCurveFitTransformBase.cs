/*
 * Turns a fitted standard curve into a per-sample output matrix and into named curve evaluations,
 * recording provenance and variables on the analysis outputs. CalculateOutputMatrix first records
 * the fit method, weighting and inverse equation as transform properties. It then runs one
 * composite calculator (curve prediction, out-of-range check, flag labels) over each used sample
 * of an included type, writing results and flags into a matrix shaped like the input.
 * CalculateFitEvaluations evaluates expressions, optionally through the curve in either direction.
 * Named results go into a shared variable dictionary, so any evaluator built later can refer to
 * them.
 */
using NormeRex.Analysis.SampleTable;
using NormeRex.Common;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.TransformDataCaching;
using App.Concentrations;
using System;
using System.Collections.Generic;
using System.Linq;
using Evd = NormeRex.Data.Xml.CurveEvaluationType;
using SampleInfo = NormeRex.Data.Layout.LayoutDetails.SampleInfo;
using BaseLayout = NormeRex.Data.Layout.LayoutDetails.BaseLayout;
using Extreme.Mathematics.Curves;

namespace NormeRex.Analysis.Transforms
{
    /// <summary>
    /// Base for transforms that read concentrations off a fitted curve; subclasses set the
    /// protected settings below before the calculation methods run.
    /// </summary>
    public abstract class ConcentrationsCurveFitTransformBase<T> : CurveFitTransformBase<T> where T: ITransformSessionData
    {
        /// <summary>
        /// Passed to CurveFitPredictor when the sample calculator is built.
        /// </summary>
        protected CurveFitCalculateFrom CalculateFrom { get; set; }
        /// <summary>
        /// Rules that CustomFlagLabelsEvaluator applies to give each sample a flag label.
        /// </summary>
        protected CurveFitFlags CustomFlagsRules { get; set; }
        /// <summary>
        /// Settings that OutOfRangeEvaluator uses to decide which samples are flagged.
        /// </summary>
        protected CurveFitOutOfRange CurveFitOutOfRange { get; set; }

        protected GeneralCurveFitSettingsPredictInput PredictInput { get; set; }
        
        /// <summary>
        /// Flag label per sample position id, filled while the output matrix is built; Add throws
        /// if the same id is added twice on this instance.
        /// </summary>
        protected readonly Dictionary<string, string> CustomFlagLabels = new Dictionary<string, string>();

        /// <summary>
        /// Named values from earlier evaluations and fit results; each evaluator from
        /// GetEvaluatorWithParameter starts from these.
        /// </summary>
        private Dictionary<String, double> EvaluationVariables { get; } = new Dictionary<String, double>();

        protected ConcentrationsCurveFitTransformBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {   
		}

        /// <summary>
        /// Provenance is written before the matrix is built, so it is recorded even if the sample
        /// calculation later throws.
        /// </summary>
        internal IMatrix<double> CalculateOutputMatrix(Matrix1D<double> minFittedCurveInputs, ITransformCurveFit transformCurveFit)
        {
            AddTransformProvenanceProperties(transformCurveFit);

            return GetNewOutputMatrix(minFittedCurveInputs, transformCurveFit);
        }

        private void AddTransformProvenanceProperties(ITransformCurveFit transformCurveFit)
        {
            AnalysisOutputs.TransformProperties.AddRange(GetFitTransformProperties(transformCurveFit));
        }

        private IEnumerable<TransformProperty> GetFitTransformProperties(ITransformCurveFit transformCurveFit)
        {
            // All indexes are stored one-based; the output z index is taken from the first output
            // matrix, which must exist.
            yield return new TransformProperty(ZTransformIndex + 1, ZContainerIndex + 1,
                OutputMatrices.First().ZIndex + 1, "FitMethodStr", transformCurveFit.FitInfo.FitMethodString);
            yield return new TransformProperty(ZTransformIndex + 1, ZContainerIndex + 1,
                OutputMatrices.First().ZIndex + 1, "FitMethodDisplayName", transformCurveFit.FitInfo.FitMethodDisplayName);
            yield return new TransformProperty(ZTransformIndex + 1, ZContainerIndex + 1,
                OutputMatrices.First().ZIndex + 1, "WeightMethodStr", transformCurveFit.FitInfo.WeightMethodStr);
            yield return new TransformProperty(ZTransformIndex + 1, ZContainerIndex + 1,
                OutputMatrices.First().ZIndex + 1, "EquationInverse", transformCurveFit.FitInfo.EquationInverse);
        }

        private Matrix1D<double> GetNewOutputMatrix(Matrix1D<double> minFittedCurveInputs, ITransformCurveFit transformCurveFit)
        {
            // The factory gets the inputs, so the output has the same length and the flag loop
            // below can index both by i.
            var output = GetOutputMatrixFactory()
                .Create<Matrix1D<double>>(minFittedCurveInputs);

            // Materialized once because the sequence is read three times below and building it
            // creates a calculator and resets CurrentLog per sample.
            var indexesByResults
                = GetSamples(minFittedCurveInputs, transformCurveFit)
                    .ToArray();

            // Warns only on a mix: for example, 3 flagged and 5 unflagged results warn, but all 8
            // flagged do not.
            if (indexesByResults.Any(r => r.Item.IsFlagged) && indexesByResults.Any(r => !r.Item.IsFlagged))
            {
                WarnSomeSamplesOutsideOfTheRange();
            }

            var fittedCurveOutputs = indexesByResults.Aggregate(
                output,
                (o, x) =>
                {
                    // A failed prediction keeps the factory's position and only flags it.
                    if (!x.Item.IsSuccessful)
                    {
                        o[x.Index].IsFlagged = true;
                    }
                    else
                    {
                        var position = new Position1D<double>(x.Item.Result) {IsFlagged = x.Item.IsFlagged};
                        o[x.Index] = position;
                    }
                    // Position ids are one-based, so index 0 maps to position 1.
                    var sampleId = LayoutDetailsExtensions.GetPositionId(LayoutDetails, (uint)(x.Index + 1));
                    CustomFlagLabels.Add(sampleId, x.Item.FlagLabel);
                    return o;
                }
            );

            //flagged response in the source matrix should be respected
            for (int i = 0; i < minFittedCurveInputs.Count; i++)
            {
                // An input flag always carries over, even when prediction succeeded and the
                // calculator left the result unflagged.
                if (minFittedCurveInputs[i].IsFlagged)
                {
                    fittedCurveOutputs[i].IsFlagged = true;
                }
            }
            
            return fittedCurveOutputs;
        }

        private IEnumerable<IndexedItem<ComputeResult>> GetSamples(Matrix1D<double> minFittedCurveInputs, ITransformCurveFit transformCurveFit)
        {
            // One calculator serves all samples, so its evaluators hold the variables present at
            // this moment.
            var calculator = CreateSampleCalculator(minFittedCurveInputs, transformCurveFit);

            foreach (var sample in SampleGroups.Where(SampleForCalculation))
            {
                foreach (var result in GetSamples(sample, calculator))
                {
                    yield return result;
                }
            }
        }

        private IEnumerable<IndexedItem<ComputeResult>> GetSamples(SampleInfo sample, PositionFlagCalculator calculator)
        {
            // CurrentLog is switched to this sample's log; ToArray runs the evaluation now, before
            // the next sample reassigns it.
            CurrentLog = GetSampleLog(sample);

            return calculator.EvaluateSample(sample, CurrentLog)
                .ToArray();
        }

        private PositionFlagCalculator CreateSampleCalculator(Matrix1D<double> minFittedCurveInputs, ITransformCurveFit transformCurveFit)
        {
            var calculation = new CurveFitPredictor(minFittedCurveInputs, ZContainerIndex, transformCurveFit,
                OutputMatrix, LayoutDetails, CalculateFrom, PredictInput);

            // Two separate evaluators are built; each has the same variables plus miny and maxy
            // from the curve's input data.
            var sampleParser = new OutOfRangeEvaluator(GetEvaluatorWithParameter(transformCurveFit), transformCurveFit,
                CurveFitOutOfRange);

            var flagLabelsEvaluator =
                new CustomFlagLabelsEvaluator(GetEvaluatorWithParameter(transformCurveFit), CustomFlagsRules, OutputMatrix.NumericalFormatting);

            return new PositionFlagCalculator(sampleParser, flagLabelsEvaluator, calculation);
        }

        private void WarnSomeSamplesOutsideOfTheRange()
        {
            ShowSaam(
                MtaKnownNotifications.StandardCurveFitSampleOutsideOfTheRange,
                "Some of the samples are outside of the quantification range of the curve (i.e. their concentrations " +
                "cannot be calculated from the curve). These samples have been flagged.",
                NormeRex.PlugIns.Saam.SaamMessageType.Warning);
        }

        protected IEnumerable<CurveEvaluationResult> CalculateFitEvaluations(ITransformCurveFit transformCurveFit,
            IEvaluation[] evaluations)
        {
            // Being an iterator, nothing runs until enumerated; a failed fit or null array yields
            // an empty sequence.
            if (!transformCurveFit.FittedResult.IsSuccess || evaluations == null)
            {
                yield break;
            }

            ValidateEvaluations(evaluations);

            var evaluationsLog = TransformLogger.Write("Evaluations calculation", CalculationLogLevel.Detailed);

            foreach (var evaluation in evaluations)
            {
                string failureMessage;
                double evaluatedSource;

                // The evaluator is rebuilt for every evaluation, so a name stored by an earlier
                // evaluation can be used by a later expression.
                failureMessage
                    = GetEvaluatorWithParameter(transformCurveFit)
                        .TryEvaluateInCurrentCulture(evaluation.Expression, out evaluatedSource);

                // Parameter evaluations report the expression value itself and skip the curve.
                if (evaluation.Type == Evd.Parameter)
                {
                    yield return GetParameterOnlyResult(evaluationsLog, evaluation, failureMessage, evaluatedSource);
                    continue;
                }

                string evaluateLabel, evaluateParameterLabel;

                switch (evaluation.Type)
                {
                    // CalcX treats the expression as a y value and predicts x. For example, with
                    // input Y values from 0.1 to 2.0, "maxy/2" gives 1.0, and CalculateX(1.0)
                    // returns the x where the curve reaches 1.0.
                    case Evd.CalcX:
                        evaluateLabel = "y";
                        evaluateParameterLabel = "x";
                        break;
                    case Evd.CalcY:
                        evaluateLabel = "x";
                        evaluateParameterLabel = "y";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(evaluation.Type));
                }

                // A null or empty message from the evaluator means the expression evaluated.
                if (string.IsNullOrEmpty(failureMessage))
                {
                    evaluationsLog
                        .Write($"{evaluateLabel} = {evaluation.Expression} = {evaluatedSource}", CalculationLogLevel.Detailed);

                    var predictFromCurveResult = evaluation.Type == Evd.CalcX
                        ? transformCurveFit.CalculateX(evaluatedSource)
                        : transformCurveFit.CalculateY(evaluatedSource);

                    if (predictFromCurveResult.Success)
                    {
                        if (!string.IsNullOrEmpty(evaluation.Name))
                        {
                            AddEvaluationVariable(evaluation.Name, predictFromCurveResult.Result);
                        }

                        yield return CurveEvaluationResult.Successful(evaluation, evaluatedSource,
                            predictFromCurveResult.Result);
                        continue;
                    }

                    // A failed curve prediction falls through with the curve's error message, so
                    // it is logged and returned as a failure.
                    failureMessage = predictFromCurveResult.ErrorMessage;
                }
                else
                {
                    // An expression failure is logged here and again below, because failureMessage
                    // is still set.
                    evaluationsLog
                        .Write($"{evaluateLabel} = {evaluation.Expression}: {failureMessage}", CalculationLogLevel.Error);
                }

                if (!string.IsNullOrEmpty(failureMessage))
                {
                    evaluationsLog
                    .Write($"{evaluateParameterLabel} at ({evaluateLabel} = {evaluatedSource}): {failureMessage}", CalculationLogLevel.Error);
                }

                // Every failure path reaches this point and yields one Failed result per
                // evaluation, so the output keeps one entry per input evaluation.
                yield return CurveEvaluationResult.Failed(evaluation, failureMessage);
            }

        }

        private CurveEvaluationResult GetParameterOnlyResult(ICalculationLoggerBase log, IEvaluation evaluation,
            string resultError, double evaluatedSource)
        {
            // Only a successful, named expression is stored as a variable; unnamed ones are logged
            // and returned without storing.
            if (string.IsNullOrEmpty(resultError))
            {
                if (!string.IsNullOrEmpty(evaluation.Name))
                {
                    AddEvaluationVariable(evaluation.Name, evaluatedSource);
                }

                log.Write($"Expression '{evaluation.Expression}' = {evaluatedSource}", CalculationLogLevel.Detailed);

                return CurveEvaluationResult.Successful(evaluation, evaluatedSource);
            }

            log.Write($"Expression '{evaluation.Expression}': {resultError}", CalculationLogLevel.Error);

            return CurveEvaluationResult.Failed(evaluation, resultError);
        }

        protected virtual IContextualEvaluator GetEvaluatorWithParameter(ITransformCurveFit transformCurveFit)
        {
            // Stored variables are applied first, then miny and maxy. Min and Max throw
            // InvalidOperationException if InputData is empty.
            return 
                EvaluationVariables
                    .Aggregate(
                        GetEvaluator(),
                        (e, kv) => e.WithVar(kv.Key, kv.Value)
                    )
                    .WithVar("miny", transformCurveFit.InputData.Min(s => s.Y))
                    .WithVar("maxy", transformCurveFit.InputData.Max(s => s.Y))
                ;
        }

        protected void AddEvaluationVariable(string name, double value)
        {
            // The value is published to the analysis outputs and kept locally for later
            // evaluators. The indexer overwrites an existing name, so the latest value wins for
            // evaluators built afterwards.
            var tov = TovBuilder.Build(name, value, null);
            AnalysisOutputs.AddVariable(tov);

            EvaluationVariables[name] = value;
        }

        protected void AddEvaluationVariables(TransformCurveFitResult fitResult)
        {
            // Each fit variable goes to the outputs and into the same dictionary under its name,
            // replacing any earlier value with that name.
            foreach (var fitVariable in FitTovBuilder.Build(fitResult, null))
            {
                AnalysisOutputs.AddVariable(fitVariable.Item);

                EvaluationVariables[fitVariable.Name] = fitVariable.Item.Value;
            }
        }

        /// <summary>
        /// A sample takes part only if it is marked used and its type id is in UsedTypes.
        /// </summary>
        private bool SampleForCalculation(SampleInfo sampleInfo) => sampleInfo.IsUsed && UsedTypes.Contains(sampleInfo.TypeId);
    }
}
