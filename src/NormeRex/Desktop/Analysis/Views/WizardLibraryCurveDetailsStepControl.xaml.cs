/*
 * Code-behind for the library curve details wizard step, whose hyperlink opens Windows Explorer
 * with the original results file selected, reading the path from the bound
 * LibraryCurveDetailsStepViewModel.
 */
using System.Diagnostics;
using System.Windows;
using NormeRex.Desktop.Analysis.ViewModels;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for WizardLibraryCurveDetailsStepControl.xaml
    /// </summary>
    public partial class WizardLibraryCurveDetailsStepControl
    {
        public WizardLibraryCurveDetailsStepControl()
        {
            InitializeComponent();
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            var viewModel = (LibraryCurveDetailsStepViewModel)DataContext;

            // Null or empty paths are skipped, so Explorer is never launched without a target.
            if(!string.IsNullOrEmpty(viewModel.OriginalResultsFullPath))
                Process.Start("explorer.exe", "/select, \"" + viewModel.OriginalResultsFullPath + "\"");
        }
    }
}
