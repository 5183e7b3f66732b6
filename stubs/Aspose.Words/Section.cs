// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Linq;

namespace Aspose.Words
{
    /// <summary>A section: its page setup, its body and its headers and footers.</summary>
    public class Section : CompositeNode
    {
        public Section(DocumentBase doc) : base(doc)
        {
            this.PageSetup = new PageSetup();
        }

        public override NodeType NodeType
        {
            get { return NodeType.Section; }
        }

        public PageSetup PageSetup { get; private set; }

        public Body Body
        {
            get { return this.Children.OfType<Body>().FirstOrDefault(); }
        }

        internal HeaderFooter GetHeaderFooter(HeaderFooterType type)
        {
            return this.Children.OfType<HeaderFooter>().FirstOrDefault(h => h.HeaderFooterType == type);
        }

        internal override void CopyStateFrom(Node source, bool isCloneChildren)
        {
            base.CopyStateFrom(source, isCloneChildren);
            this.PageSetup = this.PageSetup.Clone();
        }
    }

    /// <summary>The main text of a section.</summary>
    public class Body : CompositeNode
    {
        public Body(DocumentBase doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Body; }
        }
    }

    /// <summary>A header or footer of a section.</summary>
    public class HeaderFooter : CompositeNode
    {
        public HeaderFooter(DocumentBase doc, HeaderFooterType headerFooterType) : base(doc)
        {
            this.HeaderFooterType = headerFooterType;
        }

        public override NodeType NodeType
        {
            get { return NodeType.HeaderFooter; }
        }

        public HeaderFooterType HeaderFooterType { get; private set; }

        internal bool IsHeader
        {
            get { return this.HeaderFooterType == HeaderFooterType.HeaderPrimary; }
        }
    }
}
