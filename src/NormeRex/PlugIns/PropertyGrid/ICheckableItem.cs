/*
 * Adds a settable selection flag to a selectable item with colour.
 */
namespace NormeRex.PlugIns.PropertyGrid
{
    public interface ICheckableItem : ISelectableItem
    {
        bool IsSelected { get; set; }
    }
}
