/*
 * Sets the caller's System.Drawing Point through ref to its default, which is X=0 and Y=0.
 */
using System.Drawing;

namespace ReportExport
{
    internal sealed class PointReset
    {
        internal static void Reset(ref Point value)
        {
            value = default(Point);
        }
    }
}
