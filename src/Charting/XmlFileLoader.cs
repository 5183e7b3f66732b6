using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

using XmlToExcel;
using XmlToExcel.ObjectModel;

namespace Charting
{
    /// <summary>
    /// Reads a report definition file, validates it against the embedded schemas and groups its
    /// elements into worksheets.
    /// </summary>
    internal class XmlFileLoader
    {
        private const string GROUP_TABLE_NODE = "GroupTable";
        private const string CHART_NODE = "Chart";
        private const string TEXT_NODE = "Text";
        private const string HYPERLINK_NODE = "Hyperlink";
        private const string IMAGE_NODE = "Image";
        private const string WATERMARK_NODE = "Watermark";

        public XmlFileLoader()
        {
        }

        #region methods

        /// <summary>
        /// Load the file containing all the nodes where each element defines a sheet or table.
        /// </summary>
        /// <param name="xmlFileName">Xml file containing all the table definitions.</param>
        /// <returns>FileStructureInfo class containing all the model class id defined in the xml definition file.</returns>
        internal FileStructureInfo LoadFileStructure(string xmlFileName)
        {
            #region Parameter Check
            HelperUtilities.ValidateStringNotNullAndNotEmpty(xmlFileName, "xmlFileName");

            if (!File.Exists(xmlFileName))
                throw new FileNotFoundException(xmlFileName + " file not found.");
            #endregion

            #region Load xml document
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external entities and DTDs named in the file are not fetched while
            // loading.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(xmlFileName);

            // Validation runs before parsing, so only schema-valid documents reach the element
            // providers.
            ValidateFile(xmlDocument);
            #endregion

            #region Load xml nodes into Model objects
            FileStructureInfo fileStructure;
            fileStructure = new FileStructureInfo(xmlFileName, xmlDocument);
            // Sheet zero is always an unnamed sheet that collects every element with no sheet
            // name, so it exists even when no element uses it.
            fileStructure.Sheets.Add(new WorksheetInfo());

            foreach (XmlNode xmlNode in xmlDocument.DocumentElement.ChildNodes)
            {
                // Comments and other non-element nodes carry no definition.
                if (xmlNode.NodeType != XmlNodeType.Element)
                    continue;
                ElementInfo baseElement = ParseDefinitionNode(xmlNode);
                // ParseDefinitionNode returns null for an unrecognised node name, and this line
                // would then throw; the schema check above is what keeps such nodes out.
                if (String.IsNullOrEmpty(baseElement.SheetName))
                {
                    fileStructure.Sheets[0].Elements.Add(baseElement);
                    continue;
                }
                else
                {
                    // Elements naming the same sheet share one WorksheetInfo, created on first
                    // use, so sheets keep the order in which their names first appear.
                    WorksheetInfo ws = fileStructure[baseElement.SheetName];
                    if (ws == null)
                    {
                        ws = new WorksheetInfo();
                        ws.WorksheetName = baseElement.SheetName;
                        fileStructure.Sheets.Add(ws);
                    }
                    ws.Elements.Add(baseElement);
                }
            }
            #endregion

            return fileStructure;
        }

        /// <summary>
        /// Verify the differet xml file nodes against their corresponding XML Schema definition.
        /// </summary>
        /// <param name="xmlFileName">Xml document file to be validated.</param>
        internal void ValidateFile(string xmlFileName)
        {
            #region Check Parameters
            HelperUtilities.ValidateStringNotNullAndNotEmpty(xmlFileName, "xmlFileName");

            if (!File.Exists(xmlFileName))
                throw new FileNotFoundException(xmlFileName + " file not found.");
            #endregion

            #region Load xml document
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(xmlFileName);
            #endregion

            ValidateFile(xmlDocument);
        }

        /// <summary>
        /// Verify the differet xml file nodes against their corresponding XML Schema definition.
        /// </summary>
        /// <param name="xmlDocument">Xml document to be checked against XML Schema</param>
        private void ValidateFile(XmlDocument xmlDocument)
        {
            #region Load XML validation
            bool containsErrors = false;
            string message = string.Empty;
            // Only the last validation message is kept; any error at all makes the document fail.
            ValidationEventHandler eventHanadler = delegate(object sender, ValidationEventArgs e)
                                                    {
                                                        containsErrors = true;
                                                        message = e.Message;
                                                    };

            // Resource names are the default namespace plus folder path; both schemas must be
            // added before Validate so all node types are covered.
            XmlSchema schema = xmlDocument.Schemas.Add(LoadSchema("XmlToExcel.XmlToExcel.ObjectModel.XmlToExcelSchema.xsd", eventHanadler));
            schema = xmlDocument.Schemas.Add(LoadSchema("XmlToExcel.XmlToExcel.ObjectModel.ModelSchema.xsd", eventHanadler));

            xmlDocument.Validate(eventHanadler);
            // Schema errors are reported as ArgumentException carrying the last message.
            if (containsErrors != false)
                throw new ArgumentException(message);
            #endregion
        }

        /// <summary>
        /// Load an XML Schema from a resource embedded in the executing assembly.
        /// </summary>
        /// <param name="schemaFile">Schema file that needs to loaded.</param>
        /// <param name="eventHandler">Event handler assoicated with the schema reading.</param>
        /// <returns>The loaded schema.</returns>
        private XmlSchema LoadSchema(string schemaFile, ValidationEventHandler eventHandler)
        {
            // Returns null when no resource has this name, so renaming the schema file or
            // namespace breaks loading.
            Stream fileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(schemaFile);
            return XmlSchema.Read(fileStream, eventHandler);
        }

        /// <summary>
        /// Parse different nodes from the definition file.
        /// </summary>
        /// <param name="xmlNode">Xml Node to be parsed.</param>
        /// <returns>The parsed element, or null when the node name is not recognised.</returns>
        private ElementInfo ParseDefinitionNode(XmlNode xmlNode)
        {
            ElementInfo baseElement = null;
            // Each node kind goes to its own provider from InstanceRegistry; unmatched names leave
            // the result null.
            switch (xmlNode.Name)
            {
                case GROUP_TABLE_NODE:
                    baseElement = InstanceRegistry.GetWorkbookPartProvider().CreateElementInfo(xmlNode);
                    break;
                case CHART_NODE:
                    baseElement = InstanceRegistry.GetSheetPartProvider().CreateElementInfo(xmlNode);
                    break;
                case TEXT_NODE:
                    baseElement = InstanceRegistry.GetStylesPartProvider().CreateElementInfo(xmlNode);
                    break;
                case HYPERLINK_NODE:
                    baseElement = InstanceRegistry.GetSharedStringsProvider().CreateElementInfo(xmlNode);
                    break;
                case IMAGE_NODE:
                    baseElement = InstanceRegistry.GetRelationshipProvider().CreateElementInfo(xmlNode);
                    break;
                case WATERMARK_NODE:
                    baseElement = InstanceRegistry.GetContentTypesProvider().CreateElementInfo(xmlNode);
                    break;
            }

            return baseElement;
        }

        #endregion
    }
}
