namespace NormeRex.PlugIns.Interfaces.Desktop
{
    /// <summary>
    /// Defines an ISelectableItem interface for use with comboboxes and lists.
    /// </summary>
    public interface ISelectableItem
    {
        string DisplayName { get; }

        string Value { get; }

        /// <summary>
        /// Colour is used only when HasColour is true.
        /// </summary>
        bool HasColour { get; }

        string Colour { get; }
    }
}
