/*
 * Builds a single report table from a SampleContent, with one row per sample. GenerateTableData
 * first applies the report's boolean settings to hide headers, then builds the column headers and
 * calls CreateRow for each sample. The hiding step changes the Included flags on sampleContent's
 * headers, which both GetColumnHeaders and CreateRow read, so it must run before either of them.
 * Each row starts with a sample-name cell, followed by one cell per included column; empty values
 * are marked as flagged, and error values are wrapped in braces and shown in red.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

using NormeRex.Analysis.Core;
using NormeRex.Analysis.Core.ReportContents;

namespace Charting
{
    /// <summary>
    /// Produces the sample table for one container number, which is passed to the base class and
    /// used again when resolving sample names.
    /// </summary>
    internal class SampleTableGenerator : TransformContentGeneratorBase
    {
        readonly SampleContent sampleContent;

        public SampleTableGenerator(NormeRex.PlugIns.IGeneratorContext context, NormeRex.PlugIns.CalculationLogging.ICalculationLoggerBase log, TransformContentReportContent reportContent, SampleContent sampleContent, int zContainerNum) : base(context, log, reportContent, zContainerNum)
        {
            this.sampleContent = sampleContent;
        }

        /// <summary>
        /// Runs lazily as an iterator, so nothing happens until the result is enumerated. It yields
        /// nothing when the content is missing, excluded or has no rows; otherwise it yields
        /// exactly one table whose id is idPrefix followed by the content ID.
        /// </summary>
        protected override IEnumerable<ITableData> GenerateTableData(String idPrefix)
        {
            if (ReportTransformContent != null && ReportTransformContent.Include && sampleContent.RowCount > 0)
            {
                string id = idPrefix + sampleContent.ID;

                if (ReportTransformContent.Setting != null)
                {
                    // Hide header columns.
                    foreach (MatrixTransformAnalysisReportTransformContentContentSetting setting in ReportTransformContent.Setting)
                    {
                        // Only settings whose value parses as false take effect: value "False" for
                        // property "X" sets Included to false on every header with Id "X". A value
                        // of "true" or text that does not parse leaves headers unchanged, so a
                        // header is never re-included here.
                        if (Boolean.TryParse(setting.Value, out bool b) && !b)
                        {
                            foreach (var header in sampleContent.Headers.Where(h => h.Id == setting.Property))
                            {
                                header.Included = b;
                            }
                        }
                    }
                }

                // Generate replicate rows.
                var sampleTable = new SampleTableData()
                {
                    Id = id,
                    ColumnHeaders = GetColumnHeaders().ToList(),
                    RepOrientation = RepOrientation.Horizontal,
                    Rows = new List<SampleTableData.Row>()
                };
                foreach (SampleInfo sample in sampleContent.Samples)
                {
                    // Row data is looked up per sample through the content's indexer, and the
                    // order of Samples sets the order of the table rows.
                    SampleContent.SampleTableRow sampleTableRow = sampleContent[sample];
                    string sampleName = ReportHelpers.GetSampleName(Context, sample, ZContainerNum);
                    var rep = CreateRow(sampleContent, sampleTableRow, sampleName);
                    Log?.Write($"Generated row for Sample group '{sampleName}'");
                    sampleTable.Rows.Add(rep);
                }
                // Pluralises the count, so 1 gives "Generated 1 row" while 0 or 3 give "rows".
                Log?.Write($"Generated {sampleTable.Rows.Count} row{(sampleTable.Rows.Count == 1 ? "" : "s")}");

                yield return sampleTable;
            }
        }

        /// <summary>
        /// The fixed "Sample" header comes first to match the name cell that CreateRow puts at the
        /// front of each row. The remaining headers follow in header order, skipping excluded ones.
        /// </summary>
        IEnumerable<SampleTableData.Header> GetColumnHeaders()
        {
            yield return new SampleTableData.Header()
            {
                HeaderName = "Sample"
            };
            foreach (SampleContent.SampleContentHeader header in sampleContent.Headers.Where(h => h.Included))
            {
                yield return new SampleTableData.Header()
                {
                    HeaderName = header.Name
                };
            }
        }

        SampleTableData.Row CreateRow(SampleContent content, SampleContent.SampleTableRow tableRow, string sampleName)
        {
            var row = new SampleTableData.Row()
            {
                Cells = new List<Cell>(),
                BackgroundColor = tableRow.Background,
            };

            // add the sample column
            var cell = new Cell(sampleName)
            {
                SampleIconColor = tableRow.SampleIconColor,
                SampleIconType = content.SampleIconType,
                HasSampleIcon = content.IncludeSampleIcons,
            };

            row.Cells.Add(cell);

            // add remaining columns
            foreach (SampleContent.SampleContentColumn column in tableRow.Columns)
            {
                // If several headers share an Id, the first one decides whether this column is
                // shown. A column whose header is unknown or excluded gets no cell at all.
                SampleContent.SampleContentHeader header = content.Headers.FirstOrDefault(h => h.Id == column.HeaderId);

                // skip if haven't been able to figure out the header for this column yet
                if (header == null)
                {
                    continue;
                }

                // condierd not including the column
                if (!header.Included)
                {
                    continue;
                }

                // new replicate cell for every column
                var repCell = new Cell();

                // get the string value
                string repValue = (column.IsDouble) ? column.DoubleValue.Format() : column.StringValue;

                // validate
                bool isFlagged = String.IsNullOrEmpty(repValue);
                // A null or empty value becomes the text "Flagged", and the rep is created with
                // isFlagged true, so the cell shows text instead of a blank.
                if (isFlagged)
                {
                    if (String.IsNullOrEmpty(repValue))
                    {
                        repValue = "Flagged";
                    }
                }

                ReplicateStyle repStyle;

                // format
                if (column.IsError)
                {
                    // Error values replace the column's own colours: "12.5" becomes "{12.5}" in
                    // red with no background, and an empty error value ends up as "{Flagged}".
                    repValue = "{" + repValue + "}";
                    repStyle = new ReplicateStyle("Red", null);
                }
                else
                {
                    repStyle = new ReplicateStyle(column.Foreground, column.Background);
                }

                // create rep
                var rep = new Rep(repValue, isFlagged)
                {
                    Style = repStyle,
                    StockImage = column.StockImage
                };

                // add one replicate, perhaps more depending on other transforms
                repCell.Reps.Add(rep);

                row.Cells.Add(repCell);
            }

            return row;
        }
    }
}
