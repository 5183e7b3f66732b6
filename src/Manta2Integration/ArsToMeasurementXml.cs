using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Threading;
using System.Collections;
using System.Globalization;
using MASSDATALib;
using MHLDLib;
using MANTAENUMSLib;
using MATRIXDATALib;
using QuavaRia;
using TEMPLATESLib;
using System.Diagnostics;

namespace Manta2Integration
{
    /// <summary>
    /// Generates a Measurement XML file from an ARS file
    /// </summary>
    public class ArsToMeasurementXml
    {
        private AssayResults assayResults = null;
        private IReadConfigurationMantaUsage mantaUsage = null;
        private AssayResultVersion assayResultVersion = null;
        private Template template = null;

        // Properties that affect XML output
        private string strTimeToWrite;
        private string strXslSheet;
        private string strComment;
        private string strTargetFilePath;
        private string strXsdFilePath;
        private bool bOutputAsRack;
        private bool bExcludeZeroScanPoints;
        private bool bKineticsAsSpectral;

        /// <summary>
        /// Converts an ARS into a Measurement XML file
        /// </summary>
        /// <param name="strArsFilepath">The Ars path to convert</param>
        /// <returns>The file path of the outputted XML file</returns>
        public string ConvertArs(string strArsFilepath)
        {
            // The assert only runs in debug builds; in release a missing file surfaces as the
            // FileLoadException below.
            Debug.Assert(File.Exists(strArsFilepath));

            // Load the ARS
            try
            {
                assayResults = Manta2Helpers.LoadARS(strArsFilepath);
            }
            catch (Exception)
            {
                // Any load failure is rethrown as FileLoadException naming the path; the inner
                // exception is not kept.
                throw new FileLoadException("The results file: " + strArsFilepath + " could not be loaded");
            }
            
            // Extract the objects required to produce the XML
            mantaUsage = Manta2Helpers.GetMantaUsage(assayResults);
            // Only the latest calculated version is exported; earlier versions of the results are
            // ignored.
            assayResultVersion = (AssayResultVersion)assayResults.LatestCalculatedVersion;
            template = Manta2Helpers.GetTemplateFromAssayProtocol((AssayProtocol)assayResultVersion.AssayProtocol);
            
            // Determine the file path we want to end up with
            string strOutputPath;
            if (String.IsNullOrEmpty(TargetFilePath))
            {
                // ChangeExtension replaces only the last extension, so "run.ars" becomes
                // "run.Measurement.xml" next to the source file.
                strOutputPath = Path.ChangeExtension(strArsFilepath, "Measurement.xml");
            }
            else
            {
                strOutputPath = TargetFilePath;
            }
            
            // Generate the XML
            var startedStopwatch = DiagnosticHelpers.GetStartedStopWatch();
            GenerateXml(strOutputPath);
            // The elapsed time covers only XML generation, not loading the results file.
            TimeToWrite = DiagnosticHelpers.GetElapsedTime(startedStopwatch);
            Debug.Assert(File.Exists(strOutputPath));
            return strOutputPath;
        } // ConvertArs

        /// <summary>
        /// How long it took to output the XML
        /// </summary>
        public string TimeToWrite
        {
            get { return strTimeToWrite; }
            set { strTimeToWrite = value; }
        } // TimeToWrite

        /// <summary>
        /// Optional XSL xml is rendered with (eg: "XMLStyleSheet.xsl")
        /// </summary>
        public string XslStyleSheet
        {
            get { return strXslSheet;  }
            set { strXslSheet = value;  }
        } // XslStyleSheet

        /// <summary>
        /// Optional comment in the xml
        /// </summary>
        public string Comment
        {
            get { return strComment; }
            set { strComment = value; }
        } // Comment

        /// <summary>
        /// Optional file path to where to output the XML
        /// </summary>
        public string TargetFilePath
        {
            get { return strTargetFilePath; }
            set { strTargetFilePath = value; }
        } // TargetFilePath

