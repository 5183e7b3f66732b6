/*
 * Binding that names a context's collection property and its selected-index property.
 */
namespace NormeRex.PlugIns.PropertyGrid
{
    public interface ICollectionBinding : IBindingSourceBase
    {
        string CollectionPropertyName { get; }
        string SelectedIndexPropertyName { get; }
    }
}
