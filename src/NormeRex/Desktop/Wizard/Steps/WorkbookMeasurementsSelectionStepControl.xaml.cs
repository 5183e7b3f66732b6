/*
 * Code-behind for the workbook measurements selection step; it resizes the arrangement grid row to
 * fit the workbook's references whenever the arrangement selection changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    ///     Interaction logic for WorkbookMeasurementsSelectionStepControl.xaml
    /// </summary>
    public partial class WorkbookMeasurementsSelectionStepControl : UserControl
    {
        public WorkbookMeasurementsSelectionStepControl()
        {
            this.InitializeComponent();
        }

        private MeasurementsCellsStepViewModelBase ViewModel
        {
            get { return DataContext as MeasurementsCellsStepViewModelBase; }
        }

        private void OnArrangementSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without a measurements view model in the data context there is no workbook to size
            // from, so the row keeps its current height.
            if (ViewModel == null)
            {
                return;
            }

            // N.B. rowCount = rowCount * rowHeight + 90px
            var rowCount = ViewModel.Workbook.GetReferencesCount() * 17 + 90;
            // Example: 4 references give 4 * 17 + 90 = 158 pixels.
            this.ArrangementRow.Height = new GridLength(rowCount);
        }
    }
}
