// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Linq;

namespace Aspose.Words
{
    /// <summary>An inline node that holds paragraphs of its own (a comment).</summary>
    public abstract class InlineStory : CompositeNode
    {
        protected InlineStory(DocumentBase doc) : base(doc)
        {
        }

        public ChildNodeCollection<Paragraph> Paragraphs
        {
            get { return new ChildNodeCollection<Paragraph>(this); }
        }

        public Paragraph LastParagraph
        {
            get { return this.Children.OfType<Paragraph>().LastOrDefault(); }
        }
    }

    /// <summary>A comment, anchored where it stands in its paragraph.</summary>
    public class Comment : InlineStory
    {
        public Comment(DocumentBase doc, string author, string initial, DateTime dateTime) : base(doc)
        {
            this.Author = author ?? string.Empty;
            this.Initial = initial ?? string.Empty;
            this.DateTime = dateTime;
        }

        public override NodeType NodeType
        {
            get { return NodeType.Comment; }
        }

        public string Author { get; set; }

        internal string Initial { get; set; }

        internal DateTime DateTime { get; set; }

        /// <summary>Word marks a comment in the text with the annotation character.</summary>
        public override string GetText()
        {
            return "\u0005" + JoinText(this);
        }
    }

    /// <summary>Where a range that may be edited in a protected document starts.</summary>
    public class EditableRangeStart : Node
    {
        internal EditableRangeStart(DocumentBase doc, int id) : base(doc)
        {
            this.Id = id;
        }

        public override NodeType NodeType
        {
            get { return NodeType.EditableRangeStart; }
        }

        internal int Id { get; private set; }

        internal bool IsClosed { get; set; }
    }

    /// <summary>Where a range that may be edited in a protected document ends.</summary>
    public class EditableRangeEnd : Node
    {
        internal EditableRangeEnd(DocumentBase doc, int id) : base(doc)
        {
            this.Id = id;
        }

        public override NodeType NodeType
        {
            get { return NodeType.EditableRangeEnd; }
        }

        internal int Id { get; private set; }
    }
}
