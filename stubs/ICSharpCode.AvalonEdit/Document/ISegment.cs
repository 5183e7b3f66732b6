// Stand-in for AvalonEdit's ISegment and TextSegment (ICSharpCode.AvalonEdit, not served): a range of a document's text.
namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }

        int Length { get; }

        int EndOffset { get; }
    }

    public class TextSegment : ISegment
    {
        public int StartOffset { get; set; }

        public int Length { get; set; }

        public int EndOffset => this.StartOffset + this.Length;

        int ISegment.Offset => this.StartOffset;
    }
}
