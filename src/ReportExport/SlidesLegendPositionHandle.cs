/*
 * Returns the RuntimeTypeHandle of the Aspose.Slides Charts LegendPositionType enum, which typeof
 * resolves at compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class SlidesLegendPositionHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Slides.Charts.LegendPositionType).TypeHandle;
        }
    }
}
