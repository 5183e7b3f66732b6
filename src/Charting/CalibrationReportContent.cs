/*
 * Builds one report element from the calibrator results of a GcfTransformData: a horizontal,
 * four-column table with one row per calibrator, raw X and Y values beside their calculated
 * values. GenerateReportContents asks ConvertGroupTable for the table, which fills its rows
 * through ConvertCalibratorResults; each value becomes a cell through ConvertToCell, and
 * FormatAxis picks a number or an error text for the calculated columns.
 */
namespace Charting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using NormeRex;
    using NormeRex.Analysis.Core.ReportContents;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.TransformDataCaching;

    internal class CalibrationReportContent : IReportContentGenerator
    {
        private readonly GcfTransformData gcfTransformData;

        /// <summary>
        /// Precision for the calculated columns only; the raw columns are shown as given.
        /// </summary>
        private const int SignificantFigures = 6;

        public CalibrationReportContent(GcfTransformData gcfTransformData)
        {
            // Rejecting null here means the later property reads need no null checks.
            if (gcfTransformData is null) throw new ArgumentNullException(nameof(gcfTransformData));
            this.gcfTransformData = gcfTransformData;
        }

        private GcfTransformData GcfTransformData => this.gcfTransformData;

        public IEnumerable<IReportContent> GenerateReportContents(
            ICalculationLoggerBase                  logger,
            NormeRex.Data.Xml.TransformContentItem contentItem)
        {
            // GenerateReportContents is an iterator, so the results are read only when the caller
            // enumerates it, not when it is called.
            var table = ConvertGroupTable( this.GcfTransformData.CalculatedCalibrators );
            // The table's Id falls back to an empty string, while the wrapper below keeps the
            // item's Id even when it is null.
            table.Id = contentItem.Id ?? "";

            yield
                return
                new ReportElementWithIdContent {
                    ID            = contentItem.Id,
                    ReportElement = table,
                };
        }

        private GroupTable ConvertGroupTable(IReadOnlyList<CalibratorCalculationResult> samples)
            =>
            new GroupTable {
                GroupSeparatorStyle          = LineStyle.Dotted,
                GroupSeparatorStyleSpecified = true,
                AutoFit                      = AutoFitBehavior.AutoFitToContents,
                AutoFitSpecified             = true,
                AutoFitColumns               = true,
                RepOrientationSpecified      = true,
                RepOrientation               = RepOrientation.Horizontal,
                Header = new TableHeader {
                    Col = new[] {
                        new TableHeaderCell { Value = "X" },
                        new TableHeaderCell { Value = "Y" },
                        new TableHeaderCell { Value = "Calculated X" },
                        new TableHeaderCell { Value = "Calculated Y" },
                    },
                },
                Row = ConvertCalibratorResults( samples ).ToArray(),
            };

        private IEnumerable<TableRow> ConvertCalibratorResults(
            IReadOnlyList<CalibratorCalculationResult> samples)
        {
            // Rows keep the list's order, and the cell order must match the four header cells
            // above.
            foreach (var sample in samples)
                yield
                    return
                    new TableRow {
                        Col = new[] {
                            ConvertToCell(   sample.XAxis.RawValue ),
                            ConvertToCell(   sample.YAxis.RawValue ),
                            ConvertToCell(   FormatAxis(sample.XAxis) ),
                            ConvertToCell(   FormatAxis(sample.YAxis) ),
                        },
                    };
        }

        private TableCell ConvertToCell(string text)
            =>
            new TableCell
            {
                Text        = text.AsArray()
            };

        /// <summary>
        /// A failed axis shows its error message in place of a number, so one row can mix numbers
        /// and messages.
        /// </summary>
        private string FormatAxis(CalibratorAxisCalculationResult r)
            =>
            r.IsSuccess
            ?    DoubleFormattingTypes.SignificantFigures( r.EvaluatedValue, SignificantFigures, CultureHolder.Culture )
            :    r.ErrorMessage;
    }
}
