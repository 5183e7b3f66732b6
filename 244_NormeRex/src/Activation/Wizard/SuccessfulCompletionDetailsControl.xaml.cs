namespace Activation.Wizard
{
    /// <summary>
    /// Interaction logic for SuccessfulCompletionDetailsControl.xaml
    /// </summary>
    internal partial class SuccessfulCompletionDetailsControl
    {
        public SuccessfulCompletionDetailsControl()
        {
            // The view is an empty grid, so this control only builds its XAML content.
            InitializeComponent();
        }
    }
}
