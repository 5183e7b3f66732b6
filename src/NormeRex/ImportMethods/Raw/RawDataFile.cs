/*
 * Reads an import file line by line and exposes its lines, default metadata and a preview of the
 * raw text. Lines are read lazily from a buffered stream. For list data types that have list parse
 * settings, each line is also split into columns, optionally reduced to chosen columns and
 * rejoined. Container ids are never produced here, so they stay null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Raw
{
    public class RawDataFile : RawDataFileBase
    {
        private const string DefaultColumnSeparator = " ";

        public RawDataFile(IImportFile file, IImportContext context) : base(file, context)
        {
        }

        protected override RawData ReadData()
        {
            // ToArray drains the lazy line iterator, so the file is opened, read fully and
            // disposed at this point, not on each later enumeration.
            return new RawData
            {
                Lines = EnumerateDataLines().ToArray(),
                ContainerIds = null,
                Meta = (File.GetDefaultMetaData()).ToArray()
            };
        }

        private ImportListParseSettings GetCsvParseSettings()
        {
            // CSV-style splitting applies only to list data types; any other type, or missing
            // settings, leaves the lines unchanged.
            if (!Context.DataType.IsList() || Context.Settings.ListParseSettings is null)
            {
                return null;
            }
            return Context.Settings.ListParseSettings;
        }

        private IEnumerable<string> EnumerateDataLines()
        {
            var fileLines = EnumerateFileLines();
            var parseSettings = GetCsvParseSettings();
            if (parseSettings is null)
            {
                return fileLines;
            }
            return ParseAsCsv(fileLines, parseSettings);
        }

        private IEnumerable<string> EnumerateFileLines()
        {
            // A missing file yields an empty sequence instead of throwing.
            if (File.Exists == false)
            {
                yield break;
            }

            var tolerateEmptyLines = ShouldTolerateEmptyLines();
            using var stream = File.OpenRead();
            using var reader = new BufferedStream(stream);
            using var textReader = new StreamReader(reader);
            string line;
            while ((line = textReader.ReadLine()) is not null)
            {
                // Whitespace-only lines are dropped unless the data type is text or a numeric
                // list, in which case they are yielded like any other line.
                if (string.IsNullOrWhiteSpace(line) && !tolerateEmptyLines)
                {
                    continue;
                }
                yield return line;
            }
        }

        private bool ShouldTolerateEmptyLines()
        {
            return Context.DataType.IsText()
                || Context.DataType.IsNumericList();
        }

        private IEnumerable<string> ParseAsCsv(IEnumerable<string> lines, ImportListParseSettings settings)
        {
            var pattern = GetPattern(settings);
            var allColumns = settings.Columns is null || !settings.Columns.Any();
            string joinBy = settings.JoinBy?.UnescapeDataString() ?? DefaultColumnSeparator;
            // Example: with SkipRows 1 and no columns selected, the first row is skipped and every
            // other row is split by the pattern and rejoined with JoinBy, or with a single space
            // when JoinBy is null.
            return lines?.Skip(settings.SkipRows).Select(row =>
                row.Split(pattern).ReduceColumns(allColumns, settings.Columns).JoinBy(joinBy));
        }

        private string GetPattern(ImportListParseSettings settings)
        {
            return settings.SplitBy.GetSplitPattern(false);
        }

        public override string GetRaw()
        {
            // Only the first 500 lines form the raw preview, joined with the platform newline.
            return string.Join(Environment.NewLine, Lines.Take(500));
        }
    }
}
