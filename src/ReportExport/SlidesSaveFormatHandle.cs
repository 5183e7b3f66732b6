/*
 * Returns the RuntimeTypeHandle of the Aspose.Slides Export SaveFormat enum, which typeof resolves
 * at compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class SlidesSaveFormatHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Slides.Export.SaveFormat).TypeHandle;
        }
    }
}
