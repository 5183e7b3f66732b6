// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Drawing;

namespace Aspose.Cells.Drawing
{
    /// <summary>How a shape or chart part is filled.</summary>
    public class FillFormat
    {
        public FillType FillType { get; set; } = FillType.NotDefined;

        public SolidFill SolidFill { get; } = new SolidFill();

        /// <summary>0 opaque to 1 invisible.</summary>
        public double Transparency
        {
            get => this.SolidFill.Transparency;
            set => this.SolidFill.Transparency = value;
        }

        /// <summary>The picture of a picture fill.</summary>
        public byte[] ImageData { get; set; }
    }

    /// <summary>A solid fill colour.</summary>
    public class SolidFill
    {
        public Color Color { get; set; } = Color.Empty;

        public double Transparency { get; set; }
    }

    /// <summary>How a line (an outline, a series line) is drawn.</summary>
    public class LineFormat : FillFormat
    {
        public double Weight { get; set; } = 0.75;

        public double WeightPt
        {
            get => this.Weight;
            set => this.Weight = value;
        }

        public bool IsVisible
        {
            get => this.FillType != FillType.NoFill;
            set => this.FillType = value ? (this.FillType == FillType.NoFill ? FillType.Solid : this.FillType) : FillType.NoFill;
        }
    }

    /// <summary>The older view of a shape's fill: its colours and transparency.</summary>
    public class MsoFillFormat
    {
        private readonly FillFormat fill;

        internal MsoFillFormat(FillFormat fill)
        {
            this.fill = fill;
        }

        public Color ForeColor
        {
            get => this.fill.SolidFill.Color;
            set
            {
                this.fill.SolidFill.Color = value;
                this.fill.FillType = FillType.Solid;
            }
        }

        public double Transparency
        {
            get => this.fill.Transparency;
            set => this.fill.Transparency = value;
        }
    }

    /// <summary>The older view of a shape's outline.</summary>
    public class MsoLineFormat
    {
        private readonly LineFormat line;

        internal MsoLineFormat(LineFormat line)
        {
            this.line = line;
        }

        public Color BackColor
        {
            get => this.line.SolidFill.Color;
            set => this.line.SolidFill.Color = value;
        }

        public bool IsVisible
        {
            get => this.line.IsVisible;
            set => this.line.IsVisible = value;
        }
    }
}
