/*
 * Extends XmlDocument with readers for an assay document whose root is an assay element, chiefly
 * to build a LayoutEditorPopulation. The assay's analysis attribute picks the path, and manta is
 * assumed when it is absent or empty. The manta path deserializes the microplate element from the
 * microplate section in one XmlSerializer pass. The plugin path assembles the object field by
 * field from assay/microplate, filling defaults and inferring calibrator groups. The static entry
 * points first load a string into a fresh instance, and the string variant serializes the result
 * without namespace declarations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using NormeRex.WebDesktopCommon.Layout;

namespace NormeRex.WebDesktopCommon
{
    public class XmlDocumentAssayBase : XmlDocument
    {
        /// <summary>
        /// GetAnalysisType maps the lowercase analysis attribute values "manta" and "plugin" onto
        /// these members.
        /// </summary>
        public enum AnalysisType
        {
            Manta,
            Plugin
        }

        public static LayoutEditorPopulation GetLayoutEditorPopulation(string assayXml)
        {
            // A fresh document per call; LoadXml throws XmlException on malformed input before any
            // layout is read.
            var a = new XmlDocumentAssayBase();
            a.LoadXml(assayXml);
            return a.GetLayoutEditorPopulation();
        }

        public static string GetLayoutEditorPopulationAsString(string assayXml)
        {
            var a = GetLayoutEditorPopulation(assayXml);
            return SerializeStringNoNamespace(typeof (LayoutEditorPopulation), a);
        }

        /// <summary>
        /// Manta assays take the microplate element from the "microplate" section as it stands; any
        /// other kind is built field by field from the assay element's "microplate" child.
        /// </summary>
        public LayoutEditorPopulation GetLayoutEditorPopulation()
        {
            // An analysis value other than manta or plugin throws here, so only plugin assays
            // reach the field-by-field path.
            if (GetAnalysisTypeIsManta())
            {
                var microplateNode = SelectMicroplateNode();
                // SelectMicroplateNode turns a missing section or element into null, which is
                // passed on to the caller.
                if (microplateNode == null) return null;
                var microplateXml = microplateNode.OuterXml;
                var layoutPopulation = DeserializeString(microplateXml, typeof (LayoutEditorPopulation)) as LayoutEditorPopulation;
                if(layoutPopulation != null)
                {
                    // Manta layouts always use curve selection, whatever the deserialized section
                    // held.
                    layoutPopulation.CurveSelection = "curve";
                }
                return layoutPopulation;
            }

            return GetLayoutEditorPopulationPluginAnalysis();
        }

        private LayoutEditorPopulation GetLayoutEditorPopulationPluginAnalysis()
        {
	        // This path needs "microplate" to be a child of the assay element, not the one nested in
	        // sections as on the Manta path.
	        var microplateNode = SelectSingleNode("assay/microplate");
            // Without this element there is no layout, and null is returned rather than an
            // exception.
            if (microplateNode == null) return null;
            // Unlike the manta layout, sample types and rules here sit in sampleTypes and rules
            // wrappers. Each match is deserialized separately, in document order.
            var sampleTypes = DeserializeNodeList<SampleType>(microplateNode.SelectNodes("sampleTypes/sampleType"));
            var rules = DeserializeNodeList<Rule>(microplateNode.SelectNodes("rules/rule"));

            var rackMode = false;
            var rackModeNode = microplateNode.SelectSingleNode("surface/rackMode");
            // The element's text is parsed; a missing node leaves rack mode false.
            if (rackModeNode != null) rackMode = bool.Parse(rackModeNode.InnerText);
            
            // A missing or unparsable multiple_container attribute counts as false.
            var isMultipleContainer = IsMultipleContainer();

            // Only the exact lowercase "microplate" is renamed. A missing attribute becomes
            // "Microplate", while container="rack" stays "rack".
            var containerXmlAttributeValue = GetOptionalAttribute(microplateNode, "container", "microplate");
            string containerFinalXmlAttributeValue;
            if (containerXmlAttributeValue == "microplate")
                containerFinalXmlAttributeValue = "Microplate";
            else
                containerFinalXmlAttributeValue = containerXmlAttributeValue;

            // These defaults stand for single containers, whose attributes for these settings are
            // never read.
            var selectCalibratorsAverageOption = false;
            var curveSelection = "curve";
            var selectCurveByGroups = "";
            if(isMultipleContainer)
            {
                curveSelection = GetOptionalAttribute(microplateNode, "curveSelection", "curve");
                // Defaults to true when absent, but a present value other than true or false
                // throws FormatException.
                selectCalibratorsAverageOption = GetOptionalAttributeBool(microplateNode, "selectCalibratorsAverageOption", true);
                // Group mode needs groupTypes. An absent or empty attribute (GetOptionalAttribute
                // returns "" for groupTypes="") throws InvalidProgramException.
                if(curveSelection == "group")
                {
                    selectCurveByGroups = GetOptionalAttribute(microplateNode, "groupTypes", "");
                    if (string.IsNullOrEmpty(selectCurveByGroups))
                        throw new InvalidProgramException("'groupTypes' attribute missing in XML");
                }
            }

            // An explicit non-empty calibratorSampleId wins. Otherwise the code tries, in order, a
            // sample type named exactly "Calibrator" (case-sensitive), any type with Id 2, and
            // then the first type whose name starts with "std" in any case, such as "Std1".
            var calibratorGroups = GetOptionalAttribute(microplateNode, "calibratorSampleId", "");
            if (string.IsNullOrEmpty(calibratorGroups))
            {
                var sampleTypeCalibratorName = sampleTypes.FirstOrDefault(x => x.Name == "Calibrator");
                if (sampleTypeCalibratorName != null)
                {
                    calibratorGroups = sampleTypeCalibratorName.Id.ToString();
                }
                else if (sampleTypes.Any(x => x.Id == 2))
                {
                    // if no calibrator sample type by name was found, assume Id 2
                    calibratorGroups = "2";
                }
                else
                {
                    var sampleTypeStdName = sampleTypes.FirstOrDefault(x => x.Name.ToLower().StartsWith("std"));
                    if (sampleTypeStdName != null)
                    {
                        calibratorGroups = sampleTypeStdName.Id.ToString();
                    }
                    else
                        calibratorGroups = "";
                }
            }

            // Strict parsing as above; absent means false.
            var groupCalibratorTypes = GetOptionalAttributeBool(microplateNode, "groupByCalibratorType", false);

            // The sampleLocationsList height and width attributes and the surfaceType, default and
            // rack elements are required, and a missing one throws. Default keeps the inner markup
            // with only leading whitespace trimmed.
            var layoutPopulation = new LayoutEditorPopulation
                {
                    Height = int.Parse(microplateNode.SelectSingleNode("sampleLocationsList/@height").Value),
                    Width = int.Parse(microplateNode.SelectSingleNode("sampleLocationsList/@width").Value),
                    RackMode = microplateNode.SelectSingleNode("surface/surfaceType").InnerText == "rack",
                    EraseOnly = rackMode,
                    Default = microplateNode.SelectSingleNode("default").InnerXml.TrimStart(),
                    SampleTypes = sampleTypes,
                    Rules = rules,
                    IsMultiple = isMultipleContainer,
                    ContainerName = containerFinalXmlAttributeValue,
                    SelectCalibratorsAverageOption = selectCalibratorsAverageOption,
                    CalibratorGroups = calibratorGroups,
                    GroupCalibratorTypes = groupCalibratorTypes,
                    CurveSelection = curveSelection,
                    SelectCurveByGroupTypes = selectCurveByGroups

                };
            return layoutPopulation;
        }

        public string GetAnalysisTypeString()
        {
            // Absent and empty attributes both yield "manta".
            var strAnalysisType = GetOptionalAssayAttributeValueOrDefault("analysis", "manta");

            return strAnalysisType;
        }

        public AnalysisType GetAnalysisType()
        {
            var t = GetAnalysisTypeString();

            // Matching is exact and case-sensitive, so "Manta" throws ArgumentException.
            switch (t)
            {
                case "manta":
                    return AnalysisType.Manta;
                case "plugin":
                    return AnalysisType.Plugin;
                default:
                    throw new ArgumentException(string.Format("unknow analysis type {0}", t));
            }
        }

        /// <summary>
        /// Each call rereads the attribute and throws for unknown types.
        /// </summary>
        public bool GetAnalysisTypeIsManta()
        {
            return GetAnalysisType() == AnalysisType.Manta;
        }

        public bool GetAnalysisTypeIsPlugin()
        {
            return GetAnalysisType() == AnalysisType.Plugin;
        }

        protected string GetOptionalAssayAttributeValueOrDefault(string strAttributeName, string defaultString)
        {
            var strValue = GetOptionalAssayAttributeValue(strAttributeName);

            // Missing attributes come back as string.Empty, so a missing and an empty attribute
            // both take the default.
            if (strValue == string.Empty) return defaultString;
            return strValue;
        }

        protected string GetOptionalAssayAttributeValue(string strAttributeName)
        {
            var attribute = GetAssayAttribute(strAttributeName);
            if (attribute == null) return string.Empty;
            return attribute.Value;
        }

        protected string GetOptionalAssayAttributeValue(string strAttributeName, string defaultAttributeValue)
        {
            var strValue = GetOptionalAssayAttributeValue(strAttributeName);
            // Behaves like GetOptionalAssayAttributeValueOrDefault, also treating null as missing.
            if (string.IsNullOrEmpty(strValue)) return defaultAttributeValue;
            return strValue;
        }

        protected XmlNode GetAssayAttribute(string strAttributeName)
        {
            // The lookup is relative to the document, so the root element must be assay; otherwise
            // SelectSingleNode returns null and this throws.
            return SelectSingleNode("assay").Attributes.GetNamedItem(strAttributeName);
        }

        private XmlNode SelectMicroplateNode()
        {
            try
            {
                // A missing section makes the inner call run on null. Any such exception is caught
                // and reported as no microplate.
                return GetSingleNodeSectionMicroplate().SelectSingleNode("microplate");
            }
            catch (Exception)
            {
                return null;
            }
        }

        public XmlNode GetSingleNodeSectionMicroplate()
        {
            return GetSingleNodeSection("microplate");
        }

        public string GetSectionXPath(string id)
        {
            // For example, id "microplate" gives /assay/sections/section[@id='microplate'].
            return "/assay/sections/section[@id='" + id + "']";
        }

        public XmlNode GetSingleNodeSection(string id)
        {
            return SelectSingleNode(GetSectionXPath(id));
        }

        public string GetOptionalAttribute(XmlNode node, string attributeName, string defaultValue)
        {
            var attribute = node.Attributes[attributeName];
            // A present but empty attribute returns "", not the default, unlike the assay-level
            // helpers.
            if (attribute != null)
                return attribute.Value;
            return defaultValue;
        }

        private bool GetOptionalAttributeBool(XmlNode node, string attributeName, bool defaultValue)
        {
            // The default is passed as "true" or "false", so a missing attribute parses cleanly. A
            // present value is parsed strictly.
            var attribute = GetOptionalAttribute(node, attributeName, defaultValue.ToString().ToLower());
            return bool.Parse(attribute);
        }

        public bool IsMultipleContainer()
        {
            // Read with the lenient parser, so a value such as "yes" falls back to false.
            return GetOptionalAssayAttributeValueAsBool("multiple_container", false);
        }

        public bool GetOptionalAssayAttributeValueAsBool(string strAttributeName, bool defaultValue)
        {
            var strValue = GetOptionalAssayAttributeValueOrDefault(strAttributeName, "");
            if (!string.IsNullOrEmpty(strValue))
            {
                bool b;
                // Unlike GetOptionalAttributeBool, an unparsable value falls back to the default
                // instead of throwing.
                if (bool.TryParse(strValue, out b))
                    return b;
            }
            return defaultValue;
        }

        protected List<T> DeserializeNodeList<T>(XmlNodeList nodeList) where T : class
        {
            // No matching nodes gives an empty list, never null.
            var list = new List<T>();
            foreach (XmlNode node in nodeList)
            {
                list.Add(DeserializeString(node.OuterXml, typeof (T)) as T);
            }
            return list;
        }

        protected static object DeserializeString(string s, Type type)
        {
            // Empty input is rejected up front with a message, before XmlSerializer would fail on
            // it.
            if (string.IsNullOrEmpty(s))
            {
                throw new NullReferenceException("Null value for string to be deserialized");
            }
            using (var reader = new StringReader(s))
            {
                // A new serializer is built on each call; the target type must match the XML root
                // for Deserialize to succeed.
                var xs = new XmlSerializer(type);
                object st = xs.Deserialize(reader);
                reader.Close();
                return st;
            }
        }

        protected static string SerializeString(Type type, object obj)
        {
            using (var writer = new StringWriter())
            {
                // Output includes the XML declaration and the serializer's default xsi and xsd
                // namespace declarations.
                var xs = new XmlSerializer(type);
                xs.Serialize(writer, obj);
                writer.Close();
                return writer.ToString();
            }
        }

        protected static string SerializeStringNoNamespace(Type type, object obj)
        {
            using (var writer = new StringWriter())
            {
                var xs = new XmlSerializer(type);
                // Registering an empty prefix with an empty namespace stops XmlSerializer from
                // writing the xsi and xsd declarations on the root element.
                var nspace = new XmlSerializerNamespaces();
                nspace.Add("", "");
                xs.Serialize(writer, obj, nspace);
                writer.Close();
                return writer.ToString();
            }
        }
    }
}
