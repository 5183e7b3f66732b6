// Stand-in for AvalonEdit's TextArea and Caret (ICSharpCode.AvalonEdit, not served): the editing area of a TextEditor,
// with only the members our code uses; it renders nothing of its own.
namespace ICSharpCode.AvalonEdit.Editing
{
    using System.Windows.Controls;
    using ICSharpCode.AvalonEdit.Document;
    using ICSharpCode.AvalonEdit.Rendering;

    public class TextArea : Control
    {
        public TextView TextView { get; } = new TextView();

        public Caret Caret { get; } = new Caret();
    }

    public sealed class Caret
    {
        public TextLocation Location { get; set; }
    }
}
