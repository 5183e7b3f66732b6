using Aspose.Words;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// Represents a XmlNode for a TextElement.
    /// </summary>
    class TextReportElementConverter : ElementRenderer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextReportElementConverter"/> class.
        /// </summary>
        /// <param name="properties">Report properties used during insert.</param>
        /// <param name="document">Document being created from doc xml.</param>
        /// <param name="showAllImages">Flag indicating that all images should be shown during import and conversion. If False only a place holder will be inserted.</param>
        public TextReportElementConverter(WatermarkSettingsBase properties, Document document, bool showAllImages)
            : base(properties, document, showAllImages)
        {
        }

        #region overrides

        protected override Node CreateNode(DocumentBuilder builder, BaseReportElement element)
        {
            // The cast throws if the element is not a ReportText.
            var reportText = (ReportText)element;

            // Create Table for Text with Background 
            if (reportText.StyleSpecified && reportText.Style != ReportTextStyle.None)
                return ReportTableWriter.WriteStyledTable(builder, ReplaceTags(reportText), reportText, ReportProperties);

            // Text is not formatted with background
            var run = new Run(builder.Document);
            // Properties are applied before insertion; FontFormatter runs last, so its settings
            // win over the bold, italic and colour set above.
            AddTextProperties(run, reportText);

            builder.InsertNode(run);

            // This must follow InsertNode, because ParentParagraph is only set once the run is in
            // the document; the whole paragraph gets the alignment, not just this run.
            SetAlignment(run, reportText.Alignment);

            return run;
        }

        /// <summary>
        /// Bold and italic are only ever switched on here, never forced off; a specified false
        /// keeps the default.
        /// </summary>
        private void AddTextProperties(Run run, ReportText reportText)
        {
            // Set the text
            ReportWriter.SetRunText(run, ReplaceTags(reportText));

            // Replace default text properties with specified
            if (reportText.BoldSpecified)
                if (reportText.Bold)
                    run.Font.Bold = reportText.Bold;

            // Replace default text properties with specified
            if (reportText.ItalicsSpecified)
                if (reportText.Italics)
                    run.Font.Italic = reportText.Italics;

            // Replace default text properties with specified
            if (!string.IsNullOrEmpty(reportText.Colour))
                run.Font.Color = ReportHelpers.ParseColor(reportText.Colour);

            // Set Report Text Properties
            FontFormatter.ApplyFont(run.Font, ReportProperties);
        }

        private void SetAlignment(Run run, ReportTextAlignment raltn)
        {
            run.ParentParagraph.ParagraphFormat.Alignment = ReportWriter.ToParagraphAlignment(raltn);
        }

        private string ReplaceTags(ReportText reportText)
        {
            // Only the first Text entry is used, and a null Text becomes an empty string.
            var scrubbedTextString = reportText.Text != null ? TemplateTextResolver.ResolveTemplateTokens(reportText.Text[0]) : string.Empty;

            // Remove indenting for source code
            if (reportText.Style == ReportTextStyle.JavaScriptSource ||
                // see MAST-772
                reportText.Style == ReportTextStyle.OuterClassTaskSource)

                scrubbedTextString = scrubbedTextString.Replace("                    ", string.Empty);

            // For the source-code styles, every run of twenty spaces is removed wherever it
            // occurs, not just at line starts.
            return scrubbedTextString;
        }

        #endregion overrides
    }
}
