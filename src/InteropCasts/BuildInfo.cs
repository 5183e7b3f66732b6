/*
 * Exposes a fixed build date as a read-only static field.
 */
namespace InteropCasts
{
    using System;

    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
