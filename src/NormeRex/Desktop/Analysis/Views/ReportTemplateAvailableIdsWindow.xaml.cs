/*
 * Code-behind for a window whose only logic is closing itself when its click handler fires.
 * Everything else comes from XAML.
 */
using System.Windows;

namespace NormeRex.Desktop.Analysis.Views
{
  /// <summary>
  /// Interaction logic for ReportTemplateAvailableIdsWindow.xaml
  /// </summary>
  public partial class ReportTemplateAvailableIdsWindow
  {
    public ReportTemplateAvailableIdsWindow()
    {
      InitializeComponent();
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
