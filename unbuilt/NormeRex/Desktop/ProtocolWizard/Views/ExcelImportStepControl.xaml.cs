/*
 * Code-behind for a wizard step control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.ProtocolWizard.Views
{
  public partial class ExcelImportStepControl : UserControl
  {
    public ExcelImportStepControl() => InitializeComponent();
  }
}
