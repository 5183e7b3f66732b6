/*
 * Works out which layout version a Victor Nivo workbook uses, then picks the operation parser and
 * matrix parsers for it. GetVersion(Workbook) reads raw version text from the parameters sheet, or
 * falls back to the newest version. The string overloads turn that text into one of four known
 * versions. Texts that parse but are not listed are sorted into the 2.0.2 or 2.5.0 band. The
 * resolved version then selects a parser type to instantiate and a set of matrix parsing methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationParserVersions;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    static class VersionResolver
    {
        /// <summary>
        /// Both legacy versions map to the same parser type and the same legacy matrix parsers
        /// below.
        /// </summary>
        private static readonly Version LegacyVersion3119 = new Version(3, 1, 1, 9);
        private static readonly Version LegacyVersion3059 = new Version(3, 0, 5, 9);
        private static readonly Version NewVersion202 = new Version(2, 0, 2);
        private static readonly Version NewVersion250 = new Version(2, 5, 0);

        /// <summary>
        /// Several versions may share one parser type. Each type is created through
        /// Activator.CreateInstance, so it needs a public parameterless constructor and must
        /// implement IOperationParser.
        /// </summary>
        private static readonly Dictionary<Version, Type> OperationParsers = new Dictionary<Version, Type>
        {
            {LegacyVersion3119, typeof(OperationParser_3_1_1_9)},
            {LegacyVersion3059, typeof(OperationParser_3_1_1_9)},
            {NewVersion202, typeof(OperationParser_2_0_2)},
            {NewVersion250, typeof(OperationParser_2_5_0)},
        };

        /// <summary>
        /// Order matters here: the last entry, 2.5.0, is what unparsable text resolves to in
        /// GetSupportedMatrixParsers.
        /// </summary>
        private static readonly List<Version> Versions = new List<Version>
        {
            LegacyVersion3119,
            LegacyVersion3059,
            NewVersion202,
            NewVersion250
        };

        /// <summary>
        /// Returns the raw cell text without parsing or validating it. The string overloads below
        /// resolve it later.
        /// </summary>
        public static string GetVersion(Workbook workbook)
        {
            var worksheet = workbook.Worksheets[Constants.WorksheetParametersName];
            if (worksheet == null)
            {
                // empty sheet should be generated in newest version, so if the sheet is missing we use default
                return Constants.NewestVersion;
            }

            // Starts at row 1, so a version label in row 0 is never seen.
            for (int i = 1; i <= worksheet.Cells.MaxDataRow; i++)
            {
                // If a matching row yields an empty value, scanning goes on, so a later row with
                // the same label can still supply the version.
                if (worksheet.Cells[i, 0].StringValue == Constants.WorksheetParametersVersionCell)
                {
                    // Named rowIdx but holds the column to begin scanning from.
                    int rowIdx = 1;
                    var version = OperationParserBase.GetNextValueInRow(worksheet, i, ref rowIdx);
                    if (!string.IsNullOrEmpty(version))
                    {
                        return version;
                    }
                }
            }

            // A version row that is missing or empty falls back to the newest format.
            return Constants.NewestVersion;
        }

        /// <summary>
        /// Creates a new parser instance on every call, so callers share no parser state.
        /// </summary>
        public static IOperationParser GetOperationParser(string version)
        {
            return GetVersionParser<IOperationParser>(version, OperationParsers);
        }

        /// <summary>
        /// Builds a new dictionary on each call. Across versions only the EndPoint and Kinetics
        /// methods differ; Spectrum and ZFocusScan use the same methods in every version.
        /// </summary>
        public static Dictionary<MeasurementType, MatrixParserMethod> GetSupportedMatrixParsers(string version)
        {
            var ver = GetVersion(version, Versions);
            if (ver == LegacyVersion3119 || ver == LegacyVersion3059)
            {
                return new Dictionary<MeasurementType, MatrixParserMethod> {
                    { MeasurementType.EndPoint, MatrixParser.ParseEndpointMatrix },
                    { MeasurementType.Kinetics, MatrixParser.ParseKineticWithHorizontalOrVerticalOrientation },
                    { MeasurementType.Spectrum, MatrixParser.ParseSpectrumCanBeEndpointMatrix },
                    { MeasurementType.ZFocusScan, MatrixParser.ParseSpectrumMatrixWithoutShift },
                };
            }
            
            // Reached only when the text is 2.0.2 or falls in the band below 2.5.0, for example
            // 2.1 or 2.0.2.0.
            if (ver == NewVersion202)
            {
                return new Dictionary<MeasurementType, MatrixParserMethod>
                {
                    { MeasurementType.EndPoint, MatrixParser.ParseEndpointMatrix },
                    { MeasurementType.Kinetics, MatrixParser.ParseSpectrumMatrixWithShift },
                    { MeasurementType.Spectrum, MatrixParser.ParseSpectrumCanBeEndpointMatrix },
                    { MeasurementType.ZFocusScan, MatrixParser.ParseSpectrumMatrixWithoutShift },
                };
            }

            // Used for 2.5.0, for parsed versions at or above it such as 3.2, and for unparsable
            // text, which resolves to Versions.Last().
            return new Dictionary<MeasurementType, MatrixParserMethod>
                       {
                           { MeasurementType.EndPoint, MatrixParser.ParseEndpointMatrixList },
                           { MeasurementType.Kinetics, MatrixParser.ParseKineticCanBeOnPlate },
                           { MeasurementType.Spectrum, MatrixParser.ParseSpectrumCanBeEndpointMatrix },
                           { MeasurementType.ZFocusScan, MatrixParser.ParseSpectrumMatrixWithoutShift },
                       };
        }

        private static T GetVersionParser<T>(string version, Dictionary<Version, Type> source)
        {
            var ver = GetVersion(version, source.Keys.ToList());
            // Unknown versions use the last dictionary entry, which relies on entry order.
            return (T)Activator.CreateInstance(source.ContainsKey(ver) ? source[ver] : source.Values.Last());
        }

        /// <summary>
        /// The result is always one of the listed versions, or 2.0.2 or 2.5.0 from banding. For
        /// example, "2.0.2." has its trailing dot trimmed, parses to 2.0.2, and is returned from
        /// the list.
        /// </summary>
        private static Version GetVersion(string version, List<Version> versions)
        {
            Version parsedVersion;
            // Unparsable text resolves to the last listed version; a null string throws here.
            if (Version.TryParse(version.TrimEnd('.'), out parsedVersion))
            {
                if (versions.Contains(parsedVersion))
                {
                    // Returns the list's own instance rather than the parsed one. The two are
                    // equal by value.
                    return versions.FirstOrDefault(x => x.Equals(parsedVersion));
                }

                // Unlisted versions are put in bands: anything below 2.5.0 (including 2.1) maps to
                // 2.0.2, anything else, including 3.x, to 2.5.0.
                return parsedVersion < NewVersion250 ? NewVersion202 : NewVersion250;
            }

            return versions.Last();
        }
    }
}
