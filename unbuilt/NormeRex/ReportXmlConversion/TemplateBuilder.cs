/*
 * Builds a default Word report template from a report XML file. CreateDefault handles only the
 * Word engine type and throws for any other. CreateWordFile loads the report, builds one
 * placeholder text element per distinct variable taken from each identified element's Id, and
 * records whether any Id matched the analyte pattern. It then inserts an instructional comment and
 * passes the report and these extra elements to WordAssembler, which saves a Docx to the output
 * path.
 */
using Aspose.Words;
using NormeRex.Data.Xml;
using System;
using System.Linq;
using System.IO;
namespace NormeRex.ReportXmlConversion
{
    public static class TemplateBuilder
    {
        public static void CreateDefault(string xmlFilePath, string outputFilePath, ConverterEngineType engineType)
        {
            if (engineType == ConverterEngineType.Word)
            {
                CreateWordFile(xmlFilePath, outputFilePath);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        private static void CreateWordFile(string xmlFilePath, string outputFilePath)
        {
            // A missing XML file fails here, before any template helper is called.
            if (!File.Exists(xmlFilePath))
            {
                throw new FileNotFoundException();
            }
            TemplateHelper.LoadXmlFile(xmlFilePath);
            var report = TemplateHelper.GetReport(xmlFilePath);
            var additionalElements = new Report();
            var totalPlaceholdersWithoutReportElement = 0;
            var containsMultiplexVariable = false;
            var elementsWithIds = report.Items.OfType<BaseReportElementWithId>().ToList();
            foreach (var element in elementsWithIds)
            {
                // Once one Id matches, the flag stays true and the pattern test is skipped for the
                // remaining elements.
                if (!containsMultiplexVariable && TemplateHelper.AnalytePlaceholder.IsMatch(element.Id))
                {
                    containsMultiplexVariable = true;
                }
                // The analyte pattern is stripped, so Ids that differ only by that part collapse
                // to one variable; an Id with no match, such as Name, becomes {Name}.
                var variable = "{" + TemplateHelper.AnalytePlaceholder.Replace(element.Id, string.Empty) + "}";
                //Add placeholders for variables that do not exist
                if (additionalElements.Elements.All(c => c.Text[0] != variable + " "))
                {
                    additionalElements.Elements.Add(new ReportText
                    {
                        Id = string.Format("Placeholder{0}", ++totalPlaceholdersWithoutReportElement),
                        Text = new[]
                        {
                        variable + " "
                    }
                    });
                }
            }
            AddCommentTextToDocument(additionalElements, containsMultiplexVariable);
            var builder = new WordAssembler(new WordAssemblerInfo(report, outputFilePath, FileSaveFormat.Docx, false, xmlFilePath),
                additionalElements);
            builder.AssembleDocument();
        }
        private static void AddCommentTextToDocument(Report additionalElements, bool containsMultiplexVariable)
        {
            // Two line breaks leave a blank line between the parts of the message.
            var lineBreak = String.Format("{0}{0}", ControlChar.LineBreak);
            var message = "For a walk-through of using report templates please visit https://www.reports-vendor.example/report-templates.video " +
                          lineBreak + "(Right-click on this message then select Delete Comment to remove)";
            if (containsMultiplexVariable)
            {
                // The multiplex note is placed ahead of the general message.
                message = "This is the multiplex report template to be applied to every analyte. The report content for each analyte will start on a new page." +
                          lineBreak + message;
            }
            // Index 1 places the comment after the first placeholder, so the list must already
            // hold at least one element.
            additionalElements.Elements.Insert(1, new ReportComment { Id = "Comment", Author = "NormeRex Desktop", Value = message});
        }
    }
}
