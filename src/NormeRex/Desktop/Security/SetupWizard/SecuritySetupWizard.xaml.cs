using System.Windows;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns.Desktop;

namespace NormeRex.Desktop.Security.SetupWizard
{
    /// <summary>
    /// The wizard's window (written for SetupWindowFactory and the container): it shows the wizard view model
    /// given as its DataContext and closes when the wizard does.
    /// </summary>
    public partial class SecuritySetupWizard : Window, IMainWindow
    {
        public SecuritySetupWizard()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        public Window Self => this;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is WizardViewModel oldViewModel)
            {
                oldViewModel.Closing -= OnViewModelClosing;
            }

            if (e.NewValue is WizardViewModel newViewModel)
            {
                newViewModel.Closing += OnViewModelClosing;
            }
        }

        private void OnViewModelClosing(WizardViewModel model, WizardClosingEventArgs args) => Close();
    }
}
