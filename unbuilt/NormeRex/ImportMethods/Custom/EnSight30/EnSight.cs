/*
 * Imports EnSight XML exports whose root version is 3.0.0 into plate containers of numeric and
 * string matrices. CheckCompatibility and Import both parse the file and build a
 * SupportedMeasurementsEx from the operationData nodes of the first screen, with one MatrixSnippet
 * per matrix. Imaging operations take their values from the screen's evaluationResult, and the
 * other operations take them from dp children of operationData. Import treats every screen as one
 * plate. It passes a callback into ExtractMeasurementsForOperation, so data points become
 * per-plate results with running matrix numbers. These are merged by matrix, turned into addressed
 * points and grouped into containers, returned with lazily built metadata.
 */
namespace NormeRex.ImportMethods.Custom.EnSight30
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using NormeRex.Common;
    using NormeRex.Data;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;

    /// <summary>
    /// Holds no state besides the constant Name and the XPath constant, so every call parses the
    /// file again from the path it is given.
    /// </summary>
    public class EnSight : IImportMethodCustom
    {
        /// <summary>
        /// Only wavelengthscan elements nested inside exactly two elements under operations are
        /// matched. The path is used both to detect a spectral assay and to read its wavelength
        /// ranges.
        /// </summary>
        private const string XpathWavelengthscan = "/export/protocol/measurementSequence/operations/*/*/wavelengthscan";

        /// <summary>
        /// Appears in the incompatibility message from ImportCore, in the log entry for a failed
        /// import and in MeasurementsIncompatibleException.
        /// </summary>
        public string Name { get; } = "EnSightXml30";

        /// <summary>
        /// Returns false for a file that fails to parse or is not version 3.0.0. Returns true when
        /// there is nothing to compare against. Otherwise it compares the file's measurements with
        /// the context's expected set, and a mismatch that is more than missing field data throws
        /// instead of returning false.
        /// </summary>
        public bool CheckCompatibility(string path, ImportContext context)
        {
            SupportedMeasurementsEx measurements;
            var compitable = this.IsCompatible(path, out measurements);
            if (!compitable)
            {
                return false;
            }

            // A null context, or one without measurements, accepts any parseable 3.0.0 file.
            if (context?.Measurements == null)
            {
                return true;
            }

            var measurementsToCompare = measurements.ToSupportedMeasurements();
            var result = Data.SupportedMeasurementsExtensions.Compare(context.Measurements, measurementsToCompare);

            if (result.AreEqual)
            {
                return true;
            }

            // A difference limited to field (string) matrices is tolerated, so a file lacking the
            // field data of the expected set still counts as compatible.
            if (result.IsMissingFieldData)
            {
                return true;
            }

            throw new MeasurementsIncompatibleException(result.ErrorMessage, measurementsToCompare, this.Name);
        }

        /// <summary>
        /// ImportCore returns null only after logging an InvalidDataException, and that case
        /// becomes a result carrying the message Error. Other exceptions reach the caller.
        /// </summary>
        public CustomImportResult Import(string path)
        {
            var importResult = this.ImportCore(path);
            return importResult ?? new CustomImportResult("Error");
        }

        /// <summary>
        /// Any exception while loading or inspecting the document is written to the trace and
        /// reported as incompatible, with measurements set to null, so the caller never receives
        /// partial measurements. Examples are malformed XML and an unparsable plateMap dimension.
        /// </summary>
        private bool IsCompatible(string toImportFilePath, out SupportedMeasurementsEx measurements)
        {
            measurements = null;

            try
            {
                var xmlDoc = this.LoadFileToImport(toImportFilePath);
                if (!this.IsVersionCompatible(xmlDoc))
                {
                    return false;
                }

                return this.IsCompatibleImagingAndStandardCombined(xmlDoc, out measurements);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
                measurements = null;
                return false;
            }
        }

        private bool IsVersionCompatible(XmlDocument xmlDoc)
        {
            var version = xmlDoc.DocumentElement?.Attributes["version"]?.Value;
            if (version == null || !Version.TryParse(version, out var operationVersion))
            {
                return false;
            }

            if (operationVersion.Major == 3 && operationVersion.Minor == 0 && operationVersion.Build == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides one ReadingParameters for the whole document, shared by every standard
        /// operation. A wavelength scan gives SpectralAssay, maxima of 1 for both plateIteration
        /// and iteration give an endpoint MatrixAssay, and any other combination is kinetic.
        /// </summary>
        private ReadingParameters DetermineReadingTypeForStandard(XmlDocument xmlDoc)
        {
            // Collects the operationData children of every screen, leaving out those whose primary
            // result element is named file. A child without any primary result is kept, because
            // the comparison is then made against null.
            var allOpearationDataChildNodes = xmlDoc.SelectNodes("/export/protocol/screen/measurementData")
                .SelectNodesFromNodeList("operationData/*")
                .Where(node => node.SelectSingleNode("*[@isPrimaryResult='true']")?.Name != "file").ToList();

            // Children lacking an attribute are skipped, and when no child carries it the maximum
            // is 0. With both maxima at 0 the endpoint test fails, so such a document is
            // classified as kinetic.
            var maxPlateIteration = MaxPlateIteration(allOpearationDataChildNodes);
            var maxIteration = MaxIteration(allOpearationDataChildNodes);
            var matrixType = assayMatrixType.MatrixAssay;
            var kineticHandling = KineticHandling.Undefined;
            IEnumerable<WavelengthInfo> spectralData;
            // The wavelength scan check comes first, so a spectral protocol is never classified by
            // its iteration counts.
            if (this.DetermineIsWavelengthScan(xmlDoc, out spectralData))
            {
                matrixType = assayMatrixType.SpectralAssay;
            }
            else if (maxPlateIteration == 1 && maxIteration == 1)
            {
                matrixType = assayMatrixType.MatrixAssay;
            }
            else
            {
                matrixType = assayMatrixType.KineticMatrixAssay;
                kineticHandling = this.StoreKineticMetaData(maxPlateIteration, maxIteration);
            }

            return new ReadingParameters(matrixType, kineticHandling, spectralData);
        }

        /// <summary>
        /// Chooses how kinetic points are indexed. Examples: plateIteration max 1 with iteration
        /// max 4 gives IterationsAsCycle, and max 3 for both also gives IterationsAsCycle.
        /// plateIteration 2 with iteration 6 gives IterationLookupList, where ReadDataPoint numbers
        /// cycles by their position in a list of distinct iteration pairs.
        /// </summary>
        private KineticHandling StoreKineticMetaData(int maxPlateIteration, int maxIteration)
        {
            if (maxPlateIteration == 1)
            {
                // Reached when plateIteration is 1 and iteration is 0, for example when no child
                // carries an iteration attribute. The 1 and 1 case never gets here, because the
                // caller already treated it as an endpoint read.
                if (maxIteration < 2)
                {
                    throw new NotImplementedException(
                        "All results have a plateIteration of 1 but there are less than 2 iteration values");
                }

                return KineticHandling.IterationsAsCycle;
            }

            if (maxPlateIteration == maxIteration)
            {
                return KineticHandling.IterationsAsCycle;
            }

            return KineticHandling.IterationLookupList;
        }

        /// <summary>
        /// The out sequence is lazy, so wavelength ranges are parsed only when it is enumerated. A
        /// missing or non-numeric start, end or step therefore throws FormatException at that later
        /// point rather than here.
        /// </summary>
        private bool DetermineIsWavelengthScan(XmlDocument xmlDoc, out IEnumerable<WavelengthInfo> spectralData)
        {
            spectralData = null;
            var nodeList = xmlDoc.SelectNodes(XpathWavelengthscan);
            if (nodeList == null || nodeList.Count == 0)
            {
                return false;
            }

            spectralData = this.EnumerateSpectralParameters(xmlDoc);
            return true;
        }

        /// <summary>
        /// Yields one WavelengthInfo per wavelengthscan element, in document order. ImportData
        /// picks the entry whose position equals the matrix index within the plate, so this order
        /// has to match the order of the spectral matrices.
        /// </summary>
        private IEnumerable<WavelengthInfo> EnumerateSpectralParameters(XmlDocument xmlDoc)
        {
            var wavelengthscanNodes = xmlDoc.SelectNodes(XpathWavelengthscan);
            if (wavelengthscanNodes == null)
            {
                throw new InvalidProgramException("No wavelengthscan node found");
            }

            foreach (var wavelengthscanNode in wavelengthscanNodes.Cast<XmlNode>())
            {
                // A missing child element leads to int.Parse(""), which throws FormatException.
                var end = int.Parse(wavelengthscanNode.SelectSingleNode("end")?.InnerText ?? "");
                var start = int.Parse(wavelengthscanNode.SelectSingleNode("start")?.InnerText ?? "");
                var step = int.Parse(wavelengthscanNode.SelectSingleNode("step")?.InnerText ?? "");
                yield return new WavelengthInfo(start, end, step);
            }
        }

        /// <summary>
        /// Builds the measurement description from the first screen only. Every operationData of
        /// that screen contributes its snippets in document order, while the number of screens
        /// gives the plate count.
        /// </summary>
        private bool IsCompatibleImagingAndStandardCombined(XmlDocument xmlDoc, out SupportedMeasurementsEx importInfo)
        {
            importInfo = null;
            // Width and height are parsed before any screen is examined. A missing wellsX or
            // wellsY throws FormatException, which IsCompatible turns into false.
            int plateWidth = GetPlateWidth(xmlDoc);
            int plateHeight = GetPlateHeight(xmlDoc);

            var xmlScreens = xmlDoc.SelectNodes("/export/protocol/screen");
            if (xmlScreens == null)
            {
                return false;
            }

            // With zero screens the count is 0 and xmlScreens[0] yields null. The next call then
            // throws, and IsCompatible reports the file as incompatible.
            var numPlates = xmlScreens.Count;
            var matrixSnippets = new List<MatrixSnippet>();

            // assume each screen has the same set of operation data
            var opDatas = xmlScreens[0].SelectNodes("measurementData/operationData");
            if (opDatas == null)
            {
                return false;
            }

            foreach (XmlNode operation in opDatas)
            {
                matrixSnippets.AddRange(this.ExtractMeasurementsForOperation(xmlDoc, operation));
            }

            importInfo = new SupportedMeasurementsEx(matrixSnippets, plateWidth, plateHeight, numPlates);
            return true;
        }

        private static int GetPlateHeight(XmlDocument xmlDoc)
        {
            return int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsY")?.Value ?? "");
        }

        private static int GetPlateWidth(XmlDocument xmlDoc)
        {
            return int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsX")?.Value ?? "");
        }

        /// <summary>
        /// Turns one operationData node into its matrix snippets. When processDataPoints is given,
        /// it also hands that callback the matching data point nodes and an OperationData wrapping
        /// those snippets. IsCompatibleImagingAndStandardCombined calls it without a callback, only
        /// to learn the snippets. ImportDataStandardAndImaging passes one, so the same snippets
        /// drive the data import.
        /// </summary>
        private List<MatrixSnippet> ExtractMeasurementsForOperation(
            XmlDocument xmlDoc,
            XmlNode operation,
            Action<XmlNodeList, OperationData> processDataPoints = null)
        {
            List<MatrixSnippet> ret;
            XmlNodeList dataPoints;
            OperationType operationType;
            if (IsOperationDataNodeImaging(operation))
            {
                // imaging
                operationType = OperationType.Imaging;
                bool hasMultipleCalculations;
                string calculationName;
                dataPoints = GetDataPointNodesForImaging(
                    operation,
                    out calculationName,
                    out hasMultipleCalculations);
                // An imaging operation with no calculation returns before the callback runs, so it
                // adds no snippets and uses no matrix numbers.
                if (dataPoints == null)
                {
                    // No calculation for imaging operation
                    return new List<MatrixSnippet>();
                }

                var evaluationResult = operation?.ParentNode?.ParentNode?.SelectSingleNode("evaluationResult");
                if (evaluationResult == null)
                {
                    throw new InvalidDataException("EvaluationResult node for Imaging is required.");
                }

                // Imaging requires exactly one distinct bar code per evaluationResult; otherwise
                // InvalidDataException is thrown.
                var barCode = ValidateBarCodeForEvaluationResult(evaluationResult);
                var readingParameters = this.DetermineReadingTypeForImaging(evaluationResult);
                // Creates one snippet per distinct AnalysisParameter value, in the order each
                // value first appears, and every data point must carry that attribute. The first
                // data point of each group decides whether the matrix holds strings. The
                // calculation name is kept only when the evaluationResult lists several
                // calculations.
                ret = dataPoints
                    .OfType<XmlNode>()
                    .GroupBy(dataPoint => dataPoint.Attributes?["AnalysisParameter"].Value)
                    .Select(
                        dataPointGroup =>
                            new MatrixSnippet
                            {
                                Name = dataPointGroup.Key,
                                IsFieldData = dataPointGroup.First().Attributes?["type"]?.Value == "string",
                                ReadingParameters = readingParameters,
                                BarCode = barCode,
                                CalculationName = hasMultipleCalculations ? calculationName : ""
                            }).ToList();
            }
            else
            {
                // standard
                var isLf = DetermineIsLabelFreeAssay(xmlDoc);
                // TRF is decided per operation, whereas label-free and the reading type are
                // decided once for the whole document.
                var trfWindows = 0;
                var isTrf = this.DetermineIsTrfOperation(xmlDoc, operation, out trfWindows);
                var readingParameters = this.DetermineReadingTypeForStandard(xmlDoc);
                dataPoints = GetDataPointsNodesStandard(operation);
                // The bar code is the first plateBC found among the operation's data points, and
                // any further distinct values are not checked. First throws when there is no value
                // to take.
                var barCode = dataPoints.SelectNodesFromNodeList("@plateBC")
                    .Select(node =>
                    {
                        if (node == null)
                        {
                            return null;
                        }

                        return node.Value;
                    })
                    .Distinct().First();

                var operationName = operation.Attributes?["operationName"].Value;
                string[] matrixNames;
                // Label-free takes precedence over TRF. Example for an operation named Op:
                // label-free gives "Signal (Op)" and "Reference (Op)". TRF with 3 windows gives
                // "Op Window 1" to "Op Window 3". TRF with one window, or any other technology,
                // gives "Op".
                if (isLf)
                {
                    matrixNames = new[]
                    {
                        $"Signal ({operationName})",
                        $"Reference ({operationName})"
                    };
                    operationType = OperationType.LabelFree;
                }
                else if (isTrf && trfWindows > 1)
                {
                    matrixNames = Enumerable.Range(1, trfWindows)
                        .Select(i => $"{operationName} Window {i}")
                        .ToArray();
                    operationType = OperationType.TimeResolvedFluorescence;
                }
                else
                {
                    matrixNames = new[]
                    {
                        $"{operationName}"
                    };
                    operationType = OperationType.OtherStandard;
                } // if

                // Standard matrices are never field data and carry no calculation name.
                ret = matrixNames
                    .Select(
                        mn =>
                            new MatrixSnippet
                            {
                                Name = mn,
                                IsFieldData = false,
                                ReadingParameters = readingParameters,
                                BarCode = barCode,
                            })
                    .ToList();
            } // if

            // The OperationData built here is what the callback uses to split the data points
            // between the snippets.
            var data = new OperationData(operationType, ret);
            if (processDataPoints != null)
            {
                processDataPoints(dataPoints, data);
            }

            return ret;
        }

        /// <summary>
        /// Only operations tagged TRF that have a matching timeResolvedFluorescence element count.
        /// A match must have an integer windows value of at least 1, otherwise InvalidDataException
        /// is thrown. trfWindows stays 0 whenever false is returned.
        /// </summary>
        private bool DetermineIsTrfOperation(XmlDocument xmlDoc, XmlNode operation, out int trfWindows)
        {
            trfWindows = 0;
            if (operation.Attributes?["technologyAbreviation"].Value != "TRF")
            {
                return false;
            }

            var operationName = operation.Attributes?["operationName"].Value;
            // The relative path works because the XmlDocument itself is the context node.
            // timeResolvedFluorescence elements nested inside loops are not matched, and the
            // operation name is inserted between double quotes.
            var trfOp = xmlDoc.SelectSingleNode($"export/protocol/measurementSequence/operations/timeResolvedFluorescence[@name=\"{operationName}\"]");
            if (trfOp == null)
            {
                return false;
            }

            var windows = trfOp.SelectSingleNode("windows");
            if (windows == null)
            {
                throw new InvalidDataException("timeResolvedFluorescence/windows element is required.");
            }

            if (!int.TryParse(windows.InnerText, out trfWindows) || trfWindows < 1)
            {
                throw new InvalidDataException("timeResolvedFluorescence/windows element value must be equal to or greater than 1.");
            }

            return true;
        }

        private static string ValidateBarCodeForEvaluationResult(XmlNode evaluationResult)
        {
            var allAttributes = GetEvaluationResultAllAttributes(new[] { evaluationResult }, "plateBC")?.ToList();
            if (allAttributes == null || allAttributes.Count == 0)
            {
                allAttributes = evaluationResult.SelectNodes("results/resultSet/resultContainer/@barcode")?.OfType<XmlNode>()
                    .ToList();
            }

            var distinctBarcodes = allAttributes?.Select(n => n.Value).Distinct().ToList();
            if (distinctBarcodes?.Count != 1)
            {
                throw new InvalidDataException(
                    "1 distinct bar code is expected per evaluationResult in screen, i.e. Kaleido 2.0 ensures that there is only one plate inside each screen.");
            }

            return distinctBarcodes.First();
        }

        private static XmlNodeList GetOperationDataResultAllAttributesSingleNode(XmlNode measurementData, string attributeName)
        {
            var nodeList = measurementData.SelectNodes($"operationData/*/@{attributeName}");
            if (nodeList == null)
            {
                throw new InvalidProgramException($"Attribute {attributeName} not found in results");
            }

            return nodeList;
        }

        private static IEnumerable<string> BuildBarCodesFromMeasurementData(XmlNodeList measurementDataNodes)
        {
            foreach (var measurementDataNode in measurementDataNodes.Cast<XmlNode>())
            {
                var barcodes = GetOperationDataResultAllAttributesSingleNode(measurementDataNode, "plateBC");
                var distinctBarcodes = barcodes.Cast<XmlNode>().Select(n => n.Value).Distinct().ToList();
                if (distinctBarcodes.Count != 1)
                {
                    throw new InvalidDataException(
                        "1 distinct bar code is expected per screen in screen, i.e. Kaleido 2.0 ensures that there is only one plate inside each screen.");
                }

                yield return distinctBarcodes.First();
            }
        }

        /// <summary>
        /// Wraps a single evaluationResult so the list overload can be used.
        /// </summary>
        private ReadingParameters DetermineReadingTypeForImaging(XmlNode evaluationResult)
        {
            return this.DetermineReadingTypeForImaging(new[] { evaluationResult });
        }

        /// <summary>
        /// Uses the larger of the two maxima to tell an endpoint read from a kinetic one, and
        /// missing attributes count as 0. Examples: plateIteration 1 with iteration 1 gives an
        /// endpoint MatrixAssay. plateIteration 1 with iteration 5 gives IterationsAsCycle.
        /// plateIteration 4 gives PlateIterationAsCycle whatever the iteration maximum is.
        /// </summary>
        private ReadingParameters DetermineReadingTypeForImaging(IList<XmlNode> evaluationResult)
        {
            var maxPlateIteration = GetMaxResultsAttribute(evaluationResult, "plateIteration");
            var maxIteration = GetMaxResultsAttribute(evaluationResult, "iteration");
            var maxCycles = Math.Max(maxIteration, maxPlateIteration);
            if (maxCycles < 2)
            {
                return new ReadingParameters(assayMatrixType.MatrixAssay, KineticHandling.Undefined, null);
            }
            var kineticHandling = maxPlateIteration > 1
                ? KineticHandling.PlateIterationAsCycle
                : KineticHandling.IterationsAsCycle;
            return ReadingParameters.CreateImagingKinetic(kineticHandling);
        }

        private static int GetMaxResultsAttribute(IList<XmlNode> evaluationResult, string attributeName)
        {
            return GetMaxAttributeValue(GetEvaluationResultAllAttributes(evaluationResult, attributeName));
        }

        /// <summary>
        /// Parses every value with int.Parse under the current culture, so a non-integer throws
        /// FormatException. An empty sequence gives 0 rather than the exception Max would raise.
        /// </summary>
        private static int GetMaxAttributeValue(IEnumerable<XmlNode> allAttributes)
        {
            var intValues = allAttributes.Select(n => int.Parse(n.Value)).ToList();
            if (!intValues.Any())
            {
                return 0;
            }

            return intValues.Max();
        }

        /// <summary>
        /// Selects the named attribute on each child of results/resultSet/resultContainer/results
        /// under each given evaluationResult.
        /// </summary>
        private static IEnumerable<XmlNode> GetEvaluationResultAllAttributes(IEnumerable<XmlNode> evaluationResultNodes, string attributeName)
        {
            var nodeList = evaluationResultNodes.SelectNodesFromNodeList($"results/resultSet/resultContainer/results/*/@{attributeName}");
            if (nodeList == null)
            {
                throw new InvalidProgramException($"Attribute {attributeName} not found in results");
            }

            return nodeList;
        }

        /// <summary>
        /// A label-free element, either directly under operations or inside a loop's operations, is
        /// required before the document's data is inspected. The assay counts as label-free only
        /// when the first operationData child has a primary signal element and a reference element.
        /// A signal that exists but is not primary returns false, and a missing signal or reference
        /// throws InvalidDataException.
        /// </summary>
        private static bool DetermineIsLabelFreeAssay(XmlDocument xmlDoc)
        {
            var operations = xmlDoc.SelectSingleNode("export/protocol/measurementSequence/operations");
            var labelFreeNode = operations?.SelectSingleNode("label-free") ??
                              operations?.SelectNodes("loop/operations/label-free")
                                  ?.OfType<XmlNode>()
                                  .FirstOrDefault();
            if (labelFreeNode == null)
            {
                return false;
            }

            var isBioChemicalAssay = labelFreeNode.SelectSingleNode("isbiochemicalAssay");
            if (isBioChemicalAssay != null)
            {
                bool.Parse(isBioChemicalAssay.InnerText);
            }

            // Only the first operationData child in the whole document is inspected, and it stands
            // for all screens and operations.
            var opsDataChildren = xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData/*");
            var firstChild = opsDataChildren?.OfType<XmlNode>().First();
            if (firstChild == null)
            {
                return false;
            }

            var signalNode = firstChild.SelectSingleNode("signal");
            if (signalNode != null)
            {
                if (signalNode.Attributes?["isPrimaryResult"]?.Value != "true")
                {
                    return false;
                }
            }

            var referenceNode = firstChild.SelectSingleNode("reference");

            if (signalNode == null ||
                referenceNode == null)
            {
                throw new InvalidDataException("/export/protocol/measurementSequence/operations/label-free element is present, but there are no signal or reference nodes under operation data nodes.");
            }

            return true;
        }

        private bool IsKineticTimeCycle(string importScriptText)
        {
            var importScript = new XmlDocument();
            importScript.XmlResolver = null;
            importScript.LoadXml(importScriptText);

            importScript.SelectSingleNode("/ImportScript/Params/KineticTimeIsCycle");
            return false;
        }

        private static int MaxPlateIteration(IEnumerable<XmlNode> allOpearationDataChildNodes)
        {
            return MaxNumOperationDataChildNodeAttribute(
                allOpearationDataChildNodes,
                "plateIteration");
        }

        private static int MaxIteration(IEnumerable<XmlNode> allOpearationDataChildNodes)
        {
            return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "iteration");
        }

        /// <summary>
        /// Reads the named attribute from each node, skipping nodes that lack it, and returns the
        /// largest integer, or 0 when no node has it.
        /// </summary>
        private static int MaxNumOperationDataChildNodeAttribute(
            IEnumerable<XmlNode> allOpearationDataChildNodes,
            string attributeName)
        {
            var iterations = allOpearationDataChildNodes
                .Select(x => x.Attributes?[attributeName])
                .Where(x => x != null);

            return GetMaxAttributeValue(iterations);
        }

        /// <summary>
        /// Loads the document used for reading data, then checks compatibility. The check parses
        /// the file on its own and supplies the measurements that fix matrix order and plate size.
        /// Data points become addressed points per matrix, and numeric and string points are
        /// grouped into separate containers. Everything is returned with the metadata and the
        /// per-screen bar codes.
        /// </summary>
        private CustomImportResult ImportCore(string toImportFilePath)
        {
            var xmlDoc = this.LoadFileToImport(toImportFilePath);
            SupportedMeasurementsEx measurements;
            if (!this.IsCompatible(toImportFilePath, out measurements))
            {
                return new CustomImportResult($"The given file is not compatible with {this.Name} import method.");
            }

            try
            {
                // ReadMetaData is an iterator, so none of its code runs here. Its lookups, and its
                // InvalidProgramException on a plate and bar code mismatch, happen when the caller
                // enumerates the metadata, outside this try block.
                var metadata = this.ReadMetaData(toImportFilePath, xmlDoc, measurements);
                var matrixResults = this.ImportDataStandardAndImaging(xmlDoc, out var containerIds);

                // Keeps separate running indexes for numeric and field matrices. Each counter
                // advances once per matrix of its kind, in the order the merged results arrive.
                // The value is later matched against the snippet's position in NumericSnippets or
                // FieldSnippets, so both orders must agree.
                var zImageIndex = 0;
                var zFieldMatrixIndex = 0;
                var pointResults = new List<ValueWithAddress<PointBase>>();
                var fieldResult = new List<ValueWithAddress<string>>();
                foreach (var matrixResult in matrixResults)
                {
                    var readingParameters = matrixResult.Snippet.ReadingParameters;
                    if (matrixResult.Snippet.IsFieldData)
                    {
                        var points = matrixResult.Results.OfType<ImportedFieldResult>().Select(
                            f =>
                                ReadFieldPosition(
                                    f,
                                    zFieldMatrixIndex,
                                    readingParameters)).ToList();
                        fieldResult.AddRange(points);
                        zFieldMatrixIndex++;
                    }
                    else
                    {
                        var importedResults = matrixResult.Results.OfType<ImportedResult>().ToList();
                        // Built from all results of the matrix, NaN included, so lookup indexes do
                        // not shift when points are dropped.
                        var iterationResultList = this.BuildIterationResultList(importedResults, readingParameters);
                        foreach (var iterationResult in importedResults)
                        {
                            // Unparsable readings arrive from ImportReading as NaN. Dropping them
                            // leaves that position empty in the matrices built below.
                            if (double.IsNaN(iterationResult.Result))
                            {
                                continue; // Discard NaN points
                            }

                            pointResults.Add(ReadDataPoint(iterationResult, zImageIndex, readingParameters, iterationResultList));
                        }

                        zImageIndex++;
                    }
                }

                // Example: a plate 24 wells wide and 16 high gives 384 positions. Every matrix
                // therefore has exactly 384 entries, indexed 0 to 383, whether filled or empty.
                var matrixSize = measurements.Width * measurements.Height;
                // Produces one Container per container index present in the kept points, in
                // ascending order, and an index with no kept point produces no container. Each
                // container holds one matrix per numeric snippet. Any reading type other than an
                // endpoint read, spectral included, becomes a 2D series matrix.
                var valueContainers = pointResults.GroupBy(p => p.zContainerIndex)
                    .OrderBy(g => g.Key)
                    .Select(
                        c => new Container<double>
                        (
                            measurements.NumericSnippets.Select(
                                (matrix, i) =>
                                {
                                    if (matrix.ReadingParameters.Type != assayMatrixType.MatrixAssay)
                                    {
                                        return GetKineticMatrix(c, i, matrixSize);
                                    }

                                    return this.GetEndpointMatrix(c, i, matrixSize, p => (Point1D<double>)p);
                                })
                        )
                    );

                // Field containers follow the same scheme with string values, and their matrices
                // are always endpoint matrices.
                var fieldContainers = fieldResult.GroupBy(p => p.zContainerIndex)
                    .OrderBy(g => g.Key)
                    .Select(
                        c => new Container<string>
                        (
                            measurements.FieldSnippets.Select(
                                (m, i) =>
                                    this.GetEndpointMatrix(
                                        c,
                                        i,
                                        matrixSize,
                                        s => new Point1D<string>(s, false)))
                        )
                    );

                var so = measurements.ToSupportedMeasurements();
                var result = new Data.Pmc.Containers<double>(
                    valueContainers,
                    so.Matrices.Select(m => m.Name).ToList());

                // No field container object is returned when the measurements hold no field
                // matrices.
                var fieldContainer = so.FieldMatrices.Any()
                    ? new FieldContainers(
                        fieldContainers,
                        so.FieldMatrices.Select(m => m.Name).ToList())
                    : null;
                return new CustomImportResult(
                    metadata,
                    null,
                    result,
                    fieldContainer,
                    containerIds,
                    so,
                    "");
            }
            catch (InvalidDataException ex)
            {
                Logger.Write.Info($"{this.Name} import failed for '{toImportFilePath}'.", ex);
            }

            return null;
        }

        /// <summary>
        /// Each field position keeps one value. With Undefined handling, as for endpoint reads,
        /// Iteration selects the point index. Example: PlateNum 2, Position 5 and Iteration 1 give
        /// the address 1, matrix, 4, 0.
        /// </summary>
        private ValueWithAddress<string> ReadFieldPosition(ImportedFieldResult result, int zMatrixIndex, ReadingParameters readingParameters)
        {
            var kineticHandling = readingParameters.KineticHandling;
            if (kineticHandling == KineticHandling.Undefined)
            {
                kineticHandling = KineticHandling.IterationsAsCycle;
            }

            int pointIndex;
            switch (kineticHandling)
            {
                case KineticHandling.Undefined:
                    throw new InvalidProgramException();

                case KineticHandling.IterationsAsCycle:
                    pointIndex = result.Iteration - 1;
                    break;

                case KineticHandling.PlateIterationAsCycle:
                    pointIndex = result.PlateIteration - 1;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new ValueWithAddress<string>(
                result.PlateNum - 1,
                zMatrixIndex,
                result.Position - 1,
                pointIndex,
                result.Result);
        }

        /// <summary>
        /// Keeps the points of one matrix index, groups them by position and lays them out over
        /// positions 0 to matrixSize minus 1. A position without points is Empty, and only the
        /// first point at a position is used. Positions outside that range are dropped.
        /// </summary>
        private IMatrix<TResult> GetEndpointMatrix<T, TResult>(
            IEnumerable<ValueWithAddress<T>> points,
            int zMatrixIndex,
            int matrixSize,
            Func<T, Point1D<TResult>> valueConverter)
        {
            var dict = points
                .Where(p => p.zMatrixIndex == zMatrixIndex)
                .GroupBy(p => p.zPositionIndex)
                .ToDictionary(g => g.Key, g => g.ToList());

            if (!dict.Any())
            {
                return new Matrix1D<TResult>(Enumerable.Range(0, matrixSize).Select(x => new Position1D<TResult>(Point1D<TResult>.Empty)));
            }

            return new Matrix1D<TResult>(
                Enumerable.Range(0, matrixSize).Select(x => dict.ContainsKey(x)
                        ? new Position1D<TResult>(valueConverter.Invoke(dict[x].First().Point))
                        : new Position1D<TResult>(Point1D<TResult>.Empty)
                )
            );
        }

        /// <summary>
        /// Uses the same layout as GetEndpointMatrix, but each position holds the whole series of
        /// its points. Points are ordered by point index, so the cycle or wavelength row fixes the
        /// series order rather than the input order.
        /// </summary>
        private IMatrix<double> GetKineticMatrix(IEnumerable<ValueWithAddress<PointBase>> points, int zMatrixIndex, int matrixSize)
        {
            var dict = points
                .Where(p => p.zMatrixIndex == zMatrixIndex)
                .GroupBy(p => p.zPositionIndex)
                .ToDictionary(g => g.Key, g => g.ToList());

            if (!dict.Any())
            {
                return new Matrix2D<double>(Enumerable.Range(0, matrixSize).Select(x => new Position2D<double>(Enumerable.Empty<Point2D<double>>())));
            }

            return new Matrix2D<double>(
                Enumerable.Range(0, matrixSize).Select(
                    x =>
                    {
                        if (!dict.ContainsKey(x))
                        {
                            return new Position2D<double>(Enumerable.Empty<Point2D<double>>());
                        }

                        return new Position2D<double>(dict[x].OrderBy(pwa => pwa.zPointIndex).Select(pwa => pwa.Point as Point2D<double>));
                    })
            );
        }

        /// <summary>
        /// Example: "ABS450" matches the case-sensitive ABS prefix. "lum" is upper-cased to LUM and
        /// gives Luminescence. An unknown value such as "XYZ" throws NotImplementedException, which
        /// aborts the metadata enumeration.
        /// </summary>
        private static string ExpandTechnologyAbbreviation(string abbreviation)
        {
            if (abbreviation.StartsWith("ABS"))
            {
                return "Absorbance";
            }

            switch (abbreviation.ToUpper())
            {
                case "FI":
                    return "Fluorescence Intensity";

                case "LUM":
                    return "Luminescence";

                case "ALPHA":
                    return "Alpha";

                case "TRF":
                    return "Time-Resolved Fluorescence";

                case "ABS":
                    return "Absorbance";
                case "LF":
                    return "Label-Free";
                case "IMG":
                    return "Imaging";
            }

            throw new NotImplementedException($"{abbreviation} abbreviation not recognised.");
        }

        /// <summary>
        /// Lazily yields the fixed protocol entries, then either one bar code or one per plate. The
        /// guid, name and owner attributes must exist, since their Value is read directly. Example:
        /// wellsX 24 and wellsY 16 give "24x16". Technologies FI and LUM with endpoint and kinetic
        /// snippets give "Fluorescence Intensity, Luminescence (MatrixAssay, KineticMatrixAssay)".
        /// </summary>
        private IEnumerable<MetaData> ReadMetaData(string filePath, XmlDocument xmlDoc, SupportedMeasurementsEx measurements)
        {
            var protocol = xmlDoc.SelectSingleNode("/export/protocol");
            if (protocol == null)
            {
                throw new ArgumentNullException("protocolNode");
            }

            var guid = protocol.Attributes?["guid"].Value;
            var name = protocol.Attributes?["name"].Value;
            var user = protocol.Attributes?["owner"].Value;
            var dimensions = $"{protocol.SelectSingleNode("plateMap/@wellsX")?.Value}x{protocol.SelectSingleNode("plateMap/@wellsY")?.Value}";
            var plateType = protocol.SelectSingleNode("plateType/@name")?.Value;

            var technologies = xmlDoc
                .SelectNodes("/export/protocol/screen/measurementData/operationData/@technologyAbreviation")
                ?.Cast<XmlNode>().Select(x => x.Value).Distinct().Select(ExpandTechnologyAbbreviation) ??
                               Enumerable.Empty<string>();
            var technologiesString = string.Join(", ", technologies);
            var matrixTypes = string.Join(", ", measurements.AllSnippets.Select(m => m.ReadingParameters.Type).Distinct());
            var technologyDescription = $"{technologiesString} ({matrixTypes})";
            var nameWithoutExtention = Path.GetFileNameWithoutExtension(filePath);
            yield return new MetaData("Measurement Data File:", "FileName", filePath);
            yield return new MetaData("Main File Name:", "MainFileName", nameWithoutExtention);
            yield return new MetaData("Protocol Name:", "ProtocolName", name);
            yield return new MetaData("Protocol Signature:", "ProtocolSignature", guid);
            yield return new MetaData("Protocol Owner:", "ProtocolOwner", user);
            yield return new MetaData("Plate Type:", "PlateTypeName", plateType);
            yield return new MetaData("Plate Dimensions:", "PlateDimensions", dimensions);
            yield return new MetaData("Technologies:", "Technologies", technologyDescription);

            if (measurements.NumPlates == 1)
            {
                // With one plate, the bar code is the first plateBC in the document, with trailing
                // whitespace removed.
                var barcode = xmlDoc.SelectSingleNode("/export/protocol/screen/measurementData/operationData/*[1]/@plateBC")?.Value.TrimEnd();
                yield return new MetaData("Barcode:", "PlateBarcode", barcode);
            }
            else
            {
                // With several plates, the first child of every operationData across all screens
                // supplies a bar code, and the distinct trimmed values must number exactly
                // NumPlates. Example: 3 screens with two operations each and codes A, A, B, B, C,
                // C give A, B and C, labelled Plate 1 to Plate 3. Two screens sharing a code make
                // the count differ, which throws.
                var barCodesDistinct = xmlDoc
                    .SelectNodes("/export/protocol/screen/measurementData/operationData/*[1]/@plateBC")
                    .OfType<XmlNode>()
                    .Select(
                        node =>
                        {
                            if (node == null)
                            {
                                return null;
                            }

                            return node.Value.TrimEnd();
                        })
                    .Distinct()
                    .ToList();
                if (measurements.NumPlates != barCodesDistinct.Count)
                {
                    throw new InvalidProgramException("Unexpected number of plates/barcodes");
                }

                var plateIndex = 1;
                foreach (var pb in barCodesDistinct)
                {
                    yield return new MetaData(
                        $"Plate {plateIndex} Barcode:",
                        $"Plate{plateIndex}Barcode",
                        pb);
                    plateIndex++;
                }
            }
        }

        /// <summary>
        /// Only kinetic reads using IterationLookupList get a list. It holds the distinct iteration
        /// triples in first-appearance order, with distinctness following IterationResult's
        /// equality. ReadDataPoint uses each entry's position as the point index. Example: pairs
        /// (1,1), (1,2), (2,1) and (2,2) map to indexes 0 to 3.
        /// </summary>
        private List<IterationResult> BuildIterationResultList(IEnumerable<ImportedResult> matrix, ReadingParameters parameters)
        {
            if (parameters.Type != assayMatrixType.KineticMatrixAssay)
            {
                return null;
            }

            if (parameters.KineticHandling != KineticHandling.IterationLookupList)
            {
                return null;
            }

            return matrix.Select(
                    result =>
                        new IterationResult(
                            result.PlateIteration,
                            result.Iteration,
                            result.PlateIterationStart))
                .Distinct().ToList();
        }

        /// <summary>
        /// Converts the 1-based plate number and position to 0-based indexes and picks the point
        /// index by reading type. Endpoint reads use 0, kinetic reads use the kinetic rule, and
        /// spectral reads use the wavelength row.
        /// </summary>
        private ValueWithAddress<PointBase> ReadDataPoint(
            ImportedResult result,
            int zMatrix,
            ReadingParameters readingParameters,
            List<IterationResult> iterationResultList)
        {
            var point = result.Position - 1;
            var plate = result.PlateNum - 1;
            var value = result.Result;

            if (readingParameters.Type == assayMatrixType.MatrixAssay)
            {
                return new ValueWithAddress<PointBase>(plate, zMatrix, point, 0, new Point1D<double>(value, false));
            }

            if (readingParameters.Type == assayMatrixType.KineticMatrixAssay)
            {
                int iteration;
                switch (readingParameters.KineticHandling)
                {
                    case KineticHandling.Undefined:
                        throw new InvalidProgramException();

                    case KineticHandling.IterationsAsCycle:
                        iteration = result.Iteration - 1;
                        break;

                    case KineticHandling.PlateIterationAsCycle:
                        iteration = result.PlateIteration - 1;
                        break;

                    // The index is that of the first entry with the same iteration and
                    // plateIteration; PlateIterationStart plays no part in the match.
                    case KineticHandling.IterationLookupList:
                        if (iterationResultList == null)
                        {
                            throw new InvalidProgramException();
                        }

                        var index = iterationResultList.FindIndex(
                            x =>
                                x.Iteration == result.Iteration && x.PlateIteration == result.PlateIteration);
                        if (index == -1)
                        {
                            throw new InvalidProgramException();
                        }

                        iteration = index;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The x value is Time divided by 1000, so 2500 becomes 2.5.
                var xTime = result.Time/1000d;
                return new ValueWithAddress<PointBase>(
                    plate, zMatrix, point, iteration, new Point2D<double>(xTime, value, false));
            }

            if (readingParameters.Type == assayMatrixType.SpectralAssay)
            {
                // For spectral results, ImportData stores the wavelength in Time and the 1-based
                // step number in Iteration. Example: wavelength 430 in a scan starting at 400 with
                // step 10 has iteration 4, which gives row 3 and x 430.
                var xSpectral = result.Time;
                var rowIndex = result.Iteration - 1;
                return new ValueWithAddress<PointBase>(
                    plate, zMatrix, point, rowIndex, new Point2D<double>(xSpectral, value, false));
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Setting the resolver to null stops the loader from fetching external DTDs or entities
        /// that the file refers to.
        /// </summary>
        private XmlDocument LoadFileToImport(string toImportFilePath)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(toImportFilePath);
            return xmlDoc;
        }

        /// <summary>
        /// Treats each screen as one plate numbered from 1. Each operation's matrices follow those
        /// of the previous operation in the same plate, so matrix numbers restart at each screen
        /// and line up across plates when screens share the same operations. Also returns one bar
        /// code per screen, in screen order, which is null when no snippet supplied one.
        /// </summary>
        private IEnumerable<MatrixResults> ImportDataStandardAndImaging(XmlDocument xmlDoc, out string[] containerIds)
        {
            var screens = xmlDoc.SelectNodes("/export/protocol/screen")?.OfType<XmlNode>().ToList();
            if (screens == null)
            {
                throw new ArgumentNullException(nameof(screens));
            }

            var matrixResults = new List<ResultsForMatrixOfPlate>();
            var uPlateIndexBase = 1;
            var barCodes = new List<string>();
            foreach (var screen in screens)
            {
                var operationDatas = screen.SelectNodes("measurementData/operationData")?.OfType<XmlNode>().ToList();
                if (operationDatas == null)
                {
                    throw new ArgumentNullException(nameof(operationDatas));
                }

                string barCode = null;
                var zTargetMatrix = 0;
                foreach (var operation in operationDatas)
                {
                    // These copies are taken per operation, so the local function sees this
                    // operation's plate and starting matrix rather than values changed later.
                    var uPlateIndexLocal = uPlateIndexBase;
                    // each operation starts after the matrices of the previous operations in the same plate
                    var zMatrixIndexLocal = zTargetMatrix;
                    void processImportResults(XmlNodeList dataPoints, OperationData operationData)
                    {
                        // ToList forces the lazy conversion while the callback runs. The results
                        // and the advance of zTargetMatrix are therefore in place before the next
                        // operation starts.
                        var sourcedMatrixResults = ImportResultsToMatrixResults(
                            uPlateIndexLocal,
                            zMatrixIndexLocal,
                            dataPoints,
                            operationData).ToList();
                        matrixResults.AddRange(sourcedMatrixResults);
                        zTargetMatrix += sourcedMatrixResults.Count;
                    }

                    var opSnippets = this.ExtractMeasurementsForOperation(xmlDoc, operation, processImportResults);
                    // The first operation whose snippets offer a non-empty bar code fixes the
                    // screen's bar code; an operation with no snippets offers null.
                    if (string.IsNullOrEmpty(barCode))
                    {
                        barCode = opSnippets.Select(s => s.BarCode).FirstOrDefault();
                    }
                }

                barCodes.Add(barCode);
                uPlateIndexBase++;
            }

            containerIds = barCodes.ToArray();
            return this.MergeMatrixResults(matrixResults);
        }

        /// <summary>
        /// Only an exact IMG technology abbreviation selects the imaging path, and the attribute
        /// must exist.
        /// </summary>
        private static bool IsOperationDataNodeImaging(XmlNode operationDataNode)
        {
            return operationDataNode.Attributes?["technologyAbreviation"].Value == "IMG";
        }

        /// <summary>
        /// Lazily yields one ResultsForMatrixOfPlate per snippet. Each is built from the data
        /// points the OperationData filter assigns to that snippet, read from the primary or the
        /// reference value as it decides. Example: base 2 with three snippets reads with matrix
        /// indexes 2, 3 and 4 but stores matrix numbers 3, 4 and 5, since UMatrixIndex is 1-based.
        /// </summary>
        private IEnumerable<ResultsForMatrixOfPlate> ImportResultsToMatrixResults(int plateNum, int zMatrixIndexBase, XmlNodeList dataPointsNodes, OperationData operationData)
        {
            var zMatrixIndex = zMatrixIndexBase;
            var snippetsData = operationData.Snippets.Select(
                (sn, i) => new
                {
                    Snippet = sn,
                    Index = i,
                    NodeFilter = operationData.GetOperationTypeNodeFilter(sn, i),
                    IsPrimary = operationData.GetOperationTypeNodeIsPrimary(i)
                });
            foreach (var snippetData in snippetsData)
            {
                var dataToProcess = dataPointsNodes.OfType<XmlNode>().Where(n => snippetData.NodeFilter(n));
                var data = this.ImportResults(dataToProcess, plateNum, zMatrixIndex, snippetData.Snippet.ReadingParameters, snippetData.IsPrimary);
                var matrixData = new ResultsForMatrixOfPlate(data.ToArray(), plateNum, zMatrixIndex + 1, snippetData.Snippet);
                yield return matrixData;
                zMatrixIndex++;
            }
        }

        /// <summary>
        /// Yields matrices 1 up to the highest number seen. Each uses the snippet from the first
        /// plate that has it, together with the results of all plates concatenated in plate order.
        /// An empty list makes Max throw InvalidOperationException, and a number that no plate has
        /// makes First throw.
        /// </summary>
        private IEnumerable<MatrixResults> MergeMatrixResults(List<ResultsForMatrixOfPlate> matrixResults)
        {
            var maxMatrix = matrixResults.Select(x => x.UMatrixIndex).Max();
            for (var uMatrixIndex = 1; uMatrixIndex <= maxMatrix; uMatrixIndex++)
            {
                yield return new MatrixResults(matrixResults.First(m => m.UMatrixIndex == uMatrixIndex).Snippet, this.MergePlatesDataForMatrix(uMatrixIndex, matrixResults));
            }
        }

        /// <summary>
        /// Lazily concatenates the results of the given matrix number in list order, which is
        /// screen order.
        /// </summary>
        private IEnumerable<IterationResult> MergePlatesDataForMatrix(int matrix, List<ResultsForMatrixOfPlate> matrixResults)
        {
            foreach (var matrixResult in matrixResults)
            {
                if (matrixResult.UMatrixIndex != matrix)
                {
                    continue;
                }

                foreach (var iterationResult in matrixResult.Results)
                {
                    yield return iterationResult;
                }
            }
        }

        /// <summary>
        /// Data points are the children whose local name begins with dp.
        /// </summary>
        private static XmlNodeList GetDataPointsNodesStandard(XmlNode operationDataNode)
        {
            var dataPoints = operationDataNode.SelectNodes("*[starts-with(local-name(),'dp')]");
            if (dataPoints == null)
            {
                throw new InvalidDataException("There are no dataPoint nodes under /export/protocol/screen/measurementData/operationData");
            }

            return dataPoints;
        }

        /// <summary>
        /// Finds the calculation applied to this operation in the screen's evaluationResult, then
        /// the dp children of the result set whose source is that calculation. Returns null when no
        /// calculation names the operation. Throws when the calculation has no name or its result
        /// set has no results element. hasMultipleCalculations is true when the evaluationResult
        /// lists more than one calculation, whichever operations they belong to.
        /// </summary>
        private static XmlNodeList GetDataPointNodesForImaging(XmlNode operationDataNode, out string calculationName, out bool hasMultipleCalculations)
        {
            calculationName = "";
            hasMultipleCalculations = false;
            var operationName = operationDataNode.Attributes["operationName"].Value;
            var evaluationResult = operationDataNode.ParentNode.ParentNode.SelectSingleNode("evaluationResult");
            if (evaluationResult == null)
            {
                throw new InvalidDataException("Missing evaluationResult node for imaging data");
            }

            var calculationNode = evaluationResult.SelectSingleNode(
                $"appliedSequence/evaluationSequence/calculations/calculation[@operationName=\"{operationName}\"]");

            if (calculationNode == null)
            {
                // No results for operation
                return null;
            }

            calculationName = calculationNode.Attributes?["name"].Value;
            if (string.IsNullOrEmpty(calculationName))
            {
                throw new InvalidDataException($"CalculationName is empty for {operationName} operation.");
            }

            var resultNode = evaluationResult.SelectSingleNode(
                $"results/resultSet[@source=\"{calculationName}\"]/resultContainer/results");

            var dataPoints = resultNode?.SelectNodes("*[starts-with(local-name(),'dp')]");
            if (dataPoints == null)
            {
                throw new InvalidDataException("There are no dataPoint nodes under /export/protocol/screen/evaluationResult/results/resultSet");
            }

            var allCalculations = evaluationResult.SelectNodes("appliedSequence/evaluationSequence/calculations/calculation");
            // With a null list the lifted comparison is false, so the flag stays false.
            hasMultipleCalculations = allCalculations?.Count > 1 == true;
            return dataPoints;
        }

        /// <summary>
        /// Lazy: each node is converted only when the sequence is enumerated, which
        /// ImportResultsToMatrixResults does with ToArray.
        /// </summary>
        private IEnumerable<IterationResult> ImportResults(
            IEnumerable<XmlNode> dataPointsNodes,
            int uPlateIndex,
            int zMatrixIndex,
            ReadingParameters parameters,
            bool isPrimary)
        {
            foreach (var dataPointNode in dataPointsNodes)
            {
                yield return this.ImportData(
                    dataPointNode,
                    uPlateIndex,
                    zMatrixIndex,
                    parameters,
                    isPrimary);
            }
        }

        /// <summary>
        /// Maps one dp node to a result. The well id becomes a position using the plate size read
        /// from the owner document, and the reading is parsed as a number. For endpoint and kinetic
        /// string data the reading is also kept as text. The reading type then selects an endpoint,
        /// kinetic or spectral result.
        /// </summary>
        private IterationResult ImportData(XmlNode dataPointNode, int uPlateIndex, int zMatrixIndex, ReadingParameters parameters, bool isPrimary)
        {
            var wellId = dataPointNode.Attributes?["wellId"].Value;
            var owner = dataPointNode.OwnerDocument;
            var plateWidth = GetPlateWidth(owner);
            var plateHeight = GetPlateHeight(owner);

            var position = WellIdHelpers.ConvertWellIdToPos(wellId, plateWidth, plateHeight);
            var reading = ImportReading(dataPointNode, isPrimary);
            var isFieldData = dataPointNode.Attributes?["type"]?.Value == "string";
            if (parameters.Type == assayMatrixType.MatrixAssay)
            {
                if (isFieldData)
                {
                    var stringResult = ImportReadingString(dataPointNode, isPrimary);
                    return new ImportedFieldResult(uPlateIndex, position, stringResult);
                }

                return new ImportedResult(uPlateIndex, position, reading);
            } // if

            if (parameters.Type == assayMatrixType.KineticMatrixAssay)
            {
                // A missing plateIterationStart attribute becomes an empty string rather than
                // null.
                var plateIterationStartAttribute = dataPointNode.Attributes?["plateIterationStart"];
                var plateIterationStart = plateIterationStartAttribute == null
                    ? ""
                    : plateIterationStartAttribute.Value;

                var plateIteration = dataPointNode.AttributeValueAsIntOrDefault(
                    "plateIteration",
                    0);
                var iteration = dataPointNode.AttributeValueAsIntOrDefault(
                    "iteration",
                    0);
                var time = dataPointNode.AttributeValueAsDouble("time");
                if (isFieldData)
                {
                    var stringResult = ImportReadingString(dataPointNode, isPrimary);
                    return new ImportedFieldResult(
                        uPlateIndex,
                        position,
                        stringResult,
                        plateIteration,
                        iteration,
                        time,
                        plateIterationStart);
                }

                return new ImportedResult(
                    uPlateIndex,
                    position,
                    reading,
                    plateIteration,
                    iteration,
                    time,
                    plateIterationStart);
            }

            if (parameters.Type == assayMatrixType.SpectralAssay)
            {
                var wavelength = GetWavelengthFromDataPointNode(dataPointNode);

                // SpectralData is indexed by the matrix index within the plate, so the n-th
                // spectral matrix uses the n-th wavelengthscan element.
                var info = parameters.SpectralData[zMatrixIndex];
                if (info.Step <= 0)
                {
                    throw new InvalidDataException("Wavelength step must be >= 1");
                }

                // Maps a wavelength to its 1-based step number. Example: with start 400 and step
                // 10, wavelength 400 gives 1 and wavelength 430 gives 4.
                var unitLessIteration = (wavelength - info.Start) / info.Step + 1;

                var unitLessXValue = wavelength;
                return new ImportedResult(
                    uPlateIndex,
                    position,
                    reading,
                    unitLessIteration,
                    unitLessIteration,
                    unitLessXValue,
                    null);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes the first attribute whose name ends in wavelength. If there is none, First throws
        /// InvalidOperationException, and a non-integer value throws FormatException.
        /// </summary>
        private static int GetWavelengthFromDataPointNode(XmlNode dataPointNode)
        {
            var wavelengthAttribute = dataPointNode.Attributes
                ?.Cast<XmlNode>()
                .First(x => x.Name.EndsWith("wavelength"));
            var wavelength = int.Parse(wavelengthAttribute?.InnerText ?? "");
            return wavelength;
        }

        /// <summary>
        /// Parses with NumberStyles.Any and the invariant culture, so "1,234.5" becomes 1234.5.
        /// Text that does not parse, such as an empty string, yields NaN, and ImportCore later
        /// drops that point.
        /// </summary>
        private static double ImportReading(XmlNode dataPointNode, bool isPrimary)
        {
            var reading = ImportReadingString(dataPointNode, isPrimary);
            try
            {
                double result;
                return double.TryParse(reading, NumberStyles.Any, CultureInfo.InvariantCulture, out result)
                    ? result
                    : double.NaN;
            }
            catch (Exception ex)
            {
                Logger.Write.Warn($"The reading value: '{reading}' cannot be parsed as a number.", ex);
                return double.NaN;
            }
        }

        /// <summary>
        /// Primary reads take the child marked isPrimaryResult='true', and other reads take the
        /// reference child; either one missing throws InvalidDataException.
        /// </summary>
        private static string ImportReadingString(XmlNode dataPointNode, bool isPrimary)
        {
            string raw;
            if (isPrimary)
            {
                var node = dataPointNode.SelectSingleNode("*[@isPrimaryResult='true']");
                if (node == null)
                {
                    throw new InvalidDataException(
                        "There is a not a primary result node under under /export/protocol/screen/measurementData/operationData/dpXXX");
                }

                raw = node.InnerText;
            }
            else
            {
                var node = dataPointNode.SelectSingleNode("reference");
                if (node == null)
                {
                    throw new InvalidDataException(
                        "There is a not a reference result node under under /export/protocol/screen/measurementData/operationData/dpXXX");
                }

                raw = node.InnerText;
            }

            return raw;
        }

        private enum OperationDataType
        {
            Standard,
            Imaging,
            StandardAndImaging
        }
    }
}
