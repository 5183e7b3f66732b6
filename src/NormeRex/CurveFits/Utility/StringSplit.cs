using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NormeRex.CurveFits.Utility {
    public static class StringSplit {
        public static double[] SplitCsvAsDouble(this string csv) {
            // Throws FormatException on any empty or non-numeric entry, such as the one left by a
            // trailing comma.
            return csv.SplitCsvAsString(true).Select(value => double.Parse(value)).ToArray();
        }
        public static IEnumerable<string> SplitCsvAsString(this string csv, bool removeSpace) {
            if (removeSpace) {
                // Only space characters are removed; tabs and line breaks stay inside the entries.
                csv = csv.Replace(" ", "");
            }
            return csv.Split(new[] { ',' });
        }
        /// <summary>
        /// Converts a string that has either spaces, new lines, or tabs as a delimiter into a CSV delimited string.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string WhitespaceStringToCsv(this string s) {
            // "\r\n" pairs, bare "\n" and bare "\r" all become commas. Runs of commas collapse to one
            // and the ends are trimmed, so " 1\t 2 " becomes "1,2".
            var c = s
                .Replace(" ", ",")
                .Replace("\t", ",")
                .Replace("\r\n", ",")
                .Replace("\n", ",")
                .Replace("\r", ",")
                .ReduceDuplicatedCharactersToOne(',')
                .Trim(new[] { ',' });
            return c;
        }
        /// <summary>
        /// Reduces every run of a repeated character to a single instance.
        /// </summary>
        /// <param name="s">string to search in</param>
        /// <param name="toReduce">character match to remove</param>
        /// <returns>String with reduced character instances</returns>
        public static string ReduceDuplicatedCharactersToOne(this string s, char toReduce) {
            // The character is escaped because characters such as '.' or '+' have regex meanings.
            string c = $@"{Regex.Escape(toReduce.ToString())}+";
            return Regex.Replace(s, c, toReduce.ToString());
        }
    }
}
