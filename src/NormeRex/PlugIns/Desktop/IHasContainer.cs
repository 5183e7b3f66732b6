namespace NormeRex.PlugIns.Desktop
{
    /// <summary>
    /// An element (window, control) that gives access to the dependency container.
    /// </summary>
    public interface IHasContainer
    {
        IDependencyContainer Container { get; }
    }
}
