/*
 * Turns an assay results file into a Results XML document. It pairs a definition (sample types,
 * plate layouts, matrix list) with data (per-position and per-group readings, sample ids and
 * transform analysis). ARSToResultsXML reuses its base class's type and layout writers. The
 * Definition section is written first because it fills the global-to-local type map that group and
 * sample id output read. Matrix ids run through raw matrices first and calculated ones after,
 * numbered the same way in the Matrices list, the per-position data and the per-group data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using MASSDATALib;
using MATRIXDATALib;
using MHLDLib;
using TEMPLATESLib;

using QuavaRia;
using Manta2Integration;

namespace ResultsXML
{
    /// <summary>
    /// Extends the layout writer, so the Definition section and the later group output share one
    /// instance of the type map.
    /// </summary>
    public class ARSToResultsXML : TemplateToLayoutDefinitionXml
    {
        #region Public Methods
        /// <summary>
        /// Empty rather than null, so the Length check in ConvertARSToResultsXML works until a
        /// caller sets a stylesheet.
        /// </summary>
        public ARSToResultsXML()
        {
            XSLStyleSheet = "";
        }

        /// <summary>
        /// Loads the file, accepts only endpoint readings and writes the XML beside the input.
        /// Example: run1.ars gives run1.Results.xml, and that path is returned.
        /// </summary>
        public string ConvertARSToResultsXML(string strARSFile)
        {
            // Load the Results file...
            AssayResults assayResults;
            try
            {
                assayResults = Manta2Helpers.LoadARS(strARSFile);
            }
            catch (Exception e)
            {
                // Any failure while loading is reported as a FileLoadException that names the
                // file.
                throw new System.IO.FileLoadException("The results file: " + strARSFile + " could not be loaded");
            }

            IReadConfigurationMantaUsage iRCMU = Manta2Helpers.GetMantaUsage(assayResults);
            // Only the reading type of the first matrix, index 0, is checked.
            if (iRCMU[0] != MANTAENUMSLib.READINGTYPE.READINGTYPE_ENDPOINT)
                throw new ApplicationException( "Currently only endpoint readings ARS can be converted to ResultsXML.  " + strARSFile );

            // Output the Destination filename...
            string strDestXML = System.IO.Path.ChangeExtension(strARSFile, "Results.xml");

            // Convert our ARS to ResultsXML
            ConvertARSToResultsXML(assayResults, strDestXML, true);

            return strDestXML;
        }

        /// <summary>
        /// Writes a standalone document whose image element holds the file's bytes as BinHex, read
        /// in 1000-byte blocks until Read returns 0. With OpenOrCreate, a missing file is created
        /// and gives an empty element; closing binReader also closes the stream.
        /// </summary>
        private void BinHexEncodeImageFile(string strDestXML, string strJPG)
        {
            // Buffer array t store bytes...
            int bufferSize = 1000;
            byte[] buffer = new byte[bufferSize];
            int bytesRead = 0;

            using (XmlWriter writer = XmlWriter.Create(strDestXML))
            {
                System.IO.FileStream fileStream = new System.IO.FileStream(strJPG, System.IO.FileMode.OpenOrCreate,
                  System.IO.FileAccess.Read, System.IO.FileShare.Read);
                writer.WriteStartDocument();
                writer.WriteStartElement("image");

                // Read the file and convert each block to base64 string data.
                System.IO.BinaryReader binReader = new System.IO.BinaryReader(fileStream);
                Console.WriteLine("\r\nWriting BinHex data...");
                while ((bytesRead = binReader.Read(buffer, 0, bufferSize)) > 0)
                {
                    writer.WriteBinHex(buffer, 0, bytesRead);
                }

                // Close everything...
                binReader.Close();
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
            }
        }

        /// <summary>
        /// Example: READINGTYPE_ENDPOINT becomes "endpoint".
        /// </summary>
        private string ConvertReadingType(MANTAENUMSLib.READINGTYPE ReadingType)
        {
            //Returns a string identifyig the type of the given reading.
            string strReadingType = ReadingType.ToString();
            return strReadingType.Replace("READINGTYPE_", "").ToLower();
        }

        /// <summary>
        /// Recalculates first when asked. It then writes against the latest calculated version and
        /// the template taken from that version's protocol.
        /// </summary>
        public void ConvertARSToResultsXML(AssayResults assayResults, string strFilename, bool recalculate)
        {
            // Force a recalculate if we are told to so
            if(recalculate)
                MantaExtensions.Recalculate(assayResults);

            IReadConfigurationMantaUsage mantaUsage = Manta2Integration.Manta2Helpers.GetMantaUsage(assayResults);

            // Retrieve the interesting AssayResultVersion
            AssayResultVersion arv = assayResults.LatestCalculatedVersion as AssayResultVersion;

            // Retrieve the protocol and template relating to this data
            TEMPLATESLib.Template template = Manta2Helpers.GetTemplateFromAssayProtocol(arv.AssayProtocol as MASSDATALib.AssayProtocol);

            // Output the Results XML...
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter xmlWriter = XmlWriter.Create(strFilename, settings);

            // Find the XSL stylesheet we should be using...
            if (XSLStyleSheet.Length > 0)
            {
                // Example: a stylesheet named results.xsl gives type="text/xsl"
                // href="results.xsl"; the name is inserted by concatenation, exactly as given.
                string strProcessingInstruction = "type=\"text/xsl\" href=\"" + XSLStyleSheet + "\"";
                xmlWriter.WriteProcessingInstruction("xml-stylesheet", strProcessingInstruction);
            }
            xmlWriter.WriteComment("Results XML - Imported from: " + strFilename);
            xmlWriter.WriteStartElement("Results");

            // Rack mode is chosen from the output path: any path that contains "rack" in any case,
            // such as Rack7.Results.xml, gives one definition Layout per row. The Data layouts
            // stay one per plate.
            Boolean bRackMode = strFilename.ToLower().Contains("rack");

            // Output the definition section...
            OutputDefinition(xmlWriter, arv, template, mantaUsage, bRackMode);

            // Output the Data section...
            OutputData(xmlWriter, arv, template);

            // Close our document
            xmlWriter.WriteEndElement();
            xmlWriter.Close();
        }

        /// <summary>
        /// Definition must precede Data, because OutputSampleTypeDetails here fills the map used
        /// for groups and sample ids. It is called without bAllLayouts, so only type 1 and types on
        /// plates to read are mapped.
        /// </summary>
        void OutputDefinition(System.Xml.XmlWriter xmlWriter, AssayResultVersion arv, Template template, IReadConfigurationMantaUsage mantaUsage, bool bRackMode)
        {
            xmlWriter.WriteStartElement("Definition");
            OutputSampleTypeDetails(xmlWriter, template);
            OutputLayoutDetails(xmlWriter, template, bRackMode);
            OutputMatricesDetails(xmlWriter, arv, mantaUsage);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one Matrix per entry of mdc, with ids starting at iStartMatrixNum, each holding
        /// the reading of every used well. It returns the number written so the caller can number
        /// the next set. Example: 2 raw matrices starting at 1 get ids 1 and 2, and calculated
        /// matrices then start at 3.
        /// </summary>
        int OutputMatrixDataByPos(System.Xml.XmlWriter xmlWriter, IMatrixDataCollection mdc, PlateLayout plateLayout, int iStartMatrixNum)
        {
            int nMatrix = mdc.Count;
            int iNumWells = (plateLayout.Template as Template).NumWells;
            for (int iMatrix = 0; iMatrix < nMatrix; ++iMatrix)
            {
                xmlWriter.WriteStartElement("Matrix");
                xmlWriter.WriteAttributeString("id", (iStartMatrixNum + iMatrix).ToString());

                // Now create a wellDataEnumerator
                ICommonMatrixData icmd = MantaExtensions.GetCommonMatrixData(mdc, iMatrix);
                IEnumerator wenum = MantaExtensions.GetWellDataEnumerator(icmd);

                for (int iPos = 1; iPos <= iNumWells; ++iPos)
                {
                    // If the well isn't actually used, then skip it
                    if (plateLayout.get_DetailWellIsUsed(iPos))
                    {
                        xmlWriter.WriteStartElement("Pos");
                        xmlWriter.WriteAttributeString("id", iPos.ToString());

                        // Current is read before any MoveNext in this loop, so position 1 takes
                        // whatever element the enumerator stands on when it is returned.
                        IEndpointWellData iEWD = wenum.Current as IEndpointWellData;
                        xmlWriter.WriteValue(iEWD.Reading.ToString());
                        xmlWriter.WriteEndElement();
                    }

                    // MoveNext runs for every position, used or not, so position n always pairs
                    // with the element reached after n-1 moves; moving only on used wells would
                    // shift the readings.
                    wenum.MoveNext();
                }

                xmlWriter.WriteEndElement();
            }

            return nMatrix;
        }
        /// <summary>
        /// Data holds per-plate position readings, then per-group readings and sample ids, then the
        /// transform analysis.
        /// </summary>
        private void OutputData(System.Xml.XmlWriter xmlWriter, AssayResultVersion arv, TEMPLATESLib.Template template)
        {
            xmlWriter.WriteStartElement("Data");

            // Output the Layouts...
            xmlWriter.WriteStartElement("Layouts");

            // Firstly, get our raw and calc data
            PlatesData plateDataRaw = arv.RawData as MATRIXDATALib.PlatesData;
            PlatesData plateDataCalc = arv.CalculatedData as MATRIXDATALib.PlatesData;
            // Now loop over our plates
            for (int iPlate = 0, iRaw = MantaExtensions.GetNumPlates(plateDataRaw), iPlateNum = 1; iPlateNum <= iRaw; iPlateNum++)
            {
                xmlWriter.WriteStartElement("Layout");
                xmlWriter.WriteAttributeString("id", iPlateNum.ToString());

                // Retrieve information for Each Plate...
                TEMPLATESLib.PlateLayout plateLayout = MantaExtensions.GetPlateLayoutToRead(template,iPlateNum);

                // Now loop over the Matrices for the Raw and Calculated datae...
                iPlate = OutputMatrixDataByPos(xmlWriter, MantaExtensions.GetMatrixDataCollection(plateDataRaw, iPlateNum), plateLayout, 1) ;
                // iPlate holds the raw matrix count just returned, so calculated matrix ids
                // continue right after the raw ones.
                OutputMatrixDataByPos(xmlWriter, MantaExtensions.GetMatrixDataCollection(plateDataCalc, iPlateNum), plateLayout, iPlate + 1);

                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();    //Layouts

            // Now output the Groups...
            xmlWriter.WriteStartElement("Groups");
            OutputMatrixDataByGroup(xmlWriter, plateDataRaw, plateDataCalc, template);
            OutputSampleIDs(xmlWriter, template);
            xmlWriter.WriteEndElement();    //Groups

            OutputAnalysis(xmlWriter, arv);
            
            xmlWriter.WriteEndElement();        //Data
        }

        /// <summary>
        /// Writes one Transform for each configured transform with non-empty results. Ids count
        /// every configured transform, so skipped or failed ones leave gaps in the numbering.
        /// </summary>
        private void OutputAnalysis(System.Xml.XmlWriter xmlWriter, AssayResultVersion arv)
        {
            xmlWriter.WriteStartElement("Analysis");
            MADMINLib.MantaPaths mantaPaths = new MADMINLib.MantaPaths();
            int iTransform = 1;

            // Loop over the transforms that are visible
            TRANSFORMSLib.TransformCollection configuredTransforms = MantaExtensions.GetConfiguredTransforms(arv);
            foreach (TRANSFORMSLib.ITransform iTransformx in configuredTransforms)
            {
                // A COM failure while handling one transform ends that transform's output where it
                // failed, and the counter still advances. Elements this transform had opened are
                // closed again, so the following output does not nest inside them.
                int iOpenElements = 0;
                try
                {
                    // As we run it each time, we can use the Results property to obtain a HTML-ised version
                    string strResults = iTransformx.Results;
                    if (strResults.Length > 0)
                    {
                        // Firstly get a list of the filenames...
                        List<string> strImageFilenames = FindReportImageFilenames(strResults);

                        // Finally, reformat our html to remove the LOCALTEMPDIR
                        strResults = strResults.Replace("\\LOCALTEMPDIR\\", "");
                        // After these replacements the HTML refers to each image by its bare name
                        // with a .bmp extension, which matches the File names written by
                        // OutputImageFiles.
                        strResults = strResults.Replace(".tmp\"", ".bmp\"");

                        // Output our transform...
                        xmlWriter.WriteStartElement("Transform");
                        ++iOpenElements;
                        xmlWriter.WriteAttributeString("id", iTransform.ToString());

                        xmlWriter.WriteStartElement("Configuration");
                        ++iOpenElements;
                        xmlWriter.WriteAttributeString("Name", iTransformx.Name);
                        xmlWriter.WriteAttributeString("Text", iTransformx.ConfigurationText);
                        xmlWriter.WriteEndElement();
                        --iOpenElements;

                        // Output the results...
                        if (iTransformx is TRANSFORMSLib.ITransformSupportsExportAsXml)
                        {
                            xmlWriter.WriteStartElement("Results");
                            ++iOpenElements;
                            // WriteRaw inserts the export unescaped, so it must be well-formed XML
                            // to keep the document valid.
                            string strExport = (iTransformx as TRANSFORMSLib.ITransformSupportsExportAsXml).ExportResultsAsXml();
                            xmlWriter.WriteRaw(strExport);
                            xmlWriter.WriteEndElement();
                            --iOpenElements;
                        }

                        xmlWriter.WriteStartElement("Legacy");
                        ++iOpenElements;
                        xmlWriter.WriteStartElement("HTML");
                        ++iOpenElements;
                        // WriteValue escapes the HTML, so it is stored as text rather than markup.
                        xmlWriter.WriteValue(strResults);
                        xmlWriter.WriteEndElement();
                        --iOpenElements;

                        // Output each of our image files...Only when there's images to output.
                        if (strImageFilenames.Count > 0)
                        {
                            // Files is written inside Legacy, after HTML.
                            OutputImageFiles(xmlWriter, mantaPaths, strImageFilenames);
                        }
                        // Closes Legacy.
                        xmlWriter.WriteEndElement();
                        --iOpenElements;


                        // Closes Transform.
                        xmlWriter.WriteEndElement();
                        --iOpenElements;
                    }
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // This will happen sometimes, if there is no plate mask and we try to the visible plate mask...
                    // Close whatever this transform had left open.
                    for (; iOpenElements > 0; --iOpenElements)
                        xmlWriter.WriteEndElement();
                }

                ++iTransform;
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Each File's name attribute is the temp name with a .bmp extension, which matches the
        /// HTML rewrite; the content is read from TempDir under the original name. Example:
        /// img1.tmp is read from TempDir and named img1.bmp.
        /// </summary>
        private void OutputImageFiles(System.Xml.XmlWriter xmlWriter, MADMINLib.MantaPaths mantaPaths, List<string> strImageFilenames)
        {
            xmlWriter.WriteStartElement("Files");
            foreach (string strImageFilename in strImageFilenames)
            {
                xmlWriter.WriteStartElement("File");
                xmlWriter.WriteAttributeString("name", System.IO.Path.ChangeExtension(strImageFilename, "bmp"));
                OutputFile(xmlWriter, System.IO.Path.Combine(mantaPaths.TempDir, strImageFilename));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Collects each distinct name found between a \LOCALTEMPDIR\ marker and the next double
        /// quote, in first-seen order. Example: src="\LOCALTEMPDIR\a.tmp" yields a.tmp. Throws
        /// ApplicationException if a marker has no later quote.
        /// </summary>
        private List<string> FindReportImageFilenames(string strResults)
        {
            List<string> strImageFilenames = new List<string>();

            int iIndex = 1;
            while ((iIndex = strResults.IndexOf("\\LOCALTEMPDIR\\", iIndex)) != -1)
            {
                int iClosingQuote = strResults.IndexOf("\"", iIndex);
                if (iClosingQuote == -1)
                    throw new ApplicationException("No closing quote after \\LOCALTEMPDIR\\");

                // 14 is the length of \LOCALTEMPDIR\, so iIndex moves to the first character of
                // the name, and the next search starts past this marker.
                iIndex += 14;

                string strImageName = strResults.Substring(iIndex, iClosingQuote - iIndex);

                // Ensure that when an image file is used twice (gain-offset qc) then we don't write it twice in the .xml 
                if (!strImageFilenames.Contains(strImageName))
                    strImageFilenames.Add(strImageName);
            }

            return strImageFilenames;
        }

        /// <summary>
        /// Copies the file as BinHex in 1000-byte blocks and stops after the first short read.
        /// Example: 2500 bytes are written as 1000, 1000 and 500; exactly 2000 bytes need a third
        /// read of 0, which writes nothing. With OpenOrCreate, a missing file is created empty.
        /// </summary>
        private void OutputFile(System.Xml.XmlWriter xmlWriter, string strFilename)
        {
            // Buffer array t store bytes...
            int bufferSize = 1000;
            byte[] buffer = new byte[bufferSize];
            int bytesRead = 0;
            System.IO.FileStream fileStream = new System.IO.FileStream(strFilename, System.IO.FileMode.OpenOrCreate,
              System.IO.FileAccess.Read, System.IO.FileShare.Read);

            // Read the file and convert each block to base64 string data.
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(fileStream);
            do
            {
                bytesRead = binReader.Read(buffer, 0, bufferSize);
                xmlWriter.WriteBinHex(buffer, 0, bytesRead);
            } while (bufferSize <= bytesRead);

            // Close everything...
            binReader.Close();
        }

        /// <summary>
        /// Writes the sample id of every group whose selected type has the unknown inherent type.
        /// Nothing at all is written when the template has no sample ids.
        /// </summary>
        private void OutputSampleIDs(XmlWriter xmlWriter, Template template)
        {
            int numUserIDs = template.NumSampleIDs;
            if (numUserIDs == 0)
                return;

            xmlWriter.WriteStartElement("UserIDs");

            // Work out the well types...
            WellTypesManager wtm = (template.WellTypesManager as WellTypesManager);
            WellTypes iWT = wtm.WellTypes;

            IEnumerable SelectedWellTypes = template.SelectedWellTypes as System.Collections.IEnumerable;
            foreach (int index in SelectedWellTypes)
            {
                WellType iWellType = iWT.GetByIndex(index) as WellType;
                if (iWellType.InherentWellType == DAZ_IWELLTYPE.DAZ_IWELLTYPE_UNKNOWN)
                {
                    // Group numbers run on across plates. Example: 3 groups on plate 1 and 2 on
                    // plate 2 give nums 1 to 3 and 4 to 5, and the same running number fetches the
                    // id.
                    int iPrevPlateTotalGroups = 0;
                    foreach (PlateLayout plateLayout in template.PlateLayoutsToRead as System.Collections.IEnumerable)
                    {
                        // The layout's indexer, given the type index, supplies this plate's group
                        // count for that type.
                        int iNumberGroups = plateLayout[index];
                        for (int iGroup = 1; iGroup <= iNumberGroups; ++iGroup)
                        {
                            string strSampleIDString = template.get_SampleIDByGroup(index, iPrevPlateTotalGroups + iGroup);

                            xmlWriter.WriteStartElement("Group");
                            xmlWriter.WriteAttributeString("num", (iPrevPlateTotalGroups + iGroup).ToString());
                            // Throws KeyNotFoundException if the type was not mapped by
                            // OutputSampleTypeDetails.
                            xmlWriter.WriteAttributeString("type", ConvertGlobalSampleTypeToLocal(index).ToString());
                            xmlWriter.WriteValue(strSampleIDString);
                            xmlWriter.WriteEndElement();
                        }
                        iPrevPlateTotalGroups += iNumberGroups;

                    }
                }
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Raw matrices get ids from 1, and calculated ids continue after the raw count, matching
        /// the Matrices list.
        /// </summary>
        private void OutputMatrixDataByGroup(System.Xml.XmlWriter xmlWriter, PlatesData platesDataRaw, PlatesData platesDataCalc, Template template)
        {
            int iMatrixOffset = OutputPlatesDataMatricesByGroup(xmlWriter, platesDataRaw, template, 0);

            OutputPlatesDataMatricesByGroup(xmlWriter, platesDataCalc, template, iMatrixOffset);
        }

        /// <summary>
        /// Returns the matrix count of the data it wrote, so the next call can offset its ids.
        /// </summary>
        private int OutputPlatesDataMatricesByGroup(System.Xml.XmlWriter xmlWriter, PlatesData platesDataRaw, Template template, int iMatrixOffset)
        {

            int iMatrixCount = MantaExtensions.GetNumMatrices(platesDataRaw);

            for (int iMatrix = 0; iMatrix < iMatrixCount; ++iMatrix)
            {
                xmlWriter.WriteStartElement("Matrix");
                xmlWriter.WriteAttributeString("id", (iMatrix + 1 + iMatrixOffset).ToString());
                OutputMatrixForGroup(xmlWriter, platesDataRaw, template, iMatrix);
                xmlWriter.WriteEndElement();
            }


            return iMatrixCount;
        }


        /// <summary>
        /// izMatrix is a 0-based matrix index. For it, each plate to read contributes one Group per
        /// group on that plate, carrying the reading at its 1-based group index, its group number
        /// and its local type.
        /// </summary>
        void OutputMatrixForGroup(System.Xml.XmlWriter xmlWriter, PlatesData platesData, Template template, int izMatrix)
        {
            int iPlateCount = MantaExtensions.GetNumPlates(platesData);
            for (int iPlate = 1; iPlate <= iPlateCount; ++iPlate)
            {
                TEMPLATESLib.PlateLayout plateLayout = MantaExtensions.GetPlateLayoutToRead(template, iPlate);
                MatrixDataCollection matrixDataCollection = MantaExtensions.GetMatrixDataCollection(platesData, iPlate);
                ICommonMatrixData commonMatrixData = MantaExtensions.GetCommonMatrixData(matrixDataCollection, izMatrix);

                int nGroup = plateLayout.DetailNumGroups;
                for (int iGroupIndex = 1; iGroupIndex <= nGroup; ++iGroupIndex)
                {
                    double dwellReading = commonMatrixData[iGroupIndex];
                    int iGroupNum = plateLayout.get_DetailGroupNumber(iGroupIndex);
                    int iGlobalSampleType = plateLayout.get_DetailGroupType(iGroupIndex);
                    int iLocalSampleType = ConvertGlobalSampleTypeToLocal(iGlobalSampleType);

                    xmlWriter.WriteStartElement("Group");
                    xmlWriter.WriteAttributeString("num", iGroupNum.ToString());
                    xmlWriter.WriteAttributeString("type", iLocalSampleType.ToString());
                    // double.ToString uses the current culture, so the decimal separator in the
                    // output follows the machine's settings.
                    xmlWriter.WriteValue(dwellReading.ToString());
                    xmlWriter.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Lists the raw matrices from the read configuration, then the calculated ones taken from
        /// plate 1 only, with ids continuing after the raw count. Example: 2 raw and 3 calculated
        /// matrices get ids 1–2 raw and 3–5 calc.
        /// </summary>
        private void OutputMatricesDetails(System.Xml.XmlWriter xmlWriter, AssayResultVersion arv, IReadConfigurationMantaUsage mantaUsage)
        {
            xmlWriter.WriteStartElement("Matrices");

            int count = mantaUsage.NoMatrices;
            for (int index = 0; index < count; ++index)
            {
                xmlWriter.WriteStartElement("Matrix");
                xmlWriter.WriteAttributeString("id", (index + 1).ToString());
                xmlWriter.WriteAttributeString("type", "raw");
                xmlWriter.WriteAttributeString("data", ConvertReadingType(mantaUsage[index]));
                xmlWriter.WriteValue(mantaUsage.get_MatrixName(index));
                xmlWriter.WriteEndElement();
            }

            // Now output the Calculated Matrix...
            MATRIXDATALib.PlatesData plates = arv.CalculatedData as MATRIXDATALib.PlatesData;
            MatrixDataCollection mdc = MantaExtensions.GetMatrixDataCollection(plates, 1);
            int calcCount = mdc.Count;
            for (int index = 0; index < calcCount; ++index)
            {
                ICommonMatrixData iCMD = MantaExtensions.GetCommonMatrixData(mdc, index);
                xmlWriter.WriteStartElement("Matrix");
                xmlWriter.WriteAttributeString("id", (index + count + 1).ToString());
                xmlWriter.WriteAttributeString("type", "calc");
                xmlWriter.WriteAttributeString("data", ConvertReadingType(iCMD.Type));
                xmlWriter.WriteValue(iCMD.Name);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
#endregion Public Methods 

#region Public Properties
        // The filename of the XSL stylesheet to use...
        public string XSLStyleSheet { get => strXSLStyleSheet; set => strXSLStyleSheet = value; }

        #endregion Public Properties 


#region Member Variables 
        /// <summary>
        /// Backing field for XSLStyleSheet. The constructor sets it to empty; a null value would
        /// make the Length check in ConvertARSToResultsXML throw.
        /// </summary>
        String strXSLStyleSheet;
#endregion Member Variables 
    }

}
