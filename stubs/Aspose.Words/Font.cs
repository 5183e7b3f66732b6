// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Drawing;

namespace Aspose.Words
{
    /// <summary>Character formatting. The colour Color.Empty means automatic (black).</summary>
    public class Font
    {
        public Font()
        {
            this.ClearFormatting();
        }

        public string Name { get; set; }

        /// <summary>Size in points.</summary>
        public double Size { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public Color Color { get; set; }

        public Underline Underline { get; set; }

        public bool StrikeThrough { get; set; }

        /// <summary>The character style; Hyperlink shows the text blue and underlined.</summary>
        public StyleIdentifier StyleIdentifier { get; set; }

        /// <summary>The character style of a document that was read, by its id (kept for saving).</summary>
        internal string StyleId { get; set; }

        /// <summary>Back to the defaults: Times New Roman, 12 points, no emphasis, automatic colour.</summary>
        public void ClearFormatting()
        {
            this.Name = "Times New Roman";
            this.Size = 12;
            this.Bold = false;
            this.Italic = false;
            this.Color = Color.Empty;
            this.Underline = Underline.None;
            this.StrikeThrough = false;
            this.StyleIdentifier = StyleIdentifier.Normal;
            this.StyleId = null;
        }

        internal Font Clone()
        {
            return (Font)this.MemberwiseClone();
        }

        /// <summary>The colour the text shows in (a hyperlink style shows blue).</summary>
        internal Color ShownColor
        {
            get
            {
                if (!this.Color.IsEmpty)
                    return this.Color;
                return this.StyleIdentifier == StyleIdentifier.Hyperlink ? Color.Blue : Color.Black;
            }
        }

        internal bool ShownUnderline
        {
            get { return this.Underline != Underline.None || this.StyleIdentifier == StyleIdentifier.Hyperlink; }
        }
    }
}
