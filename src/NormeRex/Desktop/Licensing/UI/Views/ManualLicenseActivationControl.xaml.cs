/*
 * Lets the user type a license code by hand, puts focus in the code box once the control loads,
 * and offers a paste button.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.Licensing.UI.Helpers;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for ManualLicenseActivationControl.xaml
   /// </summary>
   internal partial class ManualLicenseActivationControl : UserControl
   {
      public ManualLicenseActivationControl()
      {
         InitializeComponent();

         ImageBinder.BindPasteIcon(PasteButtonImage);

         Loaded += OnControlLoaded;
      }

      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
         LicenseCodeTextBox.Focus();
      }

      /// <summary>
      /// Clipboard text is used as is, with no whitespace removal or case change; if the clipboard
      /// holds no text, GetText returns an empty string, which clears the box.
      /// </summary>
      private void OnPasteButtonClick(object sender, RoutedEventArgs e)
      {
         string clipboardContent = Clipboard.GetText();

         // Assign.
         LicenseCodeTextBox.Text = clipboardContent;
      }
   }
}
