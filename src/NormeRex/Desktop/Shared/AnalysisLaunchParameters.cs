/*
 * Turns launch arguments for an analysis into one settings object, and turns some of those
 * settings back into switch text. ParseCommandLineParameters takes the raw arguments, or, when the
 * first one starts with '@', reads that file and tokenizes its text through SplitCommandLine,
 * Split and TrimMatchingQuotes. The first token becomes the package path only when IsValidFile
 * accepts it. On/off switches must match a whole token, while switches that carry a value are
 * matched by prefix. The *Persisted properties rebuild switch text from current values and give an
 * empty string for anything unset or off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NormeRex.Desktop.Shared
{
	public class AnalysisLaunchParameters
	{
		public const string NoAppWinKey = "/noappwin";
		public const string TabKey = "/tab:";
		public const string CalculateKey = "/calc";
		public const string ImportRawKey = "/import-raw:";
		public const string ImportTweaksKey = "/import-tweaks:";
		public const string ImportTweaksSaveKey = "saveprotocol";
		public const string PrintKey = "/print";
		public const string ExitKey = "/exit";
		public const string ExportReportKey = "/export-report:";
		public const string ExportNoLaunchKey = "nolaunch";
		public const string ImportSampleIDsKey = "/import-sampleids:";
		public const string ImportContainerIDsKey = "/import-containerids:";
		public const string CalculationLogKey = "/calc-log:";
		public const string ErrorLogKey = "/error-log:";
		public const string IgnoreMruUpdatesKey = "/ignoremru";
		public const string NoSaveKey = "/nosave";
		public const string AutoLoginKey = "/autologin";
		public const string NoTopmostKey = "/notopmost";

		/// <summary>
		/// Starting at Unknown makes ReportFormatPersisted return an empty string until an export
		/// switch has been parsed.
		/// </summary>
		public AnalysisLaunchParameters()
		{
			ReportFormat = ReportFormat.Unknown;
		}

		public string AssayPackageFilePath { get; set; }

        public string AssayPackageFilePathPersisted
        {
            get
            {
                // The package path is written bare, with no switch prefix, because the parser
                // reads it as the positional first token; null becomes an empty string.
                return string.IsNullOrEmpty(AssayPackageFilePath) ? string.Empty : AssayPackageFilePath;
            }
        }

		public string RawDataFilePath { get; set; }

        public string RawDataFilePathPersisted
        {
            get
            {
                // For example, RawDataFilePath "d.csv" gives "/import-raw:d.csv". No quotes are
                // put back around the path.
                return string.IsNullOrEmpty(RawDataFilePath) ? string.Empty : string.Format("{0}{1}", ImportRawKey, RawDataFilePath);
            }
        }

		public ReportFormat ReportFormat { get; set; }

        public string ReportFormatPersisted
        {
            get
            {
                // Xslt with extension "html", path "t.xslt" and ReportNoLaunch gives
                // "/export-report:XSLT1:html:t.xslt:nolaunch". Pdf gives "/export-report:PDF",
                // because the upper-cased enum name matches what the parser compares against.
                string xsltExtra = ReportFormat == ReportFormat.Xslt ?
                    string.Format(":{0}:{1}", XsltOutputExtension, XsltFilePath) : string.Empty;
                return ReportFormat == ReportFormat.Unknown ? string.Empty :
                    string.Format("{0}{1}{2}{3}", ExportReportKey, ReportFormat == ReportFormat.Xslt ? "XSLT1" : ReportFormat.ToString().ToUpper(), xsltExtra, ReportNoLaunch ? ":" + ExportNoLaunchKey : string.Empty);
            }
        }

		public string XsltOutputExtension { get; set; }

		public string XsltFilePath { get; set; }

		public bool ReportNoLaunch { get; set; }

		public int InitialTab { get; set; }

		public bool NoAppWin { get; set; }

        public string NoAppWinPersisted
        {
            get
            {
                return NoAppWin ? NoAppWinKey : string.Empty;
            }
        }

		public bool Calculate { get; set; }

        public string CalculatePersisted
        {
            get
            {
                return Calculate ? CalculateKey : string.Empty;
            }
        }

		public bool Print { get; set; }

        public string PrintPersisted
        {
            get
            {
                return Print ? PrintKey : string.Empty;
            }
        }

		public bool Exit { get; set; }

        public string ExitPersisted
        {
            get
            {
                return Exit ? ExitKey : string.Empty;
            }
        }

		public string TweaksFilePath { get; set; }

		public bool TweaksSaveProtocol { get; set; }

		public string SampleIDsFilePath { get; set; }

		public string ContainerIDsFilePath { get; set; }

		public string CalculationLogFilePath { get; set; }

		public string ErrorLogFilePath { get; set; }

		public bool IgnoreMruUpdates { get; set; }

		public bool NoSaveProtocolOnCalc { get; set; }

		public bool AutoLogin { get; set; }

        public string AutoLoginPersisted
        {
            get
            {
                return AutoLogin ? AutoLoginKey : string.Empty;
            }
        }

		public bool NoTopmost { get; set; }

		public static AnalysisLaunchParameters ParseCommandLineParameters(string[] args)
		{
			if (args.Length == 0)
				return new AnalysisLaunchParameters();

			string[] allArgs = args;

			// If the file named after '@' does not exist, the original arguments are kept, so the
			// '@' token is then checked like any other first token.
			if (args[0].StartsWith("@"))
			{
				string objFile = args[0].Substring(1);
				if (File.Exists(objFile))
				{
					allArgs = SplitCommandLine(File.ReadAllText(objFile)).ToArray();
				}
			}

			// A response file can produce no tokens at all, for example when it is empty or holds
			// only spaces, so the length is checked again here.
			if (allArgs.Length == 0)
				return new AnalysisLaunchParameters();

			// Only the extension is checked, so a path that does not exist is still accepted here.
			var path = IsValidFile(allArgs[0]) ? allArgs[0] : null;

			// These use Contains with OrdinalIgnoreCase, so "/CALC" sets Calculate but "/calc:x"
			// does not, because the whole token must match.
			var launchParameters = new AnalysisLaunchParameters
			{
				AssayPackageFilePath = path,
				NoAppWin = allArgs.Contains(NoAppWinKey, StringComparer.OrdinalIgnoreCase),
				NoSaveProtocolOnCalc = allArgs.Contains(NoSaveKey, StringComparer.OrdinalIgnoreCase),
				Calculate = allArgs.Contains(CalculateKey, StringComparer.OrdinalIgnoreCase),
				Print = allArgs.Contains(PrintKey, StringComparer.OrdinalIgnoreCase),
				Exit = allArgs.Contains(ExitKey, StringComparer.OrdinalIgnoreCase),
				IgnoreMruUpdates = allArgs.Contains(IgnoreMruUpdatesKey, StringComparer.OrdinalIgnoreCase),
				AutoLogin = allArgs.Contains(AutoLoginKey, StringComparer.OrdinalIgnoreCase),
				NoTopmost = allArgs.Contains(NoTopmostKey, StringComparer.OrdinalIgnoreCase),
			};

			const string ExportReportKey = AnalysisLaunchParameters.ExportReportKey;

			// The package path is skipped so it is not scanned for switches. Every remaining token
			// is tested against every prefix, case-sensitively, and a repeated switch overwrites
			// the earlier value.
			foreach (var arg in allArgs.Skip(string.IsNullOrEmpty(launchParameters.AssayPackageFilePath) ? 0 : 1))
			{
				if (arg.StartsWith(ImportTweaksKey))
				{
					string tweaksFilePath = arg.Substring(ImportTweaksKey.Length);
					launchParameters.TweaksFilePath = tweaksFilePath;
					// For "t.xml:saveprotocol" (18 chars), 18 - 12 - 1 = 5 keeps "t.xml". Quotes
					// are trimmed only after this suffix is removed, so "\"t.xml\":saveprotocol"
					// also yields t.xml.
					if (tweaksFilePath.EndsWith(string.Format(":{0}", ImportTweaksSaveKey), StringComparison.OrdinalIgnoreCase))
					{
						launchParameters.TweaksFilePath = tweaksFilePath.Substring(0, tweaksFilePath.Length - ImportTweaksSaveKey.Length - 1);
						launchParameters.TweaksSaveProtocol = true;
					}

					launchParameters.TweaksFilePath = TrimMatchingQuotes(launchParameters.TweaksFilePath, '"');
				}


				if (arg.StartsWith(ImportRawKey))
				{
					string rawFilePath = TrimMatchingQuotes(arg.Substring(ImportRawKey.Length), '"');
					launchParameters.RawDataFilePath = rawFilePath;
				}

				if (arg.StartsWith(ImportSampleIDsKey))
				{
					string sampleFilePath = TrimMatchingQuotes(arg.Substring(ImportSampleIDsKey.Length), '"');
					launchParameters.SampleIDsFilePath = sampleFilePath;
				}

				if (arg.StartsWith(ImportContainerIDsKey))
				{
					string containerIDsFilePath = TrimMatchingQuotes(arg.Substring(ImportContainerIDsKey.Length), '"');
					launchParameters.ContainerIDsFilePath = containerIDsFilePath;
				}

				if (arg.StartsWith(TabKey))
				{
					string tabIndexString = arg.Substring(TabKey.Length);
					int index = 0;
					// A value that is not an integer, as in "/tab:x", gives tab 0.
					index = int.TryParse(tabIndexString, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) ? index : 0;
					launchParameters.InitialTab = index;
				}

				if (arg.StartsWith(ExportReportKey))
				{
					string reportFormatString = arg.Substring(ExportReportKey.Length);
					// The first part picks the format. An unrecognized name leaves ReportFormat as
					// it was, but the nolaunch check below still runs.
					var reportFormatParts = reportFormatString.Split(':');
					string reportFormatToUpper = reportFormatParts[0].ToUpperInvariant();
					if (string.Equals(reportFormatToUpper, "PDF"))
					{
						launchParameters.ReportFormat = ReportFormat.Pdf;
					}
					else if (string.Equals(reportFormatToUpper, "XLSX"))
					{
						launchParameters.ReportFormat = ReportFormat.Xlsx;
					}
					else if (string.Equals(reportFormatToUpper, "DOCX"))
					{
						launchParameters.ReportFormat = ReportFormat.Docx;
					}
					else if (string.Equals(reportFormatToUpper, "XML"))
					{
						launchParameters.ReportFormat = ReportFormat.Xml;
					}
					else if (string.Equals(reportFormatToUpper, "XSLT1"))
					{
						launchParameters.ReportFormat = ReportFormat.Xslt;
						if (reportFormatParts.Length > 1)
						{
							launchParameters.XsltOutputExtension = reportFormatParts[1];
						}

						// For "/export-report:XSLT1:html:C:\t.xslt", removing the key and then 5
						// chars leaves ":html:C:\t.xslt". Skipping the extension length plus 2
						// separators (6 chars) leaves "C:\t.xslt".
						if (reportFormatParts.Length > 2)
						{
							// Grab remaining string in case path contains ':' characters
							launchParameters.XsltFilePath = arg.Substring(ExportReportKey.Length).Substring("XSLT1".Length).Substring(launchParameters.XsltOutputExtension.Length + 2).Replace(":" + ExportNoLaunchKey, string.Empty);
						}
					}

					// The trailing part must equal "nolaunch" exactly, including case, unlike the
					// format name.
					if (string.Equals(reportFormatParts.LastOrDefault(), ExportNoLaunchKey))
					{
						launchParameters.ReportNoLaunch = true;
					}
				}

				if (arg.StartsWith(CalculationLogKey))
				{
					string calculationLogFilePath = TrimMatchingQuotes(arg.Substring(CalculationLogKey.Length), '"');
					launchParameters.CalculationLogFilePath = calculationLogFilePath;
				}

				if (arg.StartsWith(ErrorLogKey))
				{
					string errorLogFilePath = TrimMatchingQuotes(arg.Substring(ErrorLogKey.Length), '"');
					launchParameters.ErrorLogFilePath = errorLogFilePath;
				}
			}

			return launchParameters;
		}

		/// <summary>
		/// Checks only the ending. A trailing double quote is allowed, which covers a quoted path
		/// whose closing quote was not trimmed.
		/// </summary>
		private static bool IsValidFile(string fullPath)
		{
			if (
				fullPath.EndsWith(".assay-protocol", StringComparison.OrdinalIgnoreCase)
				|| fullPath.EndsWith(".assay-protocol\"", StringComparison.OrdinalIgnoreCase)
				||
				fullPath.EndsWith(".assay-results", StringComparison.OrdinalIgnoreCase)
				|| fullPath.EndsWith(".assay-results\"", StringComparison.OrdinalIgnoreCase)
				)

				return true;

			return false;
		}

		public static IEnumerable<string> SplitCommandLine(string commandLine)
		{
			// The flag is captured by the lambda and flipped on each double quote, so spaces
			// between quotes do not split. For `a "b c"` the pieces are "a" and "\"b c\"", which
			// trims to "b c". Empty pieces from repeated spaces are dropped.
			bool inQuotes = false;

			return Split(commandLine, c =>
			{
				if (c == '\"')
					inQuotes = !inQuotes;

				return !inQuotes && c == ' ';
			})
				.Select(arg => TrimMatchingQuotes(arg.Trim(), '\"'))
				.Where(arg => !string.IsNullOrEmpty(arg));

		}

		/// <summary>
		/// The character that matches is consumed and not part of either piece. The last piece is
		/// always yielded, so "a b" gives "a" and "b", and an empty string gives one empty piece.
		/// Pieces are produced lazily as the result is enumerated.
		/// </summary>
		public static IEnumerable<string> Split(string str, Func<char, bool> controller)
		{
			int nextPiece = 0;

			for (int c = 0; c < str.Length; c++)
			{
				if (controller(str[c]))
				{
					yield return str.Substring(nextPiece, c - nextPiece);
					nextPiece = c + 1;
				}
			}

			yield return str.Substring(nextPiece);
		}

		public static string TrimMatchingQuotes(string input, char quote)
		{
			// Only one pair is removed, and only when both ends hold the quote. The length check
			// keeps a lone quote character unchanged.
			if ((input.Length >= 2) &&
					(input[0] == quote) && (input[input.Length - 1] == quote))
				return input.Substring(1, input.Length - 2);

			return input;
		}
	}
}
