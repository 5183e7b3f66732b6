/*
 * Sets up NonLinearFitBase with the data, a new FiveParameterLogisticCurve and optional weights,
 * and reports parameter confidence intervals as supported for this fit.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public class FiveParameterLogistic : NonLinearFitBase
    {
        public FiveParameterLogistic(CurveFitData data, Weights weights = null) : base(data, new FiveParameterLogisticCurve(), weights)
        { }

        protected override bool IsParameterConfidenceIntervalSupported
        {
            get { return true; }
        }
    }
}
