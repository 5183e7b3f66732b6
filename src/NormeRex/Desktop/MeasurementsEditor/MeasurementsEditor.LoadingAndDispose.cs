/*
 * Handles this editor's read-only visual state, chart creation, lazy loading of each tab's content
 * and teardown. The rowVisibility dictionary, keyed by tab index, acts as a per-tab loaded flag.
 * ReloadAsync skips a tab whose flag is true, RunLoader sets the chart tab's flag after drawing,
 * and the field-tab toggle buttons clear that tab's flag so the next reload redraws it. When the
 * control is unloaded it disposes itself, detaching event handlers before disposing the child
 * controls.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using Charting;
using NormeRex.Common.Desktop;
using NormeRex.Desktop.Controls;

namespace NormeRex.Desktop.MeasurementsEditor
{
    public partial class MeasurementsEditor : DiCustomControl, IContainerSelector, IDisposable
    {
        #region Managed Resources
        /// <summary>
        /// Each control is null-checked, so this can run before those fields are assigned. The grid
        /// is enabled only when neither PadViewIsReadOnly nor IsReadOnly is set, and the field
        /// editor only when neither IsReadOnly nor IsFieldDataReadOnly is set.
        /// </summary>
        void SetVisualProperties()
        {
            if (padViewTextBox != null)
            {
                padViewTextBox.IsReadOnly = PadViewIsReadOnly;
            }

            if (padViewButtonsGrid != null)
            {
                padViewButtonsGrid.Visibility = PadViewIsReadOnly ? Visibility.Collapsed : Visibility.Visible;
            }

            if (gridView != null)
                gridView.IsEnabled = (!PadViewIsReadOnly && !IsReadOnly);

            if (dataFieldEditor != null)
                dataFieldEditor.IsEnabled = (!IsReadOnly && !IsFieldDataReadOnly);
        }

        ChartBuilder CreateViewModel()
        {
            // Containers goes both to the series builder and to the chart builder itself.
            return new ChartBuilder(new ChartSeriesBuilder(layout, IsPreviewLayout, Containers, SampleNames, Flags), Containers);
        }

        /// <summary>
        /// On the UI thread the action runs directly. From any other thread, Dispatcher.Invoke
        /// blocks the caller until the action has run on the UI thread.
        /// </summary>
        void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == Dispatcher.Thread)
                action();
            else
                Dispatcher.Invoke(action);
        }
        #endregion

        async void RunLoader()
        {
            if (Containers == null || !Containers.Any() || Layout == null || !HasAnyMatrix()) return;
            if (!EnsureChartAdded()) return;

            if (!IsChartAllowed || chartControl == null) return;
            // A negative plate index falls back to view 0, so -1 gives 0.
            var viewIdx = fieldPlateIndex < 0 ? 0 : fieldPlateIndex;

            // The progress scope is disposed once UpdateChart returns.
            using (await ProgressNotification.RunAsync(true))
                UpdateChart(viewIdx, selectedContainerItem.Index);

            // Marks the chart tab as loaded so ReloadAsync will not redraw it.
            rowVisibility[ChartTabIndex] = true;
        }

        async Task ReloadAsync()
        {
            if (mainTabControl == null) return;
            if (!IsVisibleInWindow()) return;

            var selectedIndex = mainTabControl.SelectedIndex;
            // A tab index with no dictionary entry counts as not loaded. Indices that match no
            // case below do nothing.
            if (rowVisibility.ContainsKey(selectedIndex) && rowVisibility[selectedIndex]) return;

            switch (selectedIndex)
            {
                case PadTabIndex:
                    UpdatePadText();
                    break;
                case PlateTabIndex:
                    UpdateContainerVisibility();
                    UpdateFieldPanelVisibility();
                    await MeasurementsLayoutChanged();
                    break;
                case FieldTabIndex:
                    UpdateContainerVisibility();
                    await LayoutChanged();
                    break;
                case ChartTabIndex:
                    UpdateContainerVisibility();
                    ReloadChartTabIfSelected();
                    break;
                case MetaTabIndex:
                    await CacheMeta();
                    break;
                case SourceTabIndex:
                    LoadMeasurementsSource();
                    break;
                case ContainerIdsTabIndex:
                    UpdateContainerHeaders();
                    MarkContainerHeadersLoaded();
                    break;
                default:
                    break;
            }
        }

        async void OnFieldColoringButtonClick(object sender, RoutedEventArgs e)
        {
            // Clearing the flag makes ReloadAsync rebuild the field tab, but only while that tab
            // is selected. IsChecked.Value throws if IsChecked is null.
            rowVisibility[FieldTabIndex] = false;
            isPadViewLoaded = fieldColoringButton.IsChecked.Value;
            await ReloadAsync();
        }

        async void OnFieldListViewButtonClick(object sender, RoutedEventArgs e)
        {
            rowVisibility[FieldTabIndex] = false;
            isLayoutChanging = fieldListViewButton.IsChecked.Value;
            await ReloadAsync();
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first stops a later Unloaded event from reaching this handler and
            // disposing again.
            Unloaded -= OnUnloaded;
            this.Dispose();
        }


        public void Dispose()
        {
            // Before each control is disposed, its handlers are removed, so it cannot call back
            // into this editor while being torn down.
            DataContext = ObjectHolder.Item;
            delayEngine.Elapsed -= OnPadTextChanged;
            autoRefreshTimer.Stop();
            mainTabControl?.Dispose();
            (kineticGrid as IDisposable)?.Dispose();
            if (chartControl != null)
            {
                chartControl.PointFlagChanged -= ChartControlOnPointFlagChanged;
                chartControl.ScaleChanged -= OnChartScaleChanged;
                chartControl.Dispose();
            }
            if (workbookView != null)
            {
                workbookView.ShowError -= SourceWorkbookOnShowError;
                workbookView.ActiveTabChanged -= SourceWorkbookOnActiveTabChanged;
                workbookView.Dispose();
            }
            ((IDisposable)gridView)?.Dispose();
            ((IDisposable)dataFieldEditor)?.Dispose();
            delayEngine?.Dispose();
            // Forces a full garbage collection after the controls are released.
            GC.Collect();
        }

        /// <summary>
        /// Stands in for a progress notification. Its scope does nothing on Dispose, so using
        /// blocks like the one in RunLoader run without showing any progress. RunAsync returns a
        /// task that has already completed.
        /// </summary>
        class NoOpProgressNotification : IProgressNotification
        {
            public IDisposable Run(bool immediately = false)
            {
                return new NoOpProgressScope();
            }

            public Task<IDisposable> RunAsync(bool immediately = false)
            {
                return Task.FromResult<IDisposable>(Run(immediately));
            }

            class NoOpProgressScope : IDisposable
            {
                public void Dispose()
                {
                }
            }
        }
    }
}
