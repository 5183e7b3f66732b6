/*
 * Reduces each position to one value taken from a curve fit. That value is the named fit
 * parameter, or failing that, a goodness-of-fit measure whose lowercased name maps through
 * `CurveFitHelper.GoodnessParametersUserInputName`. The value goes to slot 0 of the position as
 * both X and Y. Configuration errors are logged only once per instance, and positions that hit one
 * are left as the output already holds them.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;
using NormeRex.Analysis.Transforms;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYReductionFitParameter
        : XYFitBase<TransformSettingsXYReductionFitParameter>
    {
        /// <summary>
        /// Shared by all positions: after the first configuration error is logged, later positions
        /// return silently.
        /// </summary>
        private bool _fitErrorLogged;

        private string Parameter => TransformSettings.Parameter;

        protected override FitMethod FitMethod => TransformSettings.FitMethod;

        protected override bool IsReduction => true;

        public XYReductionFitParameter(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        protected override void AddResultBasedOnFit(IMatrix<double> output, int zPositionIndex, TransformCurveFitResult fitResult)
        {
            // Without fit parameters or goodness measures, no value can be chosen, so nothing is
            // written.
            if (fitResult.FitParameters == null || fitResult.GoodnessMeasures == null)
            {
                if (!_fitErrorLogged)
                {
                    CurrentLog.Write($"{FitMethod} does not have parameters", CalculationLogLevel.Error);
                }

                _fitErrorLogged = true;
                return;
            }

            // Fit parameters take precedence; a goodness measure is looked up only when no
            // parameter has that name.
            if (fitResult.FitParameters.ByParameter(Parameter) == null)
            {
                if (!CurveFitHelper.GoodnessParametersUserInputName.ContainsKey(Parameter.ToLower()) ||
                    !fitResult.GoodnessMeasures.Exists(x => x.Type == CurveFitHelper.GoodnessParametersUserInputName[Parameter.ToLower()]))
                {
                    if (!_fitErrorLogged)
                    {
                        CurrentLog.Write($"{Parameter} is not a parameter of the {FitMethod}," +
                                         $" valid parameters are {GetCsvListOfValidParameters(fitResult)}", CalculationLogLevel.Error);
                    }

                    _fitErrorLogged = true;
                    return;
                }
            }
            if (fitResult.FitParameters.ByParameter(Parameter) != null)
            {
                FitParameter fitParameter = fitResult.FitParameters.ByParameter(Parameter);
                // Logs the parameter value with its error value before writing it.
                CurrentLog.Write($"Parameter {Parameter} ({fitParameter.Description}) = {fitParameter.Value} +/- {fitParameter.ErrorValue}", CalculationLogLevel.Info);
                output.UpdatePointInKineticPosition(zPositionIndex, 0, fitParameter.Value, fitParameter.Value);
                return;
            }

            if (!CurveFitHelper.GoodnessParametersUserInputName.ContainsKey(Parameter.ToLower()))
            {
                return;
            }
            // If it is measures, we take value of parameter from goodness measures
            var measureType = CurveFitHelper.GoodnessParametersUserInputName[Parameter.ToLower()];
            var measure = fitResult.GoodnessMeasures.ByMeasure(measureType);
            CurrentLog.Write($"Parameter {Parameter} ({measure.ShortName}) = {measure.Value}", CalculationLogLevel.Info);
            // The measure value is logged before this check, so a NaN is recorded and the slot is
            // flagged instead of written.
            if (double.IsNaN(measure.Value))
            {
                CurrentLog.Write($"Parameter {Parameter} value is NaN. Output position is flagged", CalculationLogLevel.Error);
                output.FlagKineticPoint(zPositionIndex, 0);
                return;
            }
            output.UpdatePointInKineticPosition(zPositionIndex, 0, measure.Value, measure.Value);
        }

        private string GetCsvListOfValidParameters(TransformCurveFitResult fitResult)
        {
            // The list of valid names shows the fit parameter names first, then the measure keys
            // whose types appear in this fit.
            IEnumerable<string> containedMeasures = CurveFitHelper.GoodnessParametersUserInputName
                .Where(x => fitResult.GoodnessMeasures.Exists(y => y.Type == x.Value)).Select(x => x.Key);
            var res = fitResult.FitParameters.Select(x => x.Parameter).ToList().Concat(containedMeasures);
            return string.Join(", ", res);
        }

        protected override TransformSettingsExcludedResults GetExcludedResults()
        {
            // Results from this transform are never excluded.
            return TransformSettingsExcludedResults.Never;
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (string setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }
            yield return "Parameter: " + FormatSettingStringValue(Parameter);
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Fit Parameter", "Position");
        }
    }
}
