/*
 * Lets the user pick the polling folder with the Windows Forms folder dialog. The chosen path is
 * written back into the view model held in DataContext.
 */
namespace NormeRex.Desktop.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    public partial class FolderPollIntegrationControl : System.Windows.Controls.UserControl
    {
        public FolderPollIntegrationControl()
        {
            InitializeComponent();
        }

        private FolderPollIntegrationViewModel ViewModel
        {
            // DataContext must hold a FolderPollIntegrationViewModel, or the cast throws when the
            // browse button is clicked.
            get { return (FolderPollIntegrationViewModel)DataContext; }
        }

        private void BrowseFolder_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            dialog.SelectedPath = ViewModel.PollingFolder;
            // The dialog opens at the current folder, and cancelling leaves it unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                ViewModel.PollingFolder = dialog.SelectedPath;
            }


        }
    }
}
