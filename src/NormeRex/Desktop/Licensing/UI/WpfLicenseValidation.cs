namespace NormeRex.Desktop.Licensing.UI
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using NormeRex.Desktop.Licensing.Common;
    using NormeRex.Desktop.Licensing.UI.Models;
    using NormeRex.Desktop.Licensing.UI.Views;
    using NormeRex.PlugIns.Logging;

    /// <summary>
    /// The licensing dialogs of ClientLicensingManagement: the activation, actualization, deactivation and
    /// registration wizards, the license details window and the questions and warnings. The owner handle is used
    /// as owner only when it is a WPF Window.
    /// </summary>
    internal class WpfLicenseValidation
    {
        private const string Caption = "License";

        private readonly LicenseService client;
        private readonly ILog log;

        public WpfLicenseValidation(LicenseService client, ILog log)
        {
            this.client = client ?? throw new ArgumentNullException("client");
            this.log = log ?? throw new ArgumentNullException("log");
        }

        /// <summary>
        /// With subscriptions allowed the wizard starts on the choice between a serial and a subscription;
        /// otherwise on the choice between online and manual serial activation.
        /// </summary>
        public bool? RunLicenseActivation(object ownerWindowHandle)
        {
            var mode = client.AvailableActivationTypes.Contains(LicenseType.Subscription)
                ? WizardMode.ActivationFull
                : WizardMode.ActivationSerial;
            return LicenseWizardWindow.RunWizard(ownerWindowHandle as Window, client, log, mode);
        }

        public bool? RunLicenseActualization(object ownerWindowHandle)
        {
            return LicenseWizardWindow.RunWizard(ownerWindowHandle as Window, client, log, WizardMode.Actualization);
        }

        public bool? RunLicenseDeactivation(object ownerWindowHandle)
        {
            return LicenseWizardWindow.RunWizard(ownerWindowHandle as Window, client, log, WizardMode.Deactivation);
        }

        public bool? RunRegistration(object ownerWindowHandle)
        {
            return LicenseWizardWindow.RunWizard(ownerWindowHandle as Window, client, log, WizardMode.Registration);
        }

        public void ShowLicenseDetails(object ownerWindowHandle, Func<bool?> deactivateLicenseHandler)
        {
            LicenseDetailsWindow.ShowDialog(ownerWindowHandle, client, log, deactivateLicenseHandler);
        }

        public bool ShowQuestion(object ownerWindowHandle, string message)
        {
            var owner = ownerWindowHandle as Window;
            var result = owner != null
                ? MessageBox.Show(owner, message, Caption, MessageBoxButton.YesNo, MessageBoxImage.Question)
                : MessageBox.Show(message, Caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
            return result == MessageBoxResult.Yes;
        }

        public void ShowWarning(object ownerWindowHandle, string message)
        {
            var owner = ownerWindowHandle as Window;
            if (owner != null)
                MessageBox.Show(owner, message, Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            else
                MessageBox.Show(message, Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Asks a yes/no question with a "Do not ask me again" box; the box's state is handed back in dismissed,
        /// whatever the answer.
        /// </summary>
        public bool ShowQuestionWithDismiss(object ownerWindowHandle, string message, ref bool dismissed)
        {
            var answer = false;
            var window = new Window
            {
                Title = Caption,
                Owner = ownerWindowHandle as Window,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var dismissBox = new CheckBox { Content = "Do not ask me again", IsChecked = dismissed, Margin = new Thickness(0, 10, 0, 10) };
            var yesButton = new Button { Content = "Yes", Width = 75, IsDefault = true, Margin = new Thickness(0, 0, 10, 0) };
            var noButton = new Button { Content = "No", Width = 75, IsCancel = true };
            yesButton.Click += (sender, e) => { answer = true; window.Close(); };
            noButton.Click += (sender, e) => window.Close();

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(yesButton);
            buttons.Children.Add(noButton);
            var panel = new StackPanel { Margin = new Thickness(15), MaxWidth = 450 };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(dismissBox);
            panel.Children.Add(buttons);
            window.Content = panel;

            window.ShowDialog();
            dismissed = dismissBox.IsChecked == true;
            return answer;
        }
    }
}
