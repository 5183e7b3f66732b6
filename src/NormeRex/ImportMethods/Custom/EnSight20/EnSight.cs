/*
 * Reads an XML plate-reader export and turns it into plate containers of endpoint, kinetic or
 * spectral matrices, plus string field matrices and a list of metadata entries. CheckCompatibility
 * and Import both go through IsCompatible. It loads the file, or reuses the one already cached for
 * that path. It sorts the operation data into standard, imaging or combined. It then builds the
 * matrix layout and stores it in _importInfo, along with the kinetic handling, the plate barcodes
 * and the wavelength-scan settings. ImportCore depends on that state. It lists the screen guids
 * first, so data points can be mapped to plate numbers. Next it collects IterationResult sequences
 * for each matrix, gives every value a plate, matrix, well and iteration address, and groups the
 * values into containers by plate.
 */
using NormeRex.PlugIns.ImportMethod;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.EnSight20;

namespace NormeRex.ImportMethods.Custom.EnSight20 {
    /// <summary>
    /// Instance fields carry state from the compatibility check into the import. The same instance
    /// has to see IsCompatible succeed before Import can build containers.
    /// </summary>
    public class EnSight : IImportMethodCustom {

        /// <summary>
        /// The classification comes from the names of the primary-result elements in the first
        /// screen. A primary element named "file" marks imaging data.
        /// </summary>
        private enum OperationDataType {
            Standard,
            Imaging,
            StandardAndImaging
        }

        /// <summary>
        /// Selects the wavelengthscan elements two levels below each operation. Their count is
        /// taken as the number of spectral matrices.
        /// </summary>
        private const string XpathWavelengthscan = "/export/protocol/measurementSequence/operations/*/*/wavelengthscan";

        /// <summary>
        /// Cached document, reused while the same file path is imported again.
        /// </summary>
        private XmlDocument _xmlDoc;
        private string _loadedToImportFilePath;
        /// <summary>
        /// Matrix layout produced by a successful compatibility check. ImportCore later writes Ids
        /// and Names into its Matrices and FieldMatrices entries.
        /// </summary>
        private SupportedMeasurementsEx _importInfo;
        /// <summary>
        /// Decides how a kinetic value's iteration index is derived. ReadFieldPosition treats
        /// Undefined as IterationsAsCycle.
        /// </summary>
        private KineticHandling _kineticHandling;
        /// <summary>
        /// When true, each standard operation yields two matrices, a signal one and a reference
        /// one.
        /// </summary>
        private bool _isLabelFreeBioChemicalAssay;
        private OperationDataType _operationData;
        /// <summary>
        /// One list of AnalysisParameter values per resultSet of the first evaluationResult, in
        /// resultSet order. The import walks through these lists with imagingMatrixBase.
        /// </summary>
        private List<List<string>> _imagingResultSetMatrixNames;
        private bool _isWavelengthScan;
        private int _numWavelengthScanMatrices;
        /// <summary>
        /// One entry per wavelengthscan node. ImportData indexes it by target matrix, so entry i
        /// describes matrix i.
        /// </summary>
        private List<WavelengthInfo> _wavelengthInfo;
        /// <summary>
        /// One barcode per measurementData or evaluationResult, depending on which compatibility
        /// path ran last.
        /// </summary>
        private List<string> _platesBarCodeList;
        /// <summary>
        /// Screen guids in document order. A plate number is a guid's index plus one.
        /// </summary>
        private List<string> _screenGuids;

        /// <summary>
        /// Also passed to MeasurementsIncompatibleException to identify this importer.
        /// </summary>
        public string Name { get; } = "EnSightXml20";

        /// <summary>
        /// Returns false when the file can't be read as a supported export, and true when the
        /// context has no measurements to match. When the layouts differ numerically it throws
        /// instead of returning false, so the caller gets the comparison's error message.
        /// </summary>
        public bool CheckCompatibility(IImportFile file, IImportContext context) {
            if (!IsCompatible(file, context, out var importInfo)) {
                return false;
            }

            if (context?.Measurements == null) {
                return true;
            }

            var invImportInfo = importInfo.ToSupportedMeasurements();
            var result = context.Measurements.Compare(invImportInfo);
            if (result.AreNumericalEqual) {
                return true;
            }

            throw new MeasurementsIncompatibleException(result.ErrorMessage, invImportInfo, Name);
        }

        /// <summary>
        /// ImportCore returns null when an InvalidDataException was caught. That null is replaced
        /// by a result carrying only the text "Error".
        /// </summary>
        public ICustomImportResult Import(IImportFile file, IImportContext context) {
            var result = ImportCore(file, context);
            return result ?? new CustomImportResult("Error");
        }

        /// <summary>
        /// Loads the document and fills in the instance fields. Any exception thrown inside the try
        /// block is logged and turned into false. LoadFileToImport runs before the try, so read and
        /// parse errors from loading propagate to the caller.
        /// </summary>
        private bool IsCompatible(IImportFile file, IImportContext context, out SupportedMeasurementsEx measurements) {
            measurements = null;

            // Covers both a null file and a file that does not exist.
            if (file?.Exists != true) {
                return false;
            }

            LoadFileToImport(file, out var xmlDoc);

            try {
                if (!IsVersionCompatible(xmlDoc)) {
                    return false;
                }

                // A missing wellsX or wellsY attribute parses an empty string, throws
                // FormatException and ends in the catch below as false.
                var plateWidth = int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsX")?.Value ?? "");
                var plateHeight = int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsY")?.Value ?? "");

                var evaluationResults = GetEvaluationResultNode(xmlDoc);

                // Stored in a field because Import later dispatches on the same classification.
                _operationData = DeterimineOperationsDataType(xmlDoc);

                var isCompatible = false;

                switch (_operationData) {
                    case OperationDataType.Imaging:
                        isCompatible = IsCompatibleImaging(evaluationResults, plateWidth, plateHeight, out  measurements);
                        break;
                    case OperationDataType.Standard:
                        isCompatible = IsCompatibleStandard(xmlDoc, plateWidth, plateHeight, out measurements);
                        break;
                    case OperationDataType.StandardAndImaging:
                        isCompatible = IsCompatibleImagingAndStandardCombined(xmlDoc, evaluationResults, plateWidth, plateHeight, out measurements);
                        break;
                    default:
                        // Reached only for an enum value outside the three handled cases.
                        throw new NotImplementedException();
                }

                // A failed check does not overwrite _importInfo, so any layout from an earlier
                // successful check stays in place.
                if (isCompatible) {
                    _importInfo = measurements;
                }
                return isCompatible;
            }
            catch (Exception e) {
                Trace.WriteLine(e);
                measurements = null;
                return false;
            }
        }

