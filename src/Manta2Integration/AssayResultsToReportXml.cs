/*
 * Writes a report XML file. Convert builds a Report root that declares the exr prefix for the
 * Excel report namespace and holds one Text element and a two-column GroupTable. It then creates
 * the target folder if needed and saves the document to reportXmlFilePath.
 */
using System;
using MADMINLib;
using MASSDATALib;
using QuavaRia;
using DLogs;
using System.Xml.Linq;
using XmlToExcel;

namespace Manta2Integration
{
    public class AssayResultsToReportXml
    {

        /// <summary>
        /// excelNs and the xmlns:exr declaration use the same namespace, so the ColumnWidth
        /// attribute on the first header column is written as exr:ColumnWidth rather than with a
        /// generated prefix.
        /// </summary>
        internal static void Convert(MASSDATALib.AssayResults assayResults, string reportXmlFilePath)
        {
            XNamespace excelNs = XmlObject.ExcelReportXmlNamespace;
            XDocument xDocument =
                new XDocument(
                    new XElement("Report",
                        new XAttribute(XNamespace.Xmlns + "exr", XmlObject.ExcelReportXmlNamespace),
                        AddTextElement("Text1", "Welcome to new reports"),
                        new XElement("GroupTable",
                            new XAttribute("Id", "GroupTable1"),
                            new XElement("Header",
                                new XElement("Col", new XAttribute(excelNs + "ColumnWidth", "100"), "Column1"),
                                new XElement("Col", "Column2")
                            ),
                            new XElement("Row",
                                new XElement("Col", new XAttribute("BackColour", "Yellow"), "Row1"),
                                new XElement("Col", new XAttribute("BackColour", "Red"), "Row1")
                            )
                        )
                     )
                 );
            // The folder has to exist before Save runs, because saving to a path in a missing
            // directory throws.
            DirectoryHelpers.EnsureDirectoryExistsForFilePath(reportXmlFilePath);
            xDocument.Save(reportXmlFilePath);
        }



        /// <summary>
        /// Returns a Text element in the Report's default namespace, for example &lt;Text
        /// Id="Text1"&gt;Welcome to new reports&lt;/Text&gt;.
        /// </summary>
        private static XElement AddTextElement(string id, string text)
        {
            return
                new XElement("Text",
                    new XAttribute("Id", id),
                    text
                   );
        }
    }
}
