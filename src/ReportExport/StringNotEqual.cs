/*
 * Negates the ordinal string.Equals result, so "a" and null give true and two nulls give false.
 */
using System;

namespace ReportExport
{
    internal sealed class StringNotEqual
    {
        internal static bool NotEqual(
            string left,
            string right
        )
        {
            return !string.Equals(left, right);
        }
    }
}
