/*
 * Converts import parse settings to and from one '|'-separated string with six fields in fixed
 * order: selection reference, ignored text, delimiters, delimiters-as-one flag, decimal separator
 * and rows to skip. Format writes that order and Parse reads it back by position, so the two must
 * change together.
 */
namespace NormeRex.Data.Cells
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data.Xml;

    public static class ImportParseSettingsSerializer
    {
        private const char Separator = '|';

        /// <summary>
        /// Returns the text before the first '|', the field Format writes first; a string with no
        /// '|' gives index -1, and Substring then throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetSelectionReference(string config)
        {
            var index = config.IndexOf(Separator);
            return config.Substring(0, index);
        }

        public static ImportParseSettings Parse(string config)
        {
            // Fields are read by index, so input with fewer than five fields throws
            // IndexOutOfRangeException.
            var codes = config.Split(new char[] { Separator });
            var ignoredText = codes[1];
            var delimiters = GetDelimiters(codes);
            var delimitersAsOne = GetDelimitersAsOne(codes);
            var decimalSeparator = codes[4];
            var rowsToSkip = GetRowsToSkip(codes);

            return new ImportParseSettings() 
                { 
                    Delimiters = delimiters,
                    SomeDelimitersAsOne = delimitersAsOne,
                    IgnoredText = ignoredText,
                    DecimalSeparatorSymbol = decimalSeparator,
                    SkipRows = rowsToSkip
                };
        }

        private static string GetDelimiters(string[] codes)
        {
            var delimiters = codes[2];
            if (!string.IsNullOrEmpty(delimiters))
            {
                return delimiters;
            }

            throw new ArgumentNullException("value");
        }

        private static bool GetDelimitersAsOne(string[] codes)
        {
            // Format writes lowercase "true" or "false", and bool.TryParse ignores case, so the
            // flag round-trips.
            if (bool.TryParse(codes[3], out bool delimitersAsOne))
            {
                return delimitersAsOne;
            }

            throw new ArgumentNullException("delimitersAsOne");
        }

        private static int GetRowsToSkip(string[] codes)
        {
            // ElementAtOrDefault yields null when the sixth field is absent, so TryParse fails and
            // ArgumentException is thrown rather than an index error.
            if (int.TryParse(codes.ElementAtOrDefault(5), out int rowsToSkip))
            {
                return rowsToSkip;
            }

            throw new ArgumentException("rowsToSkip");
        }

        public static string Format(string selectionReference, ImportParseSettings settings)
        {
            if (settings is null)
            {
                throw new ArgumentNullException("settings");
            }

            return string.Join($"{Separator}", Enumerate(selectionReference, settings));
        }

        /// <summary>
        /// Example: reference "A1:C10", ignored "#", delimiters ",;", flag true, separator "." and
        /// 2 rows join to "A1:C10|#|,;|true|.|2".
        /// </summary>
        private static IEnumerable<string> Enumerate(string selectionReference, ImportParseSettings settings)
        {
            yield return selectionReference;
            yield return settings.IgnoredText;
            yield return settings.Delimiters;
            yield return settings.SomeDelimitersAsOne.ToString().ToLower();
            yield return settings.DecimalSeparatorSymbol;
            yield return settings.SkipRows.ToString();
        }
    }
}
