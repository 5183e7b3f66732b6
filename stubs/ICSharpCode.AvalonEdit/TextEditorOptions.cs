// Stand-in for AvalonEdit's TextEditorOptions (ICSharpCode.AvalonEdit, not served): the display options our code sets.
namespace ICSharpCode.AvalonEdit
{
    public class TextEditorOptions
    {
        public bool ShowSpaces { get; set; }

        public bool ShowTabs { get; set; }

        public bool ShowEndOfLine { get; set; }
    }
}
