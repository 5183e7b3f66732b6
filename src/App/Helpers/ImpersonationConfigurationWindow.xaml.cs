/*
 * Code-behind for the dialog window. The OK and Cancel handlers set DialogResult, which closes the
 * modal window and becomes the return value of ShowDialog.
 */
using System.Windows;

namespace App.Helpers
{
    internal partial class ImpersonationConfigurationWindow : Window
    {
        public ImpersonationConfigurationWindow()
        {
            this.InitializeComponent();
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