        /// <summary>
        /// Optional XSD path (eg: "MeasurementData.xsd")
        /// </summary>
        public string XsdFilePath
        {
            get { return strXsdFilePath; }
            set { strXsdFilePath = value; }
        } // XSDFilePath

        /// <summary>
        /// Whether to impose a 96 limit on outputted measurement data matrices
        /// </summary>
        public bool OutputAsRack
        {
            get { return bOutputAsRack; }
            set { bOutputAsRack = value; }
        } // OutputAsRack

        /// <summary>
        /// Optional exclusion of 0 scan points
        /// </summary>
        public bool ExcludeZeroScanPoints
        {
            get { return bExcludeZeroScanPoints; }
            set { bExcludeZeroScanPoints = value; }
        } // ExcludeZeroScanPoints

        /// <summary>
        /// Whether to convert kinetics data into a spectral measurement data matrix
        /// </summary>
        public bool KineticsAsSpectral
        {
            get { return bKineticsAsSpectral; }
            set { bKineticsAsSpectral = value; }
        } // KineticsAsSpectral

        /// <summary>
        /// OUtputs the ARS as XML
        /// </summary>
        /// <param name="strOutputFilepath">The path to ouput the XML</param>
        void GenerateXml(string strOutputFilepath)
        {
            Debug.Assert(assayResults != null);
            Debug.Assert(mantaUsage != null);
            Debug.Assert(assayResultVersion != null);
            Debug.Assert(template != null);

            // Set up XML output
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // The writer is not in a using block, so an exception in any Write step leaves the
            // output file open and partly written.
            XmlWriter xmlWriter = XmlWriter.Create(strOutputFilepath, settings);

            // Output optional XSL processing instruction
            if (!string.IsNullOrEmpty(XslStyleSheet))                
            {
                // The processing instruction must come before the root element, so it is written
                // first.
                string strTypeAndRef = "type=\"text/xsl\" href=\"" + XslStyleSheet + "\"";
                xmlWriter.WriteProcessingInstruction("xml-stylesheet", strTypeAndRef);
            }

            // Output optional comment
            if (!String.IsNullOrEmpty(Comment))
            {
                xmlWriter.WriteComment(Comment);
            }

            // Start output of data
            xmlWriter.WriteStartElement("MeasurementData");

            // Output optional XSD
            if (!String.IsNullOrEmpty(XsdFilePath))
            {
                // Namespace declarations are written as attributes and must follow
                // WriteStartElement before any child content.
                xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                xmlWriter.WriteAttributeString("xsi", "noNamespaceSchemaLocation", null, XsdFilePath);
            }

            // Write the details of the different sections of the XML file
            WriteDetails(xmlWriter);
            WriteMeasurements(xmlWriter);
            WriteRunData(xmlWriter);

            // Finish the XML
            xmlWriter.WriteEndElement();
            xmlWriter.Close();
        } // GenerateXML

