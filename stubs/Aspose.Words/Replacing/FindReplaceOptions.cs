// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words.Replacing
{
    /// <summary>How Range.Replace matches.</summary>
    public class FindReplaceOptions
    {
        public bool FindWholeWordsOnly { get; set; }

        public bool MatchCase { get; set; }
    }
}