        /// <summary>
        /// Accepts a document with no version attribute or an unparsable one. Only major version 3
        /// and above is rejected: "2.5" passes and "3.0" returns false.
        /// </summary>
        private bool IsVersionCompatible(XmlDocument xmlDoc) {
            var versionString = xmlDoc.DocumentElement?.Attributes["version"]?.Value;
            if (versionString == null || !Version.TryParse(versionString, out var versionObj)) {
                return true;
            }

            if (versionObj.Major >= 3) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the evaluationResult elements of every screen, not just the first.
        /// </summary>
        private static XmlNodeList GetEvaluationResultNode(XmlDocument xmlDoc) {
            return xmlDoc.SelectNodes("/export/protocol/screen/evaluationResult");
        }

        /// <summary>
        /// Ignores operation data whose primary result is "file", because those are imaging
        /// operations. Spectral takes precedence over kinetics. For example, max plateIteration 1
        /// with max iteration 1 gives Endpoint, while max plateIteration 1 with max iteration 5
        /// gives Kinetics with IterationsAsCycle. Every remaining node needs both iteration
        /// attributes, otherwise parsing throws. The out flag ends up false on every path.
        /// </summary>
        private MatrixType DetermineReadingTypeForStandard(XmlDocument xmlDoc, out bool kineticTimeIsCycle) {
            var allOpearationDataChildNodes = xmlDoc.SelectNodes("/export/protocol/screen/measurementData")
                .SelectNodesFromNodeList("operationData/*")
                .Where(node => node.SelectSingleNode("*[@isPrimaryResult='true']")?.Name != "file").ToList();

            var maxPlateIteration = MaxPlateIteration(allOpearationDataChildNodes);
            var maxIteration = MaxIteration(allOpearationDataChildNodes);
            var readingType = MatrixType.Endpoint;
            kineticTimeIsCycle = false;

            // Side effect: sets the wavelength-scan fields that IsCompatibleStandard and
            // ImportDataStandard read later.
            _isWavelengthScan = DetermineIsWavelengthScan(xmlDoc, out _numWavelengthScanMatrices);
            if (_isWavelengthScan) {
                readingType = MatrixType.Spectral;
            }
            else if (maxPlateIteration == 1 && maxIteration == 1) {
                readingType = MatrixType.Endpoint;
            }
            else {
                readingType = MatrixType.Kinetics;
                kineticTimeIsCycle = StoreKineticMetaData(maxPlateIteration, maxIteration);
            }

            return readingType;
        }

        /// <summary>
        /// Chooses how iteration indexes map to kinetic points. Max plateIteration 1 with at least
        /// 2 iterations, or equal maxima such as 4 and 4, uses the iteration number directly.
        /// Different maxima, such as 3 and 6, use a lookup list built later from the distinct
        /// plateIteration and iteration pairs. It returns false on every path, so the kinetic X
        /// axis stays time.
        /// </summary>
        private bool StoreKineticMetaData(int maxPlateIteration, int maxIteration) {
            if (maxPlateIteration == 1) {
                if (maxIteration < 2) {
                    throw new NotImplementedException("All results have a plateIteration of 1 but there are less than 2 iteration values");
                }

                _kineticHandling = KineticHandling.IterationsAsCycle;
            }
            else if (maxPlateIteration == maxIteration) {
                _kineticHandling = KineticHandling.IterationsAsCycle;
            }
            else {
                _kineticHandling = KineticHandling.IterationLookupList;
            }

            return false;
        }

        /// <summary>
        /// The out count is 0 when no wavelengthscan element is present, and the number of such
        /// elements otherwise.
        /// </summary>
        private bool DetermineIsWavelengthScan(XmlDocument xmlDoc, out int numWavelengthScanMatrices) {
            var wavelengthscanNodes = xmlDoc.SelectNodes(XpathWavelengthscan);
            if (wavelengthscanNodes == null || wavelengthscanNodes.Count == 0) {
                numWavelengthScanMatrices = 0;
                return false;
            }

            numWavelengthScanMatrices = wavelengthscanNodes.Count;
            return true;
        }

        /// <summary>
        /// Runs during import. The node count must equal the one recorded during the compatibility
        /// check, so each spectral matrix keeps its own start, end and step. A missing start, end
        /// or step child parses an empty string and throws FormatException.
        /// </summary>
        private void SetupWavelengthScanInfo(XmlDocument xmlDoc) {
            var wavelengthscanNodes = xmlDoc.SelectNodes(XpathWavelengthscan);
            if (wavelengthscanNodes == null) {
                throw new InvalidProgramException("No wavelengthscan node found");
            }

            if (wavelengthscanNodes.Count != _numWavelengthScanMatrices) {
                throw new InvalidProgramException("wavelengthscanNodes count does not match _numWavelengthScanMatrices");
            }

            _wavelengthInfo = new List<WavelengthInfo>();

            foreach (XmlNode wavelengthscanNode in wavelengthscanNodes) {
                int nodeEnd = int.Parse(wavelengthscanNode.SelectSingleNode("end")?.InnerText ?? "");
                var nodeStart =
                    int.Parse(wavelengthscanNode.SelectSingleNode("start")?.InnerText ?? "");
                var nodeStep = int.Parse(wavelengthscanNode.SelectSingleNode("step")?.InnerText ?? "");
                _wavelengthInfo.Add(new WavelengthInfo(nodeStart, nodeEnd, nodeStep));
            }
        }

        /// <summary>
        /// Lists all Matrixnames from resultSet nodes
        /// </summary>
        /// <param name="evaluationResults"></param>
        /// <param name="matrixNames"></param>
        /// <returns>true if nodes are found</returns>
        /// <exception cref="InvalidProgramException"></exception>
        private bool GetImagingInfo(XmlNodeList evaluationResults, out List<string> matrixNames) {

            // A null result from the helper means there is no imaging results element, so false is
            // returned with null names.
            if (GetAllResultsNodesFirstResultContainer(evaluationResults) == null) {
                matrixNames = null;
                return false;
            }

            if (GetAnalysisParametersFirstResultContainerFirstResults(evaluationResults) == null) {
                throw new InvalidProgramException();
            }

            // Only the first evaluationResult is inspected. Its resultSets define the imaging
            // matrix names used for every screen.
            var resultSetNodes = evaluationResults[0].SelectNodes("results/resultSet");
            if (resultSetNodes == null) {
                throw new InvalidDataException("resultSet not found");
            }

            matrixNames = new List<string>();
            _imagingResultSetMatrixNames = new  List<List<string>>();

            foreach (var resultSetNode in resultSetNodes) {
                var containerNodes = ((XmlNode)resultSetNode).SelectNodes("resultContainer");
                if (containerNodes == null) {
                    throw new InvalidDataException("resultContainer not found");
                }

                if (containerNodes.Count != 1) {
                    throw new NotImplementedException("Only 1 resultContainer per resultSet is currently supported");
                }

                // Reads the AnalysisParameter of each child of the first results element. Distinct
                // collapses repeats across data points, so 96 wells each carrying parameters A and
                // B give the two names A and B.
                var analysisParameterList =  containerNodes[0].SelectNodes("results[1]/*/@AnalysisParameter")
                    ?.Cast<XmlNode>().Select(n => n.Value).Distinct() ?? Enumerable.Empty<string>();

                var analysisParameterGuids = analysisParameterList.ToList();

                foreach (var analysisParameterGuid in analysisParameterGuids) {
                    matrixNames.Add(analysisParameterGuid);
                }

                // The flat list becomes the matrix names. The nested list keeps the per-resultSet
                // grouping so the import can later take one resultSet's names at a time.
                _imagingResultSetMatrixNames.Add(analysisParameterGuids);
            }

            return true;
        }

        /// <summary>
        /// Throws rather than returning false when there is no measurementData. The plate count is
        /// the number of measurementData barcodes. The matrix count is the number of non-"file"
        /// primary results in the first screen, doubled for label-free biochemical assays, so 3
        /// operations become 6 matrices.
        /// </summary>
        private bool IsCompatibleStandard(XmlDocument xmlDoc, int plateWidth, int plateHeight, out SupportedMeasurementsEx importInfo) {
            var importScreenNodes = xmlDoc.SelectNodes("/export/protocol/screen/measurementData");
            if (importScreenNodes == null || importScreenNodes.Count==0) {
                throw new InvalidDataException("No /export/protocol/screen/measurementData node found");
            }

            var allOpearationDataChildNodes = importScreenNodes.SelectNodesFromNodeList("operationData/*").ToList();

            // The return value is not used. Only the out field matters here.
            DetermineIsLabelFree(xmlDoc, allOpearationDataChildNodes, out _isLabelFreeBioChemicalAssay);

            _platesBarCodeList = BuildBarCodesFromMeasurementData(importScreenNodes).ToList();
            var numPlates = _platesBarCodeList.Count;


            var readingType = DetermineReadingTypeForStandard(xmlDoc, out var kineticTimeIsCycle);
           
            var numMatrices = GetNumMatricesToImportFromOperationData(xmlDoc);

            // Each wavelength scan must line up with exactly one imported matrix.
            if (_isWavelengthScan && numMatrices != _numWavelengthScanMatrices) {
                throw new InvalidDataException("numMatrices does not correspond to numWavelengthScanMatrices");
            }

            if (_isLabelFreeBioChemicalAssay) {
                numMatrices *= 2;
            }

            // The X axis is marked as specified only for non-endpoint matrices. The axis kind is
            // Cycle only when kineticTimeIsCycle is true.
            var matrices = 
                Enumerable.Range(1, numMatrices)
                    .Select(i => new Matrix() { Type = readingType, XAxisTypeSpecified = readingType != MatrixType.Endpoint, XAxisType = kineticTimeIsCycle?AxisType.Cycle:AxisType.Time})
                    .ToArray();
            importInfo = new SupportedMeasurementsEx(matrices, plateWidth, plateHeight, numPlates, false, false);
            return true;
        }

        /// <summary>
        /// Creates one matrix per AnalysisParameter name, using the name as both Id and Name. The
        /// plate count is the number of evaluationResult barcodes. The X axis is specified only for
        /// kinetics.
        /// </summary>
        private bool IsCompatibleImaging(XmlNodeList evaluationResults, int plateWidth, int plateHeight, out SupportedMeasurementsEx importInfo) {

            if (!GetImagingInfo(evaluationResults, out var firstResultAnalysisParameters)) {
                importInfo = null;
                return false;
            }

            _platesBarCodeList = BuildBarCodesFromEvaluationResult(evaluationResults).ToList();
            var numPlates = _platesBarCodeList.Count;

            // Queries the same evaluationResult elements again through the owning document.
            var allEvaluationResultsNodes =
                evaluationResults[0].OwnerDocument?.SelectNodes("/export/protocol/screen/evaluationResult");

            if (allEvaluationResultsNodes != null && allEvaluationResultsNodes.Count > 1) {
                // Every screen must reach the same final plate iteration. Maxima of 5 and 5 pass,
                // while 5 and 3 throw.
                if (allEvaluationResultsNodes.Cast<XmlNode>().Select(x => GetMaxResultsAttributeSingleNode(x, "plateIteration")).Distinct().Count() > 1) {
                    throw new InvalidDataException("There are multiple /export/protocol/screen/evaluationResult nodes each with different max plateIteration");
                }
            }

            var readingType = DetermineReadingTypeForImaging(evaluationResults);

            var matrices =
                firstResultAnalysisParameters
                    .Select(mn => new Matrix () {Id = mn, Name = mn, Type = readingType, XAxisTypeSpecified = readingType == MatrixType.Kinetics, XAxisType = AxisType.Time})
                    .ToArray();

            importInfo = new SupportedMeasurementsEx(matrices, plateWidth, plateHeight, numPlates, false, false);
            return true;


        }

        /// <summary>
        /// A lazy iterator, but callers call ToList, so the barcode checks run during the
        /// compatibility check. Each evaluationResult must carry exactly one distinct plateBC value
        /// across all of its result attributes.
        /// </summary>
        private static IEnumerable<string> BuildBarCodesFromEvaluationResult(XmlNodeList evaluationResults) {
            foreach (XmlNode evaluationResult in evaluationResults) {
                var uniqueBarodes = GetEvaluationResultAllAttributesSingleNode(evaluationResult,"plateBC")?.Cast<XmlNode>()
                    .Select(n=>n.Value)
                    .Distinct().ToList();

                if (uniqueBarodes?.Count != 1) {
                    throw new InvalidDataException("1 distinct bar code is expected per evaluationResult in screen, i.e. Kaleido 2.0 ensures that there is only one plate inside each screen.");
                }

                yield return uniqueBarodes.First();
            }
        }

        private static XmlNodeList GetOperationDataResultAllAttributesSingleNode(XmlNode measurementData, string attributeName) {
            var results = measurementData.SelectNodes($"operationData/*/@{attributeName}");
            return results ?? throw new InvalidProgramException($"Attribute {attributeName} not found in results");
        }
        /// <summary>
        /// Same rule as above, applied to each measurementData: all operation data under it must
        /// share one plateBC.
        /// </summary>
        private static IEnumerable<string> BuildBarCodesFromMeasurementData(XmlNodeList measurementDataNodes) {
            foreach (XmlNode measurementData in measurementDataNodes) {
                var uniqueBarodes = GetOperationDataResultAllAttributesSingleNode(measurementData, "plateBC").Cast<XmlNode>()
                    .Select(n => n.Value)
                    .Distinct().ToList();

                if (uniqueBarodes.Count != 1) {
                    throw new InvalidDataException("1 distinct bar code is expected per screen in screen, i.e. Kaleido 2.0 ensures that there is only one plate inside each screen.");
                }

                yield return uniqueBarodes.First();
            }
        }

        private static IEnumerable<XmlNode> GetAllResultsNodesFirstResultContainer(XmlNodeList evaluationResult) {
            return evaluationResult.SelectNodesFromNodeList("results/resultSet/resultContainer[1]/results");
        }

        /// <summary>
        /// Plate iteration decides imaging kinetics. A maximum of 0 or 1 gives Endpoint. Anything
        /// higher gives Kinetics and sets PlateIterationAsCycle, replacing whatever kinetic
        /// handling the standard path stored.
        /// </summary>
        private MatrixType DetermineReadingTypeForImaging(XmlNodeList evaluationResult) {
            var maxPlateIteration = GetMaxResultsAttribute(evaluationResult, "plateIteration");
            var maxIteration = GetMaxResultsAttribute(evaluationResult, "iteration");

            if (maxPlateIteration == 1 || maxPlateIteration == 0) {
                return MatrixType.Endpoint;
            }

            _kineticHandling = KineticHandling.PlateIterationAsCycle;
            return MatrixType.Kinetics;
        }

        /// <summary>
        /// Parses every matching attribute across all evaluationResults. With no match, Max throws
        /// InvalidOperationException.
        /// </summary>
        private static int GetMaxResultsAttribute(XmlNodeList evaluationResult, string attributeName) {
            return (from plateIteration in GetEvaluationResultAllAttributes(evaluationResult, attributeName).Select(n=>int.Parse(n.Value)).ToList() select plateIteration).Max();
        }
        /// <summary>
        /// Single-node form used for the per-screen consistency check. Non-numeric values throw
        /// FormatException.
        /// </summary>
        private static int GetMaxResultsAttributeSingleNode(XmlNode evaluationResult, string attributeName) {
            return (from plateIteration in GetEvaluationResultAllAttributesSingleNode(evaluationResult, attributeName).Cast<XmlNode>().Select(n => int.Parse(n.Value))
                select plateIteration).Max();
        }

        private static XmlNodeList GetEvaluationResultAllAttributesSingleNode(XmlNode evaluationResult, string attributeName) {
            var results = evaluationResult.SelectNodes("results/resultSet/resultContainer/results/*" + @"/@" + attributeName);
            if (results == null) {
                throw new InvalidProgramException($"Attribute {attributeName} not found in results");
            }
            return results;
        }
        private static IEnumerable<XmlNode> GetEvaluationResultAllAttributes(XmlNodeList evaluationResult, string attributeName) {
            var results = evaluationResult.SelectNodesFromNodeList(
                $@"results/resultSet/resultContainer/results/*/@{attributeName}");
            if (results == null) {
                throw new InvalidProgramException($"Attribute {attributeName} not found in results");
            }
            return results;
        }

        /// <summary>
        /// Both imaging and standard are combined only one reading type is supported
        /// and and the number of plates must match
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="evaluationResult"></param>
        /// <param name="importInfo"></param>
        /// <returns></returns>
        private bool IsCompatibleImagingAndStandardCombined(XmlDocument xmlDoc, XmlNodeList evaluationResult, int plateWidth, int plateHeight, out SupportedMeasurementsEx importInfo) {
            // Both checks run for their side effects as well as their results. The standard check
            // runs second, so its barcode list and wavelength flags are the ones kept. If the
            // imaging check fails, imagingMatchingMeasurements is null, the dereference below
            // throws, and IsCompatible reports false.
            IsCompatibleImaging(evaluationResult, plateWidth, plateHeight, out var imagingMatchingMeasurements);
            IsCompatibleStandard(xmlDoc, plateWidth, plateHeight,  out var standardImportInfo);

            var imagingMatrices = imagingMatchingMeasurements.Matrices;
            var imagingNumPlates = imagingMatchingMeasurements.NumPlates;

            var standardMatrices = standardImportInfo.Matrices;
            var standardnumPlates = standardImportInfo.NumPlates;
            
            // Only the first matrix of each kind is compared. The assumption is that every matrix
            // within a kind shares its type.
            if (standardMatrices.First().Type != imagingMatrices.First().Type ) {
                throw new InvalidDataException("The reading type differs in imaging and standard measurements");
            }

            // Both kinds must describe the same number of plates, because containers are grouped
            // by plate.
            if (standardnumPlates != imagingNumPlates) {
                throw new InvalidDataException("The number of plates in the imaging data (" + imagingNumPlates + ") " +
                                               "is different to the number of plates in the standard operations " + standardnumPlates);
            }

            // Imaging matrices come first, then standard ones, then field matrices. Union drops
            // entries that Matrix's equality considers identical.
            var combinedMatrices = Enumerable.Empty<Matrix>()
                .Union(imagingMatrices)
                .Union(standardMatrices)
                .Union(imagingMatchingMeasurements.FieldMatrices)
                .Union(standardImportInfo.FieldMatrices)
                .ToArray();

            var combinedNumPlates = imagingNumPlates;

            importInfo = new SupportedMeasurementsEx(combinedMatrices, plateWidth, plateHeight, combinedNumPlates, false, false);

            return true;
        }

        /// <summary>
        /// Counts one primary-result name per operationData of the first screen, skipping "file".
        /// For example, the names signal, signal, file give 2.
        /// </summary>
        private static int GetNumMatricesToImportFromOperationData(XmlDocument xmlDoc) {
            return GetOperationDataPrimaryResultNames(xmlDoc).Count(x => x != "file");
        }

        /// <summary>
        /// A single distinct name "file" means Imaging, and any other single name means Standard.
        /// Several names including "file" mean StandardAndImaging. Several names without "file"
        /// mean Standard.
        /// </summary>
        private OperationDataType DeterimineOperationsDataType(XmlDocument xmlDoc) {
            var operationResultNames = GetOperationDataPrimaryResultNames(xmlDoc).Distinct().ToArray();

            if (operationResultNames.Count() == 1) {
                if (operationResultNames[0] == "file") {
                    return OperationDataType.Imaging;
                }

                return OperationDataType.Standard;
            }

            if (operationResultNames.Contains("file")) {
                return OperationDataType.StandardAndImaging;
            }

            return OperationDataType.Standard;
        }

        /// <summary>
        /// Looks only at the first screen and only at the first data point of each operationData.
        /// That gives one primary-result element name per operation.
        /// </summary>
        private static IEnumerable<string> GetOperationDataPrimaryResultNames(XmlDocument xmlDoc) {
            var isPrimaryNodes = xmlDoc.SelectNodes("/export/protocol/screen[1]/measurementData/operationData/*[1]/*[@isPrimaryResult='true']");
            if (isPrimaryNodes == null) {
                throw new InvalidDataException("No operation data elements found");
            }

            return isPrimaryNodes.Cast<XmlNode>().Select(x => x.Name).ToList();
        }

        /// <summary>
        /// Returns false with the flag cleared when there is no label-free operation. The flag
        /// comes from the isbiochemicalAssay text, which bool.Parse must accept. If the first data
        /// point has a signal that is not the primary result, both are false. Otherwise signal and
        /// reference must both be present, or the method throws. It can return true while the flag
        /// stays false when the isbiochemicalAssay node is absent.
        /// </summary>
        private static bool DetermineIsLabelFree(XmlDocument xmlDoc, IEnumerable<XmlNode> allOpearationDataChildNodes,
            out bool isBioChemicalAssay) {

            isBioChemicalAssay = false;
            
            if (xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations/label-free") == null) {
                return false;
            }

            var isBioChemicalNode = xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations/label-free/isbiochemicalAssay");
            if (isBioChemicalNode != null) {
                isBioChemicalAssay = bool.Parse(isBioChemicalNode.InnerText);
            }

            // First throws when there is no operation data child at all.
            var first = allOpearationDataChildNodes.First();
            var signal = first.SelectSingleNode("signal");
            if (signal != null) {
                if (signal.Attributes?["isPrimaryResult"]?.Value != "true") {
                    isBioChemicalAssay = false;
                    return false;
                }
            }

            var reference = first.SelectSingleNode("reference");
            if (signal == null || reference == null) {
                throw new InvalidDataException(
                    "/export/protocol/measurementSequence/operations/label-free element is present, but there are no signal or reference nodes under operation data nodes.");

            }
            return true;
        }

        private bool IsKineticTimeCycle(string importScriptText) {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(importScriptText);

            var xmlNode = xmlDoc.SelectSingleNode("/ImportScript/Params/KineticTimeIsCycle");
            return false;


        }

        private static int MaxPlateIteration(IEnumerable<XmlNode> allOpearationDataChildNodes) {
            return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "plateIteration");
        }

