/*
 * Rebuilds the meta grid from Meta and caches its entries as long-name and value string pairs. It
 * runs only while the pad tab is visible, the grid exists and the meta tab is selected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NormeRex.Common.Desktop;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.LayoutGrid;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.Desktop.MeasurementsEditor
{
    /// <summary>
    /// Represents MeasurementsEditor Custom Control
    /// </summary>
    public partial class MeasurementsEditor : DiCustomControl, Charting.IContainerSelector, IDisposable
    {
        #region non-public methods

        private async Task CacheMeta()
        {
            if (padTabItem?.Visibility == Visibility.Visible && kineticGrid != null && mainTabControl?.SelectedIndex == MetaTabIndex)
            {
                kineticGrid.IsEnabled = false;

                // The using block disposes the awaited handle both when the two updates finish and
                // when one of them throws.
                using (await ProgressNotification.RunAsync(true)) 
                {
                    kineticGrid.UpdateMetaGrid(Meta);
                    // Interpolation turns a null Value into an empty string, and a null Meta sets
                    // MetaCells to null rather than to an empty list.
                    MetaCells = Meta?.Select(t => new Tuple<string, string>(t.LongName, $"{t.Value}")).ToList();
                }

                rowVisibility[MetaTabIndex] = true;
            }
        }

        #endregion
    }
}
