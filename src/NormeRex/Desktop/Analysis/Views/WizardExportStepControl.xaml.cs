/*
 * WPF user control code-behind whose constructor only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Views {
    public partial class WizardExportExtentionStepControl : UserControl {
        public WizardExportExtentionStepControl() {
            // Builds the markup's elements; without this call the control renders empty.
            this.InitializeComponent();
        }
    }
}
