/*
 * Lays out items in equal-height rows by rebuilding the row definitions of the first Grid that
 * FindVisualTreeElements returns for this control. The rebuild runs on item changes, on panel
 * changes and on each render, so the rows follow the grid's children as they are at that moment.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NormeRex.Desktop.Tools;

namespace NormeRex.Desktop.Analysis.Controls
{
    public class GridItemsControl : ItemsControl
    {
        static GridItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridItemsControl),
                                                     new FrameworkPropertyMetadata(typeof(GridItemsControl)));
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            updateRows();
        }

        protected override void OnItemsPanelChanged(ItemsPanelTemplate oldItemsPanel, ItemsPanelTemplate newItemsPanel)
        {
            base.OnItemsPanelChanged(oldItemsPanel, newItemsPanel);
            updateRows();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            updateRows();
        }

        private void updateRows()
        {
            // If no Grid is found yet, for example before the panel exists, nothing happens until
            // a later call.
            var grid = this.FindVisualTreeElements<Grid>().FirstOrDefault();

            if (grid == null)
                return;

            // Rows are rebuilt from scratch with one star row per child. With 3 children, each row
            // gets a third of the height and child i goes to row i. With no children, the grid
            // ends up with no rows.
            grid.RowDefinitions.Clear();

            for (var i = 0; i < grid.Children.Count; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                Grid.SetRow(grid.Children[i], i);
            }
        }
    }
}
