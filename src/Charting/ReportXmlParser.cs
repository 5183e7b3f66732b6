using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;

namespace Charting
{
    internal static class ReportXmlParser
    {
        /// <summary>
        /// Validates the given report configuration xml string
        /// </summary>
        /// <param name="reportConfigXml"></param>
        /// <param name="validationErrorText">Error text if validation fails, null if success</param>
        /// <param name="validatedReportItems"></param>
        internal static bool TryParseReport(string reportConfigXml,
            out string validationErrorText, out BaseReportElement[] validatedReportItems)
        {
            validatedReportItems = null;
            try
            {
                // Comments are removed first, so a leading comment does not hide an existing
                // Report root from the prefix check. Wrapping happens before migration, so the
                // migrator always sees a Report root.
                reportConfigXml = EnsureXmlNamespaces(RemoveXmlComments(reportConfigXml));
                reportConfigXml = XmlMigrator.MigrateXml(reportConfigXml);
                XDocument doc = XDocument.Parse(reportConfigXml);

                // Schema validation runs before deserialization, so a schema error comes back as
                // validation text and not as a serializer exception.
                if (!XmlSchemaValidator.Validate(doc, out validationErrorText))
                    return false;

                Report report = ModelSerializer.DeserializeString<Report>(reportConfigXml);
                // A deserializer that returns null still counts as success, with
                // validatedReportItems set to null.
                validatedReportItems = report?.Items;
                return true;
            }
            catch (XmlException xmlExc)
            {
                // Only the text before the first period is kept. This drops the line and position
                // detail from the parser message, so the text shown to the user is shorter.
                validationErrorText = xmlExc.Message.Split('.').First();
                return false;
            }
            catch (Exception exc)
            {
                validationErrorText = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Ensures all relevant namespaces are presend in the xml string, adds them if needed.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns>Modified string or the original one.</returns>
        private static string EnsureXmlNamespaces(string xml)
        {
            // A configuration given as a bare list of items is wrapped in a Report root that
            // declares all the report namespaces.
            if (!xml.TrimStart().StartsWith("<" + ReportElementName))
            {
                // this xml is missing the <Report> element at the beginning and </Report> at the end,
                // thats OK, it will be added as well.
                return String.Concat(StartReportElement, xml, EndReportElement);
            }
            return xml;
        }

        /// <summary>
        /// Removes all XML comments from the string
        /// </summary>
        private static string RemoveXmlComments(string xml)
        {
            // The (\n|.) group lets a comment span several lines, because "." does not match a
            // newline. The lazy quantifier stops each match at the nearest closing "-->".
            return Regex.Replace(xml, @"<!--(\n|.)*?-->", string.Empty);
        }

        /// <summary>
        /// Returns all standard namespaces a Report.Xml needs.
        /// </summary>
        private static IEnumerable<string> ReportNamespaces
        {
            get
            {
                yield return "xmlns=\"http://www.normerex.com/ReportSchema\"";
                yield return "xmlns:rb=\"http://www.normerex.com/ReportBaseSchema\"";
                yield return "xmlns:exr=\"http://www.normerex.com/ReportExcelRender\"";
                yield return "xmlns:wor=\"http://www.normerex.com/ReportWordRender\"";
                yield return "xmlns:slr=\"http://www.normerex.com/ReportSlidesRender\"";
                yield return "xmlns:html=\"http://www.normerex.com/ReportHtmlRender\"";

            }
        }

        private static string ReportElementName
        {
            get { return "Report"; }
        }

        private static string StartReportElement
        {
            get { return "<" + ReportElementName + " " + String.Join(" ", ReportNamespaces) + ">\r\n"; }
        }

        private static string EndReportElement
        {
            get { return "\r\n</" + ReportElementName + ">"; }
        }
    }
}
