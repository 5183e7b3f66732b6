/*
 * Applies Color's != operator, which also compares name and known-color state, so Color.Red
 * differs from FromArgb(255,255,0,0).
 */
using System.Drawing;

namespace ReportExport
{
    internal sealed class ColorNotEqual
    {
        internal static bool NotEqual(
            Color left,
            Color right
        )
        {
            return left != right;
        }
    }
}
