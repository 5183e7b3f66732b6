/*
 * Read-only view of a fit's settings and outcome: the fit method as string, enum and display name,
 * the weight method as token and enum, the inverse equation, the confidence interval, and the
 * best-fit search with its scored results.
 */
using NormeRex.CurveFits.BestFit;
using NormeRex.Data.Xml;
using BestFitSearch = NormeRex.Data.Xml.BestFitSearch;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Fitting
{
    public interface IFitInfo
    {
        double FitParameterConfidenceInterval { get; }
        string FitMethodString { get; }
        FitMethod? UsedFitMethod { get; }
        string FitMethodDisplayName { get; }
        string WeightMethodStr { get; }
        CurveFitWeightMethod WeightMethod { get; }
        string EquationInverse { get; }

        IReadOnlyList<ScoredFitResult> BestFitResults { get; }
        BestFitSearch BestFitSearch { get; }
    }
}
