/*
 * Supplies the data that analysis expressions are evaluated against, and hosts the evaluator that
 * runs them. AnalysisProcessorData holds one run's measurements, containers, field data and
 * layout. It resolves a matrix by ID or facade either to a container matrix or to a converted
 * field matrix, and FieldMatrixCache keeps each conversion. GeneratorContext bundles an analysis
 * context and services for report generators, and builds its sample ID collection when it is
 * constructed. AnalysisEvaluatorHost creates one Evaluator, and refills its scalars, vectors,
 * indices and variables whenever UseConfiguration gets a different configuration object or a reset
 * has happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AnalysisEvaluation;
using NormeRex.Analysis.Expressions;
using NormeRex.Analysis.Matrices;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Context
{
    /// <summary>
    /// Measurements, containers and layout are required. The transform analysis and the field data
    /// may be null, and without a transform analysis MatricesInfo and ActiveContainerIndices stay
    /// null.
    /// </summary>
    [Serializable]
    class AnalysisProcessorData : IProcessorData
    {
        public AnalysisProcessorData(SupportedMeasurements measurements, MatrixTransformAnalysis matrixTransformAnalysis, Containers<double> containers,
            FieldContainers fieldData, NormeRex.Data.Layout.LayoutDetails.Layout layout)
        {
            Extensions = new Dictionary<string, string>();
            FieldDataCache = new FieldMatrixCache();

            Measurements = measurements ?? throw new ArgumentNullException(nameof(measurements));
            Containers = containers ?? throw new ArgumentNullException(nameof(containers));
            LayoutDetails = layout ?? throw new ArgumentNullException(nameof(layout));
            MatrixTransformAnalysis = matrixTransformAnalysis;
            FieldData = fieldData;
            // With no transform analysis, or one whose Transforms is null, the flag labels are
            // built from EmptyString.Default instead of Transforms.FlagLabel.
            CustomFlagLabels = new CustomFlagLabels(matrixTransformAnalysis?.Transforms == null ? EmptyString.Default : matrixTransformAnalysis.Transforms.FlagLabel);

            if (matrixTransformAnalysis == null)
            {
                // Returning here leaves MatricesInfo and ActiveContainerIndices null, so
                // GetMatrix(string) and anything else that reads those two needs a transform
                // analysis.
                return;
            }

            // The collection is built from the measurements, the transform analysis and the
            // containers' custom matrix names. GetMatrix(string) looks IDs up in it, and the
            // evaluator host extends the measurements from it.
            MatricesInfo = new MatrixCollectionBuilder(measurements, matrixTransformAnalysis, containers.CustomMatrixNames).Build();
            // The transform analysis picks this subset of container indices for the current
            // container count.
            ActiveContainerIndices = matrixTransformAnalysis.GetContainerSubset(containers.NumContainers);
        }

        public assay Assay { get; set; }
        public AssayRunDetails AssayRunDetails { get; set; }
        public NormeRex.Data.Layout.LayoutDetails.Layout LayoutDetails { get; set; }
        public MatrixTransformAnalysis MatrixTransformAnalysis { get; set; }
        public Containers<double> Containers { get; set; }
        public FieldContainers FieldData { get; set; }
        public SupportedMeasurements Measurements { get; set; }
        public List<DataPointReference> FlaggedDataPoints { get; set; }
        public List<string> UnknownSampleNames { get; set; }

        /// <summary>
        /// This getter and the four below return null when AssayRunDetails is unset or when any
        /// step of the Assay.UserData path is null, so callers get null rather than an empty value.
        /// </summary>
        public AssayRunDetailsAssayUserDataAnalysisOptions AnalysisOptions
        {
            get
            {
                if (AssayRunDetails == null)
                {
                    return null;
                }

                return AssayRunDetails.Assay?.UserData?.AnalysisOptions;
            }
        }

        public MetaDataData[] CertificationMetaData
        {
            get
            {
                if (AssayRunDetails == null)
                {
                    return null;
                }

                return AssayRunDetails.Assay?.UserData?.RawData?.CertificationMetaData;
            }
        }

        public string ReportNotes
        {
            get
            {
                if (AssayRunDetails == null)
                {
                    return null;
                }

                return AssayRunDetails.Assay?.UserData?.RunNotes?.Notes;
            }
        }

        public MetaDataData[] MetaData
        {
            get
            {
                if (AssayRunDetails == null)
                {
                    return null;
                }

                return AssayRunDetails.Assay?.UserData?.RawData?.Meta;
            }
        }

        public AssayRunDetailsAssayUserDataContainer[] ContainerIDsNames
        {
            get
            {
                if (AssayRunDetails == null)
                {
                    return null;
                }

                return AssayRunDetails.Assay?.UserData?.ContainerIDs;
            }
        }

        // Represents the of information about matrixes
        public IMatrixCollection MatricesInfo { get; }

        /// <summary>
        /// AnalysisEvaluatorHost copies these into the evaluator's scalars each time a new
        /// configuration is applied. Null leaves the evaluator with no scalars.
        /// </summary>
        public Dictionary<string, double> ScalarProperties { get; set; }

        /// <summary>
        /// These are copied the same way into the evaluator's vectors, and null leaves it with
        /// none.
        /// </summary>
        public IReadOnlyDictionary<string, IEnumerable<double>> VectorProperties { get; set; }

        // Consist of a custom strings
        public Dictionary<string, string> Extensions { get; }

        public IReadOnlyList<int> ActiveContainerIndices { get; }

        public CustomFlagLabels CustomFlagLabels { get; }
        /// <summary>
        /// Keyed by the requested container index and z index, and filled lazily by GetFieldMatrix.
        /// </summary>
        private FieldMatrixCache FieldDataCache { get; }
        public IMatrix<double> GetMatrix(string matrixId, int zContainerIndex)
        {
            // An unknown ID throws CommonConfigurationException before any index is checked.
            if (!MatricesInfo.Contains(matrixId))
            {
                throw new CommonConfigurationException("The specified matrix ID '" + matrixId + "' is not correct.", false);
            }

            var matrix = MatricesInfo[matrixId];
            return GetMatrix(matrix, zContainerIndex);
        }

        public IMatrix<double> GetMatrix(IMatrixFacade matrix, int zContainerIndex)
        {
            // Field matrices come from the field data through the cache. Every other type is read
            // straight from Containers by its z index, after both indices are range-checked.
            if (matrix.Type != MatrixType.Field)
            {
                return GetMatrixByZIndex(matrix.ZIndex, zContainerIndex);
            }
            else
            {
                return GetFieldMatrix(matrix.ZIndex, zContainerIndex);
            }
        }
        private IMatrix<double> GetMatrixByZIndex(int zIndex, int containerIndex)
        {
            // The container check must run first because CheckMatrixIndex indexes Containers with
            // containerIndex.
            CheckContainerIndex(containerIndex);
            CheckMatrixIndex(zIndex, containerIndex);
            return Containers[containerIndex][zIndex];
        }

        /// <summary>
        /// Field matrices skip the range checks and convert a field into an endpoint matrix only
        /// once for each requested index pair.
        /// </summary>
        private IMatrix<double> GetFieldMatrix(int zIndex, int containerIndex)
        {
            // With plex containers, every request reads field container 0 whatever container index
            // was asked for.
            var containerInd = Measurements.UsePlexContainers ? 0 : containerIndex;
            // The cache is keyed by the requested containerIndex, not containerInd. With plex
            // containers, requests for containers 1 and 2 at z 3 both convert FieldData[0][3] and
            // store two entries.
            if (FieldDataCache.ContainsMatrix(zIndex, containerIndex))
            {
                return FieldDataCache.GetCachedMatrix(zIndex, containerIndex);
            }

            var source = FieldData[containerInd][zIndex];
            // A missing field yields EmptyMatrix.Default, which is cached like any other result,
            // so the lookup is not repeated.
            var matrix = source == null ? EmptyMatrix.Default : source.ConvertNumericFieldToEndpoint();

            FieldDataCache.StoreMatrix(zIndex, containerIndex, matrix);
            return matrix;
        }

        private void CheckContainerIndex(int containerIndex)
        {
            // Valid indices run from 0 to NumContainers − 1. With 4 containers, both −1 and 4
            // throw.
            if (containerIndex <= -1 || containerIndex >= Containers.NumContainers)
            {
                throw new ArgumentException($"The specified container index {containerIndex} is not valid.");
            }
        }

        private void CheckMatrixIndex(int matrixIndex, int containerIndex)
        {
            // Valid z indices run from 0 to one less than the matrix count of that container.
            if (matrixIndex <= -1 || matrixIndex >= Containers[containerIndex].Count)
            {
                throw new ArgumentException($"The specified matrix index {matrixIndex} is not valid.");
            }
        }
    }
    /// <summary>
    /// The two-argument constructor leaves AnalysisDependencies and Logger null. Only the longer
    /// constructor sets them.
    /// </summary>
    public class GeneratorContext : IGeneratorContext
    {
        public GeneratorContext(IAnalysisContext analysisContext, IAnalysisSaamService saamService)
        {
            AnalysisContext = analysisContext;
            SaamService = saamService;
            // This runs after AnalysisContext and SaamService are assigned, because the collection
            // is built from this instance's processor data through GetProcessorData.
            SampleIdsDataCollection = MakeSampleIdsDataCollection();
        }

        /// <summary>
        /// The context of a calculation: the report item generators read its dependencies (the layout renderer, the
        /// curve library) and write their log under its logger.
        /// </summary>
        public GeneratorContext(IAnalysisContext analysisContext, IAnalysisSaamService saamService, IAnalysisDependencies analysisDependencies, ICalculationLogger logger)
            : this(analysisContext, saamService)
        {
            AnalysisDependencies = analysisDependencies;
            Logger = logger;
        }

        public IAnalysisSaamService SaamService { get; }
        public IAnalysisContext AnalysisContext { get; }
        public IAnalysisDependencies AnalysisDependencies { get; }
        public SampleIdsDataCollection SampleIdsDataCollection { get; }
        public ICalculationLogger Logger { get; }
        private SampleIdsDataCollection MakeSampleIdsDataCollection()
        {
            var processorData = this.GetProcessorData();

            // The container count comes from ResolveNumberOfContainers with the measurements, and
            // a null list of unknown sample names becomes an empty list.
            return new SampleIdsDataCollection(
                processorData.Assay,
                processorData.Containers.ResolveNumberOfContainers(processorData.Measurements),
                 processorData.LayoutDetails,
                 processorData.UnknownSampleNames ?? new List<string>()
            );
        }
    }
}

namespace AnalysisEvaluation
{
    /// <summary>
    /// Owns one Evaluator and keeps its data and variables in step with the configuration last
    /// passed to UseConfiguration. Disposing it removes the subscription to AnalysisOutputs and
    /// disposes the evaluator.
    /// </summary>
    internal class AnalysisEvaluatorHost : IDisposable
    {
        public AnalysisEvaluatorHost(IProcessorData processorData, AnalysisOutputs analysisOutputs)
        {
            ProcessorData = processorData ?? throw new ArgumentNullException(nameof(processorData));
            AnalysisOutputs = analysisOutputs;
            // The handler only resets CurrentConfiguration, so subscribing before the evaluator
            // exists does no harm.
            SubscribeToAnalysisOutputs();
            Evaluator = CreateEvaluator();
        }

        /// <summary>
        /// Releases the same resources when Dispose was never called. Dispose suppresses this
        /// finalizer.
        /// </summary>
        ~AnalysisEvaluatorHost()
        {
            ReleaseResources();
        }

        public IProcessorData ProcessorData { get; }
        private AnalysisOutputs AnalysisOutputs { get; }
        private Evaluator Evaluator { get; }
        private IContextualEvaluator CurrentConfiguration { get; set; }

        public Evaluator UseConfiguration(IContextualEvaluator configuration)
        {
            // The configuration is reapplied only when it is a different object, so passing the
            // same instance again returns the evaluator unchanged. CurrentConfiguration starts as
            // null, so a null argument on the first call applies nothing.
            if (!ReferenceEquals(configuration, CurrentConfiguration))
            {
                CurrentConfiguration = configuration;
                ApplyConfiguration();
            }

            return Evaluator;
        }

        public void AdjustCulture()
        {
            Evaluator.AdjustCulture();
        }

        public void AddCustomFunctions(IEnumerable<CustomFunctionDefinition> functions)
        {
            if (functions == null)
            {
                // A null sequence returns without resetting, so the current configuration stays
                // applied.
                return;
            }

            foreach (var function in functions)
            {
                Evaluator.AddCustomFunction(function);
            }

            // The reset makes the next UseConfiguration reapply, even for the same configuration
            // object.
            ResetConfiguration();
        }

        public void Dispose()
        {
            ReleaseResources();
            GC.SuppressFinalize(this);
        }

        private void SubscribeToAnalysisOutputs()
        {
            if (AnalysisOutputs != null)
            {
                // Through this handler the outputs hold a reference to this host until
                // ReleaseResources removes it.
                AnalysisOutputs.VariablesCollectionChanged += OnVariablesCollectionChanged;
            }
        }

        private void OnVariablesCollectionChanged(object sender, EventArgs e)
        {
            // A change to the analysis variables only marks the configuration stale. The variables
            // are rebuilt on the next UseConfiguration call.
            ResetConfiguration();
        }

        private Evaluator CreateEvaluator()
        {
            // The measurements are extended from MatricesInfo when it exists and are otherwise
            // passed unchanged, which covers processor data built without a transform analysis.
            var measurements = ProcessorData.MatricesInfo?.BuildExtended(ProcessorData.Measurements) ?? ProcessorData.Measurements;
            var evaluator = new Evaluator(ProcessorData.Containers, ProcessorData.FieldData, measurements, ProcessorData.LayoutDetails);
            InitializeXmlContext(evaluator);
            return evaluator;
        }

        private void InitializeXmlContext(Evaluator evaluator)
        {
            // The transform analysis becomes the default XML document, and the run details go
            // under the "run" key. Either one is skipped when it is null.
            if (ProcessorData.MatrixTransformAnalysis != null)
            {
                evaluator.DataContext.Xml = ToXDocument<MatrixTransformAnalysis>(ProcessorData.MatrixTransformAnalysis);
            }

            if (ProcessorData.AssayRunDetails != null)
            {
                evaluator.DataContext.Xmls["run"] = ToXDocument<AssayRunDetails>(ProcessorData.AssayRunDetails);
            }
        }

        private XDocument ToXDocument<T>(T model)
        {
            // The model is serialized to a string and parsed back, so the evaluator queries an XML
            // copy rather than the model object.
            return XDocument.Parse(ModelSerializer.SerializeToString<T>(model));
        }

        private void ApplyConfiguration()
        {
            // The data context is refilled first and then the variables, and each step fully
            // replaces what the previous configuration set.
            UpdateDataContext();
            UpdateVariables();
        }

        private void UpdateDataContext()
        {
            UpdateScalars();
            UpdateVectors();
            // These copy the configuration's current container, matrix and position indices, and
            // its field-numeric flag, into the data context.
            Evaluator.DataContext.UContainerIndex = CurrentConfiguration.UContainerIndex;
            Evaluator.DataContext.UMatrixIndex = CurrentConfiguration.UMatrixIndex;
            Evaluator.DataContext.IsFieldNumeric = CurrentConfiguration.IsFieldNumeric;
            Evaluator.DataContext.UPositionIndex = CurrentConfiguration.UPositionIndex;
        }

        private void UpdateScalars()
        {
            // Clearing first stops keys from an earlier ScalarProperties from lingering, and a
            // null source then leaves the scalars empty.
            Evaluator.DataContext.Scalars.Clear();
            if (ProcessorData.ScalarProperties == null)
            {
                return;
            }

            foreach (var scalar in ProcessorData.ScalarProperties)
            {
                Evaluator.DataContext.Scalars[scalar.Key] = scalar.Value;
            }
        }

        private void UpdateVectors()
        {
            Evaluator.DataContext.Vectors.Clear();
            if (ProcessorData.VectorProperties == null)
            {
                return;
            }

            foreach (var vector in ProcessorData.VectorProperties)
            {
                Evaluator.DataContext.Vectors[vector.Key] = vector.Value;
            }
        }

        private void UpdateVariables()
        {
            // Variables are cleared so that only those of the current container and configuration
            // remain.
            Evaluator.VariableContext.ClearVariables();
            AddAnalysisVariables();
            AddConfigurationVariables();
        }

        private void AddAnalysisVariables()
        {
            if (AnalysisOutputs == null)
            {
                return;
            }

            // A container index of −1 selects every analysis variable.
            var containerIndex = CurrentConfiguration.UContainerIndex;
            foreach (var variable in GetVariablesForContainer(containerIndex))
            {
                // Analysis variables are always added unflagged, under their full reference name.
                Evaluator.VariableContext.AddOrUpdateVariable(variable.ReferenceName, variable.Value, false);
                var suffix = $"#{variable.UContainerIndex}";
                // A global variable whose own container is the current one also gets a local
                // alias. For example, with container 2, "Mean#2" is added as "Mean" as well.
                // Replace removes every "#2" in the name, not only the trailing one.
                if (variable.IsGlobal && variable.UContainerIndex == containerIndex && variable.ReferenceName.EndsWith(suffix))
                {
                    var localName = variable.ReferenceName.Replace(suffix, "");
                    Evaluator.VariableContext.AddOrUpdateVariable(localName, variable.Value, false);
                }
            }
        }

        private void AddConfigurationVariables()
        {
            // Configuration variables are added second, so for a name they share with an analysis
            // variable, the configuration's value is the one passed last.
            foreach (var variable in CurrentConfiguration.Variables)
            {
                Evaluator.VariableContext.AddOrUpdateVariable(variable.Name, variable.Value, variable.IsFlagged);
            }
        }

        private IEnumerable<AnalysisVariable> GetVariablesForContainer(int containerIndex)
        {
            var allContainers = containerIndex == -1;
            // The filter is lazy and runs during the loop. Container 1 yields the global variables
            // plus those of container 1, and −1 yields all variables.
            return AnalysisOutputs.AnalysisVariables.Where(variable => variable.IsGlobal || variable.UContainerIndex == containerIndex || allContainers);
        }

        private void ResetConfiguration()
        {
            // This sentinel is never a configuration passed by callers, so the reference check in
            // UseConfiguration fails and the next call reapplies.
            CurrentConfiguration = NullEvaluator.Default;
        }

        private void ReleaseResources()
        {
            if (AnalysisOutputs != null)
            {
                AnalysisOutputs.VariablesCollectionChanged -= OnVariablesCollectionChanged;
            }

            Evaluator?.Dispose();
        }
    }

    /// <summary>
    /// A two-level dictionary from container index to z index to matrix. It has no eviction and
    /// lives as long as its owner.
    /// </summary>
    internal class FieldMatrixCache
    {
        public FieldMatrixCache()
        {
            Cache = new Dictionary<int, ContainerMatrices>();
        }

        private Dictionary<int, ContainerMatrices> Cache { get; }

        public bool ContainsMatrix(int zIndex, int containerIndex)
        {
            if (Cache.ContainsKey(containerIndex))
            {
                return Cache[containerIndex].ContainsKey(zIndex);
            }

            return false;
        }

        public IMatrix<double> GetCachedMatrix(int zIndex, int containerIndex)
        {
            if (!ContainsMatrix(zIndex, containerIndex))
            {
                // A miss returns null rather than throwing.
                return null;
            }

            return Cache[containerIndex][zIndex];
        }

        public void StoreMatrix(int zIndex, int containerIndex, Matrix1D<double> matrix)
        {
            // The inner dictionary is created lazily, and storing the same pair again overwrites
            // the earlier matrix.
            if (!Cache.ContainsKey(containerIndex))
            {
                Cache[containerIndex] = new ContainerMatrices();
            }

            Cache[containerIndex][zIndex] = matrix;
        }

        private class ContainerMatrices : Dictionary<int, IMatrix<double>>
        {
        }
    }
}
