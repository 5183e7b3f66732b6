/*
 * Sets up the measurements editor and redraws its field and plate layouts. Initialization clears
 * the container-id and plate row flags, fills the container, kinetic, plate and matrix combo
 * boxes, reloads, then refreshes headers and the container view. The toggle handlers clear the
 * plate flag before reloading. LayoutChanged and MeasurementsLayoutChanged validate the layout,
 * containers and supported measurements, publish an error summary when something is missing, and
 * otherwise redraw under a progress notification and set their row flag, which later calls check
 * to skip another redraw.
 */
namespace NormeRex.Desktop.MeasurementsEditor
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    public partial class MeasurementsEditor : NormeRex.Desktop.Controls.DiCustomControl, Charting.IContainerSelector, IDisposable
    {
        #region "Initialization"
        private static async void InitializeEditor(DependencyObject control)
        {
            var editor = (MeasurementsEditor)control;
            // Clearing the plate flag here is what later lets MeasurementsLayoutChanged redraw,
            // since it returns early while that flag is true or absent.
            editor.rowVisibility[ContainerIdsTabIndex] = editor.rowVisibility[PlateTabIndex] = false;
            await editor.InitializeAsync();
            editor.UpdateContainerHeaders();
            editor.UpdateRowLabelText();
            editor.UpdateChartHeader();
            editor.ContainerCollection.Refresh();
        }

        async Task InitializeAsync()
        {
            // When hidden, nothing is loaded, yet InitializeEditor still goes on to update headers
            // and refresh the container view.
            if (!IsVisible)
            {
                return;
            }

            UpdateContainerTab();
            UpdateContainerComboItems();
            UpdateKineticComboItems();
            UpdatePlateComboItems();
            UpdateMatrixComboItems();
            await ReloadAsync();
        }
        #endregion
        #region "Event Handlers"
        private async void FieldToggle_Click(object sender, RoutedEventArgs e)
        {
            isSyncingTabs = fieldToggle.IsChecked.Value;
            // Resetting the plate flag before reloading lets the plate layout be redrawn against
            // the new field setting.
            rowVisibility[PlateTabIndex] = false;
            await ReloadAsync();
        }

        private async void PlateListViewButton_Click(object sender, RoutedEventArgs e)
        {
            rowVisibility[PlateTabIndex] = false;
            isRefreshing = plateListViewButton.IsChecked.Value;
            await ReloadAsync();
        }
        #endregion
        #region "Container Property Changed Handlers"
        async Task RedrawFieldLayoutWithProgress()
        {
            // The progress scope stays open until both the UI-thread redraw call and the forced
            // collection have returned.
            using (await ProgressNotification.RunAsync(true))
            {
                RunOnUiThread(RedrawFieldLayout);
                GC.Collect();
            }
        }

        internal async Task RedrawMeasurementsLayoutWithProgress()
        {
            using (await ProgressNotification.RunAsync(true))
            {
                RunOnUiThread(RedrawMeasurementsLayout);
                GC.Collect();
            }
        }

        async Task LayoutChanged()
        {
            this.HasPadViewErrors = false;
            this.PadViewErrorSummary = string.Empty;

            // A true field flag means the field layout was already drawn, so the redraw is
            // skipped; a missing key counts as not drawn.
            if (rowVisibility.ContainsKey(FieldTabIndex) &&
                rowVisibility[FieldTabIndex])
            {
                return;
            }

            if (Layout == null)
            {
                HasPadViewErrors = true;
                PadViewErrorSummary = LayoutErrorMessage;
                return;
            }

            // Because && binds tighter than ||, a null SupportedMeasurements raises the error even
            // when containers exist; otherwise the error needs both container sources to be null
            // or empty.
            if ((this.FieldContainers == null ||
                 !this.FieldContainers.Any()) &&
                (Containers == null ||
                 !Containers.Any()) ||
                SupportedMeasurements == null)
            {
                HasPadViewErrors = true;
                PadViewErrorSummary = MeasurementsErrorMessage;
                return;
            }

            // No error is reported here and the flag stays false, so a later call can still draw
            // once the editor exists.
            if (dataFieldEditor == null)
            {
                return;
            }

            await RedrawFieldLayoutWithProgress();
            rowVisibility[FieldTabIndex] = true;
        }

        async Task MeasurementsLayoutChanged()
        {
            this.HasPadViewErrors = false;
            this.PadViewErrorSummary = string.Empty;

            // Unlike the field check, a missing key also returns, so this redraw runs only after
            // something has explicitly set the plate flag to false.
            if (!rowVisibility.ContainsKey(PlateTabIndex) ||
                rowVisibility[PlateTabIndex])
            {
                return;
            }

            if (Layout == null)
            {
                HasPadViewErrors = true;
                PadViewErrorSummary = LayoutErrorMessage;
                return;
            }

            if ((this.FieldContainers == null ||
                 !this.FieldContainers.Any()) &&
                (Containers == null ||
                 !Containers.Any()) ||
                SupportedMeasurements == null)
            {
                HasPadViewErrors = true;
                PadViewErrorSummary = MeasurementsErrorMessage;
                return;
            }

            if (gridView == null)
            {
                return;
            }

            await RedrawMeasurementsLayoutWithProgress();
            // The flag is set only after the redraw has completed.
            rowVisibility[PlateTabIndex] = true;
        }
        #endregion
    }
}
