/*
 * Code-behind for a WPF user control that loads its XAML-defined layout in the constructor and
 * adds nothing else.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for WizardExportXsltSelectionStepControl.xaml
    /// </summary>
    public partial class WizardExportXsltSelectionStepControl : UserControl
    {
        public WizardExportXsltSelectionStepControl()
        {
            InitializeComponent();
        }

    }
}
