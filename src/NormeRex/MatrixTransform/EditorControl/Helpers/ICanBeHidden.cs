using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    /// <summary>
    /// Used to tell us if a configuration item should be considered hidden to the calling code, which is controlled by the property on the configuration item itself.
    /// </summary>
    public interface ICanBeHidden
    {   
        /// <summary>
        /// Settable, so callers can hide or show an item through this flag.
        /// </summary>
        bool IsHidden { get; set; }
    }
}
