/*
 * Validates a MatrixTransformAnalysis configuration, given as a file path or an XML string, and
 * returns a readable error message on the first rule that fails. Both public entry points parse
 * the XML and then go through the private Validate overload. That overload checks the XSD schema
 * and the default namespace first, then applies any matching automatic corrections, and finally
 * runs the structural checks in a fixed order: matrix nodes, report content ids, report items,
 * then transform settings. Corrected documents are written back to the file or to the caller's
 * string. All XPath queries use the shared "ns" prefix bound in Nm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace NormeRex.Data
{
    public static class MatrixTransformAnalysisValidator
    {
        /// <summary>
        /// Namespace manager shared by every XPath query; the "ns" prefix is bound at the end of
        /// the static constructor, before any method can run.
        /// </summary>
        private static readonly XmlNamespaceManager Nm;
        /// <summary>
        /// Target namespace used to build new elements in corrections and to check the document's
        /// default namespace.
        /// </summary>
        private static readonly XNamespace Namespace;
        /// <summary>
        /// Per-transform class, a list of fit-method names; ValidateFitMethodSupport fails a
        /// transform whose FitMethod attribute value appears in the list for its class.
        /// </summary>
        private static readonly Dictionary<Xml.ClassName, string[]> ReportTransformsFitMethod;
        /// <summary>
        /// Element names under Report that ValidateReportItems scans in this order; ids of every
        /// kind are pooled to check uniqueness across kinds.
        /// </summary>
        private static readonly string[] ReportItems;

        static MatrixTransformAnalysisValidator()
        {
            Nm = new XmlNamespaceManager(new NameTable());
            // The implicit string conversion creates the XNamespace.
            Namespace = "http://www.normerex.com/matrixtransformanalysis";
            ReportTransformsFitMethod = new Dictionary<Xml.ClassName, string[]>
                                        {
                                            {
                                                Xml.ClassName.Layout, new[]
                                                                      {
                                                                          Xml.FitMethod.BestFit.ToString()
                                                                      }
                                            },
                                            {
                                                Xml.ClassName.Histogram, new[]
                                                                         {
                                                                             Xml.FitMethod.BestFit.ToString(),
                                                                             Xml.FitMethod.Custom.ToString()
                                                                         }
                                            },
                                            {
                                                Xml.ClassName.ScatterPlotXY, new[]
                                                                             {
                                                                                 Xml.FitMethod.BestFit.ToString(),
                                                                                 Xml.FitMethod.CubicSplineAkima.ToString(),
                                                                                 Xml.FitMethod.CubicSplineNatural.ToString(),
                                                                                 Xml.FitMethod.CubicSplineSmoothed.ToString(),
                                                                                 Xml.FitMethod.CubicSplineSmoothing.ToString(),
                                                                                 Xml.FitMethod.Custom.ToString(),
                                                                                 Xml.FitMethod.PointToPoint.ToString()
                                                                             }
                                            },
                                            {
                                                Xml.ClassName.CurveOverlay, new[]
                                                                            {
                                                                                "4PL",
                                                                                "5PL",
                                                                                Xml.FitMethod.AutoSmoothedSpline.ToString(),
                                                                                Xml.FitMethod.BestFit.ToString(),
                                                                                Xml.FitMethod.BoilingCurve.ToString(),
                                                                                Xml.FitMethod.Custom.ToString(),
                                                                                Xml.FitMethod.Exponential.ToString(),
                                                                                Xml.FitMethod.ExponentialBasic.ToString(),
                                                                                Xml.FitMethod.ExponentialDecay.ToString(),
                                                                                Xml.FitMethod.ExponentialHalfLife.ToString(),
                                                                                Xml.FitMethod.FallingExponential.ToString(),
                                                                                Xml.FitMethod.LangmuirAdsorptionIsotherm.ToString(),
                                                                                Xml.FitMethod.LinearRegression.ToString(),
                                                                                Xml.FitMethod.MichaelisMenten.ToString(),
                                                                                Xml.FitMethod.PointToPoint.ToString(),
                                                                                Xml.FitMethod.Power.ToString(),
                                                                                Xml.FitMethod.PowerCurveWithIntercept.ToString(),
                                                                                Xml.FitMethod.QuinticRegression.ToString(),
                                                                            }
                                            }
                                        };
            ReportItems = new[]
                          {
                              "SampleTable",
                              "MatrixTable",
                              "ValidationsTable",
                              "Layout",
                              "MatrixView",
                              "EvaluationsTable",
                              "Notes",
                              "Histogram",
                              "MeasurementMetaData",
                              "Text",
                              "TransformContent",
                              "ScatterPlotXY",
                              "Script",
                              "AdviceTable",
                              "CurveOverlay"
                          };

            // Each key is a predicate over the loaded document; when it returns true, its action
            // rewrites the document in place and the result is flagged as corrected.
            Corrections = new Dictionary<Func<XDocument, bool>, Action<XDocument>>();
            // Matches a minimal document that has Raw matrices but no Transforms, Matrices,
            // ValidationTables or Report sections, and whose non-Field raw ids are all present and
            // unique.
            Corrections.Add(document => IsNodeMissing(document, "//ns:MatrixTransformAnalysis/ns:Transforms", Nm) &&
                                        IsNodeMissing(document, "//ns:MatrixTransformAnalysis/ns:Matrices", Nm) &&
                                        IsNodeMissing(document, "//ns:MatrixTransformAnalysis/ns:ValidationTables", Nm) &&
                                        IsNodeMissing(document, "//ns:MatrixTransformAnalysis/ns:Report", Nm) &&
                                        ValidateReportItem(XPathEvaluate(document, "//ns:MatrixTransformAnalysis/ns:Raw/ns:Matrix[@Type!='Field']/@Id"), "Raw", out _),
                            delegate(XDocument document)
                            {
                                // Same non-Field raw ids as the predicate; they become one
                                // Matrices/Matrix entry each. For example, raw ids M1 and M2 yield
                                // two Matrix elements with those Ids.
                                var raw = ((System.Collections.IEnumerable)document.XPathEvaluate("//ns:MatrixTransformAnalysis/ns:Raw/ns:Matrix[@Type!='Field']/@Id", Nm)).Cast<XAttribute>().ToList();
                                var root = document.XPathSelectElement("//ns:MatrixTransformAnalysis", Nm);
                                var matrices = new XElement(Namespace + "Matrices");
                                foreach (var rawMatrix in raw)
                                {
                                    // Every generated Matrix gets a ReportContents element with
                                    // SampleTableReplicates="List".
                                    matrices.Add(new XElement(Namespace + "Matrix",
                                                              new XAttribute("Id", rawMatrix.Value),
                                                              new XElement(Namespace + "ReportContents", new XAttribute("SampleTableReplicates", "List"))));
                                }
                                root.Add(matrices);
                                // Adds a Report holding a single SampleTable with Id SampleTable1,
                                // so the later report checks have an item to work on.
                                root.Add(new XElement(Namespace + "Report",
                                                      new XElement(Namespace + "SampleTable",
                                                                   new XAttribute("Id", "SampleTable1"))));
                            });
            // Registered after Corrections is filled, which works because the correction lambdas
            // only use Nm when they are invoked.
            Nm.AddNamespace("ns", "http://www.normerex.com/matrixtransformanalysis");
        }

        /// <summary>
        /// Validates a file on disk and returns false with a message when it is malformed or breaks
        /// a rule. An empty path or a missing file throws instead. The file is rewritten only when
        /// a correction was applied.
        /// </summary>
        public static bool Validate(string xmlFilePath, out string errorMessage)
        {
            var doc = LoadXDocument(xmlFilePath, out errorMessage);
            if (doc == null)
            {
                return false;
            }

            if (!Validate(doc, out var corrected, out errorMessage))
            {
                return false;
            }

            if (corrected)
            {
                // Saving happens only after the whole validation passes, so a corrected but still
                // invalid document never reaches disk.
                doc.Save(xmlFilePath);
            }

            return true;
        }

        /// <summary>
        /// Same flow as the file overload, but for an XML string. On success with corrections,
        /// configXml is replaced by the corrected document; otherwise it is left unchanged.
        /// </summary>
        public static bool ValidateString(ref string configXml, out string errorMessage)
        {
            var doc = ParseXDocument(configXml, out errorMessage);
            if (doc == null || !Validate(doc, out var corrected, out errorMessage))
            {
                return false;
            }
            if (corrected)
            {
                // XDocument.ToString produces the XML without its declaration.
                configXml = doc.ToString();
            }
            return true;
        }

        /// <summary>
        /// Order matters here. Schema and namespace checks run on the document as given,
        /// corrections run only when those pass, and the structural checks then run on the
        /// corrected document.
        /// </summary>
        private static bool Validate(XDocument document, out bool isCorrected, out string errorMessage)
        {
            isCorrected = false;
            if (!XmlSchemaValidator.Validate(document, out errorMessage) || !ValidateActuateNamespace(document, out errorMessage))
            {
                // The prefix is also added when the namespace check fails, so both failures read
                // as schema errors.
                errorMessage = "Cannot verify specified configuration in accordance with xsd schema. " + errorMessage;
                return false;
            }
            // Where is evaluated lazily, so each predicate sees the changes made by corrections
            // applied before it.
            foreach (var correction in Corrections.Where(h => h.Key(document)))
            {
                correction.Value(document);
                isCorrected = true;
            }
            return Validate(document, out errorMessage);
        }

        private static Dictionary<Func<XDocument, bool>, Action<XDocument>> Corrections { get; }

        /// <summary>
        /// Moves the navigator to the first element, the root, and succeeds only if a namespace
        /// with an empty prefix, the default namespace, equals Namespace. A prefixed declaration of
        /// the same URI does not count.
        /// </summary>
        private static bool ValidateActuateNamespace(XDocument document, out string errorMessage)
        {
            errorMessage = null;
            var navigator = document.CreateNavigator();
            var exists = navigator.MoveToFollowing(XPathNodeType.Element);
            var namespaces = navigator.GetNamespacesInScope(XmlNamespaceScope.All);
            if (namespaces != null && namespaces.Any(h => string.IsNullOrEmpty(h.Key) && h.Value.Equals(Namespace.NamespaceName)))
            {
                return true;
            }
            errorMessage = "MatrixTransformAnalysis namespace is not specified.";
            return false;
        }

        /// <summary>
        /// Runs the four rule groups in sequence and stops at the first failure, so errorMessage
        /// describes only that one.
        /// </summary>
        private static bool Validate(XDocument document, out string errorMessage)
        {
            if (!ValidateNodes(document, out errorMessage))
            {
                return false;
            }
            if (!ValidateReportContent(document, out errorMessage))
            {
                return false;
            }
            if (!ValidateReportItems(document, out errorMessage))
            {
                return false;
            }
            return ValidateTransformSettings(document, out errorMessage);
        }

        /// <summary>
        /// Report content item ids under each Transform must be present and unique across all
        /// transforms together.
        /// </summary>
        private static bool ValidateReportContent(XDocument document, out string errorMessage)
        {
            return ValidateIds(XPathEvaluate(document, "//ns:MatrixTransformAnalysis/ns:Transforms/ns:Transform/ns:ReportContent/ns:Item/@Id"), "Transform ReportContent Item", out errorMessage);
        }

        /// <summary>
        /// Each Transform must have a Settings child element named after its ClassName attribute,
        /// and that element's fit method is then checked. The reported transform number is 1-based:
        /// the third Transform is reported as "3.".
        /// </summary>
        private static bool ValidateTransformSettings(XDocument document, out string errorMessage)
        {
            errorMessage = null;
            var transforms = XPathEvaluatesElements(document, "//ns:MatrixTransformAnalysis/ns:Transforms/ns:Transform");
            for (var i = 0; i < transforms.Count; ++i)
            {
                var transform = transforms[i];
                // Wrapping the element in a new XDocument lets the relative "ns:Transform/..."
                // paths start from that transform alone. Because the element already has a parent,
                // it is copied, so the original document is not altered.
                var doc = new XDocument(transform);
                var clName = XPathEvaluate(doc, "ns:Transform/@ClassName").FirstOrDefault();
                var settingsXPath = "ns:Transform/ns:Settings/ns:" + clName;
                var settings = XPathEvaluatesElements(doc, settingsXPath);
                if (!settings.Any())
                {
                    errorMessage = "The Settings for the transform " + (i + 1) + ". " + clName + " are not correct. " +
                                   "Check that the Settings element contains a " + clName + " element.";
                    return false;
                }
                if (!ValidateFitMethodSupport(settings, clName, i, out errorMessage))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Enum.Parse throws ArgumentException when clName is not a ClassName member name. Classes
        /// without an entry in ReportTransformsFitMethod always pass. A missing FitMethod attribute
        /// is compared as an empty string.
        /// </summary>
        private static bool ValidateFitMethodSupport(List<XElement> settings, string clName, int i, out string errorMessage)
        {
            errorMessage = null;
            var clNameParsed = (Xml.ClassName)Enum.Parse(typeof(Xml.ClassName), clName);
            // The settings list was selected by that same element name, so First finds a match.
            var fitMethod = settings.First(item => item.Name.LocalName.Equals(clName)).Attribute("FitMethod")?.Value ?? string.Empty;

            if (ReportTransformsFitMethod.ContainsKey(clNameParsed))
            {
                if (ReportTransformsFitMethod[clNameParsed].Contains(fitMethod))
                {
                    errorMessage = $"The Settings for the transform {(i + 1)}. {clName} are not correct. {clName} transform does not support '{fitMethod}' Fit Method.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Cross-checks matrix ids. Raw, Field and transform output ids must each be present and
        /// unique, and the Matrices section must hold exactly their combined count. Raw and output
        /// ids must also appear in Matrices. Finally, transform inputs, evaluations and conditions
        /// may refer only to ids in Matrices.
        /// </summary>
        private static bool ValidateNodes(XDocument document, out string errorMessage)
        {
            var rawIds = XPathEvaluate(document, "//ns:MatrixTransformAnalysis/ns:Raw/ns:Matrix[@Type!='Field']/@Id");
            if (!ValidateReportItem(rawIds, "Raw Matrix", out errorMessage))
            {
                return false;
            }

            var fieldIds = XPathEvaluate(document, "//ns:MatrixTransformAnalysis/ns:Raw/ns:Matrix[@Type='Field']/@Id");
            if (!ValidateReportItem(fieldIds, "Filed Data", out errorMessage))
            {
                return false;
            }

            var calcIds = XPathEvaluate(document, "//ns:MatrixTransformAnalysis/ns:Transforms/ns:Transform/ns:Matrices/ns:Output/ns:Matrix/@Id");
            if (!ValidateReportItem(calcIds, "Output Matrix", out errorMessage))
            {
                return false;
            }

            var matricesIds = XPathEvaluate(document, "//ns:MatrixTransformAnalysis/ns:Matrices/ns:Matrix/@Id");
            // Example: 2 raw, 1 Field and 3 output ids require exactly 6 Matrices ids. Field ids
            // are counted here but not checked for membership.
            if (matricesIds.Count != rawIds.Count + fieldIds.Count + calcIds.Count ||
                !ValidateMatrixIds(matricesIds, rawIds) || !ValidateMatrixIds(matricesIds, calcIds))
            {
                errorMessage = "There must be a Matrix element for each and every raw and calculated matrix.";
                return false;
            }

            var transformInputMatrixIds = XPathEvaluate(document, "//ns:MatrixTransformAnalysis/ns:Transforms/ns:Transform/ns:Matrices/ns:Input/ns:Matrix/@Id");
            if (!ValidateNodesCompliance(matricesIds, transformInputMatrixIds, "Transform Input Matrix", "Matrix", out errorMessage))
            {
                return false;
            }

            var validationMatrixIds = XPathEvaluate(document, "//ns:MatrixTransformAnalysis/ns:EvaluationTables/ns:Table/ns:Evaluation/@MatrixId");
            // "Undefined" is accepted as a MatrixId even though no matrix has that id.
            if (!ValidateNodesCompliance(matricesIds, validationMatrixIds, "Evaluation Matrix", "Matrix", out errorMessage, "Undefined"))
            {
                return false;
            }

            var evaluationsMatrixIds = XPathEvaluate(document, "//ns:MatrixTransformAnalysis/ns:ValidationTables/ns:Table/ns:Condition/@MatrixId");
            if (!ValidateNodesCompliance(matricesIds, evaluationsMatrixIds, "Condition Matrix", "Matrix", out errorMessage, "Undefined"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Thin wrapper around ValidateIds; itemName appears only in the error text.
        /// </summary>
        private static bool ValidateReportItem(IReadOnlyList<string> ids, string itemName, out string errorMessage)
        {
            return ValidateIds(ids, itemName, out errorMessage);
        }

        /// <summary>
        /// For each kind of report element, its ids must be present and unique within the kind.
        /// Some kinds also get an extra reference check. After the loop, ids must be unique across
        /// all kinds, so a SampleTable and a MatrixTable cannot share an id.
        /// </summary>
        private static bool ValidateReportItems(XDocument document, out string errorMessage)
        {
            var reportIds = new List<string>();
            errorMessage = null;
            foreach (var reportItem in ReportItems)
            {
                var reportTypeIds = XPathEvaluate(document, $"//ns:MatrixTransformAnalysis/ns:Report/ns:{reportItem}/@Id");
                // Ids are added before their own check, but on failure the method returns early,
                // so the pooled list is only used once every kind has passed.
                reportIds.AddRange(reportTypeIds);

                if (!ValidateIds(reportTypeIds, reportItem, out errorMessage))
                {
                    return false;
                }

                //custom validation for the report element
                switch (reportItem)
                {
                    case "SampleTable":
                        if (!ValidateCsvReferences(document, reportTypeIds, "//ns:MatrixTransformAnalysis/ns:Matrices/ns:Matrix/ns:ReportContents/@SampleTableIds", "SampleTable", out errorMessage))
                        {
                            return false;
                        }

                        break;
                    case "MatrixTable":
                        if (!ValidateCsvReferences(document, reportTypeIds, "//ns:MatrixTransformAnalysis/ns:Matrices/ns:Matrix/ns:ReportContents/@MatrixTableIds", "MatrixTable", out errorMessage))
                        {
                            return false;
                        }

                        break;
                    case "ValidationsTable":
                        // Every ValidationTables/Table id must name an existing ValidationsTable
                        // report item, and those table ids must be unique.
                        if (!ValidateTableReferences(document, reportTypeIds, "//ns:MatrixTransformAnalysis/ns:ValidationTables/ns:Table/@Id", "Validation", out errorMessage))
                        {
                            return false;
                        }

                        break;
                    case "EvaluationsTable":
                        if (!ValidateTableReferences(document, reportTypeIds, "//ns:MatrixTransformAnalysis/ns:EvaluationTables/ns:Table/@Id", "Evaluation", out errorMessage))
                        {
                            return false;
                        }
                        break;
                    case "AdviceTable":
                        if (!ValidateTableReferences(document, reportTypeIds, "//ns:MatrixTransformAnalysis/ns:AdviceTables/ns:Table/@Id", "Advice", out errorMessage))
                        {
                            return false;
                        }

                        break;
                    case "ScatterPlotXY":
                        // This check and the CurveOverlay check scan the whole document once per
                        // pass through their case, independent of reportTypeIds.
                        if (!ValidateScatterPlotXY(document, out errorMessage))
                        {
                            return false;
                        }
                        break;
                    case "CurveOverlay":
                        if (!ValidateCurveOverlay(document, out errorMessage))
                        {
                            return false;
                        }
                        break;
                }
            }
            if (!ValidateUnique(reportIds))
            {
                errorMessage = "All IDs in Report section should be unique.";
                return false;
            }
            // errorMessage is still null when every check above has passed, so this returns true.
            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Rejects a scatter plot whose trendline is switched on (Trendline exactly "1" or "true",
        /// case-sensitive) while TrendlineFitMethod is BestFit or Custom. When Trendline is absent
        /// or has any other value, the fit method is not checked.
        /// </summary>
        private static bool ValidateScatterPlotXY(XDocument document, out string errorMessage)
        {
            errorMessage = null;
            var scatterPlots = XPathEvaluatesElements(document, "//ns:MatrixTransformAnalysis/ns:Report/ns:ScatterPlotXY");
            foreach (var scatterPlot in scatterPlots)
            {
                var showTrendline = scatterPlot.Attribute("TrendlineFitMethod");
                var trendline = scatterPlot.Attribute("Trendline");
                if (trendline != null)
                {
                    if (trendline.Value.Equals("1") || trendline.Value.Equals("true"))
                    {
                        if (showTrendline != null)
                        {
                            if (showTrendline.Value.Equals(Xml.FitMethod.BestFit.ToString())
                                || showTrendline.Value.Equals(Xml.FitMethod.Custom.ToString()))
                            {
                                errorMessage = "The Settings for the report item " + scatterPlot.Attribute("Id")?.Value +
                                               " are not correct. " +
                                               "Scatter Plot XY report item does not support '" + showTrendline.Value + "' Fit Method.";
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Every CurveOverlay report item must contain at least one Curves/Curve descendant.
        /// </summary>
        private static bool ValidateCurveOverlay(XDocument document, out string errorMessage)
        {
            errorMessage = null;
            var curveOverlays = XPathEvaluatesElements(document, "//ns:MatrixTransformAnalysis/ns:Report/ns:CurveOverlay");
            foreach (var curveOverlay in curveOverlays)
            {
                // The query starts at the first child node and steps up with "..", so it searches
                // all descendants of this overlay. First requires the overlay to have at least one
                // child node.
                var curves = ((System.Collections.IEnumerable)curveOverlay.Nodes().First().XPathEvaluate("..//ns:Curves/ns:Curve", Nm)).OfType<XElement>();
                if (!curves.Any())
                {
                    errorMessage = "The Settings for the report item " + curveOverlay.Attribute("Id")?.Value +
                                   " are not correct. " +
                                   "Curve Overlay report item should have at least one Curve.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits comma-separated id lists from all matching attributes into single ids and
        /// requires each one to be a report item id of this kind. Empty entries are dropped, so
        /// "A,,B" gives A and B, but spaces are not trimmed, so " B" does not match B.
        /// </summary>
        private static bool ValidateCsvReferences(XDocument document, List<string> reportTypeIds, string csvPath, string itemName, out string errorMessage)
        {
            errorMessage = null;
            var csvValues = XPathEvaluate(document, csvPath);
            var referencedIds = csvValues.SelectMany(h => h.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
            if (!ValidateMatrixIds(reportTypeIds, referencedIds))
            {
                errorMessage = $"{itemName}IDs CSV list contains reference to non-existent {itemName}.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Two rules: every table id found at itemPath must exist among the report item ids, and
        /// those table ids must be unique among themselves.
        /// </summary>
        private static bool ValidateTableReferences(XDocument document, List<string> reportTypeIds, string itemPath, string errorTargetDescription, out string errorMessage)
        {
            var sampleTableIds = XPathEvaluate(document, itemPath);
            if (!ValidateNodesCompliance(reportTypeIds, sampleTableIds, errorTargetDescription + " configuration", errorTargetDescription + "sTable", out errorMessage))
            {
                return false;
            }
            if (!ValidateUnique(sampleTableIds))
            {
                errorMessage = $"{errorTargetDescription}sTable ID must be unique for each {errorTargetDescription} configuration.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fails on the first empty or missing-valued id, then on any duplicate; an empty list
        /// passes.
        /// </summary>
        private static bool ValidateIds(IReadOnlyList<string> ids, string itemName, out string errorMessage)
        {
            errorMessage = null;
            if (ids.Any(string.IsNullOrEmpty))
            {
                errorMessage = $"All {itemName} IDs should have value.";
                return false;
            }
            if (!ValidateUnique(ids))
            {
                errorMessage = $"All {itemName} IDs should be unique.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes when every id in nodesWith is in nodesTo, with variableName, when given, accepted
        /// as an extra allowed value.
        /// </summary>
        private static bool ValidateNodesCompliance(List<string> nodesTo, List<string> nodesWith, string errorTargetDescription, string errorEntity, out string errorMessage, string variableName = null)
        {
            errorMessage = null;
            if (!ValidateMatrixIds(nodesTo, nodesWith, variableName))
            {
                errorMessage = $"{errorTargetDescription} refers to non-existent {errorEntity}.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the count with the count of distinct values using default string equality,
        /// which is case-sensitive, so "a" and "A" count as different ids.
        /// </summary>
        private static bool ValidateUnique(IReadOnlyCollection<string> ids)
        {
            return ids.Count == ids.Distinct().Count();
        }

        /// <summary>
        /// Returns true when no id in idsAre is missing from idsToBe. Example: idsToBe [A, B] and
        /// idsAre [A, Undefined] fail, but pass once "Undefined" is given as variableName. Lookup
        /// is linear, so cost grows with the product of the two list sizes.
        /// </summary>
        private static bool ValidateMatrixIds(List<string> idsToBe, List<string> idsAre, string variableName = null)
        {
            var idsInAre = idsAre.Where(h => !idsToBe.Contains(h));
            if (!string.IsNullOrEmpty(variableName))
            {
                idsInAre = idsInAre.Where(h => h != variableName);
            }
            return !idsInAre.Any();
        }

        private static List<string> XPathEvaluate(XDocument document, string xPath)
        {
            // Expects the XPath to select attributes; the cast throws for any other node type. The
            // returned list holds the values in document order.
            return ((System.Collections.IEnumerable)document.XPathEvaluate(xPath, Nm)).Cast<XAttribute>().Select(h => h.Value).ToList();
        }

        private static List<XElement> XPathEvaluatesElements(XDocument document, string xPath)
        {
            // Expects the XPath to select elements only; the cast throws for any other node type.
            return ((System.Collections.IEnumerable)document.XPathEvaluate(xPath, Nm)).Cast<XElement>().ToList();
        }

        private static XDocument LoadXDocument(string filePath, out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(filePath))
            {
                // Only XmlException is turned into a message below; these two path errors reach
                // the caller as exceptions.
                throw new ArgumentNullException(filePath, @"Path to configuration can not be null.");
            }
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("Can not find " + filePath + " file.");
            }
            try
            {
                return XDocument.Load(filePath);
            }
            catch (XmlException ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Parse errors become errorMessage and a null return. Other exceptions, such as one from a
        /// null string, are not caught here.
        /// </summary>
        private static XDocument ParseXDocument(string xmlString, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                return XDocument.Parse(xmlString);
            }
            catch (XmlException ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// True when the path selects no element.
        /// </summary>
        private static bool IsNodeMissing(XDocument doc, string path, XmlNamespaceManager nsm)
        {
            return doc.XPathSelectElement(path, nsm) == null;
        }
    }
}
