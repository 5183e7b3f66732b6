/*
 * Reads a plate-reader XML export and writes its well readings into an IReadings object through
 * the IMisNetBridge contract. IsCompatible loads the file and sorts the first screen's primary
 * results into standard, imaging (elements named "file") or both. It then builds an ImportInfo
 * with matrix, plate and reading-type figures, and caches kinetic handling, label-free flags,
 * barcodes and imaging matrix names in fields. Import reuses the cached document and ImportInfo,
 * running IsCompatible first if none is cached. It numbers plates by screen guid order, gathers
 * results per matrix and plate, merges each matrix across plates and writes every non-NaN value as
 * an endpoint or kinetic reading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Xml;
using MCREADINGSLib;
using MisNet;

namespace MisNetEnSightXml20
{
    /// <summary>
    /// Created for Proscan/FlexiAssay xml exports
    /// </summary>
    public class ImportStandard : IMisNetBridge
    {
        /// <summary>
        /// Document cached by LoadFileToImport together with _loadedToImportFilePath, so
        /// IsCompatible and a later Import on the same path share one parsed tree.
        /// </summary>
        XmlDocument _xmlDoc;
        private string _loadedToImportFilePath;
        /// <summary>
        /// Set by IsCompatible and null when the file was judged incompatible or threw; ImportData,
        /// AddResult, BuildIterationResultList and SetupAdditionalParam read plate size, plate
        /// count and reading type from it.
        /// </summary>
        private ImportInfo _importInfo;
        /// <summary>
        /// Chooses how AddResult turns a kinetic result into a cycle index; set by
        /// StoreKineticMetaData or DetermineReadingType, and left at Undefined it makes AddResult
        /// throw for kinetic data.
        /// </summary>
        private KineticHandling _kineticHandling;
        private bool _isLabelFree;
        /// <summary>
        /// When true, each standard operationData yields two matrices, signal then reference, which
        /// doubles the matrix count and the matrix names.
        /// </summary>
        private bool _isLabelFreeBioChemicalAssay;

        /// <summary>
        /// The matched count is taken as the number of wavelength scan matrices, and the start, end
        /// and step children of each match are read with int.Parse, so non-integer text throws.
        /// </summary>
        private const string XpathWavelengthscan = "/export/protocol/measurementSequence/operations/*/*/wavelengthscan"; //only numeric values in xml children are permissible

        /// <summary>
        /// Any exception on the way, such as a missing plateMap attribute, an unparsable number or
        /// an empty attribute set handed to Max, is caught below and reported as false.
        /// </summary>
        public bool IsCompatible(string toImportFilePath, string importScriptText, out ImportInfo importInfo)
        {
            var xmlDoc = new XmlDocument();

            try
            {
                // A missing or malformed file is reported as not compatible.
                LoadFileToImport(toImportFilePath, out xmlDoc);

                // A missing wellsX attribute makes SelectSingleNode return null and the Value
                // access throw, which the catch turns into an incompatible result.
                int plateWidth = int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsX").Value);
                int plateHeight = int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsY").Value);


                // Selected for every file type; a standard-only export gives an empty list here,
                // used only by the imaging branches.
                XmlNodeList evalutionResult = GetEvaluationResultNode(xmlDoc);

                // Kept in a field because the private Import later switches on it to pick the
                // import path, so Import must see the type computed for the same file.
                _operationData = DeterimineOperationsDataType(xmlDoc);

                bool isCompatible=false;
                switch ( _operationData )
                {
                    case OperationDataType.Imaging:
                        
                        // Reading type comes from plateIteration maxima of the evaluation results,
                        // and the kinetic time flag is always false on this path.
                        isCompatible = IsCompatibleImaging(evalutionResult, plateWidth, plateHeight, out importInfo);

                        break;
                    case OperationDataType.Standard:

                        // Standard path; also caches the barcode list, label-free flags,
                        // wavelength scan count and kinetic handling for Import.
                        isCompatible = IsCompatibleStandard(xmlDoc, importScriptText, plateWidth, plateHeight, out importInfo);
                        
                        break;
                    case OperationDataType.StandardAndImaging:
                        
                        // Both sub-checks run and their figures are combined, with matching
                        // reading type and plate count required.
                        isCompatible = IsCompatibleImagingAndStandardCombined(xmlDoc, importScriptText, evalutionResult,
                            plateWidth, plateHeight, out importInfo);

                        break;
                    default:
                        // DeterimineOperationsDataType only returns the three handled values, so
                        // this branch is not reached with its output.
                        throw new NotImplementedException();
                }

                // _importInfo is kept only when the file is compatible, and cleared otherwise.
                // Import uses it to decide whether to call IsCompatible again.
                _importInfo = isCompatible ? importInfo : null;

                return isCompatible;

            }
            catch (Exception)
            {
                // Clearing both the out value and the cache makes Import run IsCompatible again,
                // which fails the same way and leaves _importInfo null.
                importInfo = null;
                _importInfo = null;
                return false;
            }
        }

        private static XmlNodeList GetEvaluationResultNode(XmlDocument xmlDoc)
        {
            // One node per screen that carries an evaluationResult; the imaging code reads names
            // from index 0 and treats the rest as further plates.
            return xmlDoc.SelectNodes("/export/protocol/screen/evaluationResult");
        }

        enum OperationDataType 
        {
            Standard,
            Imaging,
            StandardAndImaging
        }

        /// <summary>
        /// Builds ImportInfo for non-imaging data; plate count is the number of measurementData
        /// nodes, each of which must carry a single distinct plateBC. A wavelength scan overrides
        /// everything else and gives reading type 3. Otherwise, plateIteration and iteration maxima
        /// both equal to 1 give endpoint, and anything else gives kinetic. Example: plateIteration
        /// max 1 and iteration max 5 is kinetic with IterationsAsCycle.
        /// </summary>
        private bool IsCompatibleStandard(XmlDocument xmlDoc, string importScriptText, int plateWidth, int plateHeight, out ImportInfo importInfo)
        {
            
            XmlNodeList measurementData = xmlDoc.SelectNodes("/export/protocol/screen/measurementData");

            // Throwing rather than returning false still ends as false because IsCompatible
            // catches every exception.
            if (measurementData == null || measurementData.Count == 0)
            {
                throw new InvalidDataException("No /export/protocol/screen/measurementData node found");
            }

            var allOpearationDataChildNodes = measurementData.SelectNodesFromNodeList("operationData/*");

            // Runs before the matrix count is computed so that a biochemical label-free assay can
            // double it further down.
            _isLabelFree = DetermineIsLabelFree(xmlDoc, allOpearationDataChildNodes, out _isLabelFreeBioChemicalAssay);

            // ToList forces the lazy barcode iterator here, so a measurementData with zero or
            // several distinct plateBC values throws during the compatibility check rather than
            // during import.
            _platesBarCodeList = BuildBarCodesFromMeasurementData(measurementData).ToList();
            int numPlates = _platesBarCodeList.Count();

            // An empty node set or a node lacking the attribute makes these maxima throw, which
            // IsCompatible reports as incompatible.
            int maxPlateIteration = MaxPlateIteration(allOpearationDataChildNodes);
            int maxIteration = MaxIteration(allOpearationDataChildNodes);
            int readingType;
            bool kineticTimeIsCycle=false;

            _isWavelengthScan = DetermineIsWavelengthScan(xmlDoc, out _numWavelengthScanMatrices);

            if (_isWavelengthScan)
            {
                // The value 3 is used only when wavelength scan nodes exist; neither iteration
                // maximum is consulted then.
                readingType = 3;
            }
            else
            {
                if (maxPlateIteration == 1 && maxIteration == 1)
                {
                    readingType = 0; // Endpoint

                }
                else
                {
                    readingType = 1; // Kinetic

                    // Only the kinetic branch sets _kineticHandling and reads the
                    // KineticTimeIsCycle flag from the import script; endpoint and scan files keep
                    // the flag false.
                    kineticTimeIsCycle = StoreKineticMetaData(importScriptText, maxPlateIteration, maxIteration);
                }
            }


            // Counts primary results of the first screen, excluding "file" elements; example:
            // primary names signal, signal, file give 2.
            int numMatrices = GetNumMatricesToImportFromOperationData(xmlDoc);

            if (_isWavelengthScan)
            {
                // The protocol's wavelengthscan nodes and the measured operations must agree one
                // to one, since SetupWavelengthScanInfo later indexes scan settings by matrix
                // number.
                if (numMatrices != _numWavelengthScanMatrices)
                {
                    throw new InvalidDataException("numMatrices does not correspond to numWavelengthScanMatrices");
                }
            }

            if (_isLabelFreeBioChemicalAssay)
            {
                // Example: 2 label-free operations give 4 matrices, laid out as signal and
                // reference in pairs.
                numMatrices *= 2; // signal and refrence
            }

            importInfo = new ImportInfo(numMatrices, plateWidth, plateHeight, numPlates, readingType, kineticTimeIsCycle);
            return true;
        }

        /// <summary>
        /// Picks kinetic handling from the iteration maxima and returns the script's time-as-cycle
        /// flag. plateIteration max 1 means the iteration value is the cycle. Equal maxima above 1,
        /// such as 3 and 3, also use iteration as the cycle. Unequal maxima, such as plateIteration
        /// 2 and iteration 6, use a per-matrix lookup of distinct (plateIteration, iteration)
        /// pairs, so each pair becomes its own cycle.
        /// </summary>
        private bool StoreKineticMetaData(string importScriptText, int maxPlateIteration, int maxIteration)
        {
            if (maxPlateIteration == 1)
            {
                if (maxIteration < 2)
                {
                    // The caller sends only non-endpoint maxima here, so with plateIteration max 1
                    // this is reached only when the iteration maximum is 0 or below.
                    throw new NotImplementedException("All results have a plateIteration of 1 but there are less than 2 iteration values");
                }

                _kineticHandling = KineticHandling.IterationsAsCycle;
            }
            else
            {
                if (maxPlateIteration == maxIteration)
                {
                    _kineticHandling = KineticHandling.IterationsAsCycle;
                }
                else
                {
                    _kineticHandling = KineticHandling.IterationLookupList;
                }
            }

            return IsKineticTimeCycle(importScriptText);
        }

        private bool DetermineIsWavelengthScan(XmlDocument xmlDoc, out int numWavelengthScanMatrices)
        {
            // Reuses the shared XPath so the count here and the nodes parsed in
            // SetupWavelengthScanInfo come from the same selection.
            XmlNodeList wavelengthScanNodes = xmlDoc.SelectNodes(XpathWavelengthscan);

            if (wavelengthScanNodes == null || wavelengthScanNodes.Count == 0)
            {
                numWavelengthScanMatrices = 0;
                return false;
            }

            numWavelengthScanMatrices = wavelengthScanNodes.Count;
            return true;
        }


        /// <summary>
        /// Builds one WavelengthInfo per scan node in document order; ImportData indexes this list
        /// by zero-based target matrix, so the node order must match the matrix order. It relies on
        /// _numWavelengthScanMatrices from DetermineIsWavelengthScan, so IsCompatible must have run
        /// on the same document first.
        /// </summary>
        private void SetupWavelengthScanInfo(XmlDocument xmlDoc)
        {
            XmlNodeList wavelengthScanNodes = xmlDoc.SelectNodes(XpathWavelengthscan);

            if (wavelengthScanNodes == null)
            {
                throw new InvalidProgramException("No wavelengthscan node found");
            }

            // Guards against the document or cached count changing between IsCompatible and
            // Import.
            if (wavelengthScanNodes.Count != _numWavelengthScanMatrices)
            {
                throw new InvalidProgramException("wavelengthscanNodes count does not match _numWavelengthScanMatrices");
            }

            _wavelengthInfo = new List<WavelengthInfo>();

            foreach (XmlNode node in wavelengthScanNodes)
            {
                // A missing end, start or step child makes SelectSingleNode return null and the
                // InnerText access throw.
                int end = int.Parse(node.SelectSingleNode("end").InnerText);
                int start = int.Parse(node.SelectSingleNode("start").InnerText);
                int step = int.Parse(node.SelectSingleNode("step").InnerText);
                _wavelengthInfo.Add(new WavelengthInfo(start, end, step));
            }
        }

        /// <summary>
        /// Gathers imaging matrix names from the first evaluationResult only. For each resultSet,
        /// the distinct AnalysisParameter values in the first results element of its single
        /// resultContainer are appended to the flat matrixNames and also stored as one list in
        /// _imagingResultSetMatrixNames. ImportDataStandardAndImaging later takes these lists in
        /// order, one per imaging operationData. Example: parameters Area, Area, Intensity give the
        /// names Area and Intensity.
        /// </summary>
        private bool GetImagingInfo(XmlNodeList evaluationResults, out List<string> matrixNames)
        {
            
            var allResults = GetAllResultsNodesFirstResultContainer(evaluationResults);

            if(allResults==null)
            {
                matrixNames = null;
                // False is returned only when the selection itself is null; IsCompatibleImaging
                // then reports incompatible, while ImportDataStandardAndImaging throws.
                return false;
            }

            var analysisParameters = GetAnalysisParametersFirstResultContainerFirstResults(evaluationResults);

            if(analysisParameters==null)
            {
                throw new InvalidProgramException();
            }

            // Names are read from the first screen's evaluationResult and reused for every other
            // screen, so all plates are expected to share the same result sets.
            XmlNodeList allResultSets = evaluationResults[0].SelectNodes("results/resultSet");

            matrixNames = new List<string>();
            // Replaced on each call, so the list reflects the most recent call for this instance.
            _imagingResultSetMatrixNames = new List<List<string>>();

            foreach (XmlNode resultSet in allResultSets)
            {
                XmlNodeList resultContainers = resultSet.SelectNodes("resultContainer");

                if (resultContainers == null)
                {
                    throw new InvalidDataException("resultContainer not found");
                }

                if (resultContainers.Count > 1)
                {
                    // The per-set name list assumes one container; a second container's parameters
                    // would not map to any matrix slot.
                    throw new NotImplementedException("Only 1 resultContainer per resultSet is currently supported");
                }

                XmlNodeList thisResult = resultContainers[0].SelectNodes("results[1]/*/@AnalysisParameter");

                // Duplicates across data points collapse, so each analysis parameter becomes one
                // matrix however many wells report it.
                var distinct = thisResult.Cast<XmlNode>().Select(n => n.Value).Distinct();

                foreach (string name in distinct)
                {
                    matrixNames.Add(name);
                }

                _imagingResultSetMatrixNames.Add(distinct.ToList());
            }

            return true;
        }

        /// <summary>
        /// Matrix count is the total of imaging parameter names over all result sets, and plate
        /// count is the number of evaluationResult nodes, each needing exactly one distinct
        /// plateBC. When several evaluationResult nodes exist, their maximum plateIteration values
        /// must all be equal. Reading type then follows the overall plateIteration maximum.
        /// </summary>
        private bool IsCompatibleImaging(XmlNodeList evaluationResults, int plateWidth, int plateHeight, out ImportInfo importInfo)
        {
            List<string> matrixNames;

            if(GetImagingInfo(evaluationResults, out matrixNames)==false)
            {
                importInfo = null;
                return false;
            }

            int numMatrices = matrixNames.Count();
            // Forces the lazy barcode iterator so a bad plateBC layout throws now and ends the
            // check as incompatible.
            _platesBarCodeList = BuildBarCodesFromEvaluationResult(evaluationResults).ToList();
            int numPlates = _platesBarCodeList.Count();
            
            XmlDocument xmlDoc = evaluationResults[0].OwnerDocument;
            
            XmlNodeList allInResult = xmlDoc.SelectNodes("/export/protocol/screen/evaluationResult");


            // check there is indeed only one plate per evaluation result. When Directorold updated to Kaleido 2.0 there was still the possiblity
            // of multiple plates per iteration in the evaluationResult node. This is why we operate with plateIteration relative to its own /export/protocol/screen
            if(allInResult.Count>1 )
            {
                // Example: two screens with maximum plateIteration 3 and 3 pass; 3 and 4 throw.
                var maxPlateIterations = allInResult.Cast<XmlNode>().Select(x => GetMaxResultsAttributeSingleNode(x, "plateIteration"));
                if(maxPlateIterations.Distinct().Count()>1)
                {
                    throw new InvalidDataException("There are multiple /export/protocol/screen/evaluationResult nodes each with different max plateIteration");
                }
            }


            // Besides the reading type, this sets _kineticHandling to PlateIterationAsCycle for
            // kinetic imaging data.
            int readingType = DetermineReadingType(evaluationResults);

            importInfo = new ImportInfo(numMatrices, plateWidth, plateHeight, numPlates, readingType, false);
            return true;
        }

        /// <summary>
        /// Lazy iterator, one barcode per evaluationResult; the check only runs when the caller
        /// enumerates it. An evaluationResult with no plateBC, or with two different ones, throws
        /// InvalidDataException.
        /// </summary>
        private static IEnumerable<string> BuildBarCodesFromEvaluationResult(XmlNodeList evaluationResults)
        {
            foreach (XmlNode result in evaluationResults)
            {
                XmlNodeList barCodeNodes = GetEvaluationResultAllAttributesSingleNode(result, "plateBC");
                var distinct = barCodeNodes.Cast<XmlNode>().Select(n => n.Value).Distinct();
                if(distinct.Count()!=1)
                {
                    throw new InvalidDataException("1 distinct bar code is expected per evaluationResult in screen, i.e. Kaleido 2.0 ensures that there is only one plate inside each screen.");
                }

                yield return distinct.First();
            }
        }
        
        private static XmlNodeList GetOperationDataResultAllAttributesSingleNode(XmlNode measurementData, string attributeName)
        {
            // Collects the named attribute from every child of every operationData under one
            // measurementData, so all data points of a screen are compared.
            XmlNodeList barCodeNodes = measurementData.SelectNodes(string.Format("operationData/*/@{0}", attributeName));

            if (barCodeNodes == null)
            {
                throw new InvalidProgramException(string.Format("Attribute {0} not found in results", attributeName));
            }

            return barCodeNodes;
        }

        /// <summary>
        /// Lazy iterator yielding one barcode per measurementData, in document order, which becomes
        /// the plate order used for the numbered barcode parameters.
        /// </summary>
        private static IEnumerable<string> BuildBarCodesFromMeasurementData(XmlNodeList measurementDataNodes)
        {
            foreach (XmlNode measurementData in measurementDataNodes)
            {
                XmlNodeList barCodeNodes = GetOperationDataResultAllAttributesSingleNode(measurementData, "plateBC");

                var distinct = barCodeNodes.Cast<XmlNode>().Select(n => n.Value).Distinct();
                if (distinct.Count() != 1)
                {
                    throw new InvalidDataException("1 distinct bar code is expected per screen in screen, i.e. Kaleido 2.0 ensures that there is only one plate inside each screen.");
                }

                yield return distinct.First();
            }
        }

        /// <returns>The results nodes of the first result container of each result set</returns>
        private static IEnumerable<XmlNode> GetAllResultsNodesFirstResultContainer(XmlNodeList evaluationResult)
        {
            // Used only to tell whether imaging results exist at all; GetImagingInfo returns false
            // when this selection is null.
            return evaluationResult.SelectNodesFromNodeList("results/resultSet/resultContainer[1]/results");
        }

        private int DetermineReadingType(XmlNodeList evaluationResult)
        {
            // Reading type depends only on the plateIteration maximum; the iteration maximum is
            // read as well and must parse, or the method throws.
            int maxPlateIteration = GetMaxResultsAttribute(evaluationResult, "plateIteration");
            int maxIteration = GetMaxResultsAttribute(evaluationResult, "iteration");


            int readingType = 0;

            // A maximum of 0 or 1 means a single pass over the plate, so endpoint.
            if (maxPlateIteration == 1 || maxPlateIteration == 0)
            {
                readingType = 0; // Endpoint

            }
            else // maxPlateIteration > 1
            {
                // Each plate pass becomes one cycle; example: plateIteration values 1 to 4 become
                // cycles 0 to 3 in AddResult.
                _kineticHandling = KineticHandling.PlateIterationAsCycle;

                readingType = 1; // Kinetic

            }

            return readingType;
        }

        private static int GetMaxResultsAttribute(XmlNodeList evaluationResult, string attributeName)
        {
            var plateIterationNodes = GetEvaluationResultAllAttributes(evaluationResult, attributeName);
            var plateIterations = plateIterationNodes.Cast<XmlNode>().Select(n => int.Parse(n.Value));
            // Max on an empty sequence throws InvalidOperationException, so a result set without
            // this attribute anywhere ends the compatibility check as false.
            return plateIterations.Max();
        }
        private static int GetMaxResultsAttributeSingleNode(XmlNode evaluationResult, string attributeName)
        {
            var plateIterationNodes = GetEvaluationResultAllAttributesSingleNode(evaluationResult, attributeName);
            var plateIterations = plateIterationNodes.Cast<XmlNode>().Select(n => int.Parse(n.Value));
            // Same as GetMaxResultsAttribute but limited to one evaluationResult, used to compare
            // screens with each other.
            return plateIterations.Max();
        }

        private static XmlNodeList GetEvaluationResultAllAttributesSingleNode(XmlNode evaluationResult, string attributeName)
        {
            // Spans every resultSet and every resultContainer of the given evaluationResult, not
            // only the first container.
            var allAttributeNodes = evaluationResult.SelectNodes(string.Format("results/resultSet/resultContainer/results/*/@{0}", attributeName));

            if (allAttributeNodes == null)
            {
                throw new InvalidProgramException(string.Format("Attribute {0} not found in results", attributeName));
            }
            return allAttributeNodes;
        }

        private static IEnumerable<XmlNode> GetEvaluationResultAllAttributes(XmlNodeList evaluationResult, string attributeName)
        {
            var allAttributeNodes = evaluationResult.SelectNodesFromNodeList(string.Format("results/resultSet/resultContainer/results/*/@{0}", attributeName));

            if (allAttributeNodes == null)
            {
                throw new InvalidProgramException(string.Format("Attribute {0} not found in results", attributeName));
            }
            return allAttributeNodes;
        }

        /// <summary>
        /// Checks imaging first and standard second. The standard check runs last, so its barcode
        /// list and any kinetic handling it sets are what remain in the fields. The combined matrix
        /// count is the sum, imaging first. Example: 3 imaging parameters and 2 non-file standard
        /// results give 5 matrices.
        /// </summary>
        private bool IsCompatibleImagingAndStandardCombined(XmlDocument xmlDoc, string importScriptText, XmlNodeList evaluationResult, int plateWidth, int plateHeight, out ImportInfo importInfo)
        {
            ImportInfo imagingImportInfo;
            ImportInfo standardImportinfo;

            IsCompatibleImaging(evaluationResult, plateWidth, plateHeight, out imagingImportInfo);
            IsCompatibleStandard(xmlDoc, importScriptText, plateWidth, plateHeight, out standardImportinfo);

            if(standardImportinfo.ReadingType!=imagingImportInfo.ReadingType)
            {
                throw new InvalidDataException("The reading type differs in imaging and standard measurements");
            }

            if(standardImportinfo.NumPlates!=imagingImportInfo.NumPlates)
            {
                throw new InvalidDataException(string.Format("The number of plates in the imaging data ({0}) is different to the number of plates in the standard operations {1}",imagingImportInfo.NumPlates, standardImportinfo.NumPlates  ) );
            }

            // This order matches ImportDataStandardAndImaging only when imaging operationData
            // nodes come before standard ones in each screen.
            int numMatrices = imagingImportInfo.NumMatrices + standardImportinfo.NumMatrices;
            int readingType = imagingImportInfo.ReadingType;
            int numPlates = imagingImportInfo.NumPlates;

            // The kinetic time flag is fixed to false here, whatever the standard check read from
            // the import script.
            importInfo = new ImportInfo(numMatrices, plateWidth, plateHeight, numPlates, readingType, false);

            return true;
        }

        private static int GetNumMatricesToImportFromOperationData(XmlDocument xmlDoc)
        {
            var operationDataResultsNames = GetOperationDataPrimaryResultNames(xmlDoc);

            // Example: primary result names signal, file, signal count as 2 matrices; file entries
            // are imaging placeholders whose matrices come from the evaluation results.
            int numMatrices = operationDataResultsNames.Count(x => x != "file");

            return numMatrices;
        }


        /// <summary>
        /// Classifies by distinct primary result names of the first screen. Example: only file
        /// gives Imaging; only signal gives Standard; signal and file give StandardAndImaging. An
        /// empty set has no distinct names and falls through to Standard.
        /// </summary>
        private OperationDataType DeterimineOperationsDataType(XmlDocument xmlDoc)
        {
            var operationDataResultsNames = GetOperationDataPrimaryResultNames(xmlDoc);

            var distinct = operationDataResultsNames.Distinct().ToArray();

            if (distinct.Count() == 1)
            {
                switch (distinct[0])
                {
                    case "file":
                        return OperationDataType.Imaging;
                    default:
                        return OperationDataType.Standard;
                }
            }

            if (distinct.Contains("file"))
            {
                return OperationDataType.StandardAndImaging;
            }

            return OperationDataType.Standard;
        }

        private static IEnumerable<string> GetOperationDataPrimaryResultNames(XmlDocument xmlDoc)
        {
            // Looks only at the first screen and the first child of each operationData, so the
            // classification assumes every screen and data point share that layout.
            XmlNodeList allOperationDataFirstScreen = xmlDoc.SelectNodes("/export/protocol/screen[1]/measurementData/operationData/*[1]/*[@isPrimaryResult='true']");

            if (allOperationDataFirstScreen == null)
            {
                throw new InvalidDataException("No operation data elements found");
            }

            // ToList materialises the names so the callers can enumerate them more than once.
            return allOperationDataFirstScreen.Cast<XmlNode>().Select(x => x.Name).ToList();
        }

        /// <summary>
        /// Decides label-free from the protocol and the first operationData child. Without a
        /// label-free operation, the result is false and the biochemical flag stays false. With
        /// one, the isbiochemicalAssay flag is parsed, a signal child must be marked
        /// isPrimaryResult "true", and a signal and a reference child must both be present or the
        /// method throws.
        /// </summary>
        private static bool DetermineIsLabelFree(XmlDocument xmlDoc, IEnumerable<XmlNode> allOpearationDataChildNodes, out bool isBioChemicalAssay)
        {
            isBioChemicalAssay = false;

            //determine if operation is label free parent node
            XmlNode labelFreeParent = xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations/label-free");

            // Ordinary assays stop here, before the First call that would throw on an empty
            // operationData set.
            if (labelFreeParent == null)
            {
                return false;
            }
            else
            {
                XmlNode isBioChemicalAssayNode = xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations/label-free/isbiochemicalAssay");
                if (isBioChemicalAssayNode != null)
                {
                    // bool.Parse accepts True or False in any letter case, with surrounding white
                    // space, and throws on anything else, which IsCompatible reports as false.
                    isBioChemicalAssay = bool.Parse(isBioChemicalAssayNode.InnerText);
                }

                
                // By convention label free dataset has first a signal data set with AnalysisOperation set to false then followed by a reference dataset with AnalysisOperation set to true
                // they are contained in the same operationData node (operationData node just stands for readings per well for each dataPoint)

                // for this small bit of code the first XmlNode of a operationData node should be either signal of reference, signal is first always followed by reference if present
                XmlNode first = allOpearationDataChildNodes.Cast<XmlNode>().First();

                //first of operationData/dataPoint element
                XmlNode signal = first.SelectSingleNode("signal");
                if (signal != null)
                {
                    // normal assays do not have isPrimaryResult = false for 
                    // operationData/dataPoint/signal nodes, this is an indicator for labelfree
                    XmlAttribute isPrimaryResultAttribute = signal.Attributes["isPrimaryResult"];
                    // These early returns report not label-free even though a label-free operation
                    // exists, and they leave the biochemical flag as parsed above.
                    if (isPrimaryResultAttribute == null) return false;
                    if (isPrimaryResultAttribute.Value != "true") return false; // isPrimaryResult should ALWAYS be true for signal
                }

                //second data element operationData/dataPoint/reference
                XmlNode reference = first.SelectSingleNode("reference");

                // if there is a signal node then there must always be a reference node for lablefree datasets
                bool isLabelFree = signal != null && reference != null;

                // Reached when the label-free operation exists but signal, reference or both are
                // missing from the first data point.
                if (isLabelFree == false)
                {
                    throw new InvalidDataException("/export/protocol/measurementSequence/operations/label-free element is present, but there are no signal or reference nodes under operation data nodes.");
                }

                return isLabelFree;
            }
        }


        /// <summary>
        /// Parses the import script text as its own XML document; without a KineticTimeIsCycle
        /// element the flag is false. The element's text must be an integer: 1 gives true, any
        /// other integer gives false, and non-integer text throws, which IsCompatible turns into
        /// false.
        /// </summary>
        private bool IsKineticTimeCycle(string importScriptText)
        {
            var xml = new XmlDocument();
            xml.LoadXml(importScriptText);
            XmlNode kineticTimeIsCycle = xml.SelectSingleNode("/ImportScript/Params/KineticTimeIsCycle");
            if (kineticTimeIsCycle == null) return false;
            return int.Parse(kineticTimeIsCycle.InnerText) == 1;
        }

        private static int MaxPlateIteration(IEnumerable<XmlNode> allOpearationDataChildNodes)
        {
            // A child without the attribute yields a null XmlAttribute, and MaxAttributeString
            // then throws on it.
            return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "plateIteration");



        }

        private static int MaxIteration(IEnumerable<XmlNode> allOpearationDataChildNodes)
        {
            return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "iteration");
        }

        private static int MaxNumOperationDataChildNodeAttribute(IEnumerable<XmlNode> allOpearationDataChildNodes, string attributeName)
        {
            // The attribute is read from the operationData children themselves, not from nested
            // elements.
            var attributes = from x in allOpearationDataChildNodes select x.Attributes[attributeName];
            return MaxAttributeString(attributes);
        }

        private static int MaxAttributeString(IEnumerable<XmlAttribute> allAttributes)
        {
            var allattributeIntValues = from n in allAttributes select int.Parse(n.Value);
            // Throws InvalidOperationException when no nodes were passed, since Max has no value
            // for an empty int sequence.
            return allattributeIntValues.Max();
        }

        public List<AdditionalParam> AdditionalParams
        {
            get
            {
                // Null until Import has run SetupAdditionalParam; rebuilt on each Import.
                return _additionalParams;
            }
        }

        /// <summary>
        /// Loads the document, makes sure _importInfo exists, numbers the screens, builds the
        /// additional parameters and then writes the results. BuildScreenGuids must run before the
        /// results are enumerated, because plate numbers are looked up from it. The result
        /// sequences are lazy, so parsing happens inside the foreach, within the try. Only
        /// InvalidDataException turns into false; other exceptions reach the caller.
        /// </summary>
        public bool Import(IReadings readings, string toImportFilePath, string importScriptText, out string[] definedMatrixNames)
        {
            // calling isCompatible prefills _importInfo so that import can use the information
            definedMatrixNames = null;
            
            XmlDocument xmlDoc;
            LoadFileToImport(toImportFilePath, out xmlDoc);

            if (_importInfo == null)
            {
                
                ImportInfo info;
                // If this check fails, _importInfo stays null and the private Import throws
                // InvalidProgramException, which the catch below does not handle.
                IsCompatible(toImportFilePath, importScriptText, out info);
            }

            try
            {
                BuildScreenGuids(xmlDoc);

                SetupAdditionalParam(toImportFilePath, xmlDoc);

                // Reads from the cached _xmlDoc, which LoadFileToImport has just set to the same
                // document as xmlDoc.
                IEnumerable<IEnumerable<ImportedResult>> matrices = Import(out definedMatrixNames, _xmlDoc);
                int addedResults = 0;
                int plateNum = 0;

                // Each outer item is one matrix already merged across plates; the counter named
                // plateNum goes up once per matrix and is passed to AddResult as its zMatrix
                // index.
                foreach (IEnumerable<ImportedResult> matrix in matrices)
                {
                    
                    // Built per matrix, so lookup-list cycle numbers count only the distinct
                    // iteration pairs of that matrix.
                    var distinctIteratonResults = BuildIterationResultList(matrix);

                    foreach (ImportedResult result in matrix)
                    {
                        // NaN comes from unparsable readings in ImportReading; such wells are left
                        // without a value rather than stopping the import.
                        if (double.IsNaN(result.Result)) continue;
                        AddResult(readings, result, plateNum, distinctIteratonResults);
                        addedResults += 1;
                    }

                    plateNum++;
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Any value starting with "ABS" in upper case maps to Absorbance before the switch; other
        /// values are matched after ToUpper. Example: "abs" reaches the switch as "ABS", while
        /// "ABS340" takes the prefix branch. An unknown abbreviation throws
        /// NotImplementedException, which Import does not catch.
        /// </summary>
        private string ExpandTechnologyAbbreviation(string abbreviation)
        {            
            string expanded;
            if (abbreviation.StartsWith("ABS"))
            {
                expanded = "Absorbance";
            }
            else
            {
                switch (abbreviation.ToUpper())
            {
                    case "FI":
                        expanded = "Fluorescence Intensity";
                    break;

                case "LUM":
                    expanded = "Luminescence";
                break;

                case "ALPHA":
                    expanded = "Alpha";
                break;

                case "TRF":
                        expanded = "Time-Resolved Fluorescence";
                break;

                    case "ABS":
                        expanded = "Absorbance";
                        break;

                case "LF":
                        expanded = "Label-Free";
                    break;

                case "IMG":
                        expanded = "Imaging";
                    break;

                default:
                        throw new NotImplementedException(string.Format("{0} abbreviation not recognised.", abbreviation));
                }
            }

            return expanded;
        }

        private void SetupAdditionalParam(string toImportFilePath, XmlDocument xmlDoc)
        {            
            XmlNode protocol = xmlDoc.SelectSingleNode("/export/protocol");
            // Any missing protocol attribute or plate node makes the Value access throw a
            // NullReferenceException out of Import.
            string guid = protocol.Attributes["guid"].Value;
            string name = protocol.Attributes["name"].Value;
            string owner = protocol.Attributes["owner"].Value;
            string plateTypeName = protocol.SelectSingleNode("plateType/@name").Value;

            
            // Example: wellsX 24 and wellsY 16 give "24x16".
            string plateDimensionString = string.Format("{0}x{1}", protocol.SelectSingleNode("plateMap/@wellsX").Value, protocol.SelectSingleNode("plateMap/@wellsY").Value);
            
                //taking all techAbbr for each operationData and creating a list of flexiassay name for them
            var techAbbrv = from x in xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData/@technologyAbreviation").Cast<XmlNode>() select x.Value;
            // Duplicates collapse so a technology used by many operations or screens appears once
            // in the list.
            var techAbbreviationDistinct = techAbbrv.Distinct();
            
            // Example: abbreviations FI, LUM, FI give "Fluorescence Intensity, Luminescence", to
            // which the reading type text is then added.
            string technologies = string.Join(", ", techAbbreviationDistinct.Select(abbrv => ExpandTechnologyAbbreviation(abbrv)));

            string readingType = string.Format("{0} ({1})", technologies, _importInfo.ReadingTypeAsString);

            // Keeps only the file name without folder or extension; example: "run1.xml" gives
            // "run1".
            string fileNameAndExt = Path.GetFileNameWithoutExtension(toImportFilePath);


            _additionalParams = new List<AdditionalParam> 
                { 
                    new AdditionalParam("FileName","Measurement Data File:", toImportFilePath),
                    new AdditionalParam("MainFileName","Main File Name:", fileNameAndExt),
                    new AdditionalParam("ProtocolName","Protocol Name:", name),
                    new AdditionalParam("MeasurementSignature","Measurement Signature:", guid),
                    new AdditionalParam("ScreenProtocolOwner","Screen Protocol Owner:", owner),
                    new AdditionalParam("PlateTypeName","Plate Type:", plateTypeName),
                    new AdditionalParam("PlateDimensions","Plate Dimensions:", plateDimensionString),
                    new AdditionalParam("Technologies","Technologies:", readingType),
                }; 
            

            // A single plate takes its barcode from the first data point in the document and trims
            // trailing white space. Several plates use the cached barcode list as is, numbered
            // from 1 in list order.
            if (_importInfo.NumPlates == 1)
            {
                string barcode = xmlDoc.SelectSingleNode("/export/protocol/screen/measurementData/operationData/*[1]/@plateBC").Value.TrimEnd();
                _additionalParams.Add(new AdditionalParam("PlateBarcode", "Barcode:", barcode));
            }
            else
            {
                if(_platesBarCodeList==null)
                {
                    throw new NotImplementedException("Plates Barcode information not setup");
                }

                // The barcode list comes from the last compatibility check, so its length must
                // agree with the plate count in _importInfo.
                if(_importInfo.NumPlates!=_platesBarCodeList.Count )
                {
                    throw new InvalidProgramException("Unexpected number of plates/barcodes");
                }

                // Num plates can be retrieved from import (this is the number of evaluation results)
                // get the plate num from iterating through the evaluation results screen nodes
                int addPlateNum = 1;
                foreach(string barCode in _platesBarCodeList)
                {
                    // Example: three plates give the keys Plate1Barcode, Plate2Barcode and
                    // Plate3Barcode.
                    _additionalParams.Add(new AdditionalParam(string.Format("Plate{0}Barcode",addPlateNum), string.Format("Plate {0} Barcode:", addPlateNum), barCode));
                    addPlateNum++;
                }
            }
        }

        /// <summary>
        /// Returns null unless the data is kinetic with IterationLookupList handling, the only case
        /// in which AddResult reads the list. Distinct compares only plateIteration and iteration,
        /// and keeps the order in which pairs first appear. Example: pairs (1,1), (1,2), (2,1),
        /// (1,1) give a three-entry list, so (2,1) becomes cycle 2.
        /// </summary>
        private List<IterationResult> BuildIterationResultList(IEnumerable<ImportedResult> matrix)
        {
            if (_importInfo.IsReadingTypeKinetic == false)
                return null;

            if (_kineticHandling != KineticHandling.IterationLookupList)
                return null;

            // New IterationResult objects are built here so that Distinct compares plain iteration
            // pairs and not the ImportedResult subclass, whose type check in Equals would never
            // match an IterationResult.
            var matrixIterations = from result in matrix select new IterationResult(result.PlateIteration, result.Iteration, result.PlateIterationStart);
            var distinctIteratonResults = matrixIterations.Distinct();

            return distinctIteratonResults.ToList();
        }

        private void AddResult(IReadings readings, ImportedResult result, int zMatrix, List<IterationResult> iterationResultList)
        {
            // Position and PlateNum are 1-based in ImportedResult and shifted to the zero-based
            // indices the readings helpers take.
            int position = result.Position - 1;
            int plateNum = result.PlateNum - 1;
            double value = result.Result;
            
            // Endpoint results carry no iteration or time, so they go straight in by plate, matrix
            // and well.
            if (_importInfo.IsReadingTypeEndpoint)
            {
                MisNet.ReadingsHelpers.AddEndpoint(readings, value, plateNum, zMatrix, position);
            }
            else if (_importInfo.IsReadingTypeKinetic)
            {
                int cycle;
                switch (_kineticHandling)
                {
                    case KineticHandling.Undefined:
                        throw new InvalidProgramException();
                    case KineticHandling.IterationsAsCycle:
                            // Example: iteration 3 becomes cycle 2.
                            cycle = result.Iteration - 1;
                        break;
                    case KineticHandling.PlateIterationAsCycle:
                            cycle = result.PlateIteration - 1;
                        break;
                    case KineticHandling.IterationLookupList:
                        {
                            if (iterationResultList == null)
                            {
                                throw new InvalidProgramException();
                            }

                            // Matching uses iteration and plateIteration, the same pair
                            // BuildIterationResultList made distinct, so every result of the
                            // matrix finds its entry.
                            int foundIRIndex = iterationResultList.FindIndex(x => x.Iteration == result.Iteration && x.PlateIteration == result.PlateIteration );

                            if (foundIRIndex == -1)
                            {
                                throw new InvalidProgramException();
                            }

                            cycle = foundIRIndex;

                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                int time = result.Time;

                // Times are read as milliseconds; example: 2500 becomes 2.5 seconds.
                double timeInSeconds = time / 1000.0;

                AddKineticResult(readings, plateNum, zMatrix, value, timeInSeconds, position, cycle);
            }
            else if (_importInfo.IsReadingTypeSpectral)
            {
                // ImportData stores the wavelength in Time and the scan step index in Iteration.
                // Example: start 400, step 10 and wavelength 420 give time 420 and cycle 2.
                double timeInSeconds = result.Time;
                int iteration = result.Iteration - 1;
                AddKineticResult(readings, plateNum, zMatrix, value, timeInSeconds, position, iteration);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        private static DateTime ParseDateTimeString(string dateTimeString)
        {

            // RoundtripKind keeps the DateTime kind given by the text, such as UTC for a trailing
            // Z; text without zone information gives an Unspecified kind.
            const DateTimeStyles roundTripStyles = DateTimeStyles.RoundtripKind;

            return DateTime.Parse(dateTimeString,null, roundTripStyles);
        }

        /// <summary>
        /// When the script sets KineticTimeIsCycle, the time is dropped and the readings helper is
        /// given only the cycle number.
        /// </summary>
        private void AddKineticResult(IReadings readings, int zPlateNumber, int zMatrix, double reading, double timeInSeconds, int zWellNumber, int zCycleNum)
        {
            if (_importInfo.KineticTimeIsCycle == false)
            {
                MisNet.ReadingsHelpers.AddKineticWithTime(readings, reading, timeInSeconds, zPlateNumber, zMatrix, zWellNumber, zCycleNum);
            }
            else
            {
                MisNet.ReadingsHelpers.AddKineticWithTimeAsCycle(readings, reading, zPlateNumber, zMatrix, zWellNumber, zCycleNum);
            }
        }

        /// <summary>
        /// Parses the file only when no document is cached or the path differs from the cached one,
        /// so the same path is never read twice. A file changed on disk between the two calls is
        /// not reread. Setting XmlResolver to null stops Load from fetching external resources such
        /// as DTDs. Load errors propagate; IsCompatible catches them, Import does not.
        /// </summary>
        private void LoadFileToImport(string toImportFilePath, out XmlDocument xmlDoc)
        {
            bool load = true;
            if (_xmlDoc != null)
            {
                if (_loadedToImportFilePath == toImportFilePath)
                {
                    load = false; // already loaded
                }
            }

            if (load == true)
            {
                _xmlDoc = new XmlDocument();
                _xmlDoc.XmlResolver = null;
                _xmlDoc.Load(toImportFilePath);
                _loadedToImportFilePath = toImportFilePath;
            }

            xmlDoc = _xmlDoc;
        }

        /// <summary>
        /// Needs the _importInfo and _operationData computed by IsCompatible on the same file.
        /// </summary>
        private IEnumerable<IEnumerable<ImportedResult>> Import(out string[] definedMatrixNames, XmlDocument xmlDoc)
        {
            if (_importInfo == null)
            {
                throw new InvalidProgramException("This import scripts requires IsCompatible to have been called first.");
            }
            
            switch (_operationData)
            {

                // Imaging-only files go through the combined path too, since its loop handles
                // screens that hold only imaging operationData.
                case OperationDataType.Imaging:
                case OperationDataType.StandardAndImaging:
                    return ImportDataStandardAndImaging(out definedMatrixNames, xmlDoc);
                    
                case OperationDataType.Standard:
                    return ImportDataStandard(out definedMatrixNames, xmlDoc);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Walks each screen's operationData in document order and assigns zero-based matrix slots.
        /// An imaging operation takes the next list from _imagingResultSetMatrixNames and one slot
        /// per parameter. A standard one takes one slot, or two for biochemical label-free data.
        /// Example: an IMG operation with 2 parameters followed by FI gives slots 0 and 1 for
        /// imaging and 2 for FI. Slots restart at 0 for every screen, so equal slots line up across
        /// plates.
        /// </summary>
        private IEnumerable<IEnumerable<ImportedResult>> ImportDataStandardAndImaging(out string[] definedMatrixNames, XmlDocument xmlDoc)
        {
            XmlNodeList evaluationResults = GetEvaluationResultNode(xmlDoc);

            List<string> imagingHeaderNames;

            if(GetImagingInfo(evaluationResults, out imagingHeaderNames)==false)
            {
                throw new InvalidDataException("Unexpected imaging format.");
            }

            // Plate numbers here come from screen order, the same order BuildScreenGuids records,
            // so container plate numbers and data point plate numbers agree.
            XmlNodeList screens = xmlDoc.SelectNodes("/export/protocol/screen");

            List<string> matrixNames = new List<string>();
            List<ResultsForMatrixOfPlate> matrixResults = new List<ResultsForMatrixOfPlate>();
            
            int plateNum = 1;
            foreach (XmlNode screen in screens)
            {
                XmlNodeList operationDatas = screen.SelectNodes("measurementData/operationData");

                int imagingMatrixBase = 0;
                int matrixBase = 0;
                
                foreach ( XmlNode operationData in operationDatas )
                {
                    if(IsOperationDataNodeImaging(operationData))
                    {
                        XmlNodeList dataPointsNodes = GetDataPointsNodesForImaging(operationData);

                        // An imaging operation without a matching calculation takes no slot and
                        // does not consume a name list.
                        if(dataPointsNodes==null)
                        {
                            continue;
                        }

                        // The index counts the imaging operations used so far on this screen and
                        // selects the name list read from the first screen's result sets.
                        string[] matrixNamesForResultSet = _imagingResultSetMatrixNames[imagingMatrixBase].ToArray();

                        ImportAllImagingResultsForAnalysis(plateNum, matrixBase, dataPointsNodes, matrixResults, matrixNamesForResultSet   );

                        matrixBase += matrixNamesForResultSet.Length;
                        imagingMatrixBase++;
                        
                        // Names are collected from the first screen only, because every plate
                        // reuses the same slot layout.
                        if(plateNum==1)
                        {
                            foreach (string matrixName in matrixNamesForResultSet)
                            {
                                matrixNames.Add(matrixName);
                            }
                        }
                    }
                    else // Standard data
                    {
                        XmlNodeList dataPointsNodes = GetDataPointsNodesStandard(operationData);
                        // Standard results are materialised at once by ToArray, while the imaging
                        // results added above stay lazy until Import enumerates them.
                        ImportResultsToMatrixResults(matrixResults, dataPointsNodes, matrixBase, plateNum, true);
                        matrixBase++;

                        if (_isLabelFreeBioChemicalAssay == true)
                        {
                            ImportResultsToMatrixResults(matrixResults, dataPointsNodes, matrixBase, plateNum, false);
                            matrixBase++;
                        }

                        if (plateNum == 1)
                        {
                            AddMatrixNameFromDataNodeStandard(operationData, matrixNames);
                        }
                    }
                }

                plateNum++;
                
            }

            definedMatrixNames = matrixNames.ToArray();

            return MergeMatrixResults(matrixResults);
        }

        /// <summary>
        /// Lazy filter over the data points of one result set; a node without an AnalysisParameter
        /// attribute makes the comparison throw a NullReferenceException.
        /// </summary>
        public static IEnumerable<XmlNode> NodesFromNodeListWithAnalysisParameter(XmlNodeList nodeList, string analysisParameterValue )
        {
            foreach (XmlNode node in nodeList)
            {
                
                if(node.Attributes["AnalysisParameter"].Value!=analysisParameterValue)
                {
                    continue;
                }
                
                yield return node;
            }
        }

        private void ImportAllImagingResultsForAnalysis(int plateNum, int matrixBase, XmlNodeList dataPointsNodes, List<ResultsForMatrixOfPlate> matrixResults, string[] matrixNamesForResultSet)
        {
            // Each parameter takes the next consecutive slot from matrixBase, stored 1-based in
            // the container.
            int matrixNum = matrixBase;
            foreach (string analysisParameter in matrixNamesForResultSet)
            {
                var dataPointNodes = NodesFromNodeListWithAnalysisParameter(dataPointsNodes, analysisParameter);

                // ImportResults is a lazy iterator, so the well data is parsed only when Import
                // walks the merged matrices.
                IEnumerable<ImportedResult> results = ImportResults(dataPointNodes, matrixNum, true);
                matrixResults.Add(new ResultsForMatrixOfPlate(results, plateNum, matrixNum + 1));
                matrixNum++;
            }
        }

        private static bool IsOperationDataNodeImaging(XmlNode operationDataNode)
        {
            const string imagingTechnologyAbbreviation = "IMG";
            // Exact, case-sensitive comparison; an operationData without technologyAbreviation
            // throws here.
            return operationDataNode.Attributes["technologyAbreviation"].Value == imagingTechnologyAbbreviation;
        }

        /// <summary>
        /// Returns the matrix names of the current plate (i.e. namely the measurement name of the measurement)
        /// </summary>
        /// <param name="definedMatrixNames">Returns the matrix names of the current plate (i.e. namely the measurement name of the measurement)</param>
        /// <returns>Multiple sets (e.g. IEnumerable&lt;ImportedResult&gt;[]) of results (IEnumerable&lt;ImportedResult&gt;) of a PRVision plate ready to be imported.</returns>
        private IEnumerable<IEnumerable<ImportedResult>> ImportDataStandard(out string[] definedMatrixNames, XmlDocument xmlDoc)
        {            
            // Already excludes operationData whose first child's primary result is a file element,
            // across all screens in document order.
            var operationDataNodes=GetOperationDataNodesToImport(xmlDoc);

            if(operationDataNodes==null)
            {
                throw new InvalidDataException("There is no operationData element at /export/protocol/screen/measurementData/operationData");
            }

            // Must run before the results are parsed, since ImportData indexes _wavelengthInfo by
            // target matrix for scan data.
            if(_isWavelengthScan)
            {
                SetupWavelengthScanInfo(xmlDoc);
            }

            List<string> matrixNames = new List<string>();
            // matrixNum => matrixResult
            // matrixResult['matrixNum'] => list<ImportedResult> all results for matrix
            var matrixResults = new List<ResultsForMatrixOfPlate>();

            int matrixNum = 0;
            int lastPlateNum = -1;

            foreach (XmlNode operationDataNode in operationDataNodes)
            {
                // Plate number comes from the screen guid's position, so BuildScreenGuids must
                // have run.
                int plateNum = GetPlateNumberFromOperationData(operationDataNode);
                
                //on the next plate num always reset the matrixnum if the matrixNum was incremented outside this loop
                if (plateNum != lastPlateNum)
                {
                    // Example: two screens each with FI then LUM give matrices 0 and 1 for plate 1
                    // and again 0 and 1 for plate 2, which MergeMatrixResults then joins by
                    // matrix.
                    matrixNum = 0;   
                    lastPlateNum = plateNum;
                }
                
                XmlNodeList dataPointsNodes = GetDataPointsNodesStandard(operationDataNode);

                // Matrix slots are zero-based here and stored 1-based in the container.
                ImportResultsToMatrixResults(matrixResults, dataPointsNodes, matrixNum, plateNum, true);
                matrixNum++;

                // Biochemical label free assays also import the reference data
                if (_isLabelFreeBioChemicalAssay == true)
                {
                    // Reads the reference child of the same data points into the slot right after
                    // the signal matrix.
                    ImportResultsToMatrixResults(matrixResults, dataPointsNodes, matrixNum, plateNum, false);
                    matrixNum++;
                }
                
                // build static matrix names
                if (plateNum == 1)
                {
                    // Names come from the first plate only, in the order that plate's operations
                    // were met.
                    AddMatrixNameFromDataNodeStandard(operationDataNode, matrixNames);
                }
            }

            definedMatrixNames = matrixNames.ToArray();
            return MergeMatrixResults(matrixResults);            
        }

        private void ImportResultsToMatrixResults(List<ResultsForMatrixOfPlate> matrixResults, XmlNodeList dataPointsNodes, int zTargetMatrix, int plateNum, bool usePrimaryData)
        {
            // ToArray parses every data point of this operation now, so a malformed data point
            // throws during Import's enumeration of the merged matrices.
            ImportedResult[] newResults = ImportResults(dataPointsNodes, zTargetMatrix, usePrimaryData).ToArray();
            
            //starting at 0 but must start at 1 for matrixNums in ResultsForMatrixOfPlate struct (this is a convention for MisNet)
            matrixResults.Add(new ResultsForMatrixOfPlate(newResults, plateNum, zTargetMatrix + 1)); 
        }
        
        /// <summary>
        /// Yields one merged sequence per matrix number from 1 to the highest number present; a
        /// missing number yields an empty sequence. This is an iterator, so an empty container list
        /// makes Max throw InvalidOperationException only when Import starts enumerating, and
        /// Import does not catch that type.
        /// </summary>
        private IEnumerable<IEnumerable<ImportedResult>> MergeMatrixResults(List<ResultsForMatrixOfPlate> matrixResults)
        {
            // create a containers of distinct results for matrix field
            var matrixNums = (from result in matrixResults select result.MatrixNum).Distinct().ToArray();

            // Numbers are 1-based, so the highest number is also the count of matrices yielded.
            int numMatrices = matrixNums.Max();
            
            // iterate through each container and get all the results from all plates, then consolidate them into the single 
            // equivalent matrix from across the plates
            for (int matrix = 1; matrix <= numMatrices; matrix++)
            {
                // Example: containers for matrix 1 from plates 1 and 2 become one sequence, plate
                // 1 results first, because containers are scanned in the order they were added.
                IEnumerable<ImportedResult> results = MergePlatesDataForMatrix(matrix, matrixResults);
                yield return results;
            }
        }

        private IEnumerable<ImportedResult> MergePlatesDataForMatrix(int matrix, List<ResultsForMatrixOfPlate> matrixResults)
        {
            foreach (ResultsForMatrixOfPlate container in matrixResults)
            {
                if (container.MatrixNum != matrix)
                {
                    continue;
                }

                foreach (var result in container.Results)
                {
                    yield return result;
                }
            }
        }
        
        /// <summary>
        /// Adds one name per matrix this operation creates. Example: operationName Read1 gives
        /// "Read1", or "Signal (Read1)" and "Reference (Read1)" for a biochemical label-free assay.
        /// This matches the one or two slots the import loops assign.
        /// </summary>
        private void AddMatrixNameFromDataNodeStandard(XmlNode operationDataNode, List<string> matrixNames)
        {
            XmlNode operationNameNode = operationDataNode.SelectSingleNode("@operationName");
            // SelectSingleNode returns null when the attribute is absent, which becomes an
            // InvalidDataException and makes Import return false.
            if (operationNameNode == null)
            {
                throw new InvalidDataException("No operationName attribute defined");
            }

            string operationName = operationNameNode.Value;

            string name;

            if (_isLabelFreeBioChemicalAssay == true)
            {
                name = string.Format("Signal ({0})", operationName);
            }
            else
            {
                name = operationName;
            }

            matrixNames.Add(name);

            if (_isLabelFreeBioChemicalAssay == true)
            {
                matrixNames.Add(string.Format("Reference ({0})", operationName));
            }
        }

        private static IEnumerable<XmlNode> GetOperationDataNodesToImport(XmlDocument xmlDoc)
        {
            // Spans every screen, so the standard import sees all plates' operations in document
            // order.
            XmlNodeList operationDataNodes = xmlDoc.SelectNodes("/export/protocol/screen/measurementData/operationData");

            // sort of junk that should not exist if they clean the xml up

            foreach (XmlNode operationData in operationDataNodes)
            {
                // Only the first child's primary result decides the type; a child with no primary
                // result gives null here and the Name access throws.
                XmlNode testIfFileTechologyNode = operationData.SelectSingleNode("*[1]/*[@isPrimaryResult='true']");

                // These file operations have no readings of their own; in combined files their
                // data is read from the evaluation results.
                if (testIfFileTechologyNode.Name == "file")
                {
                    continue; // this is the file that PRVision uploads
                }

                yield return operationData;
            }
        }

        private static IEnumerable<XmlNode> GetAnalysisParametersFirstResultContainerFirstResults(XmlNodeList evaluationResult)
        {
            // Only the first container and its first results element are read, matching how
            // GetImagingInfo picks names.
            return evaluationResult.SelectNodesFromNodeList("results/resultSet/resultContainer[1]/results[1]/*/@AnalysisParameter");
        }


        /// <summary>
        /// Data points are the children whose local name starts with dp, such as dpStats; other
        /// children of operationData are ignored.
        /// </summary>
        private static XmlNodeList GetDataPointsNodesStandard(XmlNode operationDataNode)
        {
            // extract common dataPoint nodes from operationData/*[instance of dp*] all underlying measurements are called dataPointxxxx, i.e. operationData/*[instance of dp*]
            XmlNodeList dataPointsNodes = operationDataNode.SelectNodes("*[starts-with(local-name(),'dp')]");

            if (dataPointsNodes == null)
            {
                throw new InvalidDataException(string.Format("There are no dataPoint nodes {0} under /export/protocol/screen/measurementData/operationData", new object[]{}));
            }

            return dataPointsNodes;
        }

        private static XmlNodeList GetDataPointsNodesForImaging(XmlNode operationDataNode)
        {
            // The operationName links this operation to the calculation of the same name, then to
            // the resultSet whose source is that calculation's name, and finally to that set's
            // first container results.
            string operationName = operationDataNode.Attributes["operationName"].Value;

            // link this operation data enttity with an evaluation result entity (links this operation element 
            // because its the source of the imaging data, the evlaution results are the result of ips of image files
            // create from exports directly from kaleido)
            // i.e. find the appropriate syncfile source
            // XamlImagingSyncFile > EvaluationResult > resultContainer (same as ImageSyncFile docs)
            // /export/protocol/screen/evaluationResult > ...
            XmlNode evaluationResult = operationDataNode.ParentNode.ParentNode.SelectSingleNode("evaluationResult");

            // Two ParentNode steps lead from operationData through measurementData to the screen,
            // whose own evaluationResult is used.
            if (evaluationResult == null)
            {
                throw new InvalidDataException("Missing evaluationResult node for imaging data");
            }

            // get image file name from kaleido
            XmlNode calculation = evaluationResult.SelectSingleNode(string.Format("appliedSequence/evaluationSequence/calculations/calculation[@operationName=\"{0}\"]", operationName));

            // A missing calculation is not an error; the caller skips the operation and assigns it
            // no matrix slot.
            if (calculation == null)
            {
                return null;
            }

            string calculationName = calculation.Attributes["name"].Value;

            // get all the results from the source (file resource node) evaluation resource node
            XmlNode imagingResults = evaluationResult.SelectSingleNode(string.Format("results/resultSet[@source=\"{0}\"]", calculationName));

            //result node from results
            //                 <result resultType="ips" xsi:type="Results_ips" plateIteration="1" timeToRead="6210" excitationFilter="n.s." emissionFilter="n.s." cameraExposure="200ms" fStop="n.s." focalDistance="n.s." lightFilter="n.s." PlateID="MT001-HU" total="11057766" numObjs="918" avg="3375.619" min="0.0" cnfobjs="911" max="787880.0">
            //                            <SingularResults>
            //                                <dpStats wellId="A1" Density="0.004996" Area="256.138092" Intensity="1377.994261" Max="16299" Min="352" plateIterationStart="2014-02-13T03:05:10.351" PlateName="22-Well" />
            // /export/protocol/screen/evaluationResult/results/resultSet/resultContainer/result/resultDataTable/rowset/
            XmlNode dataTable = imagingResults.SelectSingleNode("resultContainer/results");
            // Data points are taken from the first results element of the first container only,
            // the same element the matrix names were read from.
            XmlNodeList dataPointsNodes = dataTable.SelectNodes("*[starts-with(local-name(),'dp')]");

            if (dataPointsNodes == null)
            {
                throw new InvalidDataException(string.Format("There are no dataPoint nodes {0} under /export/protocol/screen/evaluationResult/results/resultSet", new object[]{}));
            }

            return dataPointsNodes;

        }

        /// <summary>
        /// Lazy, one ImportedResult per data point, in node order; used by the standard path, where
        /// the caller materialises it.
        /// </summary>
        private IEnumerable<ImportedResult> ImportResults(XmlNodeList dataPointsNodes, int targetMatrix, bool isPrimary)
        {
            foreach (XmlNode dataPointsNode in dataPointsNodes)
            {
                ImportedResult result = ImportData(dataPointsNode, targetMatrix, isPrimary);
                yield return result;

            }
        }

        /// <summary>
        /// Same as the XmlNodeList overload but over the filtered imaging nodes, whose filter also
        /// runs lazily.
        /// </summary>
        private IEnumerable<ImportedResult> ImportResults(IEnumerable<XmlNode> dataPointsNodes, int targetMatrix, bool isPrimary)
        {
            foreach (XmlNode dataPointsNode in dataPointsNodes)
            {
                ImportedResult result = ImportData(dataPointsNode, targetMatrix, isPrimary);
                yield return result;
            }
        }

        /// <summary>
        /// Holds the start, end and step of one wavelength scan, one per scan matrix in protocol
        /// order.
        /// </summary>
        private class WavelengthInfo
        {
            private readonly int _start;
            private readonly int _end;
            private readonly int _step;
            private readonly int _num;

            public WavelengthInfo(int start, int end, int step)
            {
                _start = start;
                _end = end;
                _step = step;
                
                // Integer division of the span by the step; example: 400 to 700 in steps of 10
                // gives 30. A step of 0 throws DivideByZeroException here, before ImportData's own
                // step check.
                _num = (Math.Abs(end - start)) / (step);
            }

            public int Start
            {
                get
                {
                    return _start;
                }
            }

            public int End
            {
                get
                {
                    return _end;
                }
            }

            public int Step
            {
                get
                {
                    return _step;
                }
            }

            public int Num
            {
                get
                {
                    return _num;
                }
            }
        }

        /// <summary>
        /// One kinetic (plateIteration, iteration) pair; equality ignores PlateIterationStart, so
        /// two reads of the same pair with different start times count as one.
        /// </summary>
        public class IterationResult
        {
            private readonly int _plateIteration;
            private readonly int _iteration;
            private readonly string _plateIterationStart;

            public IterationResult(int plateIteration, int iteration, string plateIterationStart)
            {
                _plateIteration = plateIteration;
                _iteration = iteration;
                _plateIterationStart = plateIterationStart;
            }

            public int PlateIteration
            {
                get
                {
                    return _plateIteration;
                }
            }

            public string PlateIterationStart
            {
                get
                {
                    return _plateIterationStart;
                }
            }

            public int Iteration
            {
                get
                {
                    return _iteration;
                }
            }

            public override string ToString()
            {
                return string.Format("PlateIteration: {0} Iteration: {1}", PlateIteration, Iteration);
            }

            public override bool Equals(object obj)
            {
                // The exact type check means an IterationResult never equals an ImportedResult,
                // even with the same iteration pair.
                if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }

                var that = obj as IterationResult;
                return (Iteration == that.Iteration && PlateIteration == that.PlateIteration);
            }

            public override int GetHashCode()
            {
                // Consistent with Equals, since equal pairs give equal hashes; swapped pairs such
                // as (1,2) and (2,1) share hash 3 but stay unequal.
                return Iteration ^ PlateIteration;
            }
        }

        /// <summary>
        /// One parsed data point: plate number and well position, both 1-based, plus the reading
        /// and, for kinetic or scan data, iteration values and a time.
        /// </summary>
        private class ImportedResult : IterationResult
        {
            private readonly int _plateNum;
            private readonly int _position;
            private readonly double _result;
            private readonly int _time;
            
            /// <summary>
            /// Endpoint constructor; iteration fields and time are set to -1 because endpoint
            /// results never use them.
            /// </summary>
            public ImportedResult(int plateNum, int position, double result) : base(-1, -1, null)
            {
                _plateNum = plateNum;
                _position = position;
                _result = result;
                _time = -1;
            }

            public ImportedResult(int plateNum, int position, double result, int plateIteration, int iteration, int time, string plateIterationStart)
                : base(plateIteration, iteration, plateIterationStart)
            {
                _plateNum = plateNum;
                _position = position;
                _result = result;
                _time = time;
            }

            public int Position
            {
                get
                {
                    return _position;
                }
            }


            public double Result
            {
                get
                {
                    return _result;
                }
            }
            
            public int Time
            {
                get
                {
                    return _time;
                }
            }

            public int PlateNum
            {
                get
                {
                    return _plateNum;
                }
            }
        }

        /// <summary>
        /// The results of one matrix on one plate, waiting to be merged by matrix number.
        /// </summary>
        private class ResultsForMatrixOfPlate
        {
            internal int PlateNum { get; private set; }
            internal int MatrixNum { get; private set; }
            internal IEnumerable<ImportedResult> Results { get; private set; }

            internal ResultsForMatrixOfPlate(IEnumerable<ImportedResult> results, int plateNum, int matrixNum)
            {
                // Both numbers are 1-based; a zero-based slot that was not shifted, or a plate
                // number of 0 from an unknown screen guid, throws here.
                if (matrixNum <= 0)
                {
                    throw new ArgumentException("MatrixNum is 1-based");
                }

                if (plateNum <= 0)
                {
                    throw new ArgumentException("PlateNum is 1-based");
                }

                Results = results;
                PlateNum = plateNum;
                MatrixNum = matrixNum;
            }
        }

        /// <summary>
        /// Cycle mapping in AddResult: IterationsAsCycle uses iteration - 1, PlateIterationAsCycle
        /// uses plateIteration - 1, and IterationLookupList uses the index in the matrix's distinct
        /// pair list.
        /// </summary>
        private enum KineticHandling
        {
            Undefined,
            IterationsAsCycle,
            PlateIterationAsCycle,
            IterationLookupList,
        }

        private bool _isWavelengthScan;
        /// <summary>
        /// Count of wavelengthscan nodes, cached by IsCompatible and checked again in
        /// SetupWavelengthScanInfo.
        /// </summary>
        private int _numWavelengthScanMatrices;
        private List<WavelengthInfo> _wavelengthInfo;

        /// <summary>
        /// Barcodes in plate order from the latest compatibility check; SetupAdditionalParam needs
        /// it whenever there is more than one plate.
        /// </summary>
        private List<string> _platesBarCodeList;

        private OperationDataType _operationData;
        /// <summary>
        /// One name list per imaging result set of the first screen, taken in order by the combined
        /// import loop.
        /// </summary>
        private List<List<string>> _imagingResultSetMatrixNames;
        private List<AdditionalParam> _additionalParams;

        private bool _firstCycleReadingProcessedYet;
        private DateTime _firstReadingDateTime;

        private string _lastParsedPlateIterationStartString;
        private DateTime _lastParsedPlateIterationStartResult;

        /// <summary>
        /// Parses one data point into an ImportedResult according to the cached reading type. The
        /// plate number comes from the screen guid order, and the well id is converted with the
        /// plate size from _importInfo. Kinetic points also read plateIteration, iteration, time
        /// and an optional plateIterationStart. Scan points turn their wavelength into a step
        /// index, and any other reading type throws.
        /// </summary>
        private ImportedResult ImportData(XmlNode dataPointNode, int targetMatrix, bool isPrimary)
        {
            int plateNum = GetPlateNumberFromDataPoint(dataPointNode);
            string wellId = dataPointNode.Attributes["wellId"].Value;
            int position = MisNet.WellIdHelpers.ConvertWellIdToPos(wellId, _importInfo.PlateWidth, _importInfo.PlateHeight);

            double reading = ImportReading(dataPointNode, isPrimary);

            if (_importInfo.IsReadingTypeEndpoint)
            {
                return new ImportedResult(plateNum, position, reading);
            }
            
            if (_importInfo.IsReadingTypeKinetic)
            {
                XmlAttribute plateIterationStart = dataPointNode.Attributes["plateIterationStart"];
                // plateIterationStart is optional; an absent attribute is stored as an empty
                // string, which the pair equality ignores anyway.
                string plateIterationStartString = plateIterationStart == null ? string.Empty : plateIterationStart.Value;
                return new ImportedResult(plateNum, position, reading, dataPointNode.AttributeValueAsInt("plateIteration"), dataPointNode.AttributeValueAsInt("iteration"), dataPointNode.AttributeValueAsInt("time"), plateIterationStartString);
            }
            
            if (_importInfo.IsReadingTypeSpectral)
            {
                int wavelength = GetWavelengthFromDataPointNode(dataPointNode);
                
                // targetMatrix is zero-based and must fall inside the list built by
                // SetupWavelengthScanInfo.
                WavelengthInfo info = _wavelengthInfo[targetMatrix];

                if(info.Step <= 0)
                {
                    throw new InvalidDataException("Wavelength step must be >= 1");
                }

                // Example: start 400, step 5 and wavelength 415 give (15 / 5) + 1 = 4; integer
                // division rounds 417 down to the same step.
                int iteration = (wavelength - info.Start)/(info.Step) + 1;

                int time = wavelength;

                // The step index fills both iteration fields, so AddResult's scan branch can read
                // it as the cycle.
                return new ImportedResult(plateNum, position, reading, iteration, iteration, time, null);
            }

            
            
            throw new NotImplementedException(); 
        }
        
        private int GetPlateNumberFromOperationData(XmlNode operationDataNode)
        {
            // Two ParentNode steps lead from operationData through measurementData to the screen.
            XmlNode measurementData = operationDataNode.ParentNode;
            XmlNode screen = measurementData.ParentNode;
            return GetPlateNumberFromScreenNode(screen);
        }

        /// <summary>
        /// For a data point directly under operationData, three ParentNode steps reach the screen.
        /// Otherwise three more steps are taken, the depth of dp elements under
        /// evaluationResult/results/resultSet/resultContainer/results. The name check is on
        /// "screen" exactly, so any other element at the third level takes the longer route.
        /// </summary>
        private int GetPlateNumberFromDataPoint(XmlNode dataPointNode)
        {
            XmlNode operationDataProxy = dataPointNode.ParentNode;
            XmlNode operationData = operationDataProxy.ParentNode;
            XmlNode operationDataLayer = operationData.ParentNode;
            if (operationDataLayer.Name == "screen")
            {
                // Biochemical assay (standard datalayout). Technology is e.g. TRF
                return GetPlateNumberFromScreenNode(operationDataLayer);
            }

            // Label-free assay. Technology is e.g. LF
            
            // "As the export analyzes the exact position of the corresponding node in the protocol the "screen"-node has to be identified by switching up to the parent node of the operation data node."
            XmlNode technologyDataLayer = operationDataLayer.ParentNode;
            XmlNode measurementData = technologyDataLayer.ParentNode;
            XmlNode screen = measurementData.ParentNode;
            return GetPlateNumberFromScreenNode(screen);
        }

        private int GetPlateNumberFromScreenNode(XmlNode screenNode)
        {
            string screenIdentifier = GetUniqueIdentifierFromScreen(screenNode);
            return GetPlateNumberFromScreenGuid(screenIdentifier);
        }

        private List<string> _screenGuids;

        /// <summary>
        /// The plate number is the screen's 1-based position in document order; duplicate guids map
        /// to the first match, and an unknown guid gives 0 because IndexOf returns -1.
        /// </summary>
        private int GetPlateNumberFromScreenGuid(string screenIdentifier)
        {
            if (_screenGuids == null)
            {
                throw new InvalidProgramException("BuildScreenGuids not called");
            }

            int pos = _screenGuids.IndexOf(screenIdentifier);
            return pos + 1;
        }

        private string GetUniqueIdentifierFromScreen(XmlNode screenNode)
        {
            // Every screen must carry a guid, both when the list is built and when a plate number
            // is looked up.
            XmlAttribute guidAttribute = screenNode.Attributes["guid"];
            if (guidAttribute == null)
            {
                throw new InvalidDataException("Screen element does not contain guid attribute.");
            }
            return guidAttribute.Value;
        }

        private void BuildScreenGuids(XmlDocument xmlDoc)
        {
            // Rebuilt on each Import so plate numbers follow the current document's screen order.
            _screenGuids = new List<string>();
            XmlNodeList screens = xmlDoc.SelectNodes("/export/protocol/screen");

            foreach (XmlNode screen in screens)
            {
                _screenGuids.Add(GetUniqueIdentifierFromScreen(screen));
            }
        }

        private static int GetWavelengthFromDataPointNode(XmlNode dataPointNode)
        {
            // Takes the first attribute whose name ends in "wavelength" (case-sensitive), such as
            // a plain wavelength attribute; if none exists, First throws
            // InvalidOperationException.
            XmlNode wavelengthNode = dataPointNode.Attributes.Cast<XmlNode>().First(x => x.Name.EndsWith("wavelength"));
            
            int wavelength = int.Parse(wavelengthNode.InnerText);
            
            return wavelength;
        }

        /// <summary>
        /// Primary reads take the first child marked isPrimaryResult "true"; reference reads take
        /// the child named reference. A missing child throws InvalidDataException, which makes
        /// Import return false. Text is parsed with the invariant culture and NumberStyles.Any, so
        /// "1,234.5" gives 1234.5. Text that does not parse gives NaN, which Import skips.
        /// </summary>
        private static double ImportReading(XmlNode dataPointNode, bool isPrimary)
        {
            string strReading;
            if (isPrimary)
            {
                XmlNode primaryResultNode = dataPointNode.SelectSingleNode("*[@isPrimaryResult='true']");
                if (primaryResultNode == null)
                {
                    throw new InvalidDataException(string.Format("There is a not a primary result node under under /export/protocol/screen/measurementData/operationData/dpXXX", new object[]{}));
                }

                strReading = primaryResultNode.InnerText;
            }
            else
            {
                XmlNode referenceResultNode = dataPointNode.SelectSingleNode("reference");
                if (referenceResultNode == null)
                {
                    throw new InvalidDataException(string.Format("There is a not a reference result node under under /export/protocol/screen/measurementData/operationData/dpXXX", new object[]{}));
                }

                strReading = referenceResultNode.InnerText;
            }

            try
            {
                double val;
                // NumberStyles.Any also admits currency symbols, parentheses for negatives and
                // exponents; example: "(5)" parses as -5.
                if (double.TryParse(strReading, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
                {
                    return val;
                }
                return double.NaN;
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }
    }
}
