// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
namespace Aspose.Cells
{
    /// <summary>
    /// A run of a cell's text. Setting a property of its font formats that run of the cell's
    /// rich text in ClosedXML.
    /// </summary>
    public class FontSetting
    {
        private readonly Cell cell;

        internal FontSetting(Cell cell, int startIndex, int length)
        {
            this.cell = cell;
            this.StartIndex = startIndex;
            this.Length = length;
            this.Font = new Font();
            this.Font.ReadFrom(cell.XL.Style.Font);
            this.Font.Changed = this.Apply;
        }

        internal int StartIndex { get; }

        internal int Length { get; }

        public Font Font { get; }

        private void Apply(Font font, string property)
        {
            var xl = this.cell.XL;
            if (!xl.Value.IsText)
                return;
            string text = xl.GetText();
            if (this.Length <= 0 || this.StartIndex >= text.Length)
                return;
            int length = System.Math.Min(this.Length, text.Length - this.StartIndex);
            font.WriteTo(xl.GetRichText().Substring(this.StartIndex, length), property);
        }
    }
}
