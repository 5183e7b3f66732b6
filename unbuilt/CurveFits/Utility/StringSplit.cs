using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CurveFits.Utility
{
    /// <summary>
    /// This class includes functions for splitting a string into substrings using commas or other characters as delims.
    /// </summary>
    public static class StringSplit
    {

        /// <summary>
        /// Take this csv string, split into substrings across commas and convert these to an array of doubles.
        /// </summary>
        /// <param name="csv">
        /// The csv string to split. 
        /// </param>
        /// <returns>
        /// An array of doubles representing the substring values.
        /// </returns>
        public static double[] SplitCsvAsDouble(this string csv)
        {
            // Spaces are removed before each item is parsed. Parsing uses the current culture, and
            // an empty item, for example from ",," or an empty string, throws.
            var items = csv.SplitCsvAsString(true);
            var doubles = items.Select(item => Double.Parse(item));
            return doubles.ToArray();
        }


        /// <summary>
        /// Convert s string to a string array splitting on commas.
        /// </summary>
        /// <param name="csv">
        /// The csv string to split into substrings.
        /// </param>
        /// <param name="removeSpace">
        /// Whether the spaces (if the csv) should be removed before splitting.
        /// </param>
        /// <returns>
        /// An enumerable of strings.
        /// </returns>
        public static IEnumerable<string> SplitCsvAsString(this string csv, bool removeSpace)
        {
            if (removeSpace)
            {
                csv = csv.Replace(" ", "");
            }
            // An empty input gives one empty item, and adjacent commas give empty items. Nothing
            // is trimmed here apart from the spaces.
            return csv.Split(new[] { ',' });
        }

        /// <summary>
        /// Take a given whitespace string (i.e. separated with spaces, tabs or newlines) and produce a reduced comma-based string
        /// with multi-valued characters reduced to a single delim.
        /// </summary>
        /// <param name="s">
        /// The whitespace string to make into a comma separated string.
        /// </param>
        /// <returns>
        /// A comma separated string that does not include duplicate commas.
        /// </returns>
        public static string WhitespaceStringToCsv(this string s)
        {
            // "\r\n" pairs, bare '\n' and bare '\r' are all replaced with commas.
            var reduced = s.Replace(" ", ",").Replace("\t", ",").Replace("\r\n", ",").Replace("\n", ",").Replace("\r", ",");
            // Runs of commas are collapsed first, and the trim that follows removes the single
            // comma left at each end. Example: "  1\t2 " becomes "1,2".
            reduced = reduced.ReduceDuplicatedCharactersToOne(',');
            reduced = reduced.Trim(',');
            return reduced;
        }

        /// <summary>
        /// Method to return a condensed version of a string by reducing any duplicated characters.
        /// </summary>
        /// <param name="s">
        /// The string to reduce the duplicates within.
        /// </param>
        /// <param name="toReduce">
        /// The character to reduce in the string.
        /// </param>
        /// <returns>
        /// A string of characters where duplicated characters have been reduced to a single character.
        /// </returns>
        public static string ReduceDuplicatedCharactersToOne(this string s, char toReduce)
        {
            // The character is placed into the pattern without escaping, so a regex metacharacter
            // such as '.' or '+' would change what the pattern matches.
            var reg = String.Format("{0}+", toReduce);
            var reduced = Regex.Replace(s, reg, toReduce.ToString());
            return reduced;
        }
    }
}
