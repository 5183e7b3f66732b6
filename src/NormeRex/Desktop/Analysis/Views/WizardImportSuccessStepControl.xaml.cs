namespace NormeRex.Desktop.Analysis.Views
{
    /// <summary>
    /// Interaction logic for WizardImportSuccessStepControl.xaml
    /// </summary>
    public partial class WizardImportSuccessStepControl
    {
        /// <summary>
        /// InitializeComponent creates the success view declared in the XAML.
        /// </summary>
        public WizardImportSuccessStepControl()
        {
            InitializeComponent();
        }
    }
}
