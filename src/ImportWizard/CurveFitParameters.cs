/*
 * Lists the parameters a curve fit method produces, given its name and, for user-defined fits, an
 * equation. Names are normalized first. User-defined fits take coefficients from the equation
 * text, while other methods are built by CurveFitFactory and fitted once on a fixed sample to read
 * their parameters. Failures are logged and give an empty result.
 */
namespace ImportWizard
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using NormeRex.Data.Xml;
    using NormeRex.Common;
    using NormeRex.CurveFits.Utility;
    using NormeRex.CurveFits.Data;
    using NormeRex.CurveFits;

    internal static class CurveFitParameters
    {
        /// <summary>
        /// Six points on the line y = x, used only to run a fit so its parameters exist; the fitted
        /// values themselves are not returned.
        /// </summary>
        private static readonly CurveFitData SampleData = new CurveFitData(new[]
        {
            new CurveFitData.CurveFitDataPoint(1, 1),
            new CurveFitData.CurveFitDataPoint(2, 2),
            new CurveFitData.CurveFitDataPoint(3, 3),
            new CurveFitData.CurveFitDataPoint(4, 4),
            new CurveFitData.CurveFitDataPoint(5, 5),
            new CurveFitData.CurveFitDataPoint(6, 6)
        });

        public static IEnumerable<FitParameter> GetFitParameters(string fitMethodName, string equation)
        {
            string fitMethod = NormalizeFitMethod(fitMethodName);
            // Null or empty here covers a null name and every spline or point-to-point method.
            if (string.IsNullOrEmpty(fitMethod))
            {
                return Enumerable.Empty<FitParameter>();
            }

            try
            {
                if (fitMethod == string.Format("{0}", FitMethod.UserDefined))
                {
                    // An empty equation, or one that starts with "@[" and ends with "]", yields no
                    // parameters.
                    if (string.IsNullOrEmpty(equation) ||
                        Regex.IsMatch(equation, @"^@\[[\w\W]+\]$"))
                    {
                        return Enumerable.Empty<FitParameter>();
                    }

                    // Each coefficient becomes a parameter with an empty second argument and zeros
                    // for the rest.
                    return UserDefinedEquation
                        .Coefficients(equation, true, false).Select(coefficient => new FitParameter(coefficient, "", 0, 0));
                }

                var curveFit = CurveFitFactory.Create(fitMethod, (string)null, SampleData);
                curveFit.Fit();
                return curveFit.FitParameters;
            } catch (Exception exception)
            {
                Logger.Error("Fit Method was not recognized. Possible configuration issues.", exception);
                return Enumerable.Empty<FitParameter>();
            }
        }

        private static string NormalizeFitMethod(string fitMethodName)
        {
            // Names that are not FitMethod members, including null, are returned unchanged.
            if (!Enum.TryParse<FitMethod>(fitMethodName, out var parsedFitMethod))
            {
                return fitMethodName;
            }

            switch (parsedFitMethod)
            {
                case FitMethod.Item4PL:
                case FitMethod.Item5PL:
                    // For example "Item4PL" becomes "4PL".
                    return fitMethodName.Replace("Item", "");
                case FitMethod.CubicSplineNatural:
                case FitMethod.PointToPoint:
                case FitMethod.CubicSplineAkima:
                case FitMethod.CubicSplineSmoothed:
                case FitMethod.CubicSplineSmoothing:
                case FitMethod.NaturalCubic:
                    return null;
                default:
                    return fitMethodName;
            }
        }
    }
}
