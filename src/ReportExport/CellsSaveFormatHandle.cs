/*
 * Returns the RuntimeTypeHandle of the Aspose.Cells SaveFormat enum, which typeof resolves at
 * compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class CellsSaveFormatHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Cells.SaveFormat).TypeHandle;
        }
    }
}
