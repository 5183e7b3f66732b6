/*
 * Writes XML descriptions of a Template: its sample types, plate layouts and layout sequence, plus
 * a type summary, a client-info element and a type/group-count CSV. The definition writers share
 * one global-to-local sample type map. OutputSampleTypeDetails clears and refills it, and the
 * layout writers translate each used well's global type through it, so the type section must be
 * written before any layout section. Plates to read are listed in order, or row by row in rack
 * mode. For multi-plate, non-rack templates, every layout and the step sequence follow.
 * ConvertTemplateToLayoutDefinition goes through a temporary file and loads the result as a
 * MiraVia.LayoutDefinition.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TEMPLATESLib;
using QuavaRia;
using MATRIXDATALib;

using MASSDATALib;
using System.Diagnostics;
using System.Xml;
using System.Collections;

namespace Manta2Integration
{
    /// <summary>
    /// Converts a Manta Template into Xml.
    /// </summary>
    public class TemplateToLayoutDefinitionXml
    {
        /// <summary>
        /// Builds the layout definition through a temp file. The XML is written by
        /// ConvertTemplateToLayoutDefinitionXML and parsed by MiraVia.LayoutDefinition.Load.
        /// ZapFile is then applied to the temp file, and the loaded object is returned.
        /// </summary>
        public MiraVia.LayoutDefinition ConvertTemplateToLayoutDefinition(Template template, bool bRackMode)
        {
            string strFilename = FileHelpers.CreateTempFilename();

            ConvertTemplateToLayoutDefinitionXML(template, strFilename, bRackMode);

            MiraVia.LayoutDefinition layoutDefinition = MiraVia.LayoutDefinition.Load(strFilename);

            FileHelpers.ZapFile(strFilename);

            return layoutDefinition;
        }

        public void ConvertTemplateToLayoutDefinitionXML(Template template, string strOutputFile, bool bRackMode)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = false;
            using (XmlWriter xmlWriter = XmlWriter.Create(strOutputFile, settings))
            {
                xmlWriter.WriteStartElement("LayoutDefinition");
                // All layouts are mapped only when the sequence section will be written, which is
                // the same multi-plate, non-rack condition that OutputLayoutSequence tests. That
                // section lists plates that are not read, whose well types would otherwise be
                // missing from the map.
                OutputSampleTypeDetails(xmlWriter, template, template.IsMultiplePlate && !bRackMode);
                // Sample types must come first, because the layout writers look up each used
                // well's local type id in the map that the previous call filled.
                OutputLayoutDetails(xmlWriter, template, bRackMode);
                OutputLayoutSequence(xmlWriter, template, bRackMode);
                xmlWriter.WriteEndElement();
                xmlWriter.Close();
            }
        }

        public void ConvertTemplateToLayoutSummaryXML(Template template, string strOutputFile)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = false;
            using (XmlWriter outputXmlWriter = XmlWriter.Create(strOutputFile, settings))
            {
                outputXmlWriter.WriteStartElement("LayoutSummary");
                // Only global ids, names and group counts are written here, so the result carries
                // no local ids and leaves no usable map behind.
                OutputSampleTypeSummary(outputXmlWriter, template);
                outputXmlWriter.WriteEndElement();
                outputXmlWriter.Close();
            }
        }

        public void ConvertTemplateToLayoutClientInfoXml(Template template, string strOutputFile)
        {
            // Generate the Type Group Count - this includes typegroup for the userids on the plate to read
            string strCSVTypeGroupCount = ConvertTemplateToTypeGroupCountCSVString(template);

            PlateLayouts plateLayoutsToRead = template.PlateLayoutsToRead as PlateLayouts;
            // These asserts run only in debug builds; in a release build a null or empty
            // read-plate list is not checked at this point.
            System.Diagnostics.Debug.Assert(plateLayoutsToRead != null);
            System.Diagnostics.Debug.Assert(plateLayoutsToRead.Count > 0);

            // Plate number 1 here is the first plate to read.
            int iNumUsedWellsFirstPlate = Manta2Helpers.GetNumUsedWellsPlateLayoutToRead(template, 1);

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = false;
            FileHelpers.ZapFile(strOutputFile);
            using (XmlWriter xmlWriter = XmlWriter.Create(strOutputFile, settings))
            {
                xmlWriter.WriteStartElement("LayoutClientInfo");
                // Holds the same comma-separated type,count pairs as the CSV file, for example
                // "3,2,5,1".
                xmlWriter.WriteAttributeString("TypeGroupCount", strCSVTypeGroupCount);
                xmlWriter.WriteAttributeString("UsedWellsFirstPlate", iNumUsedWellsFirstPlate.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.Close();
            }
        }

        /// <summary>
        /// Builds "globalType,groupCount" pairs joined by commas, in selected-type order. It
        /// includes each selected type other than type 1 that appears on a plate to read. Example:
        /// with selected types 1, 3, 5 and 7, where 3 has 2 groups, 5 has 1 and 7 is absent from
        /// read plates, the result is "3,2,5,1". If no type qualifies, the result is an empty
        /// string.
        /// </summary>
        public string ConvertTemplateToTypeGroupCountCSVString(Template template)
        {
            StringBuilder sb = new StringBuilder();

            WellTypesManager wtm = template.WellTypesManager as WellTypesManager;
            System.Collections.IEnumerable selectedTypesIEnum = template.SelectedWellTypes as System.Collections.IEnumerable;
            bool bFirst = false;
            foreach (int iGlobalSampleType in selectedTypesIEnum)
            {
                if (iGlobalSampleType == 1)
                    continue;

                if (!template.IsTypeUsedOnAnyReadPlate(iGlobalSampleType)) //If the sample type is not used in the read then don't report it
                    continue;

                int iNumGroups = Manta2Helpers.GetNumGroupsOfTypeOnPlatesToRead(template, iGlobalSampleType);
                // bFirst becomes true after the first pair is written, so a comma is placed before
                // every later pair and never at the start.
                if (bFirst)
                    sb.Append(",");
                else
                    bFirst = true;
                sb.Append(String.Format("{0},{1}", iGlobalSampleType, iNumGroups));
            }

            return sb.ToString();
        }

        public void ConvertTemplateToTypeGroupCountCSV(Template template, string strOutputFile)
        {
            // ZapFile is applied to the output path first; the CSV text is then written with
            // Encoding.Default.
            FileHelpers.ZapFile(strOutputFile);
            FileHelpers.CreateFileFromString(ConvertTemplateToTypeGroupCountCSVString(template), strOutputFile, System.Text.Encoding.Default);
        }

        /// <summary>
        /// Writes one SampleType for each selected type, skipping type 1 and any type absent from
        /// the plates to read. Each entry carries its global id, name and group count.
        /// </summary>
        private void OutputSampleTypeSummary(XmlWriter xmlWriter, Template template)
        {
            xmlWriter.WriteStartElement("SampleTypes");
            // The shared map is emptied here but not refilled, so a layout writer called after
            // this would find no local ids.
            dictionaryTypesGlobalLocal.Clear();
            WellTypesManager wtm = template.WellTypesManager as WellTypesManager;

            //Loop through each welltype and output a summary, including the number of plate groups
            System.Collections.IEnumerable selectedTypesIEnum = template.SelectedWellTypes as System.Collections.IEnumerable;

            foreach (int iGlobalSampleType in selectedTypesIEnum)
            {
                if (iGlobalSampleType == 1)
                    continue;

                if (!template.IsTypeUsedOnAnyReadPlate(iGlobalSampleType)) // If the SampleType isn't used in the read, then don't report it.
                    continue;

                OutputWellTypeSummary(xmlWriter, wtm, iGlobalSampleType, template);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Assigns local ids 1..n, in the order of the selected types, to type 1, to every type
        /// used on a read plate and, with bAllLayouts (for the layouts sequence, which writes every
        /// layout), to every type used on any plate. It also records the global-to-local map for
        /// later lookups.
        /// </summary>
        public void OutputSampleTypeDetails(XmlWriter xmlWriter, Template template, bool bAllLayouts = false)
        {
            xmlWriter.WriteStartElement("SampleTypes");
            // Clearing first keeps ids from an earlier document out of this one. Add below throws
            // ArgumentException if SelectedWellTypes lists the same id twice.
            dictionaryTypesGlobalLocal.Clear();
            WellTypesManager wtm = template.WellTypesManager as WellTypesManager;

            // Output - the SampleType Data
            // Need the wells types from the plate to read...
            System.Collections.IEnumerable selectedTypesIEnum = template.SelectedWellTypes as System.Collections.IEnumerable;

            // Local ids are dense and follow selected-type order. Example: if types 1, 4 and 9 are
            // selected and 4 is not output, the map becomes 1→1 and 9→2.
            int iLocalID = 1;

            foreach (int iGlobalSampleType in selectedTypesIEnum)
            {
                bool bOutput = false;
                
                if (iGlobalSampleType == 1)
                {
                    bOutput = true;
                }
                else
                {
                    // The second test is reached only when bAllLayouts is set, so plates that are
                    // not read widen the list only for sequence output.
                    if (template.IsTypeUsedOnAnyReadPlate(iGlobalSampleType) ||
                        (bAllLayouts && IsTypeUsedOnAnyPlate(template, iGlobalSampleType)))
                        bOutput = true;
                }

                if (bOutput)
                {
                    dictionaryTypesGlobalLocal.Add(iGlobalSampleType, iLocalID);
                    OutputWellType(xmlWriter, wtm, iLocalID, iGlobalSampleType);
                    iLocalID++;
                }
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Scans every layout of the template, not only the plates to read, over positions
        /// 1..NumWells. It returns true at the first used well of the given type, and false if
        /// there is none or there are no layouts.
        /// </summary>
        private bool IsTypeUsedOnAnyPlate(Template template, int iGlobalSampleType)
        {
            IPlateLayouts plateLayouts = template.PlateLayouts;
            // Kept in step with the foreach, so the 1-based plate number passed to IsWellUsed
            // always matches plateLayout.
            int iPlate = 1;
            foreach (PlateLayout plateLayout in plateLayouts)
            {
                for (int iPos = 1; iPos <= template.NumWells; ++iPos)
                {
                    if (Manta2Helpers.IsWellUsed(plateLayouts, iPlate, iPos) && plateLayout.get_DetailWellType(iPos) == iGlobalSampleType)
                        return true;
                }
                ++iPlate;
            }
            return false;
        }

        /// <summary>
        /// This method is for debugging only - outputs all SampleTypes to an open xmlWriter
        /// </summary>
        /// <param name="xmlWriter"></param>
        public void OutputAllWellTypes(XmlWriter xmlWriter)
        {
            // Uses a fresh WellTypesManager instead of a template's, and the local ids are simply
            // positions in its WellTypes collection. The shared map is not filled, so this output
            // cannot precede layout output.
            xmlWriter.WriteStartElement("SampleTypes");

            WellTypesManager wtm = new WellTypesManager();

            // Output the SampleType Data
            IWellTypes iWT = wtm.WellTypes;
            for (int iLocalID = 1; iLocalID <= iWT.Count; ++iLocalID)
            {
                IWellType iWellType = iWT.Item(iLocalID) as IWellType;
                OutputWellType(xmlWriter, wtm, iLocalID, iWellType.Index);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one SampleType with both ids. Name and Colour are looked up by global id, not by
        /// the local id.
        /// </summary>
        private void OutputWellType(XmlWriter xmlWriter, WellTypesManager wtm, int iLocalID, int iGlobalID)
        {
            xmlWriter.WriteStartElement("SampleType");

            xmlWriter.WriteAttributeString("Id", iLocalID.ToString());
            xmlWriter.WriteAttributeString("IdGlobal", iGlobalID.ToString());
            xmlWriter.WriteAttributeString("Name", wtm[iGlobalID].ToString());
            xmlWriter.WriteAttributeString("Colour", MantaExtensions.GetColourStringFromWellType(wtm, iGlobalID));
            IWellType iWellType = MantaExtensions.GetWellTypeByIndex(wtm, iGlobalID);
            string strInherentWellType = iWellType.InherentWellType.ToString();
            // Example: an inherent type of DAZ_IWELLTYPE_UNKNOWN becomes "unknown" before
            // ToUpperFirstChar is applied.
            xmlWriter.WriteAttributeString("InherentType", strInherentWellType.Replace("DAZ_IWELLTYPE_", "").ToLower().ToUpperFirstChar());
            xmlWriter.WriteAttributeString("PopulationNum", iWellType.PopulationNum.ToString());

            xmlWriter.WriteEndElement();
        }

        private void OutputWellTypeSummary(XmlWriter xmlWriter, WellTypesManager wtm, int iGlobalID, Template template)
        {
            // Counts groups of this type across all plates to read, using the same helper as the
            // CSV string.
            int iNumberOfTypeOnPlate = Manta2Helpers.GetNumGroupsOfTypeOnPlatesToRead(template, iGlobalID);
            xmlWriter.WriteStartElement("SampleType");

            xmlWriter.WriteAttributeString("IdGlobal", iGlobalID.ToString());
            xmlWriter.WriteAttributeString("Name", wtm[iGlobalID].ToString());
            xmlWriter.WriteAttributeString("Groups", iNumberOfTypeOnPlate.ToString());

            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Writes nothing for single-plate templates or in rack mode. Otherwise it writes a
        /// LayoutsSequence that holds every layout, read or not, followed by the sequence steps.
        /// </summary>
        public void OutputLayoutSequence(XmlWriter xmlWriter, Template template, bool bRackMode)
        {
            if( !template.IsMultiplePlate )
                return;

            if( bRackMode )
                return;

            // Output the Sequence
            xmlWriter.WriteStartElement("LayoutsSequence");

            // Output the Layouts
            xmlWriter.WriteStartElement("Layouts");
            // Count here is every layout of the template, unlike OutputLayoutDetails, which counts
            // only plates to read; layout ids are positions in this full list.
            xmlWriter.WriteAttributeString("Count", template.PlateLayouts.Count.ToString());
            OuputLayouts(xmlWriter, template, template.PlateLayouts, bRackMode);

            xmlWriter.WriteEndElement();

            // Output the Sequence
            xmlWriter.WriteStartElement("Sequence");
            foreach (ISequenceStep sequenceStep in template.SequenceSteps)
            {
                xmlWriter.WriteStartElement("Step");
                xmlWriter.WriteAttributeString("Repeat", sequenceStep.RepeatCount.ToString());
                // PlateLayoutIndexes is cast to object[] and each entry is unboxed to int; each
                // one is written as a Layout Id reference inside the Step.
                foreach (int iPlateLayoutID in (sequenceStep.PlateLayoutIndexes as object[]))
                {
                    xmlWriter.WriteStartElement("Layout");

                    xmlWriter.WriteAttributeString("Id", iPlateLayoutID.ToString());

                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();

            // End Output the Sequence
            xmlWriter.WriteEndElement();


        }
        /// <summary>
        /// Lists only the plates to read. Count is the number of plates, so in rack mode, where
        /// each plate produces Height Layout elements, the element count is Count times Height.
        /// </summary>
        public void OutputLayoutDetails(XmlWriter xmlWriter, Template template, bool bRackMode)
        {
            xmlWriter.WriteStartElement("Layouts");
            IPlateLayouts iPlateLayouts = template.PlateLayoutsToRead as IPlateLayouts;
            xmlWriter.WriteAttributeString("Count", iPlateLayouts.Count.ToString());

            xmlWriter.WriteAttributeString("Width", template.Width.ToString());
            xmlWriter.WriteAttributeString("Height", template.Height.ToString());

            string strType = bRackMode ? "Rack" : "Plate";

            xmlWriter.WriteAttributeString("Type", strType);

            OuputLayouts(xmlWriter, template, iPlateLayouts, bRackMode);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes a Pos element only for used wells, and numbers Layout ids from 1 across the whole
        /// call.
        /// </summary>
        private void OuputLayouts(XmlWriter xmlWriter, Template template, IPlateLayouts plateLayouts, bool bRackMode)
        {
            int iNumPositionsPerPlate = template.NumWells;
            int iLayout = 1;
            if(bRackMode)
            {
                //In rack mode, we output multiple times - once per set of rows per layout
                int iPlate = 1;
                // Each row of each plate becomes its own Layout, numbered continuously: with
                // Height 8, the first row of plate 2 is layout 9.
                foreach (PlateLayout plateLayout in plateLayouts)
                {
                    for (int iRow = 1; iRow <= template.Height; ++iRow)
                    {
                        xmlWriter.WriteStartElement("Layout");
                        xmlWriter.WriteAttributeString("Id", iLayout.ToString());
                        for (int iCol = 1; iCol <= template.Width; ++iCol)
                        {
                            // Positions are row-major. Example: with Width 12, row 2 column 3 is
                            // position 15, written as Pos Id 3 inside that row's Layout.
                            int iPos = ((iRow - 1) * template.Width) + iCol;
                            if (Manta2Helpers.IsWellUsed(plateLayouts, iPlate, iPos))
                            {
                                xmlWriter.WriteStartElement("Pos");
                                xmlWriter.WriteAttributeString("Id", iCol.ToString());
                                // Throws KeyNotFoundException if a used well's type was not put in
                                // the map by OutputSampleTypeDetails.
                                xmlWriter.WriteAttributeString("TypeId", ConvertGlobalSampleTypeToLocal(plateLayout.get_DetailWellType(iPos)).ToString());
                                xmlWriter.WriteAttributeString("Group", plateLayout.get_DetailWellGroup(iPos).ToString());
                                xmlWriter.WriteEndElement();
                            }
                        }
                        xmlWriter.WriteEndElement();
                        iLayout++;
                    }
                    ++iPlate;
                }
            }
            else
            {
                // Output each plate...
                foreach (PlateLayout plateLayout in plateLayouts)
                {
                    xmlWriter.WriteStartElement("Layout");
                    xmlWriter.WriteAttributeString("Id", iLayout.ToString());

                    for (int iPos = 1; iPos <= iNumPositionsPerPlate; ++iPos)
                    {
                        // iLayout also serves as the 1-based plate number, because each plate
                        // produces exactly one Layout in this branch.
                        if (Manta2Helpers.IsWellUsed(plateLayouts, iLayout, iPos))
                        {
                            xmlWriter.WriteStartElement("Pos");
                            xmlWriter.WriteAttributeString("Id", iPos.ToString());
                            xmlWriter.WriteAttributeString("TypeId", ConvertGlobalSampleTypeToLocal(plateLayout.get_DetailWellType(iPos)).ToString());
                            xmlWriter.WriteAttributeString("Group", plateLayout.get_DetailWellGroup(iPos).ToString());
                            xmlWriter.WriteEndElement();
                        }
                    }

                    xmlWriter.WriteEndElement();
                    iLayout++;
                }
            }
        }

        /// <summary>
        /// Plain dictionary lookup, which throws KeyNotFoundException for an unmapped type. The
        /// assert only checks, in debug builds, that the map is not empty.
        /// </summary>
        protected int ConvertGlobalSampleTypeToLocal(int p)
        {
            System.Diagnostics.Debug.Assert(dictionaryTypesGlobalLocal.Count > 0, "The dictionary has not been setup - call OutputSampleTypeDetails first");

            return dictionaryTypesGlobalLocal[p];
        }

        /// <summary>
        /// Maps a global sample type id to a dense local id. It is filled by
        /// OutputSampleTypeDetails, cleared by both type writers, and read through
        /// ConvertGlobalSampleTypeToLocal.
        /// </summary>
        Dictionary<int, int> dictionaryTypesGlobalLocal = new Dictionary<int, int>();
    }
}