        private static int MaxIteration(IEnumerable<XmlNode> allOpearationDataChildNodes) {
            return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "iteration");
        }

        private static int MaxNumOperationDataChildNodeAttribute(IEnumerable<XmlNode> allOpearationDataChildNodes,
            string attributeName) {
            return MaxAttributeString(allOpearationDataChildNodes.Select(x => x.Attributes[attributeName]));
        }

        /// <summary>
        /// A missing attribute in the sequence is null, so reading its Value throws before Max
        /// runs.
        /// </summary>
        private static int MaxAttributeString(IEnumerable<XmlAttribute> allAttributes) {
            return allAttributes.Select(n => int.Parse(n.Value)).Max();
        }


        /// <summary>
        /// Reuses the cached document. It runs the compatibility check only when none has succeeded
        /// yet. If that check fails, _importInfo stays null and Import throws
        /// InvalidProgramException, which this method does not catch. Screen guids must be built
        /// before Import, because every data point's plate number is looked up from them.
        /// </summary>
        private CustomImportResult ImportCore(IImportFile file, IImportContext context) {
            LoadFileToImport(file, out var xmlDoc);

            if (_importInfo == null) {
                IsCompatible(file, context, out var importInfo);
            }

            try {
                BuildScreenGuids(xmlDoc);

                // ToArray runs the lazy metadata iterator inside the try block, so its exceptions
                // surface here.
                var metaData = ReadMetaData(file, xmlDoc).ToArray();

                var matrixResults = Import(out var matrixNames, _xmlDoc);

                // zMatrixIndex walks _importInfo.Matrices, and zFieldMatrixIndex walks
                // FieldMatrices. zMatrixBase walks the merged matrix list and matrixNames, and it
                // counts both kinds.
                int zMatrixIndex = 0;  // zMatrixIndex: Address of the imported result table
                int zFieldMatrixIndex = 0;  // zMatrixIndex: Address of the imported result table
                int zMatrixBase = 0;  // zMatrixBase: Used with multiple analysis parameter per table so we know where to import next one.
                List<ValueWithAddress<PointBase>> imported = new List<ValueWithAddress<PointBase>>();

                var importedFields = new List<ValueWithAddress<string>>();
                foreach (var matrixResult in matrixResults) {

                    var importedPlate = matrixResult.ToList();
                    // The first element's type decides whether the whole merged matrix is treated
                    // as field data.
                    if (importedPlate[0] is ImportedFieldResult) {

                        var importFieldsOfMatrix = importedPlate.OfType<ImportedFieldResult>()
                            .Select(f => ReadFieldPosition(f, zFieldMatrixIndex)).ToList();
                        importedFields.AddRange(importFieldsOfMatrix);

                        // Each distinct iteration index gets its own field matrix. Three
                        // iterations produce "Iteration 1: name" to "Iteration 3: name" in three
                        // consecutive FieldMatrices slots, while a single iteration keeps the bare
                        // name.
                        var numKeys = importFieldsOfMatrix.Select(f=>f.zPointIndex).Distinct().Count();
                        for (int i = 0; i < numKeys; i++) {
                            var baseMatrixname = (numKeys > 1 ? $"Iteration {i + 1}: " : "") + matrixNames[zMatrixBase];
                            _importInfo.FieldMatrices[zFieldMatrixIndex+i].Id = baseMatrixname;
                            _importInfo.FieldMatrices[zFieldMatrixIndex+i].Name = baseMatrixname;
                        }

                        zFieldMatrixIndex += numKeys;
                        zMatrixBase++;

                    }
                    else {

                        var importedValuesForMatrix = importedPlate.OfType<ImportedResult>().ToList();

                        // Non-null only for kinetic matrices that use the IterationLookupList
                        // handling.
                        var iterationResultList =
                            BuildIterationResultList(importedValuesForMatrix,
                                _importInfo.Matrices[zMatrixIndex].Type == MatrixType.Kinetics);

                        foreach (var importedValueForMatrix in importedValuesForMatrix) {
                            // NaN marks a reading that did not parse. Skipping it leaves that well
                            // empty in the matrix.
                            if (!double.IsNaN(importedValueForMatrix.Result)) {
                                imported.Add(ReadDataPoint(importedValueForMatrix, zMatrixIndex, iterationResultList));
                            }
                        }
                        // Names are assigned here, after the layout was built, so the container
                        // names below match the export's operation or parameter names.
                        _importInfo.Matrices[zMatrixIndex].Id = matrixNames[zMatrixBase];
                        _importInfo.Matrices[zMatrixIndex].Name = matrixNames[zMatrixBase];

                        zMatrixIndex++;
                        zMatrixBase++;

                    }
                }

                // Values are grouped by plate and ordered by plate index. Each container holds one
                // matrix per _importInfo.Matrices entry, in layout order. Any non-endpoint type,
                // spectral included, is built as a kinetic matrix.
                var containers = imported
                    .GroupBy(p => p.zContainerIndex)
                    .OrderBy(g => g.Key)
                    .Select(c => new Container<double>(_importInfo.Matrices
                                 .Select((matrix, i) => matrix.Type != MatrixType.Endpoint ? GetKineticMatrix(c, i) 
                                     : GetEndpointMatrix(c, i, p => (Point1D<double>) p)).ToList()));

                // Field values are grouped the same way, but every field matrix is a string
                // endpoint matrix.
                var fieldContainers = importedFields
                    .GroupBy(p => p.zContainerIndex)
                    .OrderBy(g => g.Key)
                    .Select(c => new Container<string>(_importInfo.FieldMatrices
                        .Select((mi, i) => GetEndpointMatrix(c, i, s => new Point1D<string>(s, false))).ToList()));


                var measurements =
                    new NormeRex.Data.Pmc.Containers<double>(containers,
                        _importInfo.Matrices.Select(m => m.Name).ToList());

                // No field container set is passed on when the layout has no field matrices.
                var importFieldContainers = _importInfo.FieldMatrices.Any()
                    ? new FieldContainers(fieldContainers,
                        _importInfo.FieldMatrices.Select(m => m.Name).ToList())
                    : null;

                return new CustomImportResult(metaData,
                    null,
                    measurements,
                    null,
                    _importInfo.ToSupportedMeasurements(),
                    "", importFieldContainers);
            }
            catch (InvalidDataException) {
                return null;
            }
        }

