// Stand-in for AvalonEdit's TextViewPosition (ICSharpCode.AvalonEdit, not served): a position in the text view.
namespace ICSharpCode.AvalonEdit
{
    using ICSharpCode.AvalonEdit.Document;

    public struct TextViewPosition
    {
        public TextViewPosition(TextLocation location)
        {
            this.Location = location;
        }

        public TextLocation Location { get; set; }
    }
}
