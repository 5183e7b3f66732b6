/*
 * Code-behind for a WPF step control that lets the user pick a folder or a single file through
 * Windows Forms dialogs. Each browse handler seeds its dialog from the current path on the view
 * model and, when the dialog returns OK, writes the chosen path back to it.
 */
using System.Windows;
using System.Windows.Controls;
using ImportWizard;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for WizardAutoImportNonMeasurementsStepControl.xaml
    /// </summary>
    public partial class WizardAutoImportNonMeasurementsStepControl : UserControl
    {
        public WizardAutoImportNonMeasurementsStepControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A direct cast, so a DataContext of another type throws InvalidCastException.
        /// </summary>
        private FutureImportStep ViewModel => (FutureImportStep)DataContext;

        private void OnFolderBrowseButtonClick(object sender, RoutedEventArgs e)
        {
            // Opening at the stored folder path lets the user continue from the last choice;
            // cancelling leaves FutureFolderPath unchanged.
            var dlg = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = ViewModel.FutureFolderPath, ShowNewFolderButton = true };
            if (dlg.ShowDialog(GetDialogOwner()) == System.Windows.Forms.DialogResult.OK)
                ViewModel.FutureFolderPath = dlg.SelectedPath;
        }
        private System.Windows.Forms.IWin32Window GetDialogOwner()
        {
            return (System.Windows.Forms.IWin32Window)Window.GetWindow(this);
        }
        private void OnFileBrowseButtonClick(object sender, RoutedEventArgs e)
        {
            // Multiselect is off, so FileName holds exactly one path that is written back on OK.
            var dlg = new System.Windows.Forms.OpenFileDialog { FileName = ViewModel.FutureFilePath, CheckPathExists= true, Multiselect = false };
            if (dlg.ShowDialog(GetDialogOwner()) == System.Windows.Forms.DialogResult.OK)
                ViewModel.FutureFilePath = dlg.FileName;
        }
    }
}
