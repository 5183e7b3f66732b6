/*
 * Code-behind for a step control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.ProtocolWizard.Views
{
  public partial class DataEntryStepControl : UserControl
  {
    public DataEntryStepControl() => InitializeComponent();
  }
}
