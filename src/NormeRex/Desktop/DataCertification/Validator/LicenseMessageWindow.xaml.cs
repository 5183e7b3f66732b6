/*
 * Dialog shown when the license lacks the required feature. Its hyperlink asks the license
 * validator, resolved through Container, to open the license update page.
 */
using System.Windows;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.Licensing;

namespace NormeRex.Desktop.DataCertification.Validator
{
    public partial class LicenseMessageWindow : MonitoredWindow
    {
        public LicenseMessageWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            Container.Resolve<ILicenseValidator>().DisplayUpdateLicensePage();
        }
    }
}
