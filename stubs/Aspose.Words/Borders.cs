// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Drawing;

namespace Aspose.Words
{
    /// <summary>One border line of a cell, row or table.</summary>
    public class Border
    {
        private LineStyle lineStyle;

        public LineStyle LineStyle
        {
            get { return this.lineStyle; }
            set
            {
                this.lineStyle = value;
                this.IsSet = true;
            }
        }

        /// <summary>Whether the border was stated here (else the table's border shows).</summary>
        internal bool IsSet { get; private set; }

        internal void Clear()
        {
            this.lineStyle = LineStyle.None;
            this.IsSet = false;
        }
    }

    /// <summary>The four borders of a cell or row.</summary>
    public class BorderCollection
    {
        private readonly Border[] borders = { new Border(), new Border(), new Border(), new Border() };

        public Border this[BorderType borderType]
        {
            get { return this.borders[(int)borderType]; }
        }

        public Border Left
        {
            get { return this[BorderType.Left]; }
        }

        public Border Right
        {
            get { return this[BorderType.Right]; }
        }

        public Border Top
        {
            get { return this[BorderType.Top]; }
        }

        public Border Bottom
        {
            get { return this[BorderType.Bottom]; }
        }

        /// <summary>Removes the borders stated here.</summary>
        public void ClearFormatting()
        {
            foreach (var border in this.borders)
                border.Clear();
        }

        internal void SetAll(LineStyle style)
        {
            foreach (var border in this.borders)
                border.LineStyle = style;
        }

        internal BorderCollection Clone()
        {
            var copy = new BorderCollection();
            for (var i = 0; i < this.borders.Length; i++)
            {
                if (this.borders[i].IsSet)
                    copy.borders[i].LineStyle = this.borders[i].LineStyle;
            }

            return copy;
        }
    }

    /// <summary>Background of a cell; Color.Empty means none.</summary>
    public class Shading
    {
        public Color BackgroundPatternColor { get; set; }
    }
}
