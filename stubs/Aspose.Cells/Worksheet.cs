// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells.Charts;
using Aspose.Cells.Drawing;
using Aspose.Cells.Rendering;
using Aspose.Cells.Tables;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// A worksheet over a ClosedXML worksheet. Pictures, tables and conditional formats are kept
    /// here and written into the ClosedXML sheet when the workbook is saved; charts and shapes,
    /// which ClosedXML cannot write, are kept in memory only.
    /// </summary>
    public class Worksheet
    {
        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            this.Workbook = workbook;
            this.XL = sheet;
            this.Cells = new Cells(this);
            this.PageSetup = new PageSetup(this);
            this.Pictures = new PictureCollection(this);
            this.Shapes = new ShapeCollection(this);
            this.Charts = new ChartCollection(this);
            this.Hyperlinks = new HyperlinkCollection(this);
            this.ConditionalFormattings = new ConditionalFormattingCollection(this);
            this.ListObjects = new ListObjectCollection(this);
        }

        internal IXLWorksheet XL { get; }

        public Workbook Workbook { get; }

        public string Name
        {
            get => this.XL.Name;
            set => this.XL.Name = value;
        }

        public Cells Cells { get; }

        public PageSetup PageSetup { get; }

        public PictureCollection Pictures { get; }

        public ShapeCollection Shapes { get; }

        public ChartCollection Charts { get; }

        public HyperlinkCollection Hyperlinks { get; }

        public ConditionalFormattingCollection ConditionalFormattings { get; }

        public ListObjectCollection ListObjects { get; }

        /// <summary>
        /// Protects the sheet with a password. Contents protects the cells; Objects and Scenarios
        /// leave cell editing free but lock the drawing objects; All does both.
        /// </summary>
        public void Protect(ProtectionType type, string password, string oldPassword)
        {
            if (type == ProtectionType.None)
            {
                if (this.XL.Protection.IsProtected)
                    this.XL.Unprotect(oldPassword ?? string.Empty);
                return;
            }

            var protection = string.IsNullOrEmpty(password) ? this.XL.Protect() : this.XL.Protect(password);
            switch (type)
            {
                case ProtectionType.Objects:
                case ProtectionType.Scenarios:
                    protection.AllowElement(XLSheetProtectionElements.FormatEverything | XLSheetProtectionElements.InsertEverything |
                                            XLSheetProtectionElements.DeleteEverything | XLSheetProtectionElements.SelectEverything |
                                            XLSheetProtectionElements.Sort | XLSheetProtectionElements.AutoFilter);
                    if (type == ProtectionType.Objects)
                        protection.AllowElement(XLSheetProtectionElements.EditScenarios);
                    else
                        protection.AllowElement(XLSheetProtectionElements.EditObjects);
                    break;
                case ProtectionType.Contents:
                    protection.AllowElement(XLSheetProtectionElements.EditObjects | XLSheetProtectionElements.EditScenarios | XLSheetProtectionElements.SelectEverything);
                    break;
                default:
                    protection.AllowElement(XLSheetProtectionElements.SelectEverything);
                    break;
            }
        }

        /// <summary>Widens or narrows the column to fit its contents (ClosedXML measures the text).</summary>
        public void AutoFitColumn(int columnIndex)
        {
            this.XL.Column(columnIndex + 1).AdjustToContents();
            this.Cells.Touch();
        }

        public void AutoFitRow(int rowIndex)
        {
            this.AutoFitRow(rowIndex, 0, Math.Max(this.Cells.MaxDataColumn, 0), null);
        }

        public void AutoFitRow(int rowIndex, int firstColumn, int lastColumn)
        {
            this.AutoFitRow(rowIndex, firstColumn, lastColumn, null);
        }

        /// <summary>
        /// Sets the row height to the tallest text among the given columns: its lines (line
        /// breaks, and for wrapped text the lines that the column width makes) times the line
        /// height of its font. Merged cells count only when the options say so.
        /// </summary>
        public void AutoFitRow(int rowIndex, int firstColumn, int lastColumn, AutoFitterOptions options)
        {
            double height = 0;
            bool fitMerged = options != null && (options.AutoFitMergedCells || options.AutoFitMergedCellsType != AutoFitMergedCellsType.None);
            for (int c = firstColumn; c <= lastColumn; c++)
            {
                var xlCell = this.XL.Cell(rowIndex + 1, c + 1);
                if (xlCell.IsEmpty())
                    continue;
                double width = this.Cells.GetColumnWidthPixel(c);
                if (xlCell.IsMerged())
                {
                    var merged = xlCell.MergedRange();
                    if (!fitMerged || merged.RangeAddress.FirstAddress.RowNumber != merged.RangeAddress.LastAddress.RowNumber)
                        continue;
                    width = 0;
                    for (int mc = merged.RangeAddress.FirstAddress.ColumnNumber; mc <= merged.RangeAddress.LastAddress.ColumnNumber; mc++)
                        width += this.Cells.GetColumnWidthPixel(mc - 1);
                }

                height = Math.Max(height, TextMeasure.TextHeightPixels(xlCell, width));
            }

            if (height > 0)
                this.XL.Row(rowIndex + 1).Height = CellsHelper.PixelsToPoints(height);
            this.Cells.Touch();
        }

        /// <summary>
        /// The printed pages of the sheet as cell areas, top to bottom then left to right: the
        /// used range is cut by the printable width and height of the paper (size, orientation,
        /// margins, scaling or fit-to-pages), by column widths and row heights in pixels.
        /// </summary>
        public CellArea[] GetPrintingPageBreaks(ImageOrPrintOptions options)
        {
            return PageLayoutCalculator.GetPages(this);
        }

        /// <summary>Writes the kept objects into the ClosedXML sheet before a save.</summary>
        internal void Flush()
        {
            this.Pictures.Flush();
            this.ListObjects.Flush();
            this.ConditionalFormattings.Flush();
        }
    }
}
