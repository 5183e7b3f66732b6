using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace NormeRex.Desktop.Tools
{
    /// <summary>
    /// Extension helpers for locating descendants and ancestors of a given type in the WPF visual
    /// and logical trees.
    /// </summary>
    public static class FrameworkElementExtensions
    {
        #region FindVisualChild
        /// <summary>
        /// Finds first visual child of type T.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject root)
            where T : DependencyObject
            => root.FindVisualTreeElements<T>().FirstOrDefault();

        /// <summary>
        /// Finds visual tree elements recursively (including the root node)
        /// </summary>
        public static IEnumerable<T> FindVisualTreeElements<T>(this DependencyObject root)
            where T : DependencyObject
        {
            if (root is null)
                yield break;

            // A matching node is returned without descending into it, so elements of type T nested
            // inside another T are never yielded.
            if (root is T matchingVisualElement)
            {
                yield return matchingVisualElement;
                yield break;
            }

            // Depth-first: each child's whole subtree is yielded before the next sibling is
            // visited.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                foreach (var matchingElement in child.FindVisualTreeElements<T>())
                    yield return matchingElement;
            }
        }
        #endregion
        #region ParentOfType

        /// <summary>
        /// Reads first parent from the visual tree of specified type.
        /// </summary>
        /// <typeparam name="T">Type of the parent</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="searchLogicalAncestorsOnly">If set to <c>true</c>, only logical parents are searched. Otherwise (default) visual trees are searched.</param>
        /// <returns>First parent or <c>null</c> if nothing is available</returns>
        public static T ParentOfType<T>(this FrameworkElement element, bool searchLogicalAncestorsOnly = false) where T : FrameworkElement
            => ParentOfType<T>(element, c => true, searchLogicalAncestorsOnly);

        /// <summary>
        /// Reads first parent from the visual tree of specified type and supporting specified conditions.
        /// </summary>
        /// <typeparam name="T">Type of the parent</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="searchLogicalAncestorsOnly">If set to <c>true</c>, only logical parents are searched. Otherwise (default) visual trees are searched.</param>
        /// <returns>First parent or <c>null</c> if nothing is available</returns>
        public static T ParentOfType<T>(this FrameworkElement element, System.Func<FrameworkElement, bool> whereCondition, bool searchLogicalAncestorsOnly = false) where T : FrameworkElement
        {
            // The starting element itself is never tested; the first candidate is its direct
            // parent.
            var parent = (DependencyObject)element;
            do
            {
                // Walk the Visual Tree searching for the specified Parent Type.
                parent = searchLogicalAncestorsOnly ? ((FrameworkElement)parent).Parent : VisualTreeHelper.GetParent(parent);
                // Stops at the first ancestor of type T that satisfies the condition, or with null
                // when the tree runs out.
                if (parent is null || (parent is T && whereCondition((FrameworkElement)parent)))
                    break;
            } while (true);

            return parent as T;
        }
        #endregion

        /// <summary>
        /// Gets the visual children of a particular type.
        /// </summary>
        public static IEnumerable<T> GetVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent is null)
                throw new ArgumentNullException(nameof(parent));

            // Breadth-first search: nearer descendants are yielded before deeper ones. The root
            // itself is never yielded.
            var queue = new Queue<DependencyObject>(new[] { parent });

            while (queue.Any())
            {
                var p = queue.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(p);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(p, i);
                    if (child is T matchingChild)
                        yield return matchingChild;

                    // Matching children are still enqueued, so matches nested inside other matches
                    // are also returned, unlike FindVisualTreeElements.
                    queue.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Gets the logical children of a particular type.
        /// </summary>
        public static IEnumerable<T> GetLogicalChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent is null)
                throw new ArgumentNullException(nameof(parent));

            var queue = new Queue<DependencyObject>(new[] { parent });
            while (queue.Any())
            {
                var p = queue.Dequeue();
                // LogicalTreeHelper can return plain objects such as strings; only
                // DependencyObject children are followed.
                foreach (var child in LogicalTreeHelper.GetChildren(p).OfType<DependencyObject>())
                {
                    if (child is T matchingChild)
                        yield return matchingChild;

                    queue.Enqueue(child);
                }
            }
        }
    }
}
