/*
 * Runs one analysis transform on one container of the shared processor data. The constructor
 * resolves the input and output matrix descriptors from the transform's matrix ids and resolves
 * the sample types it uses. Init then sets the container and transform indices that most members
 * read. Execute fetches the input matrices for the container and validates the settings, the
 * matrix count and the data shape. It then logs the settings, lets the subclass adjust and compute
 * its outputs, and stores those outputs in the container with their flagged points marked. Last,
 * it logs the output variables and records any custom flag labels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Transforms
{
    public abstract partial class TransformBase : ITransform, IDisposable
    {
        /// <summary>
        /// Set to the numbered display name at the start of executeMain, so it is null until
        /// Execute runs.
        /// </summary>
        private string TransformName { get; set; }
        /// <summary>
        /// Assigned in executeMain, so the validation, settings logging and position/sample log
        /// helpers that write to it need Execute to be running.
        /// </summary>
        protected ICalculationLoggerBase TransformLogger { get; private set; }
        /// <summary>
        /// Nothing here assigns this. EvaluateReductionSettingsExtreme writes its errors to it, so
        /// a subclass has to set it before calling that method.
        /// </summary>
        protected ICalculationLoggerBase CurrentLog { get; set; }

        protected Transform Transform { get; }
        protected ITransformContext TransformContext { get; }
        protected IAnalysisDependencies AnalysisDependencies => TransformContext.AnalysisDependencies;
        protected virtual bool FlagCascade => Transform.Settings.FlagCascade;
        protected IAnalysisContext AnalysisContext => TransformContext.AnalysisContext;
        protected IProcessorData ProcessorData => AnalysisContext.ProcessorData;
        protected AnalysisOutputs AnalysisOutputs => AnalysisContext.TransformOutputs;
        protected Containers<double> Containers => ProcessorData.Containers;
        protected int PlatesCount => Containers.Count;
        protected FieldContainers FieldContainers => ProcessorData.FieldData;
        protected SupportedMeasurements Measurements => ProcessorData.Measurements;
        protected bool UsePlexContainers => Measurements.UsePlexContainers;
        protected List<string> UnknownSampleNames => ProcessorData.UnknownSampleNames;
        protected IMatrixCollection MatrixCollection => ProcessorData.MatricesInfo;
        /// <summary>
        /// Fixed in the constructor, in the order of Transform.Matrices.Input. InputMatrix reads
        /// element 0, so it throws when the transform lists no inputs.
        /// </summary>
        protected IReadOnlyList<IMatrixFacade> InputMatrices { get; }
        protected IMatrixFacade InputMatrix => InputMatrices[0];
        protected bool IsInputMatrixFieldType => InputMatrix.Type.IsField();
        protected IMatrixFacade OutputMatrix => OutputMatrices[0];
        protected IReadOnlyList<IMatrixFacade> OutputMatrices { get; }

        /// <summary>
        /// Can be null. The output-flagging code guards it with a null-conditional call.
        /// </summary>
        private IReadOnlyList<DataPointReference> flaggedDataPoints => ProcessorData.FlaggedDataPoints;
        /// <summary>
        /// Replaces a null list with a new empty list on every read, so callers can enumerate it
        /// without a null check.
        /// </summary>
        protected IReadOnlyList<DataPointReference> FlaggedData => ProcessorData.FlaggedDataPoints ?? new List<DataPointReference>();

        protected TransformBase(Transform transform, ITransformContext transformContext)
        {
            Transform = transform ?? throw new ArgumentNullException(nameof(transform));
            TransformContext = transformContext ?? throw new ArgumentNullException(nameof(transformContext));

            // Matrices and used types are resolved eagerly here. The variable builder stays lazy
            // because it reads ZTransformIndex and ZContainerIndex, which are still zero until
            // Init runs.
            InputMatrices = getInputMatrices().ToArray();
            OutputMatrices = getOutputMatrices().ToArray();
            UsedTypes = GetUsedTypes();
            transformVariableBuilder = new Lazy<TransformVariableBuilder>(GetTransformVariableBuilder);
        }

        private Lazy<TransformVariableBuilder> transformVariableBuilder;

        /// <summary>
        /// Maps the plate index to the layout's container index. Layout lookups use this value,
        /// while matrix storage uses ZContainerIndex directly.
        /// </summary>
        protected int ZLayoutContainerIndex => LayoutDetails.GetContainerIndexByPlateIndex(ZContainerIndex);
        protected NormeRex.Data.Layout.LayoutDetails.Layout LayoutDetails => ProcessorData.LayoutDetails;

        protected NormeRex.Data.Layout.LayoutDetails.Container LayoutContainer => LayoutDetails.Containers[ZLayoutContainerIndex];
        protected IEnumerable<SampleInfo> SampleGroups => LayoutDetails.SampleGroups(ZContainerIndex);
        protected AnalysisSessionData AnalysisSessionData { get; private set; }

        /// <summary> Returns transform variable builder. Is lazy for performance reasons. </summary>
        protected TransformVariableBuilder TovBuilder => transformVariableBuilder.Value;

        /// <summary> User oriented transform index. Basically incremented ZTransformIndex.</summary>
        protected int UTransformIndex => ZTransformIndex + 1;

        /// <summary> Zero-based container index. </summary>
        public int ZContainerIndex { get; private set; }

        /// <summary> Zero-based transform index. </summary>
        public int ZTransformIndex { get; private set; }

        /// <summary>
        /// Null when ResolveSampleTypes returns null. GetAllUsedPositions then falls back to every
        /// sample type in the layout.
        /// </summary>
        protected int[] UsedTypes { get; }
        /// <summary>
        /// Must be called before Execute, because nearly every container-dependent property reads
        /// these values. No checks are made here.
        /// </summary>
        public void Init(int zContainerIndex, int zTransformIndex, AnalysisSessionData analysisSessionData)
        {
            ZContainerIndex = zContainerIndex;
            ZTransformIndex = zTransformIndex;
            AnalysisSessionData = analysisSessionData;
        }

        /// <summary>
        /// The base returns null, meaning the transform offers no analysis control unless a
        /// subclass overrides this.
        /// </summary>
        public virtual AnalysisControl CreateAnalysisControl(string id) { return null; }

        /// <summary>
        /// Converts InvalidConfigurationException into InvalidTransformConfigurationException. The
        /// new exception carries the display name, the 1-based transform number, the original
        /// message, the inner exception and the help topic. Other exceptions pass through
        /// unchanged.
        /// </summary>
        public TransformOutput Execute()
        {
            try
            {
                return executeMain();
            }
            catch (InvalidConfigurationException e)
            {
                throw new InvalidTransformConfigurationException(e.Message, e.InnerException, getTransformName(), ZTransformIndex + 1)
                {
                    HelpTopicId = e.HelpTopicId,
                };
            }
        }

        private TransformOutput executeMain()
        {
            TransformName = GetTransformName();
            // The returned child logger becomes the parent for every later log line of this run.
            TransformLogger = TransformContext.Logger.Write($"Evaluating '{TransformName}' transform. Container index: {ZContainerIndex + 1}", CalculationLogLevel.Summary);

            // Materialised once so validation, custom settings and the subclass all work on the
            // same array.
            var inputMatrices = getInputMatricesToWorkOn().ToArray();

            // Runs before any settings are logged, so an invalid configuration throws with no
            // settings output.
            validate(inputMatrices);

            logTransformSettings();

            // Called before Execute, so a subclass can adjust state from the input matrices before
            // computing.
            ApplyCustomSettings(inputMatrices);
            // The results are paired with OutputMatrices by position. The i-th result is stored as
            // the i-th declared output.
            var outputMatrices = Execute(inputMatrices, out var reportContent, out var flagLabels).ToList();
            fillOutputMatrices(outputMatrices);
            logOutputVariables();
            TransformLogger.Write($"Evaluation of '{TransformName}' transform finished", CalculationLogLevel.Summary);
            // Stamps each report item with the 1-based transform number and the zero-based plate
            // index.
            foreach (var item in reportContent)
            {
                item.UTransformNumber = ZTransformIndex + 1;
                item.ZPlateIndex = ZContainerIndex;
            }

            // Labels are stored per transform and container, so each container keeps its own set.
            ProcessorData.CustomFlagLabels.Add(Transform, ZContainerIndex, flagLabels);
            return new TransformOutput(reportContent);

            void fillOutputMatrices(List<IMatrix<double>> matrices)
            {
                for (int i = 0; i < matrices.Count; i++)
                {
                    var outputMatrixInfo = OutputMatrices[i];
                    var id = outputMatrixInfo.Id;

                    // Registers the output's id in the container-wide name list once; an id
                    // already present is not added again.
                    ensureContainerContainsMatrixName(id);

                    var matrix = matrices[i];
                    Containers[ZContainerIndex].Add(matrix);
                    // The flagged references are picked by the output matrix's ZIndex, so flags
                    // recorded for that matrix number reappear on the new output.
                    fillDataFlaggedInMatrix(matrix, GetLabelsOfFlaggedData(outputMatrixInfo.ZIndex));
                }
            }
            void ensureContainerContainsMatrixName(string matrixName)
            {
                if (!Containers.NamesOfMatrices.Contains(matrixName))
                {
                    Containers.NamesOfMatrices.Add(matrixName);
                }
            }
            void fillDataFlaggedInMatrix(IMatrix<double> matrix, IEnumerable<DataPointReference> flaggedDataPoints)
            {
                // Null when the processor data has no flagged points.
                if (flaggedDataPoints == null) { return; }

                foreach(var dataPointReference in flaggedDataPoints)
                {
                    // IsPosition flags the whole position; otherwise only the single point at
                    // index Point within it is flagged.
                    var position = matrix[dataPointReference.Position];

                    if (dataPointReference.IsPosition)
                    {
                        position.IsFlagged = true;
                    }
                    else
                    {
                        fillPositionWithFlag(position, dataPointReference.Point);
                    }
                }
            }
            void fillPositionWithFlag(IPosition position, int v)
            {
                // The point is replaced by a flagged clone, not mutated in place.
                position[v] = position[v].CloneWithFlaggedStatus(true);
            }
            IEnumerable<DataPointReference> GetLabelsOfFlaggedData(int matrixNumber)
            {
                // Keeps only the references for this container and the given matrix number.
                return flaggedDataPoints?.Where(c => c.Container == ZContainerIndex && c.Matrix == matrixNumber);
            }
        }

        protected virtual IEnumerable<IReportContent> GetReportContent() { return Enumerable.Empty<IReportContent>(); }

        /// <summary>
        /// Only a transform whose input type sequence matches its output type sequence honours the
        /// excluded-results setting. When that setting is unspecified, the result is Both. A
        /// transform whose types differ always gets None.
        /// </summary>
        protected virtual TransformSettingsExcludedResults GetExcludedResults()
        {
            var transfName = Transform.ClassName;
            var same = TransformRelevance.GetInputMatrixTypeForTransform(transfName)
                       .SequenceEqual(TransformRelevance.GetOutputMatrixTypes(transfName));

            if (!same)
            {
                return TransformSettingsExcludedResults.None;
            }

            return !Transform.Settings.ExcludedResultsSpecified
                ? TransformSettingsExcludedResults.Both
                : Transform.Settings.ExcludedResults;
        }

        /// <summary>
        /// Scoped to this container and to the first input matrix's index, with the Background
        /// field type. Callers narrow it further, for example to a position.
        /// </summary>
        protected IContextualEvaluator GetEvaluator()
        {
            return AnalysisContext.GetEvaluator().ForContainer(ZContainerIndex).ForMatrix(InputMatrix.ZIndex, MatrixFieldType.Background);
        }

        protected abstract IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels);
        protected abstract bool ValidateSettings(out string errorMessage);

        /// <summary>
        /// Runs three checks in order: settings, then input count, then input data shape. It stops
        /// at the first failure and throws with that check's message. An empty message becomes a
        /// generic one.
        /// </summary>
        private void validate(IReadOnlyList<IMatrix<double>> inputMatrices)
        {
            string error;
            if (ValidateSettings(out error))
            {
                if (ValidateInputMatrices(inputMatrices, out error))
                {
                    if (ValidateInputMatricesRelevance(inputMatrices, out error))
                    {
                        return; // OK
                    }
                }
            }
            if (string.IsNullOrEmpty(error))
            {
                error = "Transform has invalid settings.";
            }

            throw GetInvalidTransformConfigurationException(error);
        }
        private bool ValidateInputMatrices(IReadOnlyList<IMatrix<double>> inputMatrices, out string errorMessage)
        {
            errorMessage = string.Empty;
            // The expected count comes from the registered transform information for this class
            // name, not from the transform's own matrix list.
            var expectedCount = TransformsInformation.DictionaryInfo[Transform.ClassName].InputMatrixTypes.Count;
            if (inputMatrices.Count == expectedCount)
            {
                return true;
            }

            // The failure is also written to the transform log at Error level.
            errorMessage = $"Transform require {expectedCount} input matrix.";
            var log = TransformLogger.Write($"{GetType().Name} transform require {expectedCount} input matrix."
                , CalculationLogLevel.Error);
            return false;
        }
        private bool ValidateInputMatricesRelevance(IReadOnlyList<IMatrix<double>> inputMatrices, out string errorMessage)
        {
            errorMessage = string.Empty;
            var expectedTypeList = TransformRelevance.GetInputMatrixTypeForTransform(Transform.ClassName);
            // Compares each expected matrix type with the shape of the fetched input matrix at the
            // same position.
            if (ValidateInputTypes(expectedTypeList, inputMatrices))
            {
                return true;
            }

            errorMessage = $"Transform expects {string.Join(", ", expectedTypeList)} matrices exactly.";
            var log = TransformLogger.Write($"{GetType().Name} {errorMessage}", CalculationLogLevel.Error);
            return false;
        }

        protected virtual void ApplyCustomSettings(IMatrix<double>[] inputMatrices) { }

        /// <summary>
        /// Gets the names of the input matrices required for this transform
        /// </summary>
        /// <returns>
        /// List of input matrices
        /// </returns>
        private IEnumerable<IMatrixFacade> getInputMatrices()
        {
            return getMatrices(Transform.Matrices.Input.Select(c => c.Id));
        }

        /// <summary>
        /// Gets a collection of output matrices.
        /// </summary>
        /// <returns> Collection of <see cref="OutputMatrix"/> </returns>
        private IEnumerable<IMatrixFacade> getOutputMatrices()
        {
            return getMatrices(Transform.Matrices.Output.Select(c => c.Id));
        }

        /// <summary>
        /// Lazy projection. The constructor's ToArray forces every MatrixCollection lookup once, at
        /// construction.
        /// </summary>
        private IEnumerable<IMatrixFacade> getMatrices(IEnumerable<string> names)
        {
            return names.Select(nameToMatrixFromInfo);

            IMatrixFacade nameToMatrixFromInfo(string c) => MatrixCollection[c];
        }

        /// <summary>
        /// Returns the first output matrix's units for this container in parentheses, for example
        /// "mM" becomes "(mM)". It returns an empty string when there is no output or the units are
        /// empty.
        /// </summary>
        protected string GetUnits()
        {
            string units;
            switch (OutputMatrices.FirstOrDefault())
            {
                case null:
                    units = null;
                    break;
                default:
                    units = OutputMatrices.FirstOrDefault()?.GetUnits(ZContainerIndex);
                    break;
            }
            if (string.IsNullOrEmpty(units))
            {
                return string.Empty;
            }

            return $"({units})";
        }

        /// <summary>
        /// The logger may be null. When it is not, a child logger replaces it for the conversion.
        /// The content is turned into row data by the factory and then into a Report.
        /// </summary>
        protected Report ConvertToReport(ICalculationLoggerBase logger, IEnumerable<IReportContent> content)
        {
            logger = logger?.Write($"Transform '{TransformName}' analysis control description elements generation started"
                    , CalculationLogLevel.Summary);
            var rowDataCollection = TransformContext.TransformReportItemGeneratorFactory.ConvertTransformContent(content, logger);
            return TransformContext.ReportConverter.Convert(rowDataCollection);
        }

        protected OutputMatrixFactory GetOutputMatrixFactory()
        {
            // The factory receives the current layout, the container, the used sample types and
            // the excluded-results rule from GetExcludedResults.
            return new OutputMatrixFactory(
                LayoutDetails, ZContainerIndex, UsedTypes,
                GetExcludedResults());
        }

        protected IReadOnlyList<int> GetAllPositions()
        {
            return getSamplesOfFieldTypes(LayoutDetails.SampleTypeIds);
        }

        /// <summary>
        /// The positions of the sample types the transform includes (UsedTypes); all positions when its settings name none.
        /// </summary>
        protected IReadOnlyList<int> GetAllUsedPositions()
        {
            // When UsedTypes is null, every sample type's positions are returned.
            return UsedTypes == null ? GetAllPositions() : getSamplesOfFieldTypes(UsedTypes);
        }

        /// <summary>
        /// For each type id, this takes that type's ordered unique samples in the current layout
        /// container, then every position of each sample, flattened in that order. A repeated id
        /// repeats its positions.
        /// </summary>
        private IReadOnlyList<int> getSamplesOfFieldTypes(IReadOnlyList<int> ids)
        {
            return ids.SelectMany(LayoutContainer.GetOrderedUniqueSamples).SelectMany(LayoutContainer.GetPositions)
                      .ToArray();
        }

        private int[] GetUsedTypes()
        {
            return LayoutDetails.ResolveSampleTypes(Transform.Settings.Types)?.ToArray();
        }

        public SampleInfo GetSample(int zPositionIndex)
        {
            // Converts the zero-based index to the layout's 1-based position number, takes its row
            // and column, and shifts both back to zero-based. For example, index 0 becomes
            // position 1, which maps to row 0, column 0.
            return LayoutDetails.GetSampleAt(ZLayoutContainerIndex, LayoutDetails.GetRowFromPos((uint)zPositionIndex + 1) - 1, LayoutDetails.GetColFromPos((uint)zPositionIndex + 1) - 1);
        }

        public InvalidTransformConfigurationException GetInvalidTransformConfigurationException(string message)
        {
            return new InvalidTransformConfigurationException(message, getTransformName(), ZTransformIndex + 1);
        }

        /// <summary>
        /// Passes the unknown-sample name list so custom names apply. GetSampleDefaultName passes
        /// null instead.
        /// </summary>
        protected string GetSampleName(SampleInfo sampleInfo) { return LayoutDetails.GetSampleName(sampleInfo, ZContainerIndex, UsePlexContainers, UnknownSampleNames); }
        protected string GetSampleDefaultName(SampleInfo sampleInfo) { return LayoutDetails.GetSampleName(sampleInfo, ZContainerIndex, UsePlexContainers, null); }
        protected string FormatValueAsOutputMatrix(double value, string units = "", CultureInfo culture = null)
        {
            // Uses the first output matrix's numeric formatting, or null formatting when the
            // transform has no outputs.
            return DoubleFormatting.Format(value, OutputMatrices.Count > 0 ? OutputMatrices[0]?.NumericalFormatting : null, units, culture);
        }

        protected string FormatValueAsInputMatrix(double value, string units = "")
        {
            return DoubleFormatting.Format(value, InputMatrices.Count > 0 ? InputMatrices[0]?.NumericalFormatting : null, units);
        }

        protected string FormatValueAsDefault(double value, string units = "")
        {
            return DoubleFormatting.Format(value, (NormeRex.Data.Xml.NumericalFormatting)null, units);
        }

        /// <summary>
        /// Walks the output positions with a running zero-based index and lists only flagged
        /// positions, keyed by position id. The value is "" when every input matrix is flagged at
        /// the same index, so the flag was inherited. Otherwise it is the output's FlagLabel. For
        /// example, output position 3 flagged while input position 3 is not gives FlagLabel. With
        /// no inputs, All is true, so the label is "".
        /// </summary>
        protected Dictionary<string, string> GetCustomFlagLabels(IMatrix<double> output, params IMatrix<double>[] input)
        {
            var dictionary = new Dictionary<string, string>();
            string flagLabel = OutputMatrices.FirstOrDefault()?.FlagLabel;

            int count = -1;
            foreach (var position in output.AsEnumerable())
            {
                count++;
                if (position.IsFlagged())
                {
                    var positionName = LayoutDetails.GetPositionId(count);
                    dictionary[positionName] = input.All(c => c[count].IsFlagged()) ? "" : flagLabel;
                }
            }

            return dictionary;
        }

        protected Variable GetVariable(PointBase point, IPosition position)
        {
            // A point without a value becomes NaN. The variable counts as flagged when either the
            // point or its position is flagged.
            var value = point.HasValue ? point.GetValue<double>() : double.NaN;
            var isFlagged = point.IsFlagged || position.IsFlagged;
            return new Variable(value, isFlagged);
        }

        protected string FormatVariable(Variable v)
        {
            return $"{v.Value} (flagged = {v.IsFlagged})";
        }

        /// <summary>
        /// Succeeds only when Settings.Item is of type T. Null settings fail through the
        /// null-conditional and yield the generic message.
        /// </summary>
        protected bool ValidateSettingsOfType<T>(out string errorMessage)
        {
            errorMessage = null;
            if (Transform.Settings?.Item is T)
            {
                return true;
            }

            errorMessage = $"{Transform.ClassName} transform require specified settings.";
            return false;
        }

        /// <summary> Validates input types. </summary>
        /// <param name="expectedTypes"> The expected input matrix types. </param>
        /// <param name="currentMatrices"> The current matrices. </param>
        /// <returns> The validation result. </returns>
        private bool ValidateInputTypes(IReadOnlyList<MatrixType> expectedTypes, IReadOnlyList<IMatrix<double>> currentMatrices)
        {
            // Counts must match; then each expected type is checked against the matrix at the same
            // index.
            bool hasMatrices = expectedTypes.Count == currentMatrices.Count;
            return hasMatrices && expectedTypes.Zip(currentMatrices, matrixTypeHasTheSameType).All(b => b);
        }

        /// <summary>
        /// A series type (kinetics, scan, spectral, z-focus scan) asks for a matrix of series (XY or XYZ points); any other
        /// type for a matrix of one value a position.
        /// </summary>
        private static bool matrixTypeHasTheSameType(MatrixType expectedType, IMatrix<double> matrix)
        {
            bool expectsSeries = expectedType == MatrixType.Kinetics || expectedType == MatrixType.Scan
                || expectedType == MatrixType.Spectral || expectedType == MatrixType.ZFocusScan;
            // For example, an expected Kinetics type with a matrix whose DataType is X returns
            // false, and an expected non-series type with a series matrix also returns false.
            return expectsSeries == (matrix.DataType != MatrixDataType.X);
        }

        internal T ResolveMatrixAndIndices<T>(T matrix,
            int sampleType, int group, out IEnumerable<int> indexes) where T : IMatrix<double>
        {
            // Builds, for each container, the zero-based position indices of the given sample type
            // and group. The layout's 1-based ids are reduced by one.
            int[][] listOfPositionsUsed = Enumerable.Range(0, Containers.ResolveNumberOfContainers(UsePlexContainers))
                .Select(c => LayoutDetails.GetCorrespondingContainer(c).GetPositionIdsByTypeAndGroup(new SampleInfo(sampleType, group), numberOfsequentialReplicates: 1).Select(b => (int)b - 1).ToArray())
                .ToArray();
            var result = matrix;
            if (listOfPositionsUsed.Length > 1)
            {
                var anyUsed = listOfPositionsUsed.Select((int[] positions, int index) => new KeyValuePair<int, bool>(index, positions.Any())).ToArray();
                // With several containers, when exactly one of them holds positions for this
                // sample, the matrix is taken from that container and its positions are used. For
                // example, with 4 containers where only container 2 has positions, this uses
                // GetMatrix(InputMatrix, 2) and list 2.
                if (anyUsed.Count(c => c.Value) == 1)
                {
                    var plateToUse = anyUsed.First(c => c.Value).Key;
                    // The replacement comes from InputMatrix, whatever matrix was passed in.
                    result = (T)ProcessorData.GetMatrix(InputMatrix, plateToUse);
                    indexes = listOfPositionsUsed[plateToUse];
                }
                else
                {
                    // With zero or several containers holding positions, the passed matrix is kept
                    // and the current layout container's positions are used.
                    indexes = listOfPositionsUsed[ZLayoutContainerIndex];
                }
            }
            else
            {
                indexes = listOfPositionsUsed[ZLayoutContainerIndex];

            }

            return result;
        }


        /// <summary>
        /// Prefixes the 1-based transform number, for example "3. " followed by the display name
        /// when ZTransformIndex is 2.
        /// </summary>
        protected string GetTransformName() { return $"{UTransformIndex}. {getTransformName()}"; }
        private string getTransformName() { return TransformsInformation.DictionaryInfo[Transform.ClassName].DisplayName; }
        protected string GetContainerName(int zContainerIndex) { return ProcessorData.GetContainerName(zContainerIndex); }


        protected TransformVariableBuilder GetTransformVariableBuilder()
        {
            // Reads OutputMatrix.ZIndex, so the transform needs at least one output. The lazy
            // wrapper defers this call until after Init.
            return new TransformVariableBuilder(ZTransformIndex, ZContainerIndex, OutputMatrix.ZIndex, GetIsGlobalTovs());
        }

        protected virtual bool GetIsGlobalTovs() { return false; }

        private void logTransformSettings()
        {
            logLines(enumerateSettings(), "Transform Common Settings");

            logLines(EnumerateTransformSettings(), $"{getTransformName()} Transform Settings");
        }

        private void logOutputVariables()
        {
            logLines(enumerateVariables(), "Transform Output Variables");
        }

        /// <summary>
        /// Does nothing when the lines are null or empty. Otherwise it writes the header as a child
        /// log and each line beneath it.
        /// </summary>
        private void logLines(IEnumerable<string> lines, string header)
        {
            string[] strLines = lines?.ToArray();
            if (strLines?.Any() != true) { return; }
            var list = TransformLogger.Write(header, CalculationLogLevel.Summary);
            foreach (var line in strLines)
            {
                var log = list.Write(line, CalculationLogLevel.Summary);
            }
        }

        private IEnumerable<string> enumerateSettings()
        {
            yield return GetIncludedSamplesString();
            // The excluded-results line shows the raw setting, which can differ from the value
            // GetExcludedResults applies.
            yield return $"Excluded Results: {Transform.Settings.ExcludedResults}";
            yield return $"Output Units: {FormatSettingStringValue(Transform.Settings.Units)}";
        }

        private string GetIncludedSamplesString()
        {
            return $"Included Samples: {CsvFormatter.ConvertToCsv(enumerateTypes())}";
        }

        /// <summary>
        /// Maps each used type id to its layout name; an id missing from the layout is shown with
        /// an "(Unrecognized sample type)" marker.
        /// </summary>
        private IEnumerable<string> enumerateTypes()
        {
            var dict = LayoutDetails.Types;
            foreach (var typeId in UsedTypes)
            {
                yield return
                    dict.TryGetValue(typeId, out var sampleType)
                    ? sampleType.Name
                    : $"{typeId} (Unrecognized sample type)";
            }
        }

        protected virtual IEnumerable<string> EnumerateTransformSettings() { return Enumerable.Empty<string>(); }

        /// <summary>
        /// Lists analysis variables of this container whose matrix is one of this transform's
        /// outputs. Each value is rounded to significant figures at the default precision.
        /// </summary>
        private IEnumerable<string> enumerateVariables()
        {
            return from sv in AnalysisOutputs.AnalysisVariables
                   where isVariableFromOutputMatrix(sv)
                   select sv.ReferenceName + ": " + DoubleFormattingTypes.SignificantFigures(sv.Value, DoubleFormatting.DefaultFormatPrecision);
        }

        protected NormeRex.PlugIns.CalculationLogging.ICalculationLoggerBase GetPositionLog(int zPositionIndex)
        {
            var posId = LayoutDetails.GetPositionId(zPositionIndex);
            return TransformLogger.Write($"Position {posId} calculation", CalculationLogLevel.Detailed);
        }

        protected NormeRex.PlugIns.CalculationLogging.ICalculationLoggerBase GetSampleLog(SampleInfo sample)
        {
            var sampleName = GetSampleName(sample);
            return TransformLogger.Write($"Sample '{sampleName}' evaluation", CalculationLogLevel.Detailed);
        }

        /// <summary>
        /// Returns null when the expression is empty or fails to evaluate. A failure is also logged
        /// to CurrentLog with the given extreme name.
        /// </summary>
        protected double? EvaluateReductionSettingsExtreme(string extremeExpression, string extremeName, int zPositionIndex)
        {
            if (string.IsNullOrEmpty(extremeExpression))
            {
                return null;
            }

            // The evaluator is narrowed to the given position and parses the expression using the
            // current culture.
            var error = GetEvaluator().ForPosition(zPositionIndex).TryEvaluateInCurrentCulture(extremeExpression, out var result);
            if (!string.IsNullOrEmpty(error))
            {
                var log = CurrentLog.Write($"Unable to evaluate {extremeName} expression: {error}", CalculationLogLevel.Error);
                return null;
            }

            return result;
        }

        protected void ShowSaam(NotificationKind kind, string message, NormeRex.PlugIns.Saam.SaamMessageType type, bool canSuppress = false, bool raiseLogView = true, string topicId = null)
        {
            var saamMessage = new NormeRex.PlugIns.Saam.PluginSaamMessageInfo(kind, message, type, canSuppress, raiseLogView, topicId);
            // When no SAAM service is available, the message is silently dropped.
            AnalysisDependencies.SaamService?.ShowSaam(saamMessage);
        }

        protected string FormatSettingStringValue(string value)
        {
            return !string.IsNullOrEmpty(value) ? value : @"(Not Specified)";
        }

        /// <summary>
        /// Fetches each declared input matrix for the current container, in declaration order.
        /// </summary>
        private IEnumerable<IMatrix<double>> getInputMatricesToWorkOn()
        {
            return InputMatrices.Select(GetMatrix);

            IMatrix<double> GetMatrix(IMatrixFacade c) => ProcessorData.GetMatrix(c, ZContainerIndex);
        }

        private bool isVariableFromOutputMatrix(AnalysisVariable c)
        {
            // Variables store 1-based container and matrix indices, so both zero-based values are
            // shifted by one before comparing.
            return c.UContainerIndex == ZContainerIndex + 1 && OutputMatrices.Any(d => d.ZIndex + 1 == c.UMatrixIndex);
        }

        private bool disposed;

        /// <summary>
        /// Only marks the instance as disposed; later calls return at once.
        /// </summary>
        public void Dispose()
        {
            if (disposed) { return; }

            GC.SuppressFinalize(this);

            disposed = true;
        }
     }
}
