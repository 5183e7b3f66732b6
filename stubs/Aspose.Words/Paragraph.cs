// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using Aspose.Words.Fields;

namespace Aspose.Words
{
    /// <summary>A paragraph: runs and other inline nodes.</summary>
    public class Paragraph : CompositeNode
    {
        public Paragraph(DocumentBase doc) : base(doc)
        {
            this.ParagraphFormat = new ParagraphFormat();
        }

        public override NodeType NodeType
        {
            get { return NodeType.Paragraph; }
        }

        public ParagraphFormat ParagraphFormat { get; private set; }

        public ChildNodeCollection<Run> Runs
        {
            get { return new ChildNodeCollection<Run>(this); }
        }

        /// <summary>
        /// Appends a field of the given type at the end of the paragraph: start, code, separator,
        /// an (empty) result run and end. The result run is the paragraph's last run.
        /// </summary>
        public Field AppendField(FieldType fieldType, bool updateField)
        {
            var field = Field.Create(this.Document, FieldCodes.ForType(fieldType), string.Empty, null);
            field.AppendTo(this, null);
            if (updateField)
                field.Update();
            return field;
        }

        /// <summary>The inline text followed by the paragraph mark.</summary>
        public override string GetText()
        {
            return JoinText(this) + ControlChar.ParagraphBreak;
        }

        internal override void CopyStateFrom(Node source, bool isCloneChildren)
        {
            base.CopyStateFrom(source, isCloneChildren);
            this.ParagraphFormat = this.ParagraphFormat.Clone();
        }
    }

    /// <summary>Formatting of a paragraph.</summary>
    public class ParagraphFormat
    {
        public ParagraphAlignment Alignment { get; set; }

        public bool PageBreakBefore { get; set; }

        /// <summary>The paragraph style of a document that was read (kept for saving).</summary>
        internal string StyleId { get; set; }

        /// <summary>List numbering of a document that was read (kept for saving): list id and level.</summary>
        internal int? NumberingId { get; set; }

        internal int NumberingLevel { get; set; }

        internal ParagraphFormat Clone()
        {
            return (ParagraphFormat)this.MemberwiseClone();
        }
    }
}
