/*
 * Reacts to changes of the editor's dependency properties, applies its control template, handles
 * the auto-refresh timer and matrix selector, and builds the list of matrix items. The property
 * callbacks and handlers clear entries in the shared rowVisibility array, refresh the matching
 * visibility, then await ReloadAsync or InitializeAsync. OnApplyTemplate binds every template part
 * before the first InitializeAsync, so initialization runs against bound parts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NormeRex.Common;
using NormeRex.Constants;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Rack;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;


namespace NormeRex.Desktop.MeasurementsEditor
{
  /// <summary>
  /// Represents the measurement data editors.
  /// </summary>
  public partial class MeasurementsEditor : DiCustomControl, Charting.IContainerSelector, IDisposable
  {
    #region PropertyChangedCallback Methods
    private static async void OnFieldDataReadOnlyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      await ((MeasurementsEditor)o).ReloadAsync();
    }

    private static async void OnMetaChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var self = (MeasurementsEditor)o;
      self.rowVisibility[MetaTabIndex] = false;
      self.UpdateMetaTabVisibility();
      await self.ReloadAsync();
    }

    private static async void OnContainersChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var self = (MeasurementsEditor)o;
      // The plate and pad flags take the current isUpdatingSelection and isInitialized values
      // rather than being cleared like the chart and container-id flags.
      self.rowVisibility[PlateTabIndex] = self.isUpdatingSelection;
      self.rowVisibility[PadTabIndex] = self.isInitialized;
      self.rowVisibility[ChartTabIndex] = self.rowVisibility[ContainerIdsTabIndex] = false;

      // When the new value is null or not a Containers<double>, -1 is passed as the position
      // count.
      self.layout = LayoutDetailsExtensions.ToLayoutSequence(self.Layout, (e.NewValue as Containers<double>)?.NumPositions ?? -1);

      await self.InitializeAsync();
      self.UpdateContainerVisibility();
    }

    private static async void OnFieldContainersChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var self = (MeasurementsEditor)o;
      // Changes made while isFlagging is set, or that clear the property to null, leave visibility
      // and data untouched.
      if (self.isFlagging)
        return;
      if (e.NewValue == null)
        return;

      self.rowVisibility[FieldTabIndex] = false;
      self.UpdateFieldVisibility();
      self.UpdateItemControls();

      await self.ReloadAsync();
    }
    #endregion

    #region Template Methods
    public override async void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      RegisterClipboardCommands();
      BindTabControl();
      BindPadView();
      BindPlateTab();
      BindFieldDataTab();
      BindChartTemplateParts();
      BindMetaTemplateParts();
      BindSourceTemplateParts();
      BindContainerIdsTemplateParts();

      await InitializeAsync();
      // Runs only after InitializeAsync has completed.
      SetVisualProperties();
    }
    #endregion

    #region Event Handlers
    private async void OnAutoRefreshTimerTick(object sender, EventArgs e)
    {
      // isAutoRefreshing ends each tick equal to the hidden state, so a reload happens only on a
      // visible tick whose previous tick found the editor hidden.
      var skipUpdate = !IsVisibleInWindow();
      if (isAutoRefreshing && !skipUpdate)
      {
        // The timer stays disabled while awaiting the reload, so no further tick fires during it.
        autoRefreshTimer.IsEnabled = false;
        await ReloadAsync();
        autoRefreshTimer.IsEnabled = true;
      }

      isAutoRefreshing = skipUpdate;
    }

    private async void OnMatrixComboSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Selection changes are ignored while the grid is dirty.
      if (isGridDirty)
        return;

      selectedContainerItem = (IndexedItem)metaSelector.SelectedItem;
      rowVisibility[ChartTabIndex] = false;

      await ReloadAsync();
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Each item keeps its position in measurements.Matrices, not its place among filtered items:
    /// if matrix 0 is filtered out, matrix 1 yields index 1. The name comes from NamesOfMatrices at
    /// that same index when the list is long enough, else the placeholder; a null there falls back
    /// to the matrix name, then its Id.
    /// </summary>
    private static IEnumerable<IndexedItem> GetMatrixItems(SupportedMeasurements measurements, Containers<double> containers, Predicate<MatrixType> matrixFilter)
    {
      for (var index = 0; index < measurements.Matrices.Length; ++index)
      {
        var matrix = measurements.Matrices[index];
        if (!matrixFilter(matrix.Type))
          continue;

        var measuredVariableName = NormeRex.Data.Helpers.MatrixConstants.NotSpecifiedMatrixName;
        if (containers.NamesOfMatrices.Count > index)
          measuredVariableName = containers.NamesOfMatrices[index];

        yield return new IndexedItem(index, measuredVariableName ?? matrix.Name ?? matrix.Id);
      }
    }
    #endregion
  }
}
