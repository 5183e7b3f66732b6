/*
 * Bit flags where None is zero and Enabled is the only set bit.
 */
using System;

namespace App.Certification
{
    [Flags]
    internal enum ResultFlags
    {
        None = 0,
        Enabled = 1,
    }
}
