/*
 * Exposes a fixed build date as a static read-only value.
 */
using System;

namespace Infrastructure
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 06, 27);
    }
}
