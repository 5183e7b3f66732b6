/*
 * Base for generators that turn a report element into Word nodes, either appended at the document
 * end or substituted for existing runs that carry the element's placeholder. Subclasses implement
 * GenerateElement, which writes at the builder's current position and returns the node it created.
 * In placeholder mode, each run found for the element's Id is either overwritten with the
 * element's first text entry or removed and replaced by generated content, with any trailing
 * content split into a new paragraph. ReportProperties must be set before either path runs, and
 * the placeholder path overwrites its FontNameOverride.
 */
using Aspose.Words;
using log4net;
using NormeRex.Common;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
namespace NormeRex.ReportXmlConversion.WordManager.WordElementGenerators
{
    public abstract class BaseElementGenerator
    {
        protected abstract Node GenerateElement(DocumentBuilder builder, BaseReportElement elementInfo);
        internal String XmlFilePath { get; set; }
        internal ReportProperties ReportProperties { get; set; }
        /// <summary>
        /// Append mode returns exactly one node. Placeholder mode returns a lazy iterator, so no
        /// runs change until the caller enumerates it.
        /// </summary>
        internal virtual IEnumerable<Node> GenerateElements(Document document, BaseReportElement elementInfo, bool generateOnlyPlaceholderRuns)
        {
            NullChecker.Check(document, "document");
            NullChecker.Check(elementInfo, "elementInfo");
            if (!generateOnlyPlaceholderRuns)
            {
                var builder = new DocumentBuilder(document);
                // Fonts from ReportProperties are applied before writing, so the generated content
                // picks them up.
                ReportFontHelper.ApplyFontSettings(builder.Font, ReportProperties);
                builder.MoveToDocumentEnd();
                var newElement = GenerateElement(builder, elementInfo);
                // Ending the paragraph makes the next appended element start in a paragraph of its
                // own.
                builder.Writeln();
                return new[] { newElement };
            }
            return GeneratePlaceholderElements(document, elementInfo);
        }
        private IEnumerable<Node> GeneratePlaceholderElements(Document document, BaseReportElement elementInfo)
        {
            var elementWithId = elementInfo as BaseReportElementWithId;
            // Elements that are not Id-bearing, or whose Id is empty, produce no nodes.
            if (string.IsNullOrEmpty(elementWithId?.Id))
            {
                yield break;
            }
            var runs = document.FindRunsWithText(elementWithId);
            using (var enumerator = runs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var containingRun = enumerator.Current;
                    Node newElement;
                    // Enumeration stops at the first run that cannot be rebuilt or whose result is
                    // detached, so any later runs are left unchanged.
                    if (!RebuildAsText(containingRun, document, elementWithId, out newElement) || newElement?.ParentNode == null)
                    {
                        yield break;
                    }
                    yield return newElement;
                }
            }
        }
        private bool RebuildAsText(Run textRun, Document document, BaseReportElementWithId elementInfo, out Node newElement)
        {
            //If there is no text then remove the node and
            //stop adding anything more for this element
            newElement = textRun;
            var textInfo = elementInfo as ReportText;
            if (textInfo != null)
            {
                // A text element with no entries deletes this run and ends processing for the
                // element.
                if (textInfo.Text == null || !textInfo.Text.Any())
                {
                    textRun.Remove();
                    return false;
                }
                // Only the first entry is used; Text {"a","b"} sets the run to "a", and a null
                // first entry becomes an empty string.
                textRun.Text = textInfo.Text.FirstOrDefault() ?? "";
                if (string.IsNullOrEmpty(textRun.Text))
                {
                    Logger.Write.Debug(string.Format("Run Text is empty for {0}. Text.Length={1}", textInfo.Id, textInfo.Text?.Length));
                }
                return true;
            }
            var builder = new DocumentBuilder(document);
            var parent = textRun.ParentParagraph;
            // In case the text in the placeholder is not the only text in the Paragraph
            // Put the text after the placeholder at the next paragraph
            if (parent.LastChild != textRun)
            {
                // The split paragraph has no page break before it, so the moved tail stays on the
                // same flow.
                var clone = new Paragraph(document) { ParagraphFormat = { PageBreakBefore = false } };
                parent.ParentNode.InsertAfter(clone, parent);
                // Insert any tail elements into paragraph after the run we are splitting
                var curNode = parent.LastChild;
                // Moving the current last child to the clone's front each time keeps the tail in
                // its original order.
                while (curNode != textRun)
                {
                    var moveNode = clone.InsertBefore(curNode, clone.FirstChild);
                    curNode = parent.LastChild;
                }
            }
            // The generated content goes into the placeholder's paragraph, which now holds only
            // what preceded the run.
            var lastRun = parent.RemoveChild(textRun);
            builder.MoveTo(parent);
            //now to get the parent to put the new stuff into
            ClearFormattingAndDefineFontSettingsOverrideBasedOnTextRun(builder, textRun);
            newElement = GenerateElement(builder, elementInfo);
            //Remove the paragraph if it was left empty
            if (parent.Count == 0)
            {
                var toRemove = parent.ParentNode.RemoveChild(parent);
            }
            return true;
        }
        private void ClearFormattingAndDefineFontSettingsOverrideBasedOnTextRun(DocumentBuilder builder, Run textRun)
        {
            builder.Font.ClearFormatting();
            // This writes the run's font name into the shared ReportProperties, so later calls
            // that read the override see this value.
            ReportProperties.FontNameOverride = textRun.Font.Name;
            builder.Font.Name = textRun.Font.Name;
            builder.Font.Size = textRun.Font.Size;
        }
    }
}
