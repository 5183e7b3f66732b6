/*
 * Turns a parsed workbook into import operations, matrix definitions, matrix data and metadata.
 * The constructor reads the Parameters sheet first, because the dimensions and declarations it
 * yields are needed while operations are collected. It then collects, deduplicates and sorts the
 * operations, and rejects the workbook if there are none or any is unsupported. Parse later runs
 * the type-specific matrix parser for each operation and groups the results into one container per
 * container index. GetMetaData gathers sheet metadata and signatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;
using Matrix = NormeRex.Data.Xml.Matrix;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal abstract class OperationParserBase : IOperationParser {
        /// <summary>
        /// Returns the parse method for a type, or null when the type has no parser; that operation
        /// then yields no matrix.
        /// </summary>
        protected abstract MatrixParserMethod GetMatrixParser(MeasurementType measurementType);

        /// <summary>
        /// Called from the constructor, once for Plate and then once for Well, before any derived
        /// constructor body runs.
        /// </summary>
        protected abstract List<ImportOperation> GetImportOperations(WorksheetType type);

        protected NodeWorkbook Workbook { get; }

        protected ILog Log { get; }

        private Parameters WorkbookParameters { get; }

        protected Dimensions Dimensions => WorkbookParameters.Dimensions;

        protected OperationDeclaration[] Declarations => WorkbookParameters.Declarations;

        private NivoSignature[] Signatures => WorkbookParameters.Signatures;

        /// <summary>
        /// Set once during construction, already sorted by GetSortingOrder.
        /// </summary>
        private ImportOperation[] Operations { get; }

        protected MatrixParser MatrixParser { get; }

        public SupportedMeasurements Measurements { get; }

        protected OperationParserBase(NodeWorkbook workbook, ILog log) {
            Workbook = workbook ?? throw new ArgumentNullException(nameof(workbook));
            Log = log;

            // This must come first because MatrixParser, GetSortingOrder and derived overrides
            // read Dimensions and Declarations. Create throws NotSupportedException when no
            // dimensions node is found, including when there is no Parameters sheet.
            WorkbookParameters = Parameters.Create(ReadParametersNodes());
            MatrixParser = new MatrixParser(Dimensions);

            // This calls the virtual GetImportOperations and GetSortingOrder from the constructor,
            // so derived overrides run before the derived constructor body.
            Operations = ParseOperations().ToArray();

            // The whole import is refused when no operation was found or when any single operation
            // fails IsSupported.
            if (!Operations.Any() || Operations.Any(o => !IsSupported(o))) {
                throw new ArgumentException("Invalid operations.");
            }

            Measurements = BuildSupportedMeasurements();

            if (Measurements == null) {
                throw new ArgumentException("Invalid measurements.");
            }
        }

        public ParseResult Parse() {
            var matrixCollection = new MatrixCollection();

            // Operations are parsed in sorted order, which sets the order of matrices inside each
            // container and the order of the matrix names.
            foreach (var operation in Operations) {
                var matrix = ParseMatrix(operation);

                matrixCollection.Add(operation, matrix);
            }

            return matrixCollection.GetResult();
        }

        private SupportedMeasurements BuildSupportedMeasurements() {
            return new SupportedMeasurements(
                    Operations
                            .GroupBy(o => o.ContainerData.Index)
                            .First()
                            .Select((o, i) => BuildMatrix(o, i + 1))
                            .ToArray(),
                    Dimensions.Width,
                    Dimensions.Height);
        }

        private static Matrix BuildMatrix(ImportOperation importOperation, int matrixNumber) {
            var matrix = new Matrix {
                Id = $"Raw{matrixNumber}",
                Name = importOperation.MatrixName,
                NumericalFormatting = GetNumericalFormatting(),
                Units = importOperation.MeasurementUnit
            };

            FillMatrixTypeSettings(matrix, importOperation);

            return matrix;
        }

        private static void FillMatrixTypeSettings(Matrix matrix, ImportOperation importOperation) {
            switch (importOperation.Details.Type) {
                case MeasurementType.EndPoint:
                    matrix.Type = MatrixType.Endpoint;
                    break;
                case MeasurementType.Kinetics:
                    matrix.Type = MatrixType.Kinetics;
                    matrix.XAxisType = AxisType.Time;
                    matrix.XAxisTypeSpecified = true;
                    break;
                case MeasurementType.Spectrum:
                    // Spectrum read as plate data becomes an endpoint matrix; from well data it is
                    // spectral.
                    matrix.Type = importOperation.IsPlateData ? MatrixType.Endpoint : MatrixType.Spectral;
                    break;
                case MeasurementType.ZFocusScan:
                    matrix.Type = MatrixType.Scan;
                    matrix.XAxisType = AxisType.Distance;
                    matrix.XAxisTypeSpecified = true;
                    matrix.XAxisUnits = "mm";
                    break;
                case MeasurementType.Scan:
                    matrix.Type = MatrixType.Scan;
                    break;
                default:
                    // Any type without a case here throws, which aborts the constructor through
                    // BuildSupportedMeasurements.
                    throw new NotSupportedException($"The {importOperation.Details.Type} is not supported.");
            }
        }

        private static MatrixNumericalFormatting GetNumericalFormatting() {
            return new MatrixNumericalFormatting {
                Type = MatrixNumericalFormattingType.SignificantFigures
            };
        }

        private IMatrix<double> ParseMatrix(ImportOperation operation) {
            var worksheet = GetWorksheet(operation);
            var matrixParser = GetMatrixParser(operation.Details.Type);

            // A null parser gives a null matrix, which MatrixCollection.Add ignores.
            return matrixParser?.Invoke(worksheet, operation);
        }

        private Worksheet GetWorksheet(ImportOperation operation) {
            // Plate data is parsed from the Plate sheet and everything else from the Well sheet.
            return operation.IsPlateData ? Workbook.GetWorksheet(WorksheetType.Plate).Worksheet : Workbook.GetWorksheet(WorksheetType.Well).Worksheet;
        }

        protected virtual bool IsSupported(ImportOperation operation) {
            // EndPoint is accepted only as plate data, Spectrum and Z-focus scan only as well
            // data, and every other type is accepted.
            switch (operation.Details.Type) {
                case MeasurementType.EndPoint:
                    return operation.IsPlateData;
                case MeasurementType.Spectrum:
                case MeasurementType.ZFocusScan:
                    return !operation.IsPlateData;
                default:
                    return true;
            }
        }

        private IEnumerable<ImportOperation> ParseOperations() {
            // Plate operations are deduplicated before well operations are added. Only matching
            // kinetic plate operations collapse, and Distinct keeps the first of each set.
            var distinctPlateOperations = GetImportOperations(WorksheetType.Plate).Distinct(ImportOperation.PlateKineticsComparer);
            var wellOperations = GetImportOperations(WorksheetType.Well);

            var importOpertions = distinctPlateOperations.Concat(wellOperations);

            // OrderBy is stable, so operations with the same sorting key keep their
            // plate-before-well and source order.
            return importOpertions.OrderBy(GetSortingOrder);
        }

        protected IEnumerable<NodeBase> ReadPlateNodes() {
            if (!Workbook.TryGetWorksheet(WorksheetType.Plate, out NodeWorksheet nodeWorksheet)) {
                return Enumerable.Empty<NodeBase>();
            }

            // The plate node provider is given the plate width read from the Parameters sheet.
            return new PlateWorksheetNodeProvider(nodeWorksheet, Dimensions.Width).Enumerate();
        }

        protected IEnumerable<NodeBase> ReadWellNodes() {
            if (!Workbook.TryGetWorksheet(WorksheetType.Well, out NodeWorksheet nodeWorksheet)) {
                return Enumerable.Empty<NodeBase>();
            }

            return new WellWorksheetNodeProvider(nodeWorksheet).Enumerate();
        }

        private IEnumerable<NodeBase> ReadParametersNodes() {
            if (!Workbook.TryGetWorksheet(WorksheetType.Parameters, out NodeWorksheet nodeWorksheet)) {
                return Enumerable.Empty<NodeBase>();
            }

            return new ParametersWorksheetNodeProvider(nodeWorksheet).Enumerate();
        }

        protected virtual int GetSortingOrder(ImportOperation operation) {
            // Returns the position of the first matching declaration, and operations matching none
            // sort after all others. With two declarations, an operation matching only the second
            // gets 1.
            var index = EnumerableExtensions.IndexWhere(Declarations, d => d.IsMatch(operation));

            return index <= -1 ? int.MaxValue : index;
        }

        public MetaData[] GetMetaData() {
            // Duplicate sheet metadata are removed using MetaData's own equality. Signatures are
            // appended afterwards without deduplication.
            return EnumerateWorkbookMeta()
                    .Distinct()
                    .Concat(EnumerateSignatures())
                    .ToArray();
        }

        private IEnumerable<MetaData> EnumerateWorkbookMeta() {
            return Workbook.Worksheets.SelectMany(EnumerateWorksheetMeta);
        }

        private static IEnumerable<MetaData> EnumerateWorksheetMeta(NodeWorksheet nodeWorksheet) {
            // Only MetaDataNode results are kept; other node kinds from the provider are ignored.
            foreach (var node in new MetaDataNodeProvider(nodeWorksheet).Enumerate()) {
                if (node is MetaDataNode metaDataNode) {
                    yield return metaDataNode.MetaData;
                }
            }
        }

        private IEnumerable<MetaData> EnumerateSignatures() {
            return Signatures.Select(signature => signature.GetMeta());
        }

        /// <summary>
        /// Collects parsed matrices into one container per ContainerData.Index and records the
        /// matrix names only once.
        /// </summary>
        private class MatrixCollection {
            private readonly List<string> _matrixNames = new List<string>();

            /// <summary>
            /// Keyed by container index. Each new index also appends its container id to
            /// _containerIds, in the order containers are first created.
            /// </summary>
            private readonly Dictionary<int, Container<double>> _containersMap = new Dictionary<int, Container<double>>();

            private readonly List<string> _containerIds = new List<string>();
            /// <summary>
            /// Holds the container index of the first matrix added. Only operations in that
            /// container contribute names, so names are not repeated for every plate.
            /// </summary>
            private int? _firstPlateIndex;

            public void Add(ImportOperation operation, IMatrix<double> matrix) {
                // An operation without a matrix adds neither a container nor a name.
                if (matrix == null) {
                    return;
                }

                EnsureAndGetContainer(operation).Add(matrix);
                AddMatrixName(operation);
            }

            private Container<double> EnsureAndGetContainer(ImportOperation operation) {
                var containerIndex = operation.ContainerData.Index;

                if (!_containersMap.ContainsKey(containerIndex)) {
                    _containersMap[containerIndex] = new Container<double>(Enumerable.Empty<IMatrix<double>>());
                    _containerIds.Add(operation.ContainerData.Id);
                }

                return _containersMap[containerIndex];
            }

            private void AddMatrixName(ImportOperation operation) {
                if (!_firstPlateIndex.HasValue) {
                    _firstPlateIndex = operation.ContainerData.Index;
                }

                // With matrices A and B in container 1 followed by A and B in container 2, the
                // name list is A, B.
                if (_firstPlateIndex != operation.ContainerData.Index) {
                    return;
                }

                _matrixNames.Add(operation.MatrixName);
            }

            public ParseResult GetResult() {
                var containers = new Containers<double>(_containersMap.Values, _matrixNames);
                var correctIds = GetCorrectContainerIds();

                return new ParseResult(containers, correctIds);
            }

            private string[] GetCorrectContainerIds() {
                // No ids at all, or only null or empty ones, give null. Otherwise null ids become
                // empty strings so positions stay aligned; null and P2 give an empty string and
                // P2.
                return !_containerIds.Any() || _containerIds.All(string.IsNullOrEmpty) ?
                        null :
                        _containerIds.Select(cId => cId ?? "").ToArray();
            }
        }

        /// <summary>
        /// Holds the settings read from the Parameters sheet; only Create builds it.
        /// </summary>
        private class Parameters {
            public static Parameters Create(IEnumerable<NodeBase> parameterNodes) {
                Dimensions dimensions = null;

                var operationDeclarations = new List<OperationDeclaration>();
                var signatures = new List<NivoSignature>();

                // Node order matters: a later dimensions node replaces an earlier one, while
                // declarations and signatures keep their sheet order.
                foreach (var node in parameterNodes) {
                    if (node is DimensionsNode dimensionsNode) {
                        dimensions = dimensionsNode.Dimensions;
                        continue;
                    }

                    if (node is OperationDeclarationNode operationDeclarationNode) {
                        operationDeclarations.Add(operationDeclarationNode.OperationDeclaration);
                        continue;
                    }

                    if (node is SignatureNode signatureNode) {
                        signatures.Add(signatureNode.Signature);
                    }
                }

                if (dimensions == null) {
                    throw new NotSupportedException("The plate size could not be resolved.");
                }

                return new Parameters(dimensions, operationDeclarations.ToArray(), signatures.ToArray());
            }

            private Parameters(Dimensions dimensions, OperationDeclaration[] declarations, NivoSignature[] signatures) {
                Dimensions = dimensions;
                Declarations = declarations;
                Signatures = signatures;
            }

            public Dimensions Dimensions { get; }

            public OperationDeclaration[] Declarations { get; }

            public NivoSignature[] Signatures { get; }
        }
    }
}
