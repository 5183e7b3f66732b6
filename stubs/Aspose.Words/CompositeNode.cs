// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Aspose.Words
{
    /// <summary>A node that holds child nodes.</summary>
    public abstract class CompositeNode : Node, IEnumerable<Node>
    {
        protected CompositeNode(DocumentBase doc) : base(doc)
        {
            this.Children = new List<Node>();
        }

        internal List<Node> Children { get; private set; }

        public override bool IsComposite
        {
            get { return true; }
        }

        public Node FirstChild
        {
            get { return this.Children.Count == 0 ? null : this.Children[0]; }
        }

        public Node LastChild
        {
            get { return this.Children.Count == 0 ? null : this.Children[this.Children.Count - 1]; }
        }

        public bool HasChildNodes
        {
            get { return this.Children.Count > 0; }
        }

        /// <summary>The number of immediate children.</summary>
        public int Count
        {
            get { return this.Children.Count; }
        }

        public Node AppendChild(Node newChild)
        {
            return this.InsertAt(this.Children.Count, newChild);
        }

        /// <summary>Inserts newChild right after refChild (at the start when refChild is null).</summary>
        public Node InsertAfter(Node newChild, Node refChild)
        {
            return this.InsertAt(refChild == null ? 0 : this.IndexOfChild(refChild) + 1, newChild);
        }

        /// <summary>Inserts newChild right before refChild (at the end when refChild is null).</summary>
        public Node InsertBefore(Node newChild, Node refChild)
        {
            return this.InsertAt(refChild == null ? this.Children.Count : this.IndexOfChild(refChild), newChild);
        }

        public Node RemoveChild(Node oldChild)
        {
            if (oldChild == null)
                throw new ArgumentNullException(nameof(oldChild));
            if (oldChild.ParentNode != this)
                throw new ArgumentException("The node is not a child of this node.");
            this.Children.Remove(oldChild);
            oldChild.ParentNode = null;
            return oldChild;
        }

        /// <summary>
        /// The nodes of the given type below this node, in document order (all levels when isDeep).
        /// The collection is taken when called, so nodes may be removed while it is walked.
        /// </summary>
        public NodeCollection GetChildNodes(NodeType nodeType, bool isDeep)
        {
            var found = new List<Node>();
            this.Collect(nodeType, isDeep, found);
            return new NodeCollection(found);
        }

        /// <summary>The index-th node of the given type below this node (negative counts from the end), or null.</summary>
        public Node GetChild(NodeType nodeType, int index, bool isDeep)
        {
            var nodes = this.GetChildNodes(nodeType, isDeep);
            if (index < 0)
                index += nodes.Count;
            return index >= 0 && index < nodes.Count ? nodes[index] : null;
        }

        public override string GetText()
        {
            return JoinText(this);
        }

        public IEnumerator<Node> GetEnumerator()
        {
            return this.Children.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        internal override void CopyStateFrom(Node source, bool isCloneChildren)
        {
            var children = this.Children;
            this.Children = new List<Node>();
            if (isCloneChildren)
            {
                foreach (var child in children)
                {
                    var copy = child.Clone(true);
                    copy.ParentNode = this;
                    this.Children.Add(copy);
                }
            }
        }

        private void Collect(NodeType nodeType, bool isDeep, List<Node> found)
        {
            foreach (var child in this.Children)
            {
                if (child.NodeType == nodeType)
                    found.Add(child);
                if (isDeep && child is CompositeNode composite)
                    composite.Collect(nodeType, true, found);
            }
        }

        private int IndexOfChild(Node refChild)
        {
            var index = this.Children.IndexOf(refChild);
            if (index < 0)
                throw new ArgumentException("The reference node is not a child of this node.");
            return index;
        }

        private Node InsertAt(int index, Node newChild)
        {
            if (newChild == null)
                throw new ArgumentNullException(nameof(newChild));
            if (newChild == this)
                throw new ArgumentException("A node cannot be inserted into itself.");
            if (newChild.ParentNode != null)
            {
                // Moving a node within the same parent shifts the index of the nodes after it.
                if (newChild.ParentNode == this && this.Children.IndexOf(newChild) < index)
                    index--;
                newChild.ParentNode.RemoveChild(newChild);
            }

            if (newChild.Document != this.Document && this.Document != null)
                newChild.SetDocument(this.Document);
            this.Children.Insert(index, newChild);
            newChild.ParentNode = this;
            return newChild;
        }
    }
}
