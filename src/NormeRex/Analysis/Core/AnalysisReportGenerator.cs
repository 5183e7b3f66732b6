/*
 * Builds an analysis report by running every item generator from the factory against each active
 * container index, converting the collected table data into a Report, and then filling print, font
 * and Word template settings from MatrixTransformAnalysis.Report or from fallback values. Image
 * elements and analysis-control contents are also taken out of the same element list and returned
 * with the report in one AnalysisReport. ProcessorData is the shared state: it supplies the active
 * indices, the container count used for macro expansion, and the report settings. GenerateReport
 * is the only public entry point and drives every other method.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Charting;
using NormeRex.Analysis.Core.Generators;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core
{
    /// <summary>
    /// This class handles generation of analysis reports.
    /// </summary>
    public class AnalysisReportGenerator
    {
        #region private fields

        private readonly IProcessorData _processorData;
        private readonly IReportGeneratorFactory _reportGeneratorFactory;
        private readonly IReportConverter _reportConverter;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes the class instance.
        /// </summary>
        /// <param name="processorData">Processor data.</param>
        /// <param name="reportGeneratorFactory">Report generator factory.</param>
        /// <param name="reportConverter">Report converter.</param>
        /// <exception cref="ArgumentNullException">Processor data is null.</exception>
        public AnalysisReportGenerator(IProcessorData processorData, IReportGeneratorFactory reportGeneratorFactory,
            IReportConverter reportConverter)
        {
            // All three dependencies are required, so the property getters below can use them
            // without null checks.
            if (processorData == null)
            {
                throw new ArgumentNullException("processorData");
            }
            _processorData = processorData;
            _reportGeneratorFactory = reportGeneratorFactory ?? throw new ArgumentNullException("reportGeneratorFactory");
            _reportConverter = reportConverter ?? throw new ArgumentNullException("reportConverter");
        }

        #endregion

        #region private properties

        private IProcessorData ProcessorData
        {
            get { return _processorData; }
        }

        /// <summary>
        /// Read through ProcessorData on every access rather than stored, so each use sees the
        /// processor data's value at that moment.
        /// </summary>
        private MatrixTransformAnalysis MatrixTransformAnalysis
        {
            get { return ProcessorData.MatrixTransformAnalysis; }
        }

        private IReportGeneratorFactory ReportGeneratorFactory { get { return _reportGeneratorFactory; } }

        private IReportConverter ReportConverter { get { return _reportConverter; } }

        #endregion

        #region public methods

        /// <summary>
        /// Generates analysis report.
        /// </summary>
        public AnalysisReport GenerateReport()
        {
            // ToList enumerates the factory result once, so every figure index goes through the
            // same generator instances rather than re-enumerating the sequence per figure.
            List<ReportItemGeneratorBase> reportGenerators = ReportGeneratorFactory.Create().ToList();

            var reportElements = new List<ITableData>();
            // Elements are grouped by container index first and by generator order second; for
            // indices 0 and 2 with generators A and B the list is A(0), B(0), A(2), B(2).
            foreach (int figureIndex in ProcessorData.ActiveContainerIndices)
            {
                IEnumerable<ITableData> figureReportElements =
                    reportGenerators.SelectMany(reportGenerator => reportGenerator.Generate(figureIndex));

                reportElements.AddRange(figureReportElements);
            }

            Report report = ConvertReport(reportElements);

            // Extract images from report and convert them to report images
            IEnumerable<NormeRex.Data.Report.ReportImage> reportImages = reportElements.OfType<ImageData>().Select(x => x.Image);

            // ExtractControlCharts is lazy, and ToArray runs it here over the finished element
            // list.
            return new AnalysisReport(report, reportImages.ToArray(), ExtractControlCharts(reportElements).ToArray());
        }

        private Report ConvertReport(IReadOnlyList<ITableData> reportElements)
        {
            Report report = ReportConverter.Convert(reportElements);
            // FillEmptyReport returns the same instance it was given, so the reassignment only
            // keeps the chain readable.
            report = FillEmptyReport(report);

            FillPrintSettings(report);

            return report;
        }

        /// <summary>
        /// When Items is null or has zero length, it is replaced by a single italic text element so
        /// the report always has at least one item.
        /// </summary>
        private static Report FillEmptyReport(Report report)
        {
            // Add text if report is empty
            if (report.Items == null || report.Items.Length == 0)
            {
                report.Items = new BaseReportElement[] {
                    new ReportText()
                    {
                        Id = "emptyText",
                        Italics = true,
                        ItalicsSpecified = true,
                        Text = new[] { "(The report is empty.)" }
                    }
                };
            }

            return report;
        }

        private void FillPrintSettings(Report report)
        {
            // Scaling falls back to WidthAndHeight; its Specified flag is set only for other
            // values and is otherwise left as the converter produced it.
            report.SheetPrintScaling = MatrixTransformAnalysis.Report?.SheetPrintScaling ??
                                       SheetPrintScaling.WidthAndHeight;
            if (report.SheetPrintScaling != SheetPrintScaling.WidthAndHeight)
            {
                report.SheetPrintScalingSpecified = true;
            }

            // Each CSV entry of the sheet ordering may expand into one entry per container through
            // ToCsvPageValues.
            report.SheetOrdering = ToCsvPageValues(MatrixTransformAnalysis.Report != null
                ? MatrixTransformAnalysis.Report.SheetOrdering
                : TextValueHolder.TextValue);

            FillFontPrintSettings(report);

            // The chained assignment gives the Specified flag the same value as the setting, so
            // false leaves it unspecified.
            report.WordTemplateRemoveUnusedReferencesSpecified = report.WordTemplateRemoveUnusedReferences = MatrixTransformAnalysis.Report?.WordTemplateRemoveUnusedReferences ?? false;

            FillWordTemplateRemoveReferences(report);
        }

        private void FillFontPrintSettings(Report report)
        {
            // Like FillPrintSettings, this falls back to defaults when MatrixTransformAnalysis.Report
            // is null.
            report.FontName = string.IsNullOrEmpty(MatrixTransformAnalysis.Report?.FontName)
                ? TextValueHolder.TextValue
                : MatrixTransformAnalysis.Report.FontName;
            // A FontSize of 0.0 counts as unset, so FontSize and its flag keep whatever the
            // converter produced.
            if (MatrixTransformAnalysis.Report == null || MatrixTransformAnalysis.Report.FontSize == 0.0)
            {
                return;
            }

            report.FontSize = MatrixTransformAnalysis.Report.FontSize;
            report.FontSizeSpecified = true;
        }

        private void FillWordTemplateRemoveReferences(Report report)
        {
            // Returns early only when both the report's own list and the settings list are null or
            // empty.
            if (string.IsNullOrEmpty(report.WordTemplateRemoveReferences) &&
                string.IsNullOrEmpty(MatrixTransformAnalysis.Report != null
                    ? MatrixTransformAnalysis.Report.WordTemplateRemoveReferences
                    : TextValueHolder.TextValue))
            {
                return;
            }

            // Union drops duplicates and keeps first-seen order with settings entries first;
            // settings "a,b" and report "b,c" give a, b, c. Whitespace-only entries are removed
            // afterwards.
            IEnumerable<string> removeReferences =
                CsvFormatter.ReadCsvToStrings(MatrixTransformAnalysis.Report?.WordTemplateRemoveReferences,
                        CultureHolder.Culture)
                    .Union(CsvFormatter.ReadCsvToStrings(report.WordTemplateRemoveReferences,
                        CultureHolder.Culture))
                    .Where(x => !string.IsNullOrWhiteSpace(x));

            report.WordTemplateRemoveReferences = CsvFormatter.ConvertToCsv(removeReferences, CultureHolder.Culture);
        }

        private string ToCsvPageValues(string csvExportDataRecords)
        {
            // Null or empty input is returned unchanged without parsing.
            if (string.IsNullOrEmpty(csvExportDataRecords))
            {
                return csvExportDataRecords;
            }

            // The per-entry expansions are flattened and written back as a single CSV string.
            return CsvFormatter.ConvertToCsv(
                CsvFormatter.ReadCsvToStrings(csvExportDataRecords, CultureHolder.Culture)
                    .SelectMany(ExpandMacrosForAllContainers), CultureHolder.Culture);
        }

        private IEnumerable<NamedItem<AnalysisControl>> ExtractControlCharts(IReadOnlyList<ITableData> reportElements)
        {
            foreach (var item in reportElements)
            {
                // Only AnalysisControlContent elements produce charts; every other element is
                // skipped.
                var boundElement = item as ReportContents.AnalysisControlContent;
                if (boundElement == null)
                {
                    continue;
                }

                // The name depends only on the element Id, with -1 passed for both other
                // arguments.
                string reportElementName = ChartHelpers.GenerateChartName(item.Id, -1, -1);

                // Runs through yield, so nothing here executes until the sequence is enumerated.
                yield return new NamedItem<AnalysisControl>(reportElementName, boundElement.AnalysisControl);
            }
        }

        #endregion

        #region private methods

        private IEnumerable<string> ExpandMacrosForAllContainers(string xmlString)
        {
            // Trimmed first so surrounding whitespace from the CSV entry does not affect the macro
            // comparison.
            xmlString = xmlString.Trim();

            // If applying empty macros leaves the string unchanged, it is taken to hold no macros
            // and is returned once.
            if (xmlString == ReportElementMacrosHelper.ApplyEmptyMacros(xmlString))
            {
                return new[] { xmlString };
            }

            // Otherwise one copy is made per container, from 0 to NumContainers - 1, not only for
            // the active indices; with NumContainers 3 this yields three strings for i = 0, 1, 2.
            return Enumerable.Range(0, ProcessorData.Containers.NumContainers).Select(
                i => ReportElementMacrosHelper.ApplyMacros(xmlString, i));
        }
        #endregion
    }
}
