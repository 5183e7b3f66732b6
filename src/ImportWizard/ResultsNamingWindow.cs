/*
 * Modal dialog whose Cancel and OK buttons set DialogResult to false or true, which closes the
 * window and becomes the value the caller gets back from ShowDialog.
 */
namespace ImportWizard
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    internal partial class ResultsNamingWindow : NormeRex.Desktop.Controls.MonitoredWindow
    {
        public ResultsNamingWindow()
        {
            InitializeComponent();
        }
        private void CancelButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = false;
        }

        private void OkButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = true;
        }
    }
}
