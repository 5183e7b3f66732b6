// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Aspose.Words.Fields
{
    /// <summary>
    /// A field in the text: a start, its code run, a separator, its result runs and an end. A
    /// .docx holds it as the same characters (fldChar begin/separate/end around instrText).
    /// </summary>
    public class Field
    {
        internal FieldStart Start { get; private set; }

        internal FieldSeparator Separator { get; private set; }

        internal FieldEnd End { get; private set; }

        internal Run CodeRun { get; private set; }

        /// <summary>The text the field shows.</summary>
        public string Result
        {
            get { return string.Concat(this.ResultRuns().Select(r => r.Text)); }
            set
            {
                var runs = this.ResultRuns();
                var keep = runs.FirstOrDefault();
                foreach (var run in runs.Skip(1))
                    run.Remove();
                if (keep == null)
                {
                    keep = new Run(this.Start.Document);
                    this.End.ParentNode.InsertBefore(keep, this.End);
                }

                keep.Text = value ?? string.Empty;
            }
        }

        internal string Code
        {
            get { return this.CodeRun.Text; }
            set { this.CodeRun.Text = value ?? string.Empty; }
        }

        /// <summary>Writes the field's code from its properties (a plain field keeps its code).</summary>
        public virtual void Update()
        {
        }

        internal static Field Create(DocumentBase doc, string code, string result, Font font)
        {
            var field = code.TrimStart().StartsWith("HYPERLINK") ? new FieldHyperlink() : new Field();
            field.Start = new FieldStart(doc) { Field = field };
            field.Separator = new FieldSeparator(doc);
            field.End = new FieldEnd(doc);
            field.CodeRun = new Run(doc, code);
            var resultRun = new Run(doc, result);
            if (font != null)
            {
                CopyFont(font, field.CodeRun.Font);
                CopyFont(font, resultRun.Font);
            }

            field.pendingResult = resultRun;
            return field;
        }

        /// <summary>Inserts the field's nodes into the paragraph before refNode (at the end when null).</summary>
        internal void AppendTo(Paragraph paragraph, Node refNode)
        {
            foreach (var node in new Node[] { this.Start, this.CodeRun, this.Separator, this.pendingResult, this.End })
                paragraph.InsertBefore(node, refNode);
            this.pendingResult = null;
        }

        private Run pendingResult;

        private List<Run> ResultRuns()
        {
            var runs = new List<Run>();
            for (var node = this.Separator.NextSibling; node != null && node != this.End; node = node.NextSibling)
            {
                if (node is Run run)
                    runs.Add(run);
            }

            return runs;
        }

        private static void CopyFont(Font from, Font to)
        {
            to.Name = from.Name;
            to.Size = from.Size;
            to.Bold = from.Bold;
            to.Italic = from.Italic;
            to.Color = from.Color;
            to.Underline = from.Underline;
            to.StrikeThrough = from.StrikeThrough;
            to.StyleIdentifier = from.StyleIdentifier;
            to.StyleId = from.StyleId;
        }

        internal static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }
    }

    /// <summary>A HYPERLINK field: its address and screen tip make its code.</summary>
    public class FieldHyperlink : Field
    {
        private string address;
        private string screenTip;

        public string Address
        {
            get { return this.address; }
            set
            {
                this.address = value;
                this.Update();
            }
        }

        public string ScreenTip
        {
            get { return this.screenTip; }
            set
            {
                this.screenTip = value;
                this.Update();
            }
        }

        internal bool IsBookmark { get; set; }

        public override void Update()
        {
            var code = new StringBuilder(" HYPERLINK ");
            if (this.IsBookmark)
                code.Append("\\l ");
            code.Append(Quote(this.address));
            if (!string.IsNullOrEmpty(this.screenTip))
                code.Append(" \\o ").Append(Quote(this.screenTip));
            code.Append(' ');
            this.Code = code.ToString();
        }
    }

    public enum FieldType
    {
        FieldHyperlink,
    }

    internal static class FieldCodes
    {
        internal static string ForType(FieldType type)
        {
            return " HYPERLINK ";
        }
    }

    /// <summary>Marks where a field starts.</summary>
    internal class FieldStart : Node
    {
        internal FieldStart(DocumentBase doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.FieldStart; }
        }

        internal Field Field { get; set; }

        public override string GetText()
        {
            return ControlChar.FieldStartChar.ToString();
        }
    }

    /// <summary>Separates a field's code from its result.</summary>
    internal class FieldSeparator : Node
    {
        internal FieldSeparator(DocumentBase doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.FieldSeparator; }
        }

        public override string GetText()
        {
            return ControlChar.FieldSeparatorChar.ToString();
        }
    }

    /// <summary>Marks where a field ends.</summary>
    internal class FieldEnd : Node
    {
        internal FieldEnd(DocumentBase doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.FieldEnd; }
        }

        public override string GetText()
        {
            return ControlChar.FieldEndChar.ToString();
        }
    }
}
