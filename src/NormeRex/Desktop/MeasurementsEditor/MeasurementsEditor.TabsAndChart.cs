/*
 * Drives the tabs of the measurements editor and its kinetic chart: it shows or hides tab items
 * from settings and the loaded data, loads the measurements source into either a spreadsheet view
 * or a text view, and refills the container and matrix combo boxes. The rowVisibility dictionary,
 * keyed by tab index, records which tabs have already been loaded, so clearing an entry makes that
 * tab load again. The chart control is resolved once, added to the kinetic panel, and fed chart
 * definitions built for one container and matrix pair. Flag changes are kept in the Flags
 * collection and mirrored to the chart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Constants;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.AnalysisControls;
using NormeRex.Desktop.AnalysisControls.CustomEventArgs;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.LayoutGrid;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces.Analysis;
using SpreadsheetGear;

namespace NormeRex.Desktop.MeasurementsEditor
{
    public partial class MeasurementsEditor : DiCustomControl, Charting.IContainerSelector, IDisposable
    {
        #region tab controls

        /// <summary>
        /// The endpoint tab is always made visible and selected only when the plate tab index is
        /// current; the field tab needs all three of a kinetic matrix, IsChartAllowed and the local
        /// setting.
        /// </summary>
        private void UpdateContainerTab()
        {
            if (endpointTab != null)
            {
                endpointTab.Visibility = Visibility.Visible;
                endpointTab.IsSelected = (SelectedTabIndex == PlateTabIndex);
            }
            if (fieldTabItem != null)
            {
                fieldTabItem.Visibility = HasAnyMatrix() && IsChartAllowed && GetChartAllowedSetting()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A missing settings provider counts as charts not allowed, so the field tab stays
        /// collapsed.
        /// </summary>
        private bool GetChartAllowedSetting()
        {
            ILocalSettingsProvider localSettings = Settings;
            if (localSettings == null)
                return false;
            return localSettings.IsChartAllowed;
        }

        private void UpdateSourceTabVisibility()
        {
            if (chartTabItem != null)
            {
                chartTabItem.Visibility = IsSourceTabAllowed ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void UpdateContainerIdsTabVisibility()
        {
            if (sourceTabItem != null)
            {
                sourceTabItem.Visibility = IsContainerIDsTabAllowed ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A true entry in rowVisibility means the source tab is already loaded, and the method
        /// returns without doing anything.
        /// </summary>
        private void LoadMeasurementsSource()
        {
            if (rowVisibility.ContainsKey(SourceTabIndex))
            {
                if (rowVisibility[SourceTabIndex])
                    return;
            }
            bool isReadOuput;
            // The view visibility is switched before any early return, so the right viewer shows
            // even when nothing is loaded yet.
            ApplyFileTypeVisibility(out isReadOuput);
            if (isReadOuput)
            {
                // The workbook is only read while the source tab (index 5) is selected, and the
                // tab is marked loaded only then.
                if (SelectedTabIndex != SourceTabIndex || workbookView == null)
                    return;
                LoadWorkbook();
            }
            else
            {
                // With no text view the method returns before setting the loaded flag, so a later
                // call tries again.
                if (sourceTextView == null )
                    return;
                try
                {
                    // Errors from setting the path are swallowed, and the tab is still flagged as
                    // loaded below.
                    sourceTextView.FilePath = MeasurementsSource;
                }
                catch
                {
                }
            }
            // Reached after a workbook or text load attempt, whether or not it succeeded, so the
            // source is not read again until the entry is cleared.
            rowVisibility[SourceTabIndex] = true;
        }

        /// <summary>
        /// Exactly one of the two viewers is left visible: an Excel path shows the workbook view
        /// and collapses the text view, and any other path does the opposite.
        /// </summary>
        private void ApplyFileTypeVisibility(out bool isReadOuput)
        {
            isReadOuput = MeasurementsSource.IsExcelPath();
            if (sourceTextView != null)
            {
                sourceTextView.Visibility = isReadOuput ? Visibility.Collapsed : Visibility.Visible;
            }
            if (workbookView != null)
            {
                workbookView.Visibility = isReadOuput ? Visibility.Visible : Visibility.Collapsed;
            }

        }

        /// <summary>
        /// The file is opened with the current culture inside a lock on the view. Any exception is
        /// swallowed, so the caller gets no error.
        /// </summary>
        private void LoadWorkbook()
        {
            try
            {
                using (WorkbookLocker.Lock(workbookView))
                {
                    var workbookSet = SpreadsheetGear.Factory.GetWorkbook(MeasurementsSource, CultureInfo.CurrentCulture);
                    // A file with one worksheet hides the sheet tabs, and two or more show them.
                    workbookSet.WindowInfo.DisplayWorkbookTabs = workbookSet.Worksheets.Count > 1;
                    workbookView.ActiveWorkbook = workbookSet;
                    workbookView.ActiveSheet = workbookView.ActiveWorkbook.Sheets[0];
                    SpreadSheetGearHelper.InitWorksheet(workbookView.ActiveWorksheet);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only records the container-IDs tab as loaded, and does nothing when the editor does not
        /// exist.
        /// </summary>
        private void MarkContainerHeadersLoaded()
        {
            if (containerIdsEditor == null)
                return;

            if ( rowVisibility.ContainsKey(ContainerIdsTabIndex) )
            { 
                if (rowVisibility[ContainerIdsTabIndex])
                {
                    return;
                }
            }
            rowVisibility[ContainerIdsTabIndex] = true;
        }

        /// <summary>
        /// A null SupportedMeasurements or Matrices gives false, as does a list with no kinetic
        /// matrix.
        /// </summary>
        private bool HasAnyMatrix()
            => SupportedMeasurements?.Matrices?.Any(m => SupportedMeasurementsExtensions.IsKinetic(m.Type)) ?? false;

        /// <summary>
        /// Nothing happens when another tab is selected. Otherwise the loaded flag is cleared
        /// before the refresh, so RunLoader treats the chart as stale.
        /// </summary>
        private void ReloadChartTabIfSelected()
        {
            if ( SelectedTabIndex != ChartTabIndex )
                return;

            rowVisibility[ChartTabIndex] = false;
            InvokeChartRefresh();
        }

        private void InvokeChartRefresh()
        {
            // Runs RunLoader at once on the UI thread, otherwise queues it.
            InvokeOnDispatcher(RunLoader);
        }

        /// <summary>
        /// Returns false when the kinetic panel is missing. The chart is created and placed in grid
        /// row 1 only on the first call, and later calls just return true.
        /// </summary>
        private bool EnsureChartAdded()
        {
            if (kineticViewPanel == null)
                return false;
            if (rootElement == null)
            {
                rootElement = CreateChartControl();

                int rowIndex = kineticViewPanel.Children.Add(rootElement);
                Grid.SetRow(rootElement, 1);
            }
            return true;
        }

        /// <summary>
        /// The cached instance is returned on later calls, so the two event handlers are subscribed
        /// only once.
        /// </summary>
        private FrameworkElement CreateChartControl()
        {
            if (chartControl != null)
                return chartControl;

            chartControl = Container.Resolve<NormeRex.Desktop.AnalysisControls.AnalysisControl>();
            chartControl.Container = Container;
            chartControl.BorderThickness = new Thickness(1);
            chartControl.ShowPropertiesButtonVisibility = Visibility.Collapsed;

            chartControl.PointFlagChanged += ChartControlOnPointFlagChanged;
            chartControl.ScaleChanged += OnChartScaleChanged;
            chartControl.Container = Container;
            return chartControl;
        }

        /// <summary>
        /// The container selector is shown only for two or more containers; a single container
        /// collapses it.
        /// </summary>
        private void UpdateContainerSelectorVisibility()
        {
            if (chartPanel != null)
            {
                chartPanel.Visibility = Containers.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnChartScaleChanged(object sender, MatrixXAxisTimeViewType scale)
        {
            // ElementAtOrDefault yields null when the selected index is past the end, and the
            // scale is then stored with a null Id.
            var matrix = SupportedMeasurements.Matrices.ElementAtOrDefault(selectedContainerItem.Index);
            var scaleOperations = ScaleOperations;
            if (scaleOperations == null)
                return;
            scaleOperations.SetMatrixScale(matrix?.Id, scale);
        }

        /// <summary>
        /// Position flags are dropped; other flag references go to flagChangedHandler when it is
        /// set.
        /// </summary>
        private void ChartControlOnPointFlagChanged(object sender, ChartFlagChangedEventArgs e)
        {
            if (!e.FlagReference.IsPosition)
            {
                flagChangedHandler?.Invoke(e.FlagReference);
            }
        }

        /// <summary>
        /// Only kinetic matrices are listed; without SupportedMeasurements a null model is passed
        /// to the selector.
        /// </summary>
        private void UpdateKineticComboItems()
        {
            if (metaSelector == null || Containers == null)
                return;
            List<IndexedItem> model = SupportedMeasurements != null
                ? EnumerateMatrixItems(SupportedMeasurements, Containers, SupportedMeasurementsExtensions.IsKinetic).ToList()
                : null;
            metaSelector.UpdateItemControlCollection(model, ref metaIndex, ref isGridDirty);
        }

        /// <summary>
        /// Ignored unless the chart tab is selected; the chart's loaded flag is cleared before the
        /// shared handler runs.
        /// </summary>
        private async void OnChartTabMatrixComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedTabIndex != ChartTabIndex)
                return;
            rowVisibility[ChartTabIndex] = false;
            OnMatrixComboSelectionChanged(sender, e);
        }

        /// <summary>
        /// Missing measurements count as neither plex nor rack when the headers are chosen.
        /// </summary>
        private void UpdateContainerHeaders()
        {
            var supportedMeasurements = SupportedMeasurements;
            var isPlexContainer = supportedMeasurements?.UsePlexContainers ?? false;
            var isRack = SupportedMeasurements?.IsRack ?? false;

            if (sourceTabItem != null)
            {
                sourceTabItem.Header = ContainerNamingHelper.GetTabHeader(isPlexContainer, isRack);
            }
            if (containerIdsEditor != null)
            {
                containerIdsEditor.ContainerNameHeader = ContainerNamingHelper.GetColumnHeader(isPlexContainer, isRack);
            }
        }

        /// <summary>
        /// For racks an "s" is appended to the container name, so the header reads as a plural.
        /// </summary>
        private void UpdateChartHeader()
        {
            if (endpointTab != null)
                endpointTab.Header =
                    ContainerNamingHelper.GetContainerName(false, SupportedMeasurements?.IsRack ?? false)
                    + (SupportedMeasurements?.IsRack ?? false ? "s" : string.Empty);
        }

        private void UpdateContainerComboItems()
        {
            if (fieldPlateSelector == null || Containers == null)
                return;
            var model = CreateIndexedItems(Containers);
            fieldPlateSelector.UpdateItemControlCollection(model, ref fieldPlateIndex, ref isDataLoading);
        }
        private void UpdatePlateComboItems()
        {
            if (decimalSeparatorComboBox == null || Containers == null)
                return;
            var model = CreateIndexedItems(Containers);
            decimalSeparatorComboBox.UpdateItemControlCollection(model, ref decimalSeparatorIndex, ref isChartRefreshing);
        }

        /// <summary>
        /// Formatting "{0} {{1}}" with a container name N yields the template "N {1}", where the
        /// doubled braces survive as a literal placeholder. The list is sized to NumContainers, and
        /// each entry is paired with its zero-based position.
        /// </summary>
        private List<IndexedItem> CreateIndexedItems<T>(ContainersBase<T> containersBase)
        {
            var supportedMeasurements = SupportedMeasurements;
            var isPlexContainer = supportedMeasurements?.UsePlexContainers ?? false;
            var isRack = SupportedMeasurements?.IsRack ?? false;

            string format = ContainerNamingHelper.GetContainerName(isPlexContainer, isRack);
            return CollectionExtensions.Resize(ContainerIDs ?? Enumerable.Empty<string>(), containersBase.NumContainers, string.Format("{0} {{1}}", format))
                .Select((s, i) => new IndexedItem(i, s))
                .ToList();
        }

        /// <summary>
        /// The filter accepts every matrix type, so all matrices are listed here.
        /// </summary>
        private void UpdateMatrixComboItems()
        {
            if (plateMatrixSelectionCombo == null || Containers == null)
                return;
            List<IndexedItem> model = SupportedMeasurements != null
                ? EnumerateMatrixItems(SupportedMeasurements, Containers, type => true).ToList()
                : null;
            plateMatrixSelectionCombo.UpdateItemControlCollection(model, ref plateSelectedIndex, ref isSelectionSyncing);
        }

        /// <summary>
        /// Skipped while isDataLoading is set, the same flag that UpdateContainerComboItems passes
        /// by ref to the selector refresh.
        /// </summary>
        private void OnChartTabPlateComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isDataLoading)
                return;
            fieldPlateIndex = fieldPlateSelector.SelectedIndex;
            ReloadChartTabIfSelected();
        }

        /// <summary>
        /// Flags is kept free of duplicates: a set flag is added only if absent and a cleared flag
        /// is removed only if present. The chart is updated only once it exists.
        /// </summary>
        public void UpdateChartFlags(FlagReference flagReference)
        {
            if (!IsChartAllowed)
                return;

            if (flagReference.IsPosition)
            {
                return;
            }

            if (flagReference.FlagState)
            {
                if (!Flags.Contains(flagReference))
                    Flags.Add(flagReference);
            }
            else
            {
                if (Flags.Contains(flagReference))
                    Flags.Remove(flagReference);
            }

            chartControl?.SetFlag(flagReference);
        }

        /// <summary>
        /// Replaces every flag: the list and the chart are cleared, then each reference is re-added
        /// as flagged. An empty sequence leaves nothing flagged.
        /// </summary>
        public void ApplyNewChartFlags(IEnumerable<DataPointReference> dataPointReferences)
        {
            if (!IsChartAllowed)
                return;
            Flags.Clear();
            chartControl?.UnflagAllPoints();
            foreach (var dataPointReference in dataPointReferences)
            {
                UpdateChartFlags(FlagReference.FromReference(dataPointReference, true));
            }
        }

        private void UpdateChart(int containerIndex, int matrixIndex)
        {
            // Negative indices fall back to the first entry, so (-1, -1) charts container 0 with
            // matrix 0.
            int selectedContainerIndex = containerIndex < 0 ? 0 : containerIndex;
            int selectedMatrixIndex = matrixIndex < 0 ? 0 : matrixIndex;
            // A matrix of type NotUsed cannot be charted and raises ArgumentException.
            if (SupportedMeasurements.Matrices[selectedMatrixIndex].Type == MatrixType.NotUsed)
            {
                throw new ArgumentException("Unsupported type of matrix");
            }

            var title = SupportedMeasurements.Matrices[selectedMatrixIndex]?.GetXAxisTitle() ?? "";
            var yAxisTitle = SupportedMeasurements.Matrices[selectedMatrixIndex]?.GetYAxisTitle() ?? "";

            // The scale is looked up here by matrix Id, as OnChartScaleChanged stores it under
            // matrix Id, so both keys must agree for a saved scale to come back.
            var matrixScale = ScaleOperations?.GetMatrixScale(SupportedMeasurements.Matrices[selectedMatrixIndex].Id) ??
                              null;
            // A time X axis uses the saved matrix scale, or Seconds when none is stored. The enum
            // is cast to TimeKineticScaleType by its underlying value.
            var chartInfo = new ChartType
            {
                Id = "Chart1",
                Type = ChartTypeType.ScatterXY,
                LegendShow = false,
                TagKey = IsPreviewLayout ? "Position" : "Group,Position",
                TagSelection = TagSelection.Multi,
                Axis = new List<ChartTypeAxis>
                {
                    new ChartTypeAxis
                    {
                        Id = ChartTypeAxisID.X,
                        Type = ChartTypeAxisType.Lin,
                        Title = title,
                        NumberType =
                            SupportedMeasurements.Matrices[selectedMatrixIndex]?.XAxisType == AxisType.Time
                                ? ChartTypeAxisNumberType.Time
                                : ChartTypeAxisNumberType.Numeric,
                        NumberTypeSpecified = true,
                        TimeKineticScaleType = (TimeKineticScaleType) (matrixScale ?? MatrixXAxisTimeViewType.Seconds),
                        TimeKineticScaleTypeSpecified = true
                    },
                    new ChartTypeAxis
                    {
                        Id = ChartTypeAxisID.Y,
                        Type = ChartTypeAxisType.Lin,
                        Title = yAxisTitle
                    }
                }.ToArray(),
                Data = CreateViewModel().BuildChart(selectedContainerIndex, selectedMatrixIndex)
            };
            // The data is built on the calling thread; only the control update runs on the
            // dispatcher, and it is skipped if no chart control exists.
            Action updateChartCallback = () =>
            {
                chartControl?.InitializeFromChart(chartInfo);
            };
            InvokeOnDispatcher(updateChartCallback);
        }

        /// <summary>
        /// On the dispatcher thread the action runs synchronously. From other threads BeginInvoke
        /// only queues it, so the caller continues before it runs.
        /// </summary>
        private void InvokeOnDispatcher(Action action)
        {
            if (Dispatcher.Thread == Thread.CurrentThread)
            {
                action();
            }
            else
            {
                var opEndInvoke = Dispatcher.BeginInvoke(action);
            }
        }

        #endregion

        #region private static

        /// <summary>
        /// Items keep the matrix position in the full Matrices list, not in the filtered one. With
        /// container name C and matrix A at index 2, two containers give "C 1 A", three give "C 1
        /// A" and "C 1 - 3 A" (both with index 2), and one container gives just "A".
        /// </summary>
        private static IEnumerable<IndexedItem> EnumerateMatrixItems(
            SupportedMeasurements measurements,
            Containers<double> containers,
            Predicate<MatrixType> matrixFilter)
        {
            string containerName = ContainerNamingHelper.GetContainerName(
                measurements.UsePlexContainers,
                measurements.IsRack);
            foreach (var i in measurements.Matrices.Select((m, j) => new {measurement = m, index = j}))
            {
                if (!matrixFilter(i.measurement.Type))
                    continue;
                if (containers.NumContainers > 1)
                {
                    yield return new IndexedItem(
                        i.index, string.Format("{0} {1} {2}", containerName, 1, i.measurement.Name));
                    if (containers.NumContainers > 2)
                    {
                        yield return new IndexedItem(
                            i.index, string.Format("{0} {1} - {2} {3}", containerName, 1,
                                containers.NumContainers, i.measurement.Name));
                    }
                }
                else
                {
                    yield return new IndexedItem(i.index, i.measurement.Name);
                }
            }
        }

        /// <summary>
        /// On any exception the error is logged at debug level, false is returned, and matrices
        /// stays null.
        /// </summary>
        private bool TryParseMeasurements(string measurements, out Containers<double> matrices,
            Containers<double> sourceData, FieldContainers fieldDataSourceContainers)
        {
            matrices = null;
            try
            {
                var dataPointReferences = PositionHelpers.CreateDataPointReferences(sourceData);
                // The parser culture override is set only for this parse, and the finally block
                // clears it again even after a failure.
                PmcExtensions.SetParserLocalCultureOverride(cultureInfo);
                matrices = measurements.Parse(SupportedMeasurements, Layout, dataPointReferences, false, true);
                // When field containers are given, they are resized to the parsed position count
                // and then to the parsed container count.
                if (fieldDataSourceContainers != null)
                    fieldDataSourceContainers.ResizeMatrices(SupportedMeasurements, matrices.NumPositions);
                if (fieldDataSourceContainers != null)
                    fieldDataSourceContainers.ResizeContainers(SupportedMeasurements, matrices.Count);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Debug("Measurements parse exception.", ex);
                return false;
            }
            finally
            {
                PmcExtensions.SetParserLocalCultureOverride(null);
            }
        }

        #endregion
    }
}
