/*
 * Sets up NonLinearFitBase with the data, a new LangmuirAdsorptionIsothermCurve that takes no
 * data, and optional weights; parameter confidence intervals are unsupported.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class LangmuirAdsorptionIsotherm : NonLinearFitBase
    {
        public LangmuirAdsorptionIsotherm(CurveFitData data, Weights weights = null) : base(data, new LangmuirAdsorptionIsothermCurve(), weights)
        { }

        protected override bool IsParameterConfidenceIntervalSupported
        {
            get { return false; }
        }
    }
}
