/*
 * Returns the RuntimeTypeHandle of the Aspose.Cells ChartMarkerType enum, which typeof resolves at
 * compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class ChartMarkerTypeHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Cells.Charts.ChartMarkerType).TypeHandle;
        }
    }
}
