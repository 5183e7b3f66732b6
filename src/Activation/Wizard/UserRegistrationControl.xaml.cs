/*
 * Code-behind for the registration view; it gives focusTextBox keyboard focus in Loaded, once the
 * element is in the visual tree and can take focus.
 */
using System.Windows;

namespace Activation.Wizard
{
    /// <summary>
    /// Interaction logic for UserRegistrationControl.xaml
    /// </summary>
    internal partial class UserRegistrationControl
    {
        public UserRegistrationControl()
        {
            InitializeComponent();
            Loaded += OnControlLoaded;
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            focusTextBox.Focus();
        }
    }
}
