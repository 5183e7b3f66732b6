namespace NormeRex.PlugIns
{
    /// <summary>
    /// A plug-in that takes its services from a dependency container: 028's plug-in proxy gives it a new child
    /// container before each report build (072's MatrixTransform analysis plug-in).
    /// </summary>
    public interface IRequiresContainer
    {
        void InitializeContainer(IDependencyContainer container);
    }
}
