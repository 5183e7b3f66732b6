/*
 * Returns the RuntimeTypeHandle of the Aspose.Slides MarkerStyleType enum, which typeof resolves
 * at compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class MarkerStyleHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Slides.Charts.MarkerStyleType).TypeHandle;
        }
    }
}
