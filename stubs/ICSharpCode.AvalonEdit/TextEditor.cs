// Stand-in for AvalonEdit's TextEditor (ICSharpCode.AvalonEdit, not served): a plain WPF control holding its text
// in a TextDocument, with only the members our code and XAML use; it renders nothing of its own.
namespace ICSharpCode.AvalonEdit
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using ICSharpCode.AvalonEdit.Document;

    public class TextEditor : Control
    {
        private TextDocument document;

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(TextEditor), new PropertyMetadata(false));

        public TextEditor()
        {
            this.Document = new TextDocument();
        }

        /// <summary>Raised when the text of the document changes.</summary>
        public event EventHandler TextChanged;

        public TextDocument Document
        {
            get => this.document;
            set
            {
                if (this.document != null)
                {
                    this.document.TextChanged -= this.OnDocumentTextChanged;
                }

                this.document = value;
                if (this.document != null)
                {
                    this.document.TextChanged += this.OnDocumentTextChanged;
                }

                this.TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public TextEditorOptions Options { get; set; } = new TextEditorOptions();

        public string Text
        {
            get => this.document?.Text ?? string.Empty;
            set
            {
                if (this.document == null)
                {
                    this.Document = new TextDocument();
                }

                this.document.Text = value;
            }
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public void ScrollToHome()
        {
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            this.TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
