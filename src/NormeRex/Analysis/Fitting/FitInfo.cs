using System.Collections.Generic;
using NormeRex.CurveFits.BestFit;
using NormeRex.Data;
using NormeRex.Data.Xml;
using BestFitSearch = NormeRex.Data.Xml.BestFitSearch;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Fitting
{
    /// <summary>
    /// Holds information about the curve fit: which fit was used in the most recent fit.
    /// It also tries to hold enough information about the fit so that another fit can be generated
    /// with the same fit parameters.
    /// </summary>
    public class FitInfo : IFitInfo
    {
        private string m_fitMethodName;

        public FitInfo()
        {
            
        }

        #region properties

        public double FitParameterConfidenceInterval { get; set; }

        public string FitMethodString { get; set; }

        /// <summary>
        /// Nullable, so a fit with no recorded method can be told apart from any FitMethod value.
        /// </summary>
        public FitMethod? UsedFitMethod { get; set; }

        public string FitMethodDisplayName
        {
            get
            {
                // An explicitly set display name wins; an empty string counts as unset, so the
                // name falls back to one derived from FitMethodString.
                if (!string.IsNullOrEmpty(m_fitMethodName)) return m_fitMethodName;
                // Derived example: "FourParameterLogistic" would show as "Four Parameter
                // Logistic", assuming the extension splits before each capital.
                return FitMethodString.AddSpacingBeforeCapitalLetters();
            }
            set { m_fitMethodName = value; }
        }

        /// <summary>
        /// A string describing the mathematical type of weighting used (e.g. weight by 1/x, 1/y, ...)
        /// </summary>
        public string WeightMethodStr { get; set; }

        public CurveFitWeightMethod WeightMethod
        {
            // Re-parsed from WeightMethodStr on every read and has no setter, so to change the
            // weighting, set WeightMethodStr.
            get { return FitHelper.GetWeightMethod(WeightMethodStr); }
        }

        /// <summary>
        /// A string containing the equation, in terms of y, to calculate x.
        /// </summary>
        public string EquationInverse { get; set; }

        /// <summary>
        /// Scored list of best fits.  This list may be null or empty, indicating best fit wasn't used for curve fitting.
        /// It should enough information about the selected fit to allow the user
        /// to refit the data with BestFit again or with the specific fit used.
        /// </summary>
        public IReadOnlyList<ScoredFitResult> BestFitResults { get; set; }

        public BestFitSearch BestFitSearch { get; set; }

        #endregion
    }
}
