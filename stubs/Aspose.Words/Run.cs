// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words
{
    /// <summary>A run of text with one formatting.</summary>
    public class Run : Node
    {
        private string text;

        public Run(DocumentBase doc) : this(doc, string.Empty)
        {
        }

        public Run(DocumentBase doc, string text) : base(doc)
        {
            this.text = text ?? string.Empty;
            this.Font = new Font();
        }

        public override NodeType NodeType
        {
            get { return NodeType.Run; }
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value ?? string.Empty; }
        }

        public Font Font { get; private set; }

        public Paragraph ParentParagraph
        {
            get { return this.ParentNode as Paragraph; }
        }

        public override string GetText()
        {
            return this.text;
        }

        internal override void CopyStateFrom(Node source, bool isCloneChildren)
        {
            this.Font = this.Font.Clone();
        }
    }
}
