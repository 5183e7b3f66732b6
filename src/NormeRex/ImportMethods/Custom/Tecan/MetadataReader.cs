/*
 * Collects instrument and run details from a Tecan worksheet as metadata entries. A fixed list of
 * search settings gives the text to look for and the column involved. It also says whether every
 * match is kept, or only the first from the top or the last from the bottom. Search runs each
 * setting over the sheet's rows and keeps the row numbers of the settings that matched anything;
 * Read then builds one entry per kept row. Separated settings match column 0 exactly and take the
 * value from the setting's column. Csv settings find "Key: value" text in the setting's column and
 * split it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class MetadataReader : WorkbookReaderBase
    {
        private const string StartTime = "Start Time";
        private const string EndTime = "End Time";

        /// <summary>
        /// Start and End Time each appear twice, with and without a colon and with values in column
        /// 1 or column 4, so either layout matches. Both spellings produce the same key once the
        /// colon is trimmed. End Time settings keep only the match nearest the bottom of the sheet.
        /// </summary>
        private IReadOnlyList<MetadataSearchSetting> MetadataSearchSettings { get; } = new MetadataSearchSetting[]
            {
                new MetadataSearchSetting("Device:", 0, MetadataSearchType.Csv),
                new MetadataSearchSetting("Serial number:", 4, MetadataSearchType.Csv),
                new MetadataSearchSetting("System", 4),
                new MetadataSearchSetting("User", 4),
                new MetadataSearchSetting("Start Time:", 1),
                new MetadataSearchSetting("Start Time", 4),
                new MetadataSearchSetting("End Time:", 1, searchYieldType: MetadataSearchYieldType.Last),
                new MetadataSearchSetting("End Time", 4, searchYieldType: MetadataSearchYieldType.Last)
            };

        public MetadataReader(Worksheet worksheet) : base(worksheet)
        {
        }

        public IReadOnlyList<MetaData> Read()
        {
            // With this list, each setting yields at most one entry, since none of them uses the
            // All yield type.
            return Search().SelectMany(x => BuildMetaData(x.Key, x.Value)).ToArray();
        }

        private IReadOnlyDictionary<MetadataSearchSetting, IReadOnlyList<int>> Search()
        {
            // Keyed by setting value, since MetadataSearchSetting compares by its four properties;
            // settings with no matching rows are left out.
            var metadataIndices = new Dictionary<MetadataSearchSetting, IReadOnlyList<int>>();
            foreach (var metadataSearchSetting in MetadataSearchSettings)
            {
                var indices = GetMetadataIndices(metadataSearchSetting);
                if (!indices.Any())
                    continue;

                if (indices.All(x => x.Equals(-1)))
                    continue;

                metadataIndices[metadataSearchSetting] = indices;
            }

            return metadataIndices;
        }

        /// <summary>
        /// Take(1) stops the lazy scan at the first hit, searching from the top for First and from
        /// the bottom for Last. An undefined yield type throws ArgumentOutOfRangeException.
        /// </summary>
        private IReadOnlyList<int> GetMetadataIndices(MetadataSearchSetting metadataSearchSetting)
        {
            switch (metadataSearchSetting.SearchYieldType)
            {
                case MetadataSearchYieldType.All:
                    return FindAll(i => IsMetadataCell(i, metadataSearchSetting)).ToArray();
                case MetadataSearchYieldType.First:
                    return FindAll(i => IsMetadataCell(i, metadataSearchSetting)).Take(1).ToArray();
                case MetadataSearchYieldType.Last:
                    return FindAllBackwards(i => IsMetadataCell(i, metadataSearchSetting)).Take(1).ToArray();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Separated compares column 0 for equality and ignores Offset here; Csv checks the prefix
        /// of the cell in the Offset column.
        /// </summary>
        private bool IsMetadataCell(int row, MetadataSearchSetting metadataSearchSetting)
        {
            switch (metadataSearchSetting.SearchType)
            {
                case MetadataSearchType.Separated:
                    return GetStringValue(row, 0).Equals(metadataSearchSetting.Key);
                case MetadataSearchType.Csv:
                    return GetStringValue(row, metadataSearchSetting.Offset).StartsWith(metadataSearchSetting.Key);
                default:
                    return false;
            }
        }

        private IEnumerable<MetaData> BuildMetaData(MetadataSearchSetting metadataSearchSetting, IReadOnlyList<int> rowIndices)
        {
            foreach (var rowIndex in rowIndices)
            {
                switch (metadataSearchSetting.SearchType)
                {
                    case MetadataSearchType.Separated:
                        yield return BuildMetaDataFromSeparatedValues(metadataSearchSetting, rowIndex);
                        break;
                    case MetadataSearchType.Csv:
                        yield return BuildMetaDataFromCsv(metadataSearchSetting, rowIndex);
                        break;
                }
            }
        }

        /// <summary>
        /// The trailing colon is trimmed from the key, so "Start Time:" and "Start Time" give the
        /// same name; the value is read from the Offset column.
        /// </summary>
        private MetaData BuildMetaDataFromSeparatedValues(MetadataSearchSetting metadataSearchSetting, int row)
        {
            return MetaDataHelper.Create(metadataSearchSetting.Key.TrimEnd(':'), GetStringValue(row, metadataSearchSetting.Offset));
        }

        /// <summary>
        /// Splits on every colon and keeps only the first two pieces. "Serial number: 1234" gives
        /// key "Serial number" and value "1234". With no colon the value is empty, and text after a
        /// second colon is dropped, so "Device: A:B" yields value "A".
        /// </summary>
        private MetaData BuildMetaDataFromCsv(MetadataSearchSetting metadataSearchSetting, int row)
        {
            string[] split = GetStringValue(row, metadataSearchSetting.Offset).Split(':');
            string key = split[0];
            string value = split.ElementAtOrDefault(1)?.Trim() ?? string.Empty;
            return MetaDataHelper.Create(key, value);
        }
    }
}
