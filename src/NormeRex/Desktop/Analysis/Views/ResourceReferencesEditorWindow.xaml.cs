using System.Windows;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Edits the protocol's and the common resource references (its data context: the resource reference editor's view
    /// model); OK closes it accepted.
    /// </summary>
    public partial class ResourceReferencesEditorWindow : Window
    {
        public ResourceReferencesEditorWindow()
        {
            InitializeComponent();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
