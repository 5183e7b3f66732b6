/*
 * Modal WPF window that lets the user edit a file name. The caller sets FileName before showing
 * it, and the Loaded handler puts that name into the text box. Copy writes the edited text back
 * and closes with DialogResult true. Cancel closes with false.
 */
namespace NormeRex.Desktop.Security.ContextMenu
{
    using System.Windows;

    public partial class DuplicateDialog : Window
    {
        private string _fileName;

        public DuplicateDialog()
        {
            InitializeComponent();
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        private void DuplicateDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            fileNameTextBox.Text = FileName;
            // Selecting the whole name lets the user's first keystroke replace it.
            fileNameTextBox.SelectAll();
            fileNameTextBox.Focus();
        }

        private void CopyButton_OnClick(object sender, RoutedEventArgs e)
        {
            // FileName changes only on Copy, so after Cancel it still holds the value the caller
            // set.
            FileName = fileNameTextBox.Text;
            DialogResult = true;
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
