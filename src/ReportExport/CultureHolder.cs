/*
 * Holds one static CultureInfo that is shared by all callers and stays null until some code
 * assigns it.
 */
using System.Globalization;

namespace ReportExport
{
    internal sealed class CultureHolder
    {
        internal static CultureInfo Culture;
    }
}
