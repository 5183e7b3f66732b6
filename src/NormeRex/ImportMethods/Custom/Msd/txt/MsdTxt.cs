/*
 * Imports a plate-reader text export for a 96-well plate as one raw-value container per analyte,
 * plus metadata. The compatibility check needs a .txt file in which every mandatory line prefix
 * appears somewhere. Import reads the lines once and shares them between three steps. A "Type"
 * line sets how many analytes there are, the numeric grid under the data header fills the
 * containers, and the "key: value" lines above that header become metadata. Any exception during
 * import becomes an error result that carries the exception message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.Msd.txt
{
    /// <summary>
    /// The format consists of measurements along with some information describing the experiment.
    /// Measurements (spot values) might be split into several arrays (blocks), therefore several transitional plates might be covered in one file.
    /// </summary>
    /// <remarks>
    /// The format supports well sizes 96 wells plate (96 values are imported).
    /// </remarks>
    public class MsdTxt : MarshalByRefObject, IImportMethodCustom
    {
        #region Constants & Fields

        private const string FileExtension = ".txt";

        private const string LayoutSizeGroupName = "Size";
        private const string SingleSpotGroupName = "Single";
        private const string MultiSpotGroupName = "Multi";
        private const string AnalytesCountGroupName = "Analytes";

        private const string DataHeader = "==========Data";
        private const string Splitter = "==========";

        private const int LayoutWidth = 12;
        private const int LayoutHeight = 8;
        /// <summary>
        /// Two examples: "Type: 96 Multi-Spot 10" gives Size 96, the Multi group and Analytes 10,
        /// while "Type: 96 Small-Spot" gives the Single group. Exactly one whitespace character
        /// must separate the size from the spot kind.
        /// </summary>
        private static readonly string TypeRegex = $"Type\\s*:\\s*(?<{LayoutSizeGroupName}>[1-9]\\d*)\\s((?<{SingleSpotGroupName}>Small-Spot)|(?<{MultiSpotGroupName}>Multi-Spot (?<{AnalytesCountGroupName}>[1-9]\\d*)))";

        /// <summary>
        /// Each entry is compared as a case-insensitive prefix against every line of the file, so
        /// order and position do not matter.
        /// </summary>
        private static readonly string[] MandatoryLines = { "FileName", "Stack ID", "Spot", DataHeader };
        /// <summary>
        /// These are case-sensitive prefixes that include the trailing space, so "SpotID" with no
        /// space after it is still kept as metadata.
        /// </summary>
        private static readonly string[] ExcludedMeta = { "Spot ", "Legend ", "SpotID " };

        /// <summary>
        /// Returned by the content check; Import builds its own SupportedMeasurements, with no
        /// matrix Id and the fourth argument set to true.
        /// </summary>
        private static readonly SupportedMeasurements _actualMeasurements =
            new SupportedMeasurements(new Matrix[] { new Matrix() { Id = "Raw1", Type = MatrixType.Raw }, }, LayoutWidth, LayoutHeight, false, false);

        #endregion

        #region Properties

        public string Name => nameof(MsdTxt);

        #endregion

        public bool CheckCompatibility(IImportFile file, IImportContext context)
        {
            try
            {
                return GetValidator().Validate(file, context);
            }
            catch (MeasurementsIncompatibleException)
            {
                // A measurements incompatibility reaches the caller unchanged, while any other
                // read failure is logged as a warning and reported as "not compatible".
                throw;
            }
            catch (Exception ex)
            {
                if (context != null)
                    context.Log.Warn($"{Name} import method was unable to read file: {file.Path}.", ex);

                return false;
            }
        }

        private CompatibilityValidator GetValidator()
        {
            return new CompatibilityValidator(Name, IsFileContentCompatible, true, FileExtension);
        }

        /// <summary>
        /// All mandatory lines, including the header marked as "==========Data", must be present.
        /// </summary>
        private ContentValidationResult IsFileContentCompatible(IImportFile file, IImportContext importContext)
        {
            // Reads the whole file into memory, because each mandatory prefix is searched across
            // all lines.
            string[] fileLines = file.ReadLines().ToArray();

            // All mandatory parameters must be present
            if (!MandatoryLines.All(h => fileLines.Any(l => l.StartsWith(h, StringComparison.OrdinalIgnoreCase))))
            {
                return ContentValidationResult.Failed();
            }

            return ContentValidationResult.Success(_actualMeasurements);
        }

        public ICustomImportResult Import(IImportFile file, IImportContext context)
        {
            try
            {
                string[] lines = file.ReadLines().ToArray();

                Containers<double> containers = ImportData(lines, context);
                // Default file metadata comes first and the metadata parsed from the header lines
                // is appended after it.
                MetaData[] meta = file.GetDefaultMetaData().Concat(ImportMetadata(lines)).ToArray();

                string source = string.Join(Environment.NewLine, lines);
                SupportedMeasurements supportedMeasurements = new SupportedMeasurements(new[] { new Matrix() { Type = MatrixType.Raw } }, LayoutWidth, LayoutHeight, true, false);

                return new CustomImportResult(meta, source, containers, null, supportedMeasurements, "Parse text file and import multiplex data.", null);
            }
            catch (Exception ex)
            {
                return new CustomImportResult(ex.Message);
            }
        }

        private Containers<double> ImportData(string[] lines, IImportContext context)
        {
            // Throws when the type line is missing or describes an unsupported layout; Import
            // turns that into an error result.
            int contains = ParseLayoutType(lines);

            // Extract measurements from lines
            lines = lines
                .SkipWhile(line => !line.StartsWith(DataHeader)) // Measured values only below data header
                .Skip(2) // Skip data header and replicate ID
                .TakeWhile(line => !line.StartsWith(Splitter)) // Partitions are separated, choose first
                .ToArray();

            // Row starts at "A", so any grid line read before the first row letter is stored as
            // row A.
            string row = "A", alayte;
            int alayteIndex = 0;

            // The array is indexed by analyte, then by well position (0 to 95), then holds one
            // value per well.
            double[][][] values = new double[contains][][];

            foreach (string line in lines)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;

                // Splits into elements using the specified char as the delimiter.
                List<string> elements = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                // A - H
                if (Regex.IsMatch(elements[0], "^([A-H])$"))
                {
                    row = elements[0];
                    alayteIndex = 0;

                    // Remove line identifier
                    elements.RemoveAt(0);
                }
                else if (alayteIndex > contains - 1)
                {
                    continue;
                }

                // Init arrays
                if (values[alayteIndex] == null)
                    values[alayteIndex] = new double[96][];

                // At most 12 values per line are read; any extra columns are ignored.
                for (int index = 0; index < Math.Min(elements.Count, LayoutWidth); index++)
                {
                    // Get the position in the measurement array that the value belongs to
                    alayte = elements[index];
                    // Invariant culture means a dot is the decimal separator. A token that fails
                    // to parse is logged and its well stays null, so it later becomes an empty
                    // position.
                    if (double.TryParse(alayte, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                    {
                        // For row "B" and index 2 the label is "B3". The helper returns a 1-based
                        // number, hence the subtraction.
                        int position = PositionHelpers.ToPositionNum(string.Format("{0}{1}", row, index + 1), LayoutWidth, LayoutHeight);
                        values[alayteIndex][position - 1] = new[] { value };
                    }
                    else
                    {
                        context?.Log.Error($"{elements[index]} is not numerical value.", null);
                    }
                }

                // The analyte index advances after every non-blank line, including the line that
                // carries the row letter.
                alayteIndex++;
            }

            List<Container<double>> containerList = new List<Container<double>>();

            for (int index = 0; index < contains; index++)
            {
                // Wells that never received a value become empty positions, so each container
                // still has 96 entries.
                Container<double> container = new Container<double>(new Matrix1D<double>(values[index].Select(point => new Position1D<double>(point ?? Array.Empty<double>()))));
                containerList.Add(container);
            }

            return new Containers<double>(containerList, null);
        }

        private IEnumerable<MetaData> ImportMetadata(string[] lines)
        {
            // If no line starts with the data header, the index is -1 and Take(-1) yields no
            // lines, so no metadata is produced.
            int dataIndex = Array.FindIndex(lines, line => line.StartsWith(DataHeader));
            lines = lines.Take(dataIndex).Where(line => !ExcludedMeta.Any(line.StartsWith)).ToArray();

            // The key is everything before the first colon and the id is that key with its spaces
            // removed: "Stack ID: 5" gives name "Stack ID", id "StackID" and value "5".
            return lines
                .Select(line => Regex.Match(line, @"([^:]+)\s*:\s*(.*)\s*"))
                .Where(match => match.Success)
                .Select(m => new MetaData(m.Groups[1].Value, m.Groups[1].Value.Replace(" ", ""), m.Groups[2].Value))
                .ToList();
        }

        /// <summary>
        /// The headers does not consistently represent the measured analytes.
        /// </summary>
        private int ParseLayoutType(string[] lines)
        {
            // Only the first line that matches the type pattern is used.
            Match match = lines.Select(l => Regex.Match(l, TypeRegex)).FirstOrDefault(m => m.Success);
            if (match == null)
                throw new Exception("The measurements type description is not recognized.");

            if (GetLayoutSize(match) != 96)
                throw new Exception("The layout size is not supported.");

            int analayesCount = GetAnalytesCount(match);
            // The pattern allows only counts of 1 or more, so -1 appears here only when the count
            // is missing or too large for an int.
            if (analayesCount < 1)
                throw new Exception("The measurements type is not supported.");

            return analayesCount;
        }

        private int GetLayoutSize(Match match)
        {
            Group group = match.Groups[LayoutSizeGroupName];
            // Returns -1 when the group is absent or its digits overflow an int, which then fails
            // the 96 check.
            return !group.Success || !int.TryParse(group.Value, out int size) ? -1 : size;
        }

        private int GetAnalytesCount(Match match)
        {
            // A Small-Spot layout always carries exactly one analyte.
            if (match.Groups[SingleSpotGroupName].Success) return 1;
            if (!match.Groups[MultiSpotGroupName].Success) return -1;

            Group group = match.Groups[AnalytesCountGroupName];
            return !group.Success || !int.TryParse(group.Value, out int size) ? -1 : size;
        }
    }
}
