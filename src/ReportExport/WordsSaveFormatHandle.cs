/*
 * Returns the RuntimeTypeHandle of the Aspose.Words SaveFormat enum, which typeof resolves at
 * compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class WordsSaveFormatHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Words.SaveFormat).TypeHandle;
        }
    }
}
