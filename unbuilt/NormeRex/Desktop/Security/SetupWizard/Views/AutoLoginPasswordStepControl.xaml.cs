/*
 * Code-behind for a WPF user control; its constructor builds the layout declared in the matching
 * XAML.
 */
namespace NormeRex.Desktop.Security.SetupWizard.Views {
    using System.Windows.Controls;

    /// <summary>
    /// AutoLoginPasswordStepControl
    /// </summary>
    public partial class AutoLoginPasswordStepControl : UserControl {

        public AutoLoginPasswordStepControl() {
            // Builds the XAML-defined content; named elements are null until this call completes.
            InitializeComponent();
        }
    }
}
