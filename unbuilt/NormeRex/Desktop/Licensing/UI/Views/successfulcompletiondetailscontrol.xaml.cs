/*
 * Code-behind for the successful completion details view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for SuccessfulCompletionDetailsControl.xaml
   /// </summary>
   internal partial class SuccessfulCompletionDetailsControl : UserControl
   {
      public SuccessfulCompletionDetailsControl()
      {
         InitializeComponent();
      }
   }
}
