/*
 * Code-behind for a WPF user control; the constructor only builds its XAML content.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Security.SetupWizard.Views {
    public partial class SecurityStatusStepControl : UserControl {
        public SecurityStatusStepControl() {
            InitializeComponent();
        }
    }
}
