/*
 * Flag set whose named values each take one bit, so combinations are possible.
 */
using System;

namespace App.Interop
{
    [Flags]
    internal enum LayoutOptions
    {
        None = 0,
        Primary = 1,
        Secondary = 2,
        Tertiary = 4,
        Quaternary = 8,
        Quinary = 16
    }
}
