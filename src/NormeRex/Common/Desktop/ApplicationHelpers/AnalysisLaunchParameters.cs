/*
 * Turns the analysis application's command-line arguments into launch options, and turns those
 * options back into argument text. ParseCommandLineParameters can first replace the arguments with
 * the contents of an @-prefixed response file, split by SplitCommandLine. It then takes the first
 * argument as the assay package path when it has an assay extension, sets each flag by exact
 * case-insensitive match, and passes each remaining argument to the parser in
 * ArgumentsWithParametersParsers whose key it starts with. Those parsers write directly into the
 * instance being built and use TrimMatchingQuotes to strip surrounding quotes from values.
 * ToString and the *Persisted properties go the other way and produce text the parser accepts
 * again. Deriving from MarshalByRefObject lets an instance be used by reference across application
 * domains.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using NormeRex.Data.Roslyn;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    public class AnalysisLaunchParameters : MarshalByRefObject, IAnalysisLaunchParameters
    {
        public AnalysisLaunchParameters()
        {
            // Unknown is the "no report" state: ToString and ReportFormatPersisted skip the report
            // argument for it, and the export parser changes it only when it recognizes a format.
            ReportFormat = ReportFormat.Unknown;
        }

        /// <summary>
        /// Keys without a trailing colon are whole-argument flags, compared to each argument in
        /// full, ignoring case, so "/calc-log:x" does not also set Calculate.
        /// </summary>
        public const string NoAppWinKey = "/noappwin";

        public const string CalculateKey = "/calc";

        /// <summary>
        /// This is a suffix of the tweaks argument, not a standalone key; the tweaks parser strips
        /// it together with the colon before it.
        /// </summary>
        public const string ImportTweaksSaveKey = "saveprotocol";

        public const string PrintKey = "/print";

        public const string ExitKey = "/exit";

        /// <summary>
        /// This is a trailing suffix of the export-report argument, not a standalone key. It is
        /// compared case-sensitively against the last colon-separated piece.
        /// </summary>
        public const string ExportNoLaunchKey = "nolaunch";

        public const string IgnoreMruUpdatesKey = "/ignoremru";

        public const string NoSaveKey = "/nosave";

        public const string AutoLoginKey = "/autologin";

        public const string NoTopmostKey = "/notopmost";

        public const string ExportAllKey = "/export-all";

        /// <summary>
        /// Keys ending in a colon carry a value after the colon and are dispatched through
        /// ArgumentsWithParametersParsers. None of these prefixes starts another, so each argument
        /// matches at most one parser.
        /// </summary>
        public const string ImportTweaksKey = "/import-tweaks:";

        public const string ImportRawKey = "/import-raw:";

        public const string ImportFieldKey = "/import-field:";

        public const string ImportSampleIDsKey = "/import-sampleids:";

        public const string ImportContainerIDsKey = "/import-containerids:";

        public const string TabKey = "/tab:";

        public const string ExportReportKey = "/export-report:";

        public const string CalculationLogKey = "/calc-log:";

        public const string ErrorLogKey = "/error-log:";

        /// <summary>
        /// Each parser gets the whole raw argument, removes its key prefix, and writes the parsed
        /// value into the instance passed in. A later argument with the same key overwrites an
        /// earlier one.
        /// </summary>
        public static readonly Dictionary<string, Action<string, AnalysisLaunchParameters>> ArgumentsWithParametersParsers = new Dictionary<string, Action<string, AnalysisLaunchParameters>>
        {
            {
                ImportTweaksKey, (arg, launchParams) =>
                {
                    var trimmed = arg.Substring(ImportTweaksKey.Length);
                    launchParams.TweaksFilePath = trimmed;
                    // The suffix is removed before the quotes are trimmed, so a quoted path
                    // followed by the suffix works. For example, "C:\t.xml":saveprotocol becomes
                    // "C:\t.xml" after removing 13 characters, and then C:\t.xml.
                    if (trimmed.EndsWith(":saveprotocol", StringComparison.OrdinalIgnoreCase))
                    {
                        launchParams.TweaksFilePath = trimmed.Substring(0, trimmed.Length - ImportTweaksSaveKey.Length - 1);
                        launchParams.TweaksSaveProtocol = true;
                    }
                    launchParams.TweaksFilePath = TrimMatchingQuotes(launchParams.TweaksFilePath, '\"');
                }
            },
            {
                ImportRawKey, (arg, launchParams) =>
                {
                    var path = TrimMatchingQuotes(arg.Substring(ImportRawKey.Length), '\"');
                    launchParams.RawDataFilePath = path;
                }
            },
            {
                ImportFieldKey, (arg, launchParams) =>
                {
                    // The index is a run of letters or a run of digits, followed by a colon and
                    // the path. For example, 2:C:\f.csv gives index "2" and path "C:\f.csv". If
                    // nothing matches, both groups are empty strings, so IsFieldDataImportSet
                    // stays false.
                    Match match = Regex.Match(arg.Substring(ImportFieldKey.Length),
                        "^(?<index>([a-zA-Z]+|\\d+))\\:(?<path>[\\w\\W]+)$");
                    launchParams.FieldDataFilePath = TrimMatchingQuotes(match.Groups["path"].Value, '\"');
                    launchParams.FieldDataIndex = match.Groups["index"].Value;
                }
            },
            {
                ImportSampleIDsKey, (arg, launchParams) =>
                {
                    var path = TrimMatchingQuotes(arg.Substring(ImportSampleIDsKey.Length), '\"');
                    launchParams.SampleIDsFilePath = path;
                }
            },
            {
                ImportContainerIDsKey, (arg, launchParams) =>
                {
                    var path = TrimMatchingQuotes(arg.Substring(ImportContainerIDsKey.Length), '\"');
                    launchParams.ContainerIDsFilePath = path;
                }
            },
            {
                TabKey, (arg, launchParams) =>
                {
                    var initialTabString = arg.Substring(TabKey.Length);
                    var initialTab = 0;
                    // A value that is not an integer yields 0. InitialTab therefore stays null
                    // only when no /tab: argument is given.
                    initialTab = int.TryParse(initialTabString, NumberStyles.Integer, CultureInfo.InvariantCulture,
                        out initialTab)
                        ? initialTab
                        : 0;
                    launchParams.InitialTab = initialTab;
                }
            },
            {
                ExportReportKey, (arg, launchParams) =>
                {
                    // Splitting on colons cuts drive-letter paths into pieces, so only param[0]
                    // and param[1] are used directly. The XSLT path is cut out of the raw argument
                    // instead.
                    var param = arg.Substring(ExportReportKey.Length).Split(':');
                    var format = param[0].ToUpperInvariant();
                    if (format.Equals("PDF"))
                    {
                        launchParams.ReportFormat = ReportFormat.Pdf;
                    }
                    else if (format.Equals("XLSX"))
                    {
                        launchParams.ReportFormat = ReportFormat.Xlsx;
                    }
                    else if (format.Equals("DOCX"))
                    {
                        launchParams.ReportFormat = ReportFormat.Docx;
                    }
                    else if (format.Equals("XML"))
                    {
                        launchParams.ReportFormat = ReportFormat.Xml;
                    }
                    else if (format.Equals("XSLT1"))
                    {
                        launchParams.ReportFormat = ReportFormat.Xslt;
                        if (param.Length > 1)
                        {
                            launchParams.XsltOutputExtension = param[1];
                        }

                        if (param.Length > 2)
                        {
                            // For XSLT1:html:C:\x.xslt:nolaunch, removing "XSLT1" leaves
                            // :html:C:\x.xslt:nolaunch. Skipping the extension length plus its two
                            // colons (4 + 2 = 6) leaves C:\x.xslt:nolaunch, and removing the
                            // lower-case ":nolaunch" leaves C:\x.xslt.
                            launchParams.XsltFilePath = arg.Substring(ExportReportKey.Length).Substring("XSLT1".Length)
                                .Substring(launchParams.XsltOutputExtension.Length + 2)
                                .Replace(":nolaunch", string.Empty);
                        }
                    }

                    // Split always returns at least one element, so LastOrDefault is never null
                    // here. This check also runs when the format was not recognized.
                    if (param.LastOrDefault().Equals(ExportNoLaunchKey))
                    {
                        launchParams.ReportNoLaunch = true;
                    }
                }
            },
            {
                CalculationLogKey, (arg, launchParams) =>
                {
                    var path = TrimMatchingQuotes(arg.Substring(CalculationLogKey.Length), '\"');
                    launchParams.CalculationLogFilePath = path;
                }
            },
            {
                ErrorLogKey, (arg, launchParams) =>
                {
                    var path = TrimMatchingQuotes(arg.Substring(ErrorLogKey.Length), '\"');
                    launchParams.ErrorLogFilePath = path;
                }
            }
        };

        public string AssayPackageFilePath { get; set; }

        public string RawDataFilePath { get; set; }

        public bool IsRawDataImportSet => !string.IsNullOrEmpty(RawDataFilePath);

        public string FieldDataFilePath { get; set; }

        public string FieldDataIndex { get; set; }

        /// <summary>
        /// Both the index and the path are needed before a field import counts as set.
        /// </summary>
        public bool IsFieldDataImportSet =>
            !string.IsNullOrEmpty(FieldDataIndex) && !string.IsNullOrEmpty(FieldDataFilePath);

        public ReportFormat ReportFormat { get; set; }

        /// <summary>
        ///     For persistance to the MRU list
        /// </summary>
        public string ReportFormatPersisted
        {
            get
            {
                // The output follows the export parser's grammar. For example, Xslt with extension
                // html, path C:\x.xslt and ReportNoLaunch gives
                // /export-report:XSLT1:html:C:\x.xslt:nolaunch, without the quotes ToString adds.
                var xsltPersisted = ReportFormat == ReportFormat.Xslt
                    ? $":{XsltOutputExtension}:{XsltFilePath}"
                    : string.Empty;

                // The format name is upper-cased, and Xslt is written as the parser's "XSLT1"; only
                // Unknown produces an empty string.
                return ReportFormat == ReportFormat.Unknown
                    ? string.Empty
                    : $"{ExportReportKey}{(ReportFormat == ReportFormat.Xslt ? "XSLT1" : ReportFormat.ToString().ToUpper())}{xsltPersisted}{(ReportNoLaunch ? ":nolaunch" : string.Empty)}";
            }
        }

        public string XsltOutputExtension { get; set; }

        public string XsltFilePath { get; set; }

        public bool ReportNoLaunch { get; set; }

        public int? InitialTab { get; set; }

        public bool NoAppWin { get; set; }

        /// <summary>
        /// Each *Persisted property yields its flag key when the flag is set and an empty string
        /// otherwise, so it can be concatenated directly.
        /// </summary>
        public string NoAppWinPersisted => NoAppWin ? NoAppWinKey : string.Empty;

        public bool Calculate { get; set; }

        public string CalculatePersisted => Calculate ? CalculateKey : string.Empty;

        public bool Print { get; set; }

        public string PrintPersisted => Print ? PrintKey : string.Empty;

        public bool Exit { get; set; }

        public string ExitPersisted => Exit ? ExitKey : string.Empty;

        public string TweaksFilePath { get; set; }

        public bool TweaksSaveProtocol { get; set; }

        public string SampleIDsFilePath { get; set; }

        public bool IsSampleIDsImportSet => !string.IsNullOrEmpty(SampleIDsFilePath);

        public string ContainerIDsFilePath { get; set; }

        public bool IsContainerIDsImportSet => !string.IsNullOrEmpty(ContainerIDsFilePath);

        public string CalculationLogFilePath { get; set; }

        public string ErrorLogFilePath { get; set; }

        public bool IgnoreMruUpdates { get; set; }

        public bool NoSaveProtocolOnCalc { get; set; }

        public bool AutoLogin { get; set; }

        public string AutoLoginPersisted => AutoLogin ? AutoLoginKey : string.Empty;

        public bool NoTopmost { get; set; }

        public bool PerformAllExistingExports { get; set; }

        /// <summary>
        /// Builds a space-separated command line that starts with the quoted assay path, because
        /// the parser looks for the assay path only in the first argument. Each keyed option is
        /// written as one quoted token with the key inside the quotes, such as
        /// "/import-raw:C:\r.csv". Flags such as /noappwin, /nosave and /tab are not written here.
        /// Every token, including the last, is followed by a space.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(AssayPackageFilePath))
            {
                sb.Append(WrapInQuotes(AssayPackageFilePath) + " ");
            }

            if (!string.IsNullOrEmpty(RawDataFilePath))
            {
                sb.Append(WrapInQuotes(ImportRawKey, RawDataFilePath) + " ");
            }

            if (!string.IsNullOrEmpty(SampleIDsFilePath))
            {
                sb.Append(WrapInQuotes(ImportSampleIDsKey, SampleIDsFilePath) + " ");
            }

            if (!string.IsNullOrEmpty(ContainerIDsFilePath))
            {
                sb.Append(WrapInQuotes(ImportContainerIDsKey, ContainerIDsFilePath) + " ");
            }

            if (!string.IsNullOrEmpty(FieldDataFilePath))
            {
                // The index and path are joined with a colon, which is the form the field parser's
                // pattern expects.
                sb.Append(WrapInQuotes(ImportFieldKey, FieldDataIndex + ":" + FieldDataFilePath) + " ");
            }

            if (!string.IsNullOrEmpty(TweaksFilePath))
            {
                // WrapInQuotes joins the key, path and optional suffix with no separator. This
                // gives "/import-tweaks:C:\t.xml:saveprotocol", which the tweaks parser splits
                // apart again.
                sb.Append(WrapInQuotes(ImportTweaksKey, TweaksFilePath, TweaksSaveProtocol ? ":saveprotocol" : "") +
                          " ");
            }

            if (AutoLogin)
            {
                sb.Append("/autologin" + " ");
            }

            if (Calculate)
            {
                sb.Append("/calc" + " ");
            }

            if (ReportFormat != ReportFormat.Unknown)
            {
                var result = new StringBuilder();
                result.Append(ExportReportKey);
                if (ReportFormat == ReportFormat.Xslt)
                {
                    // Writes lower-case "xslt1" and, for the other formats, the enum name such as
                    // "Pdf". The export parser upper-cases the format before comparing, so both
                    // forms are read back.
                    result.Append($"xslt1:{XsltOutputExtension}:{XsltFilePath}");
                }
                else
                {
                    result.Append(ReportFormat);
                }

                if (ReportNoLaunch)
                {
                    result.Append(":nolaunch");
                }

                sb.Append(WrapInQuotes(result.ToString()) + " ");
            }

            if (Print)
            {
                sb.Append("/print" + " ");
            }

            if (Exit)
            {
                sb.Append("/exit" + " ");
            }

            return sb.ToString();
        }

        public static AnalysisLaunchParameters ParseCommandLineParameters(string[] args)
        {
            // With no arguments, the result is a default instance with ReportFormat Unknown and
            // every flag false.
            if (args.Length == 0)
            {
                return new AnalysisLaunchParameters();
            }

            //To support parameters passed through the wrapper
            var passedArgs = args;
            // A first argument such as @args.txt names a response file whose text replaces the
            // arguments. If the file does not exist, the original arguments are used unchanged,
            // including the @ argument, which then matches nothing.
            if (args[0].StartsWith("@"))
            {
                var commandLineFileName = args[0].Substring(1);
                if (File.Exists(commandLineFileName))
                {
                    passedArgs = SplitCommandLine(File.ReadAllText(commandLineFileName)).ToArray();
                }
            }

            if (passedArgs.Length == 0)
            {
                return new AnalysisLaunchParameters();
            }

            // Only the first argument is checked for an assay extension. It is stored exactly as
            // given.
            var path = PathIsAssay(passedArgs[0]) ? passedArgs[0] : string.Empty;
            var result = new AnalysisLaunchParameters
            {
                AssayPackageFilePath = path,
                NoAppWin = passedArgs.Contains(NoAppWinKey, StringComparer.OrdinalIgnoreCase),
                NoSaveProtocolOnCalc = passedArgs.Contains(NoSaveKey, StringComparer.OrdinalIgnoreCase),
                Calculate = passedArgs.Contains(CalculateKey, StringComparer.OrdinalIgnoreCase),
                Print = passedArgs.Contains(PrintKey, StringComparer.OrdinalIgnoreCase),
                Exit = passedArgs.Contains(ExitKey, StringComparer.OrdinalIgnoreCase),
                IgnoreMruUpdates = passedArgs.Contains(IgnoreMruUpdatesKey, StringComparer.OrdinalIgnoreCase),
                AutoLogin = passedArgs.Contains(AutoLoginKey, StringComparer.OrdinalIgnoreCase),
                NoTopmost = passedArgs.Contains(NoTopmostKey, StringComparer.OrdinalIgnoreCase),
                PerformAllExistingExports = passedArgs.Contains(ExportAllKey, StringComparer.OrdinalIgnoreCase)
            };

            // The assay argument is skipped so that it is not tested against the parser keys. Flag
            // arguments also pass through this loop but match no parser.
            foreach (var arg in passedArgs.Skip(string.IsNullOrEmpty(result.AssayPackageFilePath) ? 0 : 1))
            {
                var parser = ArgumentsWithParametersParsers.FirstOrDefault(pair =>
                    arg.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase));
                // FirstOrDefault returns a default pair with a null Key when no prefix matches, so
                // unknown arguments are ignored.
                if (parser.Key != null)
                {
                    parser.Value(arg, result);
                }
            }

            return result;
        }

        private static bool PathIsAssay(string path)
        {
            // A trailing double quote is accepted as well, so a quoted path still counts as an
            // assay file.
            return path.EndsWith(".assay-protocol", StringComparison.OrdinalIgnoreCase) ||
                   path.EndsWith(".assay-protocol\"", StringComparison.OrdinalIgnoreCase) ||
                   path.EndsWith(".assay-results", StringComparison.OrdinalIgnoreCase) ||
                   path.EndsWith(".assay-results\"", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only a space outside double quotes separates arguments. Other whitespace is only trimmed
        /// from the ends of each piece, and empty pieces from repeated spaces are dropped. For
        /// example, a "b c" /import-raw:"d e" yields a, b c and /import-raw:"d e". The inner quotes
        /// in the last argument are left for the raw-data parser to trim.
        /// </summary>
        public static IEnumerable<string> SplitCommandLine(string commandLine)
        {
            var inQuotes = false;

            // This predicate has a side effect: it flips inQuotes on every quote character, so
            // Split must call it once per character, in order. The quote state lives in the
            // closure, so the lazy result should be enumerated only once, as
            // ParseCommandLineParameters does with ToArray.
            bool IsDelimiter(char c)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                }

                var isDelimiter = !inQuotes && c == ' ';

                return isDelimiter;
            }

            return Split(commandLine, IsDelimiter).Select(arg => TrimMatchingQuotes(arg.Trim(), '\"'))
                .Where(arg => !string.IsNullOrEmpty(arg));
        }

        /// <summary>
        /// Yields the text between delimiter characters, leaving the delimiters out. It always
        /// yields a final piece, so "a b" gives "a" and "b", and an empty string gives one empty
        /// piece.
        /// </summary>
        public static IEnumerable<string> Split(string str,
            Func<char, bool> controller)
        {
            var nextPiece = 0;

            for (var c = 0; c < str.Length; c++)
            {
                if (controller(str[c]))
                {
                    yield return str.Substring(nextPiece, c - nextPiece);
                    nextPiece = c + 1;
                }
            }

            yield return str.Substring(nextPiece);
        }

        /// <summary>
        /// Removes exactly one pair of surrounding quote characters, and only when both ends are
        /// the quote. A single quote character is returned unchanged, and two quote characters
        /// become an empty string.
        /// </summary>
        public static string TrimMatchingQuotes(string input, char quote)
        {
            if (input.Length >= 2)
            {
                if (input[0] == quote && input[input.Length - 1] == quote)
                {
                    return input.Substring(1, input.Length - 2);
                }
            }

            return input;
        }

        /// <summary>
        /// The arguments are joined with no separator and wrapped in one pair of double quotes.
        /// Quotes inside the arguments are not escaped.
        /// </summary>
        internal static string WrapInQuotes(params string[] arguments)
        {
            return $"\"{string.Join(string.Empty, arguments)}\"";
        }
    }
}
