/*
 * Builds a WorkbookPrintSettings from report elements. CreateTarget applies report defaults and
 * copies protection and page settings into it. WriteElement then places each element by type: a
 * header or footer fills the workbook's single slot, Cells are split by target worksheet, and
 * id-bearing elements and page breaks go to their named sheet or to the first one.
 * OnExportCompleted reorders worksheets when an ordering list is given.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportExport
{
    internal class WorksheetConverter : ReportExporterBase<WorkbookPrintSettings>
    {
        public WorksheetConverter(ReportExportSettings configuration) : base(configuration)
        {
        }

        protected override WorkbookPrintSettings CreateTarget()
        {
            // Runs before any ExportReport property is read below, so whatever it fills in is what
            // gets copied.
            ReportDefaults2.ApplyReportDefaults(ExportReport);

            var xmlConversionSpreadsheetConfig = new SheetProtectionSettings()
            {
                ProtectSpecified = ExportReport.ProtectSpecified,
                Protect = ExportReport.Protect,
                ProtectionPassword = ExportReport.ProtectionPassword
            };

            return new WorkbookPrintSettings(
                    xmlConversionSpreadsheetConfig,
                    ExportReport.AllColumnsInOnePagePerSheet,
                    ExportReport.SheetPrintScaling)
            {
                PageSizeSpecified = ExportReport.PageSizeSpecified,
                PageSize = ExportReport.PageSize,
                PageOrientationSpecified = ExportReport.PageOrientationSpecified,
                PageOrientation = ExportReport.PageOrientation,
                PageSizePerSheet = ExportReport.PageSizePerSheet,
                PageOrientationPerSheet = ExportReport.PageOrientationPerSheet
            };
        }

        protected override void WriteElement(WorkbookPrintSettings intermediateReport, BaseReportElement element)
        {
            // The first matching type wins, so a specific type must be tested before a broader
            // one; an element that matches no branch is ignored.
            var header = element as ReportHeader;

            if (header != null) {
                // A later header replaces an earlier one; the same holds for the footer.
                intermediateReport.ReportHeader = header;
            }
            else if (element is ReportFooter footer) {
                intermediateReport.ReportFooter = footer;
            }
            else if (element is Cells cells) {
                AddCellsToIntermediateReport(intermediateReport, cells);
            }
            else if (element is BaseReportElementWithId element2) {
                AddElementToIntermediateReport(intermediateReport, element2, element2.SheetName);
            }
            else if (element is ExcelPageBreak pageBreak) {
                AddElementToIntermediateReport(intermediateReport, pageBreak, pageBreak.SheetName);
            }
        }

        private void AddCellsToIntermediateReport(WorkbookPrintSettings intermediateReport, Cells cells) {
            foreach (var worksheetNameAndCells in GetCorrectWorksheetNameToCells(intermediateReport, cells)) {
                // Only Items is set, so each per-sheet Cells carries no SheetName of its own.
                var cellsForWorksheet = new Cells() {
                    Items = worksheetNameAndCells.Value.ToArray()
                };
                intermediateReport[worksheetNameAndCells.Key].Elements.Add(cellsForWorksheet);
            }
        }
        /// <summary>
        /// Defaults are applied here, so Cells, which never pass through this method, don't get
        /// ApplyElementDefaults. A null or empty sheet name means the first worksheet.
        /// </summary>
        private void AddElementToIntermediateReport(WorkbookPrintSettings intermediateReport, BaseReportElement element, string requestion) {
            ReportDefaults2.ApplyElementDefaults(element);

            if (string.IsNullOrEmpty(requestion)) {
                intermediateReport.Worksheets[0].Elements.Add(element);
            }
            else {
                intermediateReport[requestion].Elements.Add(element);
            }
        }

        private Dictionary<string, List<CellsCell>> GetCorrectWorksheetNameToCells(WorkbookPrintSettings intermediateReport, Cells cells) {

            Dictionary<string, List<CellsCell>> worksheetNameAndCells = new Dictionary<string, List<CellsCell>>();
            // Seeds the first sheet's entry, with a null name turned into an empty key because a
            // Dictionary rejects null keys; the caller therefore adds a Cells, possibly empty,
            // under that key on every call.
            worksheetNameAndCells.Add(intermediateReport.Worksheets[0].WorksheetName ?? string.Empty, new List<CellsCell> { });
            string worksheetNameFromCells = string.IsNullOrEmpty(cells.SheetName) ? StringHolder.Value : cells.SheetName;

            foreach (var cell in cells.Items) {

                // Example: if TextBeforeMarker returns Data for target Data!B2, the target becomes
                // B2 and the cell is filed under Data.
                string targetedWorksheetNameFromCellTarget = SheetHelpers.TextBeforeMarker(cell.Target);
                if (!string.IsNullOrEmpty(targetedWorksheetNameFromCellTarget)) {
                    // Replace strips every occurrence of the name plus !, not just a leading one.
                    cell.Target = cell.Target.Replace(targetedWorksheetNameFromCellTarget + "!", string.Empty);
                }

                // The ?? operator skips only null: an empty name from the target is used as is,
                // and if both it and the Cells sheet name are null, the first worksheet's name
                // applies.
                string finalWorksheetName = targetedWorksheetNameFromCellTarget ?? worksheetNameFromCells ?? intermediateReport.Worksheets[0].WorksheetName ?? "";
                if (!worksheetNameAndCells.ContainsKey(finalWorksheetName)) {
                    worksheetNameAndCells.Add(finalWorksheetName, new List<CellsCell>());
                }

                worksheetNameAndCells[finalWorksheetName].Add(cell);
            }
            return worksheetNameAndCells;
        }
        protected override void OnExportCompleted(WorkbookPrintSettings intermediateReport)
        {
            AddDifferentPrintSettingsForSheetIfSpecified(intermediateReport);
        }

        private void AddDifferentPrintSettingsForSheetIfSpecified(WorkbookPrintSettings intermediateReport) {
            // The ordering string is parsed as CSV with CultureHolder.Culture, and the resulting
            // names drive SortWorksheets.
            if (!string.IsNullOrEmpty(ExportReport.SheetOrdering)) {
                intermediateReport.SortWorksheets(CsvFormatter.ReadCsvToStrings(ExportReport.SheetOrdering, CultureHolder.Culture));
            }
        }
    }
}
