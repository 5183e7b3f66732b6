// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words.Lists
{
    /// <summary>The list definitions (numbering part) of a .docx that was read, kept so that saving keeps its lists.</summary>
    internal class NumberingDefinitions
    {
        internal NumberingDefinitions(string xml)
        {
            this.Xml = xml;
        }

        internal string Xml { get; private set; }
    }
}
