// Stand-in for AvalonEdit's DocumentLine (ICSharpCode.AvalonEdit, not served): a line of a document, by offsets.
namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class DocumentLine : ISegment
    {
        public int Offset { get; set; }

        public int Length { get; set; }

        public int EndOffset => this.Offset + this.Length;
    }
}
