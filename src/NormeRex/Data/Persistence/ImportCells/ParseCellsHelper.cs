using System;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence.ImportCells
{
    public static class ParseCellsHelper
    {
        /// <summary>
        /// The lookahead accepts a delimiter only when an even number of quotes follows it to the
        /// end of the line, so delimiters inside a quoted cell are not split on.
        /// </summary>
        private const string QuotedValuesExpression = "(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)";

        /// <summary>
        /// Parsing data.
        /// </summary>
        public static string[][] ParseData(string filePath, ImportParseSettings parseSettings)
        {
            var dataRawLines = ReadDataRawLines(System.IO.File.ReadAllText(filePath), parseSettings.IgnoredText);

            var cellSplitPattern = GetDataLineSplitPattern(parseSettings);
            // Both CRLF and bare LF are split on, so an empty trailing line becomes a row with one
            // empty cell.
            var lines = dataRawLines.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None);
            var data = new string[lines.Length][];
            for (var i = 0; i < lines.Length; i++)
            {
                data[i] = ParseDataLine(lines[i], cellSplitPattern);
            }

            return data;
        }

        /// <summary>
        /// Apply single line parsing rules. Trim quotes from the cells after split.
        /// </summary>
        public static string[] ParseDataLine(string row, string splitPattern)
        {
            // quote delimiters are used in the regex pattern and they don't have any influence on the split
            // subsequently, the split returns segments of values that contain quotes:
            // e.g.  -200.35,"-100.18,"0.35"       
            // in order to handle this case, we need to trim the cells

            string[] items = Regex.Split(row, splitPattern);
            // Only quotes at the ends of a cell are removed; inner quotes and surrounding spaces
            // are kept.
            return items.Select((c) => c.Trim('"')).ToArray();
        }

        /// <summary>
        /// Get split pattern.
        /// Apply the default processing rules for single line parsing at the same time.
        /// </summary>
        public static string GetDataLineSplitPattern(ImportParseSettings parseSettings)
        {
            // QUOTED VALUES:
            // to pick up split on quoted cells we can use well known expression : "(?=(?:[^"]*"[^"]*")*[^"]*$)"
            // this split pattern has to be injected into regular expression
            return string.Concat("[", StringHelpers.UnescapeDataString(parseSettings.Delimiters), "]", parseSettings.SomeDelimitersAsOne ? "+" : string.Empty, QuotedValuesExpression);
        }

        /// <summary>
        /// Get configuration parse settings from config string.
        /// </summary>
        public static ImportParseSettings GetConfigParseSettings(string config)
        {
            var dataSplitByDelimitersStartIndex = config.IndexOf('|');
            // Config layout is "selectionReference|ignoredText|delimiters|someAsOne"; the ignored
            // text and delimiters must not themselves contain '|'.
            var dataSplitByDelimitersEndIndex = config.IndexOf('|', dataSplitByDelimitersStartIndex + 1);
            var delimitersAsOneStartIndex = config.IndexOf('|', dataSplitByDelimitersEndIndex + 1);
            var ignoreTextBeforeStartIndex = dataSplitByDelimitersStartIndex + 1;
            var dataSplitByDelimitersStartIndex1 = dataSplitByDelimitersEndIndex + 1;
            var ignoreTextBeforeText = config.Substring(ignoreTextBeforeStartIndex, dataSplitByDelimitersEndIndex - ignoreTextBeforeStartIndex);
            var dataSplitByDelimitersText = config.Substring(dataSplitByDelimitersStartIndex1, delimitersAsOneStartIndex - dataSplitByDelimitersStartIndex1);
            // Empty delimiters would produce the pattern "[]", which is not a usable character
            // class, so they are rejected here.
            if (string.IsNullOrEmpty(dataSplitByDelimitersText))
                throw new ArgumentNullException("delimiters");
            var dataSplitByDelimitersSomeAsOneStartIndex = delimitersAsOneStartIndex + 1;
            // Everything after the third '|' must parse as a boolean, e.g. "true" or "False";
            // otherwise this throws.
            if (!bool.TryParse(config.Substring(dataSplitByDelimitersSomeAsOneStartIndex), out bool delimitersAsOne))
                throw new ArgumentNullException("delimitersAsOne");

            return new ImportParseSettings
            {
                Delimiters = dataSplitByDelimitersText,
                SomeDelimitersAsOne = delimitersAsOne,
                IgnoredText = ignoreTextBeforeText,
            };
        }

        /// <summary>
        /// Get selection reference parameter from config string.
        /// </summary>
         public static string GetConfigSelectionReference(string config)
         {
            var seperatorIndex = config.IndexOf('|');
            // Throws if the config has no '|', because the index is then -1.
            return config.Substring(0, seperatorIndex);
         }

        /// <summary>
        /// Get config from settings.
        /// </summary>
        public static string GetConfig(string selectionReference, ImportParseSettings settings)
        {
            if (settings == null) throw new ArgumentNullException("settings");

            // When SomeDelimitersAsOne was never specified it reads its default, true, so a round
            // trip through GetConfigParseSettings turns the flag on.
            var delimitersOne = settings.SomeDelimitersAsOne;

            return string.Concat(selectionReference, "|", 
                settings.IgnoredText, "|",
                settings.Delimiters, "|",
                delimitersOne.ToString().ToLower());
        }

        /// <summary>
        /// Read data as raw lines.
        /// </summary>
        private static string ReadDataRawLines(string data, string ignoreTextBefore)
        {
            // An empty file is rejected rather than giving zero rows.
            if (string.IsNullOrEmpty(data))
                throw new ArgumentNullException("data");
            if (string.IsNullOrEmpty(ignoreTextBefore))
                return data;

            ignoreTextBefore = StringHelpers.UnescapeDataString(ignoreTextBefore);
            // Ordinal search; only the first occurrence counts, and everything up to and including
            // it is dropped.
            var ignoreTextBeforeIndex = data.IndexOf(ignoreTextBefore, StringComparison.Ordinal);
            if (ignoreTextBeforeIndex == -1)
                throw new ArgumentException("Ignored start text can not be found.");
            return data.Substring(ignoreTextBeforeIndex + ignoreTextBefore.Length);
        }
    }
}
