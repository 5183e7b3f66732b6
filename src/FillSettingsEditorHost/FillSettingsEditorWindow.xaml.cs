/*
 * Code-behind that only loads the editor window's XAML-defined layout.
 */
using NormeRex.Desktop.Controls;

namespace FillSettingsEditorHost
{
  internal partial class FillSettingsEditorWindow : MonitoredWindow
  {
    public FillSettingsEditorWindow()
    {
      InitializeComponent();
    }
  }
}
