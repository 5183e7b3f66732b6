/*
 * Decodes a '|'-separated string into ImportListParseSettings, reading split setting, column
 * numbers, join setting and skip-row count from fields 0 to 3; absent or unparsable fields become
 * defaults rather than errors.
 */
using System;
using System.Linq;
using NormeRex.Data;

namespace ImportSupport
{
    internal static class ImportListParser
    {
        private const char SplitChar = '|';

        public static NormeRex.Data.Xml.ImportListParseSettings ParseListSettings(this string encoded)
        {
            // encoded must be non-null; for "a|1,2" fields 2 and 3 are absent, ElementAtOrDefault
            // yields null, so JoinBy becomes "" and SkipRows 0.
            var opts = encoded.Split(SplitChar);

            return new NormeRex.Data.Xml.ImportListParseSettings
                   {
                       SplitBy = opts.ElementAtOrDefault(0).ParseSplitSettings(),
                       Columns = opts.ElementAtOrDefault(1).ParseColumnNumbersForList(),
                       JoinBy = opts.ElementAtOrDefault(2).ParseJoinSettings(),
                       SkipRows = opts.ElementAtOrDefault(3).ParseSkipRows()
                   };
        }

        private static string ParseSplitSettings(this string opts)
        {
            return opts;
        }

        private static int[] ParseColumnNumbersForList(this string opts)
        {
            if (string.IsNullOrWhiteSpace(opts))
                return null;

			// Any exception from the column parse yields null columns instead of failing the whole
			// decode.
			try
			{
				return CsvFormatter.ReadCsvToInts(opts);                
			}
			catch
			{
				return null;
			}
        }

        private static string ParseJoinSettings(this string opts)
        {
            return (opts != null ? StringHelpers.UnescapeDataString(opts) : null) ?? "";
        }

        private static int ParseSkipRows(this string opts)
        {
            int skipRows;
			return int.TryParse(opts, out skipRows) ? skipRows : 0;
        }
    }
}
