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
    }
}
