namespace NormeRex.PlugIns
{
    /// <summary>
    /// A plug-in that takes its services from a dependency container: AnalysisPlugInProxy gives it a new child
    /// container before each report build (the MatrixTransform analysis plug-in).
    /// </summary>
    public interface IRequiresContainer
    {
        void InitializeContainer(IDependencyContainer container);
    }
}
