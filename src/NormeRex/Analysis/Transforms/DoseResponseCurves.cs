/*
 * Fits a dose-response curve to each sample group of one plate and writes either the nominal doses
 * or the dose read back at a target response into a one-dimensional output matrix.
 * ValidateSettings must run first: it reads the sample types, builds the dilution builder and
 * evaluates the target response (Titer). Execute then fits every group and collects per-sample
 * variables into a shared list. Those variables are published to the analysis context. Only then
 * are the user's FitTable expressions evaluated, and each fit is cached with its results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Concentrations;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;
using SampleInfo = NormeRex.Data.Layout.LayoutDetails.SampleInfo;

namespace NormeRex.Analysis.Transforms
{
    public sealed class DoseResponseCurves : CurveFitTransformBase<DrcTransformSession>
    {
        /// <summary>
        /// Per-sample variables shared by one Execute run. Fitting fills it,
        /// approachAnalysisContextStorageVariables and CreateSampleEvaluator read it, and each
        /// cached DrcTransformData receives the list itself. Execute clears it first so values from
        /// an earlier run do not leak in.
        /// </summary>
        readonly List<VariableSampleGroupModel> _variableSampleGroupModels = new List<VariableSampleGroupModel>();

        /// <summary>
        /// Names under which PostProcessSamplesCalculationResults stores each sample's variables,
        /// so FitTable expressions can refer to them.
        /// </summary>
        private const string XVariableName = "x";
        private const string GroupVariableName = "groupnum";
        private const string DoseMinVariableName = "dosemin";
        private const string DoseMaxVariableName = "dosemax";
        private const string TransformShortName = "Dose Response Curves";

        public DoseResponseCurves(Data.Xml.Transform transform, ITransformContext transformContext)
            : base(transform, transformContext) {}

        /// <summary>
        /// Sample type numbers parsed from the settings CSV. They are used only to name the types
        /// in the error raised when a sample has no dilution doses.
        /// </summary>
        private int[] Types { get; set; }

        /// <summary>
        /// Response value evaluated from Settings.ResponseForDoseCalculation; each fitted curve is
        /// inverted at this value to give the sample's dose.
        /// </summary>
        private double Titer { get; set; }

        private DoseResponseCurvesSettings Settings
        {
            get { return Cache.Settings; }
        }

        private SampleDilutionBuilder SampleDilutionBuilder { get; set; }

        protected override IEnumerable<IMatrix<double>> Execute(
            IReadOnlyList<IMatrix<double>> inputMatrices,
            out IEnumerable<IReportContent> reportContent,
            out Dictionary<string, string> customFlagLabels)
        {
            // The list must be empty before fitting, because every sample appends its variables to
            // it.
            _variableSampleGroupModels.Clear();

            var settings = Cache.Settings;
            EnsureNonOverlappingParameters(settings);

            // The cast gives null when the first input is not a Matrix1D<double>; only the first
            // input is used.
            var inputMatrix = inputMatrices[0] as Matrix1D<double>;
            var outputMatrix = ProcessMatrix(inputMatrix);
            var outputMatrix1D = outputMatrix;

            // A one-element array is built here because GetCustomFlagLabels takes the original
            // inputs as an array.
            var originalInputMatrices = new IMatrix<double>[1];
            originalInputMatrices[0] = inputMatrix;
            customFlagLabels = GetCustomFlagLabels(outputMatrix1D, originalInputMatrices);
            reportContent = Enumerable.Empty<IReportContent>();
            return new[] { outputMatrix };
        }

        private Matrix1D<double> ProcessMatrix(Matrix1D<double> inputMatrix)
        {
            var outputMatrix = GetOutputMatrixFactory().Create<Matrix1D<double>>(inputMatrix);
            // ToArray forces every sample to be fitted now. That fills _variableSampleGroupModels
            // before the variables are published on the next line and before any FitTable
            // expression is evaluated.
            var inputData = EnumerateInputData(outputMatrix).ToArray();

            approachAnalysisContextStorageVariables();

            foreach (var input in inputData)
            {
                // ToArray also drives the lazy evaluation, so the FitTable variables are stored
                // before the fit is cached.
                var resultSet = EnumerateCurveResults(input.SampleGroup).ToArray();
                StoreTransformData(input, resultSet);
            }

            return outputMatrix;
        }

        private IEnumerable<FitSampleContext> EnumerateInputData(Matrix1D<double> outputMatrix)
        {
            // Lazily fits each sample group. A group whose dose count disagrees with its position
            // count is skipped with an error. A failed fit blanks the group's positions with NaN.
            // Only successful fits are yielded, and they carry their side effects: computed doses,
            // stored variables and filled output cells.
            foreach (var sg in LoadSampleGroups())
            {
                var sampleName = GetSampleName(sg.Sample);
                // CurrentLog is switched per sample, so the calls below log under the current
                // sample.
                CurrentLog = GetSampleLog(sg.Sample);

                var positions = sg.Data
                    .Select(d => d.ZPositionIndex)
                    .ToArray();

                var doses = CreateSampleDilution(sg.Sample);
                
                // Doses are paired with data points by index. If a group has 8 non-flagged
                // positions but the dilution defines 6 doses, the fit is skipped and the log
                // reports "8 ... while 6 were expected".
                if (doses == null || doses.Count != sg.Data.Count)
                {
                    CurrentLog.Write("Failed to fit the sample. " +
                        string.Format("It contains {0} non-flagged position(s), ", sg.Data.Count) +
                        string.Format("while {0} were expected", doses == null ? 0 : doses.Count),
                        CalculationLogLevel.Error);
                    continue;
                }
                
                var observations = CreateCurveFitDataPoints(sg, doses);
                
                var curveFitData = new CurveFitData(observations);
                var fit = InitializeTransformCurveFit(curveFitData, CurrentLog);
                var fitResult = PerformFitCalculation(fit, CurrentLog, sampleName);

                if (fitResult.IsSuccess)
                {
                    // The order matters: CalcValue must be set before StoreCalculatedDoses, which
                    // writes it into the matrix when the output mode is not Doses.
                    sg.CalcValue = CalculateDoseAtTiter(fit, sg.Sample);
                    CalculateReplicateDoses(fit, new[] { sg });
                    PostProcessSamplesCalculationResults(fit, sg, doses);
                    StoreCalculatedDoses(outputMatrix, sg, positions, doses);
                    EvaluateAndStoreEvaluations(fit, sg.Sample);
                    yield return new FitSampleContext(fit, sg);
                }
                else
                {
                    CurrentLog.Write("Sample evaluated", CalculationLogLevel.Summary);
                    // Every position of the group gets NaN with the same flag arguments that
                    // AssignCalculatedResultToSamples uses when CalcValue is NaN.
                    outputMatrix.SetValueByPositions(positions, double.NaN, true, false);
                }
            }
        }

        private void StoreTransformData(FitSampleContext context, IReadOnlyList<CurveEvaluationResult> evaluationResults)
        {
            // The key depends only on the container index, so every sample group on this plate is
            // added under the same key.
            var key = TransformSessionKeysGenerator.DRCKey(ZContainerIndex);
            Cache.Add(key, CreateTransformData(context, evaluationResults));
        }

        private DrcTransformData CreateTransformData(FitSampleContext context, IReadOnlyList<CurveEvaluationResult> evaluationResults)
        {
            return new DrcTransformData(ZContainerIndex, context.TransformCurveFit, new[] { context.SampleGroup }, Titer,
                evaluationResults, _variableSampleGroupModels);
        }

        private IReadOnlyList<SampleGroupInfo> LoadSampleGroups()
        {
            // A fresh dilution transform is built on every call and must load its groups before
            // they are read.
            var transform = new SampleDilutionTransform(ProcessorData, SampleDilutionBuilder, ZTransformIndex, ZContainerIndex);
            transform.LoadSampleGroups();
            return transform.GetSampleGroups();
        }

        /// <summary>
        /// Back-calculates a dose for each replicate from its own response. Flagged replicates, and
        /// responses the curve cannot invert, get NaN.
        /// </summary>
        private void CalculateReplicateDoses(ITransformCurveFit fit, IReadOnlyList<SampleGroupInfo> sampleGroups)
        {
            if (!fit.FittedResult.IsSuccess)
                return;

            foreach (var sampleGroup in sampleGroups)
            {
                foreach (var replicate in sampleGroup.Data)
                {
                    replicate.CalcValue = replicate.IsFlagged ? double.NaN : CalculateDose(fit, replicate.Value);
                }
            }
        }

        private double CalculateDose(ITransformCurveFit fit, double response)
        {
            var result = fit.CalculateX(response);
            if (!result.Success)
                return double.NaN;

            return result.Result;
        }

        /// <summary>
        /// Responses that are NaN are skipped, but the index i still selects doses[i]. Each
        /// remaining point therefore keeps the dose of its own position, and the fit may get fewer
        /// points than there are doses.
        /// </summary>
        private IEnumerable<CurveFitData.CurveFitDataPoint> CreateCurveFitDataPoints(SampleGroupInfo sampleGroup, DoseList doses)
        {
            for (var i = 0; i < sampleGroup.Data.Count; i++)
            {
                var response = sampleGroup.Data[i].Value;
                if (double.IsNaN(response))
                    continue;

                yield return new CurveFitData.CurveFitDataPoint(doses[i], response);
            }
        }

        private void EvaluateAndStoreEvaluations(ITransformCurveFit fit, SampleInfo sample)
        {
            StoreEvaluations(fit, sample);
        }

        /// <summary>
        /// Adds each fit-derived variable to the analysis outputs. It also records the variable in
        /// the shared list under the plain sample name, with container index -1 when only one plate
        /// exists, so CreateSampleEvaluator can find it.
        /// </summary>
        private void StoreEvaluations(ITransformCurveFit fit, SampleInfo sample)
        {
            var results = BuildEvaluationVariables(fit, sample);

            var sampleName = LayoutDetails.GetSampleName(sample, 0, UsePlexContainers, null);
            var containerIndex = PlatesCount > 1 ? ZContainerIndex : -1;
            
            foreach (var result in results)
            {
                AnalysisOutputs.AddVariable(result.Item);
                _variableSampleGroupModels.Add(new VariableSampleGroupModel(sampleName, result.Name, result.Item.Value, containerIndex));
            }
        }

        private IEnumerable<NamedItem<AnalysisVariable>> BuildEvaluationVariables(ITransformCurveFit fit, SampleInfo sample)
        {
            return FitTovBuilder.Build(fit.FittedResult, GetDataElementName(sample));
        }

        private DoseList CreateSampleDilution(SampleInfo sample)
        {
            // An empty dose array means the layout does not define dilution positions for this
            // sample. It is treated as a configuration error that names the selected types, not as
            // a skipped sample.
            var curveDoses = SampleDilutionBuilder.Build(sample);
            if (curveDoses.Length < 1)
            {
                const string messsageFormat =
                    "There should be an equal number of positions defined for each group of " +
                    "each sample type ({0}) on each plate.";

                // Each type name is prefixed with a space for readability, and TrimStart removes
                // the space before the first one.
                var types = CsvFormatter.ConvertToCsv(Types.Select(n => " " + LayoutDetails.GetSampleType(n, false).Name)).TrimStart();
                throw GetInvalidTransformConfigurationException(string.Format(messsageFormat, types));
            }

            return new DoseList(curveDoses);
        }

        /// <summary>
        /// Returns the curve's x at the Titer response even when the prediction failed. The logging
        /// method reports that case as an error.
        /// </summary>
        private double CalculateDoseAtTiter(ITransformCurveFit fit, SampleInfo sample)
        {
            var result = fit.CalculateX(Titer);
            LogCalculateDoseAtResponse(sample, result);

            return result.Result;
        }

        private void LogCalculateDoseAtResponse(SampleInfo sampleInfo, PredictResult predX)
        {
            var responseForDose = FormatValueAsDefault(Titer, "");
            var sampleName = GetSampleName(sampleInfo);

            // A successful prediction that yields NaN is logged as an error too, together with
            // predX.ErrorMessage.
            if (predX.Success)
            {
                if (!double.IsNaN(predX.Result))
                {
                   CurrentLog.Write(string.Format("The dose at response {0} for {1}: {2}",
                        responseForDose, sampleName, predX.Result), CalculationLogLevel.Summary);
                    return;
                }
            }

            CurrentLog.Write(
                    "The dose at response " + responseForDose + " could not be calculated from the curve for " +
                    sampleName + ": " + predX.ErrorMessage,
                    CalculationLogLevel.Error);
        }

        private void StoreCalculatedDoses(Matrix1D<double> outputMatrix, SampleGroupInfo sg, IReadOnlyList<int> positions, IReadOnlyList<double> doses)
        {
            // In Doses mode each position receives its own nominal dose. In any other mode every
            // position of the group receives the single dose at Titer.
            if (Settings.MatrixOutput == DoseResponseCurvesMatrixOutput.Doses)
            {
                AssignCalculatedResultToSamples(outputMatrix, positions, doses);
                return;
            }

            AssignCalculatedResultToSamples(outputMatrix, positions, sg);
        }

        private static void AssignCalculatedResultToSamples(Matrix1D<double> outputMatrix, IReadOnlyList<int> positions, SampleGroupInfo sg)
        {
            // A NaN CalcValue, from a failed inverse prediction, is written with the same flag
            // arguments as a failed fit.
            if (!double.IsNaN(sg.CalcValue))
            {
                outputMatrix.SetValueByPositions(positions, sg.CalcValue, false, true);
                return;
            }

            outputMatrix.SetValueByPositions(positions, double.NaN, true, false);
        }

        private static void AssignCalculatedResultToSamples(Matrix1D<double> outputMatrix, IReadOnlyList<int> positions,
            IReadOnlyList<double> calcResults)
        {
            // positions and calcResults are paired by index. The caller guarantees they have the
            // same length, since the dose count was checked against the group's data count.
            for (var i = 0; i < positions.Count; i++)
            {
                var p = positions[i];
                var v = calcResults[i];

                outputMatrix.SetValueByPositions(new[] { p }, v, false, true);
            }
        }

        /// <summary>
        /// Evaluates each FitTable expression for one sample with that sample's variables in scope.
        /// A failed expression yields a Failed result and stores no output variable, and the loop
        /// carries on with the next entry. Nothing is yielded when the table is null.
        /// </summary>
        private IEnumerable<CurveEvaluationResult> EnumerateCurveResults(SampleGroupInfo sampleGroup)
        {
            var settings = Cache.Settings;

            if (settings.FitTable == null)
                yield break;

            ValidateEvaluations(settings.FitTable);

            var evaluator = CreateSampleEvaluator(sampleGroup.Sample);
            foreach (var cfe in settings.FitTable)
            {
                // This runs before the entry's own variable is stored. It therefore tests the name
                // against variables added earlier for this sample, such as fit parameters and
                // earlier table entries.
                ValidateEvaluationName(cfe.Name, sampleGroup.Sample);

                var error = evaluator.TryEvaluateInCurrentCulture(cfe.Expression, out double result);
                if (!string.IsNullOrEmpty(error))
                {
                    yield return CurveEvaluationResult.Failed(cfe, error);
                    continue;
                }

                // The output variable is rounded to 6 decimals, but the returned result keeps full
                // precision. For example, 1.23456789 is stored as 1.234568 while the result stays
                // 1.23456789.
                StoreEvaluationResult(cfe, Math.Round(result, 6), sampleGroup.Sample);

                yield return CurveEvaluationResult.Successful(cfe, result);
            }
        }

        private void ValidateEvaluationName(string evaluationName, SampleInfo sampleInfo)
        {
            // Unnamed entries produce no output variable, so they cannot clash.
            if (string.IsNullOrEmpty(evaluationName))
                return;

            var analysisVariable = TovBuilder.Build(evaluationName, 0.0, GetDataElementName(sampleInfo));
            if (AnalysisOutputs.IsVariableAdded(analysisVariable))
            {
                throw new InvalidTransformConfigurationException(
                    "Evaluation name '" + evaluationName +
                    "' cannot be added to transform output variables. Name matches one of the default fit parameters or goodness measures.",
                    TransformShortName,
                    ZTransformIndex + 1);
            }
        }
        
        private void StoreEvaluationResult(Data.Xml.IEvaluation evaluation, double result, SampleInfo sampleInfo)
        {
            if (string.IsNullOrEmpty(evaluation.Name))
                return;

            var analysisVariable = TovBuilder.Build(evaluation.Name, result, GetDataElementName(sampleInfo));
            AnalysisOutputs.AddVariable(analysisVariable);
        }

        /// <summary>
        /// With more than one plate, the one-based plate number is appended. For example, sample
        /// "S1" on container index 2 becomes "S1#3".
        /// </summary>
        private string GetDataElementName(SampleInfo sampleInfo)
        {
            return PlatesCount <= 1
                ? LayoutDetails.GetSampleName(sampleInfo, 0, UsePlexContainers, null)
                : $"{LayoutDetails.GetSampleName(sampleInfo, 0, UsePlexContainers, null)}#{ZContainerIndex + 1}";
        }

        private IContextualEvaluator CreateSampleEvaluator(SampleInfo sampleInfo)
        {
            var sampleName = LayoutDetails.GetSampleName(sampleInfo, 0, UsePlexContainers, null);
            // Uses the same -1 convention as the code that stores the variables, so the filter
            // matches. ToDictionary throws if this sample has two variables with the same name.
            var containerIndex = PlatesCount <= 1 ? -1 : ZContainerIndex;
            var variables = _variableSampleGroupModels.Where(m => string.Equals(m.SampleInfoName, sampleName) && m.ZContainerIndex == containerIndex);

            return GetEvaluator().WithVars(variables.ToDictionary(m => m.VariableName, m => m.Value));
        }

        /// <summary>
        /// Copies the shared variables into the processor's scalar properties. The first value seen
        /// for each ReferencedName wins. With several plates the ScopedName is added as well.
        /// Existing scalar entries with those names are overwritten.
        /// </summary>
        private void approachAnalysisContextStorageVariables()
        {
            var variables = new Dictionary<string, double>();
            foreach (var item in _variableSampleGroupModels)
            {
                if (!variables.ContainsKey(item.ReferencedName))
                    variables.Add(item.ReferencedName, item.Value);

                if (PlatesCount > 1)
                {
                    if (!variables.ContainsKey(item.ScopedName))
                        variables.Add(item.ScopedName, item.Value);
                }
            }

            foreach (var pair in variables)
            {
                AnalysisContext.ProcessorData.ScalarProperties[pair.Key] = pair.Value;
            }
        }


        private void EnsureNonOverlappingParameters(DoseResponseCurvesSettings settings)
        {

            // Point-to-point fitting is refused before any sample is processed.
            if (settings.FitMethod == FitMethod.PointToPoint)
            {
                throw new NotSupportedException($"{settings.FitMethod} - This method is not supported in {TransformShortName}");
            }
        }

        private void PostProcessSamplesCalculationResults(ITransformCurveFit fit, SampleGroupInfo sampleGroup, DoseList doses)
        {
            var fitResult = fit.FittedResult;
            var sample = sampleGroup.Sample;

            // Only reached after a successful fit, but it guards against a fit that reports
            // success without a result.
            if (fitResult == null) throw new ArgumentNullException(nameof(fitResult));

            var sampleName = LayoutDetails.GetSampleName(sample, 0, UsePlexContainers, null);
            var containerIndex = PlatesCount > 1 ? ZContainerIndex : -1;

            _variableSampleGroupModels.Add(new VariableSampleGroupModel(sampleName, GroupVariableName, sample.Group, containerIndex));
            // x is stored as 0.0. dosemin and dosemax are the extremes of the sample's dilution
            // doses, and DoseList guarantees they exist because CreateSampleDilution rejects an
            // empty list.
            _variableSampleGroupModels.Add(new VariableSampleGroupModel(sampleName, XVariableName, 0.0, containerIndex));
            _variableSampleGroupModels.Add(new VariableSampleGroupModel(sampleName, DoseMinVariableName, doses.Minimum, containerIndex));
            _variableSampleGroupModels.Add(new VariableSampleGroupModel(sampleName, DoseMaxVariableName, doses.Maximum, containerIndex));
        }

        protected override bool ValidateSettings(out string errorMessage)
        {
            // Validating the settings type and registering the session happen only when no cache
            // exists yet. The steps below run every time and read from Cache.Settings.
            if (IsCacheExist == false)
            {
                if (!ValidateSettingsOfType<DoseResponseCurvesSettings>(out errorMessage))
                    return false;
                var settings = (DoseResponseCurvesSettings)Transform.Settings.Item;
                LogTransformSettings(settings);
            }

            // Any failure below leaves the later properties unset. Execute should run only after
            // this returns true.
            Types = Cache.Settings.Type.ReadCsvToInts();
            if (Types.Length < 1)
            {
                errorMessage = "The are no Sample Types selected for analysis. Please select at least one Sample Type for analysis.";
                return false;
            }

            SampleDilutionBuilder = new SampleDilutionBuilder(LayoutDetails, Containers, Settings, ZContainerIndex);

            var expression = Settings.ResponseForDoseCalculation;
            // The expression is evaluated without sample variables, so it can use only what the
            // evaluator already knows.
            errorMessage = GetEvaluator().TryEvaluateInCurrentCulture(expression, out double titer);
            
            if (string.IsNullOrEmpty(errorMessage))
            {
                Titer = titer;
            }
            else
            {
                // The raw evaluator message is wrapped with the expression text and also logged,
                // so the failure appears in the transform log.
                errorMessage = $"Expression {expression} could not be evaluated: {errorMessage}";
                TransformLogger.Write(errorMessage, CalculationLogLevel.Error);
                return false;
            }

            return true;
        }
        
        private void LogTransformSettings(DoseResponseCurvesSettings settings)
        {
            // Registers a new session for this transform index built from the validated settings.
            var prospectiveCacheData = new DrcTransformSession(ZTransformIndex, settings);
            AnalysisSessionData.Add(ZTransformIndex, prospectiveCacheData);
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            // The Titer line comes before the base settings, and it reflects the value evaluated
            // in ValidateSettings.
            return EnumerateAdditionalSettings().Concat(base.EnumerateTransformSettings());
        }

        private IEnumerable<string> EnumerateAdditionalSettings()
        {
            yield return $"Response for Dose Calculation: {Titer}";
        }

        /// <summary>
        /// Variables become global when the analysis spans more than one plate, which matches the
        /// plate suffix added by GetDataElementName.
        /// </summary>
        protected override bool GetIsGlobalTovs()
        {
            return PlatesCount > 1;
        }

        /// <summary>
        /// A dose list whose Minimum and Maximum are computed on each access. Both throw on an
        /// empty list.
        /// </summary>
        private sealed class DoseList : List<double>
        {
            public DoseList(IEnumerable<double> enumerableField) : base(enumerableField)
            {
            }

            public double Minimum { get { return this.Min(); } }
            public double Maximum { get { return this.Max(); } }
        }

        /// <summary>
        /// Pairs a successful fit with its sample group so ProcessMatrix can evaluate the FitTable
        /// and cache both together.
        /// </summary>
        private sealed class FitSampleContext
        {
            public FitSampleContext(ITransformCurveFit transformCurveFit, SampleGroupInfo sampleGroup)
            {
                TransformCurveFit = transformCurveFit;
                SampleGroup = sampleGroup;
            }

            public ITransformCurveFit TransformCurveFit { get; }
            public SampleGroupInfo SampleGroup { get; }
        }
    }
}
