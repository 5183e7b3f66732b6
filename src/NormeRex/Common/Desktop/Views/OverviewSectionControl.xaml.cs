/*
 * Switches the main grid row between content sizing and filling the remaining space, depending on
 * whether the resources grid is collapsed; this is rechecked on each size change of the control
 * and each visibility change of that grid.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace NormeRex.Common.Desktop.Views
{
    public partial class OverviewSectionControl
    {
        public OverviewSectionControl()
        {
            InitializeComponent();
        }

        private void OverviewSectionControl_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateRowSizes();
        }

        private void ResourcesGrid_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateRowSizes();
        }

        /// <summary>
        /// Only Collapsed counts as hidden: a Hidden grid keeps star sizing with its 150-unit
        /// minimum, while a collapsed grid lets the row shrink to its content.
        /// </summary>
        private void UpdateRowSizes()
        {
            if (ResourcesGrid.Visibility == Visibility.Collapsed)
            {
                MainGridRow.Height = new GridLength(1, GridUnitType.Auto);
                MainGridRow.MinHeight = 0;
            }
            else
            {
                MainGridRow.Height = new GridLength(1, GridUnitType.Star);
                MainGridRow.MinHeight = 150;
            }
        }
    }
}
