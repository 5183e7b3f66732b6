/*
 * Turns GCF calibrator results into a four-column GroupTable (X, Y, Calculated X, Calculated Y)
 * with one row per CalibratorCalculationResult, and wraps it in a ReportElementWithIdContent that
 * carries the content item's id. The raw axis values are shown as given. Calculated values are
 * shown to a fixed number of significant figures, or as the axis error message when the
 * calculation failed.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class GcfCurveTableContentGenerator : IReportContentGenerator
    {
        /// <summary>
        /// Significant figures for evaluated values in GetCalibratorEvaluatedValue.
        /// </summary>
        private const int Precision = 6;

        private GcfTransformData GcfTransformData { get; }

        public GcfCurveTableContentGenerator(GcfTransformData gcfTransformData)
        {
            GcfTransformData = gcfTransformData ?? throw new ArgumentNullException(nameof(gcfTransformData));
        }

        public IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {
            // Generate is an iterator, so the table is built only when the caller enumerates it.
            var reportElement = new ReportElementWithIdContent
            {
                ID = contentItem.Id,
            };
            var groupTable = BuildCurveTable(GcfTransformData.CalculatedCalibrators);
            // A null id becomes an empty string on the table, while the wrapper's ID keeps the
            // original value.
            groupTable.Id = contentItem.Id ?? "";
            reportElement.ReportElement = groupTable;

            yield return reportElement;
        }

        private GroupTable BuildCurveTable(IReadOnlyList<CalibratorCalculationResult> calibratorCalculationResults)
        {
            var groupTable = new GroupTable
            {
                GroupSeparatorStyle = LineStyle.dotted,
                GroupSeparatorStyleSpecified = true,
                AutoFit = AutoFitBehavior.SizeToContents,
                AutoFitSpecified = true,
                AutoFitColumns = true,
                RepOrientationSpecified = true,
                RepOrientation = RepOrientation.portrait,
                Header = new TableHeader
                {
                    Col = new[]
                    {
                        new TableHeaderCell {Value = "X"},
                        new TableHeaderCell {Value = "Y"},
                        new TableHeaderCell {Value = "Calculated X"},
                        new TableHeaderCell {Value = "Calculated Y"}
                    }
                },
                Row = BuildCurveTableRows(calibratorCalculationResults).ToArray()
            };

            return groupTable;
        }

        private IEnumerable<TableRow> BuildCurveTableRows(
            IReadOnlyList<CalibratorCalculationResult> calibratorCalculationResults)
        {
            foreach (var calibratorCalculationResult in calibratorCalculationResults)
            {
                var tableRow = new TableRow
                {
                    Col = new[]
                    {
                        BuildTableCell(calibratorCalculationResult.XAxis.RawValue),
                        BuildTableCell(calibratorCalculationResult.YAxis.RawValue),
                        BuildTableCell(GetCalibratorEvaluatedValue(calibratorCalculationResult.XAxis)),
                        BuildTableCell(GetCalibratorEvaluatedValue(calibratorCalculationResult.YAxis))
                    }
                };

                yield return tableRow;
            }
        }

        private TableCell BuildTableCell(string text)
        {
            return new TableCell
            {
                Text = text.AsArray()
            };
        }

        private string GetCalibratorEvaluatedValue(CalibratorAxisCalculationResult calibration)
        {
            // A failed axis shows its error message in place of a number, so one row can mix
            // numbers and messages.
            if (!calibration.IsSuccess)
            {
                return calibration.ErrorMessage;
            }

            return calibration.EvaluatedValue.SignificantFigures(Precision);
        }
    }
}
