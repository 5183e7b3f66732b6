using System.Windows;
using System.Windows.Controls;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    /// <summary>
    /// A tree view's selected item as a bindable attached property (TreeView.SelectedItem cannot be bound to a source):
    /// each selection the user makes in the tree is written to it, and its two-way binding hands it to the view model.
    /// </summary>
    public static class TreeViewSelection
    {
        /// <summary>
        /// The default differs from any bound value, so the first value the binding gives hooks the tree.
        /// </summary>
        private static readonly object NotBound = new object();

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.RegisterAttached(
            "SelectedItem", typeof(object), typeof(TreeViewSelection),
            new FrameworkPropertyMetadata(NotBound, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static object GetSelectedItem(TreeView treeView) => treeView.GetValue(SelectedItemProperty);

        public static void SetSelectedItem(TreeView treeView, object value) => treeView.SetValue(SelectedItemProperty, value);

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Removed before it is added, so the tree is hooked once however often the value changes.
            var treeView = (TreeView)d;
            treeView.SelectedItemChanged -= OnTreeSelectedItemChanged;
            treeView.SelectedItemChanged += OnTreeSelectedItemChanged;
        }

        private static void OnTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SetSelectedItem((TreeView)sender, e.NewValue);
        }
    }
}
