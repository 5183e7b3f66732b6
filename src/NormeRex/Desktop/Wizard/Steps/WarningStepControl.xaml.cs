using System.Windows;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    /// Interaction logic for WarningStepControl.xaml
    /// </summary>
    public partial class WarningStepControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WarningStepControl"/> class.
        /// </summary>
        public WarningStepControl()
        {
            // Does nothing beyond loading its XAML; the content comes from the DiUserControl base.
            InitializeComponent();
        }
    }
}
