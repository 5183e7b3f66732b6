/*
 * Fits a calibration curve to calibrator results and applies it to a one-dimensional input matrix,
 * reusing a cached fit when one exists under the session key. Execute takes the calibrators and
 * fit from the cache, or computes the calibrators and builds the fit from those without errors,
 * then runs the fit and builds the output matrix. On a cache miss it also computes per-sample
 * values from the fit and the curve evaluations, and stores everything in the cache.
 * ValidateSettings must run first: it creates the session when no cache exists and copies flag,
 * range and prediction settings into inherited fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using App.Concentrations;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;

using CurveFitData = NormeRex.CurveFits.Data.CurveFitData;

namespace NormeRex.Analysis.Transforms.GeneralCurveFitTransform
{
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once UnusedMember.Global
    public sealed class GeneralCurveFit : 
        ConcentrationsCurveFitTransformBase<GcfTransformSession>
    {
        public GeneralCurveFit(
            Data.Xml.Transform transform, 
            ITransformContext transformContext) : 
            base(transform, transformContext)
        {
            // no op
        }

        /// <summary>
        /// Settings are read through the cache, not from Transform.Settings, so they reflect the
        /// session's stored settings.
        /// </summary>
        private GeneralCurveFitSettings Settings => Cache.Settings;

        protected override IEnumerable<IMatrix<double>> Execute(
            IReadOnlyList<IMatrix<double>> inputMatrices, 
            out IEnumerable<IReportContent> reportContent, 
            out Dictionary<string, string> customFlagLabels)
        {
            // The fit is calculated on every execution, but the results are stored
            // only if they are not in the cache yet.
            var key = TransformSessionKeysGenerator.GCFKey();
            // The "as" cast yields null when the cached entry is of another type, and that is
            // handled as a cache miss.
            var cachedTransformData = GetCachedTransformData(key) as GcfTransformData;
            // Calibrators are computed only on a cache miss; a hit reuses the stored list.
            var calculatedCalibrators = cachedTransformData?.CalculatedCalibrators
                ?? CalculateCalibrators();

            // On a miss the fit is initialized from the calibrator points, so the fit and
            // calibrators come from the same source in both cases.
            var transformCurveFit = cachedTransformData?.TransformCurveFit
                ?? InitializeTransformCurveFit(CreateCurveFitData(calculatedCalibrators),
                    TransformLogger);

            // Only the first input matrix is used.
            var result = ExecuteFitCalculation(transformCurveFit, inputMatrices[0]);

            // Results are stored only on a miss, so an existing cache entry is never replaced by
            // this execution.
            if (cachedTransformData is null)
            {
                var curveEvalResult = RecalculateCurveEvaluationResult(transformCurveFit);
                // Sample data and curve evaluations are computed after ExecuteFitCalculation has
                // run the fit, because both read its fitted result.
                StoreResults(key, transformCurveFit, PerformSampleDataCalculation(transformCurveFit), curveEvalResult, calculatedCalibrators);
            }

            customFlagLabels = CustomFlagLabels;
            // This transform produces no report content.
            reportContent = Enumerable.Empty<IReportContent>();

            return result;
        }

        private IReadOnlyList<CalibratorCalculationResult> CalculateCalibrators()
        {
            var calculationModule = new CalibratorResultCalculator(TransformLogger, GetEvaluator());
            // ToArray materializes the results so the list kept in the cache is not re-enumerated
            // later.
            return calculationModule.GetCalibratorResults(Settings).ToArray();
        }

        private IReadOnlyList<IMatrix<double>> ExecuteFitCalculation(
            ITransformCurveFit transformCurveFit, IMatrix<double> inputData)
        {
            var fitResult = PerformFitCalculation(transformCurveFit, TransformLogger);
            // Evaluation variables are taken from the fitted result after the fit calculation has
            // run.
            AddEvaluationVariables(transformCurveFit.FittedResult);

            // The cast requires a Matrix1D input; any other matrix type throws
            // InvalidCastException.
            return ObjectExtensions.AsArray(CreateOutputMatrix(transformCurveFit, (Matrix1D<double>)inputData));
        }

        /// <summary>
        /// Checks if the input transform data is in cache and returns it.
        /// </summary>
        /// <returns>
        /// The calculated transform data if it already exists, otherwise null.
        /// </returns>
        private ITransformData GetCachedTransformData(string key)
        {
            const int firstIndexToCheck = 0;
            var existingCacheData = GetCachedTransformCurveFit(key);
            if (existingCacheData is null)
            {
                return null;
            }

            // Returns the first cached entry, or null when the list is missing or empty.
            return existingCacheData.ElementAtOrDefault(firstIndexToCheck);
        }

        private void StoreResults(string key,
            ITransformCurveFit transformCurveFit,
            IReadOnlyList<SampleGroupInfo> sampleDataProvider,
            IReadOnlyList<CurveEvaluationResult> curveEvalResult,
            IReadOnlyList<CalibratorCalculationResult> calibrators)
        {
            // The entry is tagged with ZContainerIndex along with the fit, sample groups,
            // evaluations and calibrators.
            var calculation = new GcfTransformData(ZContainerIndex, transformCurveFit, sampleDataProvider, curveEvalResult, calibrators);
            Cache.Add(key, calculation);
        }

        /// <summary>
        /// Calculates the sample data 
        /// </summary>
        /// <param name="transformCurveFit">Calculated fit</param>
        /// <returns>List of data for sample data calculation</returns>
        private IReadOnlyList<SampleGroupInfo> PerformSampleDataCalculation(ITransformCurveFit transformCurveFit)
        {
            var sampleDataProvider = CollectSampleGroups();
            Calculate(transformCurveFit, sampleDataProvider);
            return sampleDataProvider;
        }

        private IReadOnlyList<SampleGroupInfo> CollectSampleGroups()
        {
            var groupTransform = new ContainerGroupTransform(ProcessorData, ZTransformIndex);
            // Missing sample groups are added before the groups are read, so the returned list
            // includes them.
            groupTransform.AddMissingSampleGroups();
            return groupTransform.GetSampleGroups();
        }

        /// <summary>
        /// Executes sample data calculation using transform "original" sample data
        /// </summary>
        /// <param name="transformCurveFit">Calculated fit</param>
        /// <param name="sampleDataProvider">Sample groups to calculate</param>
        private void Calculate(ITransformCurveFit transformCurveFit, IReadOnlyList<SampleGroupInfo> sampleDataProvider)
        {
            // When the fit failed, CalcValue is left unchanged on every sample rather than set to
            // NaN.
            if (!transformCurveFit.FittedResult.IsSuccess)
            {
                return;
            }


            foreach (var group in sampleDataProvider)
            {
                foreach (var sampleData in group.Data)
                {
                    // Flagged samples get NaN. An unflagged sample gets the x that CalculateX
                    // returns for its value, or NaN when that inversion fails.
                    sampleData.CalcValue = sampleData.IsFlagged
                        ? double.NaN
                        : CalculateSampleData(transformCurveFit, sampleData.Value);
                }
            }
        }

        private double CalculateSampleData(ITransformCurveFit transformCurveFit, double value)
        {
            // CalculateX maps a response value back to the x axis of the fitted curve.
            var result = transformCurveFit.CalculateX(value);
            return result.Success
                ? result.Result
                : double.NaN;
        }

        protected override string GetFittingErrorMessage(CurveFitData data, string errorMessage, out string topicId)
        {
            topicId = null;

            var weightMethod = FitSettings.WeightMethod;
            string weightMethodString = FitHelper.GetWeightMethodString(weightMethod);

            // Values with absolute size below 1e-11 count as zero: X = 1e-12 triggers this
            // message, X = 1e-10 does not. Only the 1/x² weight methods are checked here.
            if (data.Any(p => Math.Abs(p.X) < 1e-11)
                && (FitSettings.WeightMethod == CurveFitWeightMethod.OneOverXSquared
                || FitSettings.WeightMethod == CurveFitWeightMethod.OneOverXSquaredTimesY))
            {
                return $"The weighting method {weightMethodString} is used with a concentration that has "
                    + "a value of zero. This cannot be computed. Consider user WeightInfinityResolution option.";
            }

            // The same zero test applies to Y for the 1/y² weight methods.
            if (data.Any(p => Math.Abs(p.Y) < 1e-11)
                && (FitSettings.WeightMethod == CurveFitWeightMethod.OneOverYSquared
                || FitSettings.WeightMethod == CurveFitWeightMethod.OneOverYSquaredTimesX))
            {
                return $"The weighting method {weightMethodString} is used with a concentration that has "
                    + "a value of zero. This cannot be computed. Please select a different weighting method for this data.";
            }

            // Any other failure gets a generic message followed by the error text from the fitter.
            return $"Unable to create curve fit with the current configuration." + "\r\n" + errorMessage;
        }

        private CurveFitData CreateCurveFitData(IReadOnlyList<CalibratorCalculationResult> calibrators)
        {
            return new CurveFitData(ConvertCalibratorResult(calibrators));
        }

        private IEnumerable<CurveFitData.CurveFitDataPoint> ConvertCalibratorResult(IReadOnlyList<CalibratorCalculationResult> calibrators)
        {
            foreach (var item in calibrators)
            {
                // Calibrators with errors are skipped, so the fit can have fewer points than there
                // are calibrators.
                if (item.HasErrors)
                {
                    continue;
                }

                // Each point takes its X and Y from the evaluated values of the calibrator's axes.
                double x = item.XAxis.EvaluatedValue;
                double y = item.YAxis.EvaluatedValue;

                yield return new CurveFitData.CurveFitDataPoint(x, y);
            }
        }

        private IMatrix<double> CreateOutputMatrix(ITransformCurveFit transformCurveFit, Matrix1D<double> inputMatrix)
        {
            if (!transformCurveFit.FittedResult.IsSuccess)
            {
                // A failed fit yields a copy of the input with empty points instead of calculated
                // values.
                return inputMatrix.CloneMatrixWithEmptyPoints();
            }

            return base.CalculateOutputMatrix(inputMatrix, transformCurveFit);
        }

        private IReadOnlyList<CurveEvaluationResult> RecalculateCurveEvaluationResult(ITransformCurveFit transformCurveFit)
        {
            // Evaluations come from the transform's XML settings. When those settings are missing
            // or of another type, an empty array is used.
            var settings = Transform.Settings?.Item as Data.Xml.GeneralCurveFitSettings;
            var evaluations = settings?.Evaluations ?? Array.Empty<CurveEvaluation>();
            return CalculateFitEvaluations(transformCurveFit, evaluations).ToArray();
        }

        protected override bool ValidateSettings(out string errorMessage)
        {
            errorMessage = string.Empty;

            // Validation and session creation run only when no cache exists; with a cache, the
            // stored settings are trusted as they are.
            if (!IsCacheExist)
            {
                if (!ValidateSettingsOfType<GeneralCurveFitSettings>(out errorMessage))
                {
                    return false;
                }

                // This cast relies on ValidateSettingsOfType having succeeded just above.
                var transformSettings = (GeneralCurveFitSettings)Transform.Settings.Item;
                CreateGcfTransformSession(transformSettings);
            }

            // Runs on both paths, so the inherited fields are set whether or not the session was
            // just created.
            SetInitialFields();

            return true;
        }

        private void CreateGcfTransformSession(GeneralCurveFitSettings settings)
        {
            var session = new GcfTransformSession(ZTransformIndex, settings);
            AnalysisSessionData.Add(ZTransformIndex, session);
        }

        private void SetInitialFields()
        {
            CustomFlagsRules = Cache.Settings.Flags;
            CurveFitOutOfRange = Cache.Settings.OutOfRange;
            CalculateFrom = Cache.Settings.CalculateFrom;
            // When PredictInput is not specified, Response is used as the default.
            PredictInput = Cache.Settings.PredictInputSpecified
                ? Cache.Settings.PredictInput
                : GeneralCurveFitSettingsPredictInput.Response;
        }
    }
}
