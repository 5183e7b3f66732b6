/*
 * Exposes one fixed build date as a static read-only value.
 */
using System;
namespace App.LaunchArguments
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
