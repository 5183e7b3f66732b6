/*
 * Returns the RuntimeTypeHandle of the Aspose.Cells ProtectionType enum, which typeof resolves at
 * compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class ProtectionTypeHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Cells.ProtectionType).TypeHandle;
        }
    }
}
