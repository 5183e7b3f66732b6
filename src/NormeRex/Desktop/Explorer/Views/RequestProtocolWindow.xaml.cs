/*
 * Modal dialog that has its view model create a protocol request file and tells the user where
 * that file is. Cancel ends the dialog with a false result, and create ends it with true after an
 * information message.
 */
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Explorer.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Explorer.Views
{
    public partial class RequestProtocolWindow : MonitoredWindow
    {
        private readonly RequestProtocolWindowViewModel viewModel;

        public RequestProtocolWindow(RequestProtocolWindowViewModel viewModel)
        {
            // DataContext is assigned before InitializeComponent, so XAML bindings resolve against
            // the view model while the tree is built.
            this.viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            this.DataContext = viewModel;
            this.InitializeComponent();
        }

        private RequestProtocolWindowViewModel ViewModel => this.viewModel;

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnCreateRequestButtonClick(object sender, RoutedEventArgs e)
        {
            // The returned string is shown to the user as the request file's location.
            string requestFile = this.ViewModel.CreateRequest();

            string text = "You've successfully created the request. Please send the request file at " + requestFile + " to email support@labvendor.example";
            this.MessageBoxManager.Show(text, "Request Created", MessageBoxButton.OK, MessageBoxImage.Information);
            // Setting DialogResult closes the window and makes the caller's ShowDialog return this
            // value.
            this.DialogResult = true;
        }
    }
}
