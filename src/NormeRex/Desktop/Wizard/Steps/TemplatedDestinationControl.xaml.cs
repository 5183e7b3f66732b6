/*
 * Code-behind for the templated destination step; clicking the folder hyperlink asks the view
 * model to open the default destination folder.
 */
using System.Windows;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    ///     Interaction logic for TemplatedDestinationControl.xaml
    /// </summary>
    public partial class TemplatedDestinationControl
    {
        public TemplatedDestinationControl()
        {
            InitializeComponent();
        }

        public TemplatedDestinationViewModel ViewModel
        {
            get { return DataContext as TemplatedDestinationViewModel; }
        }

        private void FolderHyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenDefaultDestinationFolder();
            // Marking the event handled stops the routed click from bubbling further up the
            // element tree.
            e.Handled = true;
        }
    }
}
