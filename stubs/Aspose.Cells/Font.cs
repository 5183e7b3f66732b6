// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Drawing;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// Font settings of a style, of a run of characters or of a chart part. Each change is
    /// reported to the owner (a live style, a rich-text run), which passes it on.
    /// </summary>
    public class Font
    {
        private string name = "Calibri";
        private double size = 11;
        private bool isBold, isItalic, isStrikeout;
        private FontUnderlineType underline;
        private Color color = Color.Empty;

        internal Action<Font, string> Changed { get; set; }

        public string Name { get => this.name; set { this.name = value; this.OnChanged(nameof(this.Name)); } }

        public double DoubleSize { get => this.size; set { this.size = value; this.OnChanged(nameof(this.Size)); } }

        public int Size { get => (int)Math.Round(this.size); set { this.size = value; this.OnChanged(nameof(this.Size)); } }

        public bool IsBold { get => this.isBold; set { this.isBold = value; this.OnChanged(nameof(this.IsBold)); } }

        public bool IsItalic { get => this.isItalic; set { this.isItalic = value; this.OnChanged(nameof(this.IsItalic)); } }

        public bool IsStrikeout { get => this.isStrikeout; set { this.isStrikeout = value; this.OnChanged(nameof(this.IsStrikeout)); } }

        public FontUnderlineType Underline { get => this.underline; set { this.underline = value; this.OnChanged(nameof(this.Underline)); } }

        public Color Color { get => this.color; set { this.color = value; this.OnChanged(nameof(this.Color)); } }

        private void OnChanged(string property)
        {
            this.Changed?.Invoke(this, property);
        }

        internal void CopyFrom(Font other)
        {
            this.name = other.name;
            this.size = other.size;
            this.isBold = other.isBold;
            this.isItalic = other.isItalic;
            this.isStrikeout = other.isStrikeout;
            this.underline = other.underline;
            this.color = other.color;
        }

        internal void ReadFrom(IXLFontBase font)
        {
            this.name = font.FontName;
            this.size = font.FontSize;
            this.isBold = font.Bold;
            this.isItalic = font.Italic;
            this.isStrikeout = font.Strikethrough;
            this.underline = XLMap.FromXL(font.Underline);
            this.color = XLMap.ToColor(font.FontColor);
        }

        internal void WriteTo(IXLFont font)
        {
            font.FontName = this.name;
            font.FontSize = this.size;
            font.Bold = this.isBold;
            font.Italic = this.isItalic;
            font.Strikethrough = this.isStrikeout;
            font.Underline = XLMap.ToXL(this.underline);
            if (!this.color.IsEmpty)
                font.FontColor = XLColor.FromColor(this.color);
        }

        /// <summary>Writes one changed property into a run of rich text.</summary>
        internal void WriteTo<T>(IXLFormattedText<T> text, string property)
        {
            switch (property)
            {
                case nameof(this.Name): text.SetFontName(this.name); break;
                case nameof(this.Size): text.SetFontSize(this.size); break;
                case nameof(this.IsBold): text.SetBold(this.isBold); break;
                case nameof(this.IsItalic): text.SetItalic(this.isItalic); break;
                case nameof(this.IsStrikeout): text.SetStrikethrough(this.isStrikeout); break;
                case nameof(this.Underline): text.SetUnderline(XLMap.ToXL(this.underline)); break;
                case nameof(this.Color):
                    if (!this.color.IsEmpty)
                        text.SetFontColor(XLColor.FromColor(this.color));
                    break;
            }
        }
    }
}
