/*
 * Resolves a grid item to its bound property by asking the selected GenericPropertyProviderObject
 * for the match to the item's property information.
 */
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Core;

namespace NormeRex.Desktop.Controls.Helpers
{
    internal static class PropertyItemExtensions
    {
        public static BoundPropertyBase GetCustomProperty(this IPropertyItem propertyItem)
        {
            // This returns null when the item is null or its selected object is not a
            // GenericPropertyProviderObject; in either case the argument is never read.
            var property = (propertyItem?.SelectedObject as GenericPropertyProviderObject)?.GetMatchingProperty(
                propertyItem.PropertyInformation);
            return property;
        }
    }

}
