/*
 * Code-behind for a wizard step user control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.ProtocolWizard.Views
{
  public partial class DataTypeConfigurationStepControl : UserControl
  {
    public DataTypeConfigurationStepControl() => InitializeComponent();
  }
}
