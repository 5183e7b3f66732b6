/*
 * Returns the RuntimeTypeHandle of the ReportStyleHandle class itself, using typeof.
 */
using System;

namespace ReportExport
{
    internal sealed class ReportStyleHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(ReportStyleHandle).TypeHandle;
        }
    }
}
