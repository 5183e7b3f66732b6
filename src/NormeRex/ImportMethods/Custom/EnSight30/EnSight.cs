/*
 * Reads an XML export whose root element carries version 3.0.0 and turns its screens into plate
 * data, metadata and container ids for the import plug-in interface. CheckCompatibility and Import
 * both go through IsCompatible, which loads the document, checks the version and builds a
 * SupportedMeasurementsEx from the operations of the first screen. Import then walks every screen,
 * one plate each, and calls ExtractMeasurementsForOperation for each operationData with a callback
 * that turns data points into results, so both paths share one description of the snippets.
 * Results are merged by matrix index across plates, split into numeric and field points, and
 * regrouped into containers whose matrices follow the snippet order. No state is kept between
 * calls, and each call loads the file again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using NormeRex.Data;

namespace NormeRex.ImportMethods.Custom.EnSight30
{
    /// <summary>
    /// Custom import method for XML exports organised as export/protocol/screen, where each screen
    /// is one plate and each operationData under measurementData describes one or more result
    /// matrices.
    /// </summary>
    public class EnSight : PlugIns.ImportMethod.IImportMethodCustom
    {
        #region Constants

        /// <summary>
        /// Attribute names on a data point that hold its X and Y coordinates inside a well. Every
        /// data point must carry both for an operation to be read as a Scan, and ImportData parses
        /// them with the invariant culture.
        /// </summary>
        private const string XYZPointXAxisAttributeName = "positionx";
        private const string XYZPointYAxisAttributeName = "positiony";

        #endregion


        #region IImportMethodCustom

        /// <summary>
        /// Identifier of this import method, also placed in the incompatibility message and in
        /// MeasurementsIncompatibleException.
        /// </summary>
        public string Name { get; } = "EnSightXml30";

        /// <summary>
        /// Returns false when the file cannot be read as a 3.0.0 export. Returns true when there
        /// are no measurements to compare against. Otherwise compares the measurements found in the
        /// file with those already in the context and throws instead of returning false when they
        /// differ numerically.
        /// </summary>
        public bool CheckCompatibility(PlugIns.ImportMethod.IImportFile file, PlugIns.ImportMethod.IImportContext context)
        {
            if (!IsCompatible(file, out var info))
                return false;

            if (context?.Measurements == null)
                return true; //that's for migration to force readImportInfo to be executed

            // Snippets, plate size and plate count from the file are turned into the form the
            // context can compare.
            var measurements = info.ToSupportedMeasurements();
            var result = context.Measurements.Compare(measurements);
            if (result.AreNumericalEqual)
                return true;
            else
                throw new Data.Import.MeasurementsIncompatibleException(result.ErrorMessage, measurements, Name);
        }

        /// <summary>
        /// Any InvalidDataException raised while importing makes ImportCore return null, which
        /// becomes a result carrying only the text "Error"; an incompatible file instead gets a
        /// result with a descriptive message.
        /// </summary>
        public PlugIns.ImportMethod.ICustomImportResult Import(PlugIns.ImportMethod.IImportFile file, PlugIns.ImportMethod.IImportContext context)
        {
            return ImportCore(file) ?? new PlugIns.ImportMethod.CustomImportResult("Error");
        }

        #endregion


        #region Private methods


        /// <summary>
        /// Gives true plus the supported measurements only when the file exists, parses as XML, has
        /// version 3.0.0 and yields operation data on its first screen. Every exception on the way,
        /// including the InvalidDataException thrown for scan operations without sizes, is traced
        /// and turned into false, so callers never see a parse error from this check.
        /// </summary>
        private bool IsCompatible(PlugIns.ImportMethod.IImportFile file, out SupportedMeasurementsEx measurements)
        {
            measurements = null;

            if (file == null || !file.Exists)
                return false;

            try
            {
                // A file that is not well-formed XML fails here and counts as incompatible.
                var xmlDoc = LoadFileToImport(file);
                if (!IsVersionCompatible(xmlDoc))
                    return false;

                return IsCompatibleImagingAndStandardCombined(xmlDoc, out measurements);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                measurements = null;
                return false;
            }
        }

        private bool IsVersionCompatible(XmlDocument xmlDoc)
        {
            var versionInfo = xmlDoc.DocumentElement?.Attributes["version"]?.Value;

            if (versionInfo == null || !Version.TryParse(versionInfo, out var versionThreeParts))
                return false;

            return versionThreeParts.Major == 3 && versionThreeParts.Minor == 0 && versionThreeParts.Build == 0;
        }

        /// <summary>
        /// Chooses how kinetic iterations map to cycles. With a max plate iteration of 1 and max
        /// iteration 5, or 4 and 4, iterations are the cycles; with 3 and 10 the cycles are taken
        /// from a lookup list of distinct iteration pairs built later in BuildIterationResultList.
        /// </summary>
        private KineticHandling StoreKineticMetaData(int maxPlateIteration, int maxIteration)
        {
            if (maxPlateIteration == 1)
            {
                // A single plate iteration with fewer than two iterations gives no kinetic series
                // to build, so this combination is rejected.
                if (maxIteration < 2)
                    throw new NotImplementedException(
                        "All results have a plateIteration of 1 but there are less than 2 iteration values");

                return KineticHandling.IterationsAsCycle;
            }

            if (maxPlateIteration == maxIteration)
            {
                return KineticHandling.IterationsAsCycle;
            }
            else
            {
                return KineticHandling.IterationLookupList;
            }
        }

        /// <summary>
        /// Builds the supported measurements from the first screen only; the other screens count
        /// only toward the plate total, so all screens are expected to share the same operations.
        /// Returns false when the first screen has no operationData nodes.
        /// </summary>
        private bool IsCompatibleImagingAndStandardCombined(XmlDocument xmlDoc, out SupportedMeasurementsEx importInfo)
        {
            importInfo = null;

            // int.Parse on an empty string throws FormatException when the plateMap size attribute
            // is missing, which IsCompatible turns into an incompatible result.
            int plateWidth = GetPlateWidth(xmlDoc);
            int plateHeight = GetPlateHeight(xmlDoc);

            var screens = xmlDoc.SelectNodes("/export/protocol/screen");
            if (screens == null) return false;
            int numPlates = screens.Count;

            var snippets = new List<MatrixSnippet>();
            // Indexing screens[0] assumes at least one screen; with none the indexer yields null
            // and the next call fails inside the try of IsCompatible.
            var operationDataNodes = screens[0].SelectNodes("measurementData/operationData");
            if (operationDataNodes == null || operationDataNodes.Count == 0)
                return false;

            // No callback is passed here, so only snippet descriptions are built and no data point
            // values are read.
            foreach (XmlNode operation in operationDataNodes)
                snippets.AddRange(this.ExtractMeasurementsForOperation(xmlDoc, operation));

            // Child elements of the measurement sequence, searched by name to find the scan
            // geometry of each Scan snippet.
            var measurementOperationsNodes = xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations")?.OfType<XmlElement>().ToArray();

            // Each Scan snippet must find an operation with the same name whose mode element gives
            // numberOfColumns and numberOfRows; these become the number of X and Y coordinates per
            // well that BuildXYZPositionCoordinates later checks the data against.
            foreach (var xyzMatrixSnippet in snippets.Where(x => x.ReadingParameters.Type == NormeRex.Data.Xml.MatrixType.Scan))
            {
                var operationsMs = measurementOperationsNodes?.FirstOrDefault(x =>
                    x.Attributes["name"]?.Value == xyzMatrixSnippet.Name);

                var mode = operationsMs?.SelectSingleNode("mode");

                // If the operation or its mode is missing, the null value fails TryParse and the
                // same exception is thrown as for non-numeric text.
                if (!int.TryParse(mode?.Attributes?["numberOfColumns"]?.Value, out var wPos) ||
                    !int.TryParse(mode?.Attributes?["numberOfRows"]?.Value, out var hPos))
                {
                    throw new InvalidDataException("Position sizes are missing or contains non-numeric values");
                }

                xyzMatrixSnippet.IsXYZ = true;
                xyzMatrixSnippet.PositionWidth = wPos;
                xyzMatrixSnippet.PositionHeight = hPos;
            }

            importInfo = new SupportedMeasurementsEx(snippets, plateWidth, plateHeight, numPlates);
            return true;
        }

        private static int GetPlateHeight(XmlDocument xmlDoc)
        {
            var value = xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsY")?.Value ?? "";
            return int.Parse(value);
        }

        private static int GetPlateWidth(XmlDocument xmlDoc)
        {
            var value = xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsX")?.Value ?? "";
            return int.Parse(value);
        }

        /// <summary>
        /// Describes the matrices one operationData node produces and, when processDataPoints is
        /// given, hands it the selected data point nodes together with those descriptions. Imaging
        /// operations read their points from the screen's evaluationResult, while other operations
        /// read the dp children of the operation itself.
        /// </summary>
        private List<MatrixSnippet> ExtractMeasurementsForOperation(XmlDocument xmlDoc, XmlNode operation, Action<XmlNodeList, OperationData> processDataPoints = null)
        {
            List<MatrixSnippet> matrixSnippetsForOperation;
            XmlNodeList dataPointsNodes;
            OperationType operationType;

            if (IsOperationDataNodeImaging(operation))
            {
                operationType = OperationType.Imaging;
                // A null node list means no calculation in the evaluation sequence refers to this
                // operation, so the operation adds no matrices and the callback is not invoked.
                dataPointsNodes = GetDataPointNodesForImaging(operation, out var calculationName,
                    out var hasMultipleCalculations);
                if (dataPointsNodes == null)
                    return new List<MatrixSnippet>();

                // The evaluationResult is a sibling of measurementData under the same screen,
                // reached through two parent steps.
                var evaluationResult = operation?.ParentNode?.ParentNode?.SelectSingleNode("evaluationResult");
                if (evaluationResult == null)
                    throw new InvalidDataException("EvaluationResult node for Imaging is required.");

                var barCode = ValidateBarCodeForEvaluationResult(evaluationResult);

                var readingType = DetermineReadingTypeForImaging(evaluationResult);

                // One snippet per distinct AnalysisParameter value, in the order the values first
                // appear. A group is field data when its first data point has type "string", and
                // the calculation name is kept only when the evaluation has more than one
                // calculation, since only then is it needed to tell matrices apart.
                matrixSnippetsForOperation = dataPointsNodes.OfType<XmlNode>().GroupBy(dataPoint => dataPoint.Attributes?["AnalysisParameter"].Value)
                    .Select(dataPointGroup => new MatrixSnippet()
                    {
                        Name = dataPointGroup.Key,
                        IsFieldData = dataPointGroup.First().Attributes?["type"]?.Value == "string",
                        ReadingParameters = readingType,
                        BarCode = barCode,
                        CalculationName = hasMultipleCalculations ? calculationName : ""
                    }).ToList();
            }
            else
            {
                // Label-free detection looks at the whole document, not just this operation, so it
                // gives the same answer for every non-imaging operation.
                var isLabelFree = DetermineIsLabelFreeAssay(xmlDoc);
                var isTrfWindows = DetermineIsTrfOperation(xmlDoc, operation, out var trfWindow);
                dataPointsNodes = GetDataPointsNodesStandard(operation);

                var measurementSequence =
                    GetOperationMeasurementSequence(xmlDoc, operation.Attributes["operationName"]?.Value);

                // The matching measurement sequence element may be null, in which case no
                // wavelength scan is found and the type comes from iteration counts alone.
                var readingType = DetermineReadingTypeForStandard(dataPointsNodes, measurementSequence);


                // Takes the first distinct plateBC value of the operation's data points; First
                // throws when there are no data points.
                var barCode = dataPointsNodes.SelectNodesFromNodeList("@plateBC")
                    .Select(node => node?.Value).Distinct().First();

                var operationName = operation.Attributes?["operationName"].Value;
                string[] measurementNames;
                // The number of snippet names decides how many matrices this operation adds: two
                // for label-free (signal and reference), one per window for TRF with more than one
                // window, otherwise one named after the operation. For example TRF with 3 windows
                // on operation "Read1" gives "Read1 Window 1", "Read1 Window 2" and "Read1 Window
                // 3".
                if (isLabelFree)
                {
                    measurementNames = new[] {$"Signal ({operationName})", $"Reference ({operationName})"};
                    operationType = OperationType.LabelFree;
                }
                else if (isTrfWindows && trfWindow > 1)
                {
                    measurementNames = Enumerable.Range(1, trfWindow)
                        .Select(i => $"{operationName} Window {i}").ToArray();
                    operationType = OperationType.TimeResolvedFluorescence;
                }
                else
                {
                    measurementNames = new[] {operationName};
                    operationType = OperationType.OtherStandard;
                }

                matrixSnippetsForOperation = measurementNames.Select(mn => new MatrixSnippet()
                {
                    Name = mn, IsFieldData = false, ReadingParameters = readingType, BarCode = barCode,
                }).ToList();
            }

            // The operation type and snippets are bundled so the callback can ask, per snippet
            // index, which data points belong to it and whether the primary or reference reading
            // is used.
            var operationData = new OperationData(operationType, matrixSnippetsForOperation);

            processDataPoints?.Invoke(dataPointsNodes, operationData);

            return matrixSnippetsForOperation;
        }

        /// <summary>
        /// Finds the child of measurementSequence/operations whose name attribute equals the
        /// operation name, or null when the operations element or a match is missing.
        /// </summary>
        private XmlElement GetOperationMeasurementSequence(XmlDocument xmlDoc, string operationName)
        {
            var operationsMs = xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations");
            if(operationsMs == null)
                return null;

            var first = operationsMs
                .OfType<XmlElement>()
                .FirstOrDefault(x => x.Attributes["name"]?.Value == operationName);

            return first;
        }

        /// <summary>
        /// Picks the matrix type for a non-imaging operation from its data points and its
        /// measurement sequence element. Spectral wins when a wavelength scan is present; when the
        /// highest plateIteration and iteration are both exactly 1 it is Scan or Endpoint; any
        /// other combination is Kinetics with a handling chosen by StoreKineticMetaData.
        /// </summary>
        private ReadingParameters DetermineReadingTypeForStandard(XmlNodeList operationDataPointsNodes,
            XmlElement operationMeasurementSequenceNode)
        {
            // Data points whose primary result element is named "file" are left out, so file
            // references do not affect the iteration maxima or the scan test.
            var result = operationDataPointsNodes.OfType<XmlNode>()
                .Where(node => node.SelectSingleNode("*[@isPrimaryResult='true']")?.Name != "file").ToList();

            var hasSpectralData = DetermineIsWavelengthScan(operationMeasurementSequenceNode, out var spectralData);
            // Missing iteration attributes are skipped, and an empty set gives 0 through
            // GetMaxAttributeValue.
            var plateIteration = MaxPlateIteration(result);
            var iteration = MaxIteration(result);
            var type = NormeRex.Data.Xml.MatrixType.Endpoint;
            var kineticHandling = KineticHandling.Undefined;

            if (hasSpectralData)
            {
                type = NormeRex.Data.Xml.MatrixType.Spectral;
            }
            else if (plateIteration == 1 && iteration == 1)
            {
                // Scan requires every remaining data point to carry both position attributes;
                // otherwise the single reading per well is an endpoint.
                type = result.All(x => x.Attributes?[XYZPointXAxisAttributeName]?.Specified == true &&
                                       x.Attributes?[XYZPointYAxisAttributeName]?.Specified == true)
                    ? NormeRex.Data.Xml.MatrixType.Scan
                    : NormeRex.Data.Xml.MatrixType.Endpoint;
            }
            else
            {
                type = NormeRex.Data.Xml.MatrixType.Kinetics;
                kineticHandling = StoreKineticMetaData(plateIteration, iteration);
            }

            return new ReadingParameters(type, kineticHandling, spectralData);
        }

        private bool DetermineIsWavelengthScan(XmlNode operationMeasurementSequenceNode, out WavelengthInfo[] spectralData)
        {
            spectralData = null;
            var scans = operationMeasurementSequenceNode?.CloneNode(true).SelectNodes("/*/*")?.OfType<XmlNode>().Where(x => x.Name.Equals("wavelengthscan"))
                .ToArray();

            if (scans is not {Length: > 0}) 
                return false;

            // ToArray forces the lazy enumeration here, so a missing or non-numeric start, end or
            // step throws at this point.
            spectralData = EnumerateSpectralParameters(scans).ToArray();
            return true;
        }

        /// <summary>
        /// Yields one wavelength range per scan node, in node order; ImportData later uses only the
        /// first range.
        /// </summary>
        private IEnumerable<WavelengthInfo> EnumerateSpectralParameters(XmlNode[] wavelengthScanNodes)
        {
            if(wavelengthScanNodes == null)
                throw new InvalidProgramException("No wavelengthscan node found");

            foreach (var wavelengthScanNode in wavelengthScanNodes)
            {
                // Each of end, start and step must be present and an integer; a missing child
                // parses an empty string and throws FormatException.
                var end = int.Parse(wavelengthScanNode.SelectSingleNode("end")?.InnerText ?? "");
                var start = int.Parse(wavelengthScanNode.SelectSingleNode("start")?.InnerText ?? "");
                var step = int.Parse(wavelengthScanNode.SelectSingleNode("step")?.InnerText ?? "");

                yield return new WavelengthInfo(start, end, step);
            }
        }

        /// <summary>
        /// True only for an operation abbreviated "TRF" that has a matching
        /// timeResolvedFluorescence element in the measurement sequence, and then trfWindows holds
        /// its window count. A TRF operation without that element counts as non-TRF with 0 windows.
        /// </summary>
        private bool DetermineIsTrfOperation(XmlDocument xmlDoc, XmlNode operation, out int trfWindows)
        {
            trfWindows = 0;
            var isTrfOperation = operation.Attributes?["technologyAbreviation"].Value == "TRF";
            if (!isTrfOperation)
                return false;

            var operationName = operation.Attributes?["operationName"].Value;
            var trfOperationNode =
                xmlDoc.SelectSingleNode(
                    $"export/protocol/measurementSequence/operations/timeResolvedFluorescence[@name=\"{operationName}\"]");
            if (trfOperationNode == null)
                return false;

            var trfWindowsNode = trfOperationNode.SelectSingleNode("windows");
            if (trfWindowsNode == null)
                throw new InvalidDataException("timeResolvedFluorescence/windows element is required.");

            // The windows text must parse as an integer of at least 1; "0" or "two" both throw.
            if (!int.TryParse(trfWindowsNode.InnerText, out trfWindows) || trfWindows < 1)
                throw new InvalidDataException("timeResolvedFluorescence/windows element value must be equal to or greater than 1.");

            return true;
        }

        /// <summary>
        /// Returns the single bar code of an imaging screen. It first reads plateBC from the result
        /// data points and, when none carry it, falls back to the barcode attribute of the result
        /// containers; anything other than exactly one distinct value throws.
        /// </summary>
        private static string ValidateBarCodeForEvaluationResult(XmlNode evaluationResult)
        {
            var allBarCodesNodes = GetEvaluationResultAllAttributes(new[] { evaluationResult }, "plateBC")?.ToList();

            if (allBarCodesNodes == null || allBarCodesNodes.Count == 0)
                allBarCodesNodes = evaluationResult.SelectNodes("results/resultSet/resultContainer/@barcode")?
                    .OfType<XmlNode>().ToList();

            var barCodes = allBarCodesNodes?.Select(n => n.Value).Distinct().ToList();

            if (barCodes?.Count != 1)
                throw new InvalidDataException(
                    $"1 distinct bar code is expected per evaluationResult in screen, i.e. Kaleido 2.0 ensures that there is only one plate inside each screen.");

            return barCodes.First();
        }

        /// <summary>
        /// Single-node form, used by ExtractMeasurementsForOperation for one screen's
        /// evaluationResult.
        /// </summary>
        private ReadingParameters DetermineReadingTypeForImaging(XmlNode evaluationResult)
        {
            return DetermineReadingTypeForImaging(new[] { evaluationResult });
        }

        /// <summary>
        /// Uses the largest plateIteration and iteration found in all result data points. If both
        /// are below 2 the data is Endpoint. Otherwise plate iterations are the cycles unless the
        /// max plate iteration is at most 1: iteration 5 with plate iteration 1 uses iterations as
        /// cycles, while plate iteration 3 uses plate iterations.
        /// </summary>
        private ReadingParameters DetermineReadingTypeForImaging(IList<XmlNode> evaluationResult)
        {
            var maxPlateIteration = GetMaxResultsAttribute(evaluationResult, "plateIteration");
            var maxIteration = GetMaxResultsAttribute(evaluationResult, "iteration");
            var maxCycle = Math.Max(maxIteration, maxPlateIteration);

            if (maxCycle < 2)
                return new ReadingParameters(NormeRex.Data.Xml.MatrixType.Endpoint, KineticHandling.Undefined);

            var useIterationAsCycle = maxPlateIteration <= 1;
            return ReadingParameters.CreateImagingKinetic(useIterationAsCycle
                ? KineticHandling.IterationsAsCycle
                : KineticHandling.PlateIterationAsCycle);
        }

        /// <summary>
        /// Largest integer value of the named attribute over all result data points of the given
        /// evaluation results, or 0 when no data point has it.
        /// </summary>
        private static int GetMaxResultsAttribute(IList<XmlNode> evaluationResult, string attributeName)
        {
            var allAttributes = GetEvaluationResultAllAttributes(evaluationResult, attributeName);
            return GetMaxAttributeValue(allAttributes);
        }

        /// <summary>
        /// Every value must be an integer string, otherwise int.Parse throws; an empty input gives
        /// 0 rather than an exception.
        /// </summary>
        private static int GetMaxAttributeValue(IEnumerable<XmlNode> allAttributes)
        {
            var valueAttributes = allAttributes.Select(n => int.Parse(n.Value)).ToList();
            if (!valueAttributes.Any())
                return 0;

            return valueAttributes.Max();
        }

        /// <summary>
        /// Collects the named attribute from every child of
        /// results/resultSet/resultContainer/results across all given evaluation results.
        /// </summary>
        private static IEnumerable<XmlNode> GetEvaluationResultAllAttributes(IEnumerable<XmlNode> evaluationResultNodes, string attributeName)
        {
            var allAttributes = evaluationResultNodes.SelectNodesFromNodeList($"results/resultSet/resultContainer/results/*/@{attributeName}");
            if (allAttributes == null)
                throw new InvalidProgramException($"Attribute {attributeName} not found in results");

            return allAttributes;
        }

        /// <summary>
        /// Decides whether the protocol is a label-free assay, looking for a label-free operation
        /// either directly in the sequence or inside a loop. If found, the first data point of the
        /// whole document decides: a signal that is not primary gives false, and a missing signal
        /// or reference throws InvalidDataException.
        /// </summary>
        private static bool DetermineIsLabelFreeAssay(XmlDocument xmlDoc)
        {
            var operations = xmlDoc.SelectSingleNode("export/protocol/measurementSequence/operations");
            var labelFree = operations?.SelectSingleNode("label-free") ?? operations?.SelectNodes("loop/operations/label-free")?.OfType<XmlNode>().FirstOrDefault();
            if (labelFree == null)
                return false;

            var isBiochemical = labelFree.SelectSingleNode("isbiochemicalAssay");
            var isBiochemicalValue = isBiochemical == null || bool.Parse(isBiochemical.InnerText);

            // First throws when the document has no data points at all, so the null check after it
            // only matters for a null node list.
            var dataPoint = xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData/*")?.OfType<XmlNode>().First();
            if (dataPoint == null)
                return false;

            var signal = dataPoint.SelectSingleNode("signal");

            if (signal != null)
            {
                var signalIsPrimary = signal.Attributes?["isPrimaryResult"]?.Value == "true";
                if (!signalIsPrimary)
                    return false;
            }

            var reference = dataPoint.SelectSingleNode("reference");
            if (signal == null || reference == null)
                throw new InvalidDataException($"/export/protocol/measurementSequence/operations/label-free element is present, but there are no signal or reference nodes under operation data nodes.");

            return true;
        }

        /// <summary>
        /// Largest plateIteration over the given data point nodes, 0 if none carry it.
        /// </summary>
        private static int MaxPlateIteration(IEnumerable<XmlNode> allOpearationDataChildNodes)
        {
            return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "plateIteration");
        }

        /// <summary>
        /// Largest iteration over the given data point nodes, 0 if none carry it.
        /// </summary>
        private static int MaxIteration(IEnumerable<XmlNode> allOpearationDataChildNodes)
        {
            return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "iteration");
        }

        /// <summary>
        /// Nodes without the attribute are filtered out before parsing, so only present values
        /// count toward the maximum.
        /// </summary>
        private static int MaxNumOperationDataChildNodeAttribute(IEnumerable<XmlNode> allOpearationDataChildNodes, string attributeName)
        {
            var attributes = allOpearationDataChildNodes.Select(x => x.Attributes?[attributeName]).Where(x => x != null);

            return GetMaxAttributeValue(attributes);
        }

        /// <summary>
        /// Runs the full import. The compatibility check is repeated so the same supported
        /// measurements drive metadata, matrix order and container layout. Metadata is materialised
        /// with ToArray inside the try so its exceptions surface here; only InvalidDataException is
        /// turned into a null result, and any other exception leaves this method.
        /// </summary>
        private PlugIns.ImportMethod.CustomImportResult ImportCore(PlugIns.ImportMethod.IImportFile file)
        {
            var xmlDoc = LoadFileToImport(file);
            if (!IsCompatible(file, out var importInfo))
                return new PlugIns.ImportMethod.CustomImportResult("The given file is not compatible with " + Name + " import method.");

            try
            {
                var metaData = this.ReadMetaData(file, xmlDoc, importInfo).ToArray();

                // Returns one merged result set per matrix index across all plates, plus one
                // container id per screen taken from the bar codes.
                var matricesResults = ImportDataStandardAndImaging(xmlDoc, out var containerIds);

                GetNumericAndFieldPoints(matricesResults, out var numericPoints, out var fieldPoints);

                // Number of wells per plate, for example 24 x 16 = 384 positions per matrix.
                var platesValues = importInfo.Width * importInfo.Height;

                var containers = ConvertNumericPointsToContainers(numericPoints, importInfo, platesValues);

                var fieldsContainers = ConvertFieldPointsToContainers(fieldPoints, importInfo, platesValues);

                var measures = importInfo.ToSupportedMeasurements();

                // Numeric matrix names come from the same measurements whose snippet order
                // ConvertNumericPointsToContainers uses, so names and matrices line up by index.
                var data = new Data.Pmc.Containers<double>(containers, measures.Matrices.Select(m => m.Name).ToList());

                // Field containers are only produced when at least one snippet holds text data;
                // otherwise the result gets null.
                var fields = measures.FieldMatrices.Any()
                    ? new Data.Pmc.FieldContainers(fieldsContainers,
                        measures.FieldMatrices.Select(m => m.Name).ToList())
                    : null;

                return new PlugIns.ImportMethod.CustomImportResult(metaData, null, data, containerIds, measures, "", fields);
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        /// <summary>
        /// Splits merged matrix results into numeric and text points, giving each its own running
        /// matrix index. The two counters advance independently, so the n-th numeric matrix gets
        /// index n-1 among numeric matrices and likewise for text, matching the index i used over
        /// NumericSnippets and FieldSnippets when containers are built.
        /// </summary>
        private void GetNumericAndFieldPoints(IEnumerable<MatrixResults> matricesResults,
            out List<ValueWithAddress<Data.Pmc.PointBase>> numericPoints,
            out List<ValueWithAddress<string>> fieldPoints)
        {
            var zContainerIndex = 0;
            var zFieldMatrixIndex = 0;

            numericPoints = new List<ValueWithAddress<Data.Pmc.PointBase>>();
            fieldPoints = new List<ValueWithAddress<string>>();

            foreach (var matrix in matricesResults)
            {
                var readingParameters = matrix.Snippet.ReadingParameters;

                if (matrix.Snippet.IsFieldData)
                {
                    // Only results of type ImportedFieldResult are taken from a field matrix;
                    // other result types in it are ignored.
                    var readFieldPositionsStringResults = matrix.Results.OfType<ImportedFieldResult>()
                        .Select(f => ReadFieldPosition(f, zFieldMatrixIndex, readingParameters)).ToList();
                    fieldPoints.AddRange(readFieldPositionsStringResults);
                    zFieldMatrixIndex++;
                }
                else
                {
                    var importedResults = matrix.Results.OfType<ImportedResult>().ToList();
                    // The lookup list is built per matrix, so a cycle index under
                    // IterationLookupList is the position of an iteration pair within this matrix
                    // only.
                    var iterationResultList = BuildIterationResultList(importedResults, readingParameters);

                    foreach (var result in importedResults)
                    {
                        // A NaN reading comes from text that ImportReading could not parse;
                        // skipping it leaves that well empty in the built matrix.
                        if (double.IsNaN(result.Result))
                            continue;

                        numericPoints.Add(ReadDataPoint(result, zContainerIndex, readingParameters, iterationResultList));
                    }

                    // The index advances once per numeric matrix even when all of its readings
                    // were skipped, keeping later matrices aligned with their snippets.
                    zContainerIndex += 1;
                }
            }
        }

        /// <summary>
        /// Groups points into containers by their container index in ascending order; each
        /// container gets one matrix per numeric snippet, where the i-th snippet takes the points
        /// whose matrix index is i and its reading type decides the matrix shape.
        /// </summary>
        private IEnumerable<Data.Pmc.Container<double>> ConvertNumericPointsToContainers(List<ValueWithAddress<Data.Pmc.PointBase>> numericPoints, SupportedMeasurementsEx measurements, int matrixSize)
        {
            return numericPoints.GroupBy(p => p.zContainerIndex)
                .OrderBy(g => g.Key)
                .Select(c => new Data.Pmc.Container<double>(measurements.NumericSnippets.Select(
                    (matrix, i) => this.GetMatrix(matrix, c, i, matrixSize))));
        }

        /// <summary>
        /// Same grouping as the numeric conversion, but every field snippet becomes a
        /// one-dimensional matrix of text points.
        /// </summary>
        private IEnumerable<Data.Pmc.Container<string>> ConvertFieldPointsToContainers(List<ValueWithAddress<string>> fieldPoints, SupportedMeasurementsEx measurements, int matrixSize)
        {
            return fieldPoints.GroupBy(p => p.zContainerIndex)
                .OrderBy(g => g.Key).Select(c =>
                    new Data.Pmc.Container<string>(measurements.FieldSnippets.Select((m, i) =>
                        GetEndpointMatrix(c, i, matrixSize, s => new Data.Pmc.Point1D<string>(s, false)))));
        }

        /// <summary>
        /// Addresses a text result. Field data with no kinetic handling uses the iteration as its
        /// cycle, and all numbers from the file are 1-based and turned 0-based here: plate 2,
        /// position 5, iteration 3 gives plate 1, position 4, cycle 2.
        /// </summary>
        private ValueWithAddress<string> ReadFieldPosition(ImportedFieldResult result, int zMatrixIndex, ReadingParameters readingParameters)
        {
            var kineticHandling =
                readingParameters.KineticHandling == KineticHandling.Undefined
                    ? KineticHandling.IterationsAsCycle
                    : readingParameters.KineticHandling;

            var cycleNum = kineticHandling switch
            {
                KineticHandling.Undefined => throw new InvalidProgramException(),
                KineticHandling.IterationsAsCycle => result.Iteration - 1,
                KineticHandling.PlateIterationAsCycle => result.PlateIteration - 1,
                _ => throw new ArgumentOutOfRangeException()
            };

            return new ValueWithAddress<string>(result.PlateNum - 1, zMatrixIndex, result.Position - 1, cycleNum, result.Result);
        }

        /// <summary>
        /// Builds one position per well index from 0 to matrixSize - 1, each with the converted
        /// value of the first point recorded for that well, or an empty point where none was
        /// recorded. With no points for this matrix every position is empty, so the matrix always
        /// has matrixSize positions.
        /// </summary>
        private Data.Pmc.IMatrix<TResult> GetEndpointMatrix<T, TResult>(IEnumerable<ValueWithAddress<T>> points, int zMatrixIndex, int matrixSize, Func<T, Data.Pmc.Point1D<TResult>> valueConverter)
        {
            var dict = points.Where(p => p.zMatrixIndex == zMatrixIndex).GroupBy(p => p.zPositionIndex)
                .ToDictionary(g => g.Key, g => g.ToList());

            if (!dict.Any())
            {
                return new Data.Pmc.Matrix1D<TResult>(Enumerable.Range(0, matrixSize)
                    .Select(x => new Data.Pmc.Position1D<TResult>(Data.Pmc.Point1D<TResult>.Empty)));
            }

            return new Data.Pmc.Matrix1D<TResult>(Enumerable.Range(0, matrixSize)
                .Select(x => dict.ContainsKey(x)
                    ? new Data.Pmc.Position1D<TResult>(valueConverter.Invoke(dict[x].First().Point))
                    : new Data.Pmc.Position1D<TResult>(Data.Pmc.Point1D<TResult>.Empty)));
        }

        /// <summary>
        /// Chooses the matrix shape from the snippet's reading type; Spectral shares the kinetic
        /// shape because its points are also two-dimensional. Any other type gives null.
        /// </summary>
        private Data.Pmc.IMatrix<double> GetMatrix(MatrixSnippet matrix, IEnumerable<ValueWithAddress<Data.Pmc.PointBase>> points, int index, int matrixSize)
        {
            return matrix.ReadingParameters.Type switch
            {
                Data.Xml.MatrixType.Endpoint => GetEndpointMatrix(points, index, matrixSize, p => (Data.Pmc.Point1D<double>)p),
                Data.Xml.MatrixType.Kinetics or Data.Xml.MatrixType.Spectral => GetKineticMatrix(points, index, matrixSize),
                Data.Xml.MatrixType.Scan => GetXYZMatrix(matrix, points, index, matrixSize),
                _ => null,
            };
        }

        /// <summary>
        /// Each well gets its two-dimensional points ordered by point index; wells without points,
        /// or a matrix with no points at all, get empty positions so the matrix always has
        /// matrixSize positions.
        /// </summary>
        private Data.Pmc.IMatrix<double> GetKineticMatrix(IEnumerable<ValueWithAddress<Data.Pmc.PointBase>> points, int zMatrixIndex, int matrixSize)
        {
            var dict = points.Where(p => p.zMatrixIndex == zMatrixIndex).GroupBy(p => p.zPositionIndex)
                .ToDictionary(g => g.Key, g => g.ToList());

            if (!dict.Any())
            {
                return new Data.Pmc.Matrix2D<double>(Enumerable.Range(0, matrixSize)
                    .Select(x => new Data.Pmc.Position2D<double>(Enumerable.Empty<Data.Pmc.Point2D<double>>())));
            }

            return new Data.Pmc.Matrix2D<double>(Enumerable.Range(0, matrixSize)
                .Select(x => dict.ContainsKey(x)
                    ? new Data.Pmc.Position2D<double>(dict[x]
                        .OrderBy(pwa => pwa.zPointIndex).Select(pwa => pwa.Point as Data.Pmc.Point2D<double>))
                    : new Data.Pmc.Position2D<double>(Enumerable.Empty<Data.Pmc.Point2D<double>>())));
        }

        /// <summary>
        /// Builds a three-dimensional matrix where every filled well holds one point per grid
        /// coordinate shared by the whole matrix. Coordinates missing in a well become empty points
        /// that still carry their X and Y, so all filled wells have the same number of points in
        /// the same order.
        /// </summary>
        private Data.Pmc.IMatrix<double> GetXYZMatrix(MatrixSnippet matrix, IEnumerable<ValueWithAddress<Data.Pmc.PointBase>> points, int zMatrixIndex, int matrixSize)
        {
            var dict = points.Where(p => p.zMatrixIndex == zMatrixIndex).GroupBy(p => p.zPositionIndex)
                .ToDictionary(g => g.Key, g => g.ToList());

            if (!dict.Any())
            {
                return new Data.Pmc.Matrix3D<double>(Enumerable.Range(0, matrixSize)
                    .Select(x => Data.Pmc.Position3D<double>.Empty), matrix.PositionWidth, matrix.PositionHeight);
            }

            // The grid comes from all wells of this matrix together and must match the snippet's
            // declared position width and height, otherwise InvalidDataException is thrown.
            var coordinates = BuildXYZPositionCoordinates(dict, matrix);

            var xyzMatrixPoints = new List<Data.Pmc.Position3D<double>>();

            for (var posIdx = 0; posIdx < matrixSize; posIdx++)
            {
                if (!dict.ContainsKey(posIdx))
                {
                    xyzMatrixPoints.Add(Data.Pmc.Position3D<double>.Empty);
                    continue;
                }

                var pointsInPosition = dict[posIdx].OrderBy(pwa => pwa.zPointIndex)
                    .Select(x => x.Point).OfType<Data.Pmc.Point3D<double>>().ToList();

                var xyzPosition = new List<Data.Pmc.Point3D<double>>();

                foreach (var pointCoordinate in coordinates)
                {
                    // Coordinates are matched by exact double equality, which works because grid
                    // and points come from the same parsed values.
                    var point3D = pointsInPosition.FirstOrDefault(point3D =>
                        point3D.X.Equals(pointCoordinate.X) && point3D.Y.Equals(pointCoordinate.Y));
                    if (point3D != null)
                        xyzPosition.Add(point3D);
                    else
                        xyzPosition.Add(Data.Pmc.Point3D<double>.CreateEmpty(pointCoordinate.X, pointCoordinate.Y));
                }

                xyzMatrixPoints.Add(new Data.Pmc.Position3D<double>(xyzPosition));
            }

            return new Data.Pmc.Matrix3D<double>(xyzMatrixPoints, matrix.PositionWidth, matrix.PositionHeight);
        }

        /// <summary>
        /// Builds the grid of distinct X and Y values found in the points, Y in the outer loop and
        /// X in the inner, both ascending. With X values {0, 1, 2}, Y values {0, 1} and a declared
        /// size of 3 by 2, the order is (0,0), (1,0), (2,0), (0,1), (1,1), (2,1).
        /// </summary>
        private List<Data.Pmc.Point2D<double>> BuildXYZPositionCoordinates(Dictionary<int, List<ValueWithAddress<Data.Pmc.PointBase>>> points, MatrixSnippet matrix)
        {
            var result = new List<Data.Pmc.Point2D<double>>();

            var distinctPositionX = new HashSet<double>();
            var distinctPositionY = new HashSet<double>();

            foreach (var point3D in points.Values.SelectMany(x => x).Select(x => x.Point).OfType<Data.Pmc.Point3D<double>>())
            {
                distinctPositionX.Add(point3D.X);
                distinctPositionY.Add(point3D.Y);
            }

            // More distinct values than declared means points fall outside the grid; fewer means
            // the grid cannot be completed. Both throw InvalidDataException.
            if (distinctPositionX.Count > matrix.PositionWidth || distinctPositionY.Count > matrix.PositionHeight)
                throw new InvalidDataException("Input data is not valid, some points are outside the specified ranges.");

            if (distinctPositionX.Count < matrix.PositionWidth || distinctPositionY.Count < matrix.PositionHeight)
                throw new InvalidDataException(
                    "Input data is not valid, not enough points to build a position coordinates.");

            foreach (var y in distinctPositionY.OrderBy(x => x))
            foreach (var x in distinctPositionX.OrderBy(x => x))
                result.Add(new Data.Pmc.Point2D<double>(x, y));

            return result;
        }

        #region GetMetaData

        /// <summary>
        /// Turns the operation's technology code into a readable name. Any code starting with "ABS"
        /// in upper case becomes Absorbance before the case-insensitive switch, and an unknown code
        /// throws NotImplementedException, which ImportCore does not catch.
        /// </summary>
        private static string ExpandTechnologyAbbreviation(string abbreviation)
        {
            if (abbreviation.StartsWith("ABS"))
                return "Absorbance";

            var expandedTechnologyAbbreviation = abbreviation.ToUpper() switch
            {
                "FI" => "Fluorescence Intensity",
                "LUM" => "Luminescence",
                "ALPHA" => "Alpha",
                "TRF" => "Time-Resolved Fluorescence",
                "ABS" => "Absorbance",
                "LF" => "Label-Free",
                "IMG" => "Imaging",
                _ => throw new NotImplementedException(abbreviation + " abbreviation not recognised.")
            };
            return expandedTechnologyAbbreviation;
        }

        /// <summary>
        /// Yields metadata entries lazily in a fixed order: file, protocol, plate, technologies,
        /// bar codes, then optional comments and electronic signatures. The technologies entry
        /// joins the distinct expanded technologies and, in brackets, the distinct reading types of
        /// all snippets, for example "Luminescence, Imaging (Endpoint, Kinetics)".
        /// </summary>
        private IEnumerable<PlugIns.ImportMethod.MetaData> ReadMetaData(PlugIns.ImportMethod.IImportFile file, XmlDocument xmlDoc, SupportedMeasurementsEx measurements)
        {
            var protocolNode = xmlDoc.SelectSingleNode("/export/protocol");
            if (protocolNode == null)
                throw new ArgumentNullException(nameof(protocolNode));

            // A missing guid, name or owner attribute throws NullReferenceException when Value is
            // read.
            var screenProtocolGuid = protocolNode.Attributes?["guid"].Value;
            var screenProtocolName = protocolNode.Attributes?["name"].Value;
            var screenProtocolOwner = protocolNode.Attributes?["owner"].Value;
            var plateTypeName = protocolNode.SelectSingleNode("plateType/@name")?.Value;
            var palteDimensions = $"{protocolNode.SelectSingleNode("plateMap/@wellsX")?.Value}x{protocolNode.SelectSingleNode("plateMap/@wellsY")?.Value}";

            var technologies =
                (xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData/@technologyAbreviation")
                    ?.Cast<XmlNode>().Select(x => x.Value).Distinct().Select(ExpandTechnologyAbbreviation) ??
                 Enumerable.Empty<string>());

            var techStr =
                $"{string.Join(", ", technologies)} ({string.Join(", ", measurements.AllSnippets.Select(m => m.ReadingParameters.Type).Distinct())})";

            yield return new PlugIns.ImportMethod.MetaData("Measurement Data File:", "FileName", file.Path);
            yield return new PlugIns.ImportMethod.MetaData("Main File Name:", "MainFileName", file.MainFileName);
            yield return new PlugIns.ImportMethod.MetaData("Measurements Protocol Name:", "MeasurementsProtocolName", screenProtocolName);
            yield return new PlugIns.ImportMethod.MetaData("Protocol Signature:", "ProtocolSignature", screenProtocolGuid);
            yield return new PlugIns.ImportMethod.MetaData("Protocol Owner:", "ProtocolOwner", screenProtocolOwner);
            yield return new PlugIns.ImportMethod.MetaData("Plate Type:", "PlateTypeName", plateTypeName);
            yield return new PlugIns.ImportMethod.MetaData("Plate Dimensions:", "PlateDimensions", palteDimensions);
            yield return new PlugIns.ImportMethod.MetaData("Technologies:", "Technologies", techStr);

            // With one plate, the first data point of the first operation gives the bar code with
            // trailing whitespace trimmed; a null value is passed on when the attribute is
            // missing.
            if (measurements.NumPlates == 1)
            {
                var bc = xmlDoc.SelectSingleNode("/export/protocol/screen/measurementData/operationData/*[1]/@plateBC")?.Value.TrimEnd();
                yield return new PlugIns.ImportMethod.MetaData("Barcode:", "PlateBarcode", bc);
            }
            else
            {
                // With several plates, the distinct trimmed bar codes of the first data point of
                // every operation must number exactly as many as the plates, otherwise
                // InvalidProgramException is thrown. Entries are numbered from 1 in the order the
                // bar codes appear.
                var bcNodes = xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData/*[1]/@plateBC")?.OfType<XmlNode>()
                    .Select(node => node?.Value.TrimEnd()).Distinct().ToList();

                if (measurements.NumPlates != bcNodes.Count)
                    throw new InvalidProgramException($"Unexpected number of plates/barcodes");

                var bcNum = 1;
                foreach (var bcNode in bcNodes)
                {
                    yield return new PlugIns.ImportMethod.MetaData($"Plate {bcNum} Barcode:", $"Plate{bcNum}Barcode",
                        bcNode);
                    bcNum++;
                }
            }

            var commentsNode = xmlDoc.SelectSingleNode("/export/comments");
            if (commentsNode != null)
                yield return this.GetCommentsMetaData(commentsNode);

            var electronicSignaturesNode = xmlDoc.SelectSingleNode("/export/electronicSignatures");
            if (electronicSignaturesNode != null)
                foreach (var esmd in this.GetElectronicSignaturesMetaData(electronicSignaturesNode))
                    yield return esmd;
        }

        /// <summary>
        /// Joins all comments into one entry, one line each as "timestamp type (creator) - text",
        /// where text joins the inner text of the comment's children with spaces. Every child of
        /// the comments node must be an element, since the loop casts each child to XmlElement.
        /// </summary>
        private PlugIns.ImportMethod.MetaData GetCommentsMetaData(XmlNode commentsNode)
        {
            var sb = new StringBuilder();

            foreach (XmlElement commentNode in commentsNode.ChildNodes)
            {
                var timestampAttribute = commentNode.Attributes["timestamp"];
                var creatorIdAttribute = commentNode.Attributes["creatorID"];
                var typeAttirbute = commentNode.Attributes["type"];
                var text = string.Join(" ", commentNode.ChildNodes.OfType<XmlNode>().Select(x => x.InnerText));
                sb.AppendLine(
                    $"{timestampAttribute?.Value} {typeAttirbute?.Value} ({creatorIdAttribute?.Value}) - {text}");
            }

            return new PlugIns.ImportMethod.MetaData("Comments:", "Comments", sb.ToString().TrimEnd());
        }

        /// <summary>
        /// Yields one entry per signature group with at least one signature, one line per signature
        /// as "time type - signer". The key is the label without spaces, so an "AnalysisResult"
        /// group gets the key AnalysisResultElectronicSignatures.
        /// </summary>
        private IEnumerable<PlugIns.ImportMethod.MetaData> GetElectronicSignaturesMetaData(XmlNode electronicSignaturesNode)
        {
            foreach (var electronicSignatureNode in electronicSignaturesNode.ChildNodes.OfType<XmlElement>())
            {
                var signatures = electronicSignatureNode.ChildNodes.OfType<XmlElement>().ToArray();

                if (!signatures.Any())
                    continue;

                var sb = new StringBuilder();

                foreach (var signature in signatures)
                {
                    var timeAttribute = signature.Attributes["Time"];
                    var signerAttribute = signature.Attributes["Signer"];
                    var typeOfSignatureAttirbute = signature.Attributes["TypeOfSignature"];
                    sb.AppendLine(
                        $"{timeAttribute?.Value} {typeOfSignatureAttirbute?.Value} - {signerAttribute?.Value}");
                }
                var label = GetElectronicSignatureMetaDataLongNameByNodeName(electronicSignatureNode.Name);
                var key = label.Replace(" ", "");
                yield return new PlugIns.ImportMethod.MetaData($"{label}:", key, sb.ToString().TrimEnd());
            }
        }

        /// <summary>
        /// Known group names map to specific labels; any other name falls back to the generic
        /// label, so two unknown groups would share the same key.
        /// </summary>
        private string GetElectronicSignatureMetaDataLongNameByNodeName(string nodeName)
        {
            return nodeName switch
            {
                "Protocol" => "Protocol Electronic Signatures",
                "Measurement" => "Measurement Electronic Signatures",
                "AnalysisResult" => "Analysis Result Electronic Signatures",
                _ => "Electronic Signatures",
            };
        }
        #endregion

        /// <summary>
        /// Only kinetic matrices using IterationLookupList get a list; it holds the iteration pairs
        /// in the order they first occur, with duplicates removed by Distinct. Every other case
        /// returns null, which GetCycleNumLookup rejects if ever reached.
        /// </summary>
        private List<IterationResult> BuildIterationResultList(IEnumerable<ImportedResult> matrix, ReadingParameters parameters)
        {
            if (parameters.Type != NormeRex.Data.Xml.MatrixType.Kinetics)
                return null;

            if (parameters.KineticHandling != KineticHandling.IterationLookupList)
                return null;

            return matrix.Select(result => new IterationResult(result.PlateIteration, result.Iteration, result.PlateIterationStart)).Distinct().ToList();
        }

        /// <summary>
        /// Converts a numeric result into an addressed point whose shape depends on the reading
        /// type. Plate and position become 0-based; Endpoint and Scan always use cycle 0.
        /// </summary>
        private ValueWithAddress<Data.Pmc.PointBase> ReadDataPoint(ImportedResult result, int zMatrix, ReadingParameters readingParameters, List<IterationResult> iterationResultList)
        {
            var position0Based = result.Position - 1;
            var plate0Based = result.PlateNum - 1;
            var value = result.Result;

            switch (readingParameters.Type)
            {
                case Data.Xml.MatrixType.Endpoint:
                    return new ValueWithAddress<Data.Pmc.PointBase>(plate0Based, zMatrix, position0Based, 0, new Data.Pmc.Point1D<double>(value, false));
                case Data.Xml.MatrixType.Kinetics:
                    var cycleNum = GetKineticHandlingCycleNum(result, readingParameters, iterationResultList);
                    // Time is divided by 1000 to give seconds, so a time of 1500 becomes 1.5.
                    var timeSec = result.Time / 1000d;
                    return new ValueWithAddress<Data.Pmc.PointBase>(plate0Based, zMatrix, position0Based, cycleNum, new Data.Pmc.Point2D<double>(timeSec, value, false));
                case Data.Xml.MatrixType.Spectral:
                    // For spectral data the time slot holds the wavelength and the iteration holds
                    // the 1-based wavelength index set in ImportData, so the point's X is the
                    // wavelength and the cycle is the index minus 1.
                    var wl = result.Time;
                    var cycle = result.Iteration - 1;
                    return new ValueWithAddress<Data.Pmc.PointBase>(plate0Based, zMatrix, position0Based, cycle, new Data.Pmc.Point2D<double>(wl, value, false));
                case Data.Xml.MatrixType.Scan:
                    return new ValueWithAddress<Data.Pmc.PointBase>(plate0Based, zMatrix, position0Based, 0, new Data.Pmc.Point3D<double>(result.PositionX, result.PositionY, value, false));
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Cycle number for a kinetic point: iteration or plate iteration minus 1, or the index in
        /// the lookup list. Undefined handling throws, since a kinetic matrix always gets a
        /// handling from StoreKineticMetaData.
        /// </summary>
        private static int GetKineticHandlingCycleNum(ImportedResult result, ReadingParameters readingParameters, List<IterationResult> iterationResultList)
        {
            return readingParameters.KineticHandling switch
            {
                KineticHandling.Undefined => throw new InvalidProgramException(),
                KineticHandling.IterationsAsCycle => result.Iteration - 1,
                KineticHandling.PlateIterationAsCycle => result.PlateIteration - 1,
                KineticHandling.IterationLookupList => GetCycleNumLookup(result, iterationResultList),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// Returns the index of the first entry whose iteration and plate iteration match the
        /// result; the incubation start is not compared. For a list [(1,1), (1,2), (2,1)], a result
        /// with plate iteration 2 and iteration 1 gets cycle 2.
        /// </summary>
        private static int GetCycleNumLookup(ImportedResult result, List<IterationResult> iterationResultList)
        {
            if (iterationResultList == null)
                throw new InvalidProgramException();

            var index = iterationResultList.FindIndex(x =>
                x.Iteration == result.Iteration && x.PlateIteration == result.PlateIteration);
            if (index == -1)
                throw new InvalidProgramException();

            return index;
        }

        /// <summary>
        /// Loads the whole file into a new document on each call; parsing errors propagate to the
        /// caller.
        /// </summary>
        private XmlDocument LoadFileToImport(PlugIns.ImportMethod.IImportFile file)
        {
            var xml = new XmlDocument();
            xml.Load(file.OpenRead());

            return xml;
        }

        /// <summary>
        /// Walks every screen in document order as plate 1, 2 and so on, and assigns matrix indices
        /// per screen from 0. The callback for each operation appends its results and advances the
        /// screen's matrix counter by the number of matrices it produced, so the n-th matrix of
        /// every plate gets the same index and the plates can be merged.
        /// </summary>
        private IEnumerable<MatrixResults> ImportDataStandardAndImaging(XmlDocument xmlDoc, out string[] containerIds)
        {
            const int firstPlateIndex = 1;
            List<XmlNode> screens = xmlDoc.SelectNodes("/export/protocol/screen")?.OfType<XmlNode>().ToList();
            if (screens == null)
                throw new ArgumentNullException(nameof(screens));

            var matrixResults = new List<ResultsForMatrixOfPlate>();
            var uPlateIndex = firstPlateIndex;
            var plateIds = new List<string>();

            foreach (XmlNode screen in screens)
            {
                var operationDataNodes =
                    screen.SelectNodes("measurementData/operationData")?.OfType<XmlNode>().ToList();

                if (operationDataNodes == null)
                    throw new ArgumentNullException("operationDatas");

                string plateId = null;

                var zTargetMatrix = 0;

                foreach (var operationDataNode in operationDataNodes)
                {
                    // Copies taken before the call so the callback uses this operation's starting
                    // plate and matrix index, while it still advances the shared counter for the
                    // next operation.
                    var uPlateIndexLocal = uPlateIndex;
                    var zMatrixIndexLocal = zTargetMatrix;

                    var snippetsForOperation = ExtractMeasurementsForOperation(xmlDoc, operationDataNode,
                        (dataPoints, operationData) =>
                        {
                            var imports = ImportResultsToMatrixResults(uPlateIndexLocal, zMatrixIndexLocal, dataPoints, operationData).ToList();

                            matrixResults.AddRange(imports);

                            zTargetMatrix += imports.Count;
                        });

                    // The container id of a screen is the bar code of the first operation that
                    // yields at least one snippet; it stays null if none does.
                    if (string.IsNullOrEmpty(plateId))
                        plateId = snippetsForOperation.Select(s => s.BarCode).FirstOrDefault();
                }

                plateIds.Add(plateId);
                uPlateIndex++;
            }

            containerIds = plateIds.ToArray();

            return MergeMatrixResults(matrixResults);
        }

        /// <summary>
        /// Imaging is recognised only by the abbreviation "IMG"; a missing attribute throws
        /// NullReferenceException.
        /// </summary>
        private static bool IsOperationDataNodeImaging(XmlNode operationDataNode)
        {
            return operationDataNode.Attributes?["technologyAbreviation"].Value == "IMG";
        }

        private enum OperationDataType
        {
            Standard, Imaging, StandardAndImaging
        }

        /// <summary>
        /// Yields one result set per snippet of an operation, numbered from zMatrixIndexBase. The
        /// data point filter and the primary flag come from the operation data for each snippet
        /// index, so for example the reference snippet of a label-free operation reads the
        /// reference child instead of the primary one. Stored matrix indices are 1-based: base 0
        /// gives 1, 2 and so on.
        /// </summary>
        private IEnumerable<ResultsForMatrixOfPlate> ImportResultsToMatrixResults(int plateNum, int zMatrixIndexBase, XmlNodeList dataPointsNodes, OperationData operationData)
        {
            var zTargetMatrix = zMatrixIndexBase;

            foreach (var data in operationData.Snippets.Select((sn, i) => new
                         {Snippet = sn, Index = i, NodeFilter = operationData.GetOperationTypeNodeFilter(sn, i), IsPrimary = operationData.GetOperationTypeNodeIsPrimary(i)}))
            {
                var dataPoints = dataPointsNodes.OfType<XmlNode>().Where(n => data.NodeFilter(n));
                var imports = ImportResults(dataPoints, plateNum, zTargetMatrix, data.Snippet.ReadingParameters,
                    data.IsPrimary);
                yield return new ResultsForMatrixOfPlate(imports.ToArray(), plateNum, zTargetMatrix + 1, data.Snippet);
                zTargetMatrix++;
            }
        }

        /// <summary>
        /// Yields one merged result per matrix index from 1 up to the highest index found, using
        /// the snippet of the first plate for that index and the results of all plates in plate
        /// order. Each index in that range must occur on some plate, otherwise First throws.
        /// </summary>
        private IEnumerable<MatrixResults> MergeMatrixResults(List<ResultsForMatrixOfPlate> matrixResults)
        {
            var numMatrices = matrixResults.Select(x => x.UMatrixIndex).Max();
            for (var uMatrixIndex = 1; uMatrixIndex <= numMatrices; uMatrixIndex++)
            {
                yield return new MatrixResults(matrixResults.First(m => m.UMatrixIndex == uMatrixIndex).Snippet,
                    MergePlatesDataForMatrix(uMatrixIndex, matrixResults));
            }
        }

        /// <summary>
        /// Lazily concatenates the results of every plate whose matrix index matches, in the order
        /// the plates were read.
        /// </summary>
        private IEnumerable<IterationResult> MergePlatesDataForMatrix(int matrix, List<ResultsForMatrixOfPlate> matrixResults)
        {
            foreach (var result in matrixResults)
                if (result.UMatrixIndex == matrix)
                    foreach (var iterationResult in result.Results)
                        yield return iterationResult;
        }

        /// <summary>
        /// Data points are the children of the operationData whose local name starts with "dp".
        /// </summary>
        private static XmlNodeList GetDataPointsNodesStandard(XmlNode operationDataNode)
        {
            var dataPointsNodes = operationDataNode.SelectNodes("*[starts-with(local-name(),'dp')]");
            if (dataPointsNodes == null)
                throw new InvalidDataException("There are no dataPoint nodes under /export/protocol/screen/measurementData/operationData");

            return dataPointsNodes;
        }

        /// <summary>
        /// Finds the imaging calculation that refers to this operation and returns the dp children
        /// of the result set named after it. Returns null when no calculation refers to the
        /// operation, and throws when the calculation has no name or its result set holds no
        /// results element.
        /// </summary>
        private static XmlNodeList GetDataPointNodesForImaging(XmlNode operationDataNode, out string calculationName, out bool hasMultipleCalculations)
        {
            calculationName = ""; hasMultipleCalculations = false;
            var operationName = operationDataNode.Attributes["operationName"].Value;
            var evaluationResultNode = operationDataNode.ParentNode.ParentNode.SelectSingleNode("evaluationResult");
            if (evaluationResultNode == null)
                throw new InvalidDataException("Missing evaluationResult node for imaging data");
            var operationNode =
                evaluationResultNode.SelectSingleNode(
                    $"appliedSequence/evaluationSequence/calculations/calculation[@operationName=\"{operationName}\"]");
            if (operationNode == null)
                return null;

            calculationName = operationNode.Attributes?["name"].Value;
            if (string.IsNullOrEmpty(calculationName))
                throw new InvalidDataException("CalculationName is empty for " + operationName + " operation.");

            var dataPointsNodes = evaluationResultNode.SelectSingleNode(
                    $"results/resultSet[@source=\"{calculationName}\"]/resultContainer/results")
                ?.SelectNodes("*[starts-with(local-name(),'dp')]");
            if (dataPointsNodes == null)
                throw new InvalidDataException(
                    "There are no dataPoint nodes under /export/protocol/screen/evaluationResult/results/resultSet");

            // Set when more than one calculation exists, so snippet names alone may not tell the
            // matrices apart and the calculation name is kept.
            hasMultipleCalculations =
                evaluationResultNode.SelectNodes("appliedSequence/evaluationSequence/calculations/calculation")
                    ?.Count > 1;

            return dataPointsNodes;
        }

        /// <summary>
        /// Lazily converts each data point in turn; nothing is read until the caller enumerates.
        /// </summary>
        private IEnumerable<IterationResult> ImportResults(IEnumerable<XmlNode> dataPointsNodes, int uPlateIndex, int zMatrixIndex, ReadingParameters parameters, bool isPrimary)
        {
            foreach (var dataPointNode in dataPointsNodes)
                yield return ImportData(dataPointNode, uPlateIndex, zMatrixIndex, parameters, isPrimary);
        }

        /// <summary>
        /// Converts one data point into a result for the matrix type of its snippet. The well id is
        /// turned into a position using the plate size, which is read from the document for every
        /// point. A point typed "string" gives a text result for Endpoint and Kinetics matrices.
        /// </summary>
        private IterationResult ImportData(XmlNode dataPointNode, int uPlateIndex, int zMatrixIndex, ReadingParameters parameters, bool isPrimary)
        {
            var wellId = dataPointNode.Attributes?["wellId"].Value;
            var xmlDoc = dataPointNode.OwnerDocument;
            var plateWidth = GetPlateWidth(xmlDoc);
            var plateHeight = GetPlateHeight(xmlDoc);
            var position = WellIdHelpers.ConvertWellIdToPos(wellId, plateWidth, plateHeight);
            // The numeric reading is taken for every point, including text points, before the type
            // is known; for text it becomes NaN and is not used.
            var reading = ImportReading(dataPointNode, isPrimary);
            var isField = dataPointNode.Attributes?["type"]?.Value == "string";

            switch (parameters.Type)
            {
                case Data.Xml.MatrixType.Endpoint when isField:
                    var readingString = ImportReadingString(dataPointNode, isPrimary);
                    return new ImportedFieldResult(uPlateIndex, position, readingString);
                case Data.Xml.MatrixType.Endpoint:
                    return new ImportedResult(uPlateIndex, position, reading);
                case Data.Xml.MatrixType.Kinetics:
                {
                    // Missing iteration attributes default to 0 and a missing plateIterationStart
                    // to an empty string.
                    var incubation = dataPointNode.Attributes?["plateIterationStart"]?.Value ?? "";
                    var plateIteration = dataPointNode.AttributeValueAsIntOrDefault("plateIteration", 0);
                    var iteration = dataPointNode.AttributeValueAsIntOrDefault("iteration", 0);
                    var time = dataPointNode.AttributeValueAsDouble("time");
                    if (!isField)
                        return new ImportedResult(uPlateIndex, position, reading, plateIteration, iteration, time, incubation);

                    var readingStr = ImportReadingString(dataPointNode, isPrimary);
                    return new ImportedFieldResult(uPlateIndex, position, readingStr, plateIteration, iteration, time, incubation);
                }
                case Data.Xml.MatrixType.Spectral:
                {
                    var wavelength = GetWavelengthFromDataPointNode(dataPointNode);
                    var wavelengthInfo = parameters.SpectralData?.FirstOrDefault();
                    if (wavelengthInfo == null)
                        throw new InvalidOperationException("The wavelength scan data is not specified.");
                    if (wavelengthInfo.Step <= 0)
                        throw new InvalidDataException("Wavelength step must be >= 1");

                    // Wavelength index is 1-based with integer division: start 400, step 10 and
                    // wavelength 450 give (50 / 10) + 1 = 6, and 455 also gives 6.
                    var wavelengthIndex = (wavelength - wavelengthInfo.Start) / wavelengthInfo.Step + 1;
                    // The index fills both iteration slots and the wavelength goes in the time
                    // slot, which ReadDataPoint reads back for spectral points.
                    return new ImportedResult(uPlateIndex, position, reading, wavelengthIndex, wavelengthIndex,
                        wavelength, null);
                }
                case Data.Xml.MatrixType.Scan:
                {
                    // Coordinates are parsed with the invariant culture, like readings.
                    if (!double.TryParse(dataPointNode.Attributes?[XYZPointXAxisAttributeName]?.Value,
                            NumberStyles.Float, CultureInfo.InvariantCulture, out var posX) || !double.TryParse(
                            dataPointNode.Attributes?[XYZPointYAxisAttributeName]?.Value,
                            NumberStyles.Float, CultureInfo.InvariantCulture, out var posY))
                    {
                        throw new InvalidDataException(
                            "Position coordinates x and y are expected for XYZ data points");
                    }

                    return new ImportedResult(uPlateIndex, position, reading, posX, posY);
                }
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Takes the first attribute whose name ends with "wavelength", so prefixed names also
        /// match. First throws when there is none, and the value must be an integer.
        /// </summary>
        private static int GetWavelengthFromDataPointNode(XmlNode dataPointNode)
        {
            const string wavelengthWithActionName = "wavelength";
            var wavelengthAttribute =
                dataPointNode.Attributes?.Cast<XmlNode>().First(x => x.Name.EndsWith(wavelengthWithActionName));
            return int.Parse(wavelengthAttribute?.InnerText ?? "");
        }

        /// <summary>
        /// Parses the reading with the invariant culture and any number style; text that does not
        /// parse becomes NaN, which GetNumericAndFieldPoints skips.
        /// </summary>
        private static double ImportReading(XmlNode dataPointNode, bool isPrimary)
        {
            var readingNodeValue = ImportReadingString(dataPointNode, isPrimary);
            
            return double.TryParse(readingNodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) 
                ? result 
                : double.NaN;
        }

        /// <summary>
        /// Returns the inner text of the child marked as primary result, or of the reference child
        /// for non-primary snippets. A data point without that child throws InvalidDataException,
        /// which ends the import with the "Error" result.
        /// </summary>
        private static string ImportReadingString(XmlNode dataPointNode, bool isPrimary)
        {
            var readingNode =
                dataPointNode.SelectSingleNode(isPrimary ? "*[@isPrimaryResult='true']" : "reference");
            if (readingNode == null)
                throw new InvalidDataException(
                    $"There is a not a {(isPrimary ? "primary" : "reference")} result node under /export/protocol/screen/measurementData/operationData/dpXXX");

            return readingNode.InnerText;
        }
        #endregion
    }
}
