/*
 * Keeps a series table editor in sync with the view model's right column data: on load the table
 * takes the view model's data, and edits copy it back.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ImportWizard;

namespace NormeRex.Desktop.ProtocolWizard.Views
{
  public partial class ExampleMeasurementsStepControl : UserControl
  {
    public ExampleMeasurementsStepControl()
    {
      InitializeComponent();
    }

    private ExampleMeasurementsStepViewModel ViewModel
    {
      get { return DataContext as ExampleMeasurementsStepViewModel; }
    }

    /// <summary>
    /// Data is copied back only when a view model is attached and the table has loaded, so change
    /// events raised before loading leave the view model untouched.
    /// </summary>
    private void OnSeriesTableEditorDataChanged(Object sender, EventArgs e)
    {
      if (ViewModel != null)
      {
        if (SeriesTable.IsLoaded)
        {
          ViewModel.RightColumnData = SeriesTable.GetRightColumnData();
        }
      }
    }

    private void OnSeriesTableEditorLoaded(Object sender, RoutedEventArgs e)
    {
      SeriesTable.RightColumnData = ViewModel.RightColumnData;
    }
  }
}
