using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Common;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Utility;
using NormeRex.PlugIns.Transforms.FitTransform;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    /// <summary>
    /// Wrapper class used to provide additional information to aid in determining the coefficient parameters
    /// used in certain curve fits. This class relies on a stub XY data set to satisfy the CurveFitBase constructor 
    /// validation rules.  
    /// 
    /// This couples EditorControl with CurveFits is violation of layered dependencies.  This code is a temporary 
    /// implementaiton based upon previous implementation and should be replaced once we have moved to Unity.
    /// </summary>
    public static class FitTransformCoefficientsResolver
    {
        /// <summary>
        /// Six points on the line y = x exist only to pass CurveFitBase validation; the coefficient
        /// values fitted to them are not meaningful, only their names and count.
        /// </summary>
        private static readonly CurveFitData _curveFitStubData = new CurveFitData(new[]
        {
            new CurveFitData.CurveFitDataPoint(1.0d, 1.0d),
            new CurveFitData.CurveFitDataPoint(2.0d, 2.0d),
            new CurveFitData.CurveFitDataPoint(3.0d, 3.0d),
            new CurveFitData.CurveFitDataPoint(4.0d, 4.0d),
            new CurveFitData.CurveFitDataPoint(5.0d, 5.0d),
            new CurveFitData.CurveFitDataPoint(6.0d, 6.0d)
        });

        /// <summary>
        /// Resolves the provided fit method and returns an enumeration of FitParameters. The expressionString param
        /// will be used only when the supplied fitMethodString matches the "UserDefinedEquation" fit method.
        /// </summary>
        /// <param name="fitMethodString">The fit method for which to retrieve coefficients as a text string</param>
        /// <param name="expressionString">The user-defined equation</param>
        /// <returns>The array of calculated parameters for the provided fit method and expression</returns>
        public static IEnumerable<FitParameter> ResolveForCurveFit(string fitMethodString, string expressionString)
        {
            // Null means the method supports no constraints; an unparsed string passes through
            // unchanged.
            string supportedFitBaseQualifiedName = GetSupportedFitBaseQualifiedName(fitMethodString);

            // Fallback in case there is no supported fit method
            if (string.IsNullOrEmpty(supportedFitBaseQualifiedName))
                return Enumerable.Empty<FitParameter>();

            try
            {
                // Compares the enum member's name as text, so only the exact string
                // "UserDefinedEquation" takes this branch.
                if (supportedFitBaseQualifiedName == string.Format("{0}", Data.Xml.FitMethod.UserDefinedEquation))
                {
                    // empty expression or expression with macros will ring false here
                    if ((string.IsNullOrEmpty(expressionString) || Regex.IsMatch(expressionString, @"^@\[[\w\W]+\]$")))
                        return Enumerable.Empty<FitParameter>();

                    // The coefficient names come from parsing the expression alone; no fit is run
                    // for a user equation.
                    IEnumerable<string> coefficients = UserDefinedEquation.Coefficients(expressionString, true, false, true);

                    // Each coefficient becomes a FitParameter with an empty second argument and
                    // zeros for the numeric arguments.
                    return coefficients.Select(c => new FitParameter(c, "", 0, 0));
                }
                else
                {
                    // All fit methods other than UserDefinedEquation require the supportedFitBaseQualifiedName value

                    CurveFitBase curveFit = CurveFitFactory.Create(supportedFitBaseQualifiedName, null, _curveFitStubData, true, null);

                    // FitParameters is only filled by Fit, so returning before this call would
                    // give no parameters.
                    curveFit.Fit(); // Must call to generate the fit parameters

                    return curveFit.FitParameters;
                }
            }
            catch (Exception ex)
            {
                // We are not throwing to the caller because of the minimal impact this presents if the enumeration from the caller is empty
                Logger.Error("Fit Method was not recognized by Fit Constraints Editor. Possible configuration issues.", ex);
                // Any failure, including unknown fit names passed through unparsed, ends up as an
                // empty list after logging.
                return Enumerable.Empty<FitParameter>();
            }
        }

        #region Helper Methods

        /// <summary>
        /// Gets the name of the supported fit base class based upon the provided fit method string.
        /// </summary>
        /// <param name="fitString">The fit string in the config XML e.g. Linear.</param>
        /// <returns>The appropriate fit base name, or null when the fit method is not supported</returns>
        private static string GetSupportedFitBaseQualifiedName(string fitString)
        {
            Data.Xml.FitMethod fitEnum;

            // Unparseable names are returned as-is so CurveFitFactory can still try them; a
            // failure there is caught in the caller.
            if (!Enum.TryParse(fitString, out fitEnum)) 
                return fitString;

            switch (fitEnum)
            {
                // Both sigmoidal cases strip "Item" from the name before it is passed on as the
                // fit base name.
                case Data.Xml.FitMethod.HyperbolicSigmoidalUp:
                case Data.Xml.FitMethod.HyperbolicSigmoidalDown:
                    fitString = fitString.Replace("Item", "");
                    return fitString;
                case Data.Xml.FitMethod.Spline:
                case Data.Xml.FitMethod.SplineItem:
                case Data.Xml.FitMethod.LinearFirst2Points:
                case Data.Xml.FitMethod.Loglog:
                    //constraints are not supported for spline, -1 and loglog fit methods
                    return null;
                // Every other parsed method is passed on under its own name.
                default:
                    return fitString;
            }
        }
        #endregion
    }
}
