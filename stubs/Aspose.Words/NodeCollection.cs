// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Collections;
using System.Collections.Generic;

namespace Aspose.Words
{
    /// <summary>Nodes found by GetChildNodes, in document order.</summary>
    public class NodeCollection : IEnumerable<Node>
    {
        private readonly List<Node> nodes;

        internal NodeCollection(List<Node> nodes)
        {
            this.nodes = nodes;
        }

        public int Count
        {
            get { return this.nodes.Count; }
        }

        public Node this[int index]
        {
            get { return this.nodes[index]; }
        }

        public IEnumerator<Node> GetEnumerator()
        {
            return this.nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
