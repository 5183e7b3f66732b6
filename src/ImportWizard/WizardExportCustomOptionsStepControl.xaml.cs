/*
 * Code-behind for a WPF user control that loads its XAML-defined layout in the constructor and
 * adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ImportWizard
{
    /// <summary>
    /// Interaction logic for WizardExportCustomOptionsStepControl.xaml
    /// </summary>
    internal partial class WizardExportCustomOptionsStepControl : UserControl
    {
        public WizardExportCustomOptionsStepControl()
        {
            InitializeComponent();
        }
    }
}
