/*
 * Code-behind for the finish step view, exposing its DataContext as a FinishStepViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.QualityControl.Wizard.ViewModels;

namespace NormeRex.Desktop.QualityControl.Wizard.Views
{
    public partial class FinishStepControl
    {
        public FinishStepControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not a FinishStepViewModel.
        /// </summary>
        private FinishStepViewModel ViewModel => DataContext as FinishStepViewModel;

        private void OnBrowseButtonClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
