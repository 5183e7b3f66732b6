// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using Aspose.Words.Rendering;

namespace Aspose.Words.Math
{
    /// <summary>
    /// An equation. It keeps the MathML it was made from and its linear text form (e.g.
    /// "(a+b)/(2)"), which is what a .docx (as an OMML run) and a PDF show.
    /// </summary>
    public class OfficeMath : Node
    {
        internal OfficeMath(DocumentBase doc, string mathMl, string linearText) : base(doc)
        {
            this.MathMl = mathMl;
            this.LinearText = linearText ?? string.Empty;
        }

        public override NodeType NodeType
        {
            get { return NodeType.OfficeMath; }
        }

        internal string MathMl { get; private set; }

        internal string LinearText { get; private set; }

        public override string GetText()
        {
            return this.LinearText;
        }

        /// <summary>A renderer that draws the equation as a picture.</summary>
        public OfficeMathRenderer GetMathRenderer()
        {
            return new OfficeMathRenderer(this);
        }
    }
}
