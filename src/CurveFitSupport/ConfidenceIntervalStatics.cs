using NormeRex.CurveFits.Data;

namespace CurveFitSupport
{
    /// <summary>
    /// The confidence interval of fit parameters for which none is computed.
    /// </summary>
    internal static class ConfidenceIntervalStatics
    {
        public static ConfidenceInterval ConfidenceIntervalSlot => ConfidenceInterval.Empty();
    }
}
