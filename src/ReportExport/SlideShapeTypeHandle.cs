/*
 * Returns the RuntimeTypeHandle of the Aspose.Slides ShapeType enum, which typeof resolves at
 * compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class SlideShapeTypeHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Slides.ShapeType).TypeHandle;
        }
    }
}
