// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Drawing;

namespace Aspose.Words.Drawing
{
    /// <summary>
    /// A drawing object in the text: a picture, a geometric shape or a text effect (word art).
    /// Sizes and positions are in points.
    /// </summary>
    public class Shape : Node
    {
        public Shape(DocumentBase doc, ShapeType shapeType) : base(doc)
        {
            this.ShapeType = shapeType;
            this.TextPath = new TextPath();
            this.Fill = new Fill();
            this.StrokeColor = Color.Black;
            this.WrapType = WrapType.None;
        }

        public override NodeType NodeType
        {
            get { return NodeType.Shape; }
        }

        public ShapeType ShapeType { get; private set; }

        public string Name { get; set; }

        public WrapType WrapType { get; set; }

        public TextPath TextPath { get; private set; }

        public Fill Fill { get; private set; }

        /// <summary>Same as Fill.Color.</summary>
        public Color FillColor
        {
            get { return this.Fill.Color; }
            set { this.Fill.Color = value; }
        }

        public Color StrokeColor { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>Distance from the top of what the shape is placed against (for a shape that is not inline).</summary>
        public double Top { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public RelativeHorizontalPosition RelativeHorizontalPosition { get; set; }

        public RelativeVerticalPosition RelativeVerticalPosition { get; set; }

        public bool AnchorLocked { get; set; }

        /// <summary>Rotation in degrees, clockwise.</summary>
        public double Rotation { get; set; }

        /// <summary>A hyperlink address followed when the shape is clicked.</summary>
        public string HRef { get; set; }

        /// <summary>The picture's bytes (PNG, JPEG, GIF or BMP) for a picture shape.</summary>
        internal byte[] ImageBytes { get; set; }

        internal string ImageContentType { get; set; }

        internal bool IsInline
        {
            get { return this.WrapType == WrapType.Inline; }
        }

        internal override void CopyStateFrom(Node source, bool isCloneChildren)
        {
            this.TextPath = new TextPath { Text = this.TextPath.Text, FontFamily = this.TextPath.FontFamily };
            this.Fill = new Fill { Color = this.Fill.Color, Opacity = this.Fill.Opacity };
        }
    }

    /// <summary>The text of a text effect shape.</summary>
    public class TextPath
    {
        public string Text { get; set; }

        public string FontFamily { get; set; } = "Arial";
    }

    /// <summary>The fill of a shape; Opacity runs from 0 (clear) to 1 (solid).</summary>
    public class Fill
    {
        public Color Color { get; set; } = Color.White;

        public double Opacity { get; set; } = 1;
    }

    public enum ShapeType
    {
        Image,
        Rectangle,
        Ellipse,
        Line,
        TextPlainText,
    }

    public enum WrapType
    {
        None,
        Inline,
    }

    public enum HorizontalAlignment
    {
        None,
        Left,
        Center,
    }

    public enum VerticalAlignment
    {
        None,
        Center,
    }

    public enum RelativeHorizontalPosition
    {
        Column,
        Character,
    }

    public enum RelativeVerticalPosition
    {
        Paragraph,
    }
}
