/*
 * Collects a serial number, puts focus in its box on load, and pastes clipboard text in a
 * normalized form.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.Licensing.UI.Helpers;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for SerialLicenseActivationControl.xaml
   /// </summary>
   internal partial class SerialLicenseActivationControl : UserControl
   {
      public SerialLicenseActivationControl()
      {
         InitializeComponent();

         ImageBinder.BindInfoIcon(InfoImage);
         ImageBinder.BindPasteIcon(PasteButtonImage);

         Loaded += OnControlLoaded;
      }

      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
         SerialTextBox.Focus();
      }

      private void OnPasteButtonClick(object sender, RoutedEventArgs e)
      {
         // Clean up clipboard content.
         string clipboardContent = Clipboard.GetText();
         // \s removes every whitespace character, including inner spaces and line breaks, before
         // the text is upper-cased: "ab12 cd34\r\n" becomes "AB12CD34".
         string normalizedClipboardContent = Regex.Replace(clipboardContent, @"\s", string.Empty);

         // Assign.
         SerialTextBox.Text = normalizedClipboardContent.ToUpperInvariant();
      }
   }
}
