using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using NormeRex.Security.Common;

namespace Common.UI.Helpers
{
    /// <summary>
    /// Asks the user for a user name and a password in a modal log-in window.
    /// </summary>
    public static class LogInHelper
    {
        /// <summary>
        /// Returns null when the user cancels. The owner is a WPF window or a native window handle.
        /// </summary>
        public static UserCredentials? GetUserCredentials(object ownerWindowHandle, string title)
        {
            var userName = new TextBox { Margin = new Thickness(0, 2, 0, 8) };
            var password = new PasswordBox { Margin = new Thickness(0, 2, 0, 8) };
            var ok = new Button { Content = "OK", IsDefault = true, Width = 75, Margin = new Thickness(0, 0, 8, 0) };
            var cancel = new Button { Content = "Cancel", IsCancel = true, Width = 75 };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(12), Width = 260 };
            panel.Children.Add(new Label { Content = "User name:", Padding = new Thickness(0) });
            panel.Children.Add(userName);
            panel.Children.Add(new Label { Content = "Password:", Padding = new Thickness(0) });
            panel.Children.Add(password);
            panel.Children.Add(buttons);

            var window = new Window
            {
                Title = string.IsNullOrEmpty(title) ? "Log In" : title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            ok.Click += (sender, args) => window.DialogResult = true;

            if (ownerWindowHandle is Window owner)
                window.Owner = owner;
            else if (ownerWindowHandle is IntPtr handle && handle != IntPtr.Zero)
                new WindowInteropHelper(window).Owner = handle;
            else
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            window.Loaded += (sender, args) => userName.Focus();

            if (window.ShowDialog() != true)
                return null;

            return new UserCredentials(userName.Text, password.Password);
        }
    }
}
