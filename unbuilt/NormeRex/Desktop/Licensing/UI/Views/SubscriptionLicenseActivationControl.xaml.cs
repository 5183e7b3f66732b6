/*
 * Collects subscription sign-in details, puts focus in the login box on load, and copies the
 * password into the step's view model.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.Licensing.UI.ViewModels;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for SubscriptionLicenseActivationControl.xaml
   /// </summary>
   internal partial class SubscriptionLicenseActivationControl : UserControl
   {
      private SubscriptionLicenseActivationStepViewModel ViewModel
      {
         // The cast throws if the DataContext is of another type.
         get { return (SubscriptionLicenseActivationStepViewModel) DataContext; }
      }

      public SubscriptionLicenseActivationControl()
      {
         InitializeComponent();

         Loaded += OnControlLoaded;
      }

      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
         LoginTextBox.Focus();
      }

      /// <summary>
      /// PasswordBox.Password is not a dependency property and cannot be bound, so this handler
      /// copies each change into the view model.
      /// </summary>
      private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
      {
         ViewModel.Password = ((PasswordBox) sender).Password;
      }
   }
}
