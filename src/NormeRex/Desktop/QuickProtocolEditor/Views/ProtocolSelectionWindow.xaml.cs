using System.Windows;
using Microsoft.Win32;
using NormeRex.Desktop.QuickProtocolEditor.Helpers;
using NormeRex.Desktop.QuickProtocolEditor.ViewModels;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.QuickProtocolEditor.Views
{
    /// <summary>
    /// Asks for the protocol to edit when none came on the command line; closes with true once the protocol is
    /// loaded into the data hub.
    /// </summary>
    public partial class ProtocolSelectionWindow : Window
    {
        private readonly IDependencyContainer _container;

        public ProtocolSelectionWindow(IDependencyContainer container)
        {
            _container = container;
            InitializeComponent();
        }

        private ProtocolSelectionViewModel ViewModel => DataContext as ProtocolSelectionViewModel;

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "NormeRex Protocol Files|*.assay-protocol",
                CheckFileExists = true,
                Multiselect = false
            };
            if (dialog.ShowDialog(this) == true && ViewModel != null)
            {
                ViewModel.ProtocolFilePath = dialog.FileName;
            }
        }

        private void OnLaunchClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null || !ViewModel.CanLaunch) return;
            // A protocol that cannot be loaded keeps the window open with the reason shown.
            if (QuiPeDataHubHelper.TryInitializeDataHub(_container, ViewModel.ProtocolFilePath, out string message))
            {
                DialogResult = true;
            }
            else
            {
                ViewModel.ErrorMessage = message;
            }
        }
    }
}
