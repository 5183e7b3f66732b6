/*
 * Builds one dilutions table for a Z-container, with one row for each transform result, keyed by
 * that result's first sample. A row holds fit coefficients, R2 and the calculated result, each
 * matched to a header by a string Id. Headers come from the first successful fit with parameters
 * found anywhere in the session, followed by a Result header that is always present. After rows
 * are placed, FillMissingDilutionsTableColumns inserts empty cells wherever a row lacks a header's
 * Id, so every row lines up with the headers. Icon settings are taken from the transform settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using static NormeRex.Analysis.Core.ReportContents.SampleContent;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    /// <summary>
    /// Generates dilutions tables for DRC transform result.
    /// </summary>
    internal class DrcDilutionsTableContentGenerator : IReportContentGenerator
    {
        /// <summary>
        /// Gets the content generator context.
        /// </summary>
        private TransformReportGeneratorContext<DoseResponseCurvesSettings> Context { get; }

        /// <summary>
        /// Gets the chart axis.
        /// </summary>
        private ChartAxisData ChartAxisData { get; }

        /// <summary>
        /// Gets the Z-container index this content generator has been generated for.
        /// </summary>
        private int ZContainerIndex { get; }

        /// <summary>
        /// These strings serve as the header Ids that columns are matched against. Coefficient Ids
        /// are composed as "IncludeCoefficients_" followed by the parameter name, so a parameter
        /// named B becomes "IncludeCoefficients_B".
        /// </summary>
        private const string DilutionsTableResultColumnName = "Result";
        private const string IncludeCoefficientsTableOption = "IncludeCoefficients";
        private const string IncludeR2TableOption = "IncludeR2";
        private const string IncludeResultTableOption = "IncludeResult";

        /// <summary>
        /// Initializes a new instance of the <see cref="DrcDilutionsTableContentGenerator"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="chartAxisData">The chart axis.</param>
        /// <param name="zContainerIndex">Index of the z container.</param>
        /// <exception cref="System.ArgumentNullException">
        /// context
        /// or
        /// chartAxisData
        /// </exception>
        public DrcDilutionsTableContentGenerator(
            TransformReportGeneratorContext<DoseResponseCurvesSettings> context,
            ChartAxisData chartAxisData,
            int zContainerIndex)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            ChartAxisData = chartAxisData ?? throw new ArgumentNullException(nameof(chartAxisData));
            ZContainerIndex = zContainerIndex;
        }

        /// <summary>
        /// Generates content for transform results.
        /// </summary>
        /// <param name="logger">Logger used for this operation. May be <c>null</c>.</param>
        /// <param name="contentItem">Current content item.</param>
        /// <returns>Generated content as an enumerable.</returns>
        public IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {
            // Exactly one table is always yielded, even when there are no rows.
            yield return BuildDilutionsTable(contentItem);
        }

        private IReportContent BuildDilutionsTable(TransformContentItem contentItem)
        {
            var dilutionsTable = new SampleContent(contentItem.Id)
            {
                IncludeSampleIcons = Context.TransformSettings.TableSampleIcons != TableSampleIcons.None,
                SampleIconType = Context.TransformSettings.TableSampleIcons == TableSampleIcons.ColorShape
                    ? ShapeIconType.ShapeAndColor
                    : ShapeIconType.FilledCircle,
            };

            IEnumerable<SampleContentHeader> dilutionsTableHeaders = BuildDilutionTableHeaders();
            Dictionary<SampleInfo, SampleTableRow> dilutionsTableRows = BuildDilutionsTableRows();

            dilutionsTable.Headers.AddRange(dilutionsTableHeaders);

            foreach (var row in dilutionsTableRows)
            {
                dilutionsTable[row.Key] = row.Value;
            }

            // This must run after the headers and rows are in place, because it pads each row
            // against the header list.
            FillMissingDilutionsTableColumns(dilutionsTable);

            return dilutionsTable;
        }

        private Dictionary<SampleInfo, SampleTableRow> BuildDilutionsTableRows()
        {
            var result = new Dictionary<SampleInfo, SampleTableRow>();

            // Unlike the curve table generator, this keeps failed fits. They still get a row and
            // differ only in which columns they have.
            foreach (var transformData in Context.TransformSessionData.Where(x => x.ZContainerIndex == ZContainerIndex))
            {
                // Only the first sample group is used. First throws if SampleData is empty.
                var sample = transformData.SampleData.First();
                var color = Context.SampleColorCollection.GetTableColor(sample.Sample);

                var row = new SampleTableRow
                {
                    SampleIconColor = color
                };

                // If two results share a sample, the later one overwrites the earlier row.
                result[sample.Sample] = row;

                var fitResult = transformData.TransformCurveFit.FittedResult;

                // Coefficients and R2 are emitted only when fit parameters exist. Without them the
                // row may hold just the result, or nothing.
                if (fitResult.FitParameters != null)
                {
                    row.Columns.AddRange(EnumerateSampleContentColumns(fitResult));
                }

                // A NaN result is left out here, and padding later fills that cell with an empty
                // string.
                if (!double.IsNaN(sample.CalcValue))
                {
                    row.Columns.Add(new SampleContentColumn(IncludeResultTableOption, sample.CalcValue));
                }
            }

            return result;
        }

        private IEnumerable<SampleContentColumn> EnumerateSampleContentColumns(TransformCurveFitResult fitResult)
        {
            foreach (var parameter in fitResult.FitParameters)
            {
                yield return new SampleContentColumn(IncludeCoefficientsTableOption + "_" + parameter.Parameter, parameter.Value);
            }

            // GoodnessMeasures may be null. Only the first R2 measure is used.
            var r2 = fitResult.GoodnessMeasures?.FirstOrDefault(x => x.Type == NormeRex.CurveFits.Data.GoodnessMeasureType.R2);
            if (r2 != null)
            {
                yield return new SampleContentColumn(IncludeR2TableOption, r2.Value);
            }
        }

        private IEnumerable<SampleContentHeader> BuildDilutionTableHeaders()
        {
            // The search covers the whole session, not just this Z-container, and assumes every
            // fit shares this parameter set. If no fit qualifies, only the Result header is
            // produced.
            var fitResult = Context.TransformSessionData.Select(x => x.TransformCurveFit)
                .FirstOrDefault(x => x.FittedResult.IsSuccess && x.FittedResult.FitParameters != null)
                ?.FittedResult;

            if (fitResult != null)
            {
                foreach (var parameter in fitResult.FitParameters)
                {
                    yield return new SampleContentHeader(
                        IncludeCoefficientsTableOption + "_" + parameter.Parameter,
                        parameter.Parameter);
                }

                var r2 = fitResult.GoodnessMeasures?.FirstOrDefault(x => x.Type == NormeRex.CurveFits.Data.GoodnessMeasureType.R2);
                if (r2 != null)
                {
                    // The header text shown is the measure's short name, while its Id stays
                    // IncludeR2.
                    yield return new SampleContentHeader(IncludeR2TableOption, r2.ShortName);
                }
            }

            // Units "ng/mL" give "Result ng/mL". Null or empty units give plain "Result".
            var header = DilutionsTableResultColumnName +
                          (string.IsNullOrEmpty(ChartAxisData.Units) ? "" : " " + ChartAxisData.Units);
            yield return new SampleContentHeader(IncludeResultTableOption, header);
        }

        private void FillMissingDilutionsTableColumns(SampleContent dilutionsTable)
        {
            if (dilutionsTable == null)
            {
                return;
            }

            foreach (var sample in dilutionsTable.Samples)
            {
                var sampleTableRow = dilutionsTable[sample];

                // Only counts are compared, so a row with as many columns as there are headers is
                // left as it is.
                if (sampleTableRow.Columns.Count >= dilutionsTable.Headers.Count)
                {
                    continue;
                }

                // Headers are walked in order and each missing cell is inserted at the header's
                // index. For headers [C_a, C_b, R2, Result] and a row holding only [Result],
                // insertions at 0, 1 and 2 give [empty, empty, empty, Result].
                for (int i = 0; i < dilutionsTable.Headers.Count; i++)
                {
                    var headerId = dilutionsTable.Headers[i].Id;

                    // Matching is by header Id, not by position.
                    if (sampleTableRow.Columns.Any(c => c.HeaderId == headerId))
                    {
                        continue;
                    }

                    sampleTableRow.Columns.Insert(
                        i,
                        new SampleContentColumn(headerId, string.Empty));
                }
            }
        }
    }
}
