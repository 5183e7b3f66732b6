/*
 * Reads one named value out of a curve fit at each kinetic position and writes it into column 0 of
 * the result matrix. The name is first looked up among the fit's parameters, then, by its
 * lowercased form, among goodness-of-fit measures through a table of user input names. If neither
 * holds it, or the fit returned no parameters, the position is left untouched and a summary log
 * entry explains why; only the first such entry for this instance is written. A NaN goodness value
 * flags the point instead of being stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.PlugIns;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;
using NormeRex.CurveFits.Data;
using NormeRex.PlugIns.CalculationLogging;


namespace Charting
{
    #region FIT PARAMETER
    internal sealed class XYReductionFitParameterSettings : PositionFitTransform<MatrixTransformAnalysisTransformsTransformSettingsXYReductionFitParameter>
    {
        public XYReductionFitParameterSettings(Transform transform, ITransformContext context)
            : base(transform, context) { }

        /// <summary>
        /// Set on the first failed lookup and never cleared, so later positions with the same
        /// problem skip logging. It does not stop later positions from being stored.
        /// </summary>
        bool parameterNotFound;

        #region Implemented abstract members of PositionFitTransform<MatrixTransformAnalysisTransformsTransformSettingsXYReductionFitParameter>
        private string Parameter { get { return TransformSettings.Parameter; } }
        protected override FitMethod FitMethod
        {
            get { return TransformSettings.FitMethod; }
        }
        protected override bool UsesEndpointFlags
        {
            get { return true; }
        }

        protected override void StoreFitResult(IMatrix<double> resultMatrix, int kineticPosition, TransformCurveFitResult fitResult)
        {

            // Both collections are needed, because the goodness fallback and the list of valid
            // names in the error message read them.
            if(fitResult.FitParameters == null || fitResult.GoodnessMeasures == null)
            {
                if (!parameterNotFound)
                    CurrentLog.Write(String.Format("{0} does not have parameters", this.FitMethod), CalculationLogLevel.Summary);

                parameterNotFound = true;
                return;
            }

            if (fitResult.FitParameters.ByParameter(this.Parameter) == null)
            {
                // The lowercased name must be a known user input key, and the fit must contain the
                // measure that key maps to; otherwise there is nothing to store.
                if (!CurveFitHelper.GoodnessParametersUserInputName.ContainsKey(this.Parameter.ToLower())
                    || !fitResult.GoodnessMeasures.Exists(m => m.Type == CurveFitHelper.GoodnessParametersUserInputName[this.Parameter.ToLower()]))
                {
                    if (!parameterNotFound)
                        CurrentLog.Write(String.Format("{0} is not a parameter of the {1}, valid parameters are {2}", this.Parameter, this.FitMethod,
                                                       RetrieveAvaliableStatistics(fitResult)), CalculationLogLevel.Summary);

                    parameterNotFound = true;
                    return;
                }
            }

            // Fit parameters take precedence over a goodness measure that shares the same name.
            if (fitResult.FitParameters.ByParameter(this.Parameter) != null)
            {
                var parameter = fitResult.FitParameters.ByParameter(this.Parameter);
                CurrentLog.Write(string.Format("Parameter {0} ({1}) = {2} +/- {3}", this.Parameter, parameter.Description, parameter.Value, parameter.ErrorValue), CalculationLogLevel.Detailed);
                resultMatrix.UpdatePointInKineticPosition(kineticPosition, 0, parameter.Value, parameter.Value, false);
            }
            else if (CurveFitHelper.GoodnessParametersUserInputName.ContainsKey(this.Parameter.ToLower()))
            {
                var statistic = CurveFitHelper.GoodnessParametersUserInputName[this.Parameter.ToLower()];
                var goodness = fitResult.GoodnessMeasures.ByMeasure(statistic);
                CurrentLog.Write(string.Format("Parameter {0} ({1}) = {2}", this.Parameter, goodness.ShortName, goodness.Value), CalculationLogLevel.Detailed);

                // A NaN measure is flagged rather than written, and the early return keeps any
                // number from being stored for that position.
                if (double.IsNaN(goodness.Value))
                {
                    CurrentLog.Write("Parameter " + this.Parameter + " value is NaN. Output position is flagged", CalculationLogLevel.Summary);

                    resultMatrix.FlagKineticPoint(kineticPosition, 0);
                    return;
                }

                resultMatrix.UpdatePointInKineticPosition(kineticPosition, 0, goodness.Value, goodness.Value, false);
                return;
            }
        }

        private string RetrieveAvaliableStatistics(TransformCurveFitResult fitResult)
        {
            // Keeps only the user input names whose mapped measure exists in this fit, so the
            // message lists only names that would succeed.
            IEnumerable<string> goodnessNames = from stat in CurveFitHelper.GoodnessParametersUserInputName.Where(stat => fitResult.GoodnessMeasures.Exists(m => m.Type == stat.Value)) select stat.Key;

            // Fit parameter names come first, followed by the available goodness names, all joined
            // with commas.
            return string.Join(", ", fitResult.FitParameters.Select(fp => fp.Parameter).ToList().Concat(goodnessNames));
        }

        protected override TransformSettingsExcludedResults GetExcludedResults()
        {
            return TransformSettingsExcludedResults.None;
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
                yield return setting;

            // Appended after the base settings, so the parameter name appears last in the listing.
            yield return "Parameter: " + FormatSettingStringValue(this.Parameter);
        }
        #endregion

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return BuildAnalysisControl(id, "Fit Parameter", "Position", true);
        }
    }


    #endregion
}
