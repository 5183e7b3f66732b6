using System.Windows;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    /// Interaction logic for FailureStepControl.xaml
    /// </summary>
    public partial class FailureStepControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FailureStepControl"/> class.
        /// </summary>
        public FailureStepControl()
        {
            // Does nothing beyond loading its XAML; the content comes from the DiUserControl base.
            InitializeComponent();
        }
    }
}
