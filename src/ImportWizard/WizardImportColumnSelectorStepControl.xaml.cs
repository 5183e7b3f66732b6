/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout in the constructor,
 * adding no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace ImportWizard
{
    /// <summary>
    /// Interaction logic for WizardImportColumnSelectorStepControl.xaml
    /// </summary>
    internal partial class WizardImportColumnSelectorStepControl : UserControl
    {
        public WizardImportColumnSelectorStepControl()
        {
            InitializeComponent();
        }
    }
}
