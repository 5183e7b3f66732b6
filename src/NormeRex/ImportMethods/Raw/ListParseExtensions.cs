using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Import;

namespace NormeRex.ImportMethods.Raw
{
    /// <summary>
    /// The column steps of a list file read with the import wizard's list parse settings: split
    /// by the delimiters, keep the chosen columns, join them again.
    /// </summary>
    internal static class ListParseExtensions
    {
        /// <summary>
        /// The delimiters are the characters of a regular expression class, as the import parser
        /// splits its lines.
        /// </summary>
        public static string GetSplitPattern(this string delimiters, bool someDelimitersAsOne)
            => StringDataParser.GetSplitPattern(delimiters, someDelimitersAsOne);

        public static string[] Split(this string row, string pattern) => Regex.Split(row, pattern);

        /// <summary>
        /// The columns are the zero-based indexes the wizard's column selector gives, in their order.
        /// </summary>
        public static IEnumerable<string> ReduceColumns(this string[] cells, bool allColumns, int[] columns)
            => allColumns ? cells : columns.Select(index => cells[index]);

        public static string JoinBy(this IEnumerable<string> cells, string separator) => string.Join(separator, cells);
    }
}
