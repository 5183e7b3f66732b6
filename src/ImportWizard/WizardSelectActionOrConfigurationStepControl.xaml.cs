/*
 * Code-behind for a WPF user control whose constructor just loads the XAML-defined layout; there
 * is no other code here.
 */
using System.Windows;
using System.Windows.Controls;

namespace ImportWizard
{
    /// <summary>
    /// Interaction logic for WizardSelectActionOrConfigurationStepControl.xaml
    /// </summary>
    internal partial class WizardSelectActionOrConfigurationStepControl : UserControl
    {
        public WizardSelectActionOrConfigurationStepControl()
        {
            InitializeComponent();
        }
    }
}
