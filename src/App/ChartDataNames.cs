/*
 * Holds fixed keys and separator strings for chart data.
 */
namespace App
{
    internal static class ChartDataNames
    {
        public const string Indices = "Indices";
        public const string XKey = "X";
        public const string YKey = "Y";
        public const string Units = "Units";
        public const string ValueSeparator = ";";
        public const string PairSeparator = ":";
        /// <summary>
        /// Lowest index value, so numbering begins at one.
        /// </summary>
        public const int FirstIndex = 1;
    }
}
