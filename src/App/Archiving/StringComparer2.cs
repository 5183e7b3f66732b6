using System;

namespace App.Archiving
{
    /// <summary>
    /// Exact (ordinal, case-sensitive) inequality of two strings, the counterpart of StringEqualityChecker.
    /// </summary>
    internal static class StringComparer2
    {
        public static bool AreDifferent(string first, string second)
        {
            return !string.Equals(first, second, StringComparison.Ordinal);
        }
    }
}
