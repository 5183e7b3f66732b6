/*
 * Modal window that hosts a SampleTableColumnsEditor: HostEditor places the editor in ContentHost
 * and adopts its DataContext. The Save and Discard buttons set DialogResult, which closes the
 * dialog. ClearEditor detaches both so the editor can be hosted again.
 */
using System.Windows;
using NormeRex.Desktop.Controls;

namespace NormeRex.Desktop.Support
{
    internal partial class ColumnsEditorDialog : Window
    {
        public ColumnsEditorDialog()
        {
            this.InitializeComponent();
        }

        public void HostEditor(SampleTableColumnsEditor editor)
        {
            ContentHost.Content = editor;
            DataContext = editor.DataContext;
        }

        public void ClearEditor()
        {
            ContentHost.Content = null;
            DataContext = null;
        }

        private void OnSaveButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnDiscardButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
