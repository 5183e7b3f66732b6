/*
 * Returns the RuntimeTypeHandle of the Aspose.Cells LegendPositionType enum, which typeof resolves
 * at compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class LegendPositionHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Cells.Charts.LegendPositionType).TypeHandle;
        }
    }
}
