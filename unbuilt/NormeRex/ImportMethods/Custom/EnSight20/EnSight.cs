/*
 * Turns an XML plate-reader export into per-plate data containers, matrix descriptions and
 * metadata. CheckCompatibility drives IsCompatible, which loads and caches the XmlDocument, sorts
 * the primary results into standard, imaging or both, and builds a SupportedMeasurementsEx with
 * matrices, plate size and plate count. That pass also stores kinetic handling, wavelength-scan,
 * label-free and barcode details in fields. Import then reuses the cached document and those
 * fields: it maps screen guids to plate numbers, reads each data point into per-matrix result
 * sequences, and groups the converted points into one container per plate. ImportCore runs
 * IsCompatible itself when _importInfo has not been set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods;

using assayMatrixType = NormeRex.Data.Xml.assayMatrixType;

namespace NormeRex.ImportMethods.Custom.EnSight20
{
    /// <summary>
    /// The compatibility pass writes its findings to instance fields and the import pass reads
    /// them, so both passes must run on the same instance for the same file.
    /// </summary>
    public class EnSight : IImportMethodCustom
    {
        #region CheckCompatibility

        /// <summary>
        /// Returns false when the file cannot be classified. With no measurements in the context,
        /// any classified file is accepted. Otherwise the file's measurements must equal the
        /// context's or differ only by missing field data; any other difference throws, and the
        /// exception carries the file's measurements and Name.
        /// </summary>
        public bool CheckCompatibility(string path, ImportContext context)
        {
            if (!IsCompatible(path, out var info))
                return false;

            // A null context, or one without measurements, has nothing to compare against.
            if (context?.Measurements == null)
                return true;

            var importMeasurements = info.ToSupportedMeasurements();
            var comparisonResult = context.Measurements.Compare(importMeasurements);
            if (comparisonResult.AreEqual)
                return true;

            // A file that lacks only field data is still accepted.
            if (comparisonResult.IsMissingFieldData)
                return true;

            throw new MeasurementsIncompatibleException(comparisonResult.ErrorMessage, importMeasurements, Name);
        }

        /// <summary>
        /// LoadFileToImport sits outside the try, so a failure to load the XML propagates to the
        /// caller. Every exception raised inside the try is traced and turned into false.
        /// _operationData is assigned before dispatch and keeps its value even when the check later
        /// fails.
        /// </summary>
        private bool IsCompatible(string toImportFilePath, out SupportedMeasurementsEx measurements)
        {
            measurements = null;

            LoadFileToImport(toImportFilePath, out XmlDocument xmlDoc);

            try
            {
                if (!IsVersionCompatible(xmlDoc))
                    return false;

                // A missing wellsX or wellsY attribute reaches int.Parse as "" and throws
                // FormatException, which the catch below turns into false.
                int plateWidth  = int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsX")?.Value ?? "");
                int plateHeight = int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsY")?.Value ?? "");

                var evaluationResults = GetEvaluationResultNode(xmlDoc);
                _operationData = DeterimineOperationsDataType(xmlDoc);

                bool importableMeasurements = false;
                switch (_operationData)
                {
                    case OperationDataType.Imaging:
                        importableMeasurements = IsCompatibleImaging(evaluationResults, plateWidth, plateHeight, out measurements);
                        break;
                    case OperationDataType.Standard:
                        importableMeasurements = IsCompatibleStandard(xmlDoc, plateWidth, plateHeight, out measurements);
                        break;
                    case OperationDataType.StandardAndImaging:
                        importableMeasurements = IsCompatibleImagingAndStandardCombined(xmlDoc, evaluationResults, plateWidth, plateHeight, out measurements);
                        break;
                    default:
                        throw new NotImplementedException();
                }

                // _importInfo is replaced only on success, so a failed check leaves any value from
                // an earlier call in place.
                if (importableMeasurements)
                    _importInfo = measurements;

                return importableMeasurements;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
                // Reset because a branch may already have assigned measurements before it threw.
                measurements = null;
                return false;
            }
        }


        /// <summary>
        /// A missing or unparsable version attribute is accepted. Otherwise a major version of 3 or
        /// higher is rejected: "2.4" returns true, "3.0" returns false.
        /// </summary>
        private bool IsVersionCompatible(XmlDocument xmlDoc)
        {
            string versionString = xmlDoc.DocumentElement?.Attributes["version"]?.Value;

            if (versionString == null || !Version.TryParse(versionString, out var version))
                return true;

            if (version.Major >= 3)
                return false;

            return true;
        }


        /// <summary>
        /// Returns the evaluationResult elements of every screen, in document order.
        /// </summary>
        private static XmlNodeList GetEvaluationResultNode(XmlDocument xmlDoc)
        {
            var evaluationResults = xmlDoc.SelectNodes("/export/protocol/screen/evaluationResult");
            return evaluationResults;
        }


        /// <summary>
        /// Gathers the data point children of every operationData in all screens, leaving out those
        /// whose primary result is a file element. It takes the maximum plateIteration and
        /// iteration among them. A wavelength scan takes precedence and gives DoseResponse. Maxima
        /// of 1 and 1 give Endpoint. Anything else gives Kinetic and sets _kineticHandling. Each
        /// call also rewrites _isWavelengthScan and _numWavelengthScanMatrices.
        /// </summary>
        private assayMatrixType DetermineReadingTypeForStandard(XmlDocument xmlDoc, out bool kineticTimeIsCycle)
        {
            // A child with no primary result has a null name, which is not "file", so it stays in
            // the list. An empty list later makes Max throw InvalidOperationException.
            var dataNodes = xmlDoc.SelectNodes("/export/protocol/screen/measurementData")
                .SelectNodesFromNodeList("operationData/*")
                .Where(node => node.SelectSingleNode("*[@isPrimaryResult='true']")?.Name != "file")
                .ToList();

            int maxPlateIteration = MaxPlateIteration(dataNodes);
            int maxIteration      = MaxIteration(dataNodes);

            assayMatrixType readingType = assayMatrixType.Endpoint;
            kineticTimeIsCycle = false;

            _isWavelengthScan = DetermineIsWavelengthScan(xmlDoc, out _numWavelengthScanMatrices);

            if (_isWavelengthScan)
            {
                readingType = assayMatrixType.DoseResponse;
            }
            else if (maxPlateIteration == 1 && maxIteration == 1)
            {
                readingType = assayMatrixType.Endpoint;
            }
            else
            {
                readingType = assayMatrixType.Kinetic;
                // StoreKineticMetaData returns false in every branch, so kineticTimeIsCycle
                // remains false.
                kineticTimeIsCycle = StoreKineticMetaData(maxPlateIteration, maxIteration);
            }

            return readingType;
        }

        /// <summary>
        /// Chooses how a kinetic point index is derived. Maxima of plateIteration 1 and iteration 5
        /// give IterationsAsCycle (point = iteration - 1). Maxima of 4 and 4 give the same. Maxima
        /// of 3 and 10 give IterationLookupList, where each distinct iteration pair gets its index
        /// from its position in BuildIterationResultList's list.
        /// </summary>
        private bool StoreKineticMetaData(int maxPlateIteration, int maxIteration)
        {
            if (maxPlateIteration == 1)
            {
                // The caller takes the endpoint branch when both maxima are 1, so this is reached
                // only when maxIteration is 0 or below.
                if (maxIteration < 2)
                    throw new NotImplementedException("All results have a plateIteration of 1 but there are less than 2 iteration values");

                _kineticHandling = KineticHandling.IterationsAsCycle;
            }
            else
            {
                if (maxPlateIteration == maxIteration)
                    _kineticHandling = KineticHandling.IterationsAsCycle;
                else
                    _kineticHandling = KineticHandling.IterationLookupList;
            }

            return false;
        }

        /// <summary>
        /// Each wavelengthscan element found under any operation counts as one scan matrix. No
        /// match gives false and a count of 0.
        /// </summary>
        private bool DetermineIsWavelengthScan(XmlDocument xmlDoc, out int numWavelengthScanMatrices)
        {
            var nodeList = xmlDoc.SelectNodes(XpathWavelengthscan);

            if (null == nodeList || 0 == nodeList.Count)
            {
                numWavelengthScanMatrices = 0;
                return false;
            }
            else
            {
                numWavelengthScanMatrices = nodeList.Count;
                return true;
            }
        }

        /// <summary>
        /// Builds _wavelengthInfo with one entry per wavelengthscan element, in document order.
        /// ImportData indexes it by target matrix, so the list must line up with the matrix order.
        /// The count check relies on DetermineIsWavelengthScan having run first, through
        /// DetermineReadingTypeForStandard.
        /// </summary>
        private void SetupWavelengthScanInfo(XmlDocument xmlDoc)
        {
            var wavelengthscanNodes = xmlDoc.SelectNodes(XpathWavelengthscan);

            if (null == wavelengthscanNodes)
                throw new InvalidProgramException("No wavelengthscan node found");

            if (wavelengthscanNodes.Count != _numWavelengthScanMatrices)
                throw new InvalidProgramException("wavelengthscanNodes count does not match _numWavelengthScanMatrices");

            _wavelengthInfo = new List<WavelengthInfo>();

            foreach (var wavelengthscanNode in wavelengthscanNodes.Cast<XmlNode>())
            {
                // <start>600</start>
                // <end>800</end>
                // <step>50</step>

                int    end   = int.Parse(wavelengthscanNode.SelectSingleNode("end")?.InnerText ?? "");
                // A missing start, end or step element reaches int.Parse as "" and throws
                // FormatException.
                int    start = int.Parse(wavelengthscanNode.SelectSingleNode("start")?.InnerText ?? "");
                int    step  = int.Parse(wavelengthscanNode.SelectSingleNode("step")?.InnerText ?? "");

                _wavelengthInfo.Add(new WavelengthInfo(start, end, step));
            }
        }

        /// <summary>
        /// Returns false when no results element sits under a first resultContainer. Otherwise it
        /// reads only the first evaluationResult. Each of its resultSet elements must hold exactly
        /// one resultContainer, and the distinct AnalysisParameter values of that container's first
        /// results element become matrix names. matrixNames receives all of them flattened.
        /// _imagingResultSetMatrixNames keeps one list per resultSet, which the import later picks
        /// in imaging-operation order.
        /// </summary>
        private bool GetImagingInfo(XmlNodeList evaluationResults, out List<string> matrixNames)
        {
            if (null == GetAllResultsNodesFirstResultContainer(evaluationResults))
            {
                matrixNames = null;
                return false;
            }

            var analysisParameters = GetAnalysisParametersFirstResultContainerFirstResults(evaluationResults);

            if (null == analysisParameters)
                throw new InvalidProgramException();

            var resultSets = evaluationResults[0].SelectNodes("results/resultSet");

            if (null == resultSets)
                throw new InvalidDataException("resultSet not found");

            matrixNames = new List<string>();
            _imagingResultSetMatrixNames = new List<List<string>>();

            foreach (var resultSetNode in resultSets)
            {
                var resultContainerNodes = ((XmlNode)resultSetNode).SelectNodes("resultContainer");
                if (null == resultContainerNodes)
                    throw new InvalidDataException("resultContainer not found");

                // Called from IsCompatible, this exception becomes a false result. Called from the
                // import path, it propagates.
                if (1 != resultContainerNodes.Count)
                    throw new NotImplementedException("Only 1 resultContainer per resultSet is currently supported");


                var analysisParameterNodes = resultContainerNodes[0].SelectNodes("results[1]/*/@AnalysisParameter");

                // Distinct keeps first-seen order: parameters A, B, A, C give three matrices named
                // A, B and C.
                var analysisParameterTexts = (analysisParameterNodes?.Cast<XmlNode>().Select(n => n.Value).Distinct() ?? Enumerable.Empty<string>()).ToList();
                
                foreach (var analysisParameterText in analysisParameterTexts)
                {
                    matrixNames.Add(analysisParameterText);
                }

                _imagingResultSetMatrixNames.Add(analysisParameterTexts);
            }

            return true;
        }


        /// <summary>
        /// Needs at least one measurementData element. It detects label-free mode, records one
        /// barcode per measurementData, and works out the reading type. It then creates unnamed
        /// matrices, whose Ids and Names are filled in during import. Problems throw; the method
        /// itself always returns true.
        /// </summary>
        private bool IsCompatibleStandard(XmlDocument xmlDoc, int plateWidth, int plateHeight, out SupportedMeasurementsEx importInfo)
        {
            var measurementDataNodes = xmlDoc.SelectNodes("/export/protocol/screen/measurementData");
            if (null == measurementDataNodes || 0 == measurementDataNodes.Count)
                throw new InvalidDataException("No /export/protocol/screen/measurementData node found");

            var opearationDataNodes = measurementDataNodes.SelectNodesFromNodeList("operationData/*").ToList();

            DetermineIsLabelFree(xmlDoc, opearationDataNodes, out _isLabelFreeBioChemicalAssay);

            // The plate count is the number of measurementData elements, since each one yields
            // exactly one barcode.
            _platesBarCodeList = BuildBarCodesFromMeasurementData(measurementDataNodes).ToList();
            int numPlates = _platesBarCodeList.Count;

            bool kineticTimeIsCycle;
            assayMatrixType readingType = DetermineReadingTypeForStandard(xmlDoc, out kineticTimeIsCycle);

            // The count comes from the first data point of each operationData in the first screen,
            // leaving out file results. For example, two such operations give 2 matrices, or 4 in
            // label-free mode.
            int numMatricesToImport = GetNumMatricesToImportFromOperationData(xmlDoc);

            // ImportData indexes _wavelengthInfo by target matrix, so a scan needs exactly one
            // wavelengthscan element per matrix.
            if (_isWavelengthScan && numMatricesToImport != _numWavelengthScanMatrices)
                throw new InvalidDataException("numMatrices does not correspond to numWavelengthScanMatrices");

            // In label-free mode each operation yields a signal matrix and a reference matrix,
            // which doubles the count.
            if (_isLabelFreeBioChemicalAssay)
                numMatricesToImport *= 2;

            // Only Endpoint leaves the X axis unspecified; Kinetic and DoseResponse both declare
            // one. kineticTimeIsCycle is false here, so the axis is Time.
            assayMatrix[] matrices = Enumerable.Range(1, numMatricesToImport)
                .Select(i => new assayMatrix()
                {
                    Type = readingType,
                    XAxisTypeSpecified = readingType != assayMatrixType.Endpoint,
                    XAxisType = kineticTimeIsCycle ? assayMatrixXAxisType.Cycle : assayMatrixXAxisType.Time
                }).ToArray();

            importInfo = new SupportedMeasurementsEx(matrices, plateWidth, plateHeight, numPlates, false, false);

            return true;
        }

        /// <summary>
        /// For each measurementData, collects the plateBC attributes of all its operationData
        /// children and requires exactly one distinct value. Values are compared exactly, so a
        /// trailing space counts as a different barcode. The sequence is lazy, so the exception
        /// surfaces when the caller calls ToList.
        /// </summary>
        static IEnumerable<string> BuildBarCodesFromMeasurementData(XmlNodeList measurementDataNodes)
        {
            foreach (XmlNode evaluationResultNode in measurementDataNodes)
            {
                var plateBarcodes = GetOperationDataResultAllAttributesSingleNode(evaluationResultNode, "plateBC")
                    .Cast<XmlNode>().Select(n => n.Value).Distinct().ToList();

                if (plateBarcodes.Count != 1)
                    throw new InvalidDataException("1 distinct bar code is expected per screen in screen, i.e. Kaleido 2.0 ensures that there is only one plate inside each screen.");

                yield return plateBarcodes.First();
            }
        }

        /// <summary>
        /// Matrix names come from GetImagingInfo, and there is one barcode per evaluationResult.
        /// When several evaluationResult elements exist, each must have the same maximum
        /// plateIteration. Each analysis parameter becomes a matrix whose Id and Name are that
        /// parameter.
        /// </summary>
        private bool IsCompatibleImaging(XmlNodeList evaluationResults, int plateWidth, int plateHeight, out SupportedMeasurementsEx importInfo)
        {
            List<string> matrixNames;
            if (!GetImagingInfo(evaluationResults, out matrixNames))
            {
                importInfo = null;
                return false;
            }

            _platesBarCodeList = BuildBarCodesFromEvaluationResult(evaluationResults).ToList();
            int numPlates = _platesBarCodeList.Count;

            var evaluationResultsList = evaluationResults[0].OwnerDocument?.SelectNodes("/export/protocol/screen/evaluationResult");
            if (evaluationResultsList != null && evaluationResultsList.Count > 1)
            {
                // Counts the distinct per-evaluationResult maxima. Maxima of 5, 5 and 5 give 1 and
                // pass; maxima of 5 and 4 give 2 and throw.
                var plateIterationMax = evaluationResultsList.Cast<XmlNode>()
                    .Select(x => GetMaxResultsAttributeSingleNode(x, "plateIteration"))
                    .Distinct().Count();

                if (plateIterationMax > 1)
                    throw new InvalidDataException("There are multiple /export/protocol/screen/evaluationResult nodes each with different max plateIteration");
            }

            assayMatrixType readingType = DetermineReadingTypeForImaging(evaluationResults);

            // Only kinetic imaging matrices declare an X axis, which is always Time.
            assayMatrix[] matrices = matrixNames
                .Select(mn => new assayMatrix{Id=mn, Name=mn, Type=readingType, XAxisTypeSpecified=(readingType==assayMatrixType.Kinetic), XAxisType=assayMatrixXAxisType.Time})
                .ToArray();

            importInfo = new SupportedMeasurementsEx(matrices, plateWidth, plateHeight, numPlates, false, false);

            return true;
        }

        /// <summary>
        /// Same single-barcode rule as the standard path, applied to the results inside each
        /// evaluationResult.
        /// </summary>
        private static IEnumerable<string> BuildBarCodesFromEvaluationResult(XmlNodeList evaluationResults)
        {
            foreach (XmlNode evaluationResultNode in evaluationResults)
            {
                var plateBarcodes = GetEvaluationResultAllAttributesSingleNode(evaluationResultNode, "plateBC")
                    .Cast<XmlNode>().Select(n => n.Value).Distinct().ToList();

                if (plateBarcodes.Count != 1)
                    throw new InvalidDataException("1 distinct bar code is expected per evaluationResult in screen, i.e. Kaleido 2.0 ensures that there is only one plate inside each screen.");

                yield return plateBarcodes.First();
            }
        }

        /// <summary>
        /// Selects the named attribute on every child of every operationData under one
        /// measurementData.
        /// </summary>
        private static XmlNodeList GetOperationDataResultAllAttributesSingleNode(XmlNode measurementData, string attributeName)
        {
            var operationDataNodes = measurementData.SelectNodes($"operationData/*/@{attributeName}");
            if (operationDataNodes == null)
                throw new InvalidProgramException($"Attribute {attributeName} not found in results");

            return operationDataNodes;
        }

        private static IEnumerable<XmlNode> GetAllResultsNodesFirstResultContainer(XmlNodeList evaluationResult)
        {
            var allResults = evaluationResult.SelectNodesFromNodeList("results/resultSet/resultContainer[1]/results");
            return allResults;
        }

        /// <summary>
        /// Takes the largest plateIteration over all imaging result values. A maximum of 0 or 1
        /// gives Endpoint. A larger value gives Kinetic and sets _kineticHandling so that
        /// plateIteration becomes the point index. Having no such attributes makes Max throw
        /// InvalidOperationException.
        /// </summary>
        private assayMatrixType DetermineReadingTypeForImaging(XmlNodeList evaluationResult)
        {
            int plateIterationMax = GetMaxResultsAttribute(evaluationResult, "plateIteration");
            int iterationMax = GetMaxResultsAttribute(evaluationResult, "iteration");

            if (plateIterationMax == 1 || plateIterationMax == 0)
                return assayMatrixType.Endpoint;

            _kineticHandling = KineticHandling.PlateIterationAsCycle;
            return assayMatrixType.Kinetic;
        }

        /// <summary>
        /// Every matching attribute is parsed with int.Parse, so a non-numeric value throws
        /// FormatException, and no matches makes Max throw InvalidOperationException.
        /// </summary>
        private static int GetMaxResultsAttribute(XmlNodeList evaluationResult, string attributeName)
        {
            var values = GetEvaluationResultAllAttributes(evaluationResult, attributeName)
                .Select(n => int.Parse(n.Value)).ToList();

            return values.Max();
        }

        /// <summary>
        /// Same as GetMaxResultsAttribute, but for a single evaluationResult.
        /// </summary>
        private static int GetMaxResultsAttributeSingleNode(XmlNode evaluationResult, string attributeName)
        {
            var values = GetEvaluationResultAllAttributesSingleNode(evaluationResult, attributeName)
                .Cast<XmlNode>().Select(n => int.Parse(n.Value));

            return values.Max();
        }

        private static XmlNodeList GetEvaluationResultAllAttributesSingleNode(XmlNode evaluationResult, string attributeName)
        {
            var attributes = evaluationResult.SelectNodes($"results/resultSet/resultContainer/results/*/@{attributeName}");
            if (attributes == null)
                throw new InvalidProgramException($"Attribute {attributeName} not found in results");

            return attributes;
        }

        private static IEnumerable<XmlNode> GetEvaluationResultAllAttributes(XmlNodeList evaluationResult, string attributeName)
        {
            var attributes = evaluationResult.SelectNodesFromNodeList($"results/resultSet/resultContainer/results/*/@{attributeName}");
            if (attributes == null)
                throw new InvalidProgramException($"Attribute {attributeName} not found in results");

            return attributes;
        }

        /// <summary>
        /// Return values from both checks are ignored. If the imaging check fails,
        /// imagingMeasurements stays null and the comparison below throws, which IsCompatible turns
        /// into false. The standard check runs second, so _platesBarCodeList ends up holding the
        /// measurementData barcodes. The first matrix types and the plate counts must agree. The
        /// combined list puts imaging matrices first, then standard ones, then the field matrices
        /// of each.
        /// </summary>
        private bool IsCompatibleImagingAndStandardCombined(XmlDocument xmlDoc, XmlNodeList evaluationResult, int plateWidth, int plateHeight, 
            out SupportedMeasurementsEx importInfo)
        {
            IsCompatibleImaging(evaluationResult, plateWidth, plateHeight, out var imagingMeasurements);

            IsCompatibleStandard(xmlDoc, plateWidth, plateHeight, out var standardMeasurements);

            if (standardMeasurements.Matrices.First().Type != imagingMeasurements.Matrices.First().Type)
                throw new InvalidDataException("The reading type differs in imaging and standard measurements");

            if (standardMeasurements.NumPlates != imagingMeasurements.NumPlates)
                throw new InvalidDataException($"The number of plates in the imaging data ({imagingMeasurements.NumPlates}) " +
                                               $"is different to the number of plates in the standard operations {standardMeasurements.NumPlates}");

            assayMatrix[] allMatrices = Enumerable.Empty<assayMatrix>()
                .Union(imagingMeasurements.Matrices)
                .Union(standardMeasurements.Matrices)
                .Union(imagingMeasurements.FieldMatrices)
                .Union(standardMeasurements.FieldMatrices)
                .ToArray();

            int numPlates = imagingMeasurements.NumPlates;

            importInfo = new SupportedMeasurementsEx(allMatrices, plateWidth, plateHeight, numPlates, false, false);

            return true;
        }


        #region Import Helpers

        /// <summary>
        /// Counts the non-file primary result names from the first screen. With names signal,
        /// signal, file the result is 2.
        /// </summary>
        private static int GetNumMatricesToImportFromOperationData(XmlDocument xmlDoc)
        {
            var primaryResultNames = GetOperationDataPrimaryResultNames(xmlDoc);

            int numMatrices = primaryResultNames.Count(x => x != "file");

            return numMatrices;
        }

        /// <summary>
        /// A single distinct name of "file" gives Imaging, and any other single name gives
        /// Standard. Several names that include "file" give StandardAndImaging, for example signal
        /// and file. Several names without it, or no names at all, give Standard.
        /// </summary>
        private OperationDataType DeterimineOperationsDataType(XmlDocument xmlDoc)
        {
            var primaryResultNames = GetOperationDataPrimaryResultNames(xmlDoc).ToArray();
            var distinctPrimaryResultNames = primaryResultNames.Distinct().ToArray();

            if (distinctPrimaryResultNames.Count() == 1)
            {
                var primaryResultName = distinctPrimaryResultNames[0];

                if (primaryResultName == "file")
                    return OperationDataType.Imaging;

                return OperationDataType.Standard;
            }

            if (distinctPrimaryResultNames.Contains("file"))
                return OperationDataType.StandardAndImaging;

            return OperationDataType.Standard;
        }

        private enum OperationDataType
        {
            Standard,
            Imaging,
            StandardAndImaging
        }

        /// <summary>
        /// Looks only at the first screen, takes the first child of each operationData there, and
        /// returns the names of its primary-result children, roughly one name per operation.
        /// </summary>
        private static IEnumerable<string> GetOperationDataPrimaryResultNames(XmlDocument xmlDoc)
        {
            var operationDataNodes = xmlDoc.SelectNodes("/export/protocol/screen[1]/measurementData/operationData/*[1]/*[@isPrimaryResult='true']");

            if (operationDataNodes == null)
                throw new InvalidDataException("No operation data elements found");

            return operationDataNodes.Cast<XmlNode>().Select(x => x.Name).ToList();
        }

        /// <summary>
        /// Only the out value is used by the caller. Without a label-free operation the result is
        /// false. Otherwise isbiochemicalAssay is read with bool.Parse, which accepts only true or
        /// false in any letter case. The first data node is then used as a sample: a signal that is
        /// not the primary result gives false, and signal plus reference gives true. Any other
        /// shape throws.
        /// </summary>
        private static bool DetermineIsLabelFree(XmlDocument xmlDoc, IEnumerable<XmlNode> allOpearationDataChildNodes, out bool isBioChemicalAssay)
        {
            isBioChemicalAssay = false;
            if (null == xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations/label-free"))
            {
                return false;
            }

            var isBioChemicalAssayNode = xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations/label-free/isbiochemicalAssay");

            if (isBioChemicalAssayNode != null)
            {
                isBioChemicalAssay = bool.Parse(isBioChemicalAssayNode.InnerText);
            }

            // An empty list makes First throw InvalidOperationException.
            var exampleNode = allOpearationDataChildNodes.First();

            var signalNode = exampleNode.SelectSingleNode("signal");
            if (signalNode != null)
            {
                if (signalNode.Attributes?["isPrimaryResult"]?.Value != "true")
                    return false;
            }

            var referenceNode = exampleNode.SelectSingleNode("reference");

            if (signalNode != null && referenceNode != null)
                return true;

            throw new InvalidDataException("/export/protocol/measurementSequence/operations/label-free element is present, but there are no signal or reference nodes under operation data nodes.");
        }

        private bool IsKineticTimeCycle(string importScriptText)
        {
            var doc = new XmlDocument();
            doc.LoadXml(importScriptText);

            var typeNode = doc.SelectSingleNode("/ImportScript/Params/KineticTimeIsCycle");

            return false;
        }

        private static int MaxPlateIteration(List<XmlNode> allOpearationDataChildNodes)
        {
            return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "plateIteration");
        }

        private static int MaxIteration(List<XmlNode> allOpearationDataChildNodes)
        {
            return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "iteration");
        }

        /// <summary>
        /// Indexes each node's attribute by name. A node without that attribute yields null, which
        /// MaxAttributeString cannot parse.
        /// </summary>
        private static int MaxNumOperationDataChildNodeAttribute(IEnumerable<XmlNode> allOpearationDataChildNodes, string attributeName)
        {
            var allMaxNumAttributes = allOpearationDataChildNodes.Select(x => x.Attributes[attributeName]);
            return MaxAttributeString(allMaxNumAttributes);
        }

        /// <summary>
        /// Each value goes through int.Parse. An empty sequence makes Max throw
        /// InvalidOperationException.
        /// </summary>
        private static int MaxAttributeString(IEnumerable<XmlAttribute> allAttributes)
        {
            return allAttributes.Select(n => int.Parse(n.Value)).Max();
        }

        #endregion

        #endregion

        #region Import

        /// <summary>
        /// ImportCore returns null after logging an InvalidDataException; that null becomes an
        /// error result here.
        /// </summary>
        public CustomImportResult Import(string path)
        {
            var result = ImportCore(path);
            return result ?? new CustomImportResult("Error");
        }

        /// <summary>
        /// Import reads _xmlDoc, and so do the matrix sequences it builds, which LoadFileToImport
        /// has just pointed at this file. Compatibility is re-run only when _importInfo is null.
        /// </summary>
        private CustomImportResult ImportCore(string toImportFilePath)
        {
            LoadFileToImport(toImportFilePath, out var xmlDoc);

            if (_importInfo == null)
                IsCompatible(toImportFilePath, out var dummyInfo);

            try
            {
                // Must run before any data point is read, because plate numbers come from the
                // screen guid list.
                BuildScreenGuids(xmlDoc);
                
                // ReadMetaData is an iterator, so its body, and anything it throws, runs only when
                // the sequence is enumerated, not inside this try.
                var metaData = ReadMetaData(toImportFilePath, xmlDoc);
                var data = Import(out var definedMatrixNames, _xmlDoc);

                int idxMatrix = 0;
                int zFieldMatrixIndex = 0;

                int iMatrixName = 0;

                var points = new List<ValueWithAddress<PointBase>>();
                var fieldPositionsTemp = new List<ValueWithAddress<string>>();

                // MergeMatrixResults yields one sequence per matrix number in ascending order. The
                // type of a matrix's first element decides whether it is field data or readings.
                // An empty matrix makes the [0] index throw ArgumentOutOfRangeException, which the
                // catch below does not handle.
                foreach (var matrix in data)
                {
                    var matrixMaterialised = matrix.ToList();
                    if (matrixMaterialised[0] is ImportedFieldResult)
                    {
                        var fieldPoints = matrixMaterialised.OfType<ImportedFieldResult>()
                            .Select(f => ReadFieldPosition(f, zFieldMatrixIndex)).ToList();

                        fieldPositionsTemp.AddRange(fieldPoints);

                        // The number of distinct point indexes is how many field matrices this
                        // name covers. Three iterations of "Nuclei" become "Iteration 1: Nuclei"
                        // through "Iteration 3: Nuclei", and zFieldMatrixIndex advances by 3.
                        var numIterations = fieldPoints.Select(f => f.zPointIndex).Distinct().Count();

                        for (int iteration = 0; iteration < numIterations; iteration++)
                        {
                            var value = $"{(numIterations > 1 ? $"Iteration {iteration + 1}: " : "")}{definedMatrixNames[iMatrixName]}";
                            _importInfo.FieldMatrices[zFieldMatrixIndex + iteration].Id = value;
                            _importInfo.FieldMatrices[zFieldMatrixIndex + iteration].Name = value;
                        }

                        zFieldMatrixIndex += numIterations;
                        iMatrixName++;
                    }
                    else
                    {
                        var matrixItems = matrixMaterialised.OfType<ImportedResult>().ToList();
                        // A lookup list is built only for kinetic matrices that use
                        // IterationLookupList; otherwise it is null.
                        var iterationResultList = BuildIterationResultList(matrixItems, _importInfo.Matrices[idxMatrix].Type == assayMatrixType.Kinetic);

                        foreach (var item in matrixItems)
                        {
                            // Readings that failed to parse are NaN and are skipped, so those
                            // wells show up as empty positions.
                            if (!double.IsNaN(item.Result))
                                points.Add(ReadDataPoint(item, idxMatrix, iterationResultList));
                        }

                        // iMatrixName advances for both field and data matrices, while idxMatrix
                        // advances only for data matrices. definedMatrixNames must therefore be in
                        // the same order as the merged matrix sequences.
                        _importInfo.Matrices[idxMatrix].Id = definedMatrixNames[iMatrixName];
                        _importInfo.Matrices[idxMatrix].Name = definedMatrixNames[iMatrixName];

                        idxMatrix++;
                        iMatrixName++;
                    }
                }

                // Groups points by plate and orders the groups by plate index, giving one
                // container per plate that has at least one point. Within a container there is one
                // matrix per entry of _importInfo.Matrices. Kinetic and DoseResponse matrices are
                // built two-dimensional and Endpoint matrices one-dimensional.
                var importedDataPoints = points
                    .GroupBy(p => p.zContainerIndex)
                    .OrderBy(g => g.Key)
                    .Select(c => new Container<double> ( 
                        _importInfo.Matrices.Select(
                            (matrix, i) => matrix.Type != assayMatrixType.Endpoint
                                ? GetKineticMatrix(c, i)
                                : this.GetEndpointMatrix(c, i, p => (Point1D<double>)p))
                    ));

                // Field positions are grouped the same way, with each field matrix built as a
                // one-dimensional string matrix.
                IEnumerable<Container<string>> importedFieldPositions = fieldPositionsTemp
                    .GroupBy(p => p.zContainerIndex)
                    .OrderBy(g => g.Key)
                    .Select(c => new Container<string>(
                        _importInfo.FieldMatrices.Select((mi, i) => this.GetEndpointMatrix(c, i, s => new Point1D<string>(s, false)))
                    ));

                var importedData = new Containers<double>(importedDataPoints, _importInfo.Matrices.Select(m => m.Name).ToList());

                var importedFieldPositionsContainer = _importInfo.FieldMatrices.Any()
                    ? new FieldContainers(importedFieldPositions, _importInfo.FieldMatrices.Select(m => m.Name).ToList())
                    : null;

                return new CustomImportResult(metaData, null, importedData, importedFieldPositionsContainer , null, _importInfo.ToSupportedMeasurements(), "");
            }
            catch (InvalidDataException e)
            {
                Logger.Write.Info($"{Name} import failed for '{toImportFilePath}'.", e);
                return null;
            }
        }

        

        /// <summary>
        /// Undefined handling is treated as IterationsAsCycle, so the Undefined case below is not
        /// reached. IterationLookupList has no case and falls to the default, which throws.
        /// </summary>
        private ValueWithAddress<string> ReadFieldPosition(ImportedFieldResult result, int zMatrixIndex)
        {
            KineticHandling kinheticHandling = _kineticHandling == KineticHandling.Undefined ? KineticHandling.IterationsAsCycle : _kineticHandling;

            int zPoint;
            switch (kinheticHandling)
            {
                case KineticHandling.Undefined:
                    throw new InvalidProgramException();
                case KineticHandling.IterationsAsCycle:
                    zPoint = result.Iteration - 1;
                    break;
                case KineticHandling.PlateIterationAsCycle:
                    zPoint = result.PlateIteration - 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Plate number and position are 1-based in the results and become 0-based addresses
            // here.
            return new ValueWithAddress<string>(result.PlateNum-1, zMatrixIndex, result.Position - 1, zPoint, result.Result);
        }

        /// <summary>
        /// Keeps the points of one matrix and groups them by position, producing a full Width ×
        /// Height sequence: an 8 × 12 plate gives positions 0 to 95. A position with no point gets
        /// an empty value. When several points share a position, the first one wins.
        /// </summary>
        private IMatrix<TResult> GetEndpointMatrix<T,TResult>(IEnumerable<ValueWithAddress<T>> points, int zMatrixIndex, Func<T, Point1D<TResult>> valueConverter)
        {
            var dict = points
                .Where(p => p.zMatrixIndex == zMatrixIndex)
                .GroupBy(p => p.zPositionIndex)
                .ToDictionary(g => g.Key, g => g.ToList());

            return dict.Any()
                ? new Matrix1D<TResult>(Enumerable.Range(0, _importInfo.Width * _importInfo.Height).Select(
                    x => dict.ContainsKey(x)
                            ? new Position1D<TResult>(valueConverter(dict[x].First().Point))
                            : new Position1D<TResult>(Point1D<TResult>.Empty)))
                : new Matrix1D<TResult>(Enumerable.Range(0, _importInfo.Width * _importInfo.Height).Select(
                    x => new Position1D<TResult>(Point1D<TResult>.Empty)));
        }

        /// <summary>
        /// Same layout as GetEndpointMatrix, except each position holds all of its points in
        /// ascending point-index order. A position with no points gets an empty series.
        /// </summary>
        private IMatrix<double> GetKineticMatrix(IEnumerable<ValueWithAddress<PointBase>> points, int zMatrixIndex)
        {
            var dict = points.Where(p => p.zMatrixIndex == zMatrixIndex).GroupBy(p => p.zPositionIndex).ToDictionary(g => g.Key, g => g.ToList());

            return dict.Any()
                ? new Matrix2D<double>(Enumerable.Range(0, _importInfo.Width * _importInfo.Height).Select(
                    x => dict.ContainsKey(x)
                            ? new Position2D<double>(
                                dict[x].OrderBy(pwa => pwa.zPointIndex).Select(pwa => pwa.Point as Point2D<double>))
                            : new Position2D<double>(System.Linq.Enumerable.Empty<Point2D<double>>())))
                : new Matrix2D<double>(Enumerable.Range(0, _importInfo.Width * _importInfo.Height).Select(
                    x => new Position2D<double>(System.Linq.Enumerable.Empty<Point2D<double>>())));
        }

        /// <summary>
        /// A prefix check runs first, so "ABS450" maps to Absorbance. That check is case-sensitive,
        /// while the switch compares upper-cased text, so "lum" matches but "abs450" throws
        /// NotImplementedException.
        /// </summary>
        private static string ExpandTechnologyAbbreviation(string abbreviation)
        {
            if (abbreviation.StartsWith("ABS"))
                return "Absorbance";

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
                default:
                    throw new NotImplementedException($"{abbreviation} abbreviation not recognised.");
            }
        }

        #endregion



        /// <summary>
        /// Used as the importer name in exceptions and log messages.
        /// </summary>
        public string Name { get; } = "EnSightXml20";
        /// <summary>
        /// Matches wavelengthscan elements two levels below any operation element.
        /// </summary>
        private const string XpathWavelengthscan = @"/export/protocol/measurementSequence/operations/*/*/wavelengthscan";

        /// <summary>
        /// Cached document, reused while the requested path equals _loadedToImportFilePath.
        /// </summary>
        private XmlDocument _xmlDoc;
        private string _loadedToImportFilePath;

        /// <summary>
        /// Set by a successful IsCompatible and read throughout the import. Matrix Ids and Names
        /// inside it are overwritten during import.
        /// </summary>
        private SupportedMeasurementsEx _importInfo;
        /// <summary>
        /// Written by both reading-type detections. ReadDataPoint throws when it is still Undefined
        /// for a kinetic matrix.
        /// </summary>
        private KineticHandling _kineticHandling;
        private bool _isLabelFreeBioChemicalAssay;
        private OperationDataType _operationData;
        /// <summary>
        /// One name list per imaging resultSet, indexed by the order of imaging operations within a
        /// screen.
        /// </summary>
        private List<List<string>> _imagingResultSetMatrixNames;

        private bool _isWavelengthScan;    // Standard Or Imaging
        /// <summary>
        /// Count found by DetermineIsWavelengthScan; SetupWavelengthScanInfo checks it against the
        /// document again.
        /// </summary>
        private int _numWavelengthScanMatrices;
        /// <summary>
        /// One entry per scan matrix, indexed by target matrix in ImportData.
        /// </summary>
        private List<WavelengthInfo> _wavelengthInfo;

        /// <summary>
        /// One barcode per plate in plate order, holding the list from whichever compatibility
        /// branch ran last.
        /// </summary>
        private List<string> _platesBarCodeList;
        
        /// <summary>
        /// Screen guids in document order; a guid's index plus one is its plate number.
        /// </summary>
        private List<string> _screenGuids;


        /// <summary>
        /// Protocol attributes are read with an indexer that is not null-guarded, so a missing
        /// guid, name or owner attribute throws NullReferenceException. The technology line
        /// combines distinct expanded abbreviations with the distinct matrix reading types, for
        /// example "Absorbance, Luminescence (Endpoint)".
        /// </summary>
        private IEnumerable<MetaData> ReadMetaData(string toImportFilePath, XmlDocument xmlDoc)
        {
            var protocolNode = xmlDoc.SelectSingleNode("/export/protocol");
            if (protocolNode == null)
                throw new ArgumentNullException(nameof(protocolNode));

            var protocolGuid      = protocolNode.Attributes?["guid"].Value;
            var protocolName      = protocolNode.Attributes?["name"].Value;
            var protocolOwner     = protocolNode.Attributes?["owner"].Value;
            var plateTypeName     = protocolNode.SelectSingleNode(@"plateType/@name")?.Value;
            var plateDimensions   = $"{protocolNode.SelectSingleNode(@"plateMap/@wellsX")?.Value}x{protocolNode.SelectSingleNode(@"plateMap/@wellsY")?.Value}";

            var technologiesNode = xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData/@technologyAbreviation");
            var technologies = technologiesNode?.Cast<XmlNode>().Select(x => x.Value).Distinct().Select(ExpandTechnologyAbbreviation) ?? Enumerable.Empty<string>();

            var technologyString = string.Join(", ", technologies);
            var readingTypesString = string.Join(", ", _importInfo.Matrices.Select(m => m.Type).Distinct());
            var technologiesDescription = $"{technologyString} ({readingTypesString})";

            string fileName = Path.GetFileNameWithoutExtension(toImportFilePath);
                                    
            yield return new MetaData("Measurement Data File:", "FileName", toImportFilePath);
            yield return new MetaData("Main File Name:", "MainFileName", fileName);
            yield return new MetaData("Protocol Name:", "ProtocolName", protocolName);
            yield return new MetaData("Measurement Signature:", "MeasurementSignature", protocolGuid);
            yield return new MetaData("Screen Protocol Owner:", "ScreenProtocolOwner", protocolOwner);
            yield return new MetaData("Plate Type:", "PlateTypeName", plateTypeName);
            yield return new MetaData("Plate Dimensions:", "PlateDimensions", plateDimensions);
            yield return new MetaData("Technologies:", "Technologies", technologiesDescription);

            // With a single plate, the barcode is taken straight from the first data point,
            // trailing whitespace trimmed, and enumeration stops after it.
            if (_importInfo.NumPlates == 1)
            {
                var plateBarcode = xmlDoc.SelectSingleNode("/export/protocol/screen/measurementData/operationData/*[1]/@plateBC")?.Value.TrimEnd();
                yield return new MetaData("Barcode:", "PlateBarcode", plateBarcode);
                yield break;
            }

            if (_platesBarCodeList == null)
                throw new NotImplementedException("Plates Barcode information not setup");

            // Each plate must have exactly one barcode entry.
            if (_importInfo.NumPlates != _platesBarCodeList.Count)
                throw new InvalidProgramException("Unexpected number of plates/barcodes");

            // Three plates yield "Plate 1 Barcode:" to "Plate 3 Barcode:", with keys Plate1Barcode
            // to Plate3Barcode.
            int plateNo = 1;
            foreach (var plateBarCode in _platesBarCodeList)
            {
                yield return new MetaData($"Plate {plateNo} Barcode:", $"Plate{plateNo}Barcode", plateBarCode);
                plateNo++;
            }
        }


        #region Kinetic Helpers

        // This is only needed if not using TimeAsCycle
        private List<IterationResult> BuildIterationResultList(IEnumerable<ImportedResult> matrix, bool isKinetic)
        {
            // Collects distinct iteration triples over all plates of one matrix, in first-seen
            // order. ReadDataPoint uses a triple's list position as the point index: pairs (1,1),
            // (1,2) and (2,3) get indexes 0, 1 and 2.
            if (!isKinetic) 
                return null;

            if (_kineticHandling != KineticHandling.IterationLookupList)
                return null;

            var iterationResultList = matrix.Select(result => new IterationResult(result.PlateIteration, result.Iteration, result.PlateIterationStart)).Distinct().ToList();

            return iterationResultList;
        }

        /// <summary>
        /// Turns one result into an address of plate, matrix, position and point. Endpoint points
        /// always use point index 0. Kinetic points divide Time by 1000, so 2500 becomes 2.5, and
        /// take their index from _kineticHandling. DoseResponse points use Time as x; for
        /// wavelength scans ImportData has set Time to the wavelength itself.
        /// </summary>
        private ValueWithAddress<PointBase> ReadDataPoint(ImportedResult result, int zMatrix, List<IterationResult> iterationResultList)
        {
            int zPosition = result.Position - 1;
            int zContainer = result.PlateNum - 1;
            double reading = result.Result;

            if (_importInfo.Matrices[zMatrix].Type == assayMatrixType.Endpoint)
            {
                var point = new Point1D<double>(reading, false);
                return new ValueWithAddress<PointBase>(zContainer, zMatrix, zPosition, 0, point);
            }

            if (_importInfo.Matrices[zMatrix].Type == assayMatrixType.Kinetic)
            {
                int zPoint;
                switch (_kineticHandling)
                {
                    case KineticHandling.Undefined:
                        throw new InvalidProgramException();
                    case KineticHandling.IterationsAsCycle:
                        zPoint = result.Iteration - 1;
                        break;
                    case KineticHandling.PlateIterationAsCycle:
                        zPoint = result.PlateIteration - 1;
                        break;
                    case KineticHandling.IterationLookupList:
                        if (iterationResultList == null)
                            throw new InvalidProgramException();

                        // A lookup matches on iteration and plateIteration only; a pair missing
                        // from the list throws.
                        var foundIndex = iterationResultList.FindIndex(x => x.Iteration == result.Iteration && x.PlateIteration == result.PlateIteration);

                        if (foundIndex == -1)
                            throw new InvalidProgramException();

                        zPoint = foundIndex;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                var time = result.Time / 1000.0;
                var point = new Point2D<double>(time, reading, false);
                return new ValueWithAddress<PointBase>(zContainer, zMatrix, zPosition, zPoint, point);
            }

            if (_importInfo.Matrices[zMatrix].Type == assayMatrixType.DoseResponse)
            {
                double x = result.Time;
                int zPoint = result.Iteration - 1;
                var point = new Point2D<double>(x, reading, false);

                return new ValueWithAddress<PointBase>(zContainer, zMatrix, zPosition, zPoint, point);
            }

            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// The document is reloaded only when none is cached or the path differs. With XmlResolver
        /// set to null, external DTDs and entities are not fetched. Load errors propagate to the
        /// caller.
        /// </summary>
        private void LoadFileToImport(string toImportFilePath, out XmlDocument xmlDoc)
        {
            bool reload = true;
            if (_xmlDoc != null)
            {
                if (_loadedToImportFilePath == toImportFilePath)
                {
                    reload = false;
                }
            }

            if (reload)
            {
                _xmlDoc = new XmlDocument();
                _xmlDoc.XmlResolver = null;
                _xmlDoc.Load(toImportFilePath);

                _loadedToImportFilePath = toImportFilePath;
            }

            xmlDoc = _xmlDoc;
        }

        /// <summary>
        /// Imaging-only and combined files both take the mixed path, which skips standard
        /// operations when there are none.
        /// </summary>
        private IEnumerable<IEnumerable<IterationResult>> Import(out string[] definedMatrixNames, XmlDocument xmlDoc)
        {
            if(_importInfo==null)
                throw new InvalidProgramException("This import scripts requires IsCompatible to have been called first.");
            
            switch (_operationData)
            {
                case OperationDataType.Imaging:
                case OperationDataType.StandardAndImaging:
                    return ImportDataStandardAndImaging(xmlDoc, out definedMatrixNames);
                case OperationDataType.Standard:
                    return ImportDataStandard(out definedMatrixNames, xmlDoc);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Screens are visited in document order, and plateIndex counts them from 1. An imaging
        /// operation (technologyAbreviation "IMG") takes the next resultSet name list and adds one
        /// matrix per name. An imaging operation without a matching calculation is skipped and does
        /// not advance the indexes. A standard operation adds one matrix, or two in label-free
        /// mode. Names are recorded from the first screen only.
        /// </summary>
        private IEnumerable<IEnumerable<IterationResult>> ImportDataStandardAndImaging(XmlDocument xmlDoc, out string[] definedMatrixNames)
        {
            var evaluationResultNodes = GetEvaluationResultNode(xmlDoc);

            List<string> imagingMatrixNames;
            if (!GetImagingInfo(evaluationResultNodes, out imagingMatrixNames))
                throw new InvalidDataException("Unexpected imaging format.");

            var screenNodes = xmlDoc.SelectNodes("/export/protocol/screen")?.OfType<XmlNode>().ToList() ??
                              throw new ArgumentNullException("screens");

            var statistics = new List<string>();

            var matrixResults = new List<ResultsForMatrixOfPlate>();

            int plateIndex = 1;
            foreach (var screenNode in screenNodes)
            {
                var operationDataNodes = screenNode.SelectNodes("measurementData/operationData")?.OfType<XmlNode>().ToList() ??
                                         throw new ArgumentNullException("operationDatas");

                int matrixIndex = 0;
                int matrixBase = 0;

                foreach (var operationDataNode in operationDataNodes)
                {
                    if (IsOperationDataNodeImaging(operationDataNode))
                    {
                        var dataPointsNodes = GetDataPointsNodesForImaging(operationDataNode);

                        // Both detection calls write _kineticHandling when the data is kinetic, so
                        // ReadDataPoint later sees the value set by the last operation handled
                        // here.
                        var readingType = DetermineReadingTypeForImaging(evaluationResultNodes);
                        if (dataPointsNodes != null)
                        {
                            // matrixIndex restarts for each screen. The name lists come from the
                            // first evaluationResult, so their order must match the order of
                            // imaging operations in every screen.
                            var imagingMatrixNamesForResultSet = _imagingResultSetMatrixNames[matrixIndex].ToArray();

                            ImportAllImagingResultsForAnalysis(plateIndex, matrixBase, readingType, dataPointsNodes, matrixResults, imagingMatrixNamesForResultSet);

                            matrixBase += imagingMatrixNamesForResultSet.Length;
                            matrixIndex++;

                            if (plateIndex == 1)
                            {
                                foreach (var matrixName in imagingMatrixNamesForResultSet)
                                {
                                    statistics.Add(matrixName);
                                }
                            }
                        }
                    }
                    else
                    {
                        var dataPointsNodes = GetDataPointsNodesStandard(operationDataNode);

                        var readingType = DetermineReadingTypeForStandard(xmlDoc, out bool _);

                        ImportResultsToMatrixResults(matrixResults, dataPointsNodes, matrixBase, plateIndex, readingType, true);
                        matrixBase++;

                        if (_isLabelFreeBioChemicalAssay)
                        {
                            ImportResultsToMatrixResults(matrixResults, dataPointsNodes, matrixBase, plateIndex, readingType, false);
                            matrixBase++;
                        }

                        if (plateIndex == 1)
                            AddMatrixNameFromDataNodeStandard(operationDataNode, statistics);
                    }
                }
                
                plateIndex++;
            }

            definedMatrixNames = statistics.ToArray();

            // Return values
            return MergeMatrixResults(matrixResults);
        }
        
        // returns the nodes of nodeList whose AnalysisParameter attribute equals analysisParameterValue
        private static IEnumerable<XmlNode> NodesFromNodeListWithAnalysisParameter(XmlNodeList nodeList, string analysisParameterValue)
        {
            // A node without an AnalysisParameter attribute throws NullReferenceException. The
            // sequence is lazy and is filtered only when enumerated.
            foreach (var node in nodeList.Cast<XmlNode>())
            {
                if (node.Attributes?["AnalysisParameter"].Value == analysisParameterValue)
                    yield return node;
            }
        }

        /// <summary>
        /// Each analysis parameter gets its own matrix, numbered consecutively from matrixBase and
        /// stored 1-based. The results are left lazy, unlike ImportResultsToMatrixResults, so they
        /// are parsed only when ImportCore materialises each matrix.
        /// </summary>
        private void ImportAllImagingResultsForAnalysis(int plateNum, int matrixBase, assayMatrixType readingType, XmlNodeList dataPointsNodes, List<ResultsForMatrixOfPlate> matrixResults, string[] matrixNamesForResultSet)
        {
            int zMatrix = matrixBase;

            // Each ResultSet has a number of analysis parameters i.e. result values with the same Attribute AnalysisParameter attribute
            // each of which map to statistics.Add(matrixName)
            foreach (var analysisParameter in matrixNamesForResultSet)
            {
                var filteredDataPointsNodes = NodesFromNodeListWithAnalysisParameter(dataPointsNodes, analysisParameter);

                var results = ImportResults(filteredDataPointsNodes, zMatrix, readingType, true);

                matrixResults.Add(new ResultsForMatrixOfPlate(results, plateNum, zMatrix + 1, null));
                zMatrix++;
            }
        }

        /// <summary>
        /// Compares the abbreviation exactly with "IMG"; a missing attribute throws
        /// NullReferenceException.
        /// </summary>
        private static bool IsOperationDataNodeImaging(XmlNode operationDataNode)
        {
            return operationDataNode.Attributes?["technologyAbreviation"].Value == "IMG";
        }

        /// <summary>
        /// Imports each data point node. 
        /// </summary>
        private IEnumerable<IEnumerable<IterationResult>> ImportDataStandard(out string[] definedMatrixNames, XmlDocument xmlDoc)
        {
            // Operations from all screens are visited in document order. matrixBase resets
            // whenever the plate changes, so the same operation slot on each plate lands in the
            // same matrix. With two screens each holding operations X and Y, X goes to matrix 0
            // and Y to matrix 1 on both plates.
            var operationDataNodes = GetOperationDataNodesToImport(xmlDoc);

            if (operationDataNodes == null)
                throw new InvalidDataException("There is no operationData element at /export/protocol/screen/measurementData/operationData");

            var readingType = DetermineReadingTypeForStandard(xmlDoc, out var dummyKineticTimeIsCycle);
            
            // The wavelength table must exist before the loop, because
            // ImportResultsToMatrixResults parses the data points immediately.
            if(_isWavelengthScan)
                SetupWavelengthScanInfo(xmlDoc);

            var statistics = new List<string>();
            var matrixResults = new List<ResultsForMatrixOfPlate>();

            int matrixBase = 0;

            // A plate number of -1 never occurs, so the first operation always triggers the reset.
            int plateNumber = -1;

            foreach (var operationDataNode in operationDataNodes)
            {
                int plateNum = GetPlateNumberFromOperationData(operationDataNode);

                if (plateNum != plateNumber)
                {
                    // Reset back to the start of the data matrices for this plate
                    matrixBase = 0;
                    plateNumber = plateNum;
                }

                var dataPointsNodes = GetDataPointsNodesStandard(operationDataNode);

                ImportResultsToMatrixResults(matrixResults, dataPointsNodes, matrixBase, plateNum, readingType, true);
                matrixBase++;

                if (_isLabelFreeBioChemicalAssay)
                {
                    ImportResultsToMatrixResults(matrixResults, dataPointsNodes, matrixBase, plateNum, readingType, false);
                    matrixBase++;
                }

                // Names come from plate 1 only, giving one name per matrix rather than one per
                // plate.
                if (plateNum==1)
                    AddMatrixNameFromDataNodeStandard(operationDataNode, statistics);
            }

            definedMatrixNames = statistics.ToArray();

            // Return values
            return MergeMatrixResults(matrixResults);
        }

        // for imaging and standard
        private void ImportResultsToMatrixResults(List<ResultsForMatrixOfPlate> matrixResults, XmlNodeList dataPointsNodes, int zTargetMatrix, int plateNum, assayMatrixType readingType, bool usePrimaryData)
        {
            // ToArray parses the data points now, while the current wavelength and label-free
            // state apply.
            var results = ImportResults(dataPointsNodes, zTargetMatrix, readingType, usePrimaryData).ToArray();
            matrixResults.Add(new ResultsForMatrixOfPlate(results, plateNum, zTargetMatrix+1, null));
        }

        /// <summary>
        /// Yields one sequence for each 1-based matrix number from 1 up to the largest one present.
        /// A number with no entries gives an empty sequence. An empty list makes Max throw, once
        /// enumeration starts.
        /// </summary>
        private IEnumerable<IEnumerable<IterationResult>> MergeMatrixResults(List<ResultsForMatrixOfPlate> matrixResults)
        {
            var maxMatrixNum = matrixResults.Max(x => x.UMatrixIndex);

            // ReSharper disable once LoopCanBeConvertedToQuery
            for (int matrix = 1;matrix <= maxMatrixNum;matrix++)
            {
                yield return MergePlatesDataForMatrix(matrix, matrixResults);
            }
        }

        /// <summary>
        /// Concatenates every plate's results for one matrix number in the order they were added.
        /// </summary>
        private IEnumerable<IterationResult> MergePlatesDataForMatrix(int matrix, List<ResultsForMatrixOfPlate> matrixResults)
        {
            foreach (var result in matrixResults)
            {
                if (result.UMatrixIndex == matrix)
                {
                    foreach (var point in result.Results)
                    {
                        yield return point;
                    }
                }
            }
        }

        /// <summary>
        /// Names come from the operationName attribute. In label-free mode an operation "Read1"
        /// gives "Signal (Read1)" followed by "Reference (Read1)", matching the two matrices
        /// created for it.
        /// </summary>
        private void AddMatrixNameFromDataNodeStandard(XmlNode operationDataNode, List<string> statistics)
        {
            var operationNameNode = operationDataNode.SelectSingleNode("@operationName");
            if (operationNameNode == null)
                throw new InvalidDataException("No operationName attribute defined");

            var technologyAbrAttributeValue = operationNameNode.Value;
            var matrixName = _isLabelFreeBioChemicalAssay ? $"Signal ({technologyAbrAttributeValue})" : technologyAbrAttributeValue;
            statistics.Add(matrixName);

            if (_isLabelFreeBioChemicalAssay)
            {
                statistics.Add($"Reference ({technologyAbrAttributeValue})");
            }
        }

        /// <summary>
        /// Yields only operations whose first child's primary result is not a file element. An
        /// operation whose first child has no primary result makes .Name throw
        /// NullReferenceException.
        /// </summary>
        private static IEnumerable<XmlNode> GetOperationDataNodesToImport(XmlDocument xmlDoc)
        {
            var operationDataNodes = xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData");
            if (operationDataNodes == null)
                throw new InvalidDataException("There is no operationData element at /export/protocol/screen/measurementData/operationData");

            foreach (var node in operationDataNodes.Cast<XmlNode>())
            {
                if (node.SelectSingleNode("*[1]/*[@isPrimaryResult='true']").Name != "file")
                {
                    yield return node;
                }
            }
        }

        private static IEnumerable<XmlNode> GetAnalysisParametersFirstResultContainerFirstResults(XmlNodeList evaluationResult)
        {
            var analysisParameters = evaluationResult.SelectNodesFromNodeList("results/resultSet/resultContainer[1]/results[1]/*/@AnalysisParameter");
            return analysisParameters;
        }

        private static XmlNodeList GetDataPointsNodesStandard(XmlNode operationDataNode)
        {
            // Data points are the child elements whose local name starts with "dp".
            var dataPointsNodes = operationDataNode.SelectNodes("*[starts-with(local-name(),'dp')]");
            if (dataPointsNodes == null)
                throw new InvalidDataException("There are no dataPoint nodes under /export/protocol/screen/measurementData/operationData");

            return dataPointsNodes;
        }

        /// <summary>
        /// Goes from operationData up to the screen and finds that screen's evaluationResult. It
        /// then looks for the calculation whose operationName matches; that calculation's name
        /// selects the resultSet via its source attribute. Data points are read from the first
        /// results element of that resultSet's container. No matching calculation gives null, which
        /// the caller skips, while a missing resultSet throws NullReferenceException.
        /// </summary>
        private static XmlNodeList GetDataPointsNodesForImaging(XmlNode operationDataNode)
        {
            var operationName = operationDataNode.Attributes["operationName"].Value;

            var evaluationResultsNode = operationDataNode.ParentNode.ParentNode.SelectSingleNode("evaluationResult");

            if (evaluationResultsNode == null)
                throw new InvalidDataException("Missing evaluationResult node for imaging data");

            var calculationsNode = evaluationResultsNode.SelectSingleNode($"appliedSequence/evaluationSequence/calculations/calculation[@operationName=\"{operationName}\"]");

            if (calculationsNode == null)
                return null;

            var nameOfResultSetWithDataPoints = calculationsNode.Attributes["name"].Value;

            var resultSetNode = evaluationResultsNode.SelectSingleNode($"results/resultSet[@source=\"{nameOfResultSetWithDataPoints}\"]");

            var dataPointsNodes = resultSetNode.SelectSingleNode("resultContainer/results")
                .SelectNodes("*[starts-with(local-name(),'dp')]");

            if (dataPointsNodes == null)
                throw new InvalidDataException("There are no dataPoint nodes under /export/protocol/screen/evaluationResult/results/resultSet");

            return dataPointsNodes;
        }

        private IEnumerable<IterationResult> ImportResults(XmlNodeList dataPointsNodes, int targetMatrix, assayMatrixType readingType, bool isPrimary)
        {
            return ImportResults(dataPointsNodes.Cast<XmlNode>(), targetMatrix, readingType, isPrimary);
        }

        /// <summary>
        /// A lazy iterator; each node is converted only when the sequence is enumerated.
        /// </summary>
        private IEnumerable<IterationResult> ImportResults(IEnumerable<XmlNode> dataPointsNodes, int targetMatrix, assayMatrixType readingType, bool isPrimary)
        {
            foreach (var dataPointNode in dataPointsNodes)
            {
                yield return ImportData(dataPointNode, targetMatrix, readingType, isPrimary);
            }
        }

        /// <summary>
        /// The position comes from wellId and the plate dimensions, and the reading from the
        /// primary or reference child. Kinetic results also carry plateIteration, iteration, time
        /// and plateIterationStart. Wavelength-scan results get an iteration computed from the
        /// wavelength.
        /// </summary>
        private IterationResult ImportData(XmlNode dataPointNode, int targetMatrix, assayMatrixType readingType, bool isPrimary)
        {
            var plateNum = GetPlateNumberFromDataPoint(dataPointNode);
            var position = WellIdHelpers.ConvertWellIdToPos(dataPointNode.Attributes?["wellId"].Value, _importInfo.Width, _importInfo.Height);
            var reading = ImportReading(dataPointNode, isPrimary);

            if (readingType == assayMatrixType.Endpoint)
            {
                var endPointResult = new ImportedResult(plateNum, position, reading);
                return endPointResult;
            }

            if (readingType == assayMatrixType.Kinetic)
            {
                var plateIterationStartValue = dataPointNode.Attributes?["plateIterationStart"];
                var plateIterationStart = plateIterationStartValue == null ? "" : plateIterationStartValue.Value;
                var plateIteration = (int)dataPointNode.AttributeValueAsInt("plateIteration", false);
                var iteration = (int)dataPointNode.AttributeValueAsInt("iteration", false);
                var time = (int)dataPointNode.AttributeValueAsInt("time", false);

                var endPointResult = new ImportedResult(plateNum, position, reading, plateIteration:plateIteration, iteration:iteration, time:time, plateIterationStart:plateIterationStart);
                return endPointResult;
            }

            if (readingType == assayMatrixType.DoseResponse)
            {
                // Sample ScanResults:
                // <xsi:parameters xsi:type="ex:SpectralParametersType" source="Absorbance-End-Point" measurementId="1" host="" port="0" containerIndex="1" resultState="Valid" plateIteration="1" primaryCycleCount="1" secondaryCycleCount="1" plateIterationStart="1899-12-30T18:55:00" iteration="1" iterationStart="1899-12-30T18:55:00" step="1" time="0" wellId="A01" wellPos="1/1" wavelength="750"/>
                // <xsi:parameters xsi:type="ex:SpectralParametersType" source="Absorbance-End-Point" measurementId="2" host="" port="0" containerIndex="1" resultState="Valid" plateIteration="1" primaryCycleCount="1" secondaryCycleCount="1" plateIterationStart="1899-12-30T18:55:00" iteration="1" iterationStart="1899-12-30T18:55:00" step="1" time="0" wellId="A02" wellPos="2/1" wavelength="750"/>
                // Note how iteration=1 and time = 0 for both data points. Which cannot be used to uniquely identify each result.  Instead we use the wavelength to indicate which iteration we are on.
                var wavelength = GetWavelengthFromDataPointNode(dataPointNode);

                // Guards the division below against a zero or negative step.
                if (_wavelengthInfo[targetMatrix].Step <= 0)
                    throw new InvalidDataException(@"Wavelength step must be >= 1");

                // With start 400 and step 20, a wavelength of 460 gives (60 / 20) + 1 = 4. Integer
                // division truncates, so 470 also gives 4.
                var wavelengthAsIteration = ((wavelength - _wavelengthInfo[targetMatrix].Start)/_wavelengthInfo[targetMatrix].Step)+1;
                int plateIteration = wavelengthAsIteration;
                int iteration = wavelengthAsIteration;
                // Time holds the wavelength, which ReadDataPoint uses as the x value for
                // dose-response points.
                var time = wavelength;
                var endPointResult = new ImportedResult(plateNum, position, reading, plateIteration: plateIteration, iteration: iteration, time: time, plateIterationStart: null);
                return endPointResult;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Two levels up from operationData (measurementData, then screen) is the screen.
        /// </summary>
        private int GetPlateNumberFromOperationData(XmlNode operationDataNode)
        {
            var screenNode = operationDataNode.ParentNode.ParentNode;
            return GetPlateNumberFromScreenNode(screenNode);
        }

        /// <summary>
        /// A standard data point sits under operationData, so three levels up is the screen. An
        /// imaging data point sits in results, resultContainer and resultSet, and three further
        /// levels up (results, evaluationResult, screen) reach the screen.
        /// </summary>
        private int GetPlateNumberFromDataPoint(XmlNode dataPointNode)
        {
            var operationDataNode = dataPointNode.ParentNode?.ParentNode;
            var maybeScreenNode = operationDataNode?.ParentNode;

            if (maybeScreenNode?.Name == "screen")
                return GetPlateNumberFromScreenNode(maybeScreenNode);

            var maybeEvaluationResultNode = maybeScreenNode?.ParentNode?.ParentNode?.ParentNode;

            return GetPlateNumberFromScreenNode(maybeEvaluationResultNode);
        }

        private int GetPlateNumberFromScreenNode(XmlNode screenNode)
        {
            var screenIdentifier = GetUniqueIdentifierFromScreen(screenNode);
            return GetPlateNumberFromScreenGuid(screenIdentifier);
        }

        /// <summary>
        /// An unknown guid has IndexOf -1 and so gives plate 0; the second screen gives plate 2.
        /// </summary>
        private int GetPlateNumberFromScreenGuid(string screenIdentifier)
        {
            if(null == _screenGuids)
                throw new InvalidProgramException("BuildScreenGuids not called");

            return _screenGuids.IndexOf(screenIdentifier) + 1;
        }

        private string GetUniqueIdentifierFromScreen(XmlNode screenNode)
        {
            var guidAttribute = screenNode.Attributes?["guid"];
            if (guidAttribute != null)
                return guidAttribute.Value;

            throw new InvalidDataException("Screen element does not contain guid attribute.");
        }

        /// <summary>
        /// Records the guids in document order. A duplicate guid would resolve to the first
        /// matching index.
        /// </summary>
        private void BuildScreenGuids(XmlDocument xmlDoc)
        {
            _screenGuids = new List<string>();

            var screenNodes = xmlDoc.SelectNodes("/export/protocol/screen");

            if (screenNodes == null)
                throw new InvalidDataException("There is no /export/protocol/screen node.");
            
            foreach(XmlNode screenNode in screenNodes)
            {
                _screenGuids.Add(GetUniqueIdentifierFromScreen(screenNode));
            }
        }

//        <ex:ScanResults>
//	<xsi:parameters xsi:type="ex:SpectralParametersType" source="Absorbance-End-Point" measurementId="1" host="" port="0" containerIndex="1" resultState="Valid" plateIteration="1" primaryCycleCount="1" secondaryCycleCount="1" plateIterationStart="1899-12-30T18:55:00" iteration="1" iterationStart="1899-12-30T18:55:00" step="1" time="0" wellId="A01" wellPos="1/1" wavelength="750"/>
	
        private static int GetWavelengthFromDataPointNode(XmlNode dataPointNode)
        {
            // Takes the first attribute whose name ends with "wavelength", which also matches
            // prefixed names. Having none makes First throw InvalidOperationException.
            var attribute = dataPointNode.Attributes?.Cast<XmlNode>().First(x=>x.Name.EndsWith("wavelength"));
            return int.Parse(attribute?.InnerText ?? "");
        }

        private static double ImportReading(XmlNode dataPointNode, bool isPrimary)
        {
            string readingString = ImportReadingString(dataPointNode, isPrimary);

            try
            {
                // Parsed with the invariant culture and NumberStyles.Any, so "1,234.5" becomes
                // 1234.5. Empty or non-numeric text gives NaN, which ImportCore skips.
                return double.TryParse(readingString, NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? value : double.NaN;
            }
            catch (Exception e)
            {
                Logger.Write.Warn($"The reading value: '{readingString}' cannot be parsed as a number.", e);
                return double.NaN;
            }
        }

        /// <summary>
        /// Primary readings come from the child flagged isPrimaryResult='true'. Non-primary
        /// readings, used for the label-free reference matrix, come from the child named reference.
        /// A missing child throws InvalidDataException.
        /// </summary>
        private static string ImportReadingString(XmlNode dataPointNode, bool isPrimary)
        {
            string readingString;

            if (isPrimary)
            {
                var resultNode = dataPointNode.SelectSingleNode("*[@isPrimaryResult='true']");

                if (resultNode == null)
                    throw new InvalidDataException("There is a not a primary result node under under /export/protocol/screen/measurementData/operationData/dpXXX");

                readingString = resultNode.InnerText;
            }
            else
            {
                var resultNode = dataPointNode.SelectSingleNode("reference");

                if (resultNode == null)
                    throw new InvalidDataException("There is a not a reference result node under under /export/protocol/screen/measurementData/operationData/dpXXX");

                readingString = resultNode.InnerText; 
            }

            return readingString;
        }
    }


}
