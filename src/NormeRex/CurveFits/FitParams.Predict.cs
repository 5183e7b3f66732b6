using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.Fits.Compiled;

namespace NormeRex.CurveFits
{
  public partial class FitParams
  {
    /// <summary>What the values to calculate are: x values (1, giving y) or y values (2, giving x).</summary>
    public enum PredictInput
    {
      x = 1,
      y = 2
    }

    public static bool IsFitUserDefined(CurveFitBase fit)
    {
      return fit is UserDefined || fit is UserDefinedCompiled;
    }
  }
}
