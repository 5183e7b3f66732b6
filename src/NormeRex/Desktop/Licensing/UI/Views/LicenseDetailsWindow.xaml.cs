/*
 * Shows a modal window with the current license's details, backed by a LicenseDetailsViewModel
 * built from the licensing service and log. ShowDialog is the only entry point because the
 * constructor is private, and it blocks until the window closes. The deactivation callback is
 * optional: when it is absent the Deactivate button is collapsed, and when it is given the window
 * closes only if the callback returns true.
 */
using System;
using System.Windows;
using Activation.Wizard;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for LicenseDetailsWindow.xaml
   /// </summary>
   internal partial class LicenseDetailsWindow : Window
   {
      /// <summary>
      /// Null means deactivation is not offered; it is set once in the constructor.
      /// </summary>
      private readonly Func<bool?> _deactivateLicenseHandler;

      /// <summary>
      /// The owner is taken only if the handle is a WPF Window; any other object leaves the window
      /// unowned.
      /// </summary>
      public static void ShowDialog(object ownerWindowHandle, IClientLicensing licensing, ILog log, Func<bool?> deactivateLicenseHandler)
      {
         var window = new LicenseDetailsWindow(licensing, log, deactivateLicenseHandler)
                                 {
                                    Owner = ownerWindowHandle as Window
                                 };

         window.ShowDialog();
      }

      private LicenseDetailsWindow(IClientLicensing licensing, ILog log, Func<bool?> deactivateLicenseHandler)
      {
         InitializeComponent();

         DataContext = new LicenseDetailsViewModel(licensing, log);
         _deactivateLicenseHandler = deactivateLicenseHandler;

         bool isDeactivationEnabled = (_deactivateLicenseHandler != null);
         DeactivateButton.Visibility = isDeactivationEnabled ? Visibility.Visible : Visibility.Collapsed;
      }

      private void OnCloseButtonClick(object sender, RoutedEventArgs e)
      {
         DialogResult = true;
      }

      private void OnDeactivateButtonClick(object sender, RoutedEventArgs e)
      {
         if (_deactivateLicenseHandler == null)
            return;

         // A null or false result, such as a cancelled deactivation, leaves the window open.
         bool? result = _deactivateLicenseHandler();
         if (result != null && result.Value)
            Close();
      }
   }
}
