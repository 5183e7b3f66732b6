/*
 * Exposes a fixed release date as one shared, read-only value.
 */
using System;

namespace ImportWizard
{
    internal static class ReleaseInfo
    {
        public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
    }
}
