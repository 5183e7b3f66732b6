/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout in its constructor
 * and has no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for WizardImportSingleRangeStepControl.xaml
    /// </summary>
    public partial class WizardImportSingleRangeStepControl : UserControl
    {
        public WizardImportSingleRangeStepControl()
        {
            InitializeComponent();
        }
    }
}
