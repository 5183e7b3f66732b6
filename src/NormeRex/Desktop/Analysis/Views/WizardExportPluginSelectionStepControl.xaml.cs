/*
 * Code-behind for a WPF step control that copies a typed path into the view model's custom export
 * plugin path whenever the text names an existing file.
 */
using ImportWizard;
using System.IO;
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for WizardExportPluginSelectionStepControl.xaml
    /// </summary>
    public partial class WizardExportPluginSelectionStepControl : UserControl
    {
        public WizardExportPluginSelectionStepControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The as-cast yields null rather than throwing when DataContext is of another type.
        /// </summary>
        private ExportPluginViewModel ViewModel => DataContext as ExportPluginViewModel;
        
        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBoxBase = sender as TextBox;
            if (textBoxBase == null)
            {
                return;
            }

            var s = textBoxBase.Text;
            // Partial or invalid text, for example while the user is typing, is ignored, so
            // ExportPluginCustomPath keeps its last existing-file value.
            if (File.Exists(s))
            {
                this.ViewModel.ExportPluginCustomPath = s;
            }
        }
    }
}
