/*
 * Bitwise flag set for the canvas; Any (31) is the sum of the five nonzero flags.
 */
using System;

namespace FillSettingsEditorHost
{
    [Flags]
    internal enum CanvasModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Meta = 8,
        Extended = 16,
        Any = 31,
    }
}
