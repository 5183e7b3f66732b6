/*
 * Returns the RuntimeTypeHandle of the Aspose.Words AutoFitBehavior enum, which typeof fixes at
 * compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class AutoFitBehaviorHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Words.Tables.AutoFitBehavior).TypeHandle;
        }
    }
}
