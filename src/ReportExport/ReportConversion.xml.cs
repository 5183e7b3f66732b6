/*
 * Holds the print, page and protection settings for a whole workbook, together with an ordered
 * list of worksheet sections that collect report elements. The indexer looks up sections by name
 * or creates them. SortWorksheets reorders the sections against a list of names or anchored regex
 * patterns before the sheets are generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal class WorkbookPrintSettings : WatermarkSettingsBase
    {
        internal readonly Dictionary<string, ReportPageSize> PageSizesByName = new Dictionary<string, ReportPageSize>();
        internal readonly Dictionary<string, ReportPageOrientation> PageOrientationsByName = new Dictionary<string, ReportPageOrientation>();
        /// <summary>
        /// The list starts with one unnamed section so elements can be collected before any sheet
        /// name is known; the first name asked for claims it.
        /// </summary>
        private readonly List<WorksheetSection> worksheetInfo = new List<WorksheetSection> { new WorksheetSection() };

        internal WorkbookPrintSettings(SheetProtectionSettings excelProtectionSettings, bool allColumnsInOnePagePerSheet, SheetPrintScaling sheetPrintScaling)
        {
            ExcelProtectionSettings = excelProtectionSettings;
            AllColumnsInOnePagePerSheet = allColumnsInOnePagePerSheet;
            SheetPrintScaling = sheetPrintScaling;
        }

        internal SheetProtectionSettings ExcelProtectionSettings { get; }

        internal IReadOnlyList<WorksheetSection> Worksheets => worksheetInfo;

        internal WorksheetSection this[string worksheetName]
        {
            get
            {
                // The requested name is assigned only while this default section is still the
                // sole, unnamed entry; after that, a new name adds a new section.
                if (worksheetInfo.Count == 1)
                {
                    if (worksheetInfo[0].WorksheetName == null)
                    {
                        worksheetInfo[0].WorksheetName = worksheetName;
                    }
                }

                // Name matching ignores case, so 'Summary' and 'SUMMARY' reach the same section.
                var info = worksheetInfo.FirstOrDefault(w => w.WorksheetName.Equals(worksheetName, StringComparison.OrdinalIgnoreCase));

                if (info == null)
                {
                    // The configuration didn't contain this worksheet name, so add it
                    info = new WorksheetSection { WorksheetName = worksheetName };
                    worksheetInfo.Add(info);
                }

                return info;
            }
        }

        internal bool AllColumnsInOnePagePerSheet { get; }

        internal bool IgnoreAllColumnsInOnePagePerSheet { get; set; }

        public SheetPrintScaling SheetPrintScaling { get; }

        internal bool PageSizeSpecified { get; set; }
        internal ReportPageSize PageSize { get; set; }

        internal bool PageOrientationSpecified { get; set; }
        internal ReportPageOrientation PageOrientation { get; set; }

        internal string PageSizePerSheet { get; set; }
        internal string PageOrientationPerSheet { get; set; }

        internal ReportHeader ReportHeader { get; set; }
        internal ReportFooter ReportFooter { get; set; }

        // This is used as an ordering hint in regard to the order in which specific worksheets should be generated.
        public void SortWorksheets(string[] sheetOrder)
        {
            if (sheetOrder?.Any() != true)
            {
                return;
            }

            worksheetInfo.Sort(
                (w1, w2) =>
                    {
                        int index1 = IndexOfWorksheet(w1.WorksheetName, sheetOrder);
                        int index2 = IndexOfWorksheet(w2.WorksheetName, sheetOrder);

                        // When either sheet matches no hint, its index is -1 and the result is
                        // flipped. For -1 against 2 this returns 3, so unmatched sheets sort after
                        // matched ones, and two unmatched sheets compare as equal.
                        if (index1 == -1 || index2 == -1)
                        {
                            return index2 - index1;
                        }

                        return index1 - index2;
                    });
        }

        private int IndexOfWorksheet(string name, string[] acrossSheetHints)
        {
            // This gives the position of the first matching hint, and the comparer treats -1 as no
            // match. Plain hints compare names ignoring case, and pattern hints run as
            // case-insensitive regexes.
            return EnumerableExtensions.IndexWhere(acrossSheetHints, h => !IsRegexPattern(h)
                ? string.Equals(name, h, StringComparison.OrdinalIgnoreCase)
                : Regex.IsMatch(name, h, RegexOptions.IgnoreCase));
        }

        internal static bool IsRegexPattern(string text)
        {
            // Only text anchored at both ends, such as '^Data.*$', is treated as a pattern;
            // anything else is compared as a plain name.
            return !string.IsNullOrEmpty(text) && text.StartsWith("^") && text.EndsWith("$");
        }
    }
}
