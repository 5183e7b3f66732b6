/*
 * Code-behind for the export options dialog. The Export button runs the view model's validation
 * and either shows the returned message or starts the export, and Cancel closes the dialog with a
 * false result.
 */
using System.Windows;

namespace NormeRex.Security.Common.UI
{
    using NormeRex.Desktop.Controls;
    using NormeRex.Security.Common.UI.ViewModels;

    /// <summary>
    /// Interaction logic for ExportOptionsWindow.xaml.
    /// </summary>
    public partial class ExportOptionsWindow : MonitoredWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportOptionsWindow"/> class.
        /// </summary>
        public ExportOptionsWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        public ExportOptionsWindowViewModel ViewModel
        {
            get
            {
                // Casts DataContext directly, so any other DataContext type throws
                // InvalidCastException. A null DataContext returns null, and the handlers below
                // would then fail.
                return (ExportOptionsWindowViewModel)this.DataContext;
            }
        }

        private void OnUserActionPerformed(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the error line's space, so the layout does not
            // shift when the message appears or disappears.
            this.errorText.Visibility = Visibility.Hidden;
        }

        private void OnExportButtonClick(object sender, RoutedEventArgs e)
        {
            var validationError = this.ViewModel.ValidateExport();
            if (validationError != null)
            {
                this.errorText.Text = validationError;
                this.errorText.Visibility = Visibility.Visible;
                return;
            }

            // Runs only after ValidateExport returned null, which ensures a path in an existing
            // directory and a selected format.
            this.ViewModel.Export();
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
