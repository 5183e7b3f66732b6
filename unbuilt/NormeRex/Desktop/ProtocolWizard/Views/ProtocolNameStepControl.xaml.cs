/*
 * Code-behind for the protocol name step view. Its button handler passes the enclosing window to
 * the ProtocolNameStep held in the DataContext so the step can show results naming.
 */
namespace NormeRex.Desktop.ProtocolWizard.Views
{
    using System.Windows;
    using System.Windows.Controls;

    using ImportWizard;

    /// <summary>
    ///     Interaction logic for ProtocolNameStepControl.xaml
    /// </summary>
    public partial class ProtocolNameStepControl : UserControl
    {
        public ProtocolNameStepControl() => this.InitializeComponent();

        private ProtocolNameStep ViewModel => (ProtocolNameStep)this.DataContext;

        //========================================================================================
        private void OnResultsNamingButtonClick(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null if the control is not hosted in a window.
            this.ViewModel.ShowResultsNaming(Window.GetWindow(this));
        }
    }
}
