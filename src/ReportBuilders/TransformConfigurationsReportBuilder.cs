/*
 * Turns transform-configuration data into report elements: an optional title followed by one
 * borderless, vertically oriented group table, or two empty placeholders through
 * BuildEmptyElements. Rows come from ConstructTableRows, which calls the per-row builders for each
 * configuration. Every row is padded out to SheetWidth columns with merge-left spacer cells, so
 * its leading cells stretch across the same width as the merged title.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Reports;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders
{
    internal class TransformConfigurationsReportBuilder : ReportConverterBase<TransformConfigurationsData>
    {
        #region Private Constants

        /// <summary>
        /// Column count shared by the title merge and every table row. For example, a header row is
        /// 1 content cell plus 7 spacers, which makes 8.
        /// </summary>
        private const int SheetWidth = 8;

        #endregion

        #region Protected Methods

        protected override IEnumerable<BaseReportElement> BuildElements(TransformConfigurationsData data)
        {
            // A null or empty configuration list yields no elements at all, not even the title.
            if (data.Configurations?.Any() != true)
            {
                yield break;
            }

            // The title builder may return null, in which case only the table is yielded.
            var result = CreateTitleElement(data);

            if (result != null)
            {
                yield return result;
            }

            // Every layout setting is paired with its Specified flag set to true, so the value
            // counts as set rather than left at its default.
            var table = new GroupTable
            {
                Id = data.Id,
                AutoFitColumns = true,
                SheetName = data.SheetName,
                GroupSeparatorStyle = LineStyle.None,
                GroupSeparatorStyleSpecified = true,
                AutoFit = AutoFitBehavior.AutoFitToContents,
                AutoFitSpecified = true,
                RepOrientation = RepOrientation.Vertical,
                RepOrientationSpecified = true,
                DisplayTableBorder = false,
                DisplayTableBorderSpecified = true,
                Row = ConstructTableRows(data).ToArray()
            };

            yield return table;
        }

        /// <summary>
        /// Yields one placeholder per element that BuildElements can emit: the title and the table.
        /// </summary>
        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(TransformConfigurationsData data)
        {
            // These placeholders reuse the title id and the table id that BuildElements would have
            // produced.
            yield return new EmptyReportElement(BuildTitleId(data));
            yield return new EmptyReportElement(data.Id);
        }

        /// <summary>
        /// The one-row spacing after the title separates it from the table.
        /// </summary>
        protected override void ApplyTitleCustomization(ReportText reportElement)
        {
            // The title spans the same 8 columns as the table beneath it.
            reportElement.MergeColumns = SheetWidth;
            reportElement.MergeColumnsSpecified = true;
            reportElement.RowSpacingAfter = 1;
            reportElement.RowSpacingAfterSpecified = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each configuration emits four rows in a fixed order: header, summary, inputs, outputs.
        /// </summary>
        private IEnumerable<TableRow> ConstructTableRows(TransformConfigurationsData data)
        {
            // An index loop rather than foreach, because the separator check needs to know which
            // configuration is the last.
            for (int i = 0; i < data.Configurations.Count; i++)
            {
                var config = data.Configurations[i];
                yield return ConstructHeaderRow(config);
                yield return ConstructSummaryRow(config, data.SheetTextHeight);
                yield return ConstructMatrixRow("Input:", config.InputMatrices);
                yield return ConstructMatrixRow("Output:", config.OutputMatrices);
                // A separator goes only between configurations, never after the last, so three
                // configurations give 4*3 + 2 = 14 rows.
                if (i < data.Configurations.Count - 1)
                {
                    // Separator rows are as wide as the content rows.
                    yield return ConstructSeparatorRow(SheetWidth);
                }
            }
        }

        /// <summary>
        /// The header text goes in a single bold cell, followed by 7 spacers that merge into it.
        /// </summary>
        private TableRow ConstructHeaderRow(TransformConfigurationData transformConfiguration)
        {
            return new TableRow
            {
                Col = new[]
                {
                    new TableCell
                    {
                        Text = new[]
                        {
                            transformConfiguration.Header,
                        },
                        Bold = true,
                        BoldSpecified = true
                    }
                }.Union(CreateSpacers(SheetWidth - 1)).ToArray()
            };
        }

        /// <summary>
        /// Wrapped summary text in an auto-fit row. The height is marked as specified only when
        /// sheetTextHeight is nonzero, so 0 leaves the row height unset.
        /// </summary>
        private TableRow ConstructSummaryRow(TransformConfigurationData transformConfiguration, int sheetTextHeight)
        {
            return new TableRow
            {
                Col = new[]
                {
                    new TableCell
                    {
                        Text = new[]
                        {
                            transformConfiguration.Summary,
                        },
                        WrapText = true
                    }
                }.Union(CreateSpacers(SheetWidth - 1)).ToArray(),
                AutoFit = true,
                RowHeight = sheetTextHeight,
                RowHeightSpecified = sheetTextHeight != 0,
            };
        }

        /// <summary>
        /// Builds a label cell, then one bold, wrapped cell holding the matrix names joined as CSV
        /// using CultureInfoHolder.Value. The two content cells leave 8 - 2 = 6 spacers.
        /// </summary>
        private TableRow ConstructMatrixRow(string title, IEnumerable<string> matrixNames)
        {
            var columns = new[]
            {
                new TableCell
                {
                    Text = new[]
                    {
                        title,
                    }
                },
                new TableCell
                {
                    Bold = true,
                    BoldSpecified = true,
                    Text = new[]
                    {
                        CsvFormatter.ConvertToCsv(matrixNames, CultureInfoHolder.Value),
                    },
                    WrapText = true
                },
            };

            // columns.Count() is 2, so the padding adjusts automatically if another cell is added
            // to the array.
            return new TableRow
            {
                Col = columns.Union(CreateSpacers(SheetWidth - columns.Count())).ToArray(),
                AutoFit = true
            };
        }

        /// <summary>
        /// One empty cell plus width - 1 spacers, so a width of 8 gives an empty merged row of
        /// eight columns.
        /// </summary>
        private TableRow ConstructSeparatorRow(int width)
        {
            return new TableRow
            {
                Col = new[]
                {
                    new TableCell
                    {
                    },
                }.Union(CreateSpacers(width - 1)).ToArray(),
            };
        }

        /// <summary>
        /// A count of zero or less yields no cells.
        /// </summary>
        private IEnumerable<TableCell> CreateSpacers(int numSpacers)
        {
            for (int i = 0; i < numSpacers; i++)
            {
                // Each spacer merges into the cell on its left, so the first cell's text spans the
                // rest of the row.
                yield return CreateMergedCell();
            }
        }

        /// <summary>
        /// Static and internal, so code outside this builder can make the same merge-left cell. The
        /// Specified flag is required for MergeLeft to count as set.
        /// </summary>
        internal static TableCell CreateMergedCell()
        {
            return new TableCell
            {
                MergeLeft = true,
                MergeLeftSpecified = true
            };
        }
        #endregion
    }
}
