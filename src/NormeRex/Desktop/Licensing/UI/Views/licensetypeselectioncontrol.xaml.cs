/*
 * Code-behind for the license type selection view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for LicenseTypeSelectionControl.xaml
   /// </summary>
   internal partial class LicenseTypeSelectionControl : UserControl
   {
      public LicenseTypeSelectionControl()
      {
         InitializeComponent();
      }
   }
}
