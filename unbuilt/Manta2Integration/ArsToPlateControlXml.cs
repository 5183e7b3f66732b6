/*
 * Builds a plate control XML file from assay results or from a plate layout template, in two
 * stages that share one output path. ConvertTemplateToPlateControlXML first writes a skeleton with
 * a pos element for each used well of the template's first plate layout; each pos holds the well's
 * group number and a colour for its well type. CreatePlateControlXml then reloads that file and
 * sets the root's format attributes from the first matrix's reading type. It replaces each pos's
 * content with that well's endpoint value, kinetic XY list or scan XYZ grid, and saves the file
 * over the same path. The MLO entry points stop after the skeleton. The wellTypesManager field is
 * shared by MLO loading and the colour lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Collections;
using MASSDATALib;
using TEMPLATESLib;
using MHLDLib;
using MATRIXDATALib;
using MANTAENUMSLib;
using DLogs2;
using QuavaRia;

namespace Manta2Integration
{
    public class ArsToPlateControlXml
    {
        /// <summary>
        /// One manager serves both LoadMLO and GetColourStringForWellType, so well type colours are
        /// resolved against the manager the template was loaded with.
        /// </summary>
        private WellTypesManager wellTypesManager = new WellTypesManager();

        public string ConvertArsToPlateControlXml(string strARSFile)
        {
            AssayResults assayResults = Manta2Helpers.LoadARS(strARSFile);
            // ChangeExtension replaces only the last extension, so "run.ars" becomes
            // "run.PlateControl.xml" beside the source file.
            string strPCFile = Path.ChangeExtension(strARSFile, "PlateControl.xml");
            ConvertArsToPlateControlXml(assayResults, strPCFile);

            return strPCFile;
        }

        /// <summary>
        /// Set the innerXml for a given Pos id in the PlateContol xml
        /// </summary>
        /// <param name="xmlDoc">The Xml document to modify</param>
        /// <param name="iPosNum">The pos id to locate</param>
        /// <param name="strInnerXml">The inner Xml of the pos id</param>
        private void SetPosInnerXml(XmlDocument xmlDoc, int iPosNum, string strInnerXml)
        {
            // The XPath matches the lowercase pos/id names that ConvertTemplateToPlateControlXML
            // writes; assigning InnerXml parses the string as markup, so the XY and XYZ fragments
            // become child elements.
            XmlNode posNode = xmlDoc.SelectSingleNode("plateControl/pos[@id='" + iPosNum.ToString() + "']");
            if (posNode != null)
            {
                posNode.InnerXml = strInnerXml;
            }
            else
            {
                // Only debug builds stop here; in other builds a missing pos is skipped and its
                // data is not written.
                System.Diagnostics.Debug.Assert(false);
            }
        }

        public void CreatePlateControlXml(IReadConfigurationMantaUsage mantaUsage, IPlatesData platesData, string strOutputFile)
        {
            // Load the template qnd convert to Plate Control xml
            Template template = (Template)platesData.Template;
            CreatePlateControlXml(mantaUsage, platesData, template, strOutputFile);
        }

        public void CreatePlateControlXml(IReadConfigurationMantaUsage mantaUsage, IPlatesData platesData, Template template, string strOutputFile)
        {
            //Load the confug of the the Plate Control output file
            ConvertTemplateToPlateControlXML(template, strOutputFile);

            // Load the XML plate control file in so we can add to it
            XmlDocument doc = new XmlDocument();
            doc.Load(strOutputFile);
            XmlNode rootNode = doc.SelectSingleNode("/plateControl");
            // Overwrites the "Integer" default written by the skeleton.
            rootNode.Attributes["numericFormat"].Value = "SigFigs";

            // NOTE: Kinetics etc are not just spot measurements
            READINGTYPE matrixType = mantaUsage[0];
            // The root dataType is chosen from the first matrix only; any other reading type keeps
            // the skeleton's "Numeric".
            if (matrixType == READINGTYPE.READINGTYPE_KINETICS)
            {
                rootNode.Attributes["dataType"].Value = "XYList";
                // AppendAttribute replaces an existing attribute of the same name, so posShape is
                // added once per root.
                AppendAttribute(doc, rootNode, "posShape", "Square");

            }
            else if (matrixType == READINGTYPE.READINGTYPE_SCAN)
            {
                rootNode.Attributes["dataType"].Value = "XYZList";
                // XYZMaxX and XYZMaxY give the scan grid size, horizontal and vertical points, as
                // read from the first matrix's settings.
                AppendAttribute(doc, rootNode, "XYZMaxX", mantaUsage.get_ScanSettingsPointsHoriz(0).ToString()); 
                AppendAttribute(doc, rootNode, "XYZMaxY", mantaUsage.get_ScanSettingsPointsVert(0).ToString());
                AppendAttribute(doc, rootNode, "posShape", "Square");
            }

            int noWells = template.NumWells;
            // Loop through all the plates by collection
            int iWellID = 1;
            // Each plate contributes only its first matrix. Pos nodes are keyed by well number
            // alone, so with several plates a later plate's values replace an earlier plate's in
            // the same pos.
            foreach (IMatrixDataCollection oMatrixDataCollection in  (IEnumerable)platesData.Plates) 
            {
                ICommonMatrixData oCommonMatrixData = MantaExtensions.GetCommonMatrixData(oMatrixDataCollection, 0);
                int iScanWidth = oCommonMatrixData.ScanWidth;
                int iScanHeight = oCommonMatrixData.ScanHeight;
                // The per-well switch uses the plate's own matrix type, which can differ from the
                // type that set the root dataType.
                matrixType = oCommonMatrixData.Type;

                IEnumerator wellsEnumerator = MantaExtensions.GetWellDataEnumerator(oCommonMatrixData);
                // Loop through all the wells in the data collection
                for (int iWellID2 = 1; iWellID2 <= noWells; iWellID2++)
                {
                    if (Manta2Helpers.IsWellUsedFromPlateLayoutsToRead(template, iWellID, iWellID2))
                    {
                        switch (matrixType)
                        {
                            case READINGTYPE.READINGTYPE_ENDPOINT:
                                IEndpointWellData oEndPointWellData = (IEndpointWellData)wellsEnumerator.Current;                                
                                // The reading is written through the current culture's ToString,
                                // so its decimal separator follows the thread culture.
                                SetPosInnerXml(doc, iWellID2, oEndPointWellData.Reading.ToString());
                                break;
                            case READINGTYPE.READINGTYPE_KINETICS:
                                IKineticWellData oKineticWellData = (IKineticWellData)wellsEnumerator.Current;
                                try
                                {
                                    IEnumerable enumerableCycles = (IEnumerable)oKineticWellData.Cycles;
                                    string strXYNodes = CreateXYNodes(enumerableCycles);
                                    SetPosInnerXml(doc, iWellID2, strXYNodes);
                                }
                                catch (Exception)
                                {
                                    // A failure while reading or formatting this well's cycles
                                    // leaves the pos empty instead of stopping the whole file.
                                    SetPosInnerXml(doc, iWellID2, "");
                                }
                                break;
                            case READINGTYPE.READINGTYPE_SCAN:

                                IScanWellData oScanWellData = (IScanWellData)wellsEnumerator.Current;
                                try
                                {
                                    IEnumerable enumerableScanPoints = (IEnumerable)oScanWellData.Scans;
                                    string strXYZNodes = CreateXYZNodes(enumerableScanPoints, iScanWidth, iScanHeight);
                                    SetPosInnerXml(doc, iWellID2, strXYZNodes);
                                }
                                catch (Exception)
                                {
                                    SetPosInnerXml(doc, iWellID2, "");
                                }
                                break;
                            default:
                                // Any reading type other than endpoint, kinetics or scan stops the
                                // conversion, and the partly filled document is not saved.
                                throw new ApplicationException("ReadingType is not supported");
                        }
                    }
                    // The enumerator advances for every well number, used or not, so its position
                    // stays in step with iWellID2.
                    wellsEnumerator.MoveNext();
                }
            }

            // Save the file
            doc.Save(strOutputFile);

        }

        public void ConvertArsToPlateControlXml(AssayResults assayResults, string strOutputFile)
        {
            // Extract the data from the ARS and parse it to the Plate Control XML conversion routine
            AssayResultVersion version = ((AssayResultVersion)assayResults.LatestCalculatedVersion);
            Template template = Manta2Helpers.GetTemplateFromAssayProtocol((AssayProtocol)version.AssayProtocol);
            IPlatesData oPlatesData = (IPlatesData)version.RawData;
            IReadConfigurationMantaUsage mantaUsage = Manta2Helpers.GetMantaUsage(assayResults);
            CreatePlateControlXml(mantaUsage, oPlatesData, template, strOutputFile);
        }

        /// <summary>
        /// Crate the XY nodes for Kinetic data
        /// </summary>
        /// <param name="enumerableCycles">The collection of kinetic reads</param>
        /// <returns>A string of XML repesenting the Kinteic reads</returns>
        string CreateXYNodes(IEnumerable enumerableCycles)
        {
            StringWriter strWriter = new StringWriter();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;
            // Fragment conformance with no declaration allows several sibling XY elements with no
            // root, ready to be set as a pos's inner XML.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            using (XmlWriter xmlWriter = XmlWriter.Create(strWriter, settings))
            {
                int xyNo = 1;
                foreach (MATRIXDATALib.IKineticItemData wellItem in enumerableCycles)
                {
                    xmlWriter.WriteStartElement("XY");
                    // num is a 1-based index within the series, so three cycles give num 1, 2 and
                    // 3.
                    xmlWriter.WriteAttributeString("num", xyNo.ToString());
                    double kineticReading = wellItem.Reading;
                    double kineticTime = wellItem.Time;
                    // X is the cycle time and Y the reading, both formatted with the current
                    // culture.
                    xmlWriter.WriteAttributeString("X", kineticTime.ToString());
                    xmlWriter.WriteAttributeString("Y", kineticReading.ToString());
                    xmlWriter.WriteEndElement();
                    xyNo++;
                }
                xmlWriter.Close();
            }
            return strWriter.ToString();
        }

        /// <summary>
        /// Crate the XYZ nodes for scan data
        /// </summary>
        /// <param name="enumerableCycles">The collection of scan reads</param>
        /// <returns>A string of XML repesenting the scan reads</returns>
        string CreateXYZNodes(IEnumerable enumerableCycles, int iScanWidth, int iScanHeight)
        {
            StringWriter strWriter = new StringWriter();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            using (XmlWriter xmlWriter = XmlWriter.Create(strWriter, settings))
            {
                int xyzNo = 1;
                // Points are laid out row by row: X counts from 1 to iScanWidth, then Y moves to
                // the next row and X resets. With width 3, four points give (1,1), (2,1), (3,1),
                // (1,2).
                int scanX = 1;
                int scanY = 1;
                foreach (MATRIXDATALib.IScanItemData wellItem in enumerableCycles)
                {
                    xmlWriter.WriteStartElement("XYZ");
                    xmlWriter.WriteAttributeString("num", xyzNo.ToString());
                    double scanReading = wellItem.Reading;
                    xmlWriter.WriteAttributeString("X", scanX.ToString());
                    xmlWriter.WriteAttributeString("Y", scanY.ToString());
                    xmlWriter.WriteAttributeString("Z", scanReading.ToString());
                    xmlWriter.WriteEndElement();
                    scanX++;
                    // If iScanWidth is zero or less, every point starts a new row, so X stays 1
                    // and Y counts the points.
                    if (scanX > iScanWidth)
                    {
                        scanY++;
                        scanX = 1;
                    }
                    xyzNo++;
                }
                xmlWriter.Close();
            }
            return strWriter.ToString();
        }

        public string ConvertMLOToPlateControlXML(string strMLOFilename, out Template loadedTemplate)
        {
            // The loaded template goes back to the caller through the out parameter so it can be
            // reused, for example with the CreatePlateControlXml overload that takes a template.
            loadedTemplate = Manta2Helpers.LoadMLO(strMLOFilename, wellTypesManager);
            string strOutputFile = Path.ChangeExtension(strMLOFilename, "PlateControl.xml");
            ConvertTemplateToPlateControlXML(loadedTemplate, strOutputFile);
            return strOutputFile;
        }

        public string ConvertMLOToPlateControlXML(string strMLOFilename)
        {
            Template loadedTemplate;
            return ConvertMLOToPlateControlXML(strMLOFilename, out loadedTemplate);
        }

        void ConvertTemplateToPlateControlXML(Template template, string strFilename)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // NewLineOnAttributes puts each root attribute on its own line.
            settings.NewLineOnAttributes = true;
            XmlWriter xmlWriter = XmlWriter.Create(strFilename, settings);
            xmlWriter.WriteComment("PlateContol XML");
            xmlWriter.WriteStartElement("plateControl");
            xmlWriter.WriteAttributeString("positionsAcross", template.Width.ToString());
            xmlWriter.WriteAttributeString("positionsDown", template.Height.ToString());
            // dataType and numericFormat are defaults here; CreatePlateControlXml overwrites them
            // once readings are added.
            xmlWriter.WriteAttributeString("dataType", "Numeric");
            xmlWriter.WriteAttributeString("numericFormat", "Integer");

            // Plate layouts are indexed from 1, and only the first layout decides which wells get
            // a pos element.
            PlateLayout plateLayout = (PlateLayout)template.PlateLayouts.Item(1);
            // Iterate through the possible wells
            for (int i = 1; i <= template.NumWells; i++)
            {
                // Unused wells get no pos at all, so SetPosInnerXml finds no node for them later.
                if (plateLayout.get_DetailWellIsUsed(i) == true)
                {
                    xmlWriter.WriteStartElement("pos");
                    xmlWriter.WriteAttributeString("id", i.ToString());
                    int iWellType = plateLayout.get_DetailWellType(i);
                    int iWellGroupNumber = plateLayout.get_DetailWellGroup(i);
                    xmlWriter.WriteAttributeString("colourInner", GetColourStringForWellType(iWellType));
                    // Until readings replace it, the pos content is the well's group number.
                    xmlWriter.WriteValue(iWellGroupNumber.ToString());
                    xmlWriter.WriteEndElement();
                }
            }
            xmlWriter.WriteEndElement();
            xmlWriter.Close();

        }

        /// <summary>
        /// Helper method to get a RGB string from an MLO wellType number and the WellTypeManager
        /// </summary>
        string GetColourStringForWellType(int iWellType)
        {
            return Manta2Helpers.GetColourStringForWellType(wellTypesManager, iWellType);
        }

        /// <summary>
        /// Helper method to append an attribute to a XMl node
        /// </summary>
        void AppendAttribute(XmlDocument xmlDoc, XmlNode xmlNode, string strName, string strValue)
        {
            // The attribute is created by the node's own document, since XmlDocument rejects
            // appending an attribute created by another document.
            XmlAttribute xmlPosShapeAttrib = xmlDoc.CreateAttribute(strName);
            xmlPosShapeAttrib.Value = strValue;
            xmlNode.Attributes.Append(xmlPosShapeAttrib);
        }


    }
}
