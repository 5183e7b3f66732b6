/*
 * Code-behind for a modal dialog whose button sets DialogResult to true, which closes the window
 * and ends the ShowDialog call that opened it.
 */
using System.Windows;

namespace NormeRex.Desktop.Security.ConfigurationSummary
{
    /// <summary>
    /// Interaction logic for ConfigurationSummaryWindow.xaml
    /// </summary>
    public partial class ConfigurationSummaryWindow
    {
        public ConfigurationSummaryWindow()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
