/*
 * Sets up NonLinearFitBase with the data, optional weights and an ExponentialBasicCurve built from
 * the same data; parameter confidence intervals are unsupported.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class ExponentialBasic : NonLinearFitBase
    {
        public ExponentialBasic(CurveFitData data, Weights weights = null) : base(data, new ExponentialBasicCurve(data), weights)
        { }

        protected override bool IsParameterConfidenceIntervalSupported
        {
            get { return false; }
        }
    }
}
