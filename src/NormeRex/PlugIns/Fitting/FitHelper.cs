/*
 * Converts curve-fit weight and fit-method enum values to and from the strings used to store,
 * match and show them. GetWeightMethod inverts GetWeightMethodString by calling it for each
 * candidate, and GetFitMethodFromFactoryStringMethod inverts GetFitBaseQualifiedName the same way,
 * so renaming a value in the forward method changes what the reverse accepts. BuildJson renders a
 * user-defined method as text, and GetWeight builds a Weights object from fit settings and a
 * weight token.
 */
using NormeRex.CurveFits;
using NormeRex.CurveFits.BestFit;
using NormeRex.Data;
using NormeRex.Data.Xml;
using Method = NormeRex.Data.Xml.Method;
using System;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Fitting
{
    public static class FitHelper
    {
        /// <summary>
        /// Returns the short token for a weight method. None and any value not listed give an empty
        /// string, and GetWeightMethod maps that back to None.
        /// </summary>
        public static string GetWeightMethodString(CurveFitWeightMethod weightMethod)
        {
            switch (weightMethod)
            {
                case CurveFitWeightMethod.OneOverConcentration:
                    return "1/x";
                case CurveFitWeightMethod.OneOverConcentrationSquared:
                    return "1/x2";
                case CurveFitWeightMethod.OneOverReading:
                    return "1/y";
                case CurveFitWeightMethod.OneOverReadingSquared:
                    return "1/y2";
                case CurveFitWeightMethod.ConcentrationSquared:
                    return "x2";
                case CurveFitWeightMethod.ReadingSquared:
                    return "y2";
                case CurveFitWeightMethod.None:
                default:
                    return string.Empty;
            }
        }

        public static CurveFitWeightMethod GetWeightMethod(string weightMethod)
        {
            // Null becomes empty, and "²" becomes "2" before lowercasing, so "1/X²" reads as
            // "1/x2". Surrounding spaces are not removed, so " 1/x" matches no token.
            var weightMethodStr = weightMethod?.Replace("²", "2").ToLower() ?? string.Empty;

            if (GetWeightMethodString(CurveFitWeightMethod.OneOverConcentration) == weightMethodStr)
            {
                return CurveFitWeightMethod.OneOverConcentration;
            }

            if (GetWeightMethodString(CurveFitWeightMethod.OneOverConcentrationSquared) == weightMethodStr)
            {
                return CurveFitWeightMethod.OneOverConcentrationSquared;
            }

            if (GetWeightMethodString(CurveFitWeightMethod.OneOverReading) == weightMethodStr)
            {
                return CurveFitWeightMethod.OneOverReading;
            }

            if (GetWeightMethodString(CurveFitWeightMethod.OneOverReadingSquared) == weightMethodStr)
            {
                return CurveFitWeightMethod.OneOverReadingSquared;
            }
            
            if (GetWeightMethodString(CurveFitWeightMethod.ConcentrationSquared) == weightMethodStr)
            {
                return CurveFitWeightMethod.ConcentrationSquared;
            }

            if (GetWeightMethodString(CurveFitWeightMethod.ReadingSquared) == weightMethodStr)
            {
                return CurveFitWeightMethod.ReadingSquared;
            }

            // Empty input lands here too, because every token compared above is non-empty.
            return CurveFitWeightMethod.None;

        }

        /// <summary>
        /// Builds a single-quoted, JSON-like string. Take a method with Expression "k" and one
        /// estimate with Name "a", Expression "1", empty Max and Min "0". The result is
        /// {userdefined:{'Estimates':[{'Name':'a','Expression':'1','Min':'0'}],'Expression':'k'}}.
        /// When Max is present, it comes before Min.
        /// </summary>
        public static string BuildJson(this Method bestFitMethod)
        {
            var estimatesList = new List<string>();
            if (bestFitMethod.Estimate != null)
            {
                foreach (var methodEstimate in bestFitMethod.Estimate)
                {
                    var estimate = "{";
                    estimate += "'Name':'" + methodEstimate.Name + "'";
                    estimate += ",'Expression':'" + methodEstimate.Expression + "'";
                    if (!string.IsNullOrEmpty(methodEstimate.Max))
                    {
                        estimate += ",'Max':'" + methodEstimate.Max + "'";
                    }
                    if (!string.IsNullOrEmpty(methodEstimate.Min))
                    {
                        estimate += ",'Min':'" + methodEstimate.Min + "'";
                    }
                    estimate += "}";

                    estimatesList.Add(estimate);
                }
            }

            // Each entry is at least "{...}", so the joined text is empty only when Estimate is
            // null or has no items. In that case the Estimates key is left out.
            var estimates = string.Join(",", estimatesList);

            if (!string.IsNullOrEmpty(estimates))
            {
                return "{userdefined:{'Estimates':[" + estimates + "],'Expression':'" + bestFitMethod.Expression + "'}}";
            }

            return "{userdefined:{'Expression':'" + bestFitMethod.Expression + "'}}";
        }

        /// <summary>
        /// Gives the name the factory uses for a fit method. Item4PL becomes "4PL", and the four
        /// spline values get spelled-out names. Every other value, including Polynomial and
        /// UserDefined, keeps its enum name.
        /// </summary>
        public static string GetFitBaseQualifiedName(FitMethod fitMethod)
        {
            var name = fitMethod.ToString();

            switch (fitMethod)
            {
                case FitMethod.Item4PL:
                case FitMethod.Item5PL:
                case FitMethod.Polynomial:
                case FitMethod.UserDefined:
                    // Strips "Item" from the enum name ("Item4PL" is the factory's "4PL").
                    name = name.Replace("Item", "");
                    break;
                case FitMethod.Akima:
                    name = "Akima Cubic Spline";
                    break;
                case FitMethod.NaturalCubic:
                    name = "Natural Cubic Spline";
                    break;
                case FitMethod.SmoothedCubic:
                    name = "Smoothed Cubic Spline";
                    break;
                case FitMethod.SmoothingCubic:
                    name = "Smoothing Cubic Spline";
                    break;
            }

            return name;
        }

        /// <summary>
        /// Tries every enum value in turn and needs an exact, case-sensitive match. "4PL" yields
        /// Item4PL, while "Item4PL" or "4pl" yields null.
        /// </summary>
        public static FitMethod? GetFitMethodFromFactoryStringMethod(string methodStr)
        {
            var fitMethods = Enum.GetValues(typeof(FitMethod));

            foreach (var item in fitMethods)
            {
                var method = (FitMethod)item;
                if (FitHelper.GetFitBaseQualifiedName(method) == methodStr)
                {
                    return method;
                }
            }

            return null;
        }

        /// <summary>
        /// Spacing is added to the qualified name, not to the raw enum name, so the spline names
        /// arrive already spaced.
        /// </summary>
        public static string GetFitMethodStringForDisplaying(FitMethod fitMethod)
        {
            var name = GetFitBaseQualifiedName(fitMethod);
            return StringHelpers.AddSpacingBeforeCapitalLetters(name);
        }

        /// <summary>
        /// A null or empty token gives a default Weights. Infinity replacement is used only when
        /// the settings' resolution is not None and a replacement factor is specified. Otherwise
        /// the weights use InfinityWeightResolution.None with a factor of 1.
        /// </summary>
        public static Weights GetWeight(this IFitSettings settings, string fitSettingsWeightMethodStr)
        {
            if (string.IsNullOrEmpty(fitSettingsWeightMethodStr))
            {
                return new Weights();
            }

            var weightInfinityResolution = settings.WeightInfinityResolution == CurveFitWeightInfinityResolution.None
                ? InfinityWeightResolution.None
                : InfinityWeightResolution.MaxFiniteMultipliedByFactor;

            if (weightInfinityResolution == InfinityWeightResolution.MaxFiniteMultipliedByFactor)
            {
                if (settings.WeightInfinityReplacementFiniteMaxFactorSpecified)
                {
                    return new Weights(fitSettingsWeightMethodStr, weightInfinityResolution,
                        settings.WeightInfinityReplacementFiniteMaxFactor);
                }
            }

            return new Weights(fitSettingsWeightMethodStr, InfinityWeightResolution.None, 1);
        }
    }
}
