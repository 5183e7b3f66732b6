/*
 * A static helper with one factory for curve-fit out-of-range labels.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal static class TransformGenerationUtility
    {
        public static CurveFitOutOfRange GetDefaultOutOfRangeSettings()
        {
            // Returns a new object on every call, labelling results above the curve "> Curve" and
            // results below it "< Curve".
            return new CurveFitOutOfRange
            {
                Above = new CurveFitOutOfRangeLabel
                {
                    Result = "> Curve"
                },
                Below = new CurveFitOutOfRangeLabel
                {
                    Result = "< Curve"
                }
            };
        }
    }
}
