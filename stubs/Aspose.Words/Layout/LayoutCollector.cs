// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using Aspose.Words.Internal;

namespace Aspose.Words.Layout
{
    /// <summary>Tells on which page a node lands when the document is laid out for printing.</summary>
    public class LayoutCollector
    {
        private readonly Document document;
        private PageLayout layout;

        public LayoutCollector(Document doc)
        {
            this.document = doc ?? throw new ArgumentNullException(nameof(doc));
        }

        /// <summary>The 1-based page on which the node starts, or 0 when it is not laid out (e.g. in a header).</summary>
        public int GetStartPageIndex(Node node)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            if (this.layout == null)
                this.layout = PageLayout.Run(this.document);
            return this.layout.StartPageOf(node);
        }
    }
}
