using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    /// <summary>
    /// This class is an extension of the treeview that allows a treeview item
    /// to stretch it's width when items are expanded.
    /// </summary>
    public class StretchingTreeView : TreeView
    {
        /// <summary>
        /// An explicit parameterless constructor, so the control can be created from XAML.
        /// </summary>
        public StretchingTreeView()
        {
        }

        /// <summary>
        /// Overrides the presenter to return a stretchable tree.
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Top-level items must be the stretching type, or the first level would not stretch.
            return new StretchingTreeViewItem();
        }
    }

    /// <summary>
    /// Custom treeview item that can stretch when items are expanded.
    /// </summary>
    public class StretchingTreeViewItem : TreeViewItem
    {
        public StretchingTreeViewItem()
        {
            // The template's grid exists only after the item is loaded, so the columns are
            // adjusted here rather than in the constructor.
            this.Loaded += new RoutedEventHandler(this.StretchingTreeViewItem_Loaded);
        }

        /// <summary>
        /// Adjust the column removing the width star.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StretchingTreeViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            // An item whose template has produced no visual children is left unchanged.
            if (this.VisualChildrenCount <= 0)
            {
                return;
            }

            var grid = this.GetVisualChild(0) as Grid;

            // Only the expected three-column grid is changed; other templates are left alone, and
            // once a column is removed a later Loaded event sees two columns and does nothing.
            if (grid == null || grid.ColumnDefinitions.Count != 3)
            {
                return;
            }

            // Drops the last column and gives the middle one all the remaining width, so the
            // header fills the row.
            grid.ColumnDefinitions.RemoveAt(2);
            grid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
        }

        /// <summary>
        /// Overrides the container to this using an instance of this object.
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Nested items must also be this type, so stretching applies at every depth.
            return new StretchingTreeViewItem();
        }
    }
}
