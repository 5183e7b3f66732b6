/*
 * Exposes a fixed build date as a static read-only value.
 */
using System;
using System.Runtime.CompilerServices;

namespace NormeRex.Desktop.Internal
{
    internal static class BuildDateInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
