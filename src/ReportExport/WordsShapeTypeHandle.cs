/*
 * Returns the RuntimeTypeHandle of the Aspose.Words Drawing ShapeType enum, which typeof resolves
 * at compile time.
 */
using System;

namespace ReportExport
{
    internal sealed class WordsShapeTypeHandle
    {
        internal static RuntimeTypeHandle TypeHandle()
        {
            return typeof(Aspose.Words.Drawing.ShapeType).TypeHandle;
        }
    }
}
