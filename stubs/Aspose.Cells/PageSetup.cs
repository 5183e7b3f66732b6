// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Globalization;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>Print settings of a worksheet, kept in the ClosedXML sheet's page setup.</summary>
    public class PageSetup
    {
        private readonly Worksheet worksheet;

        internal PageSetup(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        private IXLPageSetup XL => this.worksheet.XL.PageSetup;

        public PageOrientationType Orientation
        {
            get => this.XL.PageOrientation == XLPageOrientation.Landscape ? PageOrientationType.Landscape : PageOrientationType.Portrait;
            set => this.XL.PageOrientation = value == PageOrientationType.Landscape ? XLPageOrientation.Landscape : XLPageOrientation.Portrait;
        }

        public PaperSizeType PaperSize
        {
            get => (PaperSizeType)(int)this.XL.PaperSize;
            set => this.XL.PaperSize = (XLPaperSize)(int)value;
        }

        /// <summary>Pages across that the print is scaled to fit (0: no limit).</summary>
        public int FitToPagesWide
        {
            get => this.XL.PagesWide;
            set => this.XL.PagesWide = value;
        }

        /// <summary>Pages down that the print is scaled to fit (0: no limit).</summary>
        public int FitToPagesTall
        {
            get => this.XL.PagesTall;
            set => this.XL.PagesTall = value;
        }

        /// <summary>Rows printed at the top of every page, e.g. "$3:$4".</summary>
        public string PrintTitleRows
        {
            get
            {
                int first = this.XL.FirstRowToRepeatAtTop;
                int last = this.XL.LastRowToRepeatAtTop;
                return first > 0 ? $"${first}:${last}" : string.Empty;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.XL.SetRowsToRepeatAtTop(0, 0);
                    return;
                }

                var parts = value.Replace("$", string.Empty).Split(':');
                int first = int.Parse(parts[0], CultureInfo.InvariantCulture);
                int last = int.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
                this.XL.SetRowsToRepeatAtTop(first, last);
            }
        }

        /// <summary>Sets a header section (0 left, 1 centre, 2 right); "&amp;P" and "&amp;N" are the page number and count.</summary>
        public void SetHeader(int section, string headerScript)
        {
            SetSection(this.XL.Header, section, headerScript);
        }

        /// <summary>Sets a footer section (0 left, 1 centre, 2 right); "&amp;P" and "&amp;N" are the page number and count.</summary>
        public void SetFooter(int section, string footerScript)
        {
            SetSection(this.XL.Footer, section, footerScript);
        }

        private static void SetSection(IXLHeaderFooter headerFooter, int section, string script)
        {
            IXLHFItem item;
            switch (section)
            {
                case 0: item = headerFooter.Left; break;
                case 1: item = headerFooter.Center; break;
                case 2: item = headerFooter.Right; break;
                default: throw new ArgumentOutOfRangeException(nameof(section));
            }

            item.Clear();
            if (string.IsNullOrEmpty(script))
                return;
            int start = 0;
            for (int i = 0; i < script.Length - 1; i++)
            {
                if (script[i] != '&' || (script[i + 1] != 'P' && script[i + 1] != 'N'))
                    continue;
                if (i > start)
                    item.AddText(script.Substring(start, i - start));
                item.AddText(script[i + 1] == 'P' ? XLHFPredefinedText.PageNumber : XLHFPredefinedText.NumberOfPages);
                start = i + 2;
                i++;
            }

            if (start < script.Length)
                item.AddText(script.Substring(start));
        }
    }
}
