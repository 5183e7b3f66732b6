/*
 * Starts a progress step once its view appears: when the control loads and its DataContext
 * implements IProgressStep, Start is called on it.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Dialogs.Controls
{
    /// <summary>
    /// Interaction logic for WizardProgressStepControl.xaml
    /// </summary>
    public partial class WizardProgressStepControl : UserControl
    {
        public WizardProgressStepControl()
        {
            InitializeComponent();
            Loaded += OnControlLoaded;
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // Any other DataContext, or none, leaves the control inert.
            var step = DataContext as IProgressStep;
            if (step != null)
                step.Start();
        }
    }
}
