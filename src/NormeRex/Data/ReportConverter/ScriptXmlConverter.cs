/*
 * Converts script, text, transform-configuration and transform-content data into lists of report
 * elements, each through its own Convert override. Text and configuration output is laid out eight
 * columns wide: titles and text span eight merged columns, and each configuration table row is one
 * content cell followed by seven left-merged cells. Row heights come from SheetTextHeight and are
 * flagged as set only when nonzero. Transform content hands its child items to the shared
 * ReportConverter instance and puts them after its title.
 */
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.ReportConverter
{
    public class ScriptXmlConverter : ReportXmlConverterBase<ScriptData>
    {
        public ScriptXmlConverter(IUnityContainer container) : base(container)
        { }

        public override IEnumerable<BaseReportElement> Convert(ScriptData data)
        {
            // Builds the elements entirely through the base class's GetReportItems.
            return GetReportItems(data);
        }

    }

    public class TextConverter : ReportDataConverterBase<TextData>
    {
        public TextConverter(IUnityContainer container) : base(container)
        { }

        public override IEnumerable<BaseReportElement> Convert(TextData data)
        {
            // Blank or whitespace-only text yields no elements at all, so a title is never emitted
            // on its own.
            if (string.IsNullOrWhiteSpace(data.Text)) { return Enumerable.Empty<BaseReportElement>(); }

            var items = new List<BaseReportElement>();

            if (!string.IsNullOrWhiteSpace(data.Title))
            {
                // The title gets a ":" suffix and an id formed by adding "Title" to the data id,
                // so it stays distinct from the text element that reuses data.Id.
                var title = SpecifyTitle(data.Title.PostFix(":"), data.Id.PostFix("Title"), data.SheetName);

                title.SheetName = data.SheetName;
                title.MergeColumns = 8;
                title.MergeColumnsSpecified = true;

                items.Add(title);
            }

            // Certification errors are forced bold even when IsBold is false.
            var bold = data.TextStyle == ReportTextStyle.CertificationError || data.IsBold;
            var style = data.TextStyle != ReportTextStyle.None ? data.TextStyle : ReportTextStyle.None;

            // Each Specified flag tracks its value, so italics, bold, style and row height count
            // as set only when italic, bold, a non-None style or a nonzero height is given.
            items.Add(new ReportText
            {
                Id = data.Id,

                WrapText = true,
                WrapTextSpecified = true,

                Italics = data.IsItalic,
                ItalicsSpecified = data.IsItalic,

                Style = style,
                StyleSpecified = data.TextStyle != ReportTextStyle.None,

                Text = new[] { data.Text },

                Colour = data.Color,

                MergeColumns = 8,

                Bold = bold,
                BoldSpecified = bold,

                MergeColumnsSpecified = true,

                RowHeight = data.SheetTextHeight,
                RowHeightSpecified = data.SheetTextHeight != 0,

                SheetName = data.SheetName
            });

            return items;
        }

    }

    public partial class TransformConfigurationConverter : ReportDataConverterBase<TransformConfigurationsData>
    {
        public TransformConfigurationConverter(IUnityContainer container) : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(TransformConfigurationsData data)
        {
            var ret = new List<BaseReportElement>();
            var rows = new List<TableRow>();

            if (!string.IsNullOrWhiteSpace(data.Title))
            {
                var title = SpecifyTitle(data.Title, data.Id.PostFix("Title"), data.SheetName);

                title.MergeColumns = DefaultColNumForHeader;
                title.MergeColumnsSpecified = true;
                title.RowSpacingAfter = 1;
                title.RowSpacingAfterSpecified = true;
                ret.Add(title);
            }

            // Each configuration adds four rows in a fixed order: header, summary, input matrices,
            // then output matrices.
            for (var i = 0; i < data.Configurations.Count; i++)
            {
                var config = data.Configurations[i];

                rows.Add(GetHeaderRow(config));
                rows.Add(GetSummary(config, data.SheetTextHeight));

                rows.Add(GetMatricesRow("Input:", config.InputMatrices));
                rows.Add(GetMatricesRow("Output:", config.OutputMatrices));

                // An empty separator row goes only between configurations: three configurations
                // give 4 × 3 + 2 = 14 rows, with none after the last.
                if (i < data.Configurations.Count - 1)
                {
                    rows.Add(GetEmptyLine(DefaultColNumForHeader));
                }
            }

            // All configurations share one borderless, auto-fitted table placed after the optional
            // title.
            ret.Add(new GroupTable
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

                Row = rows.ToArray()
            });

            return ret;
        }

        /// <summary>
        /// Width of every title, header, summary and separator row: the first cell plus seven
        /// merged cells.
        /// </summary>
        const int DefaultColNumForHeader = 8;

        static TableRow GetHeaderRow(TransformConfigurationData data)
        {
            // The header text is bold and spans the full eight columns through the seven merged
            // cells that follow it.
            var stdHeads = new[]
            {
                new TableCell
                {
                    Text = new []{data.Header },
                    Bold = true, BoldSpecified = true
                },
            }.Union(GetMergedCols(true, DefaultColNumForHeader - 1)).ToArray();

            return new TableRow
            {
                Col = stdHeads
            };
        }

        /// <summary>
        /// Passing a height of 0 leaves the row height unspecified, so only the AutoFit setting
        /// shapes the row.
        /// </summary>
        static TableRow GetSummary(TransformConfigurationData data, int height)
        {
            var stdSummary = new[]
            {
                new TableCell
                {
                    Text = new []{data.Summary},
                    WrapText = true,
                },
            }.Union(GetMergedCols(true, DefaultColNumForHeader - 1)).ToArray();

            return new TableRow
            {
                Col = stdSummary,
                AutoFit = true,
                RowHeight = height,
                RowHeightSpecified = height != 0,
            };
        }

        /// <summary>
        /// With columns set to 8, this gives one empty cell and seven merged cells, so the blank
        /// row spans the same width as the header.
        /// </summary>
        static TableRow GetEmptyLine(int columns)
        {
                return new TableRow
                {
                    Col = new[]
                            {
                                new TableCell(),
                            }.Union(GetMergedCols(true, columns-1)).ToArray()
                };
        }

        /// <summary>
        /// Yields numCols fresh cells whose MergeLeft flag, and its Specified flag, both equal
        /// mergeLeft; a count of zero or less yields none.
        /// </summary>
        static IEnumerable<TableCell> GetMergedCols(bool mergeLeft, int numCols)
        {
            for (var i = 0; i < numCols; i++)
            {
                yield return new TableCell
                {
                    MergeLeft = mergeLeft,
                    MergeLeftSpecified = mergeLeft
                };
            }
        }
    }

    public class TransformContentConverter : ReportDataConverterBase<TransformContentData>
    {
        public TransformContentConverter(IUnityContainer container) : base(container)
        { }

        public override IEnumerable<BaseReportElement> Convert(TransformContentData data)
        {
            // With no items, nothing is returned, not even the title.
            if (data.Items.Count == 0) { return Enumerable.Empty<BaseReportElement>(); }

            var list = new List<BaseReportElement>();

            var title = SpecifyTitle(data.Title, data.Id.PostFix("Title"), data.SheetName);

            // The title is added only when SpecifyTitle returns one.
            if (title != null)
            {
                list.Add(title);
            }

            // The child items are converted by the shared ReportConverter instance and added after
            // the title in the order it returns them.
            list.AddRange(ReportConverter.Instance.Convert(data.Items).Items);

            return list;
        }

    }
}
