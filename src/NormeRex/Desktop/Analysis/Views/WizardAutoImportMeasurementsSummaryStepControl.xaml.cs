/*
 * Code-behind for a WPF user control that loads its XAML-defined layout in the constructor and
 * defines no other behaviour at all.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for WizardAutoImportMeasurementsSummaryStepControl.xaml
    /// </summary>
    public partial class WizardAutoImportMeasurementsSummaryStepControl : UserControl
    {
        public WizardAutoImportMeasurementsSummaryStepControl()
        {
            InitializeComponent();
        }
    }
}
