namespace Activation.Wizard
{
    /// <summary>
    /// Interaction logic for SuccessfulCompletionDetailsControl.xaml
    /// </summary>
    internal partial class SuccessfulCompletionDetailsControl
    {
        public SuccessfulCompletionDetailsControl()
        {
            InitializeComponent();
        }
    }
}
