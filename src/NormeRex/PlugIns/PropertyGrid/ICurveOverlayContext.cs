/*
 * Transform analysis context that also supplies integer-keyed transform curves and a curve-fit
 * folder.
 */
namespace NormeRex.PlugIns.PropertyGrid
{
    public interface ICurveOverlayContext : ITransformAnalysisContext
    {
        ISelectableValue<int>[] GetTransformCurves();
        string CurveFitFolder { get; }
    }
}
