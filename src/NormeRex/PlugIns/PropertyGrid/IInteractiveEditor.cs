namespace NormeRex.PlugIns.PropertyGrid
{
    /// <summary>
    /// A property editor that can be activated (opened for input) by the property grid.
    /// </summary>
    public interface IInteractiveEditor
    {
        void Activate();
    }
}
