using System;

namespace App.Archiving
{
    /// <summary>
    /// Exact (ordinal, case-sensitive) comparison of two strings, as passwords and names are compared.
    /// </summary>
    internal static class StringEqualityChecker
    {
        public static bool AreEqual(string first, string second)
        {
            return string.Equals(first, second, StringComparison.Ordinal);
        }
    }
}
