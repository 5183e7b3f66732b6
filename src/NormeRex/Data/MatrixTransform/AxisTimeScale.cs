/*
 * Time units for an axis, numbered 0 to 3 from smallest to largest.
 */
namespace NormeRex.Data.MatrixTransform {
    public enum AxisTimeScale {
        Milliseconds = 0,
        Seconds = 1,
        Minutes = 2,
        Hours = 3,        
    }
}
