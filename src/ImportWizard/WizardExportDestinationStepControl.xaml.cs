/*
 * Code-behind for a WPF user control that loads its XAML layout and exposes its data context typed
 * as a destination step.
 */
using System.Windows;
using System.Windows.Controls;

namespace ImportWizard
{
    /// <summary>
    /// Interaction logic for WizardExportDestinationStepControl.xaml
    /// </summary>
    internal partial class WizardExportDestinationStepControl : UserControl
    {
        public WizardExportDestinationStepControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The as-cast yields null instead of throwing when DataContext is unset or of another
        /// type.
        /// </summary>
        public DestinationStep ViewModel => DataContext as DestinationStep;
    }
}
