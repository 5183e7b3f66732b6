// Stand-in for AvalonEdit's TextDocument (ICSharpCode.AvalonEdit, not served): the text an editor shows.
namespace ICSharpCode.AvalonEdit.Document
{
    using System;

    public class TextDocument
    {
        private string text = string.Empty;

        /// <summary>Raised after <see cref="Text"/> has changed.</summary>
        public event EventHandler TextChanged;

        public string Text
        {
            get => this.text;
            set
            {
                var newText = value ?? string.Empty;
                if (newText == this.text)
                {
                    return;
                }

                this.text = newText;
                this.TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The undo history of the document (the stand-in keeps none).</summary>
        public UndoStack UndoStack { get; } = new UndoStack();

        /// <summary>The offset of a 1-based line and column; a location past a line's end or the text's end is clamped to it.</summary>
        public int GetOffset(TextLocation location)
        {
            var offset = 0;
            for (var line = 1; line < location.Line && offset < this.text.Length; line++)
            {
                var lineEnd = this.text.IndexOf('\n', offset);
                if (lineEnd < 0)
                {
                    return this.text.Length;
                }

                offset = lineEnd + 1;
            }

            var end = this.text.IndexOf('\n', offset);
            if (end < 0)
            {
                end = this.text.Length;
            }
            else if (end > offset && this.text[end - 1] == '\r')
            {
                end--;
            }

            return Math.Min(offset + Math.Max(location.Column - 1, 0), end);
        }
    }
}
