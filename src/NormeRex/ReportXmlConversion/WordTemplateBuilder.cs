/*
 * Turns an XML report into a Word template with one placeholder per report key. The constructor
 * checks its inputs, then loads and deserializes the report once. Create fills a
 * WordReportDefinition with placeholder texts and then inserts a help comment. It then renders
 * that definition to Docx through ReportDocumentBuilder. In multiplex mode the keys come from
 * ReportPlaceholdersData's distinct element ids instead of the ids of the report's top-level
 * items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Words;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Macro;
using NormeRex.PlugIns.Logging;
using ReportExport;

namespace NormeRex.ReportXmlConversion
{
    public class WordTemplateBuilder
    {
        private readonly ILog _log;
        private readonly string _xmlReportFilePath;
        private readonly bool _isMultiplex;
        private readonly Data.Xml.Report _report;

        public WordTemplateBuilder(ILog log, string xmlReportFilePath, bool isMultiplex)
        {
            if (log == null)
                throw new ArgumentNullException(nameof(log));

            // The report is loaded during construction, so a missing file fails here, before any
            // template is written.
            if (!File.Exists(xmlReportFilePath))
                throw new FileNotFoundException();

            _log = log;
            _xmlReportFilePath = xmlReportFilePath;
            _isMultiplex = isMultiplex;

            var source = ReportHelpers.LoadXmlReport(XmlReportFilePath);

            _report = ModelSerializer.DeserializeString<Data.Xml.Report>(source);
        }

        private ILog Log => _log;

        private string XmlReportFilePath => _xmlReportFilePath;

        private bool IsMultiplex => _isMultiplex;

        private Data.Xml.Report Report => _report;

        /// <summary>
        /// The placeholders must be added first, because AppendComment inserts at position 1, which
        /// places the comment after the first placeholder.
        /// </summary>
        public void Create(string outputFilePath)
        {
            var doc = new WordReportDefinition();

            AppendMacroElements(doc);
            
            AppendComment(doc);

            SaveTo(doc, outputFilePath);
        }

        /// <summary>
        /// The settings pair the loaded report with the output path, Docx format and the Export
        /// target. The built definition is passed to the builder next to those settings.
        /// </summary>
        private void SaveTo(WordReportDefinition doc, string outputFilePath)
        {
            new ReportDocumentBuilder(
                new ReportExportSettings(Report, outputFilePath, null, FileSaveFormat.Docx, TargetType.Export,
                    XmlReportFilePath), doc,
                Log).Run();
        }

        private void AppendMacroElements(WordReportDefinition doc)
        {            
            doc.Elements.AddRange(GetMacroSource());
        }

        /// <summary>
        /// This is a lazy iterator that AddRange enumerates once. For example, keys "A" and "B"
        /// give ids Placeholder1 and Placeholder2, each holding the formatted key plus a trailing
        /// space. The space keeps adjacent placeholders apart in the text.
        /// </summary>
        IEnumerable<Data.Xml.BaseReportElement> GetMacroSource()
        {
            IMacroKeyFormatter formatter = KnownMacroStyles.CurlyOrCurlyAndTri.Default;

            var index = 0;
            foreach(var keyName in GetMacroKeyNames())
            {
                var text = new Data.Xml.ReportText
                {
                    Id = $"Placeholder{++index}",
                    Text = new[] { formatter.Format(keyName) + " " }
                };
                yield return text;
            }
        }

        /// <summary>
        /// In the non-multiplex case, ids of top-level items are taken in report order with no
        /// deduplication. In the multiplex case, only distinct element ids are returned.
        /// </summary>
        IEnumerable<string> GetMacroKeyNames()
        {
            if (!IsMultiplex)
                return from element in Report.Items.OfType<Data.Xml.BaseReportElementWithId>() select element.Id;

            var placeholderData = new ReportPlaceholdersData(Report);
            var reportableNames = placeholderData.DistinctElementIds;

            return reportableNames;
        }

        /// <summary>
        /// The multiplex note goes ahead of the base text, separated from it by two line breaks.
        /// </summary>
        private void AppendComment(ReportElementHolder doc)
        {
            var cr2 = ControlChar.LineBreak + ControlChar.LineBreak;
            var text =
                $"For a walk-through of using report templates please visit https://www.report-templates.example/desktop-report-templates.video {cr2}(Right-click on this message then select Delete Comment to remove)";
            if (IsMultiplex)
            {
                text =
                    $"This is the multiplex report template to be applied to every analyte. The report content for each analyte will start on a new page.{cr2}{text}";
            }
            doc.Elements.Insert(1, new Data.Xml.ReportComment
            {
                Id = "Comment",
                Author = "NormeRex Desktop",
                Value = text
            });
        }
    }
}
