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
        /// <summary>The document the editor shows; a binding may give it the view model's.</summary>
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            nameof(Document), typeof(TextDocument), typeof(TextEditor), new PropertyMetadata(null, OnDocumentPropertyChanged));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(TextEditor), new PropertyMetadata(false));

        public TextEditor()
        {
            this.Document = new TextDocument();
        }

        /// <summary>Raised when the text of the document changes.</summary>
        public event EventHandler TextChanged;

        /// <summary>Raised when <see cref="Document"/> is replaced.</summary>
        public event EventHandler DocumentChanged;

        public TextDocument Document
        {
            get => (TextDocument)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        /// <summary>The editing area (caret and text view) of the editor.</summary>
        public ICSharpCode.AvalonEdit.Editing.TextArea TextArea { get; } = new ICSharpCode.AvalonEdit.Editing.TextArea();

        public TextEditorOptions Options { get; set; } = new TextEditorOptions();

        public string Text
        {
            get => this.Document?.Text ?? string.Empty;
            set
            {
                if (this.Document == null)
                {
                    this.Document = new TextDocument();
                }

                this.Document.Text = value;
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

        /// <summary>Scrolls the given line and column into view (the stand-in has no view to scroll).</summary>
        public void ScrollTo(int line, int column)
        {
        }

        private static void OnDocumentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditor)d;
            if (e.OldValue is TextDocument oldDocument)
            {
                oldDocument.TextChanged -= editor.OnDocumentTextChanged;
            }

            if (e.NewValue is TextDocument newDocument)
            {
                newDocument.TextChanged += editor.OnDocumentTextChanged;
            }

            editor.TextChanged?.Invoke(editor, EventArgs.Empty);
            editor.DocumentChanged?.Invoke(editor, EventArgs.Empty);
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            this.TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
