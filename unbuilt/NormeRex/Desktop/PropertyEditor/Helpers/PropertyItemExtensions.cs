/*
 * Finds the bound property behind a property grid item by asking its selected
 * GenericPropertyProviderObject to match the item's PropertyInformation; a null item or another
 * kind of selected object gives null.
 */
namespace NormeRex.Desktop.PropertyEditor.Helpers
{
  using Core;
  using CustomProperties;
  using Syncfusion.Windows.PropertyGrid;

  internal static class PropertyItemExtensions
  {
      #region Extension Methods

      public static BoundPropertyBase GetCustomProperty(this PropertyItem propertyItem)
      {
          var provider = propertyItem?.SelectedObject as GenericPropertyProviderObject;
          return provider?.GetMatchingProperty(propertyItem.PropertyInformation);
      }

      #endregion
  }
}
