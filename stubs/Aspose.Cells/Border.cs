// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Aspose.Cells
{
    /// <summary>One border line of a cell style.</summary>
    public class Border
    {
        internal Border(BorderType type)
        {
            this.Type = type;
        }

        internal BorderType Type { get; }

        public CellBorderType LineStyle { get; set; }

        public Color Color { get; set; } = Color.Empty;

        internal void CopyFrom(Border other)
        {
            this.LineStyle = other.LineStyle;
            this.Color = other.Color;
        }
    }

    /// <summary>The border lines of a cell style, by side.</summary>
    public class BorderCollection
    {
        private readonly Border[] borders =
        {
            new Border(BorderType.LeftBorder),
            new Border(BorderType.RightBorder),
            new Border(BorderType.TopBorder),
            new Border(BorderType.BottomBorder),
            new Border(BorderType.DiagonalDown),
            new Border(BorderType.DiagonalUp),
        };

        public Border this[BorderType borderType]
        {
            get
            {
                foreach (var border in this.borders)
                {
                    if (border.Type == borderType)
                        return border;
                }

                throw new ArgumentOutOfRangeException(nameof(borderType), borderType, "Not a single border side.");
            }
        }

        /// <summary>Sets the colour of the four sides.</summary>
        public void SetColor(Color color)
        {
            for (int i = 0; i < 4; i++)
                this.borders[i].Color = color;
        }

        internal void CopyFrom(BorderCollection other)
        {
            for (int i = 0; i < this.borders.Length; i++)
                this.borders[i].CopyFrom(other.borders[i]);
        }
    }
}
