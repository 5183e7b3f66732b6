// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.IO;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using ClosedXML.Graphics;

namespace Aspose.Cells.Drawing
{
    /// <summary>
    /// A picture on a worksheet, anchored at a cell with a pixel offset. It is kept here and
    /// written into the ClosedXML sheet (at its place and size) when the workbook is saved.
    /// </summary>
    public class Picture
    {
        private readonly Worksheet worksheet;
        private int width;
        private int height;
        private IXLPicture written;

        internal Picture(Worksheet worksheet, int upperLeftRow, int upperLeftColumn, byte[] data)
        {
            this.worksheet = worksheet;
            this.UpperLeftRow = upperLeftRow;
            this.UpperLeftColumn = upperLeftColumn;
            this.Data = data;
            try
            {
                using (var stream = new MemoryStream(data))
                {
                    var info = DefaultGraphicEngine.Instance.Value.GetPictureInfo(stream, XLPictureFormat.Unknown);
                    this.OriginalWidth = info.SizePx.Width;
                    this.OriginalHeight = info.SizePx.Height;
                }
            }
            catch (Exception)
            {
                this.OriginalWidth = 64;
                this.OriginalHeight = 20;
            }

            this.width = this.OriginalWidth;
            this.height = this.OriginalHeight;
        }

        internal byte[] Data { get; }

        internal int OriginalWidth { get; }

        internal int OriginalHeight { get; }

        internal Hyperlink Hyperlink { get; private set; }

        public int UpperLeftRow { get; set; }

        public int UpperLeftColumn { get; set; }

        /// <summary>Offset in pixels from the left edge of the anchor cell.</summary>
        public int Left { get; set; }

        /// <summary>Offset in pixels from the top edge of the anchor cell.</summary>
        public int Top { get; set; }

        /// <summary>Distance in pixels from the sheet's left edge; setting it moves the anchor.</summary>
        public int X
        {
            get
            {
                int x = this.Left;
                for (int c = 0; c < this.UpperLeftColumn; c++)
                    x += this.worksheet.Cells.GetColumnWidthPixel(c);
                return x;
            }
            set
            {
                int column = 0;
                int left = value;
                while (column < CellsHelper.MaxColumnIndex && left >= this.worksheet.Cells.GetColumnWidthPixel(column) && this.worksheet.Cells.GetColumnWidthPixel(column) > 0)
                {
                    left -= this.worksheet.Cells.GetColumnWidthPixel(column);
                    column++;
                }

                this.UpperLeftColumn = column;
                this.Left = left;
            }
        }

        /// <summary>Distance in pixels from the sheet's top edge; setting it moves the anchor.</summary>
        public int Y
        {
            get
            {
                int y = this.Top;
                for (int r = 0; r < this.UpperLeftRow; r++)
                    y += this.worksheet.Cells.GetRowHeightPixel(r);
                return y;
            }
            set
            {
                int row = 0;
                int top = value;
                while (row < CellsHelper.MaxRowIndex && top >= this.worksheet.Cells.GetRowHeightPixel(row) && this.worksheet.Cells.GetRowHeightPixel(row) > 0)
                {
                    top -= this.worksheet.Cells.GetRowHeightPixel(row);
                    row++;
                }

                this.UpperLeftRow = row;
                this.Top = top;
            }
        }

        /// <summary>Width in pixels; with the aspect ratio locked the height follows.</summary>
        public int Width
        {
            get => this.width;
            set
            {
                if (this.IsLockAspectRatio && this.width > 0)
                    this.height = (int)Math.Round(this.height * (double)value / this.width);
                this.width = value;
            }
        }

        /// <summary>Height in pixels; with the aspect ratio locked the width follows.</summary>
        public int Height
        {
            get => this.height;
            set
            {
                if (this.IsLockAspectRatio && this.height > 0)
                    this.width = (int)Math.Round(this.width * (double)value / this.height);
                this.height = value;
            }
        }

        public double WidthInch
        {
            get => this.width / CellsHelper.DPI;
            set => this.Width = (int)Math.Round(value * CellsHelper.DPI);
        }

        public double HeightInch
        {
            get => this.height / CellsHelper.DPI;
            set => this.Height = (int)Math.Round(value * CellsHelper.DPI);
        }

        public bool IsAutoSize { get; set; } = true;

        public bool IsLockAspectRatio { get; set; }

        public bool IsLocked { get; set; } = true;

        public PlacementType Placement { get; set; } = PlacementType.MoveAndSize;

        /// <summary>Links the picture to an address (kept with the picture; ClosedXML writes no picture links).</summary>
        public Hyperlink AddHyperlink(string address)
        {
            this.Hyperlink = new Hyperlink(address);
            return this.Hyperlink;
        }

        internal void Remove()
        {
            if (this.written != null)
            {
                this.written.Delete();
                this.written = null;
            }
        }

        internal void Flush()
        {
            this.Remove();
            var picture = this.worksheet.XL.AddPicture(new MemoryStream(this.Data));
            picture.MoveTo(this.worksheet.XL.Cell(this.UpperLeftRow + 1, this.UpperLeftColumn + 1), this.Left, this.Top);
            picture.WithSize(Math.Max(this.width, 1), Math.Max(this.height, 1));
            picture.Placement = this.Placement == PlacementType.FreeFloating ? XLPicturePlacement.FreeFloating
                : this.Placement == PlacementType.Move ? XLPicturePlacement.Move
                : XLPicturePlacement.MoveAndSize;
            this.written = picture;
        }
    }
}
