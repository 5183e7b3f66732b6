/*
 * Turns a text stream into rows of fields. It reads the whole stream, optionally drops everything
 * up to and including a start-after marker, trims trailing whitespace, splits the text into lines
 * and skips leading rows. Each line is then split with one delimiter regex that ignores delimiters
 * inside double quotes, and quote characters are stripped from both ends of each field.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Import
{
    public static class StringDataParser
    {
        /// <summary>
        /// This lookahead matches only where an even number of quotes remains before the end of the
        /// line, which means outside any quoted section. For example, in a,"b,c",d with a comma
        /// delimiter, the comma after b has one quote left and is not split, giving ["a", "b,c",
        /// "d"].
        /// </summary>
        private const string DelimitersDependingOnText = "(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)";

        public static string[][] Parse(Stream stream, ImportParseSettings parseSettings)
        {
            var rawLines = SplitLines(ReadLines(GetStringContent(stream), parseSettings.IgnoredText));
            var lines = SkipRows(rawLines, parseSettings.SkipRows);

            return ParseReadLine(parseSettings, lines);
        }

        private static string GetStringContent(Stream instrumentFile)
        {
            // Disposing the reader also closes the caller's stream.
            using (var sr = new StreamReader(instrumentFile))
                return sr.ReadToEnd();
        }

        private static string ReadLines(string data, string ignoredText)
        {
            // An empty stream ends up here and raises ArgumentNullException.
            if (String.IsNullOrEmpty(data))
                throw new ArgumentNullException(nameof(data));

            // TrimEnd drops trailing newlines, so no empty rows are added at the end.
            if (String.IsNullOrEmpty(ignoredText))
                return data.TrimEnd();

            // The marker goes through StringHelpers.UnescapeDataString before the ordinal search.
            ignoredText = StringHelpers.UnescapeDataString(ignoredText);

            var index = data.IndexOf(ignoredText, StringComparison.Ordinal);

            if (index == -1)
            {
                throw new CellsParseException($"The data in this file could not be processed because the text \"{ignoredText}\" " +
                                              "could not be found in the file. Please go back and check Start import after text setting " +
                                              "before trying again.");
            }

            // Only the text after the first occurrence of the marker is kept. If the marker ends a
            // line, the first resulting row holds whatever followed the marker on that line, which
            // may be empty.
            return data.Substring(index + ignoredText.Length).TrimEnd();
        }

        private static string[] SplitLines(string data)
        {
            // Both the platform newline and a bare "\n" split lines, so files with either line
            // ending work. A lone "\r" is not a separator.
            return data.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None);
        }

        private static string[] SkipRows(string[] lines, int rowsToSkip)
        {
            // Zero or negative counts keep every line. A count larger than the line count yields
            // an empty array.
            if (rowsToSkip <= 0)
                return lines;

            return lines.Skip(rowsToSkip).ToArray();
        }

        private static string[][] ParseReadLine(ImportParseSettings importData, string[] lines)
        {
            var result = new string[lines.Length][];

            // The pattern is built once and then reused for every line.
            var splitPattern = GetSplitPattern(importData.Delimiters, importData.SomeDelimitersAsOne);

            for (int i = 0; i < lines.Length; i++)
            {
                result[i] = ParseLine(lines[i], splitPattern);
            }

            return result;
        }

        public static string[] ParseLine(string row, string splitPattern)
        {
            // Trim removes every quote character at both ends of a field, but spaces are left in
            // place.
            return Regex.Split(row, splitPattern).Select(r => r.Trim('"')).ToArray();
        }

        public static string GetSplitPattern(string delimiters, bool someDelimitersAsOne)
        {
            delimiters = StringHelpers.UnescapeDataString(delimiters);

            var oneOrMore = someDelimitersAsOne ? "+" : "";

            // The delimiters form a regex character class, so each character is a separate
            // delimiter. With someDelimitersAsOne set, ",;" becomes "[,;]+" followed by the quote
            // lookahead, so a run such as ",," splits only once.
            return $"[{delimiters}]{oneOrMore}{DelimitersDependingOnText}";
        }
    }
}
