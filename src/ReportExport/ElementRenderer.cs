/*
 * Writes one report element into an Aspose.Words document, with subclasses supplying the content
 * through CreateNode and this base positioning the DocumentBuilder first. RenderToNodes appends
 * the element at the end of the document. EnumerateRunNodes instead puts the element where an
 * existing run stands. For text elements it rewrites the run in place. For other elements it
 * splits the run's paragraph, drops the run and writes the content there in the run's font.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Aspose.Words;
using Aspose.Words.Fields;
using Aspose.Words.Drawing;
using NormeRex.Data.Xml;

#pragma warning disable       1591
namespace ReportExport
{
	/// <summary>
	/// Provides base functionality for document writing.
	/// </summary>
	internal abstract class ElementRenderer
	{
		/// <summary>
        /// Initializes a new instance of the <see cref="ElementRenderer"/> class.
        /// </summary>
        /// <param name="reportProperties">Report properties.</param>
        /// <param name="document">Information about document.</param>
        /// <param name="hasTemplate">The value indicate whether has template.</param>
        protected ElementRenderer(WatermarkSettingsBase reportProperties, Document document, bool hasTemplate)
        {
            this.ReportProperties = reportProperties ?? throw new ArgumentNullException(nameof(reportProperties));

            this.Document = document ?? throw new ArgumentNullException(nameof(document));
            this.WordTemplatePresent = hasTemplate;
        }

		private Document Document { get; }
		private bool WordTemplatePresent { get; }

		/// <summary>
        /// Gets the report properties.
        /// </summary>
        protected WatermarkSettingsBase ReportProperties { get; }

		/// <summary>
		/// Returns a one-item sequence whose item can be null, since a CreateNode override may
		/// return null when it has nothing to write.
		/// </summary>
		internal IEnumerable<Node> RenderToNodes(BaseReportElement elementInfo)
        {
            _ = Document ?? throw new ArgumentNullException("document");
            _ = elementInfo ?? throw new ArgumentNullException(nameof(elementInfo));

            DocumentBuilder builder = new DocumentBuilder(this.Document);

            builder.MoveToDocumentEnd();

            // Moving the cursor takes the font of the new position, so the report font follows it.
            FontFormatter.ApplyFont(builder.Font, ReportProperties);
            
            Node node = CreateNode(builder, elementInfo);
            // Ends the paragraph so the next rendered element starts on a new one.
            builder.Writeln();

            return new[] { node };
        }

		internal IEnumerable<Node> EnumerateRunNodes(BaseReportElement elementInfo, Run run)
        {
            BaseReportElementWithId r = BaseElementCast.As(elementInfo);

            // Only elements with a non-empty Id can replace a run; the others yield nothing and
            // the run is left untouched.
            if (string.IsNullOrEmpty(r?.Id))
            {
                yield break;
            }

            if (run == null)
            {
                yield break;
            }

            // A node that is no longer attached to the document is not yielded.
            if (!this.AdjustRunText(run, r, out Node node) || node?.ParentNode == null)
            {
                yield break;
            }

            yield return node;
        }

		protected abstract Node CreateNode(DocumentBuilder builder, BaseReportElement element);

		private bool AdjustRunText(Run run, BaseReportElementWithId elementInfo, out Node node)
        {
            node = run;
            ReportText reportText = ReportTextCast.As(elementInfo);
 
            if (reportText != null)
            {
                // A text element with no text entries deletes the run and reports failure, so
                // nothing is yielded.
                if (reportText.Text?.Any() != true)
                {
                    run.Remove();
                    return false;
                }

                // Only the first text entry is used; any further entries are ignored.
                run.Text = reportText.Text?.FirstOrDefault() ?? string.Empty;
                return true;
            }

            DocumentBuilder builder = new DocumentBuilder(this.Document);

            Paragraph paragraph = run.ParentParagraph;

            // Moves every node after the run into a new paragraph placed directly after, so the
            // run ends its paragraph. The loop takes the current last child each time and inserts
            // it at the front, which keeps the order: [A, run, B, C] becomes [A, run] followed by
            // [B, C].
            if (paragraph.LastChild != run)
            {
                Paragraph newParagraph = new Paragraph(this.Document);
                newParagraph.ParagraphFormat.PageBreakBefore = false; 
                paragraph.ParentNode.InsertAfter(newParagraph, paragraph);
                
                for (Node nextNode = paragraph.LastChild; nextNode != run; nextNode = paragraph.LastChild)
                {
                    newParagraph.InsertBefore(nextNode, newParagraph.FirstChild);
                }
            }

            Node removed = paragraph.RemoveChild(run);
            builder.MoveTo(paragraph);
            // The builder's formatting is cleared and then given the run's font name and size, so
            // the new content matches the placeholder.
            MoveRunStyleToBuilder(builder, run);
            node = CreateNode(builder, elementInfo);
            // If the run was the paragraph's only content and nothing was written into it, the
            // empty paragraph is removed.
            if (paragraph.Count == 0)
            {
                Node removedNode = paragraph.ParentNode.RemoveChild(paragraph);
            }

            return true;
        }

		private void MoveRunStyleToBuilder(DocumentBuilder builder, Run run)
        {
            builder.Font.ClearFormatting();

            // This writes to the shared report properties, which the factory hands to every
            // renderer it creates.
            this.ReportProperties.FontNameOverride = run.Font.Name;
            builder.Font.Name = run.Font.Name;
            builder.Font.Size = run.Font.Size;
        }
	}
}
