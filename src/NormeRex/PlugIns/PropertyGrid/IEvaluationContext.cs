/*
 * Bundles a dialog session manager, a transform analysis context and a transform index.
 */
namespace NormeRex.PlugIns.PropertyGrid
{
    public interface IEvaluationContext
    {
        IDialogSessionManager SessionManager { get; }
        ITransformAnalysisContext TransformContext { get; }
        int UTransformIndex { get; }
    }
}
