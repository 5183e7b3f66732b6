/*
 * Turns pasted raw measurement text into groups of named matrices and then checks them against a
 * measurement configuration and a plate or rack layout. The text is URL-unescaped and split into
 * lines. A plate or analyte keyword line opens a new group, a line that matches a format's
 * single-line regex is appended to the current matrix, and any other line names a new matrix. The
 * regex templates are built from constants whose placeholder words are replaced with the culture's
 * number symbols and the expected value count. Validation checks group and matrix counts, matches
 * each matrix's whole data against its candidate formats, and compares matrix names and types
 * across groups.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace App
{
    internal class RawDataParser
    {
        /// <summary>
        /// POINT, SEPARATOR, NWMO, NaN, P_INF and N_INF are placeholder words inside the templates
        /// below. ValuePattern and ValueWrapPattern replace them before any regex is compiled.
        /// </summary>
        private const string Point = "POINT";
        private const string Separator = "SEPARATOR";
        private const string Nwmo = "NWMO";
        private const string NanLabel = "NaN";
        private const string InfPos = "P_INF";
        private const string InfNeg = "N_INF";
        /// <summary>
        /// These alternatives replace CONTKW in RegexContKw, so a keyword is matched in exactly
        /// these three spellings.
        /// </summary>
        private const string ContLabelPlate = "Plate|plate|PLATE";
        private const string ContLabelAnalyte = "Analyte|analyte|ANALYTE";
        /// <summary>
        /// After substitution this becomes, for example, "^(Plate|plate|PLATE)\s?\d+$". It matches
        /// a whole trimmed line such as "Plate 3" or "PLATE12", but not "Plate" alone.
        /// </summary>
        private const string RegexContKw = "^(CONTKW)\\s?\\d+$";
        /// <summary>
        /// Well identifiers are letters followed by a number without a leading zero, such as "A1"
        /// or "AB12". "A01" does not match.
        /// </summary>
        private const string RegexIndices = "[a-zA-Z]+[1-9][0-9]*";
        private const string RegexExponent = "[eE][-+]?[0-9]+";
        private const string RegexSign = "[+-]";
        private const string RegexDigits = "[0-9]+";
        /// <summary>
        /// POINT ends up inside a character class, so this matches "12", ".5" or "0.5" with the
        /// culture's decimal separator, but not "5.".
        /// </summary>
        private const string RegexUnsignedNumber = "([0-9]*[" + Point + "])?" + RegexDigits;
        private const string RegexNumber = RegexSign + "?" + RegexUnsignedNumber;
        /// <summary>
        /// A float is the culture's +inf, -inf or NaN symbol, or a signed number with an optional
        /// exponent, such as "-1.5e3".
        /// </summary>
        private const string RegexFloat = "((" + InfPos + ")|(" + InfNeg + ")|(" + NanLabel + ")|(" + RegexNumber + "(" + RegexExponent + ")?))";
        /// <summary>
        /// A lone "-" is also accepted wherever a float item is allowed.
        /// </summary>
        private const string RegexFloatItem = "(-|" + RegexFloat + ")";
        /// <summary>
        /// Comma or semicolon separates the two coordinates of an XY pair.
        /// </summary>
        private const string RegexSeparator = "(,|;)";
        /// <summary>
        /// One line of whitespace-separated float items, with no count limit.
        /// </summary>
        private const string RegexFloatMxn =
            "^(" + RegexFloatItem + ")(\\s+" + RegexFloatItem + ")*$";
        /// <summary>
        /// NWMO becomes numPos - 1, so for 96 wells the pattern is "{95}" items plus one final
        /// item, which is exactly 96 values. Trailing whitespace is allowed.
        /// </summary>
        private const string RegexFloatMxnFixedCount =
            "^(" + RegexFloatItem + "\\s+){" + Nwmo + "}(" + RegexFloatItem + ")\\s*$";
        /// <summary>
        /// A well identifier followed by one or more float items. The templates that use it add the
        /// anchors.
        /// </summary>
        private const string RegexOneCoordMxn =
            RegexIndices + "\\s+(" + RegexFloatItem + ")(\\s+" + RegexFloatItem + ")*";
        /// <summary>
        /// A well identifier followed by x/y pairs such as "A1 1.0,2.0 1.5;2.5". Each pair is
        /// separated from the next by whitespace.
        /// </summary>
        private const string RegexOneCoordMxnFloat96 =
            RegexIndices + "\\s+" + RegexFloat + RegexSeparator + RegexFloat + "(\\s+" +
            RegexFloat + RegexSeparator + RegexFloat + ")*";
        /// <summary>
        /// The entries are shared by every parser. Order matters, because lookups take the first
        /// entry whose regex matches.
        /// </summary>
        private static readonly List<MatrixPattern> FormatCfgEntries;

        private readonly CultureInfo culture;

        static RawDataParser()
        {
            // Each entry pairs a SingleLineRegex, used on every line while splitting, with a Regex
            // that is matched against a matrix's whole concatenated data during validation. The
            // Endpoint message takes one format argument and the others take width and height.
            FormatCfgEntries =
                new List<MatrixPattern>
                {
                    new MatrixPattern
                    {
                        SingleLineRegex = RegexFloatMxn,
                        Regex = RegexFloatMxnFixedCount,
                        MatrixCount = 1,
                        ErrorMessage = "The raw data should contain {0} numerical values separated by spaces.",
                        DataType = MatrixType.Endpoint,
                        MatrixDataType = MatrixDataType.X
                    },
                    new MatrixPattern
                    {
                        SingleLineRegex = "^" + RegexOneCoordMxn + "$",
                        Regex = "^(" + RegexOneCoordMxn + "[\\s]*)*$",
                        MatrixCount = 1,
                        ErrorMessage =
                            "The raw data should contain lists of numerical values (the measurements) separated by spaces for each well, with each list starting with the well identifier for a {0}x{1} plate.",
                        DataType = MatrixType.Kinetics,
                        MatrixDataType = MatrixDataType.X
                    },
                    new MatrixPattern
                    {
                        SingleLineRegex = "^" + RegexOneCoordMxnFloat96 + "[\\s]*$",
                        Regex = "^(" + RegexOneCoordMxnFloat96 + "[\\s]*)*$",
                        MatrixCount = 1,
                        ErrorMessage =
                            "The raw data should contain lists of numerical values (the measurements) separated by spaces for each well, with each list starting with the well identifier for a {0}x{1} plate.",
                        DataType = MatrixType.Kinetics,
                        MatrixDataType = MatrixDataType.XY
                    },
                    new MatrixPattern
                    {
                        SingleLineRegex = "^" + RegexOneCoordMxn + "$",
                        Regex = "^(" + RegexOneCoordMxn + "[\\s]*)*$",
                        MatrixCount = 1,
                        ErrorMessage =
                            "The raw data should contain lists of numerical values (the measurements) separated by spaces for each well, with each list starting with the well identifier for a {0}x{1} plate.",
                        DataType = MatrixType.Spectral,
                        MatrixDataType = MatrixDataType.X
                    },
                    new MatrixPattern
                    {
                        SingleLineRegex = "^" + RegexOneCoordMxnFloat96 + "[\\s]*$",
                        Regex = "^(" + RegexOneCoordMxnFloat96 + "[\\s]*)*$",
                        MatrixCount = 1,
                        ErrorMessage =
                            "The raw data should contain lists of numerical values (the measurements) separated by spaces for each well, with each list starting with the well identifier for a {0}x{1} plate.",
                        DataType = MatrixType.Spectral,
                        MatrixDataType = MatrixDataType.XY
                    },
                    new MatrixPattern
                    {
                        SingleLineRegex = "^" + RegexOneCoordMxnFloat96 + "[\\s]*$",
                        Regex = "^(" + RegexOneCoordMxnFloat96 + "[\\s]*)*$",
                        MatrixCount = 1,
                        ErrorMessage =
                            "The raw data should contain lists of numerical values (the measurements) separated by spaces for each well, with each list starting with the well identifier for a {0}x{1} plate.",
                        DataType = MatrixType.ZFocusScan,
                        MatrixDataType = MatrixDataType.XY
                    },
                    new MatrixPattern
                    {
                        SingleLineRegex =
                            "(" + DiHeaderSyntax() + ")|(^" + RegexOneCoordMxn + "$)",
                        Regex =
                            DiHeaderSyntax() + "\\s(" + RegexOneCoordMxn + "[\\s]*)*$",
                        MatrixCount = 1,
                        DataType = MatrixType.Scan,
                        ErrorMessage =
                            "The raw data should contain valid indices and lists of numerical values (the measurements) separated by spaces for each well, with each list starting with the well identifier for a {0}x{1} plate.",
                        MatrixDataType = MatrixDataType.XYZ
                    }
                };
        }

        /// <summary>
        /// The culture decides the decimal separator, list separator and NaN/infinity symbols that
        /// are substituted into every pattern.
        /// </summary>
        public RawDataParser(CultureInfo culture)
        {
            this.culture = culture;
        }

        private CultureInfo Culture => culture;

        /// <summary>
        /// Builds the case-insensitive scan header "Indices X:...;Y:...", with an optional
        /// ";Units:...". The named groups are XIndices, YIndices and Units. For example, "Indices
        /// X:0:+1:10;Y:5;Units:nm".
        /// </summary>
        private static string DiHeaderSyntax()
        {
            return "^((?i)Indices " + "X:(?<XIndices>(" + DiIndicesSyntax("X") + "))" + ";" +
                   "Y:(?<YIndices>(" + DiIndicesSyntax("Y") + "))" + "(;Units:(?<Units>[\\w\\(\\)\\s-]+))?)";
        }

        /// <summary>
        /// The three index forms are tried as alternatives in this order: an explicit list, a
        /// start/step/count range, and a single value.
        /// </summary>
        private static string DiIndicesSyntax(string groupName)
        {
            return DiListFloatItemsSyntax(groupName) + "|" + DiListElementsRangeIndicesItemSyntax(groupName) + "|" +
                   DiListSingleFloatItemSyntax(groupName);
        }

        /// <summary>
        /// A list needs at least two floats joined by the list separator that
        /// CsvFormatter.DetermineListSeparator returns for the culture.
        /// </summary>
        private static string DiListFloatItemsSyntax(string groupName)
        {
            return "(?<" + groupName + "IndicesArray>((" + RegexFloat + ")+(" + Separator + "(" + RegexFloat + "))+))";
        }

        private static string DiListElementsRangeIndicesItemSyntax(string groupName)
        {
            return "(?<" + groupName + "IndicesRange>(" + DiListElementsRangeIndicesSyntax(groupName) + "))";
        }

        /// <summary>
        /// Range form Start[:Step]:Count. The step must carry an explicit sign, so "0:+0.5:20" and
        /// "0:20" match but "0:0.5:20" does not.
        /// </summary>
        private static string DiListElementsRangeIndicesSyntax(string groupName)
        {
            return "(?<" + groupName + "Start>(" + RegexNumber + "))" + "(:" +
                   "(?<" + groupName + "Step>(" + RegexSign + "{1}" + RegexUnsignedNumber + "))" + ")?:" +
                   "(?<" + groupName + "Count>(" + RegexDigits + "))";
        }

        private static string DiListSingleFloatItemSyntax(string groupName)
        {
            return "(?<" + groupName + "SingleNumericRange>(" + RegexFloat + "))";
        }

        /// <summary>
        /// Only the Scan entry has MatrixDataType XYZ, so this returns its line pattern, which
        /// accepts either a scan header or a well line. That pattern has no NWMO placeholder, so
        /// the default count is irrelevant.
        /// </summary>
        internal static string FindSingleLinePattern(CultureInfo culture)
        {
            return ValuePattern(culture, FormatCfgEntries.First(c => c.MatrixDataType == MatrixDataType.XYZ).SingleLineRegex);
        }

        /// <summary>
        /// NWMO is replaced by numPos - 1, so numPos 96 writes "95". The decimal separator is
        /// escaped because a "." would otherwise match any character.
        /// </summary>
        private static string ValuePattern(CultureInfo culture, string regex, int numPos = 0)
        {
            regex = regex
                .Replace(Point, Regex.Escape(culture.NumberFormat.NumberDecimalSeparator))
                .Replace(Separator, CsvFormatter.DetermineListSeparator(culture))
                .Replace(Nwmo, (numPos - 1).ToString(CultureInfo.InvariantCulture))
                .Replace(NanLabel, Regex.Escape(culture.NumberFormat.NaNSymbol))
                .Replace(InfPos, Regex.Escape(culture.NumberFormat.PositiveInfinitySymbol))
                .Replace(InfNeg, Regex.Escape(culture.NumberFormat.NegativeInfinitySymbol));
            return regex;
        }

        /// <summary>
        /// Same substitutions as ValuePattern, except that "{NWMO}" becomes "*". The fixed-count
        /// endpoint pattern then accepts any number of values, which is used for racks.
        /// </summary>
        private static string ValueWrapPattern(CultureInfo culture, string regex)
        {
            regex = regex
                .Replace(Point, Regex.Escape(culture.NumberFormat.NumberDecimalSeparator))
                .Replace(Separator, CsvFormatter.DetermineListSeparator(culture))
                .Replace("{" + Nwmo + "}", "*")
                .Replace(NanLabel, Regex.Escape(culture.NumberFormat.NaNSymbol))
                .Replace(InfPos, Regex.Escape(culture.NumberFormat.PositiveInfinitySymbol))
                .Replace(InfNeg, Regex.Escape(culture.NumberFormat.NegativeInfinitySymbol));
            return regex;
        }

        /// <summary>
        /// When the kind is already known, only that keyword is tested. Otherwise analyte is tried
        /// before plate, and the first hit fixes usePlexContainers for all later lines. If neither
        /// matches, the flag stays null.
        /// </summary>
        public bool DetectContainerKeyword(string data, ref bool? usePlexContainers)
        {
            if (usePlexContainers.HasValue)
            {
                var regex = RegexContKw.Replace("CONTKW", usePlexContainers.Value ? ContLabelAnalyte : ContLabelPlate);
                    return Regex.IsMatch(data, regex);
            }
            if (Regex.IsMatch(data, RegexContKw.Replace("CONTKW", ContLabelAnalyte)))
            {
                usePlexContainers = true;
                return true;
            }
            if (DetectContainerKeyword(data))
            {
                usePlexContainers = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests only the plate keyword and leaves the plex flag untouched.
        /// </summary>
        public bool DetectContainerKeyword(string data)
        {
            return Regex.IsMatch(data, RegexContKw.Replace("CONTKW", ContLabelPlate));
        }

        /// <summary>
        /// Without a configuration, or when containerIndex is past its Matrices, the shared list is
        /// returned with its {0}/{1} templates unfilled. Otherwise only entries of that configured
        /// matrix's type are kept. The local MatrixPattern here only carries that type into the
        /// filter.
        /// </summary>
        private List<MatrixPattern> GetCandidateFormats(SupportedMeasurements measurements, int containerIndex)
        {
            var candidates = new MatrixPattern();
            if (measurements?.Matrices == null || measurements.Matrices.Length <= containerIndex)
            {
                return FormatCfgEntries;
            }
            candidates.DataType = measurements.Matrices[containerIndex].Type;
            // Copies are filled, so the shared entries keep their message templates for the next
            // plate size.
            var possibleFormats = FormatCfgEntries.FindAll(c => c.DataType == candidates.DataType)
                .ConvertAll(c => new MatrixPattern
                {
                    SingleLineRegex = c.SingleLineRegex, Regex = c.Regex, MatrixCount = c.MatrixCount,
                    ErrorMessage = c.ErrorMessage, DataType = c.DataType, MatrixDataType = c.MatrixDataType
                });
            FillErrorMessages(possibleFormats, measurements);
            return possibleFormats;
        }

        /// <summary>
        /// Endpoint messages receive the well count (12 x 8 gives 96), while the other types
        /// receive width and height separately.
        /// </summary>
        private static void FillErrorMessages(List<MatrixPattern> possibleFormats, SupportedMeasurements measurements)
        {
            foreach (var entry in possibleFormats)
            {
                entry.ErrorMessage = entry.DataType.Equals(MatrixType.Endpoint)
                ? string.Format(entry.ErrorMessage, measurements.Width * measurements.Height)
                : string.Format(entry.ErrorMessage, measurements.Width, measurements.Height);
            }
        }

        /// <summary>
        /// Empty or null content fails at once. Otherwise the text is grouped first and validated
        /// afterwards, and success also reports whether analyte keywords were detected.
        /// </summary>
        public ParseResult ParseRawData(string content, SupportedMeasurements currentContainer, BaseLayout layout, bool forceImplicitContKw = false)
        {
            if (string.IsNullOrEmpty(content))
            {
                return ParseResult.Failure("The data string format was not recognized.");
            }
            var errorMessage = string.Empty;
            bool iSPlexContNumKw;
            var containers = CreateContainerEntry(content, currentContainer, forceImplicitContKw, out iSPlexContNumKw);

            if (!ValidateDataFiles(containers, currentContainer, layout, ref errorMessage))
            {
                return ParseResult.Failure(errorMessage);
            } 
            return ParseResult.Success(containers, iSPlexContNumKw);
        }

        private List<MatrixGroup> CreateContainerEntry(string content, SupportedMeasurements currentContainer,
            bool forceImplicitContKw, out bool isPlexContNumKw)
        {
            // Percent-encoded input is decoded before splitting. Trimming stops leading or
            // trailing blank lines from mattering.
            content = System.Uri.UnescapeDataString(content).Trim();
            // Splitting on both CR and LF while removing empty entries makes CRLF, LF and blank
            // lines all behave the same.
            var containers = content.Split(new[] {'\n', '\r'}, System.StringSplitOptions.RemoveEmptyEntries)
                .ToList();
            int containerIndex = 0;
            int matrixIndex = 0;
            var containerResult = new List<MatrixGroup>();
            // A configured plex flag restricts keyword detection to that kind. A null flag lets
            // the first keyword line decide.
            bool? usePlex = currentContainer?.UsePlexContainers;
            foreach (var uiRow in containers)
            {
                var formatType = uiRow.Trim();
                // DetectContainerKeyword runs before the forceImplicitContKw test, so the plex
                // flag can still be set when forcing. In that case the keyword line is then
                // handled as a normal line, usually becoming a matrix name.
                if (DetectContainerKeyword(formatType, ref usePlex) && !forceImplicitContKw)
                {
                    containerResult.Add(new MatrixGroup{Name = uiRow.Trim()});
                    containerIndex = containerResult.Count - 1;
                    continue;
                }
                // Data that appears before any keyword line goes into one unnamed group.
                if (containerResult.Count == 0)
                {
                    containerResult.Add(new MatrixGroup());
                }
                // The candidate formats come from the configured matrix at matrixIndex, which is
                // the matrix that lines are currently being added to.
                var matchingFormat = GetCandidateFormats(currentContainer, matrixIndex).FirstOrDefault(f => Regex.IsMatch(formatType, ValuePattern(Culture, f.SingleLineRegex)));
                if (matchingFormat != null )
                {
                    var container = containerResult[containerIndex];
                    // A matching line is appended to the current matrix of the current group, and
                    // an unnamed matrix is created if the group has none yet.
                    var matrix = ContinueExistingContainer(container, ref matrixIndex);
                    ApplyMetaData(matrix, matchingFormat.DataType, matchingFormat.MatrixDataType);
                    ConcatenateMatrix(matrix, formatType);
                }
                else
                {
                    // A line that matches no candidate format names a new matrix, and the data
                    // lines after it are appended there.
                    containerResult[containerIndex].Matrices.Add(new MatrixEntry { Name = formatType});
                    matrixIndex = containerResult[containerIndex].Matrices.Count - 1;
                }
            }
            // No keyword, and no configured flag, counts as non-plex.
            isPlexContNumKw = usePlex ?? false;
            return containerResult;
        }

        /// <summary>
        /// If the group has no matrix yet, an unnamed one is created and the index is reset to 0.
        /// Otherwise the most recently named matrix, at matrixIndex, is returned.
        /// </summary>
        private MatrixEntry ContinueExistingContainer(MatrixGroup container, ref int matrixIndex)
        {
            if (container.Matrices.Count == 0)
            {
                matrixIndex = 0;
                container.Matrices.Add(new MatrixEntry());
            }
            return container.Matrices[matrixIndex];
        }

        /// <summary>
        /// Types are set only by a matrix's first data line, so later lines cannot change them
        /// here. IncrementalValidityCheck may overwrite them later.
        /// </summary>
        private void ApplyMetaData(MatrixEntry matrix, MatrixType dataType, MatrixDataType matrixDataType)
        {
            if (string.IsNullOrEmpty(matrix.Data))
            {
                matrix.DataType = dataType;
                matrix.MatrixDataType = matrixDataType;
            }
        }

        /// <summary>
        /// Checks run in this order: at least one group, rack restrictions, equal matrix counts,
        /// the configured matrix count, whole-data format per group when a layout is given, and
        /// then names and types across groups for non-racks. The first failure sets errorMessage.
        /// </summary>
        private bool ValidateDataFiles(List<MatrixGroup> candidates, 
            SupportedMeasurements currentContainer, BaseLayout layout, ref string errorMessage)
        {
            var cfg = new ValueWrapper();
            cfg.Cfg = currentContainer;
            cfg.Layout = layout;
            // Rack mode holds if either the configuration says so or the layout is a RackLayout.
            var isRack = ((cfg.Cfg?.IsRack ?? false) || cfg.Layout is RackLayout);
            if (candidates.Count < 1)
            {
                errorMessage = "The input data contains no plates";
                return false;
            }
            if (isRack)
            {
                if(cfg.Cfg?.UsePlexContainers ?? false)
                {
                    errorMessage = "Rack layouts do not support multiplex data.";
                    return false;
                }
                if (candidates.Count > 1)
                {
                    errorMessage = "Rack layouts do not support multiple plate data.";
                    return false;
                }
            }
            // The first group's matrix count is the reference that the other groups and the
            // configuration are compared with.
            cfg.MatrixCount = candidates[0].Matrices.Count;
            if (!isRack)
            {
                if (!candidates.TrueForAll(c => c.Matrices.Count == cfg.MatrixCount))
                {
                    errorMessage = "Every plate must contain the same count of matrices!";
                    return false;
                }
            }
            // A configuration without Matrices gives 0, which skips the count restriction.
            var expectedMatrixCount = cfg.Cfg?.Matrices?.Length ?? 0;
            if (expectedMatrixCount != 0 && cfg.MatrixCount != expectedMatrixCount)
            {
                errorMessage = string.Format("A number of matrices per container is restricted to {0}.", expectedMatrixCount);
                return false;
            }
            cfg.Result = errorMessage;
            if (cfg.Layout != null)
            {
                // TakeWhile stops at the first group that fails, so a shorter count signals
                // failure. cfg.Result then holds that group's message.
                if (candidates.TakeWhile((c, i) => IncrementalValidityCheck(c, currentContainer, layout, i, out cfg.Result))
                        .Count() != candidates.Count)
                {
                    errorMessage = cfg.Result;
                    return false;
                }
            }
            // Racks skip the cross-group comparison, because by this point a rack has exactly one
            // group.
            return !isRack ? ValidateMatrixMetadata(candidates, cfg.MatrixCount, ref errorMessage) : true;
        }

        /// <summary>
        /// Bundles the values that the validation lambda reads and writes, so the failing group's
        /// message can be returned through an out field.
        /// </summary>
        private struct ValueWrapper
        {
            public int MatrixCount;
            public SupportedMeasurements Cfg; //Current container
            public BaseLayout Layout; //Layout
            public string Result;
        }


        /// <summary>
        /// Every group is compared with the first group at each matrix position, checking
        /// MatrixDataType, then the name (case-sensitive), then DataType. Equal matrix counts were
        /// already enforced, so the indexing stays in range.
        /// </summary>
        private bool ValidateMatrixMetadata(List<MatrixGroup> candidates, int matrixCount, ref string errorMessage)
        {
            for (int matrixIndex = 0; matrixIndex < matrixCount; matrixIndex++)
            {
                if (!candidates.TrueForAll(c => c.Matrices[matrixIndex].MatrixDataType == candidates[0].Matrices[matrixIndex].MatrixDataType))
                {
                    errorMessage = "Matrices must have the same types across the containers!";
                    return false;
                }
                if (!candidates.TrueForAll(c => string.Equals(c.Matrices[matrixIndex].Name, candidates[0].Matrices[matrixIndex].Name)))
                {
                    errorMessage = "Matrices must have the same names across the containers!";
                    return false;
                }
                if (!candidates.TrueForAll(c => c.Matrices[matrixIndex].DataType == candidates[0].Matrices[matrixIndex].DataType))
                {
                    errorMessage = "Matrices must have the same data types across the containers!";
                    return false;
                }
            }
            return true;
        }

        private string ValuePattern(string regex, int containerSize = 0)
        {
            return ValuePattern(Culture, regex, containerSize);
        }

        /// <summary>
        /// Returns the first candidate whose line pattern matches. acceptable turns false only when
        /// the line matches none of the candidates but does match some format, meaning it is data
        /// of another type. A line that matches nothing stays acceptable and may be a matrix name.
        /// </summary>
        public MatrixPattern FindMatchingPattern(string testString, SupportedMeasurements currentContainer, int containerInd, out bool acceptable)
        {
            var candidates = GetCandidateFormats(currentContainer, containerInd);
            acceptable = true;
            var matchingEntry = candidates.FirstOrDefault(f => Regex.IsMatch(testString, ValuePattern(Culture, f.SingleLineRegex)));
            if (matchingEntry == null)
            {
                // The filtered candidates are copies and MatrixPattern keeps reference equality,
                // so Contains excludes nothing then. Entries of the same type share the
                // candidates' regexes and still fail. Without a configuration the candidates are
                // the shared list itself, so nothing remains to test.
                var otherMatch = FormatCfgEntries.Where(f => !candidates.Contains(f))
                    .FirstOrDefault(f => Regex.IsMatch(testString, ValuePattern(Culture, f.SingleLineRegex)));
                acceptable = otherMatch == null;
            }
            return matchingEntry;
        }

        /// <summary>
        /// True if the line matches the line pattern of any known format, regardless of the
        /// configuration.
        /// </summary>
        internal static bool IsValidRawData(CultureInfo culture, string singleData)
        {
            return FormatCfgEntries.Any(f =>
                new Regex(ValuePattern(culture, f.SingleLineRegex)).IsMatch(singleData));
        }

        /// <summary>
        /// string.Join treats a null Data as empty, and the Trim removes the leading newline, so
        /// the first line is stored without a blank line before it.
        /// </summary>
        private void ConcatenateMatrix(MatrixEntry matrixCandidates, string lineData)
        {
            matrixCandidates.Data = string.Join(System.Environment.NewLine, new[]
            {
                matrixCandidates.Data,
                lineData
            }).Trim();
        }

        /// <summary>
        /// Runs the per-group checks for one group against a reference group, which may be null.
        /// The checks are the matrix count, the configured count, the whole-data format when a
        /// layout is given, and then names and types.
        /// </summary>
        public bool ValidatePlateGroup(MatrixGroup container, MatrixGroup candidateFile, SupportedMeasurements currentContainer, BaseLayout layout, int container_index, out string messages)
        {
            if (candidateFile != null)
            {
                if (container.Matrices.Count != candidateFile.Matrices.Count) {
                    messages = "Every plate must contain the same count of matrices!";
                    return false;
                }
            }

            var expectedMeasurementCount = currentContainer?.Matrices?.Length ?? 0;
            if (expectedMeasurementCount > 0)
            {
                if (container.Matrices.Count != expectedMeasurementCount)
                {
                    messages = string.Format("A number of matrices per container is restricted to {0}.", expectedMeasurementCount);
                    return false;
                }
            }
            if (layout != null)
            {
                if (!IncrementalValidityCheck(container, currentContainer, layout, container_index, out messages))
                {
                    return false;
                }
            }
            return CheckMatrixMetadata(container, candidateFile, out messages);
        }

        /// <summary>
        /// A null or empty reference always passes. The loop follows the reference's matrix count,
        /// which ValidatePlateGroup has already made equal to this group's.
        /// </summary>
        private bool CheckMatrixMetadata(MatrixGroup container, MatrixGroup candidateFile, out string messages)
        {
            messages = "";
            if (candidateFile == null || !candidateFile.Matrices.Any())
            {
                return true;
            }
            for (int mIndex = 0; mIndex < candidateFile.Matrices.Count; mIndex++)
            {
                if (container.Matrices[mIndex].MatrixDataType != candidateFile.Matrices[mIndex].MatrixDataType)
                {
                    messages = "Matrices must have the same types across the containers!";
                    return false;
                }
                if (!string.Equals(container.Matrices[mIndex].Name, candidateFile.Matrices[mIndex].Name))
                {
                    messages = "Matrices must have the same names across the containers!";
                    return false;
                }
                if (container.Matrices[mIndex].DataType != candidateFile.Matrices[mIndex].DataType)
                {
                    messages = "Matrices must have the same data types across the containers!";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each matrix is checked against the formats configured for its position. The first format
        /// whose whole-data regex matches one of the expected sizes wins and overwrites the
        /// matrix's types. If none matches, all candidate messages are joined into one.
        /// </summary>
        private bool IncrementalValidityCheck(MatrixGroup container, SupportedMeasurements currentContainer, BaseLayout layout, int containerInd, out string messages)
        {
            messages = string.Empty;
            var rackNumPos = GetExpectedNumberOfSpecimen(currentContainer, layout, containerInd);
            for (int mIndex = 0; mIndex < container.Matrices.Count; mIndex++)
            {
                var matrix = container.Matrices[mIndex];
                var candidateFormats = GetCandidateFormats(currentContainer, mIndex);
                var dataValue = matrix.Data.Trim();
                try
                {
                    // FirstOrDefault stops at the first format that matches any expected size, so
                    // the format order in FormatCfgEntries decides between formats that fit the
                    // same data.
                    var fItem = candidateFormats.FirstOrDefault(f => rackNumPos.Any(l => RegexLineFormatCheck(f, dataValue, l)));
                    if (fItem != null)
                    {
                        matrix.MatrixDataType = fItem.MatrixDataType;
                        matrix.DataType = fItem.DataType;
                    }
                    else
                    {
                        messages = string.Join(" ", candidateFormats.Select(f => f.ErrorMessage)).Trim();
                        return false;
                    }
                }
                catch (System.InvalidOperationException)
                {
                    // Regex construction or matching that throws InvalidOperationException is
                    // reported as this single message.
                    messages = "Data can be valid only for one data type!";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null layout throws ArgumentException. Non-rack layouts return two sizes, the layout's
        /// full position count and the positions used by this plate's container. Endpoint data is
        /// accepted with either count, for example 96 or 60 values. Racks return a single size-less
        /// entry.
        /// </summary>
        private static ContainerLayout[] GetExpectedNumberOfSpecimen(SupportedMeasurements currentContainer, BaseLayout layout, int containerInd)
        {
            var rack = currentContainer != null && currentContainer.IsRack || layout is RackLayout;
            if (layout == null)
            {
                throw new System.ArgumentException("layout");
            }
            // The plate index is mapped to a container index of the layout, and the cast to Layout
            // reads that container's used positions.
            var wellIndex = layout.GetContainerIndexByPlateIndex(containerInd);
            if (!rack)
            {
                return new ContainerLayout[]
                {
                    ContainerLayout.CreateWells(layout.NumPositions),
                    ContainerLayout.CreateWells(((Layout)layout).Containers[wellIndex].NumPositionsUsed())
                };
            }
            return new ContainerLayout[] {ContainerLayout.CreateRack()};
        }

        /// <summary>
        /// Non-endpoint data over 1,000,000 characters is checked line by line with the single-line
        /// pattern. For Scan data this accepts header lines and well lines in any order. Scan's
        /// whole pattern otherwise runs in Multiline mode, so its $ can also match at line ends.
        /// </summary>
        private bool RegexLineFormatCheck(MatrixPattern f, string data, ContainerLayout size)
        {
            if (f.DataType != MatrixType.Endpoint)
            {
                if (data.Length > 1000000)
                {
                    var rx = new Regex(ValuePattern(size, f.SingleLineRegex));
                    return data.Split(new[] {'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries).All(rx.IsMatch);
                }
            }
            if (f.DataType == MatrixType.Scan)
            {
                var rx = new Regex(ValuePattern(size, f.Regex), RegexOptions.Multiline); 
                return rx.IsMatch(data);
            }
            else
            {
                var rx = new Regex(ValuePattern(size, f.Regex));
                return rx.IsMatch(data);
            }
        }

        /// <summary>
        /// Well sizes insert their position count into NWMO, while racks drop the count through
        /// ValueWrapPattern.
        /// </summary>
        private string ValuePattern(ContainerLayout layout, string regex)
        {
            return !layout.IsRack ? ValuePattern(Culture, regex, layout.NumPos) : ValueWrapPattern(Culture, regex);
        }

        /// <summary>
        /// Describes one accepted raw-data format. The internal constructor limits creation to this
        /// assembly, and the properties stay settable so that copies can receive filled-in error
        /// messages.
        /// </summary>
        public class MatrixPattern
        {
            private string _singleLineRegex;
            private string _regex;
            private int _matrixCount;
            private string _errorMessage;
            private MatrixType _dataType;
            private MatrixDataType _matrixDataType;

            internal MatrixPattern() { }
            public string SingleLineRegex { get => _singleLineRegex; set => _singleLineRegex = value; }
            public string Regex          { get => _regex; set => _regex = value; }
            public int    MatrixCount      { get => _matrixCount; set => _matrixCount = value; }
            public string ErrorMessage     { get => _errorMessage; set => _errorMessage = value; }
            public MatrixType DataType     { get => _dataType; set => _dataType = value; }
            public MatrixDataType MatrixDataType { get => _matrixDataType; set => _matrixDataType = value; }
        }

        /// <summary>
        /// Describes one expected data size. For a rack NumPos is 0, because the rack pattern
        /// ignores counts.
        /// </summary>
        private class ContainerLayout
        {
            private readonly bool _isRack;
            private readonly int _numPos;

            private ContainerLayout(bool isRack, int numPos)
            {
                _isRack = isRack;
                _numPos = numPos;
            }

            public bool IsRack => _isRack;
            public int NumPos => _numPos;

            public static ContainerLayout CreateRack()
            {
                return new ContainerLayout(true, 0);
            }

            public static ContainerLayout CreateWells(int numPos)
            {
                return new ContainerLayout(false, numPos);
            }
        }

        /// <summary>
        /// A failure carries only the message, with Plates null and UsePlexContainers false. A
        /// success carries the groups and a null message.
        /// </summary>
        internal class ParseResult
        {
            private readonly bool _isValid;
            private readonly string _errorMessage;
            private readonly List<MatrixGroup> _plates;
            private readonly bool _usePlexContainers;

            private ParseResult(bool isValid, string errorMessage, List<MatrixGroup> plates, bool usePlexContainers)
            {
                _isValid = isValid;
                _errorMessage = errorMessage;
                _plates = plates;
                _usePlexContainers = usePlexContainers;
            }
            public bool IsValid => _isValid;
            public string ErrorMessage => _errorMessage;
            public List<MatrixGroup> Plates => _plates;

            public bool UsePlexContainers => _usePlexContainers;

            public static ParseResult Success(List<MatrixGroup> plates, bool usePlexContainers)
            {
                return new ParseResult(true, null, plates, usePlexContainers);
            }

            public static ParseResult Failure(string errorMessage)
            {
                return new ParseResult(false, errorMessage, null, false);
            }
        }
    }
}
