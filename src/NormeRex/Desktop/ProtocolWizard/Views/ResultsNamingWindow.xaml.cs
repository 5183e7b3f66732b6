/*
 * Dialog for confirming results naming on a ProtocolNameStep supplied as its DataContext. OK
 * validates the destination and, only if that succeeds, passes it to the view model and closes.
 * Cancel closes without touching the view model.
 */
namespace NormeRex.Desktop.ProtocolWizard.Views
{
    using System.Windows;

    using ImportWizard;

    using NormeRex.Desktop.Controls;

    /// <summary>
    ///     Interaction logic for ResultsNamingWindow.xaml
    /// </summary>
    public partial class ResultsNamingWindow : MonitoredWindow
    {
        public ResultsNamingWindow() => this.InitializeComponent();

        /// <summary>
        /// The cast throws InvalidCastException if the DataContext is anything other than a
        /// ProtocolNameStep.
        /// </summary>
        private ProtocolNameStep ViewModel => (ProtocolNameStep)this.DataContext;

        //========================================================================================
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes without calling SetResultsNaming, so the view model keeps whatever naming it
            // had before.
            this.Close();
        }

        //========================================================================================
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            var validatedDestination = this.ViewModel.Destination.ValidateOnSubmit();
            // A null result means validation failed, so the window stays open and the user can
            // correct the destination.
            if (validatedDestination == null)
            {
                return;
            }
            this.ViewModel.SetResultsNaming(validatedDestination);
            this.Close();
        }
    }
}
