/*
 * Declares three plain enum values, numbered 0 to 2 in order.
 */
namespace NormeRex.WebDesktopCommon.Layout
{
    public enum GroupNumbering
    {
        Absolute,
        Relative,
        AbsoluteExceptCalibrators
    }
}
