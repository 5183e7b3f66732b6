/*
 * Exposes a fixed build date as a read-only static value.
 */
using System;

namespace App.FolderSecurity
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