        /// <summary>
        /// Turns the 1-based plate, position and iteration into 0-based addresses. Plate 2,
        /// position 13, iteration 3 gives container 1, position 12, iteration 2.
        /// IterationLookupList falls into the default case and throws.
        /// </summary>
        private ValueWithAddress<string> ReadFieldPosition(ImportedFieldResult result, int zMatrixIndex) {

            var kineticHandling = _kineticHandling == KineticHandling.Undefined ? KineticHandling.IterationsAsCycle : _kineticHandling;
            int zIterationIndex;
            switch (kineticHandling) {
                case KineticHandling.Undefined:
                    throw new InvalidProgramException();
                case KineticHandling.IterationsAsCycle:
                    zIterationIndex = result.Iteration - 1;
                    break;
                case KineticHandling.PlateIterationAsCycle:
                    zIterationIndex = result.PlateIteration - 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new ValueWithAddress<string>(
                result.PlateNum - 1,
                zMatrixIndex,
                result.Position - 1,
                zIterationIndex,
                result.Result);
        }

        /// <summary>
        /// Produces one entry per well, from 0 to Width*Height-1, so a 12x8 plate gives 96 entries.
        /// Wells without a value are Empty. If several values share a well, only the first is used.
        /// </summary>
        private IMatrix<TResult> GetEndpointMatrix<T, TResult>(IEnumerable<ValueWithAddress<T>> points,
            int zMatrixIndex, Func<T, Point1D<TResult>> valueConverter) {
            var dict = points
                .Where(p => p.zMatrixIndex == zMatrixIndex)
                .GroupBy(p => p.zPositionIndex)
                .ToDictionary(g => g.Key, g => g.ToList());
            // With no values for this matrix, every well is filled with Empty.
            if (!dict.Any()) {
                return new Matrix1D<TResult>(Enumerable.Range(0, _importInfo.Width * _importInfo.Height)
                    .Select(x => new Position1D<TResult>(Point1D<TResult>.Empty)));
            }
            return new Matrix1D<TResult>(Enumerable.Range(0, _importInfo.Width * _importInfo.Height)
                .Select(x => dict.ContainsKey(x) ? new Position1D<TResult>(valueConverter.Invoke(dict[x].First().Point)) : new Position1D<TResult>(Point1D<TResult>.Empty)));
        }

        /// <summary>
        /// Gathers each well's points in order of their iteration index. A point that is not a
        /// Point2D&lt;double&gt; becomes null through the as cast.
        /// </summary>
        private IMatrix<double> GetKineticMatrix(IEnumerable<ValueWithAddress<PointBase>> points,
            int zMatrixIndex) {
            var dict = points
                .Where(p => p.zMatrixIndex == zMatrixIndex)
                .GroupBy(p => p.zPositionIndex)
                .ToDictionary(g => g.Key, g => g.ToList());
            if (!dict.Any()) {
                return new Matrix2D<double>(Enumerable.Range(0, _importInfo.Width * _importInfo.Height)
                    .Select(x => new Position2D<double>(Enumerable.Empty<Point2D<double>>())));
            }
            return new Matrix2D<double>(Enumerable.Range(0, _importInfo.Width * _importInfo.Height)
                .Select(x => !dict.ContainsKey(x)
                    ? new Position2D<double>(Enumerable.Empty<Point2D<double>>())
                    : new Position2D<double>(dict[x].OrderBy(pwa => pwa.zPointIndex).Select(pwa => pwa.Point as Point2D<double>))));
        }

        /// <summary>
        /// Checks the case-sensitive "ABS" prefix before upper-casing, so "ABS_A570" maps to
        /// Absorbance, while "abs" reaches the switch as "ABS". Unknown abbreviations throw
        /// NotImplementedException, which ImportCore does not catch.
        /// </summary>
        private static string ExpandTechnologyAbbreviation(string abbreviation) {
            // This allows things like ABS_A570 or ABS_490 to work
            if (abbreviation.StartsWith("ABS")) {
                return "Absorbance";
            }
            switch (abbreviation.ToUpper()) {
                case "FI": return "Fluorescence Intensity";
                case "LUM": return "Luminescence";
                case "ALPHA": return "Alpha";
                case "TRF": return "Time-Resolved Fluorescence";
                case "ABS": return "Absorbance";
                case "LF": return "Label-Free";
                case "IMG": return "Imaging";
                default: throw new NotImplementedException($"{abbreviation} abbreviation not recognised.");
            }
        }

        /// <summary>
        /// Lazy iterator that yields the entries in display order. The technologies entry joins the
        /// expanded technology names and appends the distinct matrix types in parentheses, for
        /// example "Luminescence, Fluorescence Intensity (Endpoint)".
        /// </summary>
        private IEnumerable<MetaData> ReadMetaData(IImportFile file, XmlDocument xmlDoc) {
            var protocolNode = xmlDoc.SelectSingleNode("/export/protocol");
            if (protocolNode == null) {
                throw new ArgumentNullException(nameof(protocolNode));
            }

            // The protocol element must carry guid, name and owner attributes, otherwise reading
            // Value throws.
            var screenProtocolGuid = protocolNode.Attributes?["guid"].Value;
            var screenProtocolName = protocolNode.Attributes?["name"].Value;
            var screenProtocolOwner = protocolNode.Attributes?["owner"].Value;

            var plateTypeName = protocolNode.SelectSingleNode("plateType/@name")?.Value;
            var palteDimensions = string.Format("{0}x{1}",
                protocolNode.SelectSingleNode("plateMap/@wellsX")?.Value,
                protocolNode.SelectSingleNode("plateMap/@wellsY")?.Value);
            var technologies = (xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData/@technologyAbreviation")
                                ?.Cast<XmlNode>().Select(x => x.Value).Distinct().Select(ExpandTechnologyAbbreviation) ?? Enumerable.Empty<string>()).ToList();

            var technologesTechAnDim = string.Join(", ", technologies) + " (" + string.Join(", ",
                _importInfo.Matrices.Select(m => m.Type).Distinct()) + ")";

            yield return new MetaData("Measurement Data File:", "FileName", file.Path);
            yield return new MetaData("Main File Name:", "MainFileName", file.MainFileName);
            yield return new MetaData("Measurements Protocol Name:", "MeasurementsProtocolName", screenProtocolName);
            yield return new MetaData("Measurement Signature:", "MeasurementSignature", screenProtocolGuid);
            yield return new MetaData("Screen Protocol Owner:", "ScreenProtocolOwner", screenProtocolOwner);
            yield return new MetaData("Plate Type:", "PlateTypeName", plateTypeName);
            yield return new MetaData("Plate Dimensions:", "PlateDimensions", palteDimensions);
            yield return new MetaData("Technologies:", "Technologies", technologesTechAnDim);

            // With one plate, the barcode is read from the first data point and trailing
            // whitespace is trimmed. With several plates, the stored list must have one barcode
            // per plate.
            if (_importInfo.NumPlates == 1) {
                var bc = xmlDoc
                    .SelectSingleNode("/export/protocol/screen/measurementData/operationData/*[1]/@plateBC")?.Value
                    .TrimEnd(null);
                yield return new MetaData("Barcode:", "PlateBarcode", bc);
            }
            else {
                if (_platesBarCodeList == null) {
                    throw new NotImplementedException("Plates Barcode information not setup");
                }

                if (_importInfo.NumPlates != _platesBarCodeList.Count) {
                    throw new InvalidProgramException("Unexpected number of plates/barcodes");
                }

                int bcNum = 1;
                foreach (var platesBarCode in _platesBarCodeList) {
                    yield return new MetaData(string.Format("Plate {0} Barcode:", bcNum), string.Format("Plate{0}Barcode", bcNum), platesBarCode);
                    bcNum++;
                }
            }

        }

        /// <summary>
        /// The position of each distinct plateIteration, iteration and start combination in the
        /// list becomes that value's iteration index in ReadDataPoint. Deduplication uses
        /// IterationResult's equality.
        /// </summary>
        private List<IterationResult> BuildIterationResultList(
            IEnumerable<ImportedResult> matrix, bool isKinetic) {
            if (!isKinetic) {
                return null;
            }

            if (_kineticHandling != KineticHandling.IterationLookupList) {
                return null;
            }

            return matrix.Select(result => new IterationResult(result.PlateIteration, result.Iteration, result.PlateIterationStart)).Distinct().ToList();
        }



        /// <summary>
        /// Converts the 1-based plate and well to 0-based addresses and builds the point that suits
        /// the matrix type. Endpoint values always use iteration index 0.
        /// </summary>
        private ValueWithAddress<PointBase> ReadDataPoint(ImportedResult result, int zMatrix, List<IterationResult> iterationResultList) {
            int zPositionIndex = result.Position - 1;
            int zContainerIndex = result.PlateNum - 1;  // Plates
            var matrixResult = result.Result;


            if (_importInfo.Matrices[zMatrix].Type == MatrixType.Endpoint) {
                var endpointPoint = new Point1D<double>(matrixResult, false);

                return new ValueWithAddress<PointBase>(
                    zContainerIndex,
                    zMatrix,
                    zPositionIndex,
                    0,
                    endpointPoint);
            }

            if (_importInfo.Matrices[zMatrix].Type == MatrixType.Kinetics) {
                int zIterationIndex;
                switch (_kineticHandling) {
                    case KineticHandling.Undefined:
                        throw new InvalidProgramException();
                    case KineticHandling.IterationsAsCycle:
                        zIterationIndex = result.Iteration - 1;
                        break;
                    case KineticHandling.PlateIterationAsCycle:
                        zIterationIndex = result.PlateIteration - 1;
                        break;
                    // Finds the value's plateIteration and iteration pair in the lookup list. A
                    // pair seen third in the list becomes iteration index 2.
                    case KineticHandling.IterationLookupList:
                        if (iterationResultList == null) {
                            throw new InvalidProgramException();
                        }

                        int indexOf = iterationResultList.FindIndex(x =>
                            x.Iteration == result.Iteration && x.PlateIteration == result.PlateIteration);
                        if (indexOf == -1) {
                            throw new InvalidProgramException();
                        }

                        zIterationIndex = indexOf;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // We need to import element by element, not by previously building point list and then split it to positions.
                var time = result.Time / 1000.0;
                var kineticPoint = new Point2D<double>(time, matrixResult, false);

                return new ValueWithAddress<PointBase>(
                    zContainerIndex,
                    zMatrix,
                    zPositionIndex,
                    zIterationIndex,
                    kineticPoint);
            }

            if (_importInfo.Matrices[zMatrix].Type == MatrixType.Spectral) {
                // For spectral data, ImportData stored the wavelength in the Time field, and the
                // iteration index was derived from it.
                double wavelength = result.Time;

                int iterationIndex = result.Iteration - 1;  // zIterationIndex: index in the kinetics array (wavelengths in this case)

                var kineticPoint = new Point2D<double>(wavelength, matrixResult, false);

                return new ValueWithAddress<PointBase>(
                    zContainerIndex,
                    zMatrix,
                    zPositionIndex,
                    iterationIndex,
                    kineticPoint);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Reloads only when nothing is cached or the path has changed. A null XmlResolver stops
        /// the parser from resolving external resources referenced by the document.
        /// </summary>
        private void LoadFileToImport(IImportFile file, out XmlDocument xmlDoc) {
            var loadFile = true;
            if (_xmlDoc != null) {
                if (_loadedToImportFilePath == file.Path) {
                    loadFile = false;
                }
            }

            if (loadFile) {
                _xmlDoc = new XmlDocument { XmlResolver = null };
                _xmlDoc.Load(file.OpenRead());
                _loadedToImportFilePath = file.Path;
            }

            xmlDoc = _xmlDoc;
        }


        /// <summary>
        /// Imaging-only exports use the combined path, which handles both kinds of operation data.
        /// </summary>
        private IEnumerable<IEnumerable<IterationResult>> Import(out string[] definedMatrixNames, XmlDocument xmlDoc) {

            if (_importInfo == null) {
                throw new InvalidProgramException("This import scripts requires IsCompatible to have been called first.");
            }
            
            switch (_operationData) {
                case OperationDataType.Standard:
                    return ImportDataStandard(out definedMatrixNames, xmlDoc);
                case OperationDataType.Imaging:
                case OperationDataType.StandardAndImaging:
                    return ImportDataStandardAndImaging(xmlDoc, out definedMatrixNames);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Walks the screens in document order, with screenMarker as the 1-based plate number.
        /// Every operationData claims consecutive matrix slots: an imaging one takes one slot per
        /// parameter of its resultSet, and a standard one takes one slot, or two when label-free.
        /// For example, operations FI then IMG with two parameters give matrix 1 for FI and
        /// matrices 2 and 3 for the parameters. Names are collected from the first screen only.
        /// </summary>
        private IEnumerable<IEnumerable<IterationResult>> ImportDataStandardAndImaging(XmlDocument xmlDoc, out string[] definedMatrixNames) {
            var evaluationResult = GetEvaluationResultNode(xmlDoc);

            if (!GetImagingInfo(evaluationResult, out var matrixNames)) {
                throw new InvalidDataException("Unexpected imaging format.");
            }

            var screens = xmlDoc.SelectNodes("/export/protocol/screen")?.OfType<XmlNode>().ToList();
            if (screens == null) {
                throw new ArgumentNullException(nameof(screens));
            }

            var matrixNameListStandard = new List<string>();
            var matrixResults = new List<ResultsForMatrixOfPlate>();

            int screenMarker = 1;
            foreach (var screen in screens) {
                var operationDatas = screen.SelectNodes("measurementData/operationData")?.OfType<XmlNode>().ToList();
                if (operationDatas == null) {
                    throw new ArgumentNullException(nameof(operationDatas));
                }

                int imagingMatrixBase = 0; // imagingMatrixBase: where to import the imaging matrix (usually 0)
                int standardMatrixBase = 0; // standardMatrixBase: where to import the standard matrix
                foreach (var operationData in operationDatas) {
                    XmlNodeList dataPointsNodes;

                    if (IsOperationDataNodeImaging(operationData)) {
                        dataPointsNodes = GetDataPointsNodesForImaging(operationData);
                        var readingTypeForImaging = DetermineReadingTypeForImaging(evaluationResult);
                        // A null means no calculation matches this operation. It is then skipped
                        // without consuming a matrix slot or a resultSet name list.
                        if (dataPointsNodes != null) {
                            var matrixNamesForResultSet = _imagingResultSetMatrixNames[imagingMatrixBase].ToArray();
                            ImportAllImagingResultsForAnalysis(screenMarker, standardMatrixBase, readingTypeForImaging, dataPointsNodes, matrixResults,
                                matrixNamesForResultSet);
                            standardMatrixBase += matrixNamesForResultSet.Length;
                            imagingMatrixBase++;

                            if (screenMarker == 1) {
                                // first screen only
                                foreach (var s in matrixNamesForResultSet) {
                                    matrixNameListStandard.Add(s);
                                }
                            }
                        }
                    }
                    else {
                        dataPointsNodes = GetDataPointsNodesStandard(operationData);

                        // Re-running this also resets the wavelength-scan fields and the kinetic
                        // handling for each standard operation.
                        var readingTypeForStandard = DetermineReadingTypeForStandard(xmlDoc, out var _);
                        ImportResultsToMatrixResults(matrixResults, dataPointsNodes, standardMatrixBase, screenMarker, readingTypeForStandard, true);
                        standardMatrixBase++;

                        if (_isLabelFreeBioChemicalAssay) {
                            ImportResultsToMatrixResults(matrixResults, dataPointsNodes, standardMatrixBase, screenMarker, readingTypeForStandard, false);
                            standardMatrixBase++;
                        }

                        if (screenMarker == 1) {
                            // first screen only
                            AddMatrixNameFromDataNodeStandard(operationData, matrixNameListStandard);
                        }
                    }
                }

                screenMarker++;
            }

            definedMatrixNames = matrixNameListStandard.ToArray();

            return MergeMatrixResults(matrixResults);
        }
        /// <summary>
        /// Keeps only the data points whose AnalysisParameter equals the given value. Nodes without
        /// the attribute are skipped.
        /// </summary>
        private static IEnumerable<XmlNode> NodesFromNodeListWithAnalysisParameter(XmlNodeList nodeList, string analysisParameterValue) {
            foreach (XmlNode node in nodeList) {
                if (node.Attributes?["AnalysisParameter"]?.Value == analysisParameterValue) {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Adds one ResultsForMatrixOfPlate per parameter, using consecutive matrix indexes from
        /// matrixBase, stored 1-based. The results are lazy and are only parsed when the merged
        /// sequences are enumerated.
        /// </summary>
        private void ImportAllImagingResultsForAnalysis(int plateNum, int matrixBase, MatrixType readingType, XmlNodeList dataPointsNodes, List<ResultsForMatrixOfPlate> matrixResults, string[] matrixNamesForResultSet) {
            var targetMatrix = matrixBase;
            foreach (var resultGuid in matrixNamesForResultSet) {

                var requiredMatrixResultNodes = NodesFromNodeListWithAnalysisParameter(dataPointsNodes, resultGuid);

                var results = ImportResults(requiredMatrixResultNodes, targetMatrix, readingType, true);
                matrixResults.Add(new ResultsForMatrixOfPlate(results, plateNum, targetMatrix+1, null));
                targetMatrix++;
            }
        }

        /// <summary>
        /// Only the exact value "IMG" counts as imaging. A missing attribute makes reading Value
        /// throw.
        /// </summary>
        private static bool IsOperationDataNodeImaging(XmlNode operationDataNode) {
            var value = operationDataNode.Attributes?["technologyAbreviation"].Value;
            return value == "IMG";
        }

        /// <summary>
        /// Skips imaging operations. zMatrixBase restarts at 0 whenever the plate number changes,
        /// so two plates with three operations each fill matrices 1 to 3 twice. Matrix names come
        /// from plate 1 only.
        /// </summary>
        private IEnumerable<IEnumerable<IterationResult>> ImportDataStandard(out string[] definedMatrixNames, XmlDocument xmlDoc) {

            var operationDataNodes = GetOperationDataNodesToImport(xmlDoc);
            if (operationDataNodes == null) {
                throw new InvalidDataException("There is no operationData element at /export/protocol/screen/measurementData/operationData");
            }

            var readingType = DetermineReadingTypeForStandard(xmlDoc, out var kineticTimeIsCycle);

            // Must run before the results are parsed, because spectral data points look up
            // _wavelengthInfo by target matrix.
            if (_isWavelengthScan) {
                SetupWavelengthScanInfo(xmlDoc);
            }

            var matrixNameList = new List<string>();
            var matrixResults = new List<ResultsForMatrixOfPlate>();
            int zMatrixBase = 0;
            int plateNum = -1;
            foreach (var operationDataNode in operationDataNodes) {
                var plateNumParsed = GetPlateNumberFromOperationData(operationDataNode);
                if (plateNumParsed != plateNum) {
                    zMatrixBase = 0;
                    plateNum = plateNumParsed;
                }
                var dataPointsNodes = GetDataPointsNodesStandard(operationDataNode);
                ImportResultsToMatrixResults(matrixResults, dataPointsNodes, zMatrixBase, plateNumParsed, readingType, true);
                zMatrixBase++;

                if (_isLabelFreeBioChemicalAssay) {
                    ImportResultsToMatrixResults(matrixResults, dataPointsNodes, zMatrixBase, plateNumParsed, readingType, false);
                    zMatrixBase++;
                }

                if (plateNumParsed == 1) {
                    AddMatrixNameFromDataNodeStandard(operationDataNode, matrixNameList);
                }
            }

            definedMatrixNames = matrixNameList.ToArray();

            return MergeMatrixResults(matrixResults);
        }

        private void ImportResultsToMatrixResults(List<ResultsForMatrixOfPlate> matrixResults, XmlNodeList dataPointsNodes, int zTargetMatrix, int plateNum,
            MatrixType readingType, bool usePrimaryData) {
            // ToArray parses the data points here, while the current wavelength and label-free
            // state still apply.
            var results = ImportResults(dataPointsNodes, zTargetMatrix, readingType, usePrimaryData).ToArray();
            matrixResults.Add(new ResultsForMatrixOfPlate(results, plateNum, zTargetMatrix+1, null));
        }

        /// <summary>
        /// Yields one sequence per matrix index, from 1 up to the highest stored index. Each
        /// sequence joins that matrix's results for all plates in list order. An empty list makes
        /// Max throw InvalidOperationException.
        /// </summary>
        private IEnumerable<IEnumerable<IterationResult>> MergeMatrixResults(List<ResultsForMatrixOfPlate> matrixResults) {
            int numMatrices = matrixResults.Max(x => x.UMatrixIndex);
            int matrix = 1;
            while (matrix <= numMatrices) {
                yield return MergePlatesDataForMatrix(matrix, matrixResults);
                matrix++;
            }
        }

        private IEnumerable<IterationResult> MergePlatesDataForMatrix(int matrix, List<ResultsForMatrixOfPlate> matrixResults) {
            foreach (var matrixResult in matrixResults) {
                if (matrixResult.UMatrixIndex == matrix) {
                    foreach (var result in matrixResult.Results) {
                        yield return result;
                    }
                }
            }
        }

        /// <summary>
        /// For label-free biochemical assays, one operation gives two names. An operation named
        /// "Read" becomes "Signal (Read)" and "Reference (Read)", matching the two matrices
        /// imported for it.
        /// </summary>
        private void AddMatrixNameFromDataNodeStandard(XmlNode operationDataNode, List<string> matrixNameList) {
            var operationNameAttribute = operationDataNode.SelectSingleNode("@operationName");
            if (operationNameAttribute == null) {
                throw new InvalidDataException("No operationName attribute defined");
            }

            var name = operationNameAttribute.Value;
            var labelledName = _isLabelFreeBioChemicalAssay
                ? "Signal (" + name + ")"
                : name;
            matrixNameList.Add(labelledName);
            
            if (_isLabelFreeBioChemicalAssay) {
                matrixNameList.Add("Reference (" + name + ")");
            }
        }

        private static IEnumerable<XmlNode> GetOperationDataNodesToImport(XmlDocument xmlDoc) {
            var operationDataNodes = xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData");
            foreach (XmlNode node in operationDataNodes) {
                // this is due to field data which require special import procedures
                if (node.SelectSingleNode("*[1]/*[@isPrimaryResult='true']").Name != "file") {
                    yield return node;
                }
            }
        }

        private static IEnumerable<XmlNode> GetAnalysisParametersFirstResultContainerFirstResults(XmlNodeList evaluationResult) {
            return evaluationResult.SelectNodesFromNodeList("results/resultSet/resultContainer[1]/results[1]/*/@AnalysisParameter");
        }

        private static XmlNodeList GetDataPointsNodesStandard(XmlNode operationDataNode) {
            // Data point elements are the children whose local name starts with "dp".
            var dataPointsNodes = operationDataNode.SelectNodes("*[starts-with(local-name(),'dp')]");
            if (dataPointsNodes == null) {
                throw new InvalidDataException("There are no dataPoint nodes under /export/protocol/screen/measurementData/operationData");
            }

            return dataPointsNodes;
        }

        /// <summary>
        /// Follows the operationData up to its screen and takes that screen's first
        /// evaluationResult. There it finds the calculation bound to the operation's name, then the
        /// resultSet whose source is that calculation's name. The dp children of the resultSet's
        /// first resultContainer results are returned.
        /// </summary>
        private static XmlNodeList GetDataPointsNodesForImaging(XmlNode operationDataNode) {
            var operationName = operationDataNode.Attributes["operationName"].Value;
            var evaluationResult =operationDataNode.ParentNode.ParentNode.SelectSingleNode("evaluationResult");
            if (evaluationResult == null) {
                throw new InvalidDataException("Missing evaluationResult node for imaging data");
            }

            var sequenceNode = evaluationResult.SelectSingleNode("appliedSequence/evaluationSequence/calculations/calculation[@operationName=\"" + operationName + "\"]");
            // no calculation node but operation data for images?
            if (sequenceNode == null) {
                return null;
            }
            var calcName = sequenceNode.Attributes["name"].Value;

            var operationDataNodes = evaluationResult.SelectSingleNode("results/resultSet[@source=\"" + calcName + "\"]")
                .SelectSingleNode("resultContainer/results").SelectNodes("*[starts-with(local-name(),'dp')]");
            if (operationDataNodes == null) {
                throw new InvalidDataException("There are no dataPoint nodes under /export/protocol/screen/evaluationResult/results/resultSet");
            }

            return operationDataNodes;
        }

        private IEnumerable<IterationResult> ImportResults(XmlNodeList dataPointsNodes, int targetMatrix, MatrixType readingType, bool isPrimary) {
            return ImportResults(dataPointsNodes.OfType<XmlNode>(), targetMatrix,  readingType,  isPrimary);
        }

        /// <summary>
        /// Lazy: each node is parsed only when the sequence is enumerated.
        /// </summary>
        private IEnumerable<IterationResult> ImportResults(IEnumerable<XmlNode> dataPointsNodes, int targetMatrix, MatrixType readingType, bool isPrimary) {
            foreach (var node in dataPointsNodes) {
                yield return ImportData(node, targetMatrix, readingType, isPrimary);
            }
        }

        // targetMatrix used for wavelengthscan handling, if not wavelengthscan then this value is ignored
        private IterationResult ImportData(XmlNode dataPointNode, int targetMatrix, MatrixType readingType, bool isPrimary) {

            // The plate number comes from the screen guid, not from any attribute on the data
            // point.
            int plateNum = GetPlateNumberFromDataPoint(dataPointNode);
            // wellId is turned into a 1-based position using the plate width and height from the
            // stored layout.
            var wellId = dataPointNode.Attributes?["wellId"].Value;
            // is 1 based
            int position =  WellIdHelpers.ConvertWellIdToPos(wellId, _importInfo.Width, _importInfo.Height);

            var result = ImportReading(dataPointNode, isPrimary);

            if (readingType == MatrixType.Endpoint) {
                return new ImportedResult(plateNum, position, result);
            }

            // plateIterationStart is kept as text and is empty when absent. Time is read in
            // milliseconds.
            if (readingType == MatrixType.Kinetics) {
                var iterationAttribute = dataPointNode.Attributes?["plateIterationStart"];
                var iterationPlateIterationAttribute = iterationAttribute == null ? "" : iterationAttribute.Value;
                var plateIteration = dataPointNode.AttributeValueAsInt("plateIteration", false);
                var iteration = dataPointNode.AttributeValueAsInt("iteration", false);
                var time = dataPointNode.AttributeValueAsInt("time", false); // ms
                return new ImportedResult(plateNum, position, result, plateIteration, iteration, time, iterationPlateIterationAttribute);
            }

            if (readingType == MatrixType.Spectral) {
                int wavelength = GetWavelengthFromDataPointNode(dataPointNode);
                var wavelengthInfo = _wavelengthInfo[targetMatrix];
                if (wavelengthInfo.Step <= 0) {
                    throw new InvalidDataException("Wavelength step must be >= 1");
                }

                // Integer division maps the wavelength to a 1-based index. With start 400 and step
                // 10, a wavelength of 430 gives 4. The index fills both iteration fields, and the
                // wavelength goes into the time field.
                int iterationIndex = ((wavelength - wavelengthInfo.Start) / wavelengthInfo.Step) + 1;  // zIterationIndex: index in the kinetics array (wavelengths in this case)
                double time = wavelength;
                return new ImportedResult(plateNum, position, result, iterationIndex, iterationIndex, time, null);

            }

            throw new NotImplementedException();
        }

        private int GetPlateNumberFromOperationData(XmlNode operationDataNode) {
            // Goes up from operationData through measurementData to the screen.
            var screenNode = operationDataNode.ParentNode.ParentNode;
            return GetPlateNumberFromScreenNode(screenNode);
        }

        private int GetPlateNumberFromDataPoint(XmlNode dataPointNode) {
            // A standard data point sits three levels below its screen. An imaging data point is
            // nested under evaluationResult/results/resultSet/resultContainer/results, so its
            // screen is three levels further up.
            var parentNode = dataPointNode.ParentNode?.ParentNode?.ParentNode;
            var screenNode = parentNode?.Name == "screen"
                    ? parentNode //Standard data
                    : parentNode?.ParentNode?.ParentNode?.ParentNode; //field data

            return GetPlateNumberFromScreenNode(screenNode);
        }

        private int GetPlateNumberFromScreenNode(XmlNode screenNode) {
            var screenIdentifier = GetUniqueIdentifierFromScreen(screenNode);
            return GetPlateNumberFromScreenGuid(screenIdentifier);
        }

        /// <summary>
        /// A guid missing from the list gives IndexOf -1, which turns into plate number 0.
        /// </summary>
        private int GetPlateNumberFromScreenGuid(string screenIdentifier) {
            if (_screenGuids == null) {
                throw new InvalidProgramException("BuildScreenGuids not called");
            }

            return _screenGuids.IndexOf(screenIdentifier) + 1;
        }

        private string GetUniqueIdentifierFromScreen(XmlNode screenNode) {
            var guidAttr = screenNode.Attributes?["guid"];
            if (guidAttr != null) {
                return guidAttr.Value;
            }

            throw new InvalidDataException("Screen element does not contain guid attribute.");
        }

        /// <summary>
        /// Must run before any plate number lookup. It is rebuilt on every import, so the guid
        /// order always follows the current document.
        /// </summary>
        private void BuildScreenGuids(XmlDocument xmlDoc) {
            _screenGuids = new List<string>();

            var screenNodes = xmlDoc.SelectNodes("/export/protocol/screen");
            if (screenNodes == null) {
                throw new InvalidDataException("There is no /export/protocol/screen node.");
            }

            foreach (XmlNode screenNode in screenNodes) {
                _screenGuids.Add(GetUniqueIdentifierFromScreen(screenNode));
            }
        }

        /// <summary>
        /// Uses the first attribute whose name ends with "wavelength". Without one, First throws
        /// InvalidOperationException, and a non-numeric value throws FormatException.
        /// </summary>
        private static int GetWavelengthFromDataPointNode(XmlNode dataPointNode) {
            var attributes = dataPointNode.Attributes;
            var deviceSettingName = attributes?.Cast<XmlNode>().First(x => x.Name.EndsWith("wavelength")).InnerText;

            deviceSettingName = deviceSettingName ?? "";
            return int.Parse(deviceSettingName);
        }

        /// <summary>
        /// Parses with invariant culture and NumberStyles.Any, so "1,234.5" gives 1234.5. Text that
        /// does not parse becomes NaN, which ImportCore skips.
        /// </summary>
        private static double ImportReading(XmlNode dataPointNode, bool isPrimary) {
            string valueString = ImportReadingString(dataPointNode, isPrimary);
            try {
                var success = double.TryParse(valueString, NumberStyles.Any, CultureInfo.InvariantCulture, out var value);
                return success ? value : double.NaN;
            }
            catch (Exception) {
                return double.NaN;
            }
        }

        /// <summary>
        /// Primary reads use the child flagged isPrimaryResult. Secondary reads use the reference
        /// child, which supplies the second matrix of label-free assays.
        /// </summary>
        private static string ImportReadingString(XmlNode dataPointNode, bool isPrimary) {
            if (isPrimary) {
                var primaryNode = dataPointNode.SelectSingleNode("*[@isPrimaryResult='true']");
                if (primaryNode == null) {
                    throw new InvalidDataException(
                        "There is a not a primary result node under under /export/protocol/screen/measurementData/operationData/dpXXX");
                }
                return primaryNode.InnerText;
            }
            else {
                var referenceNode = dataPointNode.SelectSingleNode("reference");
                if (referenceNode == null) {
                    throw new InvalidDataException(
                        "There is a not a reference result node under under /export/protocol/screen/measurementData/operationData/dpXXX");
                }
                return referenceNode.InnerText;
            }
        }
    }
}
