/*
 * Read-only fit choices: the log-axis flag, the fit method as nullable enum and as string, and the
 * weight method.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Fitting
{
    public interface IFitProperties
    {
        bool HasAxisLogTransform { get; }
        FitMethod? FitMethod { get; }
        string FitMethodStr { get; }
        CurveFitWeightMethod WeightMethod { get; }
    }
}
