/*
 * Holds one shared, fixed DateTime constant, BaselineDate, for other code.
 */
using System;

namespace App.Concentrations
{
    internal static class Dates
    {
        public static readonly DateTime BaselineDate = new DateTime(2024, 6, 27);
    }
}
