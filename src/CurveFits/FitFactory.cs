/*
 * FitAndCalc returns an empty string whatever arguments it gets, and FitTest has an empty body.
 */
namespace CurveFits
{
    public class FitFactory
    {
        public static string FitAndCalc(string fitMethod, string weight, string data, int valuesAre, string toCalculate, double minX, double maxX, bool isXAxisLog)
        {
            return "";
        }

        public static void FitTest()
        {
        }
    }
}
