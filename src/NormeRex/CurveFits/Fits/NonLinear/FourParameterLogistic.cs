/*
 * Sets up NonLinearFitBase with the data, a new FourParameterLogisticCurve and optional weights,
 * and reports parameter confidence intervals as supported for this fit.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class FourParameterLogistic : NonLinearFitBase
    {
        public FourParameterLogistic(CurveFitData data, Weights weights = null) : base(data, new FourParameterLogisticCurve(), weights)
        { }

        protected override bool IsParameterConfidenceIntervalSupported
        {
            get { return true; }
        }
    }
}
