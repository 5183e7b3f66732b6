/*
 * Keeps the resources row sized to the resources grid. Whenever the control resizes or the grid's
 * visibility changes, the row shrinks to auto height when the grid is collapsed, and otherwise
 * takes the remaining star space with a 150-unit minimum.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Controls
{
    public partial class Overview : UserControl
    {
        public Overview()
        {
            InitializeComponent();
        }

        private void OverviewSectionControl_OnSizeChanged(object sender, SizeChangedEventArgs e) => CheckResourcesGridVisibility();

        private void ResourcesGrid_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) => CheckResourcesGridVisibility();

        private void CheckResourcesGridVisibility()
        {
            // Tests the grid's own Visibility, so a Hidden grid still gets the star row and its
            // minimum.
            if (resourcesGrid.Visibility == Visibility.Collapsed)
            {
                resourcesRow.Height = new GridLength(1, GridUnitType.Auto);
                resourcesRow.MinHeight = 0;
            }
            else
            {
                resourcesRow.Height = new GridLength(1, GridUnitType.Star);
                resourcesRow.MinHeight = 150;
            }
        }
    }
}
