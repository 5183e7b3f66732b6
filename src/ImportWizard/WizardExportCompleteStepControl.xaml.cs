/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML,
 * with no further logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace ImportWizard
{
    /// <summary>
    /// Interaction logic for WizardExportCompleteStepControl.xaml
    /// </summary>
    internal partial class WizardExportCompleteStepControl : UserControl
    {
        public WizardExportCompleteStepControl()
        {
            InitializeComponent();
        }
    }
}