        /// <summary>
        /// Generate the RunData part of the Measurement XML
        /// </summary>
        /// <param name="xmlWriter">The XML to write to</param>
        void WriteRunData(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("RunData");
            xmlWriter.WriteStartElement("StartDateTime");
            // DateTime.Now is read separately for each part, so a write across a second or
            // midnight boundary can mix parts of two times; the value is the export time, not the
            // run time.
            xmlWriter.WriteAttributeString("Month", DateTime.Now.Month.ToString());
            xmlWriter.WriteAttributeString("Day", DateTime.Now.Day.ToString());
            xmlWriter.WriteAttributeString("Year", DateTime.Now.Year.ToString());
            xmlWriter.WriteAttributeString("Hours", DateTime.Now.Hour.ToString());
            xmlWriter.WriteAttributeString("Minutes", DateTime.Now.Minute.ToString());
            xmlWriter.WriteAttributeString("Seconds", DateTime.Now.Second.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        } // WriteRunData

        /// <summary>
        /// Generate the Measurements part of the Measurement XML
        /// </summary>
        /// <param name="xmlWriter">The XML to write to</param>
        void WriteMeasurements(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Measurements");
            PlatesData platesData = (PlatesData)assayResultVersion.RawData;
            // Plates are numbered from 1, matching the Container ids written in WriteContainers.
            int noPlates = MantaExtensions.GetNumPlates(platesData);

            // Loop though the plates
            for (int thisPlateIndex = 1; thisPlateIndex <= noPlates; thisPlateIndex++)
            {
                xmlWriter.WriteStartElement("Container");
                xmlWriter.WriteAttributeString("Id", thisPlateIndex.ToString());

                // Work out which rows and columns of the multi assay are used
                PlateLayout plateLayoutToRead = MantaExtensions.GetPlateLayoutToRead(template, thisPlateIndex);

                // Extract the data matrix collection
                IMatrixDataCollection matrixDataCollection = MantaExtensions.GetMatrixDataCollection(platesData, thisPlateIndex);
                int noMatrixCollections = matrixDataCollection.Count;
                // The well count comes from the layout's template, not from the matrix data, so
                // the enumerator is stepped once per template well.
                int noWells = ((Template)plateLayoutToRead.Template).NumWells;

                // Loop through all the matrices
                for (int thisCollectionNoIndex = 0; thisCollectionNoIndex < noMatrixCollections; thisCollectionNoIndex++)
                {
                    xmlWriter.WriteStartElement("Matrix");
                    // Matrix ids are 1-based here, while the collection index passed below is
                    // 0-based.
                    xmlWriter.WriteAttributeString("Id", (thisCollectionNoIndex + 1).ToString());

                    // Loop though the wells
                    ICommonMatrixData commonMatrixData = MantaExtensions.GetCommonMatrixData(matrixDataCollection, thisCollectionNoIndex);
                    IEnumerator wellsEnumerator = MantaExtensions.GetWellDataEnumerator(commonMatrixData);
                    // MoveNext runs after each well, used or not, so the enumerator stays aligned
                    // with wellNo; Current is first read without a prior MoveNext, so the first
                    // well relies on how the helper positions the enumerator.
                    for (int wellNo = 1; wellNo <= noWells; wellNo++, wellsEnumerator.MoveNext())
                    {
                        // Ignore wells that were not valid
                        if (plateLayoutToRead.get_DetailWellIsUsed(wellNo) == true) 
                        {
                            xmlWriter.WriteStartElement("Pos");
                            xmlWriter.WriteAttributeString("Id", wellNo.ToString());

                            // Endpoint or Scan or Kinetics?
                            switch (commonMatrixData.Type)
                            {
                                // Endpoint = Single reading value
                                case READINGTYPE.READINGTYPE_ENDPOINT:                                    
                                    IEndpointWellData ewd = (IEndpointWellData)wellsEnumerator.Current;
                                    xmlWriter.WriteValue(ewd.Reading.ToString());
                                    break;

                                // Scan = Grid of readings
                                case READINGTYPE.READINGTYPE_SCAN:
                                    IScanWellData swd = (IScanWellData)wellsEnumerator.Current;
                                    // A failing scan read leaves an empty Pos element instead of
                                    // aborting the file.
                                    try
                                    {
                                        IEnumerable enumerableScanPoints = (IEnumerable)swd.Scans;
                                        // The scan width comes from the per-matrix data, which
                                        // must be positive for the row counting in
                                        // WriteScanPoints.
                                        WriteScanPoints(xmlWriter, enumerableScanPoints, commonMatrixData.ScanWidth);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    break;
                                
                                // Kinetics = Time series of readings
                                case READINGTYPE.READINGTYPE_KINETICS:
                                    IKineticWellData kwd = (IKineticWellData)wellsEnumerator.Current;
                                    // A failing kinetic read leaves an empty Pos element instead
                                    // of aborting the file.
                                    try
                                    {
                                        IEnumerable enumerableCycles = (IEnumerable)kwd.Cycles;
                                        WriteKineticPoints(xmlWriter, enumerableCycles);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    break;

                                // Other types = ignore for now
                            }

                            xmlWriter.WriteEndElement();
                        }
                    }

                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        } // WriteMeasurements

        /// <summary>
        /// Write the collection of XML points for a kinetic measurement
        /// </summary>
        /// <param name="xmlWriter">The XML to write to</param>
        /// <param name="enumerableCycles">The Kinetic timeseries data </param>
        void WriteKineticPoints(XmlWriter xmlWriter, IEnumerable enumerableCycles)
        {
            int xyNo = 1;
            foreach (IKineticItemData wellItem in enumerableCycles)
            {
                xmlWriter.WriteStartElement("XY");
                xmlWriter.WriteAttributeString("Id", xyNo.ToString());
                double kineticReading = wellItem.Reading;
                double kineticTime = wellItem.Time;
                if (bKineticsAsSpectral)
                {
                    // In spectral mode the time is replaced by a synthetic X of 400, 402, 404 …
                    // (398 + 2 × point number), so X no longer reflects the measured time.
                    kineticTime = 398 + xyNo * 2;                          
                }
                // double.ToString uses the current culture, which is why Details records the
                // decimal symbol.
                xmlWriter.WriteAttributeString("X", kineticTime.ToString());
                xmlWriter.WriteAttributeString("Y", kineticReading.ToString());
                xmlWriter.WriteEndElement();
                xyNo++;
            }
        } // WriteKineticPoints

        /// <summary>
        /// Write the collection of XML points for a scan measurement
        /// </summary>
        /// <param name="xmlWriter">The XML to write to</param>
        /// <param name="enumerableScans">The Scan grid of data</param>
        /// <param name="scanWidth">The scan width</param>
        void WriteScanPoints(XmlWriter xmlWriter, IEnumerable enumerableScans, int scanWidth)
        {
            Debug.Assert(enumerableScans != null);
            Debug.Assert(scanWidth > 0);
            
            int scanNo = 1;
            // X and Y positions are tracked but not written; only the running Id identifies the
            // point in the grid.
            int thisXPos = 1;
            int thisYPos = 1;
            foreach (IScanItemData wellItem in enumerableScans)
            {
                double scanReading = wellItem.Reading;
                bool writeThisPoint = true;
                if (ExcludeZeroScanPoints)
                {
                    // Exact comparison with zero; very small nonzero readings are still written.
                    if (scanReading == 0) writeThisPoint = false;
                }
                
                if(writeThisPoint) 
                {
                    xmlWriter.WriteStartElement("Scan");
                    // Ids keep counting over skipped points, so excluded zero points leave gaps in
                    // the Id sequence.
                    xmlWriter.WriteAttributeString("Id", scanNo.ToString());
                    xmlWriter.WriteValue(scanReading.ToString());
                    xmlWriter.WriteEndElement();
                }

                thisXPos++;
                if (thisXPos > scanWidth)
                {
                    thisYPos++;
                    thisXPos = 1;
                }
                scanNo++;
            }
        } // WriteScanPoints

        /// <summary>
        /// Write the details part of the XML
        /// </summary>
        /// <param name="xmlWriter">The XML to write to</param>
        private void WriteDetails(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Details");
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            // The currency decimal separator is used as the symbol, which can differ from the
            // number separator used by ToString for readings in some cultures.
            string decNumSep = ci.NumberFormat.CurrencyDecimalSeparator;
            xmlWriter.WriteAttributeString("SymbolDecimal", decNumSep);
            WriteContainers(xmlWriter);
            WriteMatrices(xmlWriter);
            xmlWriter.WriteEndElement();
        } // WriteDetails

        /// <summary>
        /// Convert a MANTA reading type into a measurement data comaptible reading type name
        /// </summary>
        /// <param name="ReadingType">The MANTA ReadingType</param>
        /// <returns>The ReadingType name as used in a measurement xml</returns>
        private string ConvertReadingType(READINGTYPE ReadingType)
        {
            if (ReadingType == READINGTYPE.READINGTYPE_KINETICS && KineticsAsSpectral)
            {
                return "Spectral";
            }
            else
            {
                string strReadingType = ReadingType.ToString();
                // Strips the enum prefix and capitalises, e.g. READINGTYPE_ENDPOINT becomes
                // "Endpoint".
                return StringHelpers.ToUpperFirstChar(strReadingType.Replace("READINGTYPE_", "").ToLower());
            }            
        } // ConvertReadingType

        /// <summary>
        /// Write the matrics part of the XML
        /// </summary>
        /// <param name="xmlWriter">The XML to write to</param>
        private void WriteMatrices(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Matrices");
            int noMatrices = mantaUsage.NoMatrices;
            for (int thisMatrixNo = 0; thisMatrixNo < noMatrices; thisMatrixNo++)
            {
                // Matrix settings are indexed from 0 here but written with 1-based Ids, matching
                // the Matrix Ids under Measurements.
                READINGTYPE readingType = mantaUsage[thisMatrixNo];
                xmlWriter.WriteStartElement("Matrix");
                xmlWriter.WriteAttributeString("Id", (thisMatrixNo + 1).ToString());
                xmlWriter.WriteAttributeString("Name", mantaUsage.get_MatrixName(thisMatrixNo));
                xmlWriter.WriteAttributeString("Type", ConvertReadingType(readingType));
                xmlWriter.WriteAttributeString("Technology", "Photometry");
                xmlWriter.WriteAttributeString("DecimalPlaces", "3");
                xmlWriter.WriteAttributeString("Units", "OD");
                switch (readingType)
                {
                    case READINGTYPE.READINGTYPE_ENDPOINT:
                        break;
                    case READINGTYPE.READINGTYPE_SCAN:
                        xmlWriter.WriteAttributeString("ScanWidth", mantaUsage.get_ScanSettingsPointsHoriz(thisMatrixNo).ToString());
                        xmlWriter.WriteAttributeString("ScanHeight", mantaUsage.get_ScanSettingsPointsVert(thisMatrixNo).ToString());
                        break;
                    case READINGTYPE.READINGTYPE_KINETICS:
                        // The X label must agree with WriteKineticPoints, which writes wavelengths
                        // only when KineticsAsSpectral is set.
                        if (this.KineticsAsSpectral)
                        {
                            xmlWriter.WriteAttributeString("X", "Wavelength");
                        }
                        else
                        {
                            xmlWriter.WriteAttributeString("X", "Time");
                        }
                        xmlWriter.WriteAttributeString("Y", "Measurement");
                        break;
                    default:
                        break;

                }
                xmlWriter.WriteEndElement();
                    
           }
           xmlWriter.WriteEndElement();
        } // WriteMatrices

        /// <summary>
        /// Write the containers part of the XML
        /// </summary>
        /// <param name="xmlWriter">The XML to write to</param>
        private void WriteContainers(XmlWriter xmlWriter)
        {            
            xmlWriter.WriteStartElement("Containers");
            string strType;
            // OutputAsRack only changes the type label and container names here; no 96-well limit
            // is applied in this code.
            if (OutputAsRack)
            {
                strType = "Rack";
            }
            else
            {
                strType = "Plate";
            }
            xmlWriter.WriteAttributeString("Type", strType);
            xmlWriter.WriteAttributeString("Width", template.Width.ToString());
            xmlWriter.WriteAttributeString("Height", template.Height.ToString());
            PlatesData platesData = (PlatesData)assayResultVersion.RawData;
            int noPlates = MantaExtensions.GetNumPlates(platesData);
            for (int thisPlateIndex=1; thisPlateIndex <= noPlates; thisPlateIndex++)
            {
                xmlWriter.WriteStartElement("Container");                
                xmlWriter.WriteAttributeString("Id", thisPlateIndex.ToString());
                xmlWriter.WriteAttributeString("Name", strType + " " + thisPlateIndex.ToString());
                // Barcode is always written empty.
                xmlWriter.WriteAttributeString("Barcode", "");

                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        } // WriteContainers

    } // ArsToMeasurementXML

} // Manta2Integration
