/*
 * Selectable value with an optional colour and a flag for its presence.
 */
namespace NormeRex.PlugIns.PropertyGrid
{
    public interface ISelectableItem : ISelectableValue
    {
        bool HasColour { get; }
        string Colour { get; }
    }
}
