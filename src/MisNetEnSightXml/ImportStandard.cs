/*
 * Reads an XML plate-reader export and turns it into result matrices for an IReadings target, in
 * two phases that share instance state. IsCompatible loads the file (cached by path in _xmlDoc)
 * and sorts its operation data into standard, imaging or both, judged by the names of the primary
 * result elements. It then builds an ImportInfo holding the matrix count, plate size, plate count
 * and reading type, and records flags for wavelength scans, label-free biochemical assays and how
 * kinetic iterations map to cycles. Import relies on that stored ImportInfo and runs IsCompatible
 * itself if none is held. It fills AdditionalParams, gathers one list of ImportedResult per matrix
 * with standard matrices before imaging ones, and passes each non-NaN result to AddResult with its
 * matrix index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using MCREADINGSLib;
using MisNet;

namespace MisNetEnSightXml
{
	public partial class ImportStandard : IMisNetBridge
	{
		/// <summary>
		/// XPath selecting child elements whose local name begins with "dp"; these are the
		/// data-point elements under one operationData node.
		/// </summary>
		private const string XpathStartsWithLocalNameDp = "*[starts-with(local-name(),'dp')]";
		/// <summary>
		/// Path to wavelengthscan elements two levels below any operation;
		/// DetermineIsWavelengthScan accepts at most one match.
		/// </summary>
		private const string XpathWavelengthscan = "/export/protocol/measurementSequence/operations/*/*/wavelengthscan";

		/// <summary>
		/// Returns false instead of throwing for any failure: a missing plateMap attribute, an
		/// unparsable number, or an InvalidDataException or NotImplementedException from the
		/// helpers all land in the catch below. On success it leaves _operationData, _importInfo
		/// and the standard or imaging flags set for a later Import call.
		/// </summary>
		public bool IsCompatible(string toImportFilePath, string importScriptText, out ImportInfo importInfo)
		{
			XmlDocument xmlDoc;
			try
			{
				LoadFileToImport(toImportFilePath, out xmlDoc);
				// wellsX and wellsY give the plate width and height in wells; a missing attribute
				// throws here and the method returns false.
				int plateWidth = int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsX").Value);
				int plateHeight = int.Parse(xmlDoc.SelectSingleNode("/export/protocol/plateMap/@wellsY").Value);
				
				XmlNode evaluationResult = GetEvaluationResultNode(xmlDoc);

				// The data type must be known before the switch, and it is stored because Import
				// later dispatches on the same value without recomputing it.
				_operationData = DeterimineOperationsDataType(xmlDoc);
				bool isCompatible = false;
				switch (_operationData)
				{
					case OperationDataType.Imaging:
						isCompatible = IsCompatibleImaging(evaluationResult, plateWidth, plateHeight, out importInfo);
						break;
					case OperationDataType.Standard:
						isCompatible = IsCompatibleStandard(xmlDoc, importScriptText, plateWidth, plateHeight, out importInfo);
						break;
					case OperationDataType.StandardAndImaging:
						isCompatible = IsCompatibleImagingAndStandardCombined(xmlDoc, importScriptText, evaluationResult, plateWidth, plateHeight, out importInfo);
						break;
					default:
						throw new NotImplementedException();
				}
				// _importInfo is kept only on success. After a failed check it is cleared, so
				// Import does not reuse info from an earlier file.
				_importInfo = isCompatible ? importInfo : null;
				return isCompatible;
			}
			catch (Exception)
			{
				// Both the out value and the cached field are cleared, so a failed check cannot
				// leave stale info from a previous file.
				importInfo = null;
				_importInfo = null;
				return false;
			}
		}

		/// <summary>
		/// Prefers /export/evaluationResult whenever it exists and otherwise falls back to
		/// /export/screen/evaluationResult. The result is null if neither node is present.
		/// </summary>
		private static XmlNode GetEvaluationResultNode(XmlDocument xmlDoc)
		{
			XmlNode evaluationResult1 = xmlDoc.SelectSingleNode("/export/screen/evaluationResult");
			XmlNode evaluationResult2 = xmlDoc.SelectSingleNode("/export/evaluationResult");
			if (evaluationResult2 != null && evaluationResult1 != null)
			{
				return evaluationResult2;
			}
			else
			{
				if (evaluationResult2 == null)
				{
					return evaluationResult1;
				}
			}
			return evaluationResult2;
		}

		/// <summary>
		/// Has side effects: sets _isLabelFree, _isLabelFreeBioChemicalAssay, _isWavelengthScan
		/// and, for kinetic data, _kineticHandling. The maximum plateNr becomes the plate count,
		/// and the maximum plateIteration and iteration decide between endpoint and kinetic.
		/// </summary>
		private bool IsCompatibleStandard(XmlDocument xmlDoc, string importScriptText, int plateWidth, int plateHeight, out ImportInfo importInfo)
		{
			XmlNode measurementData = xmlDoc.SelectSingleNode("/export/screen/measurementData");
			if (measurementData == null)
			{
				throw new InvalidDataException("No /export/screen/measurementData node found");
			}

			// Selects every data-point element under each operationData; the max helpers below
			// parse an attribute on each of them, so a data point lacking plateNr, plateIteration
			// or iteration makes the check fail.
			XmlNodeList opertationDataChildren = measurementData.SelectNodes("operationData/*");
			
			_isLabelFree = DetermineIsLabelFree(xmlDoc, opertationDataChildren, out _isLabelFreeBioChemicalAssay);
			
			int numPlates = MaxNumPlates(opertationDataChildren);
			int maxPlateIteration = MaxPlateIteration(opertationDataChildren);
			int maxIteration = MaxIteration(opertationDataChildren);
			
			int readingType = 0;
			bool reverseTimeMetaData = false;
		
			_isWavelengthScan = DetermineIsWavelengthScan(xmlDoc);
			if (_isWavelengthScan)
			{
				// A wavelength scan takes precedence over the iteration test; ImportData later
				// checks IsReadingTypeSpectral and uses the wavelength as its iteration source.
				readingType = 3;
			}
			else
			{
                // Exactly one plate iteration and one iteration means a single endpoint read; any
                // larger maximum makes the data kinetic.
                if (maxPlateIteration == 1 && maxIteration == 1)
				{
					readingType = 0;
				}
				else
				{
					readingType = 1;
					reverseTimeMetaData = StoreKineticMetaData(importScriptText, maxPlateIteration, maxIteration);
				}
			}
			
			// One matrix per primary-result element that is not an imaging "file" result.
			int numDataPoints = GetNumMatricesToImportFromOperationData(xmlDoc);
			if (_isLabelFreeBioChemicalAssay)
			{
				// Biochemical label-free data yields two matrices per operation, matching
				// ImportDataStandard, which adds a Reference matrix right after each Signal
				// matrix.
				numDataPoints *= 2; // 2: signal+reference
			}

			importInfo = new ImportInfo(numDataPoints, plateWidth, plateHeight, numPlates, readingType, reverseTimeMetaData);
			return true;
		}

		/// <summary>
		/// Chooses how kinetic iterations become cycles. With plateIteration always 1, the
		/// iteration count is the cycle count, so it must be at least 2. When both maxima are
		/// equal, iterations are also used directly. Otherwise a lookup list of distinct
		/// (plateIteration, iteration) pairs is built per matrix in BuildIterationResultList. The
		/// return value is only the KineticTimeIsCycle flag from the import script.
		/// </summary>
		private bool StoreKineticMetaData(string importScriptText, int maxPlateIteration, int maxIteration)
		{
			if (maxPlateIteration == 1)
			{
				if (maxIteration < 2)
				{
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
			bool reverseKineticTimeMetadata = IsKineticTimeCycle(importScriptText);
			return reverseKineticTimeMetadata;
		}

		/// <summary>
		/// Zero matches means no scan and one means a scan; more than one is rejected, because
		/// SetupWavelengthScanInfo reads a single start/end/step set.
		/// </summary>
		private bool DetermineIsWavelengthScan(XmlDocument xmlDoc)
		{
			XmlNodeList nodes = xmlDoc.SelectNodes(XpathWavelengthscan);
			if (nodes == null || nodes.Count == 0)
			{
				return false;
			}
			else if (nodes.Count == 1)
			{
				return true;
			}
			else
			{
				throw new NotImplementedException("Multiple Wavelength scans are not supported");
			}
		}

		/// <summary>
		/// Must run before spectral data points are parsed, because ImportData derives each point's
		/// iteration from _wavelengthStart and _wavelengthStep. Example: start 400, end 700, step
		/// 10 gives _wavelengthsNum = 300 / 10 = 30.
		/// </summary>
		private void SetupWavelengthScanInfo(XmlDocument xmlDoc)
		{
			XmlNode wavelengthscan = xmlDoc.SelectSingleNode(XpathWavelengthscan);
			if (wavelengthscan == null)
			{
				throw new InvalidProgramException("No wavelengthscan node found");
			}
			_wavelengthStart = int.Parse(wavelengthscan.SelectSingleNode("start").InnerText);
			int end = int.Parse(wavelengthscan.SelectSingleNode("end").InnerText);
			_wavelengthStep = int.Parse(wavelengthscan.SelectSingleNode("step").InnerText);
			_wavelengthsNum = Math.Abs(end - _wavelengthStart)/_wavelengthStep;
		}

		/// <summary>
		/// Gathers the facts that pick the imaging layout. The first flag is true when exactly one
		/// AnalysisParameter sits under the first results of the first resultContainer across all
		/// resultSets. The second flag is true when there is exactly one results node in all first
		/// containers. Container counts and the full container list are filled only when the first
		/// flag is false; otherwise they stay -1 and null.
		/// </summary>
		private bool GetImagingInfo(XmlNode evaluationResult, out XmlNodeList analysisParametersFirstResultContainerFirstResults, out bool analysisParametersFirstResultContainerFirstResultsCountIsOne, 
			out bool allResultsNodesFirstResultContainerCountIsOne, out int numResultContainersInFirstResultSet, out XmlNodeList resultContainers)
		{
			XmlNodeList allResultsNodesFirstResultContainer = GetAllResultsNodesFirstResultContainer(evaluationResult);

			// Every out parameter gets a default before the early returns, as the language
			// requires for each path.
			analysisParametersFirstResultContainerFirstResults = null;
            bool analysisParametersFirstResultContainerFirstResultsCountIsOne_ = false;
            analysisParametersFirstResultContainerFirstResultsCountIsOne = analysisParametersFirstResultContainerFirstResultsCountIsOne_;
            bool allResultsNodesFirstResultContainerCountIsOne_ = analysisParametersFirstResultContainerFirstResultsCountIsOne_;
            allResultsNodesFirstResultContainerCountIsOne = allResultsNodesFirstResultContainerCountIsOne_;
            numResultContainersInFirstResultSet = -1;
            resultContainers = null;
			
			if (allResultsNodesFirstResultContainer == null)
			{
				return false;
			}
			analysisParametersFirstResultContainerFirstResults = GetAnalysisParametersFirstResultContainerFirstResults(evaluationResult);
			if (analysisParametersFirstResultContainerFirstResults == null)
			{
				return false;
			}
			analysisParametersFirstResultContainerFirstResultsCountIsOne = analysisParametersFirstResultContainerFirstResults.Count == 1;
            allResultsNodesFirstResultContainerCountIsOne = allResultsNodesFirstResultContainer.Count == 1;
			if (!analysisParametersFirstResultContainerFirstResultsCountIsOne)
			{
				// The number of containers in the first resultSet decides whether each container
				// is treated as its own analysis (one container) or each resultSet is (several).
				XmlNodeList resultSetFirstResultContainer = evaluationResult.SelectNodes("results/resultSet[1]/resultContainer");
				if (resultSetFirstResultContainer == null)
				{
					return false;
				}
				numResultContainersInFirstResultSet = resultSetFirstResultContainer.Count;
				resultContainers = evaluationResult.SelectNodes("results/resultSet/resultContainer");
			}
			return true;
		}

		/// <summary>
		/// The matrix count must match what DeterminMatrixNames produces at import time. One
		/// AnalysisParameter gives one matrix. One container per resultSet gives the distinct names
		/// of every container's first results, concatenated. Otherwise each attribute in the first
		/// results counts as one matrix.
		/// </summary>
		private bool IsCompatibleImaging(XmlNode evaluationResult, int plateWidth, int plateHeight, out ImportInfo importInfo)
		{
			bool analysisParametersFirstResultContainerFirstResultsCountIsOne;
			bool allResultsNodesFirstResultContainerCountIsOne;
			int numResultContainersInFirstResultSet;
			XmlNodeList resultContainers;
			XmlNodeList analysisParametersFirstResultContainerFirstResults;
			if (!GetImagingInfo(evaluationResult, out analysisParametersFirstResultContainerFirstResults, 
				out analysisParametersFirstResultContainerFirstResultsCountIsOne, out allResultsNodesFirstResultContainerCountIsOne, 
				out numResultContainersInFirstResultSet, out resultContainers))
			{
				importInfo = null;
				return false;
			}

			int numDataPoints;
			if (analysisParametersFirstResultContainerFirstResultsCountIsOne)
			{
				IEnumerable<string> names = analysisParametersFirstResultContainerFirstResults.Cast<XmlNode>().Select((XmlNode n) => n.Value).Distinct();
				numDataPoints = names.Count();
			}
			else
			{
				if (numResultContainersInFirstResultSet == 1)
				{
					numDataPoints = GetMatrixNamesFromResultContainers(resultContainers).Count;
				}
				else
				{
					numDataPoints = analysisParametersFirstResultContainerFirstResults.Count;
				}
			}

			// The plate count is the largest plateNr on any imaging data point, not a count of
			// distinct values.
			int numPlates = GetMaxResultsAttribute(evaluationResult, "plateNr");
			int readingType = DetermineReadingType(evaluationResult);
			importInfo = new ImportInfo(numDataPoints, plateWidth, plateHeight, numPlates, readingType, false);
			return true;
		}

		/// <summary>
		/// The "results" nodes of the first resultContainer in every resultSet; their count tells
		/// whether all data sits in one element.
		/// </summary>
		private static XmlNodeList GetAllResultsNodesFirstResultContainer(XmlNode evaluationResult)
		{
			return evaluationResult.SelectNodes("results/resultSet/resultContainer[1]/results");
		}

		/// <summary>
		/// The imaging reading type depends only on plateIteration: a maximum of 0 or 1 is
		/// endpoint, and anything higher is kinetic with each plate iteration taken as a cycle.
		/// </summary>
		private int DetermineReadingType(XmlNode evaluationResult)
		{
			int maxPlateIteration = GetMaxResultsAttribute(evaluationResult, "plateIteration");
			int maxIteration = GetMaxResultsAttribute(evaluationResult, "iteration");

			int readingType = 0;
			if (maxPlateIteration == 1 || maxPlateIteration == 0)
			{
				readingType = 0;
			}
			else
			{
				_kineticHandling = KineticHandling.PlateIterationAsCycle;
				readingType = 1;
			}
			return readingType;
		}

		/// <summary>
		/// Searches every data point below every container. Max on an empty sequence throws
		/// InvalidOperationException, so imaging data with no such attribute fails the
		/// compatibility check through the catch in IsCompatible.
		/// </summary>
		private static int GetMaxResultsAttribute(XmlNode evaluationResult, string attributeName)
		{
			XmlNodeList allPlateIterationAttributeNodes = evaluationResult.SelectNodes(string.Format("results/resultSet/resultContainer/results/*/@{0}", attributeName));
			if (allPlateIterationAttributeNodes == null)
			{
				throw new InvalidProgramException(string.Format("Attribute {0} not found in results", attributeName));
			}
			IEnumerable<int> allPlateInteration = allPlateIterationAttributeNodes.Cast<XmlNode>().Select((XmlNode n) => int.Parse(n.Value));
			return allPlateInteration.Max();
		}

		/// <summary>
		/// Both halves must agree on reading type and plate count, and the matrix count is their
		/// sum. Imaging runs first and standard second, so if both set _kineticHandling, the
		/// standard value is the one kept.
		/// </summary>
		private bool IsCompatibleImagingAndStandardCombined(XmlDocument xmlDoc, string importScriptText,
			XmlNode evaluationResult, int plateWidth, int plateHeight, out ImportInfo importInfo)
		{
			ImportInfo imagingImportInfo; 
			IsCompatibleImaging(evaluationResult, plateWidth, plateHeight, out imagingImportInfo);
			ImportInfo standardImportInfo; 
			IsCompatibleStandard(xmlDoc, importScriptText, plateWidth, plateHeight, out standardImportInfo);
			if (standardImportInfo.ReadingType != imagingImportInfo.ReadingType)
			{
				throw new InvalidDataException("The reading type differs in imaging and standard measurements");
			}
			if (standardImportInfo.NumPlates != imagingImportInfo.NumPlates)
			{
				throw new InvalidDataException(string.Format("The number of plates in the imaging data ({0}) is different to the number of plates in the standard operations {1}",
					imagingImportInfo.NumPlates, standardImportInfo.NumPlates));
			}
			
			// Example: 3 imaging parameters plus 2 standard operations give 5 matrices, laid out
			// with standard first at import time.
			int numDataPoints = imagingImportInfo.NumMatrices + standardImportInfo.NumMatrices;     
			
			int readingType = imagingImportInfo.ReadingType;
			int numPlates = imagingImportInfo.NumPlates;
			
			importInfo = new ImportInfo(numDataPoints, plateWidth, plateHeight, numPlates, readingType, false);
			return true;
		}


		/// <summary>
		/// Counts by element name, including repeats across operationData nodes. Example: primary
		/// results named "signal", "signal" and "file" give 2.
		/// </summary>
		private static int GetNumMatricesToImportFromOperationData(XmlDocument xmlDoc)
		{
			IEnumerable<string> primaryResults = GetOperationDataPrimaryResultNames(xmlDoc);
			return primaryResults.Count(x => x != "file");
		}

		/// <summary>
		/// A single distinct name "file" means imaging only. A mix that includes "file" means both.
		/// Anything else, including no primary results at all, is treated as standard.
		/// </summary>
		private OperationDataType DeterimineOperationsDataType(XmlDocument xmlDoc)
		{
			IEnumerable<string> primaryResults = GetOperationDataPrimaryResultNames(xmlDoc);
			string[] uniquePrimaryResults = primaryResults.Distinct().ToArray();
			if (uniquePrimaryResults.Count() == 1)
			{
				string firstResult = uniquePrimaryResults[0];
				switch (firstResult)
				{
					case "file":
						return OperationDataType.Imaging;
				}
				return OperationDataType.Standard;
			}
			else
			{
				if (uniquePrimaryResults.Contains("file"))
				{
					return OperationDataType.StandardAndImaging;
				}
				return OperationDataType.Standard;
			}
		}

		private static IEnumerable<string> GetOperationDataPrimaryResultNames(XmlDocument xmlDoc)
		{
			// For each operationData, only its first child is inspected, and only children flagged
			// isPrimaryResult='true' are taken; the element name identifies the kind of result.
			XmlNodeList operationData = xmlDoc.SelectNodes("/export/screen/measurementData/operationData/*[1]/*[@isPrimaryResult='true']");
			if (operationData == null)
			{
				throw new InvalidDataException("No operation data elements found");
			}

			return operationData.Cast<XmlNode>().Select(x => x.Name).ToList();
		}

		/// <summary>
		/// Label-free applies only when the protocol has a label-free operation. If the first data
		/// point's signal element exists but is not flagged primary, the data is treated as not
		/// label-free. Otherwise both signal and reference elements must be present, or the file is
		/// rejected.
		/// </summary>
		private static bool DetermineIsLabelFree(XmlDocument xmlDoc, XmlNodeList allOpearationDataChildNodes, out bool isBioChemicalAssay)
		{
		    isBioChemicalAssay = false;
			XmlNode isLabelFree = xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations/label-free");
			if (isLabelFree == null)
			{
				return false;
			}
			XmlNode isBioChemicalaSsayNode = xmlDoc.SelectSingleNode("/export/protocol/measurementSequence/operations/label-free/isbiochemicalAssay");
			if (isBioChemicalaSsayNode != null)
			{
				isBioChemicalAssay = Boolean.Parse(isBioChemicalaSsayNode.InnerText);
			}
			
			// Only the first data point is examined; First throws if there are none, which
			// IsCompatible turns into false.
			XmlNode first = allOpearationDataChildNodes.Cast<XmlNode>().First();
			XmlNode signal = first.SelectSingleNode("signal");
			if (signal != null)
			{
				XmlAttribute isPrimary = signal.Attributes["isPrimaryResult"];
				if (isPrimary == null) return false;
				if (isPrimary.Value != "true") return false;
			}

			XmlNode reference = first.SelectSingleNode("reference");
			bool isLabelFreei = signal != null && reference != null;
			if (! isLabelFreei)
			{
				throw new InvalidDataException("/export/protocol/measurementSequence/operations/label-free element is present, but there are no signal or reference nodes under operation data nodes.");
			}
			return isLabelFreei;
		}

		/// <summary>
		/// The import script is parsed as XML; a missing KineticTimeIsCycle node means false, and
		/// only the value 1 means true.
		/// </summary>
		private bool IsKineticTimeCycle(string importScriptText)
		{
			XmlDocument importDoc = new XmlDocument();
			importDoc.LoadXml(importScriptText);
			XmlNode kineticTimeisCycle = importDoc.SelectSingleNode("/ImportScript/Params/KineticTimeIsCycle");
			if (kineticTimeisCycle == null) return false;
			return int.Parse(kineticTimeisCycle.InnerText) == 1;
		}

		private static int MaxNumPlates(XmlNodeList allOpearationDataChildNodes)
		{
			return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "plateNr");
		}

		private static int MaxPlateIteration(XmlNodeList allOpearationDataChildNodes)
		{
			return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "plateIteration");
		}

		private static int MaxIteration(XmlNodeList allOpearationDataChildNodes)
		{
			return MaxNumOperationDataChildNodeAttribute(allOpearationDataChildNodes, "iteration");
		}

		/// <summary>
		/// Reads the named attribute from every node; a node without it gives a null attribute, and
		/// parsing its Value then throws.
		/// </summary>
		private static int MaxNumOperationDataChildNodeAttribute(XmlNodeList allOpearationDataChildNodes, string attributeName)
		{
			IEnumerable<XmlAttribute> allAttributes = allOpearationDataChildNodes.Cast<XmlNode>().Select(x => x.Attributes[attributeName]);

			return MaxAttributeString(allAttributes);
		}

		/// <summary>
		/// Each value is parsed with int.Parse under the current culture; an empty list makes Max
		/// throw.
		/// </summary>
		private static int MaxAttributeString(IEnumerable<XmlAttribute> allAttributes)
		{
			IEnumerable<int> allNums = allAttributes.Select(n => int.Parse(n.Value));
			return allNums.Max();
		}

		public List<AdditionalParam> AdditionalParams 
		{
			get { return _additionalParams; }
		}

		private enum OperationDataType { Standard, Imaging, StandardAndImaging }
		/// <summary>
		/// Only InvalidDataException becomes a false return; other exceptions from setup or parsing
		/// reach the caller.
		/// </summary>
		public bool Import(IReadings readings, string toImportFilePath, string importScriptText, out string[] definedMatrixNames)
		{
			definedMatrixNames = null;

			/* When this has been called we will already have run IsCompatible. However, another program could be calling this straight away so just to be safe we'll 
			 * treat the IsCompatible call as an optional step. */
			XmlDocument xmlDoc;
			// Loads the file, or reuses the cached document when the path matches the one
			// IsCompatible already loaded.
			LoadFileToImport(toImportFilePath, out xmlDoc);

			if (_importInfo == null)
			{
				ImportInfo importInfo;
				IsCompatible(toImportFilePath, importScriptText, out importInfo);
			}
			try
			{
				// Must come after the compatibility step, because the Technologies entry reads the
				// reading type from _importInfo.
				SetupAdditionalParam(toImportFilePath, xmlDoc);
				// Matrices arrive in the same order as definedMatrixNames, so the running
				// matrixNum below is the index of each matrix's name.
				IEnumerable<IEnumerable<ImportedResult>> matrixResults = Import(out definedMatrixNames, _xmlDoc);
				int numberOfMatricesToImport = 0;
				int matrixNum = 0;
				foreach (IEnumerable<ImportedResult> matrix in matrixResults)
				{
					// Null unless the data is kinetic with a lookup list; the list is built per
					// matrix, from that matrix's own results.
					List<IterationResult> allIterationalResults = BuildIterationResultList(matrix);

					foreach (ImportedResult result in matrix)
					{
						if (double.IsNaN(result.Result))
						{
							continue;
						}
						AddResult(readings, result, matrixNum, allIterationalResults);
						numberOfMatricesToImport++;
					}
					// The index advances once per matrix, even when every result in it was
					// skipped.
					matrixNum += 1;
				}
			}
			catch (InvalidDataException)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The prefix test runs first and is case-sensitive, so any code starting with "ABS" (for
		/// example "ABS340") maps to Absorbance. The switch compares upper-cased text, so "abs" or
		/// "Fi" still match. An unknown code throws NotImplementedException, which Import does not
		/// catch.
		/// </summary>
		private string ExpandTechnologyAbbreviation(string abbreviation)
		{
			string expandedAbbreviation;
			if (abbreviation.StartsWith("ABS"))
			{
				expandedAbbreviation = "Absorbance";
			}
			else
			{
				switch (abbreviation.ToUpper())
				{
					case "FI":
						expandedAbbreviation = "Fluorescence Intensity";
						break;
					case "LUM":
						expandedAbbreviation = "Luminescence";
						break;
					case "ALPHA":
						expandedAbbreviation = "Alpha";
						break;
					case "TRF":
						expandedAbbreviation = "Time-Resolved Fluorescence";
						break;
					case "ABS":
						expandedAbbreviation = "Absorbance";
						break;
					case "LF":
						expandedAbbreviation = "Label-Free";
						break;
					case "IMG":
						expandedAbbreviation = "Imaging";
						break;
					default:
						throw new NotImplementedException(string.Format("{0} abbreviation not recognised.", abbreviation));
				}
			}
			return expandedAbbreviation;
		}

		/// <summary>
		/// Any missing attribute or node on this path throws NullReferenceException, which reaches
		/// Import's caller.
		/// </summary>
		private void SetupAdditionalParam(string toImportFilePath, XmlDocument xmlDoc)
		{
			XmlNode protocolNode = xmlDoc.SelectSingleNode("/export/protocol");
			string name = protocolNode.Attributes["name"].Value;
			// Protocol id and revision joined with a dot; for id 12 and revision 3 this gives
			// "12.3".
			string protocolId = string.Format("{0}.{1}", protocolNode.Attributes["id"].Value, protocolNode.Attributes["revision"].Value);

			string owner  = protocolNode.Attributes["owner"].Value;
			string plateTypeName = protocolNode.SelectSingleNode("plateType/@name").Value;
			string plateDimensions = string.Format("{0}x{1}", protocolNode.SelectSingleNode("plateMap/@wellsX").Value, protocolNode.SelectSingleNode("plateMap/@wellsY").Value);
			
			// Technology codes come from each operationData's technologyAbreviation attribute;
			// Distinct keeps the first-seen order before the names are joined with ", ".
			IEnumerable<string> allTechnologies = xmlDoc.SelectNodes("/export/screen/measurementData/operationData/@technologyAbreviation").Cast<XmlNode>().Select(x => x.Value); 
			IEnumerable<string> distinctTechnologies = allTechnologies.Distinct();
			string expandTechnologies = string.Join(", ", distinctTechnologies.Select(abbrv=> ExpandTechnologyAbbreviation(abbrv)));
			string technologiesAndReadingType = string.Format("{0} ({1})",expandTechnologies, _importInfo.ReadingTypeAsString);
			// The barcode comes from the first data point of the first operationData, with
			// trailing whitespace removed.
			string plateBarCode = xmlDoc.SelectSingleNode("/export/screen/measurementData/operationData/*[1]/@plateBC").Value.TrimEnd();
			string screenNumber = xmlDoc.SelectSingleNode("/export/screen/@number").Value;
			string protocolIdForScreenId =  xmlDoc.SelectSingleNode("/export/protocol/@id").Value;
			string protocolRevisionForScreenId = xmlDoc.SelectSingleNode("/export/protocol/@revision").Value;
			// For protocol id 12, revision 3 and screen number 7, the screen id is "P12V3S7".
			string screenId = string.Format("P{0}V{1}S{2}", protocolIdForScreenId, protocolRevisionForScreenId, screenNumber);
			
			string baseFilePath = Path.GetFileNameWithoutExtension(toImportFilePath);

            _additionalParams = new List<AdditionalParam>
		{
			new AdditionalParam("FileName", "Measurement Data File:", toImportFilePath),
			new AdditionalParam("MainFileName", "Main File Name:", baseFilePath),
			new AdditionalParam("ScreenProtocolName", "Screen Protocol Name:", name),
			new AdditionalParam("ScreenProtocolID", "Screen Protocol ID:", protocolId),
			new AdditionalParam("ScreenID", "Screen ID:", screenId),
			new AdditionalParam("ScreenProtocolOwner", "Screen Protocol Owner:", owner),
			new AdditionalParam("ScreenNumber", "Screen Number:", screenNumber),
			new AdditionalParam("PlateBarCode", "Plate Bar Code:", plateBarCode),
			new AdditionalParam("PlateTypeName", "Plate Type:", plateTypeName),
			new AdditionalParam("PlateDimensions", "Plate Dimensions:", plateDimensions),
			new AdditionalParam("Technologies", "Technologies:", technologiesAndReadingType)
		};
		}

		/// <summary>
		/// An immutable (plateIteration, iteration) pair plus the plate-iteration start text.
		/// Equality ignores the start text, so Distinct on these values collapses results that
		/// share both iteration numbers.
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
				get { return _plateIteration; }
			}

			public string PlateIterationStart
			{
				get { return _plateIterationStart; }
			}

			public int Iteration
			{
				get { return _iteration; }
			}

			public override string ToString()
			{
				return string.Format("PlateIteration: {0} Iteration: {1}", PlateIteration, Iteration);
			}

			public override bool Equals(object obj)
			{
				// The exact-type check means an ImportedResult never equals a plain
				// IterationResult with the same numbers.
				if (obj == null || GetType() != obj.GetType())
				{
					return false;
				}
				ImportStandard.IterationResult b = obj as ImportStandard.IterationResult;
				return Iteration == b.Iteration && PlateIteration == b.PlateIteration;
			}

			public override int GetHashCode()
			{
				// XOR of the two numbers; pairs such as (1,2) and (2,1) share a hash, and Equals
				// still tells them apart.
				return Iteration ^ PlateIteration;
			}
		}

		/// <summary>
		/// One parsed reading with its plate, well position and value; the base part carries the
		/// kinetic or spectral iteration data.
		/// </summary>
		private class ImportedResult : IterationResult
		{
			private readonly int _plateNum;
			private readonly int _position;
			private readonly double _result;
			private readonly int _time;

			/// <summary>
			/// Endpoint form: iterations and time are -1 and the start text is null.
			/// </summary>
			public ImportedResult(int plateNum, int position, double result): base(-1, -1, null)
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
				get { return _position; }
			}

			public double Result
			{
				get { return _result; }
			}

			public int Time
			{
				get { return _time; }
			}

			public int PlateNum
			{
				get { return _plateNum; }
			}
		}

		/// <summary>
		/// How kinetic data maps to cycles; the default Undefined stays until IsCompatible picks
		/// one for kinetic data.
		/// </summary>
		private enum KineticHandling
		{
			Undefined,
			IterationsAsCycle,
			PlateIterationAsCycle,
			IterationLookupList
		}

		/// <summary>
		/// Returns the distinct (plateIteration, iteration) pairs of one matrix in first-seen
		/// order. Each pair keeps the start text of its first occurrence. Returns null for
		/// non-kinetic data and for the two direct cycle mappings.
		/// </summary>
		private List<IterationResult> BuildIterationResultList(IEnumerable<ImportedResult> matrix)
		{
			if (!_importInfo.IsReadingTypeKinetic)
			{
				return null;
			}
			if (_kineticHandling != KineticHandling.IterationLookupList)
			{
				return null;
			}
			IEnumerable<IterationResult> all = matrix.Select(result => new IterationResult(result.PlateIteration, result.Iteration, result.PlateIterationStart));
			IEnumerable<IterationResult> allUnique = (all.Distinct());
			return allUnique.ToList();
		}

		/// <summary>
		/// Returns the reading's time plus the gap, in milliseconds, between its plate-iteration
		/// start and the first plate iteration's start. Example: time 200 on a plate iteration that
		/// starts 5 seconds after the first one gives 5200. An empty start text, which ImportData
		/// uses for a missing attribute, returns the raw time.
		/// </summary>
		private double GetTimeAdjustedForPlateIterationStartTime(ImportedResult result, int zCycleNum)
		{
			double time = result.Time;
			if (result.PlateIterationStart == "")
			{
				return time;
			}

			// The reference start is captured only once: at the first result processed with cycle
			// 0.
			if (zCycleNum == 0)
			{
				if (!_firstCycleReadingProcessedYet)
				{
					if (result.PlateIterationStart == null)
					{
						throw new InvalidProgramException();
					}
					_firstReadingDateTime = ParseDateTimeString(result.PlateIterationStart);
					_firstCycleReadingProcessedYet = true;
				}
			}
			DateTime plateIterationStart;
			// Consecutive results usually share the same start text, so the last parsed string and
			// its value are cached to avoid parsing each time.
			if (result.PlateIterationStart != _lastParsedPlateIterationStartString)
			{
				plateIterationStart = ParseDateTimeString(result.PlateIterationStart);
				_lastParsedPlateIterationStartString = result.PlateIterationStart;
				_lastParsedPlateIterationStartResult = plateIterationStart;
			}
			else
			{
				plateIterationStart = _lastParsedPlateIterationStartResult;
			}
			var delta = (plateIterationStart - _firstReadingDateTime);
			time += delta.TotalMilliseconds;
			return time;
		}

		/// <summary>
		/// RoundtripKind keeps the kind stated in the text (a trailing Z gives Utc), and the null
		/// provider uses the current culture.
		/// </summary>
		private static DateTime ParseDateTimeString(string dateTimeString)
		{
			DateTime plateIterationStart;
			plateIterationStart = DateTime.Parse(dateTimeString, null, DateTimeStyles.RoundtripKind);
			return plateIterationStart;
		}

		/// <summary>
		/// Caches one document per path. A repeat call with the same path reuses it without
		/// rereading, so changes made to the file on disk afterwards are not seen.
		/// </summary>
		private void LoadFileToImport(string toImportFilePath, out XmlDocument xmlDoc)
		{
			bool loadXmlFile = true;
			if (_xmlDoc != null)
			{
				if (_loadedToImportFilePath == toImportFilePath)
				{
					loadXmlFile = false;
				}
			}
			if (loadXmlFile)
			{
				_xmlDoc = new XmlDocument();
				_xmlDoc.Load(toImportFilePath);
				_loadedToImportFilePath = toImportFilePath;
			}
			xmlDoc = _xmlDoc;
		}

		/// <summary>
		/// Requires the state set by a successful IsCompatible: _importInfo for parsing and
		/// _operationData for dispatch.
		/// </summary>
		private IEnumerable<IEnumerable<ImportedResult>> Import(out string[] definedMatrixNames, XmlDocument xmlDoc)
		{
			if (_importInfo == null)
			{
				throw new InvalidProgramException("This import scripts requires IsCompatible to have been called first.");
			}

			switch (_operationData)
			{
				case OperationDataType.Imaging:
					return ImportDataImaging(out definedMatrixNames, xmlDoc);
				case OperationDataType.Standard:
					return ImportDataStandard(out definedMatrixNames, xmlDoc);
				case OperationDataType.StandardAndImaging:
					return ImportDataStandardAndImaging(out definedMatrixNames, xmlDoc);
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Standard matrices and names come first and imaging ones follow, so index i of the
		/// results always matches name i.
		/// </summary>
		private IEnumerable<IEnumerable<ImportedResult>> ImportDataStandardAndImaging(out string[] definedMatrixNames, XmlDocument xmlDoc)
		{
			string[] matrixNamesStandard;
			IEnumerable<IEnumerable<ImportedResult>> standardMatrixResults = ImportDataStandard(out matrixNamesStandard, xmlDoc);
			string[] matrixNamesImaging;
			IEnumerable<IEnumerable<ImportedResult>> imagingResults = ImportDataImaging(out matrixNamesImaging, xmlDoc);
			definedMatrixNames = matrixNamesStandard.Concat(matrixNamesImaging).ToArray();
			return standardMatrixResults.Concat(imagingResults);
		}
			
		/// <summary>
		/// Yields one primary matrix per non-imaging operationData, named after its operationName.
		/// Biochemical label-free data adds a Reference matrix directly after each Signal matrix.
		/// </summary>
		private IEnumerable<IEnumerable<ImportedResult>> ImportDataStandard(out string[] definedMatrixNames, XmlDocument xmlDoc)
		{
			IEnumerable<XmlNode> operationDataNodesToImport = GetOperationDataNodesToImport(xmlDoc);
			if (operationDataNodesToImport == null)
			{
				throw new InvalidDataException("There is no operationData element at /export/screen/measurementData/operationData");
			}
			
			// Wavelength fields must be set before the data points below are parsed.
			if (_isWavelengthScan)
			{
				SetupWavelengthScanInfo(xmlDoc);
			}
			
			List<string> definedMatrixNamesArray = new List<string>();
			List<IEnumerable<ImportedResult>> matrixResults = new List<IEnumerable<ImportedResult>>();
			foreach (XmlNode dataPointsOperationDataNode in operationDataNodesToImport)
			{
				XmlNodeList dataPointsNodes = GetDataPointsNodes(dataPointsOperationDataNode);
				// ToArray forces parsing now, while _importInfo and the wavelength fields hold
				// this file's values.
				ImportedResult[] primaryResults = ImportResults(dataPointsNodes, true).ToArray();
				matrixResults.Add(primaryResults);
				
				XmlNode operationNameNode = dataPointsOperationDataNode.SelectSingleNode("@operationName");
				if (operationNameNode == null)
				{
					throw new InvalidDataException("No operationName attribute defined");
				}
				string operationName = operationNameNode.Value;

				// Example: operation "Read1" becomes "Signal (Read1)" followed by "Reference
				// (Read1)" for biochemical label-free data, and stays "Read1" otherwise.
				string primaryResultName = (_isLabelFreeBioChemicalAssay) ? string.Format("Signal ({0})", operationName) : operationName;
				definedMatrixNamesArray.Add(primaryResultName);

				if (_isLabelFreeBioChemicalAssay)
				{
					ImportedResult[] referenceResults = ImportResults(dataPointsNodes, false).ToArray();
					matrixResults.Add(referenceResults);
					string referenceResultName = string.Format("Reference ({0})", operationName);
					definedMatrixNamesArray.Add(referenceResultName);
				}
			}

			
			
			definedMatrixNames = definedMatrixNamesArray.ToArray();
			return matrixResults;
		}

		/// <summary>
		/// Lazy filter that skips operationData nodes whose first data point's primary result is a
		/// "file" element, since those belong to the imaging path.
		/// </summary>
		private static IEnumerable<XmlNode> GetOperationDataNodesToImport(XmlDocument xmlDoc)
		{
			XmlNodeList operationData = xmlDoc.SelectNodes("/export/screen/measurementData/operationData");
			foreach (XmlNode operationDataNode in operationData)
			{
				XmlNode primaryResultLevel = operationDataNode.SelectSingleNode("*[1]/*[@isPrimaryResult='true']");
				if (primaryResultLevel.Name == "file")
				{
					continue; // Imaging data.
				}
				yield return operationDataNode;
			}
		}

		/// <summary>
		/// First fixes the matrix names with one empty list per name, then fills the lists by one
		/// of three layouts. With a single results node, points are routed by AnalysisParameter
		/// name. With one container per resultSet, each container gets its own block of matrices.
		/// Otherwise each resultSet gets a block.
		/// </summary>
		private IEnumerable<IEnumerable<ImportedResult>>  ImportDataImaging(out string[] definedMatrixNames, XmlDocument xmlDoc)
		{
			XmlNode evaluationResult = GetEvaluationResultNode(xmlDoc);
			
			bool analysisParametersFirstResultContainerFirstResultsCountIsOne;
			bool allResultsNodesFirstResultContainerCountIsOne;
			int numResultContainersInFirstResultSet;
			XmlNodeList resultContainers;
			XmlNodeList analysisParametersFirstResultContainerFirstResults;
			if (!GetImagingInfo(evaluationResult, out analysisParametersFirstResultContainerFirstResults,
				out analysisParametersFirstResultContainerFirstResultsCountIsOne, out allResultsNodesFirstResultContainerCountIsOne,
				out numResultContainersInFirstResultSet, out resultContainers))
			{
				throw new InvalidDataException("Unexpected imaging format.");
			}

			List<List<ImportedResult>> matrixResults = DeterminMatrixNames(out definedMatrixNames, analysisParametersFirstResultContainerFirstResults, 
														allResultsNodesFirstResultContainerCountIsOne, numResultContainersInFirstResultSet, resultContainers);

			XmlNodeList resultSetNodes = evaluationResult.SelectNodes("results/resultSet");
			if (resultSetNodes == null)
			{
				throw new InvalidDataException("No resultSet nodes found.");
			}

			if (allResultsNodesFirstResultContainerCountIsOne)
			{
				ImportImageDataPointsAllResultsInOneElement(definedMatrixNames, resultSetNodes, matrixResults);
			}
			else
			{
				if (numResultContainersInFirstResultSet == 1)
				{
					ImportImageDataPointsOneResultContainerPerResultSet(definedMatrixNames, resultContainers, matrixResults);
				}
				else
				{
					ImportImageDataPoints(definedMatrixNames, resultSetNodes, matrixResults);
				}
			}
			return matrixResults;
		}

		/// <summary>
		/// The AnalysisParameter attributes of the first results node in the first container of
		/// every resultSet; they define matrix names and counts.
		/// </summary>
		private static XmlNodeList GetAnalysisParametersFirstResultContainerFirstResults(XmlNode evaluationResult)
		{
			return evaluationResult.SelectNodes("results/resultSet/resultContainer[1]/results[1]/*/@AnalysisParameter");
		}

		/// <summary>
		/// Gives each container a consecutive block of matrices, sized by the distinct names in
		/// that container's first results. Example: containers with 2 and 3 names fill matrices 0–1
		/// and 2–4.
		/// </summary>
		private void ImportImageDataPointsOneResultContainerPerResultSet(string[] definedMatrixNames, XmlNodeList resultContainers, List<List<ImportedResult>> matrixResults)
		{
			int baseMatrix = 0;
			int[] numMatricesPerAnalysis = GetNumMatricesPerAnalysis(resultContainers);
			int i=0;
			foreach (XmlNode resultContainer in resultContainers)
			{
				XmlNodeList allDps = resultContainer.SelectNodes("results[1]/*[@AnalysisParameter]");
				int numMatricesInResultSet = numMatricesPerAnalysis[i];
				ImportAllImagingResultsForAnalysis(definedMatrixNames, matrixResults, allDps, baseMatrix, numMatricesInResultSet);
				if (allDps == null)
				{
					throw new InvalidDataException("No dps found in resultSet");
				}
				baseMatrix += numMatricesInResultSet;
				i += 1;
			}
		}

		private int[] GetNumMatricesPerAnalysis(XmlNodeList resultContainers)
		{
			return
				GetMatrixNamesFromResultContainersAsEnumerable(resultContainers).Select(x => x.Count()).ToArray();
		}

		/// <summary>
		/// Each resultSet gets a block sized by the attribute count in its first container's first
		/// results, starting where the previous block ended.
		/// </summary>
		private void ImportImageDataPoints(string[] definedMatrixNames, XmlNodeList resultSetNodes, List<List<ImportedResult>> matrixResults)
		{
			int baseMatrix = 0;
			foreach (XmlNode resultSetNode in resultSetNodes)
			{
				XmlNodeList firstResults = resultSetNode.SelectNodes("resultContainer[1]/results[1]/*/@AnalysisParameter");
				if (firstResults == null)
				{
					throw new InvalidDataException("First result not found in resultSet");
				}
				int numMatricesInResultSet = firstResults.Count;
				XmlNodeList allDps = resultSetNode.SelectNodes("resultContainer/results/*[@AnalysisParameter]");
				ImportAllImagingResultsForAnalysis(definedMatrixNames, matrixResults, allDps, baseMatrix, numMatricesInResultSet);
				baseMatrix += numMatricesInResultSet;
			}
		}

		/// <summary>
		/// Deals data points round-robin across a block. Example: baseMatrix 2 and 3 matrices send
		/// points to 2, 3, 4, 2, 3, 4 and so on. ImportImageDataPoint checks each point's name
		/// against the target, so the points must repeat the parameters in the same order.
		/// </summary>
		private void ImportAllImagingResultsForAnalysis(string[] definedMatrixNames, List<List<ImportedResult>> matrixResults, XmlNodeList resultSetDps, int baseMatrix, int numMatricesInResultSet)
		{
			if (resultSetDps == null)
			{
				throw new InvalidDataException("No dps found in resultSet");
			}
			int matrixNumOffset = 0;
			foreach (XmlNode dp in resultSetDps)
			{
				ImportImageDataPoint(dp, matrixNumOffset + baseMatrix, matrixResults, definedMatrixNames);
				matrixNumOffset++;
				if (matrixNumOffset == numMatricesInResultSet)
				{
					matrixNumOffset = 0;
				}
			}
		}

		/// <summary>
		/// Reads only the first resultSet and looks up each data point's matrix by its
		/// AnalysisParameter, so the order of points does not matter here.
		/// </summary>
		private void ImportImageDataPointsAllResultsInOneElement(string[] definedMatrixNames, XmlNodeList resultSetNodes, List<List<ImportedResult>> matrixResults)
		{
			XmlNode resultSetNode = resultSetNodes[0];
			XmlNodeList firstResults = resultSetNode.SelectNodes("resultContainer[1]/results[1]/*/@AnalysisParameter");
			if (firstResults == null)
			{
				throw new InvalidDataException("First result not found in resultSet");
			}
			XmlNodeList allDps = resultSetNode.SelectNodes("resultContainer/results/*[@AnalysisParameter]");
			if (allDps == null)
			{
				throw new InvalidDataException("No dps found in resultSet");
			}
			foreach (XmlNode dp in allDps)
			{
				string analysisParameter = dp.Attributes["AnalysisParameter"].Value;
				// A result of -1 means no defined name matched.
				int targetMatrix = definedMatrixNames.IndexWhere(x => x == analysisParameter);
				if (targetMatrix == -1)
				{
					throw new InvalidProgramException(string.Format("Could not find matrixName {0}", analysisParameter));
				}
				ImportImageDataPoint(dp, targetMatrix, matrixResults, definedMatrixNames);
			}
		}

		/// <summary>
		/// Must mirror the count logic in IsCompatibleImaging. Names are made distinct in the
		/// single-element case and per container in the one-container case; in the remaining case
		/// they are kept as listed. An empty name list throws.
		/// </summary>
		private static List<List<ImportedResult>> DeterminMatrixNames(out string[] definedMatrixNames, XmlNodeList analysisParametersFirstResultContainerFirstResults,
			bool allResultsNodesFirstResultContainerCountIsOne, int numResultContainersInFirstResultSet, XmlNodeList resultContainers)
		{
			if (allResultsNodesFirstResultContainerCountIsOne)
			{
				IEnumerable<string> names = analysisParametersFirstResultContainerFirstResults.Cast<XmlNode>().Select(n => n.Value).Distinct();
				definedMatrixNames = names.ToArray();
			}
			else
			{
				if (numResultContainersInFirstResultSet == 1)
				{
					definedMatrixNames = GetMatrixNamesFromResultContainers(resultContainers).ToArray();
				}
				else
				{
					definedMatrixNames = analysisParametersFirstResultContainerFirstResults.Cast<XmlNode>().Select(x => x.Value).ToArray();
				}
			}

			int numMatrices = definedMatrixNames.Length;
			if (numMatrices == 0)
			{
				throw new InvalidProgramException("No AnalysisParameter attributes found in imaging file.");
			}
			List<List<ImportedResult>> matrixResults = new List<List<ImportedResult>>(numMatrices);
			for (int i = 0; i < numMatrices; i++)
			{
				matrixResults.Add(new List<ImportedResult>());
			}
			return matrixResults;
		}

		private static List<string> GetMatrixNamesFromResultContainers(XmlNodeList resultContainers)
		{
			List<string> allNames = new List<string>();
			foreach (IEnumerable<string> names in GetMatrixNamesFromResultContainersAsEnumerable(resultContainers))
			{
				allNames.AddRange(names);
			}
			return allNames;
		}

		/// <summary>
		/// Lazy: one distinct name sequence per container, evaluated only when enumerated.
		/// </summary>
		private static IEnumerable<IEnumerable<string>> GetMatrixNamesFromResultContainersAsEnumerable(XmlNodeList resultContainers)
		{
			foreach (XmlNode resultContainer in resultContainers)
			{
				XmlNodeList firstResults = resultContainer.SelectNodes("results[1]/*/@AnalysisParameter");
				IEnumerable<string> names = firstResults.Cast<XmlNode>().Select((XmlNode n) => n.Value).Distinct();
				yield return names;
			}
		}

		/// <summary>
		/// The result is appended before the name check, and a mismatch between the point's
		/// AnalysisParameter and the target matrix's name throws.
		/// </summary>
		private void ImportImageDataPoint(XmlNode dp, int targetMatrix, List<List<ImportedResult>> matrixResults, string[] definedMatrixNames)
		{
			ImportedResult result = ImportData(dp, true);
			matrixResults[targetMatrix].Add(result);

			XmlAttribute analysisParameter = dp.Attributes["AnalysisParameter"];
			if (analysisParameter == null)
			{
				throw new InvalidDataException("AnalysisParameter attribute not found");
			}
			if (analysisParameter.Value != definedMatrixNames[targetMatrix])
			{
				throw new InvalidDataException("The AnalysisParameter attributes are not in expeceted order");
			}
		}

		/// <summary>
		/// Returns every dp-prefixed child of one operationData node, in document order.
		/// </summary>
		private static XmlNodeList GetDataPointsNodes(XmlNode operationDataNode)
		{
			XmlNodeList dataPointsNodes = operationDataNode.SelectNodes(XpathStartsWithLocalNameDp);
			if (dataPointsNodes == null)
			{
				throw new InvalidDataException(string.Format("There are no dataPoint nodes {0} under /export/screen/measurementData/operationData"));
			}
			return dataPointsNodes;
		}

		/// <summary>
		/// Lazy sequence; each element is parsed only when enumerated, using the instance state
		/// current at that time.
		/// </summary>
		private IEnumerable< ImportedResult> ImportResults (XmlNodeList dataPointsNodes, bool isPrimary)
		{
			foreach (XmlNode dataPointNode in dataPointsNodes)
			{
				ImportedResult result = ImportData(dataPointNode, isPrimary);
				yield return result;
			}
		}
		/// <summary>
		/// Converts wellId to a position using the plate size from _importInfo. Endpoint data gets
		/// no iteration fields. Kinetic data takes plateIteration, iteration and time from
		/// attributes. Spectral data maps the wavelength to an iteration.
		/// </summary>
		private ImportedResult ImportData(XmlNode dataPointNode, bool isPrimary)
		{
			int plateNum = int.Parse(dataPointNode.Attributes["plateNr"].Value);
			string wellId = dataPointNode.Attributes["wellId"].Value;
			int position = WellIdHelpers.ConvertWellIdToPos(wellId, _importInfo.PlateWidth, _importInfo.PlateHeight);
			
			double result = ImportReading(dataPointNode, isPrimary);
			
			if (_importInfo.IsReadingTypeEndpoint)
			{
				return new ImportedResult(plateNum, position, result);
			}
			
			if (_importInfo.IsReadingTypeKinetic)
			{
				XmlAttribute plateIterationStartAttribute = dataPointNode.Attributes["plateIterationStart"];
				// A missing start attribute becomes an empty string, which
				// GetTimeAdjustedForPlateIterationStartTime treats as no start-time adjustment.
				string plateIterationStart = (plateIterationStartAttribute == null) ? "" : plateIterationStartAttribute.Value;
				return new ImportedResult(plateNum, position, result, dataPointNode.AttributeValueAsInt("plateIteration"), dataPointNode.AttributeValueAsInt("iteration"), dataPointNode.AttributeValueAsInt("time"), plateIterationStart);
			}
			
			if (_importInfo.IsReadingTypeSpectral)
			{
				int wavelength = GetWavelengthFromDataPointNode(dataPointNode);
				if (_wavelengthStep <= 0)
				{
					throw new InvalidDataException("Wavelength step must be >= 1");
				}
				
				// Wavelength 420 with start 400 and step 10 gives (20 / 10) + 1 = 3, so the first
				// wavelength is iteration 1; the wavelength itself is stored as the time.
				int iteration = (wavelength - _wavelengthStart) / _wavelengthStep + 1;
				int time = wavelength;
				return new ImportedResult(plateNum, position, result, iteration, iteration, time, null);
			}

			throw new NotImplementedException();
		}

		private static int GetWavelengthFromDataPointNode(XmlNode dataPointNode)
		{
			// Takes the first attribute whose name ends with "wavelength"; First throws if the
			// data point has none.
			XmlNode wavelengthNode = dataPointNode.Attributes.Cast<XmlNode>().First(x => x.Name.EndsWith("wavelength"));
			return int.Parse(wavelengthNode.InnerText);
		}

		/// <summary>
		/// The primary reading is the child flagged isPrimaryResult='true'; the non-primary reading
		/// is always the child named reference.
		/// </summary>
		private static double ImportReading(XmlNode dataPointNode, bool isPrimary)
		{
			string dataTxt;
			if (isPrimary)
			{
				XmlNode primaryResultNode = dataPointNode.SelectSingleNode("*[@isPrimaryResult='true']");
				if (primaryResultNode == null)
				{
					throw new InvalidDataException(string.Format("There is a not a primary result node under under /export/screen/measurementData/operationData/dpXXX"));
				}
				dataTxt = primaryResultNode.InnerText;
			}
			else
			{
				XmlNode referenceNode = dataPointNode.SelectSingleNode("reference");
				if (referenceNode == null)
				{
					throw new InvalidDataException(string.Format("There is a not a reference result node under under /export/screen/measurementData/operationData/dpXXX"));
				}

				dataTxt = referenceNode.InnerText;
			}
			
			double result;
			try
			{
				// XmlConvert uses the invariant XML number format: "1.5", "INF" and "NaN" parse,
				// and a comma decimal such as "1,5" does not.
				result = XmlConvert.ToDouble(dataTxt);
			}
			catch (Exception)
			{
				throw new InvalidDataException(string.Format("The reading value: '{0}' cannot be parsed as a number.", dataTxt));
			}
			return result;
		}

		/// <summary>
		/// Path of the cached document; LoadFileToImport compares against it to decide whether to
		/// reload.
		/// </summary>
		private string _loadedToImportFilePath;
		private XmlDocument _xmlDoc;
		/// <summary>
		/// Set by a successful IsCompatible and read throughout parsing; null means no compatible
		/// file is known.
		/// </summary>
		private ImportInfo _importInfo;
		private List<AdditionalParam> _additionalParams;
		private KineticHandling _kineticHandling;
		private bool _isLabelFree;
		private bool _isLabelFreeBioChemicalAssay;
		private OperationDataType _operationData;
		/// <summary>
		/// Set once the reference start time for cycle 0 has been captured in
		/// _firstReadingDateTime.
		/// </summary>
		private bool _firstCycleReadingProcessedYet;
		private DateTime _firstReadingDateTime;
		/// <summary>
		/// Single-entry cache of the last parsed plate-iteration start text and its DateTime value.
		/// </summary>
		private string _lastParsedPlateIterationStartString;
		private DateTime _lastParsedPlateIterationStartResult;
		private bool _isWavelengthScan;
		/// <summary>
		/// Number of steps between start and end, set by SetupWavelengthScanInfo.
		/// </summary>
		private int _wavelengthsNum;
		private int _wavelengthStep;
		private int _wavelengthStart;
	}
}
