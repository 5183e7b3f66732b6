/*
 * Holds four import settings and converts them to and from one pipe-delimited string, for example
 * ",|" then the indexes in CSV form then "|;|1". ToString writes the parse separator, the column
 * indexes, the join separator and the header row count in that order, and Parse reads them back by
 * position. Any value containing '|' shifts the fields that follow it.
 */
using System.Linq;

namespace NormeRex.Data.Persistence.Helpers
{
    /// <summary>
    /// RCICsvConfiguration on business layer holds ParseSettings.
    /// </summary>
    public class CSVParseSettings
    {

        /// <summary>
        /// Field delimiter of the serialized form, used by both ToString and Parse.
        /// </summary>
        private const char Seperator = '|';
        private readonly string _parseDataSeparator;
        private readonly int[] _selectedColumnIndexes;
        private readonly string _joinDataSeparator;
        private readonly int _headerRowsToSkip;

        public CSVParseSettings(string parseDataSeparator, int[] selectedColumnIndexes, string joinDataSeparator, int headerRowsToSkip)
        {
            _parseDataSeparator = parseDataSeparator;
            _selectedColumnIndexes = selectedColumnIndexes;
            _joinDataSeparator = joinDataSeparator;
            _headerRowsToSkip = headerRowsToSkip;
        }

        public string ParseDataSeparator { get { return _parseDataSeparator; } }

        public int[] SelectedColumnIndexes { get { return _selectedColumnIndexes; } }

        public string JoinDataSeparator { get { return _joinDataSeparator; } }

        public int HeaderRowsToSkip { get { return _headerRowsToSkip; } }

        public override string ToString()
        {
            var part1 = string.IsNullOrEmpty(ParseDataSeparator) ? string.Empty : ParseDataSeparator;
            // A null or empty index array writes an empty field, so Parse later reads it back as
            // an empty array.
            var part2 = SelectedColumnIndexes == null || !SelectedColumnIndexes.Any() ? string.Empty : CsvFormatter.ConvertToCsv(SelectedColumnIndexes);
            var part3 = string.IsNullOrEmpty(JoinDataSeparator) ? string.Empty : JoinDataSeparator;

            return string.Format("{0}{1}{2}{3}{4}{5}{6}", part1, Seperator, part2, Seperator, part3, Seperator, HeaderRowsToSkip);
        }

        public static CSVParseSettings Parse(string contextConfig)
        {
            // Null or empty input gives null separators, null indexes and no skipped rows;
            // non-empty input never yields null indexes.
            if (string.IsNullOrEmpty(contextConfig))
                return new CSVParseSettings(null, null, null, 0);

            var contextConfigParts = contextConfig.Split(Seperator);
            // ElementAtOrDefault returns null for parts missing from a short string, such as
            // "a|b", instead of throwing.
            var part1 = contextConfigParts.ElementAtOrDefault(0);
            var part2 = contextConfigParts.ElementAtOrDefault(1);
            var part2ColumnIndexes = new int[0];
            try
            {
                part2ColumnIndexes = CsvFormatter.ReadCsvToInts(part2);
            }
            catch { }
            var part3 = contextConfigParts.ElementAtOrDefault(2);
            var part4Num = contextConfigParts.ElementAtOrDefault(3);
            int part4;

            // A missing or non-numeric fourth part falls back to skipping 0 header rows.
            return new CSVParseSettings(part1, part2ColumnIndexes, StringHelpers.UnescapeDataString(part3), int.TryParse(part4Num, out part4) ? part4 : 0);
        }
    }
}
