/*
 * Shows the user registration form and puts keyboard focus in the name box once the control has
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for UserRegistrationControl.xaml
   /// </summary>
   internal partial class UserRegistrationControl : UserControl
   {
      public UserRegistrationControl()
      {
         InitializeComponent();

         Loaded += OnControlLoaded;
      }

      /// <summary>
      /// Focus is set in Loaded rather than in the constructor because only then is the box in the
      /// visual tree and able to take focus.
      /// </summary>
      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
         NameTextBox.Focus();
      }
   }
}
