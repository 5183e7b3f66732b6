/*
 * Compares two strings ordinally with string.Equals, which is null-safe: two nulls give true and
 * one null gives false.
 */
using System;

namespace ReportExport
{
    internal sealed class StringEquality
    {
        internal static bool Equal(
            string left,
            string right
        )
        {
            return string.Equals(left, right);
        }
    }
}
