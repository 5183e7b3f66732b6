using System.Windows;
using System.Windows.Controls;

namespace Security.Common.Support
{
    // Creating a password helper from the PasswordBox
    // Since WPF doesn't support binding two way binding
    // on PasswordBox, we create password helper that exposes
    // an attached dependency property
    internal class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper), new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged, AttachPasswordChanged));

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }
        /// <summary>
        /// Shared by every PasswordBox; it tells the change callback that the update came from the
        /// box itself.
        /// </summary>
        private static bool _isUpdated = false;

        //Called when the password property is changed
        private static void OnPasswordPropertyChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            var password = dp as PasswordBox;
            if (password == null) return;

            // Detached while Password is set so the write does not call PasswordChanged again.
            password.PasswordChanged -= PasswordChanged;
            
            // Skipped when the value came from the box, so the text and caret already there are
            // not reset.
            if (!_isUpdated)
            {
                password.Password = (string)e.NewValue;
            }
            password.PasswordChanged += PasswordChanged;
        }

        // Coercion runs on every set, the binding's first one included even when the bound value
        // equals the default and no change callback follows, so typed passwords reach the source
        // whatever it starts with.
        private static object AttachPasswordChanged(DependencyObject dp, object value)
        {
            if (dp is PasswordBox password)
            {
                password.PasswordChanged -= PasswordChanged;
                password.PasswordChanged += PasswordChanged;
            }
            return value;
        }

        //Hooking event to update the password 
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var password = sender as PasswordBox;
            if (password == null) return;

            // Set around SetPassword so the callback does not write the same text back to the box.
            _isUpdated = true;
            SetPassword(password, password.Password);
            _isUpdated = false;
        }
    }
}
