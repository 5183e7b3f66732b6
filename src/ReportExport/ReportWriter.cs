/*
 * Marks a Word document read-only, leaving editable ranges between chosen nodes, and prepares
 * report content for writing into it. ApplyProtection opens a range at the document start and
 * closes it at each given section. It then reopens a range just after that section, so each listed
 * section stays locked and the text between sections stays editable. ReplaceTemplateIds rewrites
 * "{Id}" placeholders in the document and on the elements together, so the two keep matching. The
 * other helpers unescape text, map alignments and turn line breaks into Word's "\r".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Words;
using Aspose.Words.Fields;
using Aspose.Words.Lists;
using Aspose.Words.Replacing;
using NormeRex.Data.Xml;

namespace ReportExport
{
  internal class ReportWriter
  {

    /// <summary>
    /// Word's paragraph-break character, the same "\r" that NormalizeLineBreaks produces.
    /// </summary>
    private const string DEFAULT_MSWORD_NEWLINE = "\r";


    public static void ApplyProtection(Document doc, ProtectionOptions protect, IEnumerable<Node> editableSections, bool overrideEditable)
    {
      if (protect == null || !protect.ProtectSpecified)
      {
        return;
      }

      // A protection request without a password is rejected before the document is changed.
      if (string.IsNullOrEmpty(protect.ProtectionPassword))
      {
        throw new ArgumentException("Protect used without ProtectionPassword");
      }
      doc.Protect(ProtectionType.ReadOnly, protect.ProtectionPassword);

      // The editable ranges are added only for AllowEditing with overrideEditable set; otherwise
      // the whole document stays read-only.
      if (protect.Protect != ReportProtectWord.AllowEditing || !overrideEditable)
      {
        return;
      }

      DocumentBuilder editSectionBuilder = new DocumentBuilder(doc);
      editSectionBuilder.MoveToDocumentStart();
      EditableRangeStart editableRangeStart = editSectionBuilder.StartEditableRange();
      // Each range opened earlier is closed at the next section visited, so the ranges follow the
      // order in which editableSections is enumerated.
      foreach (Node section in editableSections)
      {
        if (section == null)
        {
          continue;
        }
        Node editNode;
        if (section.NodeType == NodeType.Table || section.NodeType == NodeType.Paragraph)
        {
          var compositeNode = (CompositeNode)section;
          Node searchNode = null;
          // A table or paragraph with children ends the range at its first leaf, or at the next
          // node when FindFirstLeaf gives null; a childless one ends it at the section itself.
          if (compositeNode.HasChildNodes)
          {
            searchNode = NodeNavigationExtensions.FindFirstLeaf(compositeNode) ?? NodeNavigationExtensions.FindNextNode(section, doc);
          }
          editNode = compositeNode.HasChildNodes ? searchNode : section;
        }
        else
        {
          editNode = section;
        }
        editSectionBuilder.MoveTo(editNode);
        EditableRangeEnd editableRangeEnd = editSectionBuilder.EndEditableRange(editableRangeStart);
        if (section.NodeType == NodeType.Table || section.NodeType == NodeType.Paragraph)
        {
          // An empty paragraph with an empty run is inserted after a table or paragraph section,
          // giving the builder a node past the section where the next range can start.
          Paragraph lastParagraph = new Paragraph(doc);
          Run newRun = new Run(doc, string.Empty);
          lastParagraph.Runs.Add(newRun);
          section.ParentNode.InsertAfter(lastParagraph, section);
          editNode = newRun;
        }
        else
        {
          editNode = NodeNavigationExtensions.FindNextNode(section, doc);
        }
        // With no node after the section, no range is reopened, and the closing step at the
        // document end is skipped.
        if (editNode == null)
        {
          editableRangeStart = null;
          break;
        }
        editSectionBuilder.MoveTo(editNode);
        editableRangeStart = editSectionBuilder.StartEditableRange();
      }
      if (editableRangeStart != null)
      {
        editSectionBuilder.MoveToDocumentEnd();
        editSectionBuilder.EndEditableRange();
      }
    }


    public static void ReplaceTemplateIds(Document doc, IReadOnlyList<BaseReportElement> dataBody)
    {
      var findReplaceOptions = new FindReplaceOptions
      {
        FindWholeWordsOnly = false,
        MatchCase = true
      };

      // Example: Id "My Table" turns "{My Table}" into "templateMyTabletemplate". Matching is
      // case-sensitive and also hits text inside longer words. Id is updated even when nothing was
      // replaced.
      foreach (var x in dataBody.OfType<BaseReportElementWithId>())
      {
        if (string.IsNullOrEmpty(x.Id))
        {
          continue;
        }
        string originalTemplate = $"{{{x.Id}}}";
        string newTemplate = $"template{x.Id.Replace(" ", "")}template";
        int replaceCount = doc.Range.Replace(originalTemplate, newTemplate, findReplaceOptions);
        x.Id = newTemplate;
      }
    }

    public static void WriteText(DocumentBuilder docBuilder, string text)
    {
      // WriteText and SetRunText unescape text the same way, so builder writes and direct run
      // edits give the same result.
      docBuilder.Write(ReportHelpers.UnescapeText(text));
    }


    public static void SetRunText(Run run, string text)
    {
      run.Text = ReportHelpers.UnescapeText(text);
    }


    public static ParagraphAlignment ToParagraphAlignment(ReportTextAlignment textAlignment)
    {
      switch (textAlignment)
      {
        case ReportTextAlignment.Left:
          return ParagraphAlignment.Left;
        case ReportTextAlignment.Center:
          return ParagraphAlignment.Center;
        case ReportTextAlignment.Right:
          return ParagraphAlignment.Right;
        default:
          // Only Left, Center and Right are mapped; any other value throws.
          throw new ArgumentOutOfRangeException();
      }
    }

    public static void NormalizeLineBreaks(ReportText reportText)
    {
      var textItems = reportText.Text;
      if (textItems == null || !reportText.Text.Any())
      {
        return;
      }

      // Only the first text item is converted. "\r\n" is replaced first so it becomes one "\r",
      // not two: "a\r\nb\nc" becomes "a\rb\rc".
      reportText.Text[0] = reportText.Text[0]?.Replace("\r\n", "\r").Replace("\n", "\r");
    }
  }
}
