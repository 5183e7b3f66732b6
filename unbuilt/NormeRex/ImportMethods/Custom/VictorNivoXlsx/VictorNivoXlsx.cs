/*
 * Imports measurement data from .xlsx workbooks through a custom import interface. Each public
 * entry point copies the input to a temporary file held by FileContext, which loads the workbook
 * lazily and deletes the copy when disposed. ResolveFileStructure reads the plate dimensions,
 * picks a version-specific operation parser, parses and validates the operations and builds the
 * supported measurement matrices. CheckCompatibility compares these matrices with the context's
 * expected measurements, while Import goes on to parse matrix containers and metadata. Both entry
 * points dispose the FileContext in their finally blocks.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    using Aspose.Cells;
    using NormeRex.Data;
    using NormeRex.Data.Pmc;
    using NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationParserVersions;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class VictorNivoXlsx : MarshalByRefObject, IImportMethodCustom
    {
        /// <summary>
        /// Applies the Aspose.Cells license once, before any instance reads a workbook.
        /// </summary>
        static VictorNivoXlsx()
        {
            NormeRex.Data.Persistence.ImportCells.AsposeLicence.SetCellsLicense();
        }

        /// <summary>
        /// Returns false for an invalid path or an unresolvable structure. Returns true when the
        /// context expects no measurements, when they match, or when only field data is missing.
        /// Throws MeasurementsIncompatibleException for any other difference. Every other exception
        /// becomes false, including a CellsException rethrown by ResolveFileStructure.
        /// </summary>
        public bool CheckCompatibility(string path, ImportContext context)
        {
            FileContext file = null;
            try
            {
                if (!FileContext.ValidateFile(path))
                    return false;

                file = new FileContext(path);

                IOperationParser parser;
                var structure = ResolveFileStructure(file, out parser);

                if (structure == null)
                {
                    return false;
                }

                // When the context expects no measurements, a resolvable structure is enough to
                // count as compatible.
                if (context?.Measurements == null)
                    return true;

                MeasurementsComparisonResult result = context.Measurements.Compare(structure.Measurements);
                if (result.AreEqual)
                {
                    return true;
                }

                // Missing field data is still accepted; only other differences raise the exception
                // below.
                if (result.IsMissingFieldData)
                {
                    return true;
                }

                throw new MeasurementsIncompatibleException(result.ErrorMessage, structure.Measurements, this.Name);
            }
            catch (MeasurementsIncompatibleException)
            {
                throw;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                file?.Dispose();
                GC.Collect();
            }
        }

        /// <summary>
        /// Returns a CustomImportResult holding either an error message or the parsed metadata,
        /// matrix containers, measurements and file contents. A CellsException from loading or
        /// parsing is reported as an unsupported or corrupt file.
        /// </summary>
        public CustomImportResult Import(string path)
        {
            FileContext file = null;
            try
            {
                if (!FileContext.ValidateFile(path))
                    return new CustomImportResult("The specified path is not valid.");

                file = new FileContext(path);

                IOperationParser parser;
                var structure = ResolveFileStructure(file, out parser);
                if (structure == null)
                    return new CustomImportResult("Input file is not compatible with this import method.");

                // ResolveFileStructure already rejects an empty operation list, so this applies
                // only when every operation is a scan.
                if (structure.Operations.All(operation => operation.MeasurementType == MeasurementType.Scan))
                {
                    throw new CustomImportMessageException("This file contains scan measurement data. Analysis of scan data is not available with the currently installed software version. Please contact support@vendor.example for latest information and availability of this feature.");
                }

                var workbook = file.Workbook;

                // The matrix parsers are chosen by the workbook version that ResolveFileStructure
                // detected.
                var containers = MatrixParser.GetContainers(
                    VersionResolver.GetSupportedMatrixParsers(structure.Version),
                    workbook,
                    structure.Operations,
                    structure.Measurements.Width,
                    structure.Measurements.Height);

                var fileMetaData = OperationParserVersions.OperationParserBase.GetMetaData(file.OriginalFilePath, workbook, parser).ToList();
                if (fileMetaData.Count == 0)
                    return new CustomImportResult("Input file is not compatible with this import method.");

                // Files larger than 50,000,000 bytes are not embedded. Otherwise the temporary
                // copy is read whole as text.
                string embeddedData = (new FileInfo(file.FilePath).Length > 50000000) ? "" : File.ReadAllText(file.FilePath);

                return new CustomImportResult(fileMetaData, embeddedData, containers, null, structure.Measurements, "VictorNivoXlsx");
            }
            catch (CellsException)
            {
                return new CustomImportResult("This file's format is not supported or file is corrupted.");
            }
            finally
            {
                file?.Dispose();
            }
        }

        /// <summary>
        /// Returns null for any failure except CellsException, which propagates. Import then
        /// reports a corrupt file, while CheckCompatibility's general catch turns it into false.
        /// The parser is set to null first so the out value is assigned on every path. It can still
        /// be non-null when the result is null.
        /// </summary>
        private VictorNivoFileStructure ResolveFileStructure(FileContext file, out IOperationParser parser)
        {
            parser = null;
            if (file == null)
                return null;

            try
            {
                var workbook = file.Workbook;

                int width, height;
                if (!OperationParserBase.TryGetDimensions(workbook, out width, out height))
                {
                    return null;
                }

                var version = VersionResolver.GetVersion(workbook);
                parser = VersionResolver.GetOperationParser(version);

                // Height is passed before width here, unlike in BuildSupportedMeasurements.
                var operationsList = OperationParserBase.ParseOperations(workbook, height, width, parser).ToList();
                var measurements = this.BuildSupportedMeasurements(operationsList, width, height, parser);

                if (measurements == null)
                {
                    return null;
                }

                // Copied into a local because a lambda cannot capture an out parameter.
                var operationParser = parser;
                // BuildSupportedMeasurements validates only non-scan operations, so this check
                // also covers scan operations. An empty list is rejected too.
                if (operationsList.Count == 0 || operationsList.Any(t => !operationParser.ValidateOperation(t)))
                {
                    return null;
                }

                return new VictorNivoFileStructure(operationsList, measurements, version);
            }
            catch (CellsException)
            {
                throw;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one matrix per non-scan operation and returns null as soon as one of them fails
        /// validation. The counter i rises for every validated non-scan operation, even one later
        /// dropped by the default case, so ids can skip. For example, EndPoint, Scan, Kinetics
        /// gives Raw1 and Raw2.
        /// </summary>
        private NormeRex.Data.SupportedMeasurements BuildSupportedMeasurements(
            IEnumerable<ImportOperation> operations,
            int width,
            int height,
            IOperationParser parser)
        {
            int i = 0;
            var assayMatrices = new List<NormeRex.Data.Xml.assayMatrix>();

            var operationsList = operations.ToList();
            var mpMatricesIndexes = GetMpMatricesIndex(operationsList).ToList();
            for (int operationsListIndex = 0; operationsListIndex < operationsList.Count; operationsListIndex++)
            {
                var operation = operationsList[operationsListIndex];
                if (operation.MeasurementType == MeasurementType.Scan)
                {
                    continue;
                }

                if (!parser.ValidateOperation(operation))
                    return null;

                var formatting = GetNumericalFormatting(mpMatricesIndexes, operationsListIndex, operation.Technology);
                var m = new NormeRex.Data.Xml.assayMatrix()
                {
                    Id = "Raw" + ++i,
                    Name = operation.MatrixName,
                    NumericalFormatting = formatting
                };

                switch (operation.MeasurementType)
                {
                    case MeasurementType.EndPoint:
                        m.Type = NormeRex.Data.Xml.assayMatrixType.EndPoint;
                        break;

                    case MeasurementType.Kinetics:
                        m.Type = NormeRex.Data.Xml.assayMatrixType.Kinetic;
                        m.XAxisType = NormeRex.Data.Xml.assayMatrixXAxisType.Time;
                        m.XAxisTypeSpecified = true;
                        break;

                    // Spectrum operations that carry plate data are stored as end-point matrices.
                    case MeasurementType.Spectrum:
                        m.Type = operation.IsPlateData ?
                            NormeRex.Data.Xml.assayMatrixType.EndPoint :
                            NormeRex.Data.Xml.assayMatrixType.Spectrum;
                        break;

                    // Z-focus scans use a distance x-axis measured in millimetres.
                    case MeasurementType.ZFocusScan:
                        m.Type = NormeRex.Data.Xml.assayMatrixType.ZFocusScan;
                        m.XAxisType = NormeRex.Data.Xml.assayMatrixXAxisType.Distance;
                        m.XAxisTypeSpecified = true;
                        m.XAxisUnits = "mm";
                        break;
                    default:
                        m = null;
                        break;
                }

                if (m != null)
                {
                    assayMatrices.Add(m);
                }
            }

            return new NormeRex.Data.SupportedMeasurements(assayMatrices.ToArray(), width, height, false, false);
        }

        /// <summary>
        /// Returns null for an mP matrix index. Returns scientific formatting with precision 0 for
        /// LUM, TRF, FI and FP operations. Returns null for every other technology.
        /// </summary>
        private static NormeRex.Data.Xml.assayMatrixNumericalFormatting GetNumericalFormatting(
            List<int> mpMatricesIndexes,
            int importOperationIndex,
            DetectionTechnology importOperationTechnology)
        {
            NormeRex.Data.Xml.assayMatrixNumericalFormatting formatting = null;

            if (mpMatricesIndexes.Contains(importOperationIndex))
            {
                return null;
            }

            switch (importOperationTechnology)
            {
                case DetectionTechnology.LUM:
                case DetectionTechnology.TRF:
                case DetectionTechnology.FI:
                case DetectionTechnology.FP:

                    formatting = new NormeRex.Data.Xml.assayMatrixNumericalFormatting()
                    {
                        Precision = 0,
                        Type = NormeRex.Data.Xml.assayMatrixNumericalFormattingType.Scientific
                    };
                    break;

                default:
                    break;
            }

            return formatting;
        }

        /// <summary>
        /// Yields the index of each "mP" operation that directly follows a "P polarization"
        /// operation, which itself follows an "S polarization" one. For example, names [S
        /// polarization, P polarization, mP, X] yield 2. The range starts at 2 so that x - 2 is
        /// never negative, and lists shorter than three yield nothing. The result is lazy; the
        /// caller materializes it with ToList.
        /// </summary>
        private static IEnumerable<int> GetMpMatricesIndex(List<ImportOperation> operationsList)
        {
            const string mP = "mP";
            const string sPolarization = "S polarization";
            const string pPolarization = "P polarization";

            if (operationsList == null || operationsList.Count < 3)
            {
                return Enumerable.Empty<int>();
            }

            return Enumerable
                .Range(2, operationsList.Count - 2)
                .Where(x => operationsList[x].MatrixName == mP && operationsList[x - 1].MatrixName == pPolarization && operationsList[x - 2].MatrixName == sPolarization);
        }

        public string Name { get; } = "VictorNivoXlsx";

        class VictorNivoFileStructure
        {
            public VictorNivoFileStructure(List<ImportOperation> operations, NormeRex.Data.SupportedMeasurements measurements, string version)
            {
                this.Operations = operations;
                this.Measurements = measurements;
                this.Version = version;
            }

            internal List<ImportOperation> Operations { get; }

            internal NormeRex.Data.SupportedMeasurements Measurements { get; }

            internal string Version { get; }
        }

        /// <summary>
        /// Works on a copy of the file at a generated temporary path with the same extension, so
        /// Aspose never opens the original. Dispose, or the finalizer as a fallback, releases the
        /// workbook and deletes the copy.
        /// </summary>
        class FileContext : IDisposable
        {
            private readonly Lazy<Workbook> _workbookLoader = null;

            private readonly string _originalFilePath = null;

            private readonly string _tempFilePath = null;

            public string FilePath => _tempFilePath;

            public string OriginalFilePath => _originalFilePath;

            public Workbook Workbook => _workbookLoader.Value;

            public FileContext(string filePath)
            {
                if (!ValidateFile(filePath))
                    throw new ArgumentException("The specified path is not valid.", nameof(filePath));

                _originalFilePath = filePath;

                string ext = Path.GetExtension(_originalFilePath);
                _tempFilePath = NormeRex.Common.FilePathHelper.Instance.GenerateTemporaryFilePath(ext);

                // File.Copy is called without overwrite, so it throws if the generated path
                // already exists.
                File.Copy(_originalFilePath, _tempFilePath);

                // Lazy, so constructing a FileContext only copies the file; the workbook is parsed
                // on the first read of Workbook.
                _workbookLoader = new Lazy<Workbook>(() => new Workbook(_tempFilePath));
            }

            /// <summary>
            /// The suffix check is case-sensitive, so "data.XLSX" is rejected.
            /// </summary>
            public static bool ValidateFile(string filePath)
            {
                if (!File.Exists(filePath) ||
                    !filePath.EndsWith(".xlsx"))
                    return false;
                return true;
            }

            private void ReleaseUnmanagedResources()
            {
                // release the workbook object if loaded
                if (_workbookLoader != null && _workbookLoader.IsValueCreated)
                {
                    // Guarded by IsValueCreated so that cleanup never loads a workbook just to
                    // dispose it.
                    this.Workbook?.Dispose();
                }

                // delete temporary file
                if (File.Exists(_tempFilePath))
                {
                    try
                    {
                        File.Delete(_tempFilePath);
                    }
                    catch (Exception ex)
                    {
                        // Deletion failures are logged as warnings rather than thrown, so neither
                        // Dispose nor the finalizer raises.
                        NormeRex.Common.Logger.Write.Warn($"Unable to delete a temporary file at {_tempFilePath}.", ex);
                    }
                }
            }

            public void Dispose()
            {
                ReleaseUnmanagedResources();
                // Cleanup has already run, so the finalizer is suppressed to avoid repeating it.
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Runs only when Dispose was never called.
            /// </summary>
            ~FileContext()
            {
                ReleaseUnmanagedResources();
            }
        }
    }
}
