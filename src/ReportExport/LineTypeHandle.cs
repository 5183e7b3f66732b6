/*
 * Returns the RuntimeTypeHandle of the Aspose.Cells Drawing LineType enum, which typeof resolves
 * at compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class LineTypeHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Cells.Drawing.LineType).TypeHandle;
        }
    }
}
