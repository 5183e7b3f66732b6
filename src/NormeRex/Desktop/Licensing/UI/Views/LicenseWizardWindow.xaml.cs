/*
 * Hosts the license wizard in a modal window whose DataContext is a LicenseWizardViewModel built
 * for the given mode. RunWizard blocks in ShowDialog and, once the window closes, returns the view
 * model's IsActivated value. The view model's Closed event ends the dialog, and any close attempt
 * is vetoed while the view model's CanClose returns false.
 */
using System.ComponentModel;
using System.Windows;
using Activation.Wizard;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.Models;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for LicenseWizardWindow.xaml
   /// </summary>
   internal partial class LicenseWizardWindow : Window
   {
      /// <summary>
      /// Returns null if the DataContext is not a LicenseWizardViewModel.
      /// </summary>
      private LicenseWizardViewModel ViewModel
      {
         get { return DataContext as LicenseWizardViewModel; }
      }

      private LicenseWizardWindow(IClientLicensing licensing, ILog log, WizardMode mode)
      {
         InitializeComponent();

         DataContext = new LicenseWizardViewModel(licensing, log, mode);

         ViewModel.Closed += OnViewModelClosingRequested;
      }

      public static bool? RunWizard(Window ownerWindow, IClientLicensing licensing, ILog log, WizardMode mode)
      {
         var window = new LicenseWizardWindow(licensing, log, mode);
         window.Owner = ownerWindow;

         // Only the three activation modes get a taskbar entry; every other mode keeps the window
         // off the taskbar.
         if ((mode == WizardMode.ActivationFull) || (mode == WizardMode.ActivationSerial) || (mode == WizardMode.ActivationSubscription))
            window.ShowInTaskbar = true;

         window.ShowDialog();

         return window.ViewModel.IsActivated;
      }

      /// <summary>
      /// Setting DialogResult on a modal window closes it, and that close still raises Closing, so
      /// it passes through OnWindowClosing.
      /// </summary>
      private void OnViewModelClosingRequested(LicenseWizardViewModel model)
      {
         DialogResult = true;
      }

      private void OnWindowClosing(object sender, CancelEventArgs e)
      {
         e.Cancel = !ViewModel.CanClose();
      }
   }
}
