/*
 * Code-behind for the folder-selection dialog, which extends MonitoredWindow; the OK handler ends
 * the dialog with a true result.
 */
using Task = System.Threading.Tasks.Task;
using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.Controls;

namespace FolderSelectionDialog
{
  /// <summary>
  /// Interaction logic for MeasurementsFolderSelectionDialog.xaml
  /// </summary>
  internal partial class MeasurementsFolderSelectionDialog : MonitoredWindow
  {
    public MeasurementsFolderSelectionDialog()
    {
      // Loads the XAML layout and connects its handlers; it must run before any control is used.
      InitializeComponent();
    }

    private void OnOKButtonClick(object sender, RoutedEventArgs e)
    {
      // For a window opened with ShowDialog, this closes it and makes ShowDialog return true.
      this.DialogResult = true;
    }
  }
}
