/*
 * Maps curve fit weight methods to short display labels and exposes the lookup as an extension
 * method on the enum. The labels are built once by HTML-decoding strings, and the squared forms
 * append a character reference.
 */
using System.Collections.Generic;
using System.Web;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    public static class WeightsParser
    {
        /// <summary>
        /// A numeric character reference that HtmlDecode turns into its single character at the end
        /// of each squared label.
        /// </summary>
        private const string Square = "&#178;";

        /// <summary>
        /// Built once when the class is first used. Each key must be a distinct enum value, because
        /// a duplicate Add throws during type initialization. None maps to an empty label.
        /// </summary>
        private static readonly Dictionary<CurveFitWeightMethod, string> FriendlyNames = new Dictionary<CurveFitWeightMethod, string>
        {
            { CurveFitWeightMethod.OneOverX, HttpUtility.HtmlDecode("1/x") },
            { CurveFitWeightMethod.OneOverXSquared, HttpUtility.HtmlDecode($"1/x{Square}") },
            { CurveFitWeightMethod.OneOverY, HttpUtility.HtmlDecode("1/y") },
            { CurveFitWeightMethod.OneOverYSquared, HttpUtility.HtmlDecode($"1/y{Square}") },
            { CurveFitWeightMethod.XSquared, HttpUtility.HtmlDecode($"x{Square}") },
            { CurveFitWeightMethod.YSquared, HttpUtility.HtmlDecode($"y{Square}") },
            { CurveFitWeightMethod.None, string.Empty },
            // The same weightings under the names that FitHelper reads a curve's weighting by.
            { CurveFitWeightMethod.OneOverConcentration, HttpUtility.HtmlDecode("1/x") },
            { CurveFitWeightMethod.OneOverConcentrationSquared, HttpUtility.HtmlDecode($"1/x{Square}") },
            { CurveFitWeightMethod.OneOverReading, HttpUtility.HtmlDecode("1/y") },
            { CurveFitWeightMethod.OneOverReadingSquared, HttpUtility.HtmlDecode($"1/y{Square}") },
            { CurveFitWeightMethod.ConcentrationSquared, HttpUtility.HtmlDecode($"x{Square}") },
            { CurveFitWeightMethod.ReadingSquared, HttpUtility.HtmlDecode($"y{Square}") },
        };

        public static string GetWeightsMethodFriendlyName(this CurveFitWeightMethod x)
        {
            // The indexer throws KeyNotFoundException for any enum value that is not listed in the
            // table above.
            return FriendlyNames[x];
        }
    }
}
