/*
 * Lays out signature rows as a borderless table of operation, signer name and date, preceded by a
 * bold title when one is given. The signer's name is shown in the first handwriting font found
 * among the installed fonts, with a plain fallback. Each row's strike-through flag is copied to
 * all three of its cells.
 */
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using System.Windows.Media;
using System.Collections.Generic;

namespace NormeRex.Data.ReportConverter
{
    using System.Linq;
    using Unity;

    public class ElectronicSignatureTableConverter : ReportDataConverterBase<ElectronicSignatureTableData>
    {
        private const string fontHandwriting1 = "Lucida Handwriting";

        private const string fontHandwriting2 = "Bermuda Script";

        public ElectronicSignatureTableConverter(IUnityContainer container) : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(ElectronicSignatureTableData data)
        {
            var elements = new List<BaseReportElement>();

            // No rows means no output at all, not even the title.
            if (!data.Rows.Any()) return elements;

            // The title id is the table id plus "Title". SpecifyTitle returns null for a blank
            // title, which is then left out.
            ReportText reportHeader = SpecifyTitle(data.Title, $"{ data.Id}Title", data.SheetName);

            if (reportHeader != null)
                elements.Add(reportHeader);

            // System fonts are searched once per call by exact, case-sensitive name, trying the
            // first font before the second.
            var fonsHandwriting = Fonts.SystemFontFamilies.FirstOrDefault(item => item.Source.Equals(fontHandwriting1))
                ?? Fonts.SystemFontFamilies.FirstOrDefault(item => item.Source.Equals(fontHandwriting2));

            GroupTable table = new GroupTable
            {
                Id = data.Id,
                AutoFitColumns = true,
                SheetName = data.SheetName,
                DisplayTableBorder = false,
                DisplayTableBorderSpecified = true,
                Row = data.Rows.Select(item => new TableRow
                {
                    Col = new[]
                    {
                        new TableCell
                        {
                            // The operation text is right-aligned, next to the name cell.
                            Text = new[] { item.OperationInfo },
                            Alignment = Alignment.Right,
                            AlignmentSpecified = true,
                            Strikethrough = item.IsStrikethrough
                        },
                        new TableCell
                        {
                            Text = new[] { item.UserFullName },
                            Underline = true,
                            FontName = fonsHandwriting?.Source ?? "Microsoft Sans Serif",
                            Strikethrough = item.IsStrikethrough
                        },
                        new TableCell
                        {
                            Text = new []{ item.DateTime },
                            Strikethrough = item.IsStrikethrough
                        }
                    }
                }).ToArray()
            };

            // The title, if any, stays ahead of the table in the returned list.
            elements.Add(table);

            return elements;
        }
    }
}
