/*
 * Converts a SampleTableData report table into the XML data-contract group table by supplying the
 * base builder's hooks for table settings, the header and the rows. Hidden columns are dropped
 * from the header by their IsHidden flag and from each row by the column positions captured in the
 * constructor, so header and cells line up only when every row's Cells list follows the
 * ColumnHeaders order. A plain cell with one usable rep becomes a single text cell; any other cell
 * carries an array of reps. Typed reps are dispatched on the cell's RepDataType to thumb plot,
 * heatmap or list converters, and the list converters turn each point into one XY chunk.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using XmlDataContract = NormeRex.Data.Xml;
using Data = NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Report;
using NormeRex.Data.ReportConverter;
using Row = NormeRex.Data.Report.SampleTableData.Row;

namespace ReportBuilders
{
    internal class SampleTableConverter : GroupTableBuilder<SampleTableData>
    {
        /// <summary>
        /// Positions of the headers with IsHidden set, as returned by IndexesWhere; ConvertRow
        /// matches each cell's index against these, so with header 2 hidden the third cell of every
        /// row is skipped.
        /// </summary>
        private readonly IEnumerable<int> _indicesOfHiddenColumns;

        public SampleTableConverter(SampleTableData tableData) : base(tableData)
        {
            _indicesOfHiddenColumns = EnumerableExtensions.IndexesWhere(tableData.ColumnHeaders, c => c.IsHidden);
        }

        private IEnumerable<int> IndicesOfHiddenColumns => _indicesOfHiddenColumns;

        protected override void ConfigureGroupTable(XmlDataContract.GroupTable table)
        {
            // set table settings
            table.AutoFit = XmlDataContract.AutoFitBehavior.AutoFitToContents;
            // The Specified flags follow the XmlSerializer convention that a value is written only
            // when its flag is true, so alignment and float appear only when the table data sets
            // them, while auto-fit and orientation are always written.
            table.AutoFitSpecified = true;

            if (TableData.ElementAlignment.HasValue)
            {
                table.ElementAlignment = TableData.ElementAlignment.Value;
                table.ElementAlignmentSpecified = true;
            }

            if (TableData.Float.HasValue)
            {
                table.Float = TableData.Float.Value;
                table.FloatSpecified = true;
            }

            table.RepOrientation = TableData.RepOrientation;
            table.RepOrientationSpecified = true;
        }

        /// <summary>
        /// DisplayHeaderRowSpecified is the negation of IncludeHeader, so the attribute is written
        /// only as false to suppress the header row; when the header is included it is omitted
        /// entirely.
        /// </summary>
        protected override XmlDataContract.TableHeader CreateHeader()
            => new XmlDataContract.TableHeader
            {
                // add columns
                Col = FilteredCoulmnHeaders().ToArray(),
                DisplayHeaderRowSpecified = !TableData.IncludeHeader,
                DisplayHeaderRow = TableData.IncludeHeader
            };

        private IEnumerable<XmlDataContract.TableHeaderCell> FilteredCoulmnHeaders()
        {
            // Applies the same hidden-column filter as ConvertRow. Each Specified flag mirrors its
            // boolean, so AutoFit false is left out rather than written as false, and ColourScales
            // is written only when its value is not zero.
            return TableData.ColumnHeaders.Where(c => !c.IsHidden).Select(ch =>
            {
                var headerCell = new XmlDataContract.TableHeaderCell
                {
                    Value = ch.HeaderName,
                    AutoFit = ch.AutoFit,
                    AutoFitSpecified = ch.AutoFit,
                    AutoFitExcel = TableData.AutoFitExcel,
                    AutoFitExcelSpecified = TableData.AutoFitExcel,
                    ColourScales = (XmlDataContract.ColourScales)ch.ColorScales,
                    ColourScalesSpecified = ch.ColorScales != 0,
                    FormatAsTextSpecified = ch.FormatAsText,
                    FormatAsText = ch.FormatAsText,
                };

                // The null-conditional check skips headers that have no conditional formatting, as
                // well as those whose formatting is not flagged as specified.
                if (ch.ConditionalFormatting?.ConditionalFormattingSpecified == true)
                {
                    ConvertersHelper.ApplyConditionalFormatting(headerCell, ch.ConditionalFormatting);
                }

                return headerCell;
            });
        }

        /// <summary>
        /// Produces one TableRow per data row with no filtering; the row's background colour is
        /// also passed down to the text cells so that they can use it.
        /// </summary>
        protected override XmlDataContract.TableRow[] CreateRows()
            => TableData.Rows
                .Select(row => new XmlDataContract.TableRow
                {
                    Col = ConvertRow(row).ToArray(),
                    BackColour = row.BackgroundColor
                }).ToArray();

        private IEnumerable<XmlDataContract.TableCell> ConvertRow(Row row)
        {
            // The index in Where is the cell's position within row.Cells, not a position among the
            // visible cells.
            return row.Cells
                .Where((cell, index) => !IndicesOfHiddenColumns.Contains(index))
                .Select(cell => ConvertCell(cell, row));
        }

        private XmlDataContract.TableCell ConvertCell(Data.Report.Cell cell,
            Row row)
        {
            // Fast path: exactly one rep that is not struck out, on an untyped cell, is emitted as
            // plain Text instead of a rep array. A cell-level font or background colour overrides
            // the rep's colour via ??. Without a sample icon the fill is "White" and the type is
            // None, and the icon type is written only when a non-None icon exists.
            if (cell.Reps.Count == 1 && !cell.Reps[0].IsStrikeout && cell.Type == Data.Report.RepDataType.None)
            {

                var repConverted = CreateTextCell(cell.Reps[0], cell.StockImage, row.BackgroundColor, false);

                return new XmlDataContract.TableCell
                {
                    Text = repConverted.Text,
                    ForeColour = cell.FontColor ?? repConverted.ForeColour,
                    BackColour = cell.CellBackgroundColor ?? repConverted.BackColour,
                    BoldSpecified = row.IsBold,
                    Bold = row.IsBold,
                    StockImageIcon = repConverted.StockImageIcon,
                    StockImageIconSpecified = repConverted.StockImageIconSpecified,
                    ShapeIconFillColour = cell.HasSampleIcon ? cell.SampleIconColor : System.Drawing.Color.White.Name,
                    ShapeIconType = cell.HasSampleIcon ? cell.SampleIconType : Data.Xml.ShapeIconType.None,
                    ShapeIconTypeSpecified = cell.HasSampleIcon && cell.SampleIconType != Data.Xml.ShapeIconType.None
                };
            }

            // Reaches here for untyped cells with several reps or a struck-out rep, and for every
            // typed cell; the cell colours are used as they are, with no rep fallback.
            var repCell = cell.Type == Data.Report.RepDataType.None
                ? ConvertNumericReps(cell, row.BackgroundColor)
                : ConvertOtherTypeReps(cell);

            return new XmlDataContract.TableCell
            {
                Rep = repCell,
                Bold = row.IsBold,
                BoldSpecified = row.IsBold,
                ForeColour = cell.FontColor,
                BackColour = cell.CellBackgroundColor,
            };
        }

        private XmlDataContract.TableCellRep[] ConvertNumericReps(Data.Report.Cell cell, string backgrounColor)
        {
            // Each rep becomes its own text rep, with the same false argument as the single-rep
            // fast path.
            return cell.Reps.Select(r => CreateTextCell(r, cell.StockImage, backgrounColor, false)).ToArray();
        }

        /// <summary>
        /// When cell.Type.IsList() is false, every rep is converted. List cells are also converted
        /// rep by rep unless no rep has any points, in which case one "(No Data)" rep replaces them
        /// all; with two reps, one of them empty, both are converted and the empty one becomes "(No
        /// Data)" in ConvertRepTyped.
        /// </summary>
        private XmlDataContract.TableCellRep[] ConvertOtherTypeReps(Data.Report.Cell cell) => !cell.Type.IsList() || !cell.Reps.All(r => !r.Points.Any())
            ? cell.Reps.Select(r => ConvertRepTyped(cell, r)).ToArray()
            : new[] { new XmlDataContract.TableCellRep {Text = new[] {"(No Data)"}} };

        private XmlDataContract.TableCellRep ConvertRepTyped(Data.Report.Cell cell, Data.Report.Rep r)
        {
            XmlDataContract.TableCellRep repConvertedTyped;
            // ThumbPlot and Heatmap go straight to their builders whatever the point count; only
            // the remaining types get the per-rep empty check.
            switch (cell.Type)
            {
                case Data.Report.RepDataType.ThumbPlot:
                    repConvertedTyped = CreateThumbPlotCell(r);
                    break;
                case Data.Report.RepDataType.Heatmap:
                    repConvertedTyped = CreateHeatmapCell(r);
                    break;
                default:
                    if (!r.Points.Any())
                    {
                        repConvertedTyped = new XmlDataContract.TableCellRep { Text = new[] { "(No Data)" } };
                    }
                    else
                    {
                        switch (cell.Type)
                        {
                            case Data.Report.RepDataType.ListY:
                                repConvertedTyped = ConvertDoubleList(r);
                                break;
                            case Data.Report.RepDataType.ListXY:
                                repConvertedTyped = ConvertWavelengthMap(r);
                                break;
                            case Data.Report.RepDataType.ListIndexY:
                                repConvertedTyped = ConvertPolarizationMap(r);
                                break;
                            default:
                                // Untyped cells never get here because ConvertCell routes
                                // RepDataType.None to ConvertNumericReps; any other unlisted type
                                // throws.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    break;
            }

            return repConvertedTyped;
        }

        private XmlDataContract.TableCellRep ConvertDoubleList(Data.Report.Rep r)
        {
            var repConvertedXYList = new XmlDataContract.TableCellRep();

            // One chunk per point, showing Y or "-" when the point has no value; point and rep
            // flags are written only when true.
            var xyDataXYList = new XmlDataContract.XYData
            {
                Flagged = r.IsStrikeout,
                FlaggedSpecified = r.IsStrikeout,
                Chunk = r.Points.Select(x => new XmlDataContract.XYDataChunk
                {
                    Text = new[] { x.HasValue ? x.Y : "-" },
                    IsFlagged = x.IsPointFlagged,
                    IsFlaggedSpecified = x.IsPointFlagged
                }).ToArray()
            };


            // A missing PositionWidth yields 0, but the value is then left unwritten because its
            // Specified flag is false.
            xyDataXYList.RepMatrixColumns = r.PositionWidth.GetValueOrDefault();

            xyDataXYList.RepMatrixColumnsSpecified = r.PositionWidth.HasValue;

            repConvertedXYList.XYData = xyDataXYList;
            repConvertedXYList.RepSeparator = r.RepSeparator;
            return repConvertedXYList;
        }

        private XmlDataContract.TableCellRep ConvertWavelengthMap(Data.Report.Rep r)
        {
            // The invariant list separator is a comma, so a point with X 400 and Y 0.5 becomes the
            // chunk "400,0.5".
            var delimiter = CultureInfo.InvariantCulture.TextInfo.ListSeparator;

            return new XmlDataContract.TableCellRep
            {
                XYData = new XmlDataContract.XYData
                {
                    Flagged = r.IsStrikeout,
                    FlaggedSpecified = r.IsStrikeout,
                    Chunk = r.Points
                        .Select(x => new XmlDataContract.XYDataChunk
                        {
                            Text = new[] {$"{x.X}{delimiter}{x.Y}"},
                            IsFlagged = x.IsPointFlagged,
                            IsFlaggedSpecified = x.IsPointFlagged
                        }).ToArray()
                }
            };
        }

        /// <summary>
        /// Uses the point's 1-based position in place of X, so the first point with Y 0.2 becomes
        /// "1,0.2"; Y is written as is, with no "-" substitution.
        /// </summary>
        private XmlDataContract.TableCellRep ConvertPolarizationMap(Data.Report.Rep r)
        {
            var delimiter = CultureInfo.InvariantCulture.TextInfo.ListSeparator;

            return new XmlDataContract.TableCellRep
            {
                XYData = new XmlDataContract.XYData
                {
                    Flagged = r.IsStrikeout,
                    FlaggedSpecified = r.IsStrikeout,
                    Chunk = r.Points
                        .Select((x, i) => new XmlDataContract.XYDataChunk
                        {
                            Text = new[] { $"{i + 1}{delimiter}{x.Y}" },
                            IsFlagged = x.IsPointFlagged,
                            IsFlaggedSpecified = x.IsPointFlagged
                        }).ToArray()
                }
            };
        }

    }
}
