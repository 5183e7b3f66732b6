/*
 * Holds one static enumerator over Aspose.Words runs that is shared process-wide and starts as
 * null.
 */
using System.Collections.Generic;

namespace ReportExport
{
    internal sealed class RunEnumeratorHolder
    {
        internal static IEnumerator<Aspose.Words.Run> Runs;
    }
}
