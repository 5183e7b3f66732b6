/*
 * Fits a calibration curve to standard and zero sample groups and applies it to a one-dimensional
 * input matrix. ValidateSettings runs the checks, registers a session on first use and fills
 * Concentrations and other session fields. Execute builds a cache key from the curve container
 * index and reuses a cached fit when one exists. Otherwise it builds sample groups with
 * StandardCurveGroupBuilder, filters the points, fits, and caches the fit with its LLOQ/ULOQ and
 * fit evaluations. StandardData is shared state that the fit data, the back-calculation, the LOQ
 * and the sum-of-squares steps all read after Execute sets it.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using App.Concentrations;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.TransformDataCaching;
using SampleInfo = NormeRex.Data.Layout.LayoutDetails.SampleInfo;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using NormeRex.Common;
#endregion

namespace NormeRex.Analysis.Transforms.StandardCurveFitTransform
{
    public sealed class StandardCurveFit : ConcentrationsCurveFitTransformBase<ScfTransformSession>
    {
        /// <summary>
        /// Names of the evaluation variables registered here; each is skipped when a user-defined
        /// evaluation already has the same name.
        /// </summary>
        private const string LloqName = "LLOQ";
        private const string UloqName = "ULOQ";
        private const string SsrName = "SSR";
        private const string SscName = "SSC";

        /// <summary>
        /// Filled only by SetAnalysisSession after validation passes; the uncached path of
        /// GetStandardData and the error messages read it.
        /// </summary>
        private double[] concentrations;

        /// <summary>
        /// Assigned at the start of each Execute and read by FitToStandardData, GenerateQLs,
        /// AddBguEvaluations and GetAllData.
        /// </summary>
        private IReadOnlyList<SampleGroupInfo> standardData;

        public StandardCurveFit(Data.Xml.Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        private double[] Concentrations
        {
            get => concentrations;
            set => concentrations = value;
        }

        /// <summary>
        /// Comes from the session cache, not from Transform.Settings, which
        /// GetCurveEvaluationResults reads instead.
        /// </summary>
        private StandardCurveFitSettings cfSettings => Cache.Settings;

        private IReadOnlyList<SampleGroupInfo> StandardData
        {
            get => standardData;
            set => standardData = value;
        }

        protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            var key = CreateCacheKey();
            var cached = GetCachedCurveFitData(key);

            // Must come before CreateCurveFitData below, because FitToStandardData iterates
            // StandardData.
            StandardData = GetStandardData(cached);

            // On a cache hit the stored fit object is reused and no new fit data is built.
            var transformCurveFit = cached?.TransformCurveFit ?? InitializeTransformCurveFit(CreateCurveFitData(), TransformLogger);

            var outputMatrices = FitCurve(transformCurveFit, inputMatrices[0]);

            // Only a fresh fit is cached, and its evaluations are computed after FitCurve has
            // produced the fitted result they read.
            if (cached == null)
            {
                var evaluations = GetCurveEvaluationResults(transformCurveFit);
                CacheCurveFitData(key, transformCurveFit, evaluations);
            }

            customFlagLabels = CustomFlagLabels;
            reportContent = Enumerable.Empty<IReportContent>();

            return outputMatrices;
        }

        private IReadOnlyList<IMatrix<double>> FitCurve(ITransformCurveFit transformCurveFit, IMatrix<double> inputMatrix)
        {
            var sampleType = LayoutDetails.GetSampleType(cfSettings.StandardType);
            // Null when the layout has no sample type for the configured standard type.
            var concentrationsName = sampleType?.Name;

            var fittedCurve = PerformFitCalculation(transformCurveFit, TransformLogger, concentrationsName);
            // Refreshes the back-calculated values of the standards against the fit just
            // performed.
            UpdateFlaggedCalcValues(transformCurveFit, StandardData);

            AddEvaluationVariables(transformCurveFit.FittedResult);

            // The input is cast to Matrix1D, so any other matrix shape throws InvalidCastException
            // here.
            return IfSuccessCalculateY(transformCurveFit, (Matrix1D<double>)inputMatrix).AsArray();
        }

        private void CacheCurveFitData(string key, ITransformCurveFit transformCurveFit, IReadOnlyList<CurveEvaluationResult> evaluations)
        {
            // GetAllData also back-calculates the used sample groups, so the cached sample data
            // covers more than the standards.
            Cache.Add(key, new TransformData(LayoutDetails.GetCurveContainerIndex(ZContainerIndex), transformCurveFit, GetAllData(transformCurveFit), evaluations));
        }

        private ITransformData GetCachedCurveFitData(string key)
        {
            var curveFitDataSet = GetCachedTransformCurveFit(key);

            // Only the first cached entry is used; null when nothing is cached under the key.
            return curveFitDataSet?.ElementAtOrDefault(0);
        }

        private CurveFitData CreateCurveFitData()
        {
            var data = FitToStandardData(cfSettings.FitToStandard).ToList();

            // Walks backwards so RemoveAt does not shift the indices still to be visited.
            for (var i = data.Count - 1; i >= 0; i--)
            {
                var point = data[i];
                // Since && binds tighter than ||, a point is dropped if X ≤ 0 while an X transform
                // is set, or Y ≤ 0 while a Y transform is set. For example, (5, -0.2) is removed
                // when YTransform is not None, while (0, 3) is kept when XTransform is None.
                if (cfSettings.XTransform != CurveFitLogType.None && point.X <= 0 ||
                    cfSettings.YTransform != CurveFitLogType.None && point.Y <= 0)
                {
                    data.RemoveAt(i);
                }
            }

            return new CurveFitData(data);
        }

        /// <summary>
        /// Empty or flagged groups are skipped. In Points mode each unflagged replicate becomes its
        /// own point at the group's Parameter. Otherwise each group yields one point at its
        /// Average. A group of three replicates with one flagged gives 2 points in Points mode and
        /// 1 point in the other mode.
        /// </summary>
        private IEnumerable<CurveFitData.CurveFitDataPoint> FitToStandardData(MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard settings)
        {
            foreach (var sample in StandardData)
            {
                if (sample.EmptyOrFlagged)
                {
                    continue;
                }

                if (settings == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points)
                {
                    foreach (var point in sample.Data)
                    {
                        if (point.IsFlagged)
                        {
                            continue;
                        }

                        yield return new CurveFitData.CurveFitDataPoint(sample.Parameter, point.Value);
                    }
                }
                else
                {
                    yield return new CurveFitData.CurveFitDataPoint(sample.Parameter, sample.Average);
                }
            }
        }

        private IReadOnlyList<SampleGroupInfo> GetStandardData(ITransformData cacheData)
        {
            IReadOnlyList<SampleGroupInfo> standardData;
            if (cacheData != null)
            {
                // Cached sample data also holds the used groups added by GetAllData, so it is
                // filtered back to the standard and zero types.
                standardData = cacheData.SampleData
                                        .Where(sampleInfo => sampleInfo.Sample.TypeId == cfSettings.StandardType ||
                                                             sampleInfo.Sample.TypeId == cfSettings.ZeroType)
                                        .ToArray();
            }
            else
            {
                // Standard groups are added before zero groups, which fixes their order in
                // StandardData.
                var storage = new StandardCurveGroupBuilder(Concentrations, ProcessorData, ZTransformIndex, ZContainerIndex);
                storage.AddStandardGroups();
                storage.AddZeroGroups();
                standardData = storage.GetSampleGroups();
            }

            return standardData;
        }

        private IReadOnlyList<SampleGroupInfo> GetAllData(ITransformCurveFit transformCurveFit)
        {
            var usedData = GetUsedSampleGroups();
            UpdateFlaggedCalcValues(transformCurveFit, usedData);

            // Union keeps the standards first and drops any group equal, by default equality, to
            // one already present.
            return StandardData.Union(usedData).ToArray();
        }

        private IReadOnlyList<SampleGroupInfo> GetUsedSampleGroups()
        {
            var storage = new StandardCurveGroupBuilder(Concentrations, ProcessorData, ZTransformIndex, ZContainerIndex);
            storage.AddUsedSampleGroups();

            return storage.GetSampleGroups();
        }

        private void UpdateFlaggedCalcValues(ITransformCurveFit transformCurveFit, IReadOnlyList<SampleGroupInfo> allData)
        {
            // When the fit failed, CalcValue is left unchanged on every replicate.
            if (!transformCurveFit.FittedResult.IsSuccess)
            {
                return;
            }

            foreach (var sample in allData)
            {
                foreach (var replicate in sample.Data)
                {
                    // Flagged replicates get NaN; the others get the x back-calculated from their
                    // response, which is also NaN when the inverse fails.
                    replicate.CalcValue = replicate.IsFlagged ? double.NaN 
                                                              : CalculateX(transformCurveFit, replicate.Value);
                }
            }
        }

        private string CreateCacheKey()
        {
            // The key depends only on the curve container index, so containers resolving to the
            // same index share one cached entry.
            return TransformSessionKeysGenerator.SCFKey(LayoutDetails.GetCurveContainerIndex(ZContainerIndex));
        }

        protected override string GetFittingErrorMessage(CurveFitData data, string errorMessage, out string topicId)
        {
            var fitSettings = FitSettings;
            var weightMethod = fitSettings.WeightMethod;
            var methodStr = FitHelper.GetWeightMethodString(weightMethod);

            // Values with absolute value below 1e-11 count as zero. Only this branch sets a help
            // topic; every other path returns an empty topicId.
            var hasInvalidZeroConcentrationCalibrator = Concentrations.Any(x => Math.Abs(x) < 1e-11);
            if (hasInvalidZeroConcentrationCalibrator)
            {
                var currentWeightMethod = FitSettings.WeightMethod;
                if (currentWeightMethod == CurveFitWeightMethod.OneOverYSquaredTimesX || currentWeightMethod == CurveFitWeightMethod.OneOverYSquared)
                {
                    topicId = "C_Desktop\\E_MatrixTransformAnalysis\\Standard Curve Fit\\Zero Concentration Calibrator";
                    return string.Concat("The weighting method ", methodStr, " is used with a standard concentration that has a value of zero. This cannot be computed. Consider user WeightInfinityResolution option. <a>More...</a>");
                }
            }

            topicId = string.Empty;

            // This second check looks at the X values of the filtered fit data rather than at the
            // configured concentrations.
            var cannotFitZeroXValue = data.Any(x => Math.Abs(x.X) < 1e-11); 
            if (cannotFitZeroXValue)
            {
                var currentWeightMethod = FitSettings.WeightMethod;
                if (currentWeightMethod == CurveFitWeightMethod.OneOverXSquared || currentWeightMethod == CurveFitWeightMethod.OneOverXSquaredTimesY)
                {
                    return string.Concat("The weighting method ", methodStr, " is used with a standard concentration that has a value of zero. This cannot be computed. Please select a different weighting method for this data.");
                }
            }

            // Fallback message that appends the underlying fitting error on a new line.
            return string.Concat("Unable to create curve fit with the current configuration.", Environment.NewLine, errorMessage);
        }

        private IReadOnlyList<CurveEvaluationResult> GetCurveEvaluationResults(ITransformCurveFit transformCurveFit)
        {
            var settings = Transform.Settings?.Item as StandardCurveFitSettings;
            var evaluations = settings?.Evaluations;

            // Registers the SSR and SSC variables before the LOQ and fit evaluations are gathered.
            AddBguEvaluations(transformCurveFit, evaluations);

            // GenerateQLs is an iterator, so its LLOQ/ULOQ variables are registered only when
            // ToArray enumerates it.
            return GenerateQLs(transformCurveFit, evaluations).Union(CalculateFitEvaluations(transformCurveFit, evaluations))
                                                              .ToArray();
        }

        protected override IContextualEvaluator GetEvaluatorWithParameter(ITransformCurveFit transformCurveFit)
        {
            // Without a curve container (index -1), the evaluator uses the first container whose
            // UseCurveContainer is 0; otherwise it uses ZContainerIndex.
            var containerIndex = LayoutDetails.GetCurveContainerIndex(ZContainerIndex) == -1
                                     ? LayoutDetails.Containers.IndexOf(x => x.UseCurveContainer == 0)
                                     : ZContainerIndex;

            return base.GetEvaluatorWithParameter(transformCurveFit)
                       .ForContainer(containerIndex);
        }

        private IEnumerable<CurveEvaluationResult> GenerateQLs(ITransformCurveFit transformCurveFit, CurveEvaluation[] curveEvaluations)
        {
            var qls = new LoqCalculator(transformCurveFit, cfSettings).CalculateLoq(StandardData);
            // A singlet result yields no quantitation-limit evaluations at all.
            if (qls.IsSinglet)
            {
                yield break;
            }

            // LLOQ is added only when no configured evaluation is named LLOQ; the ULOQ check below
            // works the same way.
            if (curveEvaluations == null || curveEvaluations.All(e => !LloqName.Equals(e.Name)))
            {
                AddEvaluationVariable(LloqName, qls.LLOQ);
                yield return CreateLloqEvaluation(qls);
            }

            if (curveEvaluations == null || curveEvaluations.All(e => !UloqName.Equals(e.Name)))
            {
                AddEvaluationVariable(UloqName, qls.ULOQ);
                yield return CreateUloqEvaluation(qls);
            }
        }

        private CurveEvaluationResult CreateLloqEvaluation(StandardCurveFitLOQ quantitationLimits)
        {
            // The description is "LLOQ" followed by the units from GetUnits, and the value is the
            // computed limit.
            var evaluationResult = CurveEvaluationResult.Successful(new CurveEvaluation
                                                                    {
                                                                        Description = "LLOQ " + GetUnits(),
                                                                        Type = CurveEvaluationType.Parameter,
                                                                    }, quantitationLimits.LLOQ);

            return evaluationResult;
        }

        private CurveEvaluationResult CreateUloqEvaluation(StandardCurveFitLOQ quantitationLimits)
        {
            // Same construction as the LLOQ result, using the ULOQ value.
            var evaluationResult = CurveEvaluationResult.Successful(new CurveEvaluation
                                                                    {
                                                                        Description = "ULOQ " + GetUnits(),
                                                                        Type = CurveEvaluationType.Parameter,
                                                                    }, quantitationLimits.ULOQ);

            return evaluationResult;
        }

        private void AddBguEvaluations(ITransformCurveFit transformCurveFit, CurveEvaluation[] evaluations)
        {
            // Sums of squares over the standard data: SumSquaresReps feeds SSR and SumSquaresCurve
            // feeds SSC.
            var fitResult = new SumOfSquaresCalculator(transformCurveFit).CalculateSumOfSquares(StandardData);

            if (evaluations == null || evaluations.All(x => !SsrName.Equals(x.Name)))
            {
                AddEvaluationVariable(SsrName, fitResult.SumSquaresReps);
            }

            if (evaluations == null || evaluations.All(x => !SscName.Equals(x.Name)))
            {
                AddEvaluationVariable(SscName, fitResult.SumSquaresCurve);
            }
        }

        private IMatrix<double> IfSuccessCalculateY(ITransformCurveFit transformCurveFit, Matrix1D<double> m)
        {
            if (!transformCurveFit.FittedResult.IsSuccess)
            {
                // A failed fit still returns a matrix shaped like the input, with every point
                // empty.
                var matrix = MatrixExtensions.CloneMatrixWithEmptyPoints(m);

                return matrix;
            }

            return base.CalculateOutputMatrix(m, transformCurveFit);
        }

        private double CalculateX(ITransformCurveFit transformCurveFit, double y)
        {
            var predictResult = transformCurveFit.CalculateX(y);

            // An unsuccessful inverse prediction maps to NaN instead of its Result.
            if (!predictResult.Success)
            {
                return double.NaN;
            }

            return predictResult.Result;
        }

        protected override bool ValidateSettings(out string errorMessage)
        {
            errorMessage = string.Empty;
            
            // Settings type is checked and the session is registered only when no cache exists
            // yet; later runs reuse that session.
            if (!IsCacheExist)
            {
                if (!ValidateSettingsOfType<StandardCurveFitSettings>(out errorMessage))
                {
                    return false;
                }

                var settings = (StandardCurveFitSettings)Transform.Settings.Item;
                AddStandardSampleTypes(settings);
            }
            
            // The settings are read here, after the session may have been registered above, since
            // the property comes from the cache.
            var cfSettings = this.cfSettings;
            // When concentrations cannot be resolved, the method returns false with errorMessage
            // still empty.
            if (!GetConcentrations(cfSettings).TryGetConcentrations(out var concentrations) ||
                !TryGetValidConcentrations(cfSettings, concentrations, out errorMessage))
            {
                return false;
            }

            // Session fields are set only after every check has passed.
            SetAnalysisSession(concentrations);

            return true;
        }

        private ConcentrationResolver GetConcentrations(StandardCurveFitSettings settings)
        {
            return new ConcentrationResolver(settings, LayoutDetails, ZContainerIndex, ZTransformIndex, TransformLogger);
        }

        private void AddStandardSampleTypes(StandardCurveFitSettings settings)
        {
            var cache = new ScfTransformSession(ZTransformIndex, settings);
            AnalysisSessionData.Add(ZTransformIndex, cache);
        }

        private void SetAnalysisSession(double[] concentrations)
        {
            // Predictions take a response as input and return a concentration.
            PredictInput = GeneralCurveFitSettingsPredictInput.Response;
            Concentrations = concentrations;
            CustomFlagsRules = cfSettings.Flags;
            CurveFitOutOfRange = cfSettings.OutOfRange;
            CalculateFrom = cfSettings.CalculateFrom;
        }

        private bool TryGetValidConcentrations(StandardCurveFitSettings settings, double[] concentrations, out string errorMessage)
        {
            var sampleInfoCollection = GetStandardSampleInfo(settings);
            errorMessage = string.Empty;

            // The number of concentrations must equal the number of standard groups on the layout;
            // for example, 6 values against 7 groups fails and is logged as an error.
            if (concentrations.Length != sampleInfoCollection.Length)
            {
                errorMessage = $"The actual number of concentration values specified ({concentrations.Length}) " +
                               $"does not match the number of calibrator groups ({sampleInfoCollection.Length}) on the layout.";

                TransformLogger.Write(errorMessage, CalculationLogLevel.Error);

                return false;
            }

            // A zero concentration on a logarithmic x axis only raises a warning notification;
            // validation still continues.
            if (concentrations.Any(x => Math.Abs(x) < 1e-11))
            {
                if (XAxisType == ChartAxisType.Logarithmic)
                {
                    ShowSaam(MtaKnownNotifications.ConcentrationsContainsZero,
                             string.Concat("The Standard Curve Fit transform (",
                                           InputMatrix.Name, " -> ", OutputMatrix.Name,
                                           ") is configured with a zero concentration on a logarithmic x axis. " +
                                           "This value cannot be plotted. " +
                                           "A common workaround is to use a suitably small non-zero value such as 0.01 instead. "),
                             SaamMessageType.Warning, false, true, null);
                }
            }

            // Fails when exactly one distinct value remains, as with [1, 1, 1] or a single
            // concentration. An empty array gives a count of 0 and passes this check.
            var allConcentrationsAreEqual = concentrations.Distinct().Count() == 1;
            if (allConcentrationsAreEqual)
            {
                var transformDisplayName = TransformsInformation.DictionaryInfo[ClassName.StandardCurveFit].DisplayName;

                errorMessage = $"Cannot plot curve fit line in transform {transformDisplayName} {UTransformIndex}. " + "All concentration are equal. XMin = XMax.";
                TransformLogger.Write(errorMessage, CalculationLogLevel.Error);

                return false;
            }

            return true;
        }

        private SampleInfo[] GetStandardSampleInfo(StandardCurveFitSettings settings)
        {
            var container = LayoutDetails.GetCorrespondingContainer(ZContainerIndex);
            // A positive UseCurveContainer is a 1-based reference to another container whose
            // groups are used. A null or non-positive value falls back to this container.
            var sampleGroups = container.UseCurveContainer > 0
                                   ? LayoutDetails.SampleGroups(container.UseCurveContainer.Value - 1)
                                   : LayoutDetails.SampleGroups(ZContainerIndex);

            return sampleGroups.Where(x => x.TypeId == settings.StandardType).ToArray();
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            var fitSettings = EnumerateFitSettings();
            // The concentrations line is listed before the base transform settings.
            return fitSettings.Concat(base.EnumerateTransformSettings());
        }

        private IEnumerable<string> EnumerateFitSettings()
        {
            yield return "Concentrations: " + Concentrations.ConvertToCsv();
        }
    }
}
