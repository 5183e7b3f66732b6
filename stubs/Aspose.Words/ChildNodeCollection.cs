// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Aspose.Words
{
    /// <summary>A live view of the immediate children of one type of a node.</summary>
    public class ChildNodeCollection<T> : IEnumerable<T> where T : Node
    {
        private readonly CompositeNode parent;

        internal ChildNodeCollection(CompositeNode parent)
        {
            this.parent = parent;
        }

        public int Count
        {
            get { return this.parent.Children.OfType<T>().Count(); }
        }

        public T this[int index]
        {
            get { return this.parent.Children.OfType<T>().ElementAt(index); }
        }

        public void Add(T node)
        {
            this.parent.AppendChild(node);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.parent.Children.OfType<T>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
