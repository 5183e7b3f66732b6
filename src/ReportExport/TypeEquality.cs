/*
 * Compares two Type objects with ==, which gives true when both are null and false when only one
 * is.
 */
using System;

namespace ReportExport
{
    internal sealed class TypeEquality
    {
        internal static bool Equal(
            Type left,
            Type right
        )
        {
            return left == right;
        }
    }
}
