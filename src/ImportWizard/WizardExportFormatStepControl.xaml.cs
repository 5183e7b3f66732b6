/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout; it
 * carries no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace ImportWizard
{
    /// <summary>
    /// Interaction logic for WizardExportFormatStepControl.xaml
    /// </summary>
    internal partial class WizardExportFormatStepControl : UserControl
    {
        public WizardExportFormatStepControl()
        {
            InitializeComponent();
        }
    }
}
