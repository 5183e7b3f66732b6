/*
 * Holds a fixed build date as a static read-only value for code inside this assembly.
 */
using System;

namespace Charting
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
