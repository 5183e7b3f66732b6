/*
 * Turns a matrix table description into report elements: a landscape page break, an optional
 * caption, then either a notice for an empty matrix or a grouped table, and finally a portrait
 * page break. Convert drives the flow. CreateTable builds one table row per data row plus a key
 * row, with CreateRow and CreateRowCol filling each cell with one rep per entry of TypesInCell,
 * and SetHeaders builds the header. The header, the key row and the empty-matrix notice all span
 * one column per header entry plus one column for row titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;


namespace NormeRex.Data.ReportConverter
{
    public class MatrixTableConverter : TableConverterBase<MatrixTableData>
    {
        public MatrixTableConverter(IUnityContainer container) : base(container) { }


        public override IEnumerable<BaseReportElement> Convert(MatrixTableData data)
        {
            var reportItems = new List<BaseReportElement>();

            // A table with no rows yields an empty list, with no page breaks and no caption,
            // unlike the IsEmpty case below.
            if (!data.Rows.Any()) return reportItems;

            // The table is framed by a landscape break before it and a portrait break after it, so
            // the following content goes back to portrait. The early return for an empty table
            // also adds that closing break.
            reportItems.Add(new PageBreak
                {Orientation = PageBreakOrientation.Landscape, OrientationSpecified = true});

            // The caption id is "Caption" plus the table id with spaces removed, so an id of
            // "Matrix 1" gives "CaptionMatrix1". When SpecifyTitle gives null, no caption is
            // added.
            var titleElem = SpecifyTitle(data.Title, "Caption" + data.Id.Replace(" ", ""), data.SheetName);
            if(titleElem != null)
                reportItems.Add(titleElem);

            // IsEmpty is checked separately from Rows: rows may exist while no matrix is set, and
            // then a single notice stands in for the whole table.
            if (data.IsEmpty)
            {
                // The notice merges Header.Count + 1 columns, one per header entry plus the
                // row-title column, so with 3 headers it spans 4.
                reportItems.Add(new ReportText
                {
                    Id = "EmptyTableTextInfo",
                    MergeColumns = (uint)data.Header.Count + 1, MergeColumnsSpecified = true,
                    Text = new[] { "Any matrix are not specified to this MatrixTable" },
                    RowSpacingAfter = 0, RowSpacingAfterSpecified = true
                });

                reportItems.Add(new PageBreak {Orientation = PageBreakOrientation.Portrait, OrientationSpecified = true});

                return reportItems;
            }


            var table = CreateTable(data);

            // Each entry of CombinedColorScales becomes a rep setting whose Index is the entry key
            // and whose scale is the value cast to ColourScales. A null map gives null.
            var colours = data.CombinedColorScales?.Select(c => new TableRepSettingsRep
                { Index = c.Key, ColourScales = (ColourScales)c.Value })
                .ToArray();

            // Rep settings are attached only when at least one entry asks for a scale. A list made
            // entirely of None is dropped and RepSettings stays unset.
            if (colours != null && colours.Any(c => c.ColourScales != ColourScales.None))
            {
                table.RepSettings = colours;
            }
            reportItems.Add(table);

            reportItems.Add(new PageBreak {Orientation = PageBreakOrientation.Portrait, OrientationSpecified = true});

            return reportItems;
        }

        private GroupTable CreateTable(MatrixTableData data)
        {
            var rows = data.Rows
                .Select(r => new TableRow
                {
                    Col = CreateRow(r, data.TypesInCell, data.IncludeThumbPlots)
                })
                .ToList();

            // The key row is appended after all data rows, so it sits at the bottom of the table.
            var keyRow = AddKeyRow(data);

            rows.Add(keyRow);

            // Optional thumb sizes and scale limits fall back to 0 and are marked specified only
            // when a value was given. The X and Y auto-scale modes are always marked specified,
            // defaulting to Row for X and Report for Y, and the Z modes default to Report. The
            // whole-table colour scale is marked specified only when it is not None.
            var returnTable = new GroupTable
            {
                Id = data.Id,
                AutoFitColumns = true,
                SheetName = data.SheetName,
                RepOrientation = RepOrientation.Vertical,
                RepOrientationSpecified = true,
                GroupSeparatorStyle = LineStyle.Dotted,
                GroupSeparatorStyleSpecified = true,
                ThumbPlotWidth = data.ThumbPlotWidth ?? 0,
                ThumbPlotWidthSpecified = data.ThumbPlotWidth.HasValue,
                ThumbPlotHeight = data.ThumbPlotHeight ?? 0,
                ThumbPlotHeightSpecified = data.ThumbPlotHeight.HasValue,
                ThumbAutoScaleMaxX = data.ThumbAutoScaleMaxX ?? ThumbAutoScale.Row,
                ThumbAutoScaleMaxXSpecified = true,
                ThumbAutoScaleMaxY = data.ThumbAutoScaleMaxY ?? ThumbAutoScale.Report,
                ThumbAutoScaleMaxYSpecified = true,
                ThumbAutoScaleMaxZ = data.ThumbAutoScaleMaxZ ?? ThumbAutoScale.Report,
                ThumbAutoScaleMinX = data.ThumbAutoScaleMinX ?? ThumbAutoScale.Row,
                ThumbAutoScaleMinXSpecified = true,
                ThumbAutoScaleMinY = data.ThumbAutoScaleMinY ?? ThumbAutoScale.Report,
                ThumbAutoScaleMinZ = data.ThumbAutoScaleMinZ ?? ThumbAutoScale.Report,
                ThumbAutoScaleMinYSpecified = true,
                ThumbScaleMinX = data.ThumbScaleMinX ?? 0,
                ThumbScaleMinXSpecified = data.ThumbScaleMinX != null,
                ThumbScaleMinY = data.ThumbScaleMinY ?? 0,
                ThumbScaleMinYSpecified = data.ThumbScaleMinY != null,
                ThumbScaleMinZ = data.ThumbScaleMinZ ?? 0,
                ThumbScaleMinZSpecified = data.ThumbScaleMinZ != null,
                ThumbScaleMaxX = data.ThumbScaleMaxX ?? 0,
                ThumbScaleMaxXSpecified = data.ThumbScaleMaxX != null,
                ThumbScaleMaxY = data.ThumbScaleMaxY ?? 0,
                ThumbScaleMaxYSpecified = data.ThumbScaleMaxY != null,
                ThumbScaleMaxZ = data.ThumbScaleMaxZ ?? 0,
                ThumbScaleMaxZSpecified = data.ThumbScaleMaxZ != null,

                ColourScales = (ColourScales) data.WholeTableColourScales,
                ColourScalesSpecified = data.WholeTableColourScales != MatrixTransformColourScale.None,

                Header = new TableHeader
                {
                    Col = SetHeaders(data)
                },

                Row = rows.ToArray()
            };

            return returnTable;
        }

        /// <summary>
        /// Builds the bottom row: a "Key:" label cell, a cell holding the keys, then merged filler
        /// cells so that the row is as wide as the header. Without keys it gives null.
        /// </summary>
        private static TableRow AddKeyRow(MatrixTableData report)
        {
            if(report.Keys == null) return null;

            var returnRow = new TableRow();

            var reportGroupTableRowFirstCol = new List<TableCell>();

            reportGroupTableRowFirstCol.Add(new TableCell{Text = new[]{"Key:"}});
            var keyColumn = new TableCell();
            // A single key is plain text, and two or more keys become one rep per key in list
            // order. An empty list takes the else branch and gives a cell with no reps.
            if (report.Keys.Count == 1)
            {
                keyColumn.Text = new[] {report.Keys[0]};
            }
            else
            {
                keyColumn.Rep = report.Keys
                    .Select(c => new TableCellRep {Text = new[] {c}})
                    .ToArray();
            }

            reportGroupTableRowFirstCol.Add(keyColumn);

            var keyColumnCount = reportGroupTableRowFirstCol.Count;
            // Adds Header.Count - 1 cells that merge into their left neighbour, giving
            // Header.Count + 1 cells in all. With 4 headers the loop runs for col 1 to 3, giving 2
            // + 3 = 5 cells to match the 5 header cells. With 0 or 1 headers the loop does not
            // run.
            for (var col = 1; col <= report.Header.Count - keyColumnCount + 1; col++)
            {
                reportGroupTableRowFirstCol.Add(new TableCell {MergeLeft = true, MergeLeftSpecified = true});
            }


            returnRow.Col = reportGroupTableRowFirstCol.ToArray();


            return returnRow;
        }
        /// <summary>
        /// The first cell holds the row title under the blank header cell, followed by one cell per
        /// entry of row.Cells, in order.
        /// </summary>
        private static TableCell[] CreateRow(MatrixTableRow row, List<MatrixType> typesInCell, bool includeThumbPlots)
        {
            var reportGroupTableRowCols = new List<TableCell>
            {
                new TableCell {Text = new[] {row.Title}},
            };

            row.Cells.ForEach(
                cell => reportGroupTableRowCols.Add(CreateRowCol(cell, typesInCell, includeThumbPlots)));

            return reportGroupTableRowCols.ToArray();
        }

        /// <summary>
        /// Produces one rep per entry of TypesInCell, matched by position to c.Reps, so Reps needs
        /// at least as many entries as TypesInCell.
        /// </summary>
        private static TableCell CreateRowCol(Cell c, List<MatrixType> typesInCell, bool includeThumbPlots)
        {
            var returnColRep = new List<TableCellRep>();

            for (var index = 0; index < typesInCell.Count; index++)
            {
                var rep = c.Reps[index];
                switch (typesInCell[index])
                {
                    case MatrixType.Endpoint:
                    // Endpoint and Field share CreateRep, and the final flag is true only for
                    // Field.
                    case MatrixType.Field:

                        returnColRep.Add(
                            CreateRep(rep,
                                null, null,
                                typesInCell[index] == MatrixType.Field));
                        break;

                    case MatrixType.Kinetics:
                    case MatrixType.Spectral:
                    case MatrixType.ZFocusScan:

                        // Without thumb plots an empty rep is still added, so later reps keep
                        // their positions within the cell.
                        returnColRep.Add(
                            includeThumbPlots
                                ? CreateThumbPlotRep(rep)
                                : new TableCellRep());
                        break;

                    case MatrixType.Scan:

                        returnColRep.Add(CreateHeatmapRep(rep));
                        break;

                    // Any MatrixType not listed above stops the conversion with
                    // ArgumentOutOfRangeException.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return new TableCell {Rep = returnColRep.ToArray()};
        }

        /// <summary>
        /// The first header cell is left blank over the row-title column. Every header entry then
        /// becomes a cell whose value is its ToString text.
        /// </summary>
        private TableHeaderCell[] SetHeaders(MatrixTableData report)
        {

            var reportGroupTableHeaderColumns = new List<TableHeaderCell>
                {new TableHeaderCell()};

            report.Header.ForEach(
                h => reportGroupTableHeaderColumns.Add(new TableHeaderCell {Value = h.ToString()}));


            return reportGroupTableHeaderColumns.ToArray();
        }
    }
}
