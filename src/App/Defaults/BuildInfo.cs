/*
 * Holds one fixed build date as a static read-only value.
 */
namespace App.Defaults
{
    using System;

    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(0x7e8, 6, 0x1b);
    }
}
