/*
 * Code-behind for the subscription login view. It focuses the activation key box once the control
 * loads and copies the password into the bound view model on every change.
 */
using System.Windows;
using System.Windows.Controls;

namespace Activation.Wizard
{
    /// <summary>
    /// Interaction logic for SubscriptionLicenseActivationControl.xaml
    /// </summary>
    internal partial class SubscriptionLicenseActivationControl
    {
        public SubscriptionLicenseActivationControl()
        {
            InitializeComponent();
            Loaded += OnControlLoaded;
        }

        private SubscriptionLoginStepViewModel ViewModel => DataContext as SubscriptionLoginStepViewModel;

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            activationKeyBox.Focus();
        }

        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be data-bound, so it is pushed here by hand; this
            // assumes DataContext is a SubscriptionLoginStepViewModel.
            ViewModel.Password = (sender as PasswordBox).Password;
        }
    }
}
