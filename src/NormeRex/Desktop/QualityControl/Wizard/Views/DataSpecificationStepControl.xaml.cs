/*
 * Code-behind for the data specification step; it forwards the file list's events to the view
 * model held in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.QualityControl.Wizard.ViewModels;

namespace NormeRex.Desktop.QualityControl.Wizard.Views
{
    public partial class DataSpecificationStepControl
    {
        public DataSpecificationStepControl()
        {
            InitializeComponent();
        }

        private DataSpecificationStepViewModel ViewModel => DataContext as DataSpecificationStepViewModel;

        private void OnRemoveFileButtonClick(object sender, RoutedEventArgs e)
        {
            ViewModel.RemoveFileFromList();
        }

        private void DataSpecificationStepControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (fileListBox != null)
            {
                // On load, the list's current selection is pushed into the view model so that its
                // state matches what is shown; this is skipped when there is no matching
                // DataContext.
                ViewModel?.SelectionChangedCommand.Execute(fileListBox.SelectedItems);
            }
        }
    }
}
