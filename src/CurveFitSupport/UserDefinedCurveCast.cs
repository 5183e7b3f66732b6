using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace CurveFitSupport
{
    /// <summary>
    /// The curve of a user-defined fit is a UserDefinedCurve.
    /// </summary>
    internal static class UserDefinedCurveCast
    {
        public static UserDefinedCurve Cast(INonLinearCurve curve)
        {
            return (UserDefinedCurve)curve;
        }
    }
}
