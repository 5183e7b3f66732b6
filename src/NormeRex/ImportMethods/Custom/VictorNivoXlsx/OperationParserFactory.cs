/*
 * Chooses and builds the operation parser for a workbook, based on the program version written on
 * its Parameters sheet. The version text is read and cut down to its numeric part. It is then
 * mapped to a registered version, or to an entry of _newVersions, and the parser type for that
 * version is created by reflection with the workbook and the log. Exceptions thrown inside the
 * parser's constructor reach the caller unwrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using NormeRex.PlugIns.Logging;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationParserFactory.
    /// </summary>
    internal class OperationParserFactory
    {
        private ILog Log { get; }

        /// <summary>
        /// Legacy versions map to OperationParser3119 and the others to OperationParser45. The
        /// fallbacks below take Last() of this dictionary's keys and values.
        /// </summary>
        private Dictionary<Version, Type> Parsers { get; } = new Dictionary<Version, Type>
        {
            { KnownVersions.LegacyVersion3119, typeof(OperationParser3119) },
            { KnownVersions.LegacyVersion3059, typeof(OperationParser3119) },
            { KnownVersions.NewVersion202, typeof(OperationParser45) },
            { KnownVersions.NewVersion250, typeof(OperationParser45) },
            { KnownVersions.NewVersion4432, typeof(OperationParser45) },
            { KnownVersions.NewVersion450, typeof(OperationParser45) }
        };

        /// <summary>
        /// The order of this array decides which entry GetClosestKnownVersion picks. NewVersion510
        /// has no entry in Parsers, so it resolves through the fallback in GetParserType.
        /// </summary>
        private readonly Version[] _newVersions =
        {
            KnownVersions.NewVersion510,
            KnownVersions.NewVersion450,
            KnownVersions.NewVersion4432,
            KnownVersions.NewVersion250,
            KnownVersions.NewVersion202
        };

        #region Ctors and Dtor
        public OperationParserFactory(ILog log)
        {
            Log = log ?? throw new ArgumentNullException(nameof(log));
        }
        #endregion
        #region Public Methods

        public IOperationParser Create(NodeWorkbook workbook)
        {
            var versionString = GetVersionString(workbook);
            var version = GetVersion(versionString);
            var parserType = GetParserType(version);
            try
            {
                // The parser type needs a constructor that takes a NodeWorkbook and an ILog. If
                // the created object is not an IOperationParser, the as cast gives null.
                return CreateInstance(parserType, workbook) as IOperationParser;
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // Callers see the exception the parser's constructor threw, not the
                // TargetInvocationException wrapper.
                throw ex.InnerException;
            }
        }
        #endregion

        private Type GetParserType(Version version)
        {
            // A version with no registered parser falls back to the last parser type in the
            // dictionary.
            if (!Parsers.TryGetValue(version, out var parserType))
                return Parsers.Values.Last();
            return parserType;
        }

        private object CreateInstance(Type type, NodeWorkbook workbook) =>
            Activator.CreateInstance(type, workbook, Log);

        private Version GetVersion(string versionString)
        {
            var knownVersions = Parsers.Keys;
            // Text that Version.TryParse rejects, including the case where no version row was
            // found, falls back to the last known key.
            if (!Version.TryParse(ExtractVersion(versionString), out var version))
                return knownVersions.Last();
            if (knownVersions.Contains(version))
                return version;
            return GetClosestKnownVersion(version);
        }

        /// <summary>
        /// Returns the first entry of _newVersions that the input is greater than or equal to, or
        /// the last entry when the input is below all of them.
        /// </summary>
        private Version GetClosestKnownVersion(Version version)
        {
            foreach (var newVersion in _newVersions)
            {
                if (version >= newVersion)
                    return newVersion;
            }
            return _newVersions.Last();
        }

        private static string ExtractVersion(string version)
        {
            var result = version;
            // Keeps the leading dotted number and drops a trailing dot and a dash suffix, so
            // "4.5.0-beta" gives "4.5.0". Text that does not start with a number is returned
            // unchanged.
            var match = Regex.Match(version, "^(?<v>\\d+\\.\\d+(\\.\\d+)*)\\.?(-[\\w\\d]+)?");
            if (match.Success)
                result = match.Groups["v"].Value;
            return result;
        }

        private string GetVersionString(NodeWorkbook workbook)
        {
            if (!workbook.ContainsWorksheet(WorksheetType.Parameters))
                return "";
            var worksheet = workbook.GetWorksheet(WorksheetType.Parameters).Worksheet;
            // Takes the first row, from row 1 on, whose label matches and for which
            // GetNextValueInRow finds a non-empty value from column 1. A matching label row with
            // no value is passed over.
            for (var row = 1; row <= worksheet.Cells.MaxDataRow; row++)
            {
                if (!IsVersionParameter(worksheet.GetCellValue(row, 0)))
                    continue;
                var column = 1;
                var value = worksheet.GetNextValueInRow(row, ref column);
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
            return "";
        }

        /// <summary>
        /// Anchored only at the start and case-sensitive, so any label that begins with this phrase
        /// matches.
        /// </summary>
        private static bool IsVersionParameter(string label) =>
            Regex.IsMatch(label, "^User interface program version\\s*");
    }
}
