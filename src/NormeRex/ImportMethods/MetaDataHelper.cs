/*
 * Builds plate-prefixed metadata entries, keeping a spaced long name and a space-free short name
 * side by side. For index 2 and an entry with long and short name "Temp", AppendDefaultPrefix
 * gives "Plate 2 - Temp" and "Plate2Temp", with the value copied across.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods
{
    public static class MetaDataHelper
    {
        public const string MetaPrefixFormat = "Plate {0}";

        public const string MeasurementCellsSelectionLongName    = "Measurement Cells Selection";
        public const string MeasurementCellsSelectionShortName = "MeasurementCellsSelection";

        public static MetaData AppendDefaultPrefix(MetaData meta, int index)
          => AppendNamePrefix(meta, string.Format(MetaPrefixFormat, index));

        /// <summary>
        /// A null or empty prefix leaves the long name as it was and adds nothing to the short
        /// name.
        /// </summary>
        public static MetaData AppendNamePrefix(MetaData meta, string prefix)
          => new MetaData(
            longName: prefix + (string.IsNullOrEmpty(prefix) ? "" : " - ") + meta.LongName,
            shortName: Transform(prefix) + meta.ShortName,
            value: meta.Value);

        public static IEnumerable<MetaData> AppendNamePrefix(IEnumerable<MetaData> metaData, string namePrefix)
          => metaData.Select(c => AppendNamePrefix(c, namePrefix));

        public static MetaData Create(string name, string value)
          => new MetaData(name, Transform(name), value);

        private static string Transform(string val) => val?.Replace(" ", "") ?? "";
    }
}
