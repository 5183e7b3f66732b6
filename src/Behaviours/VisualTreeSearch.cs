/*
 * Searches a visual tree depth first for an element whose runtime type is exactly T, not a
 * subclass, and whose Name matches when one is given. Templates are applied on the way so
 * templated parts can be found.
 */
using System.Windows;
using System.Windows.Media;

namespace Behaviours
{
    internal static class VisualTreeSearch
    {
        public static T FindVisualChild<T>(this Visual depObj, int limit = 0, string childName = "") where T : Visual
        {
            if (depObj == null)
                return null;
            if (depObj.GetType() == typeof(T))
                if (depObj is FrameworkElement el && (string.IsNullOrEmpty(childName) || el.Name == childName)) 
                    return el as T;
            
            var visual = (Visual)null;
            if (depObj is FrameworkElement frameworkElement) 
                frameworkElement.ApplyTemplate();

            var index = 0;
            // Only children whose subtree yields a match are counted. With limit 1, the first
            // match raises index to 1 and the second breaks out. If the loop ends without
            // breaking, the last child's result is returned, and it may be null.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); ++i)
            {
                visual = (VisualTreeHelper.GetChild(depObj, i) as Visual).FindVisualChild<T>(limit, childName);
                if (visual == null) continue;
                if (index == limit)
                    break;
                ++index;
            }

            return visual as T;
        }
    }
}
