/*
 * Turns one XY curve fit per output position into a single output value: either a fit parameter
 * with the configured name or a goodness-of-fit measure looked up by a case-insensitive user name.
 * ValidateTransformSettings must run first, because it sets FitMethod and _parameter from the
 * XYReductionFitParameter settings. AddResultBasedOnFit then takes one position's fit and writes
 * its value into outMatrix at posIndex. If a fit lacks the data or the name matches nothing, an
 * error is logged once per instance through a shared flag, and that position gets no point.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYReductionFitParameter : XYFit
    {
        /// <summary>
        /// Set on the first failed lookup and never cleared, so later failing positions still
        /// return early but add no further log lines.
        /// </summary>
        private bool _fitErrorLogged;
        /// <summary>
        /// Compared as-is against fit parameter names, but lowercased before the goodness-measure
        /// name lookup.
        /// </summary>
        private string _parameter;

        public XYReductionFitParameter(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails) : base(transform, layoutDetails)
        {
        }

        protected override void AddResultBasedOnFit(dynamic outMatrix, int posIndex, CurveFitBase fitBase, string position)
        {
            // Both collections are needed for the checks below, so a fit missing either one is
            // skipped and adds no point to the matrix.
            if (fitBase.FitParameters == null || fitBase.GoodnessMeasures == null)
            {
                if (!_fitErrorLogged)
                {
                    WriteToErrorAndCalculationLog(string.Format("{0} does not have parameters.", FitMethod));
                }
                _fitErrorLogged = true;
                return;
            }

            // Rejects the name only if it is not a fit parameter and also not a usable goodness
            // measure. A known goodness name whose measure this fit did not produce is also
            // rejected here.
            if (fitBase.FitParameters.ByParameter(_parameter) == null &&
                (!CurveFitHelper.GoodnessParametersUserInputName.ContainsKey(_parameter.ToLower()) ||
                !fitBase.GoodnessMeasures.Exists(x => x.Type == CurveFitHelper.GoodnessParametersUserInputName[_parameter.ToLower()])))
            {
                if (!_fitErrorLogged)
                {
                    WriteToErrorAndCalculationLog(string.Format("{0} is not a parameter of the {1}, valid parameters are {2}.", _parameter, FitMethod, GetCsvListOfValidParameters(fitBase)));
                }
                _fitErrorLogged = true;
                return;
            }

            // A name that matches both a fit parameter and a goodness name takes this branch, so
            // the fit parameter wins.
            if (fitBase.FitParameters.ByParameter(_parameter) != null)
            {
                var fitParameters = fitBase.FitParameters.ByParameter(_parameter);
                Logger.WriteCalculationLog(string.Format("Parameter {0} ({1}) = {2} +/- {3}.", _parameter, fitParameters.Description, fitParameters.Value, fitParameters.ErrorValue), AnalysisLoggerLevel.Summary);
                MatrixHelper.AddCalculatedPoint(outMatrix, new List<int> { posIndex }, fitParameters.Value, fitParameters.Value);
            }
            else if (CurveFitHelper.GoodnessParametersUserInputName.ContainsKey(_parameter.ToLower()))
            {
                var goodnessMeasureType = CurveFitHelper.GoodnessParametersUserInputName[_parameter.ToLower()];
                var goodnessMeasure = fitBase.GoodnessMeasures.ByMeasure(goodnessMeasureType);
                Logger.WriteCalculationLog(string.Format("Parameter {0} ({1}) = {2}.", _parameter, goodnessMeasure.ShortName, goodnessMeasure.Value), AnalysisLoggerLevel.Summary);

                // A NaN measure adds an empty point instead of a numeric one, which is what the
                // log line calls flagged.
                if (double.IsNaN(goodnessMeasure.Value))
                {
                    Logger.WriteErrorLog(string.Format("Parameter {0} value is NaN. Output position {1} is flagged.", _parameter, position), AnalysisLoggerLevel.Detailed);
                    MatrixHelper.AddEmptyPoint(outMatrix, new List<int> { posIndex });
                }
                else
                {
                    MatrixHelper.AddCalculatedPoint(outMatrix, new List<int> { posIndex }, goodnessMeasure.Value, goodnessMeasure.Value);
                }
            }
        }

        private string GetCsvListOfValidParameters(CurveFitBase fitBase)
        {
            // Offers only the goodness names whose measure exists in this fit. They are listed
            // after the fit parameter names, joined with ", ".
            var fitValidParameters = CurveFitHelper.GoodnessParametersUserInputName.Where(x => fitBase.GoodnessMeasures.Exists(y => y.Type == x.Value)).Select(x => x.Key);
            return string.Join(", ", fitBase.FitParameters.Select(x => x.Parameter).ToList().Concat(fitValidParameters));
        }

        protected override bool ResultBasedOnFit
        {
            get { return true; }
        }

        protected override MatrixTransformAnalysisTransformsTransformSettingsExcludedResults GetExcludedResults()
        {
            // The literal 0 converts implicitly to this enum type, giving its zero value.
            return 0;
        }

        protected override bool ValidateTransformSettings()
        {
            if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReductionFitParameter>())
            {
                return false;
            }
            // The type check above is what lets settings be used here without a null test.
            var settings = Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsXYReductionFitParameter;
            FitMethod = settings.FitMethod;
            _parameter = settings.Parameter;
            return true;
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Fit Parameter", "Position", true);
        }
    }
}
