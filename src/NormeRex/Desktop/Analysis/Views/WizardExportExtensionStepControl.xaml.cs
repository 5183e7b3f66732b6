/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout in the constructor
 * and holds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for WizardExportExtensionStepControl.xaml
    /// </summary>
    public partial class WizardExportExtensionStepControl : UserControl
    {
        public WizardExportExtensionStepControl()
        {
            InitializeComponent();
        }
    }
}
