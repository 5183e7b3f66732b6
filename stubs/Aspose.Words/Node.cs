// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Text;

namespace Aspose.Words
{
    /// <summary>A node of the document tree.</summary>
    public abstract class Node
    {
        private DocumentBase document;

        protected Node(DocumentBase doc)
        {
            this.document = doc;
        }

        /// <summary>The document the node belongs to (it may not be inserted in it yet).</summary>
        public virtual DocumentBase Document
        {
            get { return this.document; }
        }

        public abstract NodeType NodeType { get; }

        public CompositeNode ParentNode { get; internal set; }

        public virtual bool IsComposite
        {
            get { return false; }
        }

        public Node NextSibling
        {
            get
            {
                if (this.ParentNode == null)
                    return null;
                var index = this.ParentNode.Children.IndexOf(this);
                return index + 1 < this.ParentNode.Children.Count ? this.ParentNode.Children[index + 1] : null;
            }
        }

        public Node PreviousSibling
        {
            get
            {
                if (this.ParentNode == null)
                    return null;
                var index = this.ParentNode.Children.IndexOf(this);
                return index > 0 ? this.ParentNode.Children[index - 1] : null;
            }
        }

        /// <summary>Removes the node from its parent; a node without a parent is left as it is.</summary>
        public void Remove()
        {
            if (this.ParentNode != null)
                this.ParentNode.RemoveChild(this);
        }

        /// <summary>A copy of the node, with copies of its children when asked; the copy has no parent.</summary>
        public Node Clone(bool isCloneChildren)
        {
            var copy = (Node)this.MemberwiseClone();
            copy.ParentNode = null;
            copy.CopyStateFrom(this, isCloneChildren);
            return copy;
        }

        /// <summary>Lets a node copy its formatting objects (and children) after MemberwiseClone.</summary>
        internal virtual void CopyStateFrom(Node source, bool isCloneChildren)
        {
        }

        /// <summary>The text of the node and of all nodes below it, with Word's control characters.</summary>
        public virtual string GetText()
        {
            return string.Empty;
        }

        /// <summary>The nearest ancestor of the given type, or null.</summary>
        public CompositeNode GetAncestor(NodeType ancestorType)
        {
            for (var node = this.ParentNode; node != null; node = node.ParentNode)
            {
                if (node.NodeType == ancestorType)
                    return node;
            }

            return null;
        }

        internal void SetDocument(DocumentBase doc)
        {
            this.document = doc;
            if (this is CompositeNode composite)
            {
                foreach (var child in composite.Children)
                    child.SetDocument(doc);
            }
        }

        internal static string JoinText(CompositeNode node)
        {
            var builder = new StringBuilder();
            foreach (var child in node.Children)
                builder.Append(child.GetText());
            return builder.ToString();
        }

        internal Paragraph ParagraphOf()
        {
            return this as Paragraph ?? this.GetAncestor(NodeType.Paragraph) as Paragraph;
        }

        internal static void Require(bool condition, string message)
        {
            if (!condition)
                throw new ArgumentException(message);
        }
    }
}
