/*
 * Static, stateless helpers for report export. They load a report's XML and check it against the
 * schema, and validate report items, images, merged cells and group table row widths, throwing
 * exceptions rather than returning error codes. They also work out grid sizes for group tables and
 * charts from how Rep arrays and series expand along the chosen orientation. The rest parse and
 * convert colors, copy files to uniquely named temp paths, and pick or clean hyperlink text. Table
 * helpers index cells by column position, so they rely on rows being as wide as the header, which
 * is what ValidateGroupTableRows reports on.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.Exceptions;

namespace ReportExport
{
    internal static partial class ReportHelpers
    {
        /// <summary>
        /// Fallback chart width for ComputeChartRows when an auto dimension gives no parsable
        /// number.
        /// </summary>
        public const int DefaultChartWidth = 4;
        public const int MinimumSpan = 1;

        /// <summary>
        /// Checks that token is double and returns struct with conversion result and value itself
        /// </summary>
        public static FormattedNumber TryParseDouble(string token)
        {
            // NumberStyles.Any with the invariant culture accepts signs, exponents, thousands
            // separators and currency symbols, but only a dot as the decimal point.
            if (!double.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out double val))
            {
                // On failure the result carries 0 and no token text, so callers must check the
                // success flag rather than the value.
                return new FormattedNumber(false, 0, "");
            }

            return new FormattedNumber(true, val, token);
        }

        /// <summary>
        /// Returns its argument so a check can be used inline in an assignment, as RequireNonEmpty
        /// does.
        /// </summary>
        public static object RequireNotNull(object value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException(paramName, paramName + " cannot be null.");

            return value;
        }

        internal static string LoadXmlReport(string filePath)
        {
            var xml = RequireNonEmpty(filePath, "filePath");

            if (!File.Exists(filePath))
                throw new FileNotFoundException(filePath + " was not found.");

            // Only the raw text is returned; the XmlDocument below is built just to prove the text
            // is well-formed XML and valid against the schema.
            var reportXml = File.ReadAllText(filePath);

            var xmlDoc = new XmlDocument();
            // With no resolver, external entities and DTD references are not fetched while
            // parsing.
            xmlDoc.XmlResolver = null;
            // Malformed XML throws an XmlException here before schema validation runs.
            xmlDoc.LoadXml(reportXml);

            ValidateXmlSchema(xmlDoc);

            return reportXml;
        }

        private static void ValidateXmlSchema(XmlDocument document)
        {
            // The validator's failure reason becomes the message of the ArgumentException.
            if (!XmlSchemaValidator.Validate(document, out string reason))
            {
                throw new ArgumentException(reason);
            }
        }

        /// <summary>
        /// A null item list is rejected, but an empty non-null list passes; only duplicate headers
        /// or footers fail beyond that.
        /// </summary>
        public static void ValidateReportElements(Report report)
        {
            if (report.Items == null)
            {
                throw new ReportValidationException("Report content is empty.", string.Empty);
            }

            if (report.Items.Count(el => el is ReportHeader) > 1)
            {
                throw new ReportValidationException("Report does not support more than one Header element.", string.Empty);
            }

            if (report.Items.Count(el => el is ReportFooter) > 1)
            {
                throw new ReportValidationException("Report does not support more than one Footer element.", string.Empty);
            }
        }

        internal static void ValidateImage(ReportImage element, SheetLayoutState options)
        {
            // Passes the layout's bitmap flag so thumb plots are checked the way they will be
            // rendered.
            ValidateImage(element, options.XmlFilePath, options.RenderThumbPlotsAsBitmap);
        }

        internal static void ValidateImage(ReportImage element, string xmlFilePath)
        {
            // Without layout options, thumb plots are resolved as if they are not rendered as
            // bitmaps.
            ValidateImage(element, xmlFilePath, false);
        }

        private static void ValidateImage(ReportImage element, string xmlFilePath, bool renderThumbPlotsAsBitmap)
        {
            // An image with a link needs no local source, so it is never checked further.
            if (!string.IsNullOrEmpty(element.Link))
            {
                return;
            }

            // Fails only when the loader resolves no source and there is no embedded resource name
            // either.
            if (string.IsNullOrEmpty(ReportImageLoader.GetImageSource(element, xmlFilePath, renderThumbPlotsAsBitmap)))
            {
                if (string.IsNullOrEmpty(element.ManifestResourceStream))
                {
                    throw new ReportImageGenerationException(element.Id, "Image should have Source, SourceVector, SourceBitmap or ManifestResourceStream specified");
                }
            }
        }

        /// <summary>
        /// Null throws ArgumentNullException through RequireNotNull; a zero-length string throws
        /// ArgumentException, while whitespace-only strings pass.
        /// </summary>
        internal static string RequireNonEmpty(string value, string paramName)
        {
            RequireNotNull(value, paramName);
            if (value.Length == 0)
                throw new ArgumentException(paramName + " cannot be empty string.", paramName);
            return value;
        }

        internal static bool HasFlag(Flags2 x, Flags2 y)
        {
            // True when every bit set in x is also set in y; for example x = 0b01 and y = 0b11
            // gives true, while x = 0b11 and y = 0b01 gives false.
            return (x | y) == y;
        }

        internal static Color ParseColor(string hexString)
        {
            // A leading '#' selects HTML hex parsing; anything else is treated as a color name. A
            // null argument throws at StartsWith.
            return !hexString.StartsWith("#") ? Color.FromName(hexString) : ColorTranslator.FromHtml(hexString);
        }

        /// <summary>
        /// Converts hue, saturation and value components to a color.
        /// </summary>
        public static Color HsvToColor(double hue, double saturation, double luminance)
        {
            // Sector index 0 to 5 of the hue circle, each sector spanning 60 degrees; a hue of 360
            // wraps back to sector 0.
            var c = Convert.ToInt32(Math.Floor(hue / 60)) % 6;

            // Fraction of the way through the current sector, from 0 up to but not including 1.
            var f = hue / 60 - Math.Floor(hue / 60);


            // Scales luminance to the 0 to 255 byte range, so saturation and luminance must be
            // within 0 to 1 or Color.FromArgb throws.
            luminance = luminance * 255;
            int x = Convert.ToInt32(luminance);
            int y = Convert.ToInt32(luminance * (1 - saturation));
            int z = Convert.ToInt32(luminance * (1 - f * saturation));
            int aa = Convert.ToInt32(luminance * (1 - (1 - f) * saturation));

            // For example, hue 120, saturation 1 and luminance 1 give c = 2 and f = 0, so x = 255,
            // y = 0 and aa = 0, and sector 2 returns (0, 255, 0), pure green.
            if (c == 0)
            {
                return Color.FromArgb(255, x, aa, y);
            }
            if (c == 1)
            {
                return Color.FromArgb(255, z, x, y);
            }
            if (c == 2)
            {
                return Color.FromArgb(255, y, x, aa);
            }
            if (c == 3)
            {
                return Color.FromArgb(255, y, z, x);
            }
            if (c == 4)
            {
                return Color.FromArgb(255, aa, y, x);
            }

            return Color.FromArgb(255, x, y, z);
        }

        internal static bool IsColumnTextFormatted(GroupTable table, int col, int groupNumber = -1, int schemeSetItemNumber = -1)
        {
            // Header
            if (table.Header == null)
                return false;
            var header_col = table.Header.Col[col];
            // Precedence is header FormatAsTextAll = true first, then a true FormatAsText on the
            // Rep item, then header FormatAsText, but only when FormatAsTextAll is absent.
            if (header_col.FormatAsTextAllSpecified)
            {
                if (header_col.FormatAsTextAll)
                    // FormatAsText == true at GroupSet - always must be formatted as text
                    return true;
            }

            // SchemeSet
            var outcome = table.Row?.ElementAtOrDefault(groupNumber)?.Col?.ElementAtOrDefault(col)?.Rep?.ElementAtOrDefault(schemeSetItemNumber);
            // With the default -1 indices, ElementAtOrDefault yields null, so only the header
            // flags decide; any missing row, cell or Rep also falls through to them.
            if (outcome != null)
            {
                if (outcome.FormatAsTextSpecified)
                {
                    if (outcome.FormatAsText)
                        return true;
                }
            }

            // When FormatAsTextAll is given as false, the header's own FormatAsText is ignored and
            // only a Rep-level true could have returned true above.
            if (!header_col.FormatAsTextAllSpecified)
            {
                if (header_col.FormatAsTextSpecified)
                    return header_col.FormatAsText;
                return false;
            }
            return false;
        }

        internal static string UnescapeText(string inputString)
        {
            return StringHelpers.UnescapeDataString(inputString);
        }

        internal static int ComputeTotalColumns(GroupTable table)
        {
            // In vertical orientation, Rep items stack downward, so the width is the column count
            // from the header or, without one, from the first row.
            if (table.RepOrientation == RepOrientation.Vertical)
            {
                return table.Header?.Col.Length ?? table.Row[0].Col.Length;
            }

            // In horizontal orientation, each column widens to its longest Rep array, at least 1.
            // For example, columns whose longest Reps are 2, none and 4 give 2 + 1 + 4 = 7.
            var item_count = table.Header?.Col.Length ?? table.Row[0].Col.Length;

            var maxRows = new int[item_count];
            for (var j = 0; j < maxRows.Length; j++)
            {
                maxRows[j] = 1;
            }

            foreach (var row in table.Row)
            {
                for (var num = 0; num < row.Col.Length; num++)
                {
                    if (row.Col[num].Rep != null)
                    {
                        if (row.Col[num].Rep.Length > maxRows[num])
                        {
                            maxRows[num] = row.Col[num].Rep.Length;
                        }
                    }
                }
            }

            return maxRows.Sum();
        }

        internal static int ComputeRowCount(GroupTable table)
        {
            // One extra row when a header exists and is displayed.
            var has_header_row = table.Header?.DisplayHeaderRow ?? false;
            var result = has_header_row ? 1 : 0;

            if (table.RepOrientation == RepOrientation.Horizontal)
            {
                // Horizontal Reps spread across columns, so each data row takes one grid row.
                return result + table.Row.Length;
            }

            foreach (var row in table.Row)
            {
                // In vertical orientation, each row is as tall as its longest Rep array, at least
                // 1. For example, a shown header plus rows with longest Reps of 3 and none gives 1
                // + 3 + 1 = 5.
                int m = 1;
                foreach (var cell in row.Col)
                {
                    if (cell.Rep != null)
                    {
                        m = m < cell.Rep.Length ? cell.Rep.Length : m;
                    }
                }

                result += m;
            }

            return result;
        }

        internal static int ComputeChartRows(ReportChart chart)
        {
            var maxnum = 0;
            var isManualSizing = ReportChartBuilder.IsPointUnit(chart.Width);
            // The base height is set only for auto dimensions, falling back to 4 when no number
            // parses; otherwise it stays 0.
            if (ReportChartBuilder.IsAutoDimension(chart.Width))
            {
                maxnum = ReportChartBuilder.ParseDimension(chart.Width) ?? DefaultChartWidth;
            }

            // Point-unit widths skip the series layout, and the size is converted straight from
            // the base value.
            if (isManualSizing)
            {
                return ReportChartBuilder.ToColumnCount(maxnum);
            }

            var totalRows = maxnum;
            var currentRow = maxnum;

            foreach (var item in chart.Data)
            {
                if (item.Hidden)
                {
                    continue;
                }

                // Chart rows count:
                // Horizontal chart - occupies 2 rows.
                // Vertical chart - occupies len(SeriesPoints) + 1 rows.
                // Floating chart - starts below the current row.
                var cur = item.Orientation == ReportChartSeriesOrientation.Columns ? item.Point.Length + 1 : 2;
                // A floating series starts one row below the end of the previous one; a
                // non-floating series resets the running row to its own height instead of adding
                // to it.
                var increment = item.Float ? currentRow + 1 + cur : cur;

                currentRow = increment;
                // The result is the furthest row any series reaches. For example, base 4, a
                // visible 3-point column series (4) and then a floating horizontal series (4 + 1 +
                // 2 = 7) give 7.
                if (increment > totalRows)
                {
                    totalRows = increment;
                }
            }

            return totalRows;
        }

        internal static CellBorderState[] BuildColumnBorders(GroupTable table)
        {
            // One entry per column, sized from the header when present, otherwise from the first
            // row.
            var coords = new CellBorderState[table.Header != null ? table.Header.Col.Length : table.Row[0].Col.Length];

            if (table.Header == null)
            {
                for (var i = 0; i < coords.Length; i++)
                {
                    // Without a header, every column gets both borders.
                    coords[i] = new CellBorderState { LeftBorderPresence = true, RightBorderPresence = true };
                }
            }
            else
            {
                for (var i = 0; i < table.Header.Col.Length; i++)
                {
                    coords[i] = new CellBorderState();
                    // A border is on unless the header column explicitly turns it off.
                    coords[i].LeftBorderPresence = table.Header.Col[i].BorderLeftSpecified ? table.Header.Col[i].BorderLeft : true;
                    coords[i].RightBorderPresence = table.Header.Col[i].BorderRightSpecified ? table.Header.Col[i].BorderRight : true;
                }

                // Neighbouring columns share an edge, so if either side turns it off, both sides
                // lose it. For example, column 0 with RightBorder false clears column 1's left
                // border.
                for (var i = 0; i < table.Header.Col.Length - 1; i++)
                {
                    if (!coords[i].RightBorderPresence) { coords[i + 1].LeftBorderPresence = false; }
                    if (!coords[i + 1].LeftBorderPresence) { coords[i].RightBorderPresence = false; }
                }
            }

            return coords;
        }

        internal static int MaxRepCount(GroupTable table, int colNumber)
        {
            // Starts at 1 so a column with no Reps still counts as one slot.
            var itemCount = 1;
            foreach (var row in table.Row)
            {
                if (row.Col[colNumber].Rep != null)
                {
                    if (row.Col[colNumber].Rep.Length > itemCount)
                    {
                        itemCount = row.Col[colNumber].Rep.Length;
                    }
                }
            }

            return itemCount;
        }

        internal static int CountMergedColumns(GroupTable table, TableRow row, int col)
        {
            var result = 0;

            // A cell that itself merges left is absorbed by a neighbour and spans nothing of its
            // own, so it returns 0.
            if (row.Col[col].MergeLeftSpecified)
                if (row.Col[col].MergeLeft)
                    return result;

            var itemCount = row.Col.Length;
            if (itemCount > col + 1)
            {
                if (row.Col[col + 1].MergeLeftSpecified)
                {
                    if (row.Col[col + 1].MergeLeft)
                    {
                        var m = 1;
                        // Counts the run of consecutive right-hand cells marked MergeLeft,
                        // stopping at the first unmarked cell or the row end.
                        while (itemCount > col + m && row.Col[col + m].MergeLeftSpecified && row.Col[col + m].MergeLeft)
                        {
                            // Throws if a merged cell carries any content.
                            var null_tableCell = ValidateMergeCell(row.Col[col + m]);

                            if (row.Col[col + m].MergeLeftSpecified)
                                if (row.Col[col + m].MergeLeft)
                                    if (table.RepOrientation == RepOrientation.Horizontal)
                                        throw new ArgumentException("MergeLeft=\"true\" can only be used when RepOrientation=\"Vertical\"");

                            // Each absorbed cell adds its header column's MergeColumns when
                            // positive, else 1. For example, cells A, M, M, B with MergeColumns 2
                            // on column 2 give 1 + 2 = 3 for column 0.
                            if (table.Header != null)
                            {
                                if (table.Header.Col[col + m].MergeColumnsSpecified && (int)table.Header.Col[col + m].MergeColumns > 0)
                                    result += (int)table.Header.Col[col + m].MergeColumns;
                                else
                                    result++;
                            }
                            else
                            {
                                result++;
                            }
                            m++;
                        }
                    }
                }
            }
            return result;
        }

        internal static bool ValidateMergeCell(TableCell tableCell)
        {
            if (tableCell.MergeLeftSpecified)
                if (tableCell.MergeLeft)
                {
                    // A merged cell must be empty: any Rep, Text or Shape is an error.
                    if (tableCell.Rep != null || tableCell.Text != null || tableCell.Shape != null)
                        throw new ArgumentException("There should be no value of the Col element when MergeLeft=\"true\" is used");

                    // Returns false for a valid merged cell and true for a cell that does not
                    // merge.
                    return false;
                }
            return true;
        }

        internal static bool RowHasMergeLeft(GroupTable table, int rowNumber)
        {
            return table.Row[rowNumber].Col.Any(el => el.MergeLeftSpecified && el.MergeLeft);
        }

        internal static bool HasThumbPlot(GroupTable table, int col)
        {
            foreach (var row in table.Row)
            {
                // Checks both the cell's own thumb plot and those of its Rep items, stopping at
                // the first one found.
                if (row.Col[col].ThumbPlot != null)
                    return true;
                if (row.Col[col].Rep != null)
                {
                    foreach (var r in row.Col[col].Rep)
                    {
                        if (r.ThumbPlot != null)
                            return true;
                    }
                }
            }
            return false;
        }

        internal static bool HasColumnThumbPlot(GroupTable table, int col)
        {
            // Unlike HasThumbPlot, only Rep items are checked; a thumb plot set directly on the
            // cell is not counted.
            return table.Row.SelectMany(el => el.Col[col].Rep ?? Enumerable.Empty<TableCellRep>()).Any(el => el.ThumbPlot != null);
        }

        internal static string CopyToTempFile(string from)
        {
            // A missing source gives an empty string rather than an exception, so callers must
            // check the result; the copy keeps the source extension and nothing here deletes it.
            if (File.Exists(from))
            {
                var newTempFile = CreateTempFilePath(Path.GetExtension(from));
                File.Copy(from, newTempFile);
                return newTempFile;
            }

            return string.Empty;
        }

        internal static string CreateTempFilePath(string tempFileExtension)
        {
            var tempPath = Path.GetTempPath();
            // The temp directory is created if missing, but only a path is built; no file is
            // created.
            if (!Directory.Exists(tempPath))
            {
                var dirInfo = Directory.CreateDirectory(tempPath);
            }

            // A fresh GUID name makes a clash with an existing file very unlikely, so File.Copy in
            // CopyToTempFile does not need overwrite.
            return Path.Combine(tempPath, Guid.NewGuid().ToString() + tempFileExtension);
        }

        internal static void ValidateGroupTableRows(GroupTable table)
        {
            if (table.Row == null || table.Row.Length == 0)
                return;

            // The widest row sets the expected width; narrower rows are reported, not padded.
            var maxRowItems = table.Row.Max(el => el.Col.Length);

            // All mismatches are collected into one exception so every bad row is reported at
            // once.
            var exception = new GroupTableMissedElementsException(table.Id);

            for (var j = 0; j < table.Row.Length; j++)
            {
                var row = table.Row[j];

                if (row.Col.Length != maxRowItems)
                {
                    exception.MissedElements.Add(
                        new MissedElementExceptionDescription { RowNumber = j, Current = row.Col.Length, Expected = maxRowItems, IsHeader = false });
                }
            }

            if (table.Header != null)
            {
                // A hidden header is not compared against the row width.
                if (table.Header.DisplayHeaderRow)
                {
                    if (table.Header.Col.Length != maxRowItems)
                    {
                        exception.MissedElements.Add(
                            new MissedElementExceptionDescription { Current = table.Header.Col.Length, Expected = maxRowItems, IsHeader = true });
                    }
                }
            }

            if (exception.MissedElements.Any())
                throw exception;
        }

        /// <summary>
        /// Returns hyperlink to be displayed in report based on Xml
        /// </summary>
        internal static string GetHyperlinkText(ReportHyperlink hyperlink)
        {
            // Shows the first Text entry when there is one, otherwise the raw link.
            return (hyperlink.Text == null || !hyperlink.Text.Any()) ? hyperlink.Link : hyperlink.Text.First();
        }

        /// <summary>
        /// Cleans text of substring equal to link template "{link}", if it is surrounded by whitespaces
        /// </summary>
        internal static string RemoveLinkPlaceholders(string input)
        {
            const RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline;
            const string template = "{link}";

            // Collapses each run of "{link}" with whitespace on at least one side into a single
            // space, matching case-insensitively. For example, "See {link} here" becomes "See
            // here".
            input = Regex.Replace(input, @"((\s+" + template + @"\s*)|(\s*" + template + @"\s+))+", " ", options);
            // Any placeholder left touching other characters is removed outright. For example,
            // "See{link}." becomes "See.".
            return Regex.Replace(input, template, "", options);
        }
    }
}
