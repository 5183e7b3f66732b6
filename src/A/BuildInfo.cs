/*
 * Holds a fixed expiry date as a read-only static value.
 */
using System;

namespace A
{
    internal static class BuildInfo
    {
        public static readonly DateTime ExpiryDate = new DateTime(2024, 6, 27);
    }
}
