/*
 * Declares a [Flags] enum with only one named bit, Flag equal to 1; 0 means no flag set.
 */
using System;

namespace ReportExport
{
    [Flags]
    internal enum Flags2
    {
        Flag = (1 << 0),
    }
}
