/*
 * Turns a transform curve fit result into a flat list of named analysis variables: each fit
 * parameter's value, its upper, lower and center confidence bounds when the interval is computed,
 * then goodness-of-fit measures that have a user-facing name. Build stores the fit result and
 * sample group name in properties for one call, and the helpers read them from there. Each value
 * is converted through the injected TransformVariableBuilder with the same sample group name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Analysis;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Transforms
{
    public class TransformFitVariableBuilder
    {
        private readonly TransformVariableBuilder _transformVariableBuilder;

        public TransformFitVariableBuilder(TransformVariableBuilder transformVariableBuilder)
        {
            _transformVariableBuilder = transformVariableBuilder;
        }

        private TransformVariableBuilder TransformVariableBuilder => _transformVariableBuilder;

        /// <summary>
        /// FitResult and SampleGroupName hold per-call state and are set only while Build is
        /// running.
        /// </summary>
        private TransformCurveFitResult FitResult {get; set;}

        private string SampleGroupName { get; set; }

        public IReadOnlyList<NamedItem<AnalysisVariable>> Build(TransformCurveFitResult fitResult, string sampleGroupName = null)
        {
            try
            {
                FitResult = fitResult;
                SampleGroupName = sampleGroupName;
                // ToArray must run here, because the helper sequences are lazy: deferred
                // enumeration would otherwise happen after the finally block has set FitResult to
                // null.
                return BuildFitResultVariables().ToArray();
            }
            finally
            {
                // Cleared even when building throws, so the fit result is not referenced after the
                // call returns.
                FitResult = null;
                SampleGroupName = null;
            }
        }

        private IEnumerable<NamedItem<AnalysisVariable>> BuildFitResultVariables()
        {
            return BuildFitParameterVariables().Concat(BuildGoodnessMeasureVariables());
        }

        private IEnumerable<NamedItem<AnalysisVariable>> BuildFitParameterVariables()
        {
            // A null FitParameters yields no parameter variables instead of throwing; the same
            // applies to GoodnessMeasures below.
            return FitResult.FitParameters?.SelectMany(BuildFitParameterVariables) 
                   ?? Enumerable.Empty<NamedItem<AnalysisVariable>>();
        }

        /// <summary>
        /// For a parameter "a" with a computed interval, this yields "a", "a_ciu", "a_cil" and
        /// "a_cic" in that order; without one, it yields only "a".
        /// </summary>
        private IEnumerable<NamedItem<AnalysisVariable>> BuildFitParameterVariables(FitParameter fitParameter)
        {
            var value = TransformVariableBuilder.Build(fitParameter.Parameter, fitParameter.Value, SampleGroupName);
            yield return new NamedItem<AnalysisVariable>(fitParameter.Parameter, value);
            if (fitParameter.ConfidenceInterval.IsComputed)
            {
                yield return CreateFitConfidenceIntervalUpper(fitParameter);
                yield return CreateFitConfidenceIntervalLower(fitParameter);
                yield return CreateFitConfidenceIntervalCenter(fitParameter);
            }
        }

        private NamedItem<AnalysisVariable> CreateFitConfidenceIntervalUpper(FitParameter fitParameter)
        {
            var name = fitParameter.Parameter + "_ciu";
            return CreateUncertaintyVariable(name, fitParameter.ConfidenceInterval.UpperBound);
        }

        private NamedItem<AnalysisVariable> CreateFitConfidenceIntervalLower(FitParameter fitParameter)
        {
            var name = fitParameter.Parameter + "_cil";
            return CreateUncertaintyVariable(name, fitParameter.ConfidenceInterval.LowerBound);
        }

        private NamedItem<AnalysisVariable> CreateFitConfidenceIntervalCenter(FitParameter fitParameter)
        {
            var name = fitParameter.Parameter + "_cic";
            return CreateUncertaintyVariable(name, fitParameter.ConfidenceInterval.Center);
        }

        private IEnumerable<NamedItem<AnalysisVariable>> BuildGoodnessMeasureVariables()
        {
            return FitResult.GoodnessMeasures?.SelectMany(BuildGoodnessMeasureVariables)
                   ?? Enumerable.Empty<NamedItem<AnalysisVariable>>();
        }

        private IEnumerable<NamedItem<AnalysisVariable>> BuildGoodnessMeasureVariables(GoodnessMeasure goodnessMeasure)
        {
            // Only measure types found among the dictionary's values produce a variable, named by
            // the matching key; if several keys map to one type, the first in enumeration order is
            // used.
            if (CurveFitHelper.GoodnessParametersUserInputName.ContainsValue(goodnessMeasure.Type))
            {
                var name = CurveFitHelper.GoodnessParametersUserInputName.FirstOrDefault(keyValue => keyValue.Value == goodnessMeasure.Type).Key;
                yield return CreateUncertaintyVariable(name, goodnessMeasure.Value);
            }
        }

        /// <summary>
        /// Used for the confidence bounds and goodness measures; the same name serves as both the
        /// variable's name and the item's name.
        /// </summary>
        private NamedItem<AnalysisVariable> CreateUncertaintyVariable(string name, double value)
        {
            var variable = TransformVariableBuilder.Build(name, value, SampleGroupName);
            return new NamedItem<AnalysisVariable>(name, variable);
        }
    }
}
