// Stand-in for AvalonEdit's TextLocation (ICSharpCode.AvalonEdit, not served): a 1-based line and column in a document.
namespace ICSharpCode.AvalonEdit.Document
{
    public struct TextLocation
    {
        public TextLocation(int line, int column)
        {
            this.Line = line;
            this.Column = column;
        }

        public int Line { get; }

        public int Column { get; }
    }
}
