/*
 * Code-behind for a WPF user control; the constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Security.SetupWizard.Views {
    public partial class ManagerDataContentStepControl : UserControl {
        public ManagerDataContentStepControl() {
            InitializeComponent();
        }
    }
}
