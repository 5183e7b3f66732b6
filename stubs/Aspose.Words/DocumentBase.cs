// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words
{
    /// <summary>The base of a document: the root of the node tree.</summary>
    public abstract class DocumentBase : CompositeNode
    {
        protected DocumentBase() : base(null)
        {
        }

        public override DocumentBase Document
        {
            get { return this; }
        }
    }
}
