/*
 * Holds one static string enumerator that is shared process-wide and starts as null.
 */
using System.Collections.Generic;

namespace ReportExport
{
    internal sealed class StringEnumeratorHolder
    {
        internal static IEnumerator<string> Names;
    }
}
