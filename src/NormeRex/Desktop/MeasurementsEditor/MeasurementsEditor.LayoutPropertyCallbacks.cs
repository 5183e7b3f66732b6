/*
 * Static dependency-property callbacks and instance selection handlers that react to changes on
 * the editor by updating its cached state and then reloading it asynchronously. Each handler sets
 * fields such as layout, rowVisibility or a stored index before awaiting ReloadAsync, or
 * InitializeAsync for a plate layout change, so the reload runs on the new state. The selection
 * handlers return early while a guard flag is set or when the index is unchanged, so repeated
 * events do not trigger extra reloads.
 */
using System.Linq;
using System.Windows;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Rack;

#region Aliases
using ContainersType = NormeRex.Data.Pmc.Containers<double>;
#endregion

namespace NormeRex.Desktop.MeasurementsEditor
{
    public partial class MeasurementsEditor
    {
        internal static async void OnPlateLayoutPropertyChanged(DependencyObject oChanged, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)oChanged;

            // Need to re-create everything since the layout details have changed.
            editor.layout = ((BaseLayout)e.NewValue).ToLayoutSequence(editor.Containers?.NumPositions ?? -1);
            // Resets the stored visibility of the plate, chart and field tabs before
            // InitializeAsync rebuilds the editor.
            editor.rowVisibility[PlateTabIndex] = editor.rowVisibility[ChartTabIndex] = editor.rowVisibility[FieldTabIndex] = false;
            await editor.InitializeAsync();
        }

        internal static async void OnLayoutDetailsPropertyChanged(DependencyObject oChanged, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)oChanged;

            if (!editor.IsMultipleFieldPlateView)
            {
                // Outside multi-field view only the first field container is kept; with Count 4,
                // RemoveRange(1, 3) leaves one, and UpdateItemControls runs only when something
                // was removed.
                if (editor.FieldContainers?.Count > 1)
                {
                    editor.FieldContainers.RemoveRange(1, editor.FieldContainers.Count - 1);
                    editor.UpdateItemControls();
                }
            }

            await editor.ReloadAsync();
        }

        internal static async void OnContainersPropertyChanged(DependencyObject oChanged, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)oChanged;

            // While suppressPlateViewChange is set, nothing is updated or reloaded.
            if (editor.suppressPlateViewChange)
                return;

            if (!editor.IsMultiplePlateView)
            {
                if (editor.Containers?.Count > 1)
                {
                    // SetCurrentValue can re-enter this callback, but the new set holds one
                    // container with the same matrix names, so a nested call skips this branch.
                    editor.SetCurrentValue(ContainersProperty, new ContainersType(editor.Containers.First(), editor.Containers.NamesOfMatrices));
                }
            }

            editor.UpdateContainerVisibility();
            editor.UpdatePlateComboItems();
            editor.UpdateItemControls();
            editor.UpdateContainerComboItems();
            await editor.ReloadAsync();
        }

        internal static async void OnWellMeasurementsPropertyChanged(DependencyObject oChanged, DependencyPropertyChangedEventArgs e)
        {
            await ((MeasurementsEditor)oChanged).ReloadAsync();
        }

        internal static async void OnWellMeasurementsResetPropertyChanged(DependencyObject oChanged, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)oChanged;

            // The source tab is marked hidden and applied at once, before the reload.
            editor.rowVisibility[SourceTabIndex] = false;
            editor.UpdateSourceTabVisibility();
            await editor.ReloadAsync();
        }

        private async void OnFieldTabPlateComboSelectionChanged(object oSender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (isPreviewing)
                return;

            // A null selector counts as index 0; an unchanged index causes no reload.
            int index = containerSelector?.SelectedIndex ?? 0;
            if (containerIndex == index)
                return;

            containerIndex = index;
            // Switching containers resets the field container selection.
            SelectedFieldContainerIndexes = Charting.SelectionIndexes.Items;
            rowVisibility[FieldTabIndex] = false;
            await ReloadAsync();
        }

        private async void OnPlateTabMatrixComboSelectionChanged(object oSender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (isSelectionSyncing)
                return;

            int index = plateMatrixSelectionCombo?.SelectedIndex ?? 0;
            if (plateSelectedIndex.Equals(index))
                return;

            plateSelectedIndex = index;
            rowVisibility[PlateTabIndex] = false;
            await ReloadAsync();
        }

        private async void OnPlateTabPlateComboSelectionChanged(object oSender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (isChartRefreshing)
                return;

            // The index comes from decimalSeparatorComboBox and is kept in decimalSeparatorIndex;
            // only the plate tab's visibility is reset.
            int index = decimalSeparatorComboBox?.SelectedIndex ?? 0;
            if (decimalSeparatorIndex.Equals(index))
                return;

            decimalSeparatorIndex = index;
            rowVisibility[PlateTabIndex] = false;
            await ReloadAsync();
        }

        private async void OnRefresh(object oSender)
        {
            await ReloadAsync();
        }
    }
}
