/*
 * Splits the IDs of a report's ID-bearing items into an analyte prefix and a remainder, and keeps
 * the results as sets. All the work happens once, in the constructor. It runs the IDs through
 * ParseAnalyteId and its anchored regex, then fills three read-only sets that the properties
 * return. The third set comes from the report's remove-references CSV text, which is parsed the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;

namespace NormeRex.Data.MatrixTransform
{
    public class ReportPlaceholdersData
    {
        private readonly IReadOnlyCollection<string> _analyteIds;
        private readonly IReadOnlyCollection<string> _distinctElementIds;
        private readonly IReadOnlyCollection<string> _unusedDistinctElementIds;

        public ReportPlaceholdersData(Xml.Report report)
        {
            // A null report or a null item list gives an empty ID sequence instead of an
            // exception, and items that are not BaseReportElementWithId are skipped.
            var items = report?.Items?.OfType<BaseReportElementWithId>()
                .Select(e => e.Id) ?? new string[] {};
            // ToArray runs the lazy parse only once, because both sets below read its result.
            var itemsIds = ParseAnalyteId(items)
                .ToArray();

            _analyteIds = new HashSet<string>(itemsIds
                .Where(t => string.IsNullOrEmpty(t.AnalyteId) == false)
                .Select(t => t.AnalyteId), StringComparer.OrdinalIgnoreCase);
            // Stripped IDs are merged ignoring case, so "Analyte1Result" and "Analyte2result" end
            // up as a single entry.
            _distinctElementIds = new HashSet<string>(itemsIds
                .Select(t => t.Id), StringComparer.OrdinalIgnoreCase);

            var idsToFilter = CsvFormatter.ReadCsvToStrings(report?.WordTemplateRemoveReferences,
                Accessors.CultureHolder.Culture);
            // This set uses the default string comparer, so unlike the two sets above it matches
            // case-sensitively.
            _unusedDistinctElementIds = new HashSet<string>(ParseAnalyteId(idsToFilter)
                .Select(t => t.Id));
        }

        /// <summary>
        /// Anchored at the start, it matches "Analyte" plus any digits after it, such as
        /// "Analyte12" in "Analyte12Value"; IDs without that exact-case prefix do not match.
        /// </summary>
        private static readonly Regex AnalyteIdRegex = new Regex("^Analyte\\d*");

        /// <summary>
        /// Analyte IDs excluding their suffixes, but including "Analyte" prefix
        /// </summary>
        public IReadOnlyCollection<string> AnalyteIds => _analyteIds;

        /// <summary>
        /// Distinct element IDs
        /// </summary>
        public IReadOnlyCollection<string> DistinctElementIds => _distinctElementIds;

        public IReadOnlyCollection<string> UnusedDistinctElementIds => _unusedDistinctElementIds;

        public bool HasAnalytes => AnalyteIds.Any();

        private IEnumerable<PlaceholderEntry> ParseAnalyteId(IEnumerable<string> source)
        {
            if (source == null)
                yield break;
            foreach (var item in source)
            {
                if (TryParseAnalyteId(item, out var analyteId))
                {
                    // Replace removes every occurrence, not just the leading one: "Analyte1Result"
                    // gives the Id "Result", and a bare "Analyte" gives an empty Id.
                    var id = item.Replace(analyteId, "");
                    yield return new PlaceholderEntry(id, analyteId);
                }
                else
                    yield return new PlaceholderEntry(item, String.Empty);
            }
        }

        private bool TryParseAnalyteId(string itemId, out string analyteId)
        {
            analyteId = null;
            var match = AnalyteIdRegex.Match(itemId);
            if (!match.Success || match.Captures.Count <= 0)
                return false;

            analyteId = match.Captures[0].Value;
            return true;
        }

        private class PlaceholderEntry
        {
            public PlaceholderEntry(string id, string analyteId = null)
            {
                AnalyteId = analyteId;
                Id = id;
            }

            public string AnalyteId { get; }

            public string Id { get; }
        }
    }
}
