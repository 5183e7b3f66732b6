/*
 * Displays a URI for an offline operation, with copy and save icons; the copy button puts the
 * box's text on the clipboard.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.Licensing.UI.Helpers;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for OfflineOperationUriControl.xaml
   /// </summary>
   internal partial class OfflineOperationUriControl : UserControl
   {
      public OfflineOperationUriControl()
      {
         InitializeComponent();

         ImageBinder.BindCopyIcon(CopyIcon);
         ImageBinder.BindSaveIcon(SaveIcon);
      }

      private void OnCopyButtonClick(object sender, RoutedEventArgs e)
      {
         Clipboard.SetText(ActivationUriTextBox.Text);
      }

      /// <summary>
      /// Selecting the whole URI whenever new text arrives lets the user copy it in one go; an
      /// empty box is left alone.
      /// </summary>
      private void OnActivationUriTextChanged(object sender, TextChangedEventArgs e)
      {
         if (!string.IsNullOrEmpty(ActivationUriTextBox.Text))
            ActivationUriTextBox.SelectAll();
      }
   }
}
